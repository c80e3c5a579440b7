using UnityEngine;
using SelvoTra;
using PQSclient;



/// <summary>
/// GvC MISSION 2 - Summary
/// =========================
/// Hero Quest mission mold holm 5 "storming the fortress"
/// Location: Castle
///
/// 1: Destroy the wooden chest.
///
/// GvC MISSION 2 - Detail
/// ======================
/// It's a destroy object mission.
/// 2 groups of soldiers will guard the area, and squads of burrowers will appear
/// when the player reaches the middle region.
/// Soldiers will come down the road when the player reaches the upper region.
/// </summary>


public class QuestMissionMoldHolm02 : DestroyObjectsMission
{
    #region Vars

    bool burrowersSpawn;
    bool SoldiersSpawn;

    #endregion

    protected override string GetObjectName() { return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CHEST_NAME"); }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // The chest is seven levels above the enemy level, e.g. enemy level 3 gives a level 10
        // chest.
        CreateDestroyableUnit("WoodChest2", "_QuestChest", GetMission().GetEnemyLevel() + 7, StringLocalisation.Localise("STRING_DESTROY_CHEST"), ObjectiveType.Crate);

        // Two guard groups of three are placed at setup and spawn only once each.
        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "SwordsmenBasicWithArchers3",
            PathName = "Sentry12",
            EnemyNumber = 3,
            TotalGroupsToSpawn = 1,
        });
        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "SwordsmenBasicWithArchers3",
            PathName = "Sentry11",
            EnemyNumber = 3,
            TotalGroupsToSpawn = 1,
        });
    }

    /// <summary>
    /// Five burrowers across three paths, started only once by the "Middle" trigger.
    /// </summary>
    protected void StartSpawningReinforcements()
    {
        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Burrowers1",
            PathName = "_questBurrowersPatrol01",
            EnemyNumber = 2,
            TotalGroupsToSpawn = 1,
        });
        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Burrowers1",
            PathName = "_questBurrowersPatrol02",
            EnemyNumber = 1,
            TotalGroupsToSpawn = 1,
        });
        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Burrowers1",
            PathName = "_questBurrowersPatrol03",
            EnemyNumber = 2,
            TotalGroupsToSpawn = 1,
        });
    }

    /// <summary>
    /// These two spawners set SpawnDelay but no TotalGroupsToSpawn.
    /// </summary>
    protected void spawnSoldiers()
    {
        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "HeavyWithArchers2",
            PathName = "Road1",
            EnemyNumber = 2,
            SpawnDelay = 12.0f,
        });
        CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "ArchersBasic3",
            PathName = "Road1",
            EnemyNumber = 2,
            SpawnDelay = 16.0f,
        });
    }

    /// <summary>
    /// The base OnEntityEntered is not called here, unlike in the other missions.
    /// </summary>
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        if (entity.IsPlayerAlly)
        {
            if (collider == "Middle" && !burrowersSpawn)
            {
                StartSpawningReinforcements();
                burrowersSpawn = true;
            }

            if(collider == "Upper" && !SoldiersSpawn)
            {
                spawnSoldiers();
                SoldiersSpawn = true;
            }
        }
    }

}
