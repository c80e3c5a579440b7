/// <summary>
/// Builds a bandit camp of tents, barricades, a cage, archer and swordsman spawners whose number
/// grows with difficulty, and two ambient animal spawners. The chief spawner comes from whichever
/// of two routes fires first, because both check that m_BanditChief is still -1. One route is
/// destroying the large tent. The other is Update seeing m_threat, which OnGroupDestroyed raises
/// for each tracked group destroyed, reach my_counter; this route also boosts the chief's health.
/// The two small tents share one health-box drop, breaking the cage spawns a wolf, and a player
/// reaching PromptObjective calls backup once.
/// </summary>
public class DynamicMissionKillBanditChief : KillEnemyMission
{
	#region VARIABLES



	private CombatEntity m_tent;

	private CombatEntity m_tent1;

	private CombatEntity m_tent2;

	private CombatEntity my_cage;

	/// <summary>
	/// Tracked groups destroyed so far. Update compares it with my_counter and sets it to -1 once
	/// the chief is spawned.
	/// </summary>
	private int m_threat;

	private bool my_backup;

	/// <summary>
	/// Shared by both small tents, so only the first one destroyed drops a health box.
	/// </summary>
	private bool my_health;

	/// <summary>
	/// Wolf spawner ID; -1 until the cage is broken.
	/// </summary>
	private int my_wolf = -1;

	/// <summary>
	/// Chief spawner ID; -1 means neither spawn route has fired yet.
	/// </summary>
	private int m_BanditChief = -1;

	private int m_BanditArcher01 = -1;
	private int m_BanditArcher02 = -1;
	private int m_BanditArcher03 = -1;

	private int m_BanditSword01 = -1;
	private int m_BanditSword02 = -1;
	private int m_BanditSword03 = -1;

	/// <summary>
	/// Destroyed tracked groups needed to summon the chief. OnMissionSetup raises it as it adds
	/// groups. Difficulty 1 tracks Archer01, Archer03 and Sword03 with a threshold of 2. Difficulty
	/// 2 adds Sword02, for 3 of 4. Difficulty 3 adds Archer02, for 4 of 5.
	/// </summary>
	private int my_counter = 2;

	private int m_level = -1;
	#endregion

	protected override string GetEnemyNameID()
	{
		return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_KILL_BANDIT_CHIEF_OBJECTIVE2");
	}


	protected override string GetProgressStringID()
	{
		return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_KILL_BANDIT_CHIEF_OBJECTIVE");
	}
	protected override string GetAreaProgress()
	{
		return GetProgressStringID();
	}



	#region PUBLIC FUNCTIONS
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// Cached for the chief that Update spawns later.
		m_level = GetMission().GetEnemyLevel();

		if (GetMissionDifficulty() >= 2)
		{
			my_counter = 3;
			m_BanditSword02 = CreateSpawner(new SpawnConfig{
				EnemyGroupName = "BanditSwordsmen1",
				PathName = "Sentry7" });
		}

		if (GetMissionDifficulty() >= 3)
		{
			my_counter = 4;
			m_BanditArcher02 = CreateSpawner(new SpawnConfig{
				EnemyGroupBaseName = "BanditArchers",
				PathName = "ObjectSmall4",
				EnemyNumber = 1,
				TotalGroupsToSpawn = 1 });
		}

		m_tent = DeployEnemy("TentLarge", "ObjectLarge2", false, GetMission().GetEnemyLevel());

		DeployEnemy("ObstacleBarricadeEasy", "Sentry13", false, GetMission().GetEnemyLevel());
		DeployEnemy("ObstacleBarricadeEasy", "Sentry11", false, GetMission().GetEnemyLevel());

		my_cage = DeployEnemy("ObstacleCell", "HidingSpot1", false, GetMission().GetEnemyLevel());

