/*
 * Configures a hostage-rescue mission with two loot boxes, three enemy groups that are replaced
 * when destroyed, and two passive animal spawners. OnGroupDestroyed compares the destroyed spawner
 * ID with each stored field. On a match, it overwrites that field with the new spawner's ID, so
 * each replacement is tracked and can be replaced in turn.
 */
using System;

public class DynamicMissionDogChase : HostageRescueMission
{
    int m_DogsArchers01ID = -1;
    int m_AandS01ID = -1;
    int m_Attackdog = -1;

    protected override TimeSpan SetMediumDifficultySurvivalTime()
    {
        // TimeSpan takes hours, minutes and seconds, so (0, 1, 20) is 80 seconds.
        return new TimeSpan(0, 1, 20);
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        DeployEnemy("LootBox", "ObjectSmall3", false, GetMission().GetEnemyLevel());
        DeployEnemy("LootBox", "ObjectSmall4", false, GetMission().GetEnemyLevel());

        // The returned IDs are the only link OnGroupDestroyed has to these groups, so they must be
        // stored here.
        m_DogsArchers01ID = SpawnDefaultUnit("AttackDogsWithHandler", 3, ECombatPathType.Refuge, 6f);
        m_AandS01ID = SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, ECombatPathType.Bush, 15f);
        m_Attackdog = SpawnDefaultUnit("AttackDogs", 3, ECombatPathType.Bush, 30f);   

        CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
            SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1,
        });

        CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveHard,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
            SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1,
        });
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        if (spawnerID == m_DogsArchers01ID)
        {
            // Each replacement keeps its group and path type but changes the last number: the
            // handler group goes from 6 to 15, the swordsmen from 15 to 6, and the dogs from 30 to
            // 5.
            m_DogsArchers01ID = SpawnDefaultUnit("AttackDogsWithHandler", 3, ECombatPathType.Refuge, 15f);
        }
        if (spawnerID == m_AandS01ID)
        {
            m_AandS01ID = SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, ECombatPathType.Bush, 6f);
        }
        if (spawnerID == m_Attackdog)
        {
            m_Attackdog = SpawnDefaultUnit("AttackDogs", 3, ECombatPathType.Bush,5f);
        }
    }
}
