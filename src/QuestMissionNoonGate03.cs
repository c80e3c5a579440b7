/*
 * Sets up a destroy-objects mission whose one objective is a wooden chest. The chest is guarded by
 * one-enemy sentry spawners, a two-archer patrol, two towers and a hideout, and a campfire blocks
 * navigation. The ID of the patrol spawner is kept. When that group is wiped out, OnGroupDestroyed
 * answers with a delayed swordsmen-and-archers wave on one of two roads picked at random.
 */
using UnityEngine;

public class QuestMissionNoonGate03 : DestroyObjectsMission
{
    /// <summary>
    /// Holds -1 until OnMissionSetup stores the ID that CreateSpawner returns for the patrol.
    /// </summary>
    private int m_patrol01 = -1;

    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CHEST_NAME");
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // The chest's level follows the mission's enemy level, and its label is the same localised
        // string that GetObjectName returns.
        CreateDestroyableUnit("WoodChest2", "ObjectLarge2", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CHEST_NAME"), ObjectiveType.Blueprint);

        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

        CreateSpawner(new SpawnConfig() { EnemyGroupName = "SwordsmenBasic2", PathName = "Sentry1", EnemyNumber = 1 });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "ArchersBasic2", PathName = "Sentry2", EnemyNumber = 1 });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "SwordsmenBasic2", PathName = "Sentry3", EnemyNumber = 1 } );
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "ArchersBasic2", PathName = "Sentry4", EnemyNumber = 1 });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "SwordsmenBasic2", PathName = "Sentry7", EnemyNumber = 1 });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "SwordsmenBasic2", PathName = "Sentry10", EnemyNumber = 1 });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "SwordsmenBasic2", PathName = "Sentry12", EnemyNumber = 1 });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "ArchersBasic2", PathName = "Patrol4", EnemyNumber = 1 });

        // Only this spawner's ID is stored, because it alone drives the follow-up wave in
        // OnGroupDestroyed.
        m_patrol01 = CreateSpawner(new SpawnConfig() { EnemyGroupName = "ArchersBasic3", PathName = "Patrol1r", EnemyNumber = 2 });

        DeployEnemy(new EnemyConfig() { CharID = "AlchemistTower", PathName = "ObjectLarge4" } );
        DeployEnemy(new EnemyConfig() { CharID = "ArcheryTowerMedium", PathName = "ObjectLarge1" });

        DeployEnemy(new EnemyConfig() { CharID = "Hideout", PathName = "HidingSpot3" });
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        base.OnGroupDestroyed(spawnerID, fledMembers);

        // Only the stored patrol triggers the wave; any other group that is destroyed gets just
        // the base handling.
        if (spawnerID == m_patrol01)
        {
            string pathName = string.Empty;
            // With roadOne true the wave takes Road1, otherwise Road4, so the route can differ
            // between runs.
            bool roadOne = FGRandom.GetRandomBool();
            if (roadOne)
            {
                pathName = "Road1";
            }
            else
            {
                pathName = "Road4";
            }
            // InitialDelay 15 and SpawnDelay 25 hold the two-enemy wave back instead of placing it
            // on the road the moment the patrol dies.
            CreateSpawner(new SpawnConfig() { EnemyGroupName = "SwordsmenBasicWithArchers2", PathName = pathName, EnemyNumber = 2, InitialDelay = 15, SpawnDelay = 25 });
        }
    }
}
