/// <summary>
/// Runs a kill-count mission in which every group is always visible. Seven sentry groups, mostly
/// rebels, hold posts, and eleven timed groups arrive on Road1, Road4 and Bush1 with initial delays
/// from 0 to 110. Three colliders add ambushes as a player reaches them in order. Each
/// enemy-alliance death adds to numKilled, and the mission completes once numKilled reaches
/// numToKill. GetAreaProgress shows the count as kills over target.
/// </summary>
public class DynamicMissionKillEnemiesRebelAllies : KillEnemiesMission
{
	#region VARIABLES



	/// <summary>
	/// Ambush stage: 0 waits for Lower, 1 for Middle, 2 for Upper, and 3 means all ambushes are
	/// spent.
	/// </summary>
	private int triggersHit;

	private int numKilled;

	private int numToKill;
	#endregion



	public DynamicMissionKillEnemiesRebelAllies()
	{
		// Target for difficulty 1, or any difficulty other than 2 and 3.
		numToKill = 35;
	}



	#region PROTECTED FUNCTIONS
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 35;
	}

	protected override string GetMissionObjectivesDescription()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES_DESC"), numToKill);
	}

	protected override string GetAreaProgress()
	{
		return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}",
				numKilled,
				numToKill);
	}
	#endregion



	#region PUBLIC FUNCTIONS
	protected override void OnMissionSetup()
	{
		// Difficulty 2 sets the same 35 as the default, so only difficulty 3 changes the target,
		// to 40. The target is chosen before base.OnMissionSetup runs.
		if (GetMissionDifficulty() == 2)
		{
			numToKill = 35;
		}
		else if (GetMissionDifficulty() == 3)
		{
			numToKill = 40;
		}

		base.OnMissionSetup();

		// Sentry groups present from the start, at posts Sentry1 to Sentry13.
		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "RebelSwordsmenWithLeader",
			PathName = "Sentry3",
			EnemyNumber = 4,
			AlwaysVisible = true });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "HeavySwordsmenWithLeader",
			PathName = "Sentry1",
			EnemyNumber = 3,
			AlwaysVisible = true });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "RebelSwordsmenWithLeader",
			PathName = "Sentry9",
			EnemyNumber = 4,
			AlwaysVisible = true });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry8",
			EnemyNumber = 3,
			AlwaysVisible = true });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "ArchersWithLeader",
			PathName = "Sentry7",
			EnemyNumber = 2,
			AlwaysVisible = true });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "RebelArchersWithLeader",
			PathName = "Sentry12",
			EnemyNumber = 4,
			AlwaysVisible = true });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry13",
			EnemyNumber = 3,
			AlwaysVisible = true });

		// Timed waves begin with bannermen and swordsmen on Road1 with no delay. Each later wave
		// waits longer, up to 110.
		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "BannermanDefenceWithSwordsmen",
			PathName = "Road1",
			EnemyNumber = 3,
			IsRunning = true,
			AlwaysVisible = true });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "ArchersWithLeader",
			PathName = "Road4",
			EnemyNumber = 3,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 15f });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "AlchemistBasic",
			PathName = "Road1",
			EnemyNumber = 1,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 20f });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			PathName = "Road4",
			EnemyNumber = 3,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 32f });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "BannermanDefenceWithHeavySwordsmen",
			PathName = "Road1",
			EnemyNumber = 3,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 48f });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Road4",
			EnemyNumber = 3,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 60f });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Road1",
			EnemyNumber = 3,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 70f });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "AttackDogsWithHandler",
			PathName = "Road4",
			EnemyNumber = 4,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 85f });

		// The last three waves also set a SpawnDelay of 15 to 20.
		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Road4",
			EnemyNumber = 2,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 100f,
			SpawnDelay = 16f });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Road1",
			EnemyNumber = 3,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 105f,
			SpawnDelay = 15f });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "AlchemistsWithEscort",
			PathName = "Bush1",
			EnemyNumber = 2,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 110f,
			SpawnDelay = 20f });
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		// An ambush fires only when a player unit reaches its collider in order. Reaching Upper
		// while the stage is 1 spawns nothing and leaves the stage at 1.
		if (triggersHit == 0)
		{
			if (entity.IsPlayerControllable == true && collider == "Lower")
			{
				triggersHit = 1;
				CreateSpawner(new SpawnConfig{
					EnemyGroupBaseName = "ArchersBasic",
					PathName = "Bush4",
					EnemyNumber = 3,
					IsRunning = true,
					AlwaysVisible = true });

				// Player groups are made visible only with the first ambush.
				SetAllPlayerGroupsVisible(true);
			}
		}
		else if (triggersHit == 1)
		{
			if (entity.IsPlayerControllable == true && collider == "Middle")
			{
				triggersHit = 2;

				CreateSpawner(new SpawnConfig{
					EnemyGroupBaseName = "AttackDogsWithHandler",
					PathName = "Bush2",
					EnemyNumber = 4,
					IsRunning = true,
					AlwaysVisible = true });
			}
		}
		else if (triggersHit == 2)
		{
			if (entity.IsPlayerControllable == true && collider == "Upper")
			{
				triggersHit = 3;
				CreateSpawner(new SpawnConfig{
					EnemyGroupBaseName = "AlchemistsWithEscort",
					PathName = "Bush1",
					EnemyNumber = 3,
					IsRunning = true,
					AlwaysVisible = true });
			}
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		// Any enemy-alliance death counts, including units from the timed and ambush spawners. At
		// difficulty 2, the 35th such death completes the mission.
		if (entity.Alliance == CombatAlliance.Enemy)
		{
			numKilled++;

			if (numKilled >= numToKill)
			{
				TriggerMissionComplete();
			}
		}
	}
	#endregion
}
