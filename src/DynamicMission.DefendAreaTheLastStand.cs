/// <summary>
/// Configures an area-defence mission held for 120 seconds; no collider name is overridden, so the
/// base class's choice stands. Setup runs the base setup and then registers one undelayed swordsman
/// group on Road1, sixteen timed waves from 10 to 130 seconds, and two ambient animal spawners with
/// random timing. Several waves run one level below the mission's enemy level, which is read from
/// GetMission at each use.
/// </summary>
public class DynamicMissionDefendAreaTheLastStand : DefendAreaMission
{
	protected override float DefendForSeconds()
	{
		return 120f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// The first two spawners name their paths, Road1 and Road2. Every later infantry spawner
		// passes PathType Road instead of a path name.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			PathName = "Road1",
			EnemyNumber = 4,
			Behaviour = CombatBehaviour.FocusedAggressive,
			IgnorePathActions = true
		});
		// EnemyLevel is the mission level minus one. At mission level 3 this group spawns at 2,
		// and at mission level 1 it passes 0.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistsWithEscort",
			PathName = "Road2",
			InitialDelay = 10f,
			EnemyNumber = 3,
			EnemyLevel = GetMission().GetEnemyLevel() - 1
		});
		// Only some later waves lower the level: every alchemist wave and the swordsman waves at
		// 12 and 20 seconds pass mission level minus one. The others leave EnemyLevel at the
		// SpawnConfig default.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			PathType = ECombatPathType.Road,
			EnemyNumber = 3,
			InitialDelay = 12f,
			EnemyLevel = GetMission().GetEnemyLevel() - 1,
			Behaviour = CombatBehaviour.FocusedAggressive,
			IgnorePathActions = true
		});
		// From this spawner on, every infantry wave sets PathReversed to false and
		// TotalGroupsToSpawn to 1. The 12-second group above sets neither.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 3,
			InitialDelay = 20f,
			TotalGroupsToSpawn = 1,
			EnemyLevel = GetMission().GetEnemyLevel() - 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistsWithEscort",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 2,
			InitialDelay = 32f,
			TotalGroupsToSpawn = 1,
			EnemyLevel = GetMission().GetEnemyLevel() - 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasicWithArchers",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 3,
			InitialDelay = 40f,
			TotalGroupsToSpawn = 1
		});
		// Heavy swordsmen arrive singly at 52 and 100 seconds with FocusedAggressive and
		// IgnorePathActions, and as a pair at 124 seconds with neither.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 1,
			InitialDelay = 52f,
			TotalGroupsToSpawn = 1,
			Behaviour = CombatBehaviour.FocusedAggressive,
			IgnorePathActions = true
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasicWithArchers",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 3,
			InitialDelay = 60f,
			TotalGroupsToSpawn = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistsWithEscort",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 2,
			InitialDelay = 72f,
			TotalGroupsToSpawn = 1,
			EnemyLevel = GetMission().GetEnemyLevel() - 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 3,
			InitialDelay = 80f,
			TotalGroupsToSpawn = 1,
			Behaviour = CombatBehaviour.FocusedAggressive,
			IgnorePathActions = true
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 2,
			InitialDelay = 82f,
			TotalGroupsToSpawn = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasicWithArchers",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 3,
			InitialDelay = 92f,
			TotalGroupsToSpawn = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 1,
			InitialDelay = 100f,
			TotalGroupsToSpawn = 1,
			Behaviour = CombatBehaviour.FocusedAggressive,
			IgnorePathActions = true
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasicWithArchers",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 3,
			InitialDelay = 108f,
			TotalGroupsToSpawn = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 3,
			InitialDelay = 116f,
			TotalGroupsToSpawn = 1,
			Behaviour = CombatBehaviour.FocusedAggressive,
			IgnorePathActions = true
		});
		// This wave and the one at 130 seconds have delays beyond the 120 seconds returned by
		// DefendForSeconds.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 2,
			InitialDelay = 124f,
			TotalGroupsToSpawn = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 3,
			InitialDelay = 130f,
			TotalGroupsToSpawn = 1
		});
		// As in the Embargo mission, direction, first delay and repeat delay are drawn once when
		// this initializer runs. Both ambient spawners pass TotalGroupsToSpawn 0 and level 1.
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
