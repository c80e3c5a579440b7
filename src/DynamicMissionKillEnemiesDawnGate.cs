/// <summary>
/// Runs a kill-count mission in which every group is always visible. Seven sentry groups hold
/// posts, and eleven timed groups arrive on Road1, Road4 and Bush1 with initial delays from 0 to
/// 100. Three colliders add ambushes as a player reaches them in order. Each enemy-alliance death
/// adds to numKilled, and the mission completes once numKilled reaches numToKill. Difficulty raises
/// numToKill from 32 to 35 or 40, and GetAreaProgress shows the same pair.
/// </summary>
public class DynamicMissionKillEnemiesDawnGate : KillEnemiesMission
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



	public DynamicMissionKillEnemiesDawnGate()
	{
		// Target for difficulty 1, or any difficulty other than 2 and 3.
		numToKill = 32;
	}



	#region PROTECTED FUNCTIONS
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 32;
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
		// The target is chosen before base.OnMissionSetup runs.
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
			EnemyGroupBaseName = "TribeGuardiansWithLeader",
			PathName = "Sentry3",
			EnemyNumber = 3,
			AlwaysVisible = true });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "HeavySwordsmenWithLeader",
			PathName = "Sentry1",
			EnemyNumber = 3,
			AlwaysVisible = true });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "TribeSwordsmenWithLeader",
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
			EnemyNumber = 3,
			AlwaysVisible = true });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "TribeSwordsmenWithLeader",
			PathName = "Sentry12",
			EnemyNumber = 3,
			AlwaysVisible = true });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry13",
			EnemyNumber = 4,
			AlwaysVisible = true });

		// Timed waves. The first has no delay, and each later one waits longer, up to 100.
		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Road1",
			EnemyNumber = 4,
			IsRunning = true,
			AlwaysVisible = true });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "ArchersWithLeader",
			PathName = "Road4",
			EnemyNumber = 3,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 5f });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "AlchemistBasic",
			PathName = "Road1",
			EnemyNumber = 2,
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
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathName = "Road1",
			EnemyNumber = 3,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 48f });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Road4",
			EnemyNumber = 4,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 60f });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Road1",
			EnemyNumber = 3,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 65f });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "AttackDogsWithHandler",
			PathName = "Road4",
			EnemyNumber = 4,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 75f });

		// The last three waves also set a SpawnDelay of 15 to 20.
		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Road4",
			EnemyNumber = 2,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 90f,
			SpawnDelay = 16f });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Road1",
			EnemyNumber = 3,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 95f,
			SpawnDelay = 15f });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "AlchemistsWithEscort",
			PathName = "Bush1",
			EnemyNumber = 2,
			IsRunning = true,
			AlwaysVisible = true,
			InitialDelay = 100f,
			SpawnDelay = 20f });
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		// An ambush fires only when a player unit reaches its collider in order. Entering Middle
		// while the stage is 0 spawns nothing and leaves the stage at 0.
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
		// difficulty 3, the 40th such death completes the mission.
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
