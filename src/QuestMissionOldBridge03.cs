/*
 * Sets up a destroy-objects mission whose objective is a prison cell to break open. The cell is
 * guarded by tribe guardians, archers and alchemists, and a food box is placed nearby.
 * Reinforcements come in two ordered steps tracked in m_reinforcements. A player ally reaching
 * QuestMiddle first brings one group, and only after that can reaching QuestTop bring two more
 * along QuestReinforce2. Completion is held back two seconds after the objective is met.
 */
using UnityEngine;

public class QuestMissionOldBridge03 : DestroyObjectsMission
{
    /// <summary>
    /// Progress counter: 0 means nothing has been sent, 1 means after QuestMiddle and 2 means after
    /// QuestTop.
    /// </summary>
    private int m_reinforcements;

    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_PRISON_CELL_NAME");
    }

    protected override float DelayMissionCompleteTime()
    {
        //Make sure the camp doesn't finish immediately after the last patrol is
        //killed, so the player can see everywhere is secure.
        return 2.0f;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // The cell's label is the release-captive string, while GetObjectName supplies the prison
        // cell name.
        CreateDestroyableUnit("ObstacleCell", "QuestCell1", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_RELEASE_CAPTIVE"), ObjectiveType.Cell);

        CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeGuardians1", PathName = "QuestPatrol1", Alliance = CombatAlliance.Enemy });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeArchers3", PathName = "QuestSentry1", EnemyNumber = 2, Alliance = CombatAlliance.Enemy });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeGuardians1", PathName = "QuestSentry2", Alliance = CombatAlliance.Enemy });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeAlchemists3", PathName = "QuestSentry3", Alliance = CombatAlliance.Enemy });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeArchers3", PathName = "QuestSentry4", EnemyNumber = 2, Alliance = CombatAlliance.Enemy });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeGuardians2", PathName = "QuestSentry5", Alliance = CombatAlliance.Enemy });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeAlchemists2", PathName = "QuestSentry6", EnemyNumber = 2, Alliance = CombatAlliance.Enemy });

        DeployEnemy(new EnemyConfig() { CharID = "FoodBox", PathName = "QuestObjectSmall1" });
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // Entities that are not player allies never advance the counter.
        if (entity.IsPlayerAlly)
        {
            // Example: an ally entering QuestTop first leaves the counter at 0. Entering
            // QuestMiddle then sets it to 1 and spawns the first wave, and a later QuestTop entry
            // sets it to 2.
            if (collider == "QuestMiddle" && m_reinforcements == 0)
            {
                m_reinforcements = 1;
                CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeSwordsmenWithLeader3", PathName = "QuestReinforce1", EnemyNumber = 3, Alliance = CombatAlliance.Enemy });
            }
            else if (collider == "QuestTop" && m_reinforcements == 1)
            {
                m_reinforcements = 2;
                CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeSwordsmenWithLeader3", PathName = "QuestReinforce2", EnemyNumber = 3, Alliance = CombatAlliance.Enemy });
                // The guardians share the swordsmen's path, but InitialDelay 5 brings them in
                // after the swordsmen.
                CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeGuardians3", PathName = "QuestReinforce2", InitialDelay = 5, Alliance = CombatAlliance.Enemy });
            }
        }
    }
}
