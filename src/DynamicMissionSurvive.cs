/*
 * Runs a survival fight whose timer starts when the player deploys, with all waves scheduled by
 * spawners created at setup. The required time is 1.8 minutes on Easy and 1.6 otherwise. Waves of
 * swordsmen, archers, alchemists, heavy swordsmen and dog handlers arrive on patrol, road and bush
 * paths at initial delays that rise from 0 to 125. Two passive animal spawners run alongside them
 * on random timings.
 */
using System;
using UnityEngine;

public class DynamicMissionSurvive : SurvivalMission
{
	public DynamicMissionSurvive()
		: base()
	{
	}

	protected override TimeSpan SetMediumDifficultySurvivalTime()
	{
		// Easy gets 1.8 minutes (108 seconds) and every other difficulty gets 1.6 (96 seconds).
		if(GetMissionDifficulty() == (int)Difficulty.Easy)
			return TimeSpan.FromMinutes(1.8f);
		else
			return TimeSpan.FromMinutes(1.6f);
	}

	protected override void OnPlayerDeployed()
	{
		// The survival clock waits for deployment rather than setup, so time spent before
		// deploying does not count.
		StartSurvivalTimer();
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		// The two patrol groups start at once, and the later waves are timed by InitialDelay; bush
		// waves mostly take a random direction.
		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Patrol5",
			EnemyNumber = 3,
			InitialDelay = 0
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Patrol3",
			EnemyNumber = 2,
			InitialDelay = 0
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "SwordsmenBasic",
			PathType = ECombatPathType.Road,
			EnemyNumber = 2,
			InitialDelay = 20
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "ArchersBasic",
			PathType = ECombatPathType.Road,
			EnemyNumber = 1,
			InitialDelay = 20
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "ArchersBasic",
			PathType = ECombatPathType.Bush,
			EnemyNumber = 2,
			InitialDelay = 30,
			PathReversed = FGRandom.GetRandomBool()
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "SwordsmenBasic",
			PathType = ECombatPathType.Bush,
			EnemyNumber = 3,
			InitialDelay = 40,
			PathReversed = FGRandom.GetRandomBool()
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "SwordsmenBasic",
			PathType = ECombatPathType.Road,
			EnemyNumber = 4,
			InitialDelay = 46,
			PathReversed = true
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "ArchersBasic",
			PathType = ECombatPathType.Road,
			EnemyNumber = 2,
			InitialDelay = 55
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "AlchemistBasic",
			PathType = ECombatPathType.Bush,
			EnemyNumber = 1,
			InitialDelay = 65,
			PathReversed = FGRandom.GetRandomBool()
		});

		// Only this wave sets TotalGroupsToSpawn to 1; the other scheduled waves leave it unset.
		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathType = ECombatPathType.Road,
			EnemyNumber = 2,
			TotalGroupsToSpawn = 1,
			InitialDelay = 70,
			PathReversed = true
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "AttackDogsWithHandler",
			PathType = ECombatPathType.Bush,
			EnemyNumber = 4,
			InitialDelay = 80,
			PathReversed = FGRandom.GetRandomBool()
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "AlchemistsWithSwordsmen",
			PathType = ECombatPathType.Road,
			EnemyNumber = 3,
			InitialDelay = 80
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "SwordsmenBasic",
			PathType = ECombatPathType.Bush,
			EnemyNumber = 3,
			InitialDelay = 95,
			PathReversed = FGRandom.GetRandomBool()
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "ArchersBasic",
			PathType = ECombatPathType.Road,
			EnemyNumber = 2,
			InitialDelay = 105
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "AlchemistBasic",
			PathType = ECombatPathType.Bush,
			EnemyNumber = 1,
			InitialDelay = 120,
			PathReversed = FGRandom.GetRandomBool()
		});

		// The last scheduled wave, at delay 125, brings heavy swordsmen with a leader along the
		// reversed road.
		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "HeavySwordsmenWithLeader",
			PathType = ECombatPathType.Road,
			EnemyNumber = 3,
			InitialDelay = 125,
			PathReversed = true
		});

		// The level 1 passive animals first appear after 15 to 45 and then every 30 to 60, and
		// each of these values is drawn once at setup.
		CreateSpawner(new SpawnConfig {
			GroupType = EnemyGroupType.AnimalPassiveEasy,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});

		CreateSpawner(new SpawnConfig {
			GroupType = EnemyGroupType.AnimalPassiveHard,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
	}
}
