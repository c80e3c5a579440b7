/*
 * Configures an area-defence mission in which the collider named "Top" must be held for 80
 * seconds. All the work happens in setup. It runs the base setup first, then registers spawners
 * and fixed enemies through the inherited CreateSpawner and DeployEnemy calls: an opening pair of
 * animal groups, two alchemist towers, ten timed infantry waves and two ambient animal spawners.
 */
using UnityEngine;

public class DynamicMissionDefendAreaEmbargo : DefendAreaMission
{
	private GameObject m_marker;

	protected override string NameOfCollider()
	{
		return "Top";
	}

	protected override float DefendForSeconds()
	{
		return 80f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// The passive group fixes EnemyLevel at 1. The aggressive group below leaves EnemyLevel at
		// the SpawnConfig default and waits 1.5 seconds instead.
		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveEasy,
			PathName = "Bush3",
			PathReversed = true,
			EnemyLevel = 1
		});
		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalAggressiveEasy,
			PathName = "Bush3",
			PathReversed = true,
			InitialDelay = 1.5f
		});
		// Unlike the spawners, the towers take the mission's own enemy level, read on each call,
		// and stand on the ObjectLarge2 and ObjectLarge3 points.
		DeployEnemy("AlchemistTowerEasy", "ObjectLarge2", false, GetMission().GetEnemyLevel());
		DeployEnemy("AlchemistTowerEasy", "ObjectLarge3", false, GetMission().GetEnemyLevel());
		// The ten scripted waves are listed in InitialDelay order from 12 to 105 seconds, and each
		// sets TotalGroupsToSpawn to 1. Swordsman waves use FocusedAggressive, while archer waves
		// omit Behaviour and keep the default. Roads rotate 1, 3, 2, 4 and then repeat, and the
		// last two waves both use Road1.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Road1",
			PathReversed = true,
			InitialDelay = 12f,
			EnemyNumber = 4,
			TotalGroupsToSpawn = 1,
			Behaviour = CombatBehaviour.FocusedAggressive
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasicWithArchers",
			PathName = "Road3",
			PathReversed = true,
			InitialDelay = 20f,
			EnemyNumber = 3,
			TotalGroupsToSpawn = 1,
			Behaviour = CombatBehaviour.FocusedAggressive
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersWithLeader",
			PathName = "Road2",
			PathReversed = true,
			InitialDelay = 32f,
			EnemyNumber = 4,
			TotalGroupsToSpawn = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Road4",
			PathReversed = true,
			InitialDelay = 45f,
			EnemyNumber = 4,
			TotalGroupsToSpawn = 1,
			Behaviour = CombatBehaviour.FocusedAggressive
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersWithLeader",
			PathName = "Road1",
			PathReversed = true,
			InitialDelay = 58f,
			EnemyNumber = 4,
			TotalGroupsToSpawn = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Road3",
			PathReversed = true,
			InitialDelay = 68f,
			EnemyNumber = 3,
			TotalGroupsToSpawn = 1,
			Behaviour = CombatBehaviour.FocusedAggressive
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersWithLeader",
			PathName = "Road2",
			PathReversed = true,
			InitialDelay = 78f,
			EnemyNumber = 4,
			TotalGroupsToSpawn = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Road4",
			PathReversed = true,
			InitialDelay = 88f,
			EnemyNumber = 4,
			TotalGroupsToSpawn = 1,
			Behaviour = CombatBehaviour.FocusedAggressive
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersWithLeader",
			PathName = "Road1",
			PathReversed = true,
			InitialDelay = 98f,
			EnemyNumber = 4,
			TotalGroupsToSpawn = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Road1",
			PathReversed = true,
			InitialDelay = 105f,
			EnemyNumber = 4,
			TotalGroupsToSpawn = 1,
			Behaviour = CombatBehaviour.FocusedAggressive
		});
		// The path direction, first delay and repeat delay are drawn once, when this initializer
		// runs, so they stay fixed for the mission. These spawners pass TotalGroupsToSpawn 0,
		// unlike the scripted waves.
		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveEasy,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
		CreateSpawner(new SpawnConfig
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
