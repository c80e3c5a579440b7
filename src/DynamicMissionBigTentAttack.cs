/// <summary>
/// Sets up a tent-destruction mission. Setup places a large tent with a defense bonus, a campfire
/// obstacle, three sentries, a three-dog patrol, an archery tower and two repeating passive-animal
/// spawners. The first time a player ally enters the "Upper" collider, two repeating backup
/// spawners start on the Bush2 path and their IDs are stored. OnGroupDestroyed counts groups lost
/// from either backup spawner and removes both once the total reaches six, so the stored IDs are
/// what link the trigger to that counter.
/// </summary>
public class DynamicMissionBigTentAttack : DestroyObjectsMission
{
	/// <summary>
	/// Set on the first qualifying entry, so the backup spawners are created only once per mission.
	/// </summary>
	private bool SpawnBackup;

	private CombatEntity TentObj;

	/// <summary>
	/// Shared total for both backup spawners, not a count per spawner.
	/// </summary>
	private int backupSpawnCount;

	/// <summary>
	/// These stay -1 until the trigger creates the backup spawners, then hold the IDs that
	/// OnGroupDestroyed compares against.
	/// </summary>
	private int m_Dogs_backup1 = -1;

	private int m_heavy_backup1 = -1;

	public DynamicMissionBigTentAttack()
	{
	}

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_TENT_NAME");
	}

	protected override float DelayMissionCompleteTime()
	{
		return 2f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		TentObj = CreateDestroyableUnit("TentLarge", "ObjectLarge2", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent);
		// Adds a 0.9 defense bonus to the tent's current stats, which makes the main objective
		// tougher.
		TentObj.CurrentData.AddStatBonus(StatType.Defense, 0.9f);
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
		SpawnConfig var_config_prev = new SpawnConfig();
		var_config_prev.EnemyGroupBaseName = "ArchersBasic";
		var_config_prev.PathName = "Sentry1";
		CreateSpawner(var_config_prev);
		var_config_prev = new SpawnConfig();
		var_config_prev.EnemyGroupBaseName = "SwordsmenBasic";
		var_config_prev.PathName = "Sentry2";
		CreateSpawner(var_config_prev);
		var_config_prev = new SpawnConfig();
		var_config_prev.EnemyGroupBaseName = "SwordsmenBasic";
		var_config_prev.PathName = "Sentry3";
		CreateSpawner(var_config_prev);
		var_config_prev = new SpawnConfig();
		var_config_prev.EnemyGroupBaseName = "AttackDogsWithHandler";
		var_config_prev.EnemyNumber = 3;
		var_config_prev.PathName = "_DM_BigTent_Patrol1";
		CreateSpawner(var_config_prev);
		DeployEnemy(new EnemyConfig
		{
			CharID = "ArcheryTower",
			PathName = "ObjectLarge4"
		});
		// Each ambient animal spawner gets a random path direction, a first delay of 15–45 s and a
		// repeat delay of 30–60 s, so animal timing differs between runs.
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

	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		if (spawnerID == m_Dogs_backup1 || spawnerID == m_heavy_backup1)
		{
			backupSpawnCount += 1;
			// Example: four dog groups and two heavy groups lost make six, and both spawners are
			// removed together, whichever one lost the sixth group.
			if (backupSpawnCount >= 6)
			{
				DestroySpawner(m_Dogs_backup1);
				DestroySpawner(m_heavy_backup1);
			}
		}
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		// The base handler runs first, so the parent mission still sees every entry, including
		// ones that do not trigger backup.
		base.OnEntityEntered(entity, collider);
		if (entity.IsPlayerAlly && collider == "Upper" && !SpawnBackup)
		{
			SpawnBackup = true;
			m_Dogs_backup1 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "AttackDogsWithHandler",
				EnemyNumber = 2,
				PathName = "Bush2",
				TotalGroupsToSpawn = 0,
				SpawnDelay = 10f,
				PathReversed = true
			});
			// This spawner starts 10 s later and repeats every 15 s, while the dog spawner repeats
			// every 10 s and runs the same path reversed.
			m_heavy_backup1 = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "HeavyWithArchers",
				EnemyNumber = 2,
				PathName = "Bush2",
				InitialDelay = 10f,
				TotalGroupsToSpawn = 0,
				SpawnDelay = 15f,
				PathReversed = false
			});
		}
	}
}
