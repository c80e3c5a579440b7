/// <summary>
/// Sets up a defend-the-area mission tied to the collider named Bottom, supplying 100 and 76 as its
/// two defend times. Every spawner is created during setup. Five spawners cover hostile and passive
/// animals. SpawnEnemies then adds seven human groups on road paths, each starting later than the
/// one before.
/// </summary>
public class DynamicMissionDefendTheBearDen : DefendAreaMission
{
	protected override string NameOfCollider()
	{
		return "Bottom";
	}

	protected override float DefendForSeconds()
	{
		return 100f;
	}

	protected override float OverwriteDefendTime()
	{
		return 76f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// The first hostile animal spawner sets no delays. The next two use start delays of 40 and
		// 75 seconds with spawn delays of 40 and 60.
		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalAggressiveHard,
			PathName = "Patrol4",
			PathReversed = FGRandom.GetRandomBool()
		});
		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalAggressiveHard,
			PathName = "Bush2",
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = 40f,
			SpawnDelay = 40f,
			TotalGroupsToSpawn = 0
		});
		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalAggressiveHard,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = 75f,
			SpawnDelay = 60f,
			TotalGroupsToSpawn = 0
		});
		// Ambient passive animals at level 1, with random start and spawn delays.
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
		SpawnEnemies();
	}

	private void SpawnEnemies()
	{
		// num accumulates the start delays, giving 0, 12, 22, 32, 42, 52 and 62 seconds for the
		// seven groups in order. Changing one increment shifts every later group.
		float num = 0f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersWithLeader",
			EnemyNumber = 3,
			PathType = ECombatPathType.Road,
			InitialDelay = num
		});
		num += 12f;
		// Three groups, at 12, 32 and 62 seconds, use FocusedAggressive behaviour; the others
		// leave Behaviour unset.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			EnemyNumber = 2,
			PathType = ECombatPathType.Road,
			InitialDelay = num,
			Behaviour = CombatBehaviour.FocusedAggressive
		});
		num += 10f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AttackDogsWithHandler",
			EnemyNumber = 4,
			PathType = ECombatPathType.Road,
			InitialDelay = num
		});
		num += 10f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			EnemyNumber = 2,
			PathType = ECombatPathType.Road,
			InitialDelay = num,
			Behaviour = CombatBehaviour.FocusedAggressive
		});
		num += 10f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			EnemyNumber = 2,
			PathType = ECombatPathType.Road,
			InitialDelay = num
		});
		num += 10f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			EnemyNumber = 2,
			PathType = ECombatPathType.Road,
			InitialDelay = num
		});
		num += 10f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersWithEscort",
			EnemyNumber = 3,
			PathType = ECombatPathType.Road,
			InitialDelay = num,
			Behaviour = CombatBehaviour.FocusedAggressive
		});
	}
}
