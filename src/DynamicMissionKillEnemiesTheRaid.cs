/*
 * Sets up a forest-camp kill mission and drives its reinforcements from mission events.
 * OnMissionSetup places the campfire, two tents, two food boxes, sentries, a dog-handler patrol,
 * road archers and swordsmen, and two ambient animal spawners. OnEntityEntered fires a one-time
 * ambush when a player unit reaches the "Middle" collider, and its makeup depends on RogerAnimal.
 * OnGroupDestroyed links spawner IDs into follow-up road spawns and sets RogerAnimal, so which
 * groups have died shapes what comes next. Destroyed tents can also release alchemists on the
 * tent's own path.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Kill Enemies The Raid.
/// 
/// Forest camp. Player enters top path, enemies spawn along top. Player clears path. From middle collision, enemies split, half go to the path between the bushes, to their front, half go down the middle path.
/// 2 enemies alert eachother near bushes at top, these spawn when player hits collider or on a timer. Clearing the two groups of 3 leads to the path having two 3 man spawns behind them on:
/// sentry path.
/// Path at the top has a 3 man guard spawner.
/// </summary>
public class DynamicMissionKillEnemiesTheRaid : KillEnemiesMission
{
    /// <summary>
    /// Spawner IDs for the road reinforcement chain, with -1 meaning not yet assigned. Several are
    /// reassigned inside OnGroupDestroyed, so one field can track different groups over the
    /// mission; Archer1ID first holds the Patrol4 dog-handler group and later a road archer group.
    /// </summary>
    private int             Swordsman3ID = -1;
    private int             Swordsman4ID = -1;
    private int             Archer1ID = -1;
    private int             Archer2ID = -1;
    private int             Archer3ID = -1;
    private int             Archer4ID = -1;
    private int             Archer5ID = -1;
    /// <summary>
    /// Set by the first "Middle" entry; while it stays -1 that ambush can still trigger.
    /// </summary>
    private int             DogUnit1ID = -1;
    /// <summary>
    /// Becomes true once the group tracked by Archer1ID is destroyed, and is read on "Middle" entry
    /// to choose between the dog ambush and the alchemist escort.
    /// </summary>
    private bool            RogerAnimal = false;
    /// <summary>
    /// Starts with the two tents deployed in setup; OnGroupDestroyed removes a tent after spawning
    /// its alchemists.
    /// </summary>
    private List<CombatEntity> Tents = new List<CombatEntity>();
    
    public DynamicMissionKillEnemiesTheRaid()
    {

    }
    
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        // Kill target handed to the base class for medium difficulty.
        return 20;
    }
    
    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.m_campfirePrefab, "Campfire", 1);
        Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "ObjectLarge4" }));
        Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "ObjectLarge2" }));
        DeployEnemy(new EnemyConfig() { CharID = "FoodBox", PathType = ECombatPathType.ObjectSmall });
        DeployEnemy(new EnemyConfig() { CharID = "FoodBox", PathType = ECombatPathType.ObjectSmall });

        CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry1", PathReversed = true, EnemyNumber = 1, TotalGroupsToSpawn = 1 });
        CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry4", PathReversed = true, EnemyNumber = 1, TotalGroupsToSpawn = 1 });
        // Destroying this dog-handler group spawns heavy swordsmen on the road and sets
        // RogerAnimal, which changes the later "Middle" ambush.
        Archer1ID = CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "AttackDogsWithHandler", PathName = "Patrol4", PathReversed = false, EnemyNumber = 3, TotalGroupsToSpawn = 1 });
        Archer2ID = CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "ArchersBasic", PathName = "Road1", PathReversed = false, EnemyNumber = 2, TotalGroupsToSpawn = 1, InitialDelay = 0.0f });
        // Uses the same TotalGroupsToSpawn value of 0 as the ambient animal spawners below, with a
        // 30 delay before and between groups.
        CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Road2", PathReversed = false, EnemyNumber = 2, TotalGroupsToSpawn = 0, InitialDelay = 30.0f, SpawnDelay = 30.0f });

        // Direction and delays are drawn once here: first delay 15 to 45, gap 30 to 60. Each run
        // differs, but one run keeps the same values.
        CreateSpawner(new SpawnConfig() { GroupType = EnemyGroupType.AnimalPassiveEasy, PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), InitialDelay = FGRandom.GetRandomFloat(15, 45), SpawnDelay = FGRandom.GetRandomFloat(30, 60), TotalGroupsToSpawn = 0, EnemyLevel = 1 });
        CreateSpawner(new SpawnConfig() { GroupType = EnemyGroupType.AnimalPassiveHard, PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), InitialDelay = FGRandom.GetRandomFloat(15, 45), SpawnDelay = FGRandom.GetRandomFloat(30, 60), TotalGroupsToSpawn = 0, EnemyLevel = 1 });
    }

    protected override int GetEnemiesTypeAllowedToKillMask()
    {
        return 3;
    }
    
    protected override bool AllowedToKillCheck(CombatEntity entity)
    {
        // Only entities reporting IsAggressive pass this check for the kill count.
        return entity.IsAggressive;
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);
        
        if (entity.IsPlayerControllable)
        {            
            // The -1 guard makes this run only for the first player entry into "Middle", as long
            // as CreateSpawner returns an ID other than -1.
            if (collider == "Middle" && DogUnit1ID == -1)
            {                
                // The two branches cannot both run, because nothing between them changes
                // RogerAnimal.
                if (RogerAnimal)
                {
                    DogUnit1ID = CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "AttackDogs", PathName = "Bush2", EnemyNumber = 2, TotalGroupsToSpawn = 1 });
                    CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "AttackDogs", PathName = "Bush2", PathReversed = true, EnemyNumber = 2, TotalGroupsToSpawn = 1 });
                    CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "AttackDogsWithHandler", PathName = "Bush1", PathReversed = false, EnemyNumber = 3, TotalGroupsToSpawn=1 });
                }                

                if (!RogerAnimal)
                {
                    DogUnit1ID = CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "AlchemistsWithEscort", PathName = "Road1", EnemyNumber = 3, TotalGroupsToSpawn = 1 });                        
                }
            }            
        }
    }
    
    public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
    {
        // Each check compares against the field's current value, and branches reassign fields, so
        // the chain loops. Archer3ID leads to Archer5ID, which leads back to Archer3ID. Archer4ID
        // leads to Archer1ID, then Swordsman3ID, then Archer3ID.
        if (spawnerID == Archer1ID)
        {
            Swordsman3ID = SpawnDefaultUnit("HeavySwordsmenBasic", 2, ECombatPathType.Road, 0, 0, 1, false);
            RogerAnimal = true;
        }        

        if (spawnerID == Archer2ID)        
            Swordsman4ID = SpawnDefaultUnit("SwordsmenBasic", 2, ECombatPathType.Road, 5, 0, 1, false);
        
        if (spawnerID == Swordsman3ID)
            Archer3ID = SpawnDefaultUnit("ArchersBasic", 2, ECombatPathType.Road, 5, 0, 1, false);
        
        if (spawnerID == Swordsman4ID)        
            Archer4ID = SpawnDefaultUnit("SwordsmenBasic", 2, ECombatPathType.Road, 0, 0, 1, false);        

        if (spawnerID == Archer3ID)        
            Archer5ID = SpawnDefaultUnit("HeavySwordsmenBasic", 2, ECombatPathType.Road, 5, 0, 1, false);

        if (spawnerID == Archer4ID)
            Archer1ID = SpawnDefaultUnit("ArchersBasic", 2, ECombatPathType.Road, 5, 0, 1, false);
        
        if (spawnerID == Archer5ID)
            Archer3ID = SpawnDefaultUnit("SwordsmenBasic", 2, ECombatPathType.Road, 5, 0, 1, false);

        // Trace with the two setup tents: the first destroyed tent has Count 2 > 1, so it spawns
        // AlchemistBasic3 on its path and is removed. The other tent then meets Count 1, and no
        // tent spawn runs for it.
        if (Tents.Count > 1 && Tents.Contains(lastDeadEntity) == true)
        {
            CreateSpawner("AlchemistBasic3", lastDeadEntity.Path.name, false, GetMission().GetEnemyLevel(), 1, 0, 1, 0);
            Tents.Remove(lastDeadEntity);
        }

        if (Tents.Count > 2 && Tents.Contains(lastDeadEntity) == true)
        {
            CreateSpawner("AlchemistsWithEscort3", lastDeadEntity.Path.name, false, GetMission().GetEnemyLevel(), 1, 0, 1, 0);
            Tents.Remove(lastDeadEntity);
        }
    }
}
