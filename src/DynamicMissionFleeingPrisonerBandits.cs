/*
 * Sets up a hostage-rescue mission with a 60-second medium-difficulty survival time. It deploys
 * bandit swordsmen on a Road path and bandit archers on a Bush path, plus two ambient
 * passive-animal spawners whose delays and directions are drawn at random during setup.
 */
using System;

public class DynamicMissionFleeingPrisonerBandits : HostageRescueMission {

    protected override TimeSpan SetMediumDifficultySurvivalTime ()
    {
        return new TimeSpan(0, 1, 00);
    }

    // Use this for initialization
    protected override void OnMissionSetup () {

        base.OnMissionSetup();
        SpawnDefaultUnit("BanditSwordsmen", 2, ECombatPathType.Road, 10, 18);
        SpawnDefaultUnit("BanditArchers", 2, ECombatPathType.Bush, 20, 18);

        // Animal groups start 15 to 45 seconds in and repeat with a 30 to 60 second delay, both
        // drawn once here, at level 1.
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
