/*
 * Sets up a reach-the-exit mission with archers, swordsmen, dog handlers and alchemists on sentry
 * and patrol paths. Deer and rabbit spawners start on bush paths after delays, and a health box is
 * placed at the mission's enemy level. OnPlayerDeployed has an empty body, so nothing happens
 * there.
 */
using UnityEngine;

public class QuestMissionSeekersRoad01 : ReachWaypointMission
{
    private int enemyLevel = -1;

    protected override bool CompleteWhenOneEnters()
    {
        return true;
    }

    protected override string NameOfCollider()
    {
        return "QuestExit";
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Read once and reused for the health box below, whereas the deer and rabbit spawners use
        // level 1.
        enemyLevel = GetMission().GetEnemyLevel();

        SpawnUnit("ArchersBasic3", 2, "QuestSentry1");
        SpawnUnit("SwordsmenBasic4", 3, "QuestSentry2");
        SpawnUnit("SwordsmenBasic4", 3, "QuestPatrol1");
        SpawnUnit("AttackDogsWithHandler2", 3, "QuestPatrol2");
        SpawnUnit("AlchemistBasic2", 2, "QuestPatrol3");

        CreateSpawner(new SpawnConfig { EnemyGroupName = "Deer", EnemyNumber = 2, EnemyLevel = 1, PathType = ECombatPathType.Bush, InitialDelay = 15.0f });
        // The rabbits start after 30 and the deer after 15, so the deer appear first.
        CreateSpawner(new SpawnConfig { EnemyGroupName = "Rabbits", EnemyLevel = 1, PathType = ECombatPathType.Bush, InitialDelay = 30.0f });

        DeployEnemy("HealthBox", "QuestCrate1", false, enemyLevel);
    }

    protected override void OnPlayerDeployed()
    {
    }
}
