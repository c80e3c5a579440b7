/*
 * Builds a timed survival mission. After the base setup it creates a fixed schedule of enemy
 * spawners, places two archery towers at randomly chosen large-object slots, and adds two passive
 * animal spawners with randomised timings. The survival clock does not start during setup; it
 * starts only when the player is deployed, so the 110-second medium-difficulty target counts from
 * that moment.
 */
using System;
using UnityEngine;

public class DynamicMissionHoldOutHard : SurvivalMission
{
    public DynamicMissionHoldOutHard() {}
    private int my_Rand1 = -1;
    private int my_Rand2 = -1;

    /// <summary>
    /// Survival target returned for medium difficulty: 110 seconds.
    /// </summary>
    protected override TimeSpan SetMediumDifficultySurvivalTime()
    {
        return TimeSpan.FromSeconds( 110.0 );
    }

    protected override void OnMissionSetup()
    {
        // The first spawner below uses delays of 0 and follows the named route Patrol5 in reverse.
        // The later spawners pick a path type, road or bush, instead of a named route.
        base.OnMissionSetup();

        //The survival onslaught of enemies

        CreateSpawner( new SpawnConfig()
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathName = "Patrol5",
            EnemyNumber = 3,
            InitialDelay = 0,
            TotalGroupsToSpawn = 1,
            SpawnDelay = 0,
            PathReversed = true
        } );
        // The remaining spawners are staggered by InitialDelay, rising from 8 to 145 seconds, with
        // road groups and bush groups alternating through the schedule.
        CreateSpawner( new SpawnConfig()
        {
            EnemyGroupBaseName = "SwordsmenBasicWithArchers",
            PathType = ECombatPathType.Road,
            EnemyNumber = 3,
            InitialDelay = 8,
            TotalGroupsToSpawn = 1,
            SpawnDelay = 30,
            PathReversed = false
        } );
        // Bush spawners choose their direction with a random bool at setup, so the side a group
        // approaches from can differ between runs. This is the only soldier spawner given a
        // TotalGroupsToSpawn of 0.
        CreateSpawner( new SpawnConfig()
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathType = ECombatPathType.Bush,
            EnemyNumber = 3,
            InitialDelay = 14,
            TotalGroupsToSpawn = 0,
            SpawnDelay = 45,
            PathReversed = FGRandom.GetRandomBool()
        } );
        CreateSpawner( new SpawnConfig()
        {
            EnemyGroupBaseName = "ArchersBasic",
            PathType = ECombatPathType.Road,
            EnemyNumber = 2,
            InitialDelay = 35,
            TotalGroupsToSpawn = 1,
            SpawnDelay = 60,
            PathReversed = false
        } );
        CreateSpawner( new SpawnConfig()
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathType = ECombatPathType.Bush,
            EnemyNumber = 4,
            InitialDelay = 55,
            TotalGroupsToSpawn = 1,
            SpawnDelay = 75,
            PathReversed = FGRandom.GetRandomBool()
        } );
        CreateSpawner( new SpawnConfig()
        {
            EnemyGroupBaseName = "HeavySwordsmenBasic",
            PathType = ECombatPathType.Road,
            EnemyNumber = 3,
            InitialDelay = 70,
            TotalGroupsToSpawn = 1,
            SpawnDelay = 90,
            PathReversed = false
        } );
        CreateSpawner( new SpawnConfig()
        {
            EnemyGroupBaseName = "SwordsmenBasicWithArchers",
            PathType = ECombatPathType.Road,
            EnemyNumber = 3,
            InitialDelay = 85,
            TotalGroupsToSpawn = 1,
            SpawnDelay = 105,
            PathReversed = false
        } );
        CreateSpawner( new SpawnConfig()
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathType = ECombatPathType.Bush,
            EnemyNumber = 2,
            InitialDelay = 100,
            TotalGroupsToSpawn = 1,
            SpawnDelay = 120,
            PathReversed = FGRandom.GetRandomBool()
        } );
        CreateSpawner( new SpawnConfig()
        {
            EnemyGroupBaseName = "ArchersBasic",
            PathType = ECombatPathType.Road,
            EnemyNumber = 2,
            InitialDelay = 115,
            TotalGroupsToSpawn = 1,
            SpawnDelay = 130,
            PathReversed = false
        } );
        CreateSpawner( new SpawnConfig()
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathType = ECombatPathType.Bush,
            EnemyNumber = 3,
            InitialDelay = 130,
            TotalGroupsToSpawn = 1,
            SpawnDelay = 75,
            PathReversed = FGRandom.GetRandomBool()
        } );
        CreateSpawner( new SpawnConfig()
        {
            EnemyGroupBaseName = "HeavySwordsmenBasic",
            PathType = ECombatPathType.Road,
            EnemyNumber = 3,
            InitialDelay = 145,
            TotalGroupsToSpawn = 1,
            SpawnDelay = 90,
            PathReversed = false
        } );

        //The Watchtowers for extra damage
        my_Rand1 = FGRandom.GetRandomInt( 1, 5 );
        // Each roll comes from FGRandom with the arguments 1 and 5. The result is appended to
        // "ObjectLarge" to name the slot where a tower is placed.
        my_Rand2 = FGRandom.GetRandomInt( 1, 5 );

        // Equal rolls would put both towers on the same slot, so the fallback forces the two
        // distinct slots 1 and 3. For example, rolls of 4 and 4 become 1 and 3, while rolls of 2
        // and 5 are kept unchanged.
        if ( my_Rand1 == my_Rand2 )
        {
            my_Rand1 = 1;
            my_Rand2 = 3;
        }

        // Both towers are deployed at the mission's enemy level, unlike the animals below, which
        // are fixed at level 1.
        DeployEnemy( "ArcheryTowerMedium", "ObjectLarge" + my_Rand1, false, GetMission().GetEnemyLevel() );
        DeployEnemy( "ArcheryTowerMedium", "ObjectLarge" + my_Rand2, false, GetMission().GetEnemyLevel() );


        //Animal passives
        CreateSpawner( new SpawnConfig()
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat( 15f, 45f ),
            SpawnDelay = FGRandom.GetRandomFloat( 30f, 60f ),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        } );
        // Each animal spawner draws its own first delay from 15 to 45 seconds and its repeat delay
        // from 30 to 60 seconds, once at setup. Both animal spawners use bush paths with a random
        // direction.
        CreateSpawner( new SpawnConfig()
        {
            GroupType = EnemyGroupType.AnimalPassiveHard,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat( 15f, 45f ),
            SpawnDelay = FGRandom.GetRandomFloat( 30f, 60f ),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        } );
    }

    protected override void OnPlayerDeployed()
    {
        // The survival timer starts here rather than in setup, so time spent before deployment
        // does not count toward the 110 seconds.
        StartSurvivalTimer();
    }
}
