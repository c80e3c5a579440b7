/*
 * Sets up a reach-the-top mission on a road camp. Swordsmen and archer groups come along Road1,
 * with an archer on Road4 and heavy swordsmen on five sentry paths, plus a campfire obstacle and a
 * health box. The first time a player ally enters the Lower collider, a rabbit spawner is created
 * on a bush path. Its ID is stored, which stops any later entry from creating another.
 */
using UnityEngine;

public class QuestMissionRoadsideCamp01 : ReachWaypointMission
{
    /// <summary>
    /// Holds -1 until the rabbit spawner exists. Its stored ID is what marks the trigger as used.
    /// </summary>
    private int m_AnimalsGenericID = -1;

    protected override bool CompleteWhenOneEnters()
    {
        return true;
    }

    protected override string NameOfCollider()
    {
        return "Top";
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // The four Road1 spawners alternate swordsmen and archers and differ only in their two
        // float arguments: 0, 5, 35, 40 and 60, 65.
        CreateSpawner("SwordsmenBasic3", "Road1", false, GetMission().GetEnemyLevel(), 2, 0f, 0, 60.0f);
        CreateSpawner("ArchersBasic3", "Road1", false, GetMission().GetEnemyLevel(), 2, 5.0f, 0, 65.0f);
        CreateSpawner("SwordsmenBasic3", "Road1", false, GetMission().GetEnemyLevel(), 2, 35.0f, 0, 60.0f);
        CreateSpawner("ArchersBasic3", "Road1", false, GetMission().GetEnemyLevel(), 2, 40.0f, 0, 65.0f);
        CreateSpawner("ArchersBasic1", "Road4", false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);
        CreateSpawner("HeavySwordsmenBasic3", "Sentry1", false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);
        CreateSpawner("HeavySwordsmenBasic3", "Sentry2", false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);
        CreateSpawner("HeavySwordsmenBasic3", "Sentry3", false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);
        CreateSpawner("HeavySwordsmenBasic3", "Sentry11", false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);
        CreateSpawner("HeavySwordsmenBasic3", "Sentry12", false, GetMission().GetEnemyLevel(), 1, 0f, 1, 0f);

        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
        DeployEnemy("HealthBox", "ObjectSmall3", false, GetMission().GetEnemyLevel());
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        // All three conditions must hold. Allies entering other colliders, or Lower after the
        // rabbits exist, only get the base handling.
        if (entity.IsPlayerAlly && collider == "Lower" && m_AnimalsGenericID == -1)
        {
            // The third argument comes from a random bool, so it can differ between runs. The
            // returned ID replaces -1 and closes the trigger.
            m_AnimalsGenericID = CreateSpawner("Rabbits", ECombatPathType.Bush, FGRandom.GetRandomBool(), 1, 2, 15.0f, 0, 30.0f);
        }
    }
}