		m_BanditArcher01 = CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "BanditArchers",
			PathName = "ObjectSmall1",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1 });

		m_BanditArcher03 = CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "BanditArchers",
			PathName = "Sentry1",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1 });

		m_BanditSword03 = CreateSpawner(new SpawnConfig{
			EnemyGroupName = "BanditSwordsmen1",
			PathName = "Patrol3r",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1 });

		m_tent1 = DeployEnemy("Tent", "ObjectLarge1", false, GetMission().GetEnemyLevel());

		m_tent2 = DeployEnemy("Tent", "ObjectLarge4", false, GetMission().GetEnemyLevel());

		// Ambient animals on random path directions, with an initial delay drawn from 15 to 45 and
		// a spawn delay from 30 to 60. Their IDs are not kept, so their deaths never reach
		// m_threat.
		CreateSpawner(new SpawnConfig{
			GroupType = EnemyGroupType.AnimalPassiveEasy,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1 });

		CreateSpawner(new SpawnConfig{
			GroupType = EnemyGroupType.AnimalPassiveHard,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1 });
	}



	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);

		// Breaking the large tent spawns the chief at its path. No health bonus is applied on this
		// route.
		if (m_tent == entity && m_BanditChief == -1)
		{
			m_BanditChief = CreateSpawner(new SpawnConfig{
				EnemyGroupName = "BanditSwordsmen4",
				PathName = "ObjectLarge2" });

			SetMainEnemySpawnerID(
				m_BanditChief,
				StringLocalisation.Localise("STRING_MISSION_DYNAMIC_KILL_BANDIT_CHIEF_NAME"),
				false);
		}

		if (m_tent1 == entity && my_health == false)
		{
			my_health = true;

			DeployEnemy(
				"HealthBox",
				entity.Path.name,
				false,
				GetMission().GetEnemyLevel());
		}

		if (m_tent2 == entity && my_health == false)
		{
			my_health = true;

			DeployEnemy(
				"HealthBox",
				entity.Path.name,
				false,
				GetMission().GetEnemyLevel());
		}

		// The wolf spawns on the cage's path at the mission enemy level. Each entity read back
		// from its spawner gets a bonus of twice its current health (50 gives +100), applied only
		// while entity.IsAlive is true.
		if (my_cage == entity && my_wolf == -1)
		{
			my_wolf = CreateSpawner(new SpawnConfig{
				GroupType = EnemyGroupType.AnimalAggressiveEasy,
				PathName = entity.Path.name,
				TotalGroupsToSpawn = 1,
				EnemyLevel = GetMission().GetEnemyLevel() });

			var m_guys = GetAllEntitiesFromSpawner(my_wolf);

			foreach (var m_guy in m_guys)
			{
				if (entity.IsAlive == true)
				{
					var stat1 = m_guy.CurrentData.GetStat(StatType.Health);

					m_guy.CurrentData.AddStatBonus(StatType.Health, stat1 * 2f);
				}
			}
		}
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);

		// Only a player-controlled unit entering the PromptObjective collider gets past this line.
		if (entity.IsPlayerControllable == false || collider != "PromptObjective")
			return;

		if (my_backup == false)
		{
			my_backup = true;

			// Both backup units spawn on ObjectLarge2, the path used by the large tent and the
			// chief.
			CreateSpawner(new SpawnConfig{
				EnemyGroupName = "BanditSwordsmen1",
				PathName = "ObjectLarge2",
				EnemyNumber = 1,
				TotalGroupsToSpawn = 1 });

			CreateSpawner(new SpawnConfig{
				EnemyGroupBaseName = "BanditArchers",
				PathName = "ObjectLarge2",
				EnemyNumber = 1,
				TotalGroupsToSpawn = 1 });
		}
	}



	protected virtual void Update()
	{
		// Checked on each Update call. The m_BanditChief test stops both routes from spawning a
		// chief.
		if (m_threat >= my_counter && m_BanditChief == -1)
		{
			// Dropping to -1 keeps the count below my_counter for the tracked groups that remain.
			m_threat = -1;

			m_BanditChief = CreateSpawner(new SpawnConfig{
				EnemyGroupName = "BanditSwordsmen1",
				EnemyLevel = m_level,
				PathName = "ObjectLarge2",
				EnemyNumber = 1,
				TotalGroupsToSpawn = 1 });

			SetMainEnemySpawnerID(
				m_BanditChief,
				StringLocalisation.Localise("STRING_MISSION_DYNAMIC_KILL_BANDIT_CHIEF_NAME"),
				false);

			var m_guys = GetAllEntitiesFromSpawner(m_BanditChief);

			foreach (var m_guy in m_guys)
			{
				if (m_guy.IsAlive == true)
				{
					var stat1 = m_guy.CurrentData.GetStat(StatType.Health);

					// Bonus of four times current health: a chief with 100 health gets +400.
					m_guy.CurrentData.AddStatBonus(StatType.Health, stat1 * 4f);
				}
			}
		}
	}

	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		base.OnGroupDestroyed(spawnerID, fledMembers);

		// Each of the six tracked spawner IDs adds one when its group is destroyed. All other
		// spawners are ignored.
		if (m_BanditArcher01 == spawnerID)
		{
			m_threat++;
		}
		if (m_BanditArcher02 == spawnerID)
		{
			m_threat++;
		}
		if (m_BanditArcher03 == spawnerID)
		{
			m_threat++;
		}

		if (m_BanditSword01 == spawnerID)
		{
			m_threat++;
		}
		if (m_BanditSword02 == spawnerID)
		{
			m_threat++;
		}
		if (m_BanditSword03 == spawnerID)
		{
			m_threat++;
		}
	}
	#endregion
}
