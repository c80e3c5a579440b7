/*
 * Runs a wooden-cart defence mission. Setup places an allied cart with boosted health, a food box
 * and two ambient animal spawners. Update then releases enemy waves on a fixed timetable keyed to
 * m_missionTimer. Each wave is guarded by the m_check counter, which moves from -1 through 6 so
 * that every step fires once and in order, even though Update runs every frame. The first step
 * also starts the survival timer and rolls m_i and m_y, which later steps reuse as path suffixes,
 * so those steps depend on it having run.
 */
using UnityEngine;

public class DynamicMissionDefendObjectStationaryCart : DefendObjectMission
{
	private CombatEntity m_cart;

	/// <summary>
	/// Wave step counter. It is -1 before the first wave and afterwards holds the number of the
	/// last step fired. Each step in Update checks for its own value before running.
	/// </summary>
	private int m_check = -1;

	/// <summary>
	/// m_i and m_y are both rolled when the first wave fires and are reused by every later step, so
	/// groups keep entering from the same numbered bush and road paths across waves.
	/// </summary>
	private int m_i = 1;

	private int m_y = 1;

	private int m_level = 1;

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CART_NAME");
	}

	protected override float DelayMissionCompleteTime()
	{
		return 2f;
	}

	protected override System.TimeSpan SetMediumDifficultySurvivalTime()
	{
		return new System.TimeSpan(0, 1, 36);
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_level = GetMission().GetEnemyLevel();
		m_cart = CreateDefendObject(new EnemyConfig
		{
			CharID = "StationaryCart",
			EnemyLevel = m_level,
			Alliance = CombatAlliance.Ally,
			PathName = "ObjectLarge5"
		});
		// The cart's current health stat is read before the bonus is added, so the bonus is twice
		// the base value; a cart with 100 health gets a bonus of 200.
		float stat = m_cart.CurrentData.GetStat(StatType.Health);
		m_cart.CurrentData.AddStatBonus(StatType.Health, stat * 2f);
		// The food box lands on a randomly numbered ObjectSmall path, whose name is built by
		// appending the rolled integer.
		DeployEnemy("FoodBox", "ObjectSmall" + FGRandom.GetRandomInt(2, 5), false, GetMission().GetEnemyLevel());
		m_cart.AlwaysVisible = true;
		// Two ambient animal spawners at level 1, with random start and spawn delays, independent
		// of the enemy level used for the cart.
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

	protected override void Update()
	{
		base.Update();
		// Every threshold is offset by num. The first step therefore fires at 8 seconds, and the
		// later steps at 38, 56, 68, 78, 88 and 98 seconds of mission time.
		float num = 6f;
		if (m_missionTimer >= 2f + num && m_check == -1)
		{
			m_check = 0;
			// The survival timer starts here rather than in setup, so it begins at the 8 second
			// mark together with the first wave.
			StartSurvivalTimer();
			m_i = FGRandom.GetRandomInt(1, 4);
			m_y = FGRandom.GetRandomInt(1, 4);
			// Difficulty 1 gets three groups on this step, and difficulties 2 and 3 each get the
			// same two groups. Any other difficulty value gets none here, although it still
			// advances m_check.
			if (GetMissionDifficulty() == 1)
			{
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "HeavyWithArchers",
					PathName = "Bush" + m_i,
					PathReversed = false,
					InitialDelay = 0f,
					EnemyNumber = 3,
					TotalGroupsToSpawn = 1
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "AlchemistsWithEscort",
					PathName = "Road" + m_y,
					PathReversed = false,
					InitialDelay = 5f,
					EnemyNumber = 3,
					TotalGroupsToSpawn = 1
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "Bush" + m_i,
					PathReversed = false,
					InitialDelay = 0f,
					EnemyNumber = 3,
					TotalGroupsToSpawn = 1
				});
			}
			if (GetMissionDifficulty() == 2)
			{
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "Bush" + m_i,
					PathReversed = false,
					InitialDelay = 0f,
					EnemyNumber = 3,
					TotalGroupsToSpawn = 1
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersWithLeader",
					PathName = "Road" + m_y,
					PathReversed = false,
					InitialDelay = 5f,
					EnemyNumber = 3,
					TotalGroupsToSpawn = 1
				});
			}
			if (GetMissionDifficulty() == 3)
			{
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "Bush" + m_i,
					PathReversed = false,
					InitialDelay = 0f,
					EnemyNumber = 3,
					TotalGroupsToSpawn = 1
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersWithLeader",
					PathName = "Road" + m_y,
					PathReversed = false,
					InitialDelay = 5f,
					EnemyNumber = 3,
					TotalGroupsToSpawn = 1
				});
			}
		}
		if (m_missionTimer >= 32f + num && m_check == 0)
		{
			m_check = 1;
			// Difficulty 1 gets a five-strong leader group plus a heavy group. Every other
			// difficulty gets a single leader group of three.
			if (GetMissionDifficulty() == 1)
			{
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenWithLeader",
					PathName = "Road" + m_y,
					PathReversed = false,
					InitialDelay = 0f,
					EnemyNumber = 5,
					TotalGroupsToSpawn = 1
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "HeavyWithArchers",
					PathName = "Bush" + m_i,
					PathReversed = false,
					InitialDelay = 0f,
					EnemyNumber = 3,
					TotalGroupsToSpawn = 1
				});
			}
			else
			{
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenWithLeader",
					PathName = "Road" + m_y,
					PathReversed = false,
					InitialDelay = 0f,
					EnemyNumber = 3,
					TotalGroupsToSpawn = 1
				});
			}
		}
		// From this step on, the waves are the same for every difficulty. Each step sets m_check
		// only after creating its spawners.
		if (m_missionTimer >= 50f + num && m_check == 1)
		{
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				PathName = "Bush" + m_i,
				PathReversed = false,
				InitialDelay = 0f,
				EnemyNumber = 3,
				TotalGroupsToSpawn = 1
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersWithLeader",
				PathName = "Bush" + m_y,
				PathReversed = false,
				InitialDelay = 0f,
				EnemyNumber = 2,
				TotalGroupsToSpawn = 1
			});
			m_check = 2;
		}
		if (m_missionTimer >= 62f + num && m_check == 2)
		{
			// This step and the later ones pair m_i with Road paths and m_y with Bush paths, the
			// reverse of the earlier steps.
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenWithLeader",
				PathName = "Road" + m_i,
				PathReversed = false,
				InitialDelay = 5f,
				EnemyNumber = 3,
				TotalGroupsToSpawn = 1
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "AlchemistsWithLeader",
				PathName = "Road" + m_i,
				PathReversed = false,
				InitialDelay = 5f,
				EnemyNumber = 2,
				TotalGroupsToSpawn = 1
			});
			m_check = 3;
		}
		if (m_missionTimer >= 72f + num && m_check == 3)
		{
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersWithLeader",
				PathName = "Bush" + m_y,
				PathReversed = false,
				InitialDelay = 0f,
				EnemyNumber = 2,
				TotalGroupsToSpawn = 1
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenWithLeader",
				PathName = "Road" + m_i,
				PathReversed = false,
				InitialDelay = 5f,
				EnemyNumber = 2,
				TotalGroupsToSpawn = 1
			});
			m_check = 4;
		}
		if (m_missionTimer >= 82f + num && m_check == 4)
		{
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenWithLeader",
				PathName = "Bush" + m_y,
				PathReversed = false,
				InitialDelay = 0f,
				EnemyNumber = 2,
				TotalGroupsToSpawn = 1
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenWithLeader",
				PathName = "Road" + m_i,
				PathReversed = false,
				InitialDelay = 5f,
				EnemyNumber = 2,
				TotalGroupsToSpawn = 1
			});
			m_check = 5;
		}
		if (m_missionTimer >= 92f + num && m_check == 5)
		{
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenWithLeader",
				PathName = "Bush" + m_y,
				PathReversed = false,
				InitialDelay = 0f,
				EnemyNumber = 2,
				TotalGroupsToSpawn = 1
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "AlchemistsWithLeader",
				PathName = "Road" + m_i,
				PathReversed = false,
				InitialDelay = 5f,
				EnemyNumber = 1,
				TotalGroupsToSpawn = 1
			});
			// No step checks for 6, so after the 98 second wave Update creates no more spawners.
			m_check = 6;
		}
	}
}
