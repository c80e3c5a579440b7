/// <summary>
/// Sets up a kill mission whose main target is an alchemist tower. Setup reads the mission
/// difficulty once, spawns three single sentries, and picks a tower set for difficulty 1, 2, or 3
/// and above. Difficulties of 2 and above also get a road wave. It then marks the tower as the main
/// target and adds passive-animal spawners. Update checks the tower every frame, and the first time
/// it is damaged or becomes aware, StartSpawningReinforcements creates four bush spawners. The
/// spawnersActive flag ensures those four are created only once.
/// </summary>
public class DynamicMissionBombTowerAttack : KillEnemyMission
{
	/// <summary>
	/// Update calls StartSpawningReinforcements on every frame after the trigger, so this flag is
	/// what stops the reinforcement spawners from being created again.
	/// </summary>
	private bool spawnersActive;

	/// <summary>
	/// Assigned only inside the difficulty branches of setup; Update reads its health and state
	/// every frame.
	/// </summary>
	private CombatEntity tower;

	private int Missiondifficulty = -1;

	public DynamicMissionBombTowerAttack()
	{
	}

	protected override string GetEnemyNameID()
	{
		return "STRING_MISSION_DYNAMIC_BOMB_TOWER_DEFENCE_TARGET";
	}

	protected override string GetProgressStringID()
	{
		return StringLocalisation.Localise("STRING_DYNAMIC_MISSION_PROGRESS_DESTROY_BOMB_TOWER");
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// Cached once so every branch below compares the same value.
		Missiondifficulty = GetMissionDifficulty();
		SpawnConfig var_config_prev = new SpawnConfig();
		var_config_prev.EnemyGroupBaseName = "ArchersBasic";
		var_config_prev.PathName = "Sentry5";
		var_config_prev.InitialDelay = 0f;
		var_config_prev.EnemyNumber = 1;
		var_config_prev.TotalGroupsToSpawn = 1;
		var_config_prev.EnemyLevel = GetMission().GetEnemyLevel();
		CreateSpawner(var_config_prev);
		var_config_prev = new SpawnConfig();
		var_config_prev.EnemyGroupBaseName = "SwordsmenBasic";
		var_config_prev.PathName = "Sentry6";
		var_config_prev.InitialDelay = 0f;
		var_config_prev.EnemyNumber = 1;
		var_config_prev.TotalGroupsToSpawn = 1;
		var_config_prev.EnemyLevel = GetMission().GetEnemyLevel();
		CreateSpawner(var_config_prev);
		var_config_prev = new SpawnConfig();
		var_config_prev.EnemyGroupBaseName = "SwordsmenBasic";
		var_config_prev.PathName = "Sentry9";
		var_config_prev.InitialDelay = 0f;
		var_config_prev.EnemyNumber = 1;
		var_config_prev.TotalGroupsToSpawn = 1;
		var_config_prev.EnemyLevel = GetMission().GetEnemyLevel();
		CreateSpawner(var_config_prev);
		// Difficulty 1 gets the medium alchemist tower, two easy archery towers and no extra
		// waves.
		if (Missiondifficulty == 1)
		{
			tower = DeployEnemy("AlchemistTowerMedium", "ObjectLarge2", false, GetMission().GetEnemyLevel());
			DeployEnemy("ArcheryTowerEasy", "ObjectLarge3", false, GetMission().GetEnemyLevel());
			DeployEnemy("ArcheryTowerEasy", "ObjectLarge4", false, GetMission().GetEnemyLevel());
		}
		// Difficulty 2 upgrades to the hard alchemist tower and adds a road spawner set to four
		// groups of two swordsmen, 55 s apart.
		if (Missiondifficulty == 2)
		{
			tower = DeployEnemy("AlchemistTowerHard", "ObjectLarge2", false, GetMission().GetEnemyLevel());
			DeployEnemy("ArcheryTowerEasy", "ObjectLarge3", false, GetMission().GetEnemyLevel());
			DeployEnemy("ArcheryTowerEasy", "ObjectLarge4", false, GetMission().GetEnemyLevel());
			var_config_prev = new SpawnConfig();
			var_config_prev.EnemyGroupBaseName = "SwordsmenBasic";
			var_config_prev.PathType = ECombatPathType.Road;
			var_config_prev.InitialDelay = 0f;
			var_config_prev.SpawnDelay = 55f;
			var_config_prev.EnemyNumber = 2;
			var_config_prev.TotalGroupsToSpawn = 4;
			var_config_prev.EnemyLevel = GetMission().GetEnemyLevel();
			CreateSpawner(var_config_prev);
		}
		// Difficulty 3 and above gets the elite alchemist tower, one medium archery tower and road
		// archers that start after 10 s.
		if (Missiondifficulty >= 3)
		{
			tower = DeployEnemy("AlchemistTowerElite", "ObjectLarge2", false, GetMission().GetEnemyLevel());
			DeployEnemy("ArcheryTowerMedium", "ObjectLarge3", false, GetMission().GetEnemyLevel());
			DeployEnemy("ArcheryTowerEasy", "ObjectLarge4", false, GetMission().GetEnemyLevel());
			var_config_prev = new SpawnConfig();
			var_config_prev.EnemyGroupBaseName = "ArchersBasic";
			var_config_prev.PathType = ECombatPathType.Road;
			var_config_prev.InitialDelay = 10f;
			var_config_prev.SpawnDelay = 55f;
			var_config_prev.EnemyNumber = 2;
			var_config_prev.TotalGroupsToSpawn = 4;
			var_config_prev.EnemyLevel = GetMission().GetEnemyLevel();
			CreateSpawner(var_config_prev);
		}
		// This runs after the branches because the tower is known only once a tier has deployed
		// it; the marker then points the player at it.
		SetMainEnemyEntity(tower);
		AddMarker(tower, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), UnityEngine.Vector3.zero, ObjectiveType.Tower, true);
		var_config_prev = new SpawnConfig();
		var_config_prev.GroupType = EnemyGroupType.AnimalPassiveEasy;
		var_config_prev.PathType = ECombatPathType.Bush;
		var_config_prev.PathReversed = FGRandom.GetRandomBool();
		var_config_prev.InitialDelay = FGRandom.GetRandomFloat(15f, 45f);
		var_config_prev.SpawnDelay = FGRandom.GetRandomFloat(30f, 60f);
		var_config_prev.TotalGroupsToSpawn = 0;
		var_config_prev.EnemyLevel = 1;
		CreateSpawner(var_config_prev);
		var_config_prev = new SpawnConfig();
		var_config_prev.GroupType = EnemyGroupType.AnimalPassiveHard;
		var_config_prev.PathType = ECombatPathType.Bush;
		var_config_prev.PathReversed = FGRandom.GetRandomBool();
		var_config_prev.InitialDelay = FGRandom.GetRandomFloat(15f, 45f);
		var_config_prev.SpawnDelay = FGRandom.GetRandomFloat(30f, 60f);
		var_config_prev.TotalGroupsToSpawn = 0;
		var_config_prev.EnemyLevel = 1;
		CreateSpawner(var_config_prev);
	}

	/// <summary>
	/// Four single-enemy spawners, each set to ten groups. Their first delays of 5, 12, 12 and 18 s
	/// stagger the first arrivals, and their repeat delays of 45, 60, 25 and 30 s differ.
	/// </summary>
	private void StartSpawningReinforcements()
	{
		if (!spawnersActive)
		{
			spawnersActive = true;
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				PathType = ECombatPathType.Bush,
				InitialDelay = 5f,
				SpawnDelay = 45f,
				EnemyNumber = 1,
				TotalGroupsToSpawn = 10,
				EnemyLevel = GetMission().GetEnemyLevel()
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				PathType = ECombatPathType.Bush,
				InitialDelay = 12f,
				SpawnDelay = 60f,
				EnemyNumber = 1,
				TotalGroupsToSpawn = 10,
				EnemyLevel = GetMission().GetEnemyLevel()
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				PathType = ECombatPathType.Bush,
				InitialDelay = 12f,
				SpawnDelay = 25f,
				EnemyNumber = 1,
				TotalGroupsToSpawn = 10,
				EnemyLevel = GetMission().GetEnemyLevel()
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				PathType = ECombatPathType.Bush,
				InitialDelay = 18f,
				SpawnDelay = 30f,
				EnemyNumber = 1,
				TotalGroupsToSpawn = 10,
				EnemyLevel = GetMission().GetEnemyLevel()
			});
		}
	}

	protected virtual void Update()
	{
		// Reinforcements start when the tower's health fraction drops below 1, meaning any damage,
		// or when it reaches the Aware state, whichever comes first.
		if (tower.GetHealthNormalised() < 1f || tower.CurrentState == CombatState.Aware)
		{
			StartSpawningReinforcements();
		}
	}
}
