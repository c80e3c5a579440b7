/*
 * Configures a hostage-rescue mission that sets a medium-difficulty survival time and adds road
 * and bush enemy spawners with staggered initial delays, plus two animal spawners.
 */
using System;
using UnityEngine;

public class DynamicMissionHeavyBombRescue : HostageRescueMission
{

	protected override TimeSpan SetMediumDifficultySurvivalTime()
	{
		// One minute forty seconds, that is 100 seconds.
		return new TimeSpan(0, 1, 40);
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// The first two spawners set neither TotalGroupsToSpawn nor SpawnDelay and leave them to
		// SpawnConfig's defaults.
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "AlchemistBasic2",
			PathType = ECombatPathType.Road,
			InitialDelay = 14f
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "HeavySwordsmenBasic3",
			PathType = ECombatPathType.Road,
			InitialDelay = 16f,
			EnemyNumber = 2
		});
		// The later spawners set TotalGroupsToSpawn 0 with a 28 or 38 second SpawnDelay; this one
		// also runs its road path reversed.
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "HeavySwordsmenBasic3",
			PathType = ECombatPathType.Road,
			InitialDelay = 22f,
			EnemyNumber = 2,
			PathReversed = true,
			TotalGroupsToSpawn = 0,
			SpawnDelay = 28f
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "HeavySwordsmenBasic3",
			PathType = ECombatPathType.Bush,
			InitialDelay = 45f,
			EnemyNumber = 2,
			TotalGroupsToSpawn = 0,
			SpawnDelay = 28f
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "AlchemistBasic2",
			PathType = ECombatPathType.Road,
			InitialDelay = 30f,
			TotalGroupsToSpawn = 0,
			SpawnDelay = 38f
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "AlchemistBasic2",
			PathType = ECombatPathType.Bush,
			PathReversed = true,
			InitialDelay = 40f,
			TotalGroupsToSpawn = 0,
			SpawnDelay = 38f
		});
		this.CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveEasy,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
		this.CreateSpawner(new SpawnConfig
		{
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
