/*
 * Runs a destroy-the-cart mission. Setup places six single sentries, the cart as the destroyable
 * objective, two patrols and two animal spawners. The Patrol4 group's spawner ID is kept in
 * m_AandS02ID, and OnGroupDestroyed replaces that group on a road path up to ten times, counting
 * in SpawnNum. OnEntityEntered adds a road group when a player-controlled unit enters the Middle
 * collider while m_AandS02ID is -1.
 */
using UnityEngine;

public class DynamicMissionBrokenCart : DestroyObjectsMission
{

    /// <summary>
    /// Counts the replacements made so far. With the &lt; 10 test, replacements happen while
    /// SpawnNum is 0 through 9, so there are at most ten, after which m_AandS02ID keeps the last
    /// ID.
    /// </summary>
    int SpawnNum = 0;

    int m_AandS02ID = -1;

    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CART_NAME");
    }

    protected override float DelayMissionCompleteTime()
    {
        return 2.0f;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        SpawnDefaultUnit("SwordsmenBasic", 1, "Sentry7");
        SpawnDefaultUnit("SwordsmenBasic", 1, "Sentry6");
        SpawnDefaultUnit("SwordsmenBasic", 1, "Sentry10");
        SpawnDefaultUnit("SwordsmenBasic", 1, "Sentry8");
        SpawnDefaultUnit("ArchersBasic", 1, "Sentry9");
        SpawnDefaultUnit("ArchersBasic", 1, "Sentry11");

        CreateDestroyableUnit("StationaryCart", "ObjectLarge2", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_CART"), ObjectiveType.Cart);

        // The second group is replaced when it is destroyed.
        SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, "Patrol2r", 0.0f, 0.0f, 1, false);
        // OnGroupDestroyed matches the ID returned here. The Patrol2r group is not tracked and is
        // never replaced.
        m_AandS02ID = SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, "Patrol4", 0.0f, 0.0f, 1, false);

        // Spawn wandering animals.

        CreateSpawner(new SpawnConfig()
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15.0f, 45.0f),
            SpawnDelay = FGRandom.GetRandomFloat(30.0f, 60.0f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1,
        });
        CreateSpawner(new SpawnConfig()
        {
            GroupType = EnemyGroupType.AnimalPassiveHard,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15.0f, 45.0f),
            SpawnDelay = FGRandom.GetRandomFloat(30.0f, 60.0f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1,
        });
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        if (entity.IsPlayerControllable && collider == "Middle" && m_AandS02ID == -1)
        {
            SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, ECombatPathType.Road);
        }
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        if (spawnerID == m_AandS02ID && SpawnNum < 10)
        {
            // Storing the new ID lets the replacement group's own destruction match on the next
            // call, which chains the replacements.
            m_AandS02ID = SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, ECombatPathType.Road, 5.0f, 0.0f, 1, false);
            ++SpawnNum;
        }
    }
}
