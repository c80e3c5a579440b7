/*
 * Sets up a kill-the-leader mission. A single leader from SpawnUnit is registered as the main
 * enemy spawner, marching, turning and sentry groups surround it, and deer and rabbit spawners add
 * wildlife. When the leader's group deploys, OnGroupDeployed matches its spawner ID and gives
 * every member +0.5 Defense.
 */
using System;

public class DynamicMissionDrillPractice : KillEnemyMission
{
    int m_leader = -1;

    protected override string GetEnemyNameID()
    {
        // Returns the raw string key, while GetProgressStringID returns text that is already
        // localised.
        return "STRING_MISSION_TARGET_ENEMY_LEADER";
    }

    protected override string GetProgressStringID()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_ENEMY_LEADER");
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_leader = SpawnUnit("SwordsmenBasic4", 1, "DM_DrillPractice_Leader1");
        // Registers the leader's spawner ID, with the localised marker text, as the main enemy of
        // the mission.
        SetMainEnemySpawnerID(m_leader, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), true);

        SpawnDefaultUnit("ArchersBasic", 2, "DM_DrillPractice_Turning1");
        SpawnDefaultUnit("SwordsmenBasic", 3, "DM_DrillPractice_Marching1");

        SpawnDefaultUnit("SwordsmenBasic", 1, "DM_TowerDefence_Sentry1");
        SpawnDefaultUnit("SwordsmenBasic", 1, "DM_TowerDefence_Sentry2");

        // animals
        CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "Deer",
                EnemyLevel = 1,
                PathType = ECombatPathType.Bush,
                PathReversed = FGRandom.GetRandomBool(),
                InitialDelay = UnityEngine.Random.Range(2, 4),
                SpawnDelay = 15,
                TotalGroupsToSpawn = 10
            });
        // The int overload of Random.Range excludes its maximum, so deer start after 2 or 3 s and
        // rabbits after 5, 6 or 7 s. Each spawner is set to 10 groups at SpawnDelay 15.
        CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "Rabbits",
                EnemyNumber = 2,
                EnemyLevel = 1,
                PathType = ECombatPathType.Bush,
                PathReversed = FGRandom.GetRandomBool(),
                InitialDelay = UnityEngine.Random.Range(5, 8),
                SpawnDelay = 15,
                TotalGroupsToSpawn = 10
            });
    }

    public override void OnGroupDeployed(int spawnerID, CombatGroup group)
    {
        // Relies on m_leader having been stored in setup; groups from any other spawner are left
        // unchanged.
        if (spawnerID == m_leader)
        {
            var members = group.GetMembers();
            // Loops over every member, so the bonus holds however many units the leader group
            // contains.
            for (int i = 0; i < members.Count; i++)
            {
                var member = members[i];
                //make guy hard to kill
                member.CurrentData.AddStatBonus(StatType.Defense, 0.5f);
            }
        }
    }
}
