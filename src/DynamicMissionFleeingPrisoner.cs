/*
 * Sets up a hostage-rescue mission with a 90-second medium-difficulty survival time. It deploys
 * swordsmen and archer units on Road and Bush paths through SpawnDefaultUnit, and adds two ambient
 * passive-animal spawners whose delays and directions are drawn at random during setup.
 */
using System;

public class DynamicMissionFleeingPrisoner : HostageRescueMission {

    protected override TimeSpan SetMediumDifficultySurvivalTime ()
    {
        return new TimeSpan(0, 1, 30);
    }

    // Use this for initialization
    protected override void OnMissionSetup () {

        base.OnMissionSetup();
        SpawnDefaultUnit("SwordsmenBasic", 2, ECombatPathType.Road, 10, 30);
        SpawnDefaultUnit("ArchersBasic", 2, ECombatPathType.Bush, 20, 32);
        SpawnDefaultUnit("SwordsmenBasic", 2, ECombatPathType.Road, 30, 28, 0, true);

        // Easy and hard passive animals first appear after 15 to 45 seconds and then every 30 to
        // 60 seconds, always at level 1.
        CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15.0f, 45.0f),
            SpawnDelay = FGRandom.GetRandomFloat(30.0f, 60.0f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });

        CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveHard,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15.0f, 45.0f),
            SpawnDelay = FGRandom.GetRandomFloat(30.0f, 60.0f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });
    }
}
