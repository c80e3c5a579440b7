/// <summary>
/// Sets up a mission with two barricades. Setup creates an easy barricade and a gate with health
/// bonuses, an archery tower in one of three large slots, two entry spawners and two passive-animal
/// spawners. When an entry group is destroyed, OnGroupDestroyed starts a timer that Update advances
/// each frame, and after 10 s that entry spawner is created again. This cycle stops once the first
/// barricade falls, and it also stops taking new timer starts after SpawnNum1 passes 5. When the
/// first barricade falls, two Bush1 spawners start and replace themselves after each lost group
/// while SpawnNum2 stays at most 5.
/// </summary>
public class DynamicMissionBigTrunkReturn : DestroyObjectsMission
{
	/// <summary>
	/// Seconds since this entry path's group was destroyed; 0 means the timer is idle.
	/// </summary>
	private float m_timerAandS01ID;

	private float m_timerAandS02ID;

	/// <summary>
	/// Counts entry-spawner re-creations from both entry paths combined; SpawnNum2 counts Bush1
	/// re-creations.
	/// </summary>
	private int SpawnNum1;

	private int SpawnNum2;

	private CombatEntity Blockade1;

	private CombatEntity Blockade2;

	/// <summary>
	/// Once true, the entry timers freeze and no entry spawner is created again.
	/// </summary>
	private bool Blockade1Dead;

	/// <summary>
	/// Each of these IDs is overwritten whenever its spawner is created again, so only the newest
	/// spawner on a path is matched.
	/// </summary>
	private int m_AandS01ID = -1;

	private int m_AandS02ID = -1;

	private int m_AandS03ID = -1;

	private int m_HandA01ID = -1;

	public DynamicMissionBigTrunkReturn()
	{
	}

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_BARRICADES_NAME");
	}

	protected override float DelayMissionCompleteTime()
	{
		return 2f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		Blockade1 = CreateDestroyableUnit("ObstacleBarricadeEasy", "DM_BlockadeAttack_Blackade02", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_GATE"), ObjectiveType.DestroyObject);
		Blockade2 = CreateDestroyableUnit("ObstacleGate", "BigTrunk", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_GATE"), ObjectiveType.DestroyObject);
		// The gate gets twice the health bonus of the easy barricade, 6 against 3.
		Blockade1.CurrentData.AddStatBonus(StatType.Health, 3f);
		Blockade2.CurrentData.AddStatBonus(StatType.Health, 6f);
		DeployEnemy(new EnemyConfig
		{
			CharID = "ArcheryTower",
			PathName = "ObjectLarge" + UnityEngine.Random.Range(1, 4)
		});
		m_AandS01ID = CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasicWithArchers",
			PathName = "DM_BlockadeAttack_Entry1",
			EnemyNumber = 2,
			InitialDelay = 7f
		});
		m_AandS02ID = CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasicWithArchers",
			PathName = "DM_BlockadeAttack_Entry2",
			EnemyNumber = 2,
			InitialDelay = 15f
		});
		SpawnConfig var_config_prev = new SpawnConfig();
		var_config_prev.GroupType = EnemyGroupType.AnimalPassiveEasy;
		var_config_prev.PathName = "Bush2";
		var_config_prev.PathReversed = FGRandom.GetRandomBool();
		var_config_prev.InitialDelay = FGRandom.GetRandomFloat(15f, 45f);
		var_config_prev.SpawnDelay = FGRandom.GetRandomFloat(30f, 60f);
		var_config_prev.TotalGroupsToSpawn = 0;
		var_config_prev.EnemyLevel = 1;
		CreateSpawner(var_config_prev);
		var_config_prev = new SpawnConfig();
		var_config_prev.GroupType = EnemyGroupType.AnimalPassiveHard;
		var_config_prev.PathName = "Bush4";
		var_config_prev.PathReversed = FGRandom.GetRandomBool();
		var_config_prev.InitialDelay = FGRandom.GetRandomFloat(15f, 45f);
		var_config_prev.SpawnDelay = FGRandom.GetRandomFloat(30f, 60f);
		var_config_prev.TotalGroupsToSpawn = 0;
		var_config_prev.EnemyLevel = 1;
		CreateSpawner(var_config_prev);
	}

	protected void Update()
	{
		// The timers start in OnGroupDestroyed and then grow each frame. Reaching 10 re-creates
		// that entry spawner and resets its timer.
		if (m_timerAandS01ID > 0f && !Blockade1Dead)
		{
			m_timerAandS01ID += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
		}
		if (m_timerAandS02ID > 0f && !Blockade1Dead)
		{
			m_timerAandS02ID += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
		}
		if (m_timerAandS01ID >= 10f && !Blockade1Dead)
		{
			// Both entry branches increment SpawnNum1, so the cap in OnGroupDestroyed applies to
			// both paths together.
			SpawnNum1++;
			m_timerAandS01ID = 0f;
			m_AandS01ID = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasicWithArchers",
				PathName = "DM_BlockadeAttack_Entry1",
				EnemyNumber = 2
			});
		}
		if (m_timerAandS02ID >= 10f && !Blockade1Dead)
		{
			SpawnNum1++;
			m_timerAandS02ID = 0f;
			m_AandS02ID = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasicWithArchers",
				PathName = "DM_BlockadeAttack_Entry2",
				EnemyNumber = 2
			});
		}
	}

	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		// Matching on the barricade entity itself both freezes the entry cycle and opens the two
		// Bush1 waves.
		if (lastDeadEntity == Blockade1)
		{
			Blockade1Dead = true;
			m_AandS03ID = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasicWithArchers",
				PathName = "Bush1",
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = 2,
				InitialDelay = 15f
			});
			m_HandA01ID = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "HeavyWithArchers",
				PathName = "Bush1",
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = 3,
				InitialDelay = 25f
			});
		}
		// Timers only start while SpawnNum1 is at most 5 and the first barricade stands. After that
		// no more entry spawners are created.
		if (SpawnNum1 <= 5 && !Blockade1Dead)
		{
			if (spawnerID == m_AandS01ID)
			{
				// One frame's delta starts the timer; Update advances it from then on.
				m_timerAandS01ID += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
			}
			if (spawnerID == m_AandS02ID)
			{
				m_timerAandS02ID += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
			}
		}
		// The check comes before the increment, so with SpawnNum2 starting at 0, re-creations
		// happen at counts 0 through 5. That gives six in total, shared by both Bush1 spawners.
		if (SpawnNum2 <= 5)
		{
			if (spawnerID == m_AandS03ID)
			{
				SpawnNum2++;
				m_AandS03ID = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasicWithArchers",
					PathName = "Bush1",
					PathReversed = FGRandom.GetRandomBool(),
					EnemyNumber = 2,
					InitialDelay = 15f
				});
			}
			if (spawnerID == m_HandA01ID)
			{
				SpawnNum2++;
				m_HandA01ID = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "HeavyWithArchers",
					PathName = "Bush1",
					PathReversed = FGRandom.GetRandomBool(),
					EnemyNumber = 3,
					InitialDelay = 25f
				});
			}
		}
	}
}
