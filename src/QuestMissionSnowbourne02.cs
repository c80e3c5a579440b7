/*
 * Runs a reach-the-top mission in which any one unit entering the "Top" collider completes it.
 * Setup places towers, sentries, a campfire navmesh obstacle, a health box and an auto spawner for
 * bomb chickens on _ChickenPath. The first time a player ally enters "Lower", one rabbit spawner
 * is started; its stored ID stops later entries from creating more.
 */
using UnityEngine;

public class QuestMissionSnowbourne02 : ReachWaypointMission
{
    int m_AnimalsGenericID = -1;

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

        DeployEnemy(@"ArcheryTower", @"ObjectLarge3", false, GetMission().GetEnemyLevel());
        DeployEnemy(@"AlchemistTower", @"ObjectLarge5", false, GetMission().GetEnemyLevel());
        CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasic3", PathName = @"Sentry1" });
        CreateSpawner(new SpawnConfig { EnemyGroupName = @"AlchemistBasic3", PathName = @"Sentry2" });
        CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasic3", PathName = @"Sentry3" });
        CreateSpawner(new SpawnConfig { EnemyGroupName = @"ArchersBasic3", PathName = @"Sentry4" });
        SpawnNavmeshObstacle( CombatLoader.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

        CreateSpawner(new SpawnConfig { EnemyGroupName = @"HeavySwordsmenBasic2", PathName = @"Sentry11" });
        CreateSpawner(new SpawnConfig { EnemyGroupName = @"HeavySwordsmenBasic2", PathName = @"Sentry12" });
        CreateSpawner(new SpawnConfig { EnemyGroupName = @"ArchersBasic2", PathName = @"Sentry9" });
        CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenWithHeavy2", PathName = @"Patrol1", EnemyNumber = 3 });
        CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasic3", PathName = @"_QuestSentry1", EnemyNumber = 2 });
        

        DeployEnemy(@"HealthBox", @"ObjectSmall3", false, GetMission().GetEnemyLevel());

        // The last argument sets the spawner's timing to 10f.
        CreateAutoObjectSpawner(@"BombChickenCage", @"BombChickens", @"_ChickenPath", 10f);
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        // The m_AnimalsGenericID check makes this one-shot once CreateSpawner has returned an ID
        // other than -1.
        if (entity.IsPlayerAlly && collider == @"Lower" && m_AnimalsGenericID == -1)
        {
            m_AnimalsGenericID = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = @"Rabbits",
                EnemyNumber = 2,
                EnemyLevel = 1,
                PathType = ECombatPathType.Bush,
                PathReversed = FGRandom.GetRandomBool(),
                InitialDelay = 15f,
                SpawnDelay = 30f,
            });
        }
    }
}
