/*
 * Runs a rescue mission. The player breaks an enemy cage, then an allied hostage spawns there and
 * walks four legs through the crate positions while four waves attack. OnMissionSetup places the
 * cage, crates, towers and sentries by difficulty. OnEntityDestroyed spawns the hostage and the
 * first wave when the cage dies, and fails the mission if the hostage is destroyed afterwards.
 * Update acts on two counters: my_Destination, which OnFinalWaypointReached raises at each leg
 * end, and my_Attack, which rises once OnGroupDestroyed has marked both spawners of the current
 * wave with -10. The hostage starts its next leg only when both counters agree and a 4-second
 * cooldown has run out.
 */
using System.Collections;
using UnityEngine;

public class DynamicMissionMudCage : KillEnemiesMission
{
	/// <summary>
	/// The cage whose death, seen in OnEntityDestroyed, starts the rescue phase.
	/// </summary>
	private CombatEntity m_cage;

	/// <summary>
	/// Crates sit on my_PathID01 to 04, which are also the end points of the hostage's four legs;
	/// crate 04 is removed when the hostage reaches it.
	/// </summary>
	private CombatEntity m_crate01;

	private CombatEntity m_crate02;

	private CombatEntity m_crate03;

	private CombatEntity m_crate04;

	/// <summary>
	/// Stays null until the cage dies; Update only uses it once my_Destination has reached 1, which
	/// requires the hostage to have finished its first leg.
	/// </summary>
	private CombatEntity m_hostage;

	private int mission_check = -1;

	/// <summary>
	/// Hostage health read right after deployment, used to size its health bonus.
	/// </summary>
	private float m_hostageHP = -1.0f;

	/// <summary>
	/// The protect marker on the hostage, removed when the mission is completed by clearing all
	/// waves.
	/// </summary>
	private GameObject my_marker;

	/// <summary>
	/// Becomes true once the cage has died; it switches the objective text and enables the failure
	/// on hostage death.
	/// </summary>
	private bool my_check4;

	/// <summary>
	/// Latches the all-waves-cleared completion in Update so it runs once.
	/// </summary>
	private bool my_check5;

	/// <summary>
	/// Spawner IDs of the two groups in each of the four waves, the plain and the B slot. -1 means
	/// the wave has not been created yet, and OnGroupDestroyed overwrites an ID with -10 once its
	/// group is destroyed; Update tests for -10.
	/// </summary>
	private int my_SoldierID01 = -1;

	private int my_SoldierID01B = -1;

	private int my_SoldierID02 = -1;

	private int my_SoldierID02B = -1;

	private int my_SoldierID03 = -1;

	private int my_SoldierID03B = -1;

	private int my_SoldierID04 = -1;

	private int my_SoldierID04B = -1;

	/// <summary>
	/// Hostage route progress: 0, 2, 4 and 6 mean walking legs 1 to 4; 1, 3, 5 and 7 mean waiting
	/// at the end of legs 1 to 4; 8 means the route is done.
	/// </summary>
	private int my_Destination = -1;

	/// <summary>
	/// Number of waves cleared, from 0 to 4; Update raises it and creates the next wave in the same
	/// step.
	/// </summary>
	private int my_Attack = -1;

	/// <summary>
	/// m_missionTimer at the last leg start; together with my_start it keeps at least 4 seconds
	/// between leg starts.
	/// </summary>
	private float my_timer;

	private bool my_start;

	/// <summary>
	/// Path names used both to place the crates and, in order, as the hostage's four legs.
	/// </summary>
	private string my_PathID01 = "_DM_MudCage_ObjectSmall1";

	private string my_PathID02 = "_DM_MudCage_ObjectSmall2";

	private string my_PathID03 = "_DM_MudCage_ObjectSmall3";

	private string my_PathID04 = "_DM_MudCage_ObjectSmall4";

	/// <summary>
	/// Before the cage dies this returns the first objective string, after it the second;
	/// GetAreaProgress uses the same switch.
	/// </summary>
	protected override string GetMissionObjectivesDescription()
	{
		if (!my_check4)
		{
			return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_CITY_PRISONNER_OBJECTIVE_01");
		}
		return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_CITY_PRISONNER_OBJECTIVE_02");
	}

	/// <summary>
	/// This class ends the mission through its own TriggerMissionComplete calls in Update.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 1000;
	}

	protected override string GetAreaProgress()
	{
		if (!my_check4)
		{
			return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_CITY_PRISONNER_OBJECTIVE_01");
		}
		return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_CITY_PRISONNER_OBJECTIVE_02");
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// Both counters start at 0: the hostage, once it exists, walks leg 1, and no wave has been
		// cleared.
		my_Destination = 0;
		my_Attack = 0;
		m_cage = DeployEnemy("ObstacleCell", "_DM_MudCage_ObjectLarge2", false, GetMission().GetEnemyLevel());
		m_crate01 = DeployEnemy(new EnemyConfig
		{
			CharID = "FoodStack",
			PathName = my_PathID01
		});
		m_crate02 = DeployEnemy(new EnemyConfig
		{
			CharID = "SilverStack",
			PathName = my_PathID02
		});
		m_crate03 = DeployEnemy(new EnemyConfig
		{
			CharID = "FoodStack",
			PathName = my_PathID03
		});
		m_crate04 = DeployEnemy(new EnemyConfig
		{
			CharID = "SilverStack",
			PathName = my_PathID04
		});
		// Each crate gets a +1 defense bonus and has TapDisabled set before any hostage route
		// exists.
		m_crate01.CurrentData.AddStatBonus(StatType.Defense, 1f);
		m_crate01.TapDisabled = true;
		m_crate02.CurrentData.AddStatBonus(StatType.Defense, 1f);
		m_crate02.TapDisabled = true;
		m_crate03.CurrentData.AddStatBonus(StatType.Defense, 1f);
		m_crate03.TapDisabled = true;
		m_crate04.CurrentData.AddStatBonus(StatType.Defense, 1f);
		m_crate04.TapDisabled = true;
		// Difficulty 1 gets one tower and four sentry spawners. Difficulty 2 adds a second tower,
		// a second archer sentry and a one-group alchemist spawner with IsRunning false. Any other
		// value adds a third tower and sets that alchemist spawner's EnemyNumber to 2.
		if (GetMissionDifficulty() == 1)
		{
			DeployEnemy("ArcheryTowerEasy", "_DM_MudCage_ObjectLarge3", false, GetMission().GetEnemyLevel());
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				PathName = "_DM_MudCage_Sentry4",
				EnemyNumber = 1,
				IsRunning = true
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "HeavySwordsmenBasic",
				PathName = "_DM_MudCage_Sentry3",
				EnemyNumber = 1,
				IsRunning = true
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "HeavySwordsmenBasic",
				PathName = "Sentry5",
				EnemyNumber = 2,
				IsRunning = true
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "HeavySwordsmenBasic",
				PathName = "Sentry6",
				EnemyNumber = 2,
				IsRunning = true
			});
		}
		else if (GetMissionDifficulty() == 2)
		{
			DeployEnemy("ArcheryTowerEasy", "_DM_MudCage_ObjectLarge3", false, GetMission().GetEnemyLevel());
			DeployEnemy("ArcheryTowerEasy", "_DM_MudCage_ObjectLarge6", false, GetMission().GetEnemyLevel());
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				PathName = "_DM_MudCage_Sentry4",
				EnemyNumber = 1,
				IsRunning = true
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				PathName = "_DM_MudCage_Sentry4",
				EnemyNumber = 1,
				IsRunning = true
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "HeavySwordsmenBasic",
				PathName = "_DM_MudCage_Sentry3",
				EnemyNumber = 1,
				IsRunning = true
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "HeavySwordsmenBasic",
				PathName = "Sentry5",
				EnemyNumber = 2,
				IsRunning = true
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "HeavySwordsmenBasic",
				PathName = "Sentry6",
				EnemyNumber = 2,
				IsRunning = true
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "AlchemistsWithEscort",
				PathName = "Patrol5",
				EnemyNumber = 1,
				InitialDelay = 0f,
				IsRunning = false
			});
		}
		else
		{
			DeployEnemy("ArcheryTowerEasy", "_DM_MudCage_ObjectLarge3", false, GetMission().GetEnemyLevel());
			DeployEnemy("ArcheryTowerEasy", "_DM_MudCage_ObjectLarge4", false, GetMission().GetEnemyLevel());
			DeployEnemy("ArcheryTowerEasy", "_DM_MudCage_ObjectLarge6", false, GetMission().GetEnemyLevel());
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				PathName = "_DM_MudCage_Sentry4",
				EnemyNumber = 1,
				IsRunning = true
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				PathName = "_DM_MudCage_Sentry4",
				EnemyNumber = 1,
				IsRunning = true
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "HeavySwordsmenBasic",
				PathName = "_DM_MudCage_Sentry3",
				EnemyNumber = 1,
				IsRunning = true
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "HeavySwordsmenBasic",
				PathName = "Sentry5",
				EnemyNumber = 2,
				IsRunning = true
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "HeavySwordsmenBasic",
				PathName = "Sentry6",
				EnemyNumber = 2,
				IsRunning = true
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "AlchemistsWithEscort",
				PathName = "Patrol5",
				EnemyNumber = 2,
				InitialDelay = 0f,
				IsRunning = false
			});
		}
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "_DM_MudCage_Campfire", 1);
		// A health box is placed only when TurkInMission() returns false.
		if (!TurkInMission())
		{
			DeployEnemy(new EnemyConfig
			{
				CharID = "HealthBox",
				PathName = "ObjectSmall4"
			});
		}
	}

	/// <summary>
	/// Moves a destroyed group's wave slot to -10. Only a slot whose ID equals spawnerID changes,
	/// and a slot already at -10 is left as it is.
	/// </summary>
	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);
		if (spawnerID == my_SoldierID01 && my_SoldierID01 != -10)
		{
			my_SoldierID01 = -10;
		}
		if (spawnerID == my_SoldierID01B && my_SoldierID01B != -10)
		{
			my_SoldierID01B = -10;
		}
		if (spawnerID == my_SoldierID02 && my_SoldierID02 != -10)
		{
			my_SoldierID02 = -10;
		}
		if (spawnerID == my_SoldierID02B && my_SoldierID02B != -10)
		{
			my_SoldierID02B = -10;
		}
		if (spawnerID == my_SoldierID03 && my_SoldierID03 != -10)
		{
			my_SoldierID03 = -10;
		}
		if (spawnerID == my_SoldierID03B && my_SoldierID03B != -10)
		{
			my_SoldierID03B = -10;
		}
		if (spawnerID == my_SoldierID04 && my_SoldierID04 != -10)
		{
			my_SoldierID04 = -10;
		}
		if (spawnerID == my_SoldierID04B && my_SoldierID04B != -10)
		{
			my_SoldierID04B = -10;
		}
	}

	protected virtual void Update()
	{
		// First way to complete: all eight wave slots read -10, which first happens when both
		// wave-4 groups are gone. The marker is removed first, and my_check5 stops this from
		// repeating.
		if (my_SoldierID01 == -10 && my_SoldierID02 == -10 && my_SoldierID03 == -10 && my_SoldierID04 == -10 && my_SoldierID01B == -10 && my_SoldierID02B == -10 && my_SoldierID03B == -10 && my_SoldierID04B == -10 && !my_check5)
		{
			my_check5 = true;
			if (my_marker != null)
			{
				RemoveMarker(my_marker);
			}
			TriggerMissionComplete();
		}
		// A leg starts only when the hostage waits at the previous leg end and the matching wave
		// is cleared. Example: the hostage reaches crate 1 (Destination 1) while wave 1 lives
		// (Attack 0). Once both wave-1 groups die, Attack becomes 1, and on a later frame
		// Destination becomes 2 and the hostage walks to crate 2.
		if (my_Destination == 1 && my_Attack == 1 && !my_start)
		{
			my_Destination = 2;
			m_hostage.GoAndFollowPath(Page.GetPathByName(my_PathID02), false, true);
			my_start = true;
			my_timer = m_missionTimer;
		}
		if (my_Destination == 3 && my_Attack == 2 && !my_start)
		{
			my_Destination = 4;
			m_hostage.GoAndFollowPath(Page.GetPathByName(my_PathID03), false, true);
			my_start = true;
			my_timer = m_missionTimer;
		}
		if (my_Destination == 5 && my_Attack == 3 && !my_start)
		{
			my_Destination = 6;
			m_hostage.GoAndFollowPath(Page.GetPathByName(my_PathID04), false, true);
			my_start = true;
			my_timer = m_missionTimer;
		}
		// No leg remains after crate 4; state 8 only restarts the 4-second cooldown, so the
		// completion below waits for it to run out.
		if (my_Destination == 7 && my_Attack == 4 && !my_start)
		{
			my_Destination = 8;
			my_start = true;
			my_timer = m_missionTimer;
		}
		// Second way to complete: the route is finished and the cooldown is over. The player
		// groups are hidden first, and this condition stays true on later frames.
		if (my_Destination == 8 && !my_start)
		{
			SetAllPlayerGroupsVisible(false);
			TriggerMissionComplete();
		}
		// Wave 2 spawns once wave 1 is cleared. These checks run after the leg checks above, so
		// the leg logic sees a new my_Attack on the next frame. The extra ArchersBasic spawner is
		// kept in no slot, so it does not hold back later waves.
		if (my_SoldierID01 == -10 && my_SoldierID01B == -10 && my_Attack == 0)
		{
			my_Attack = 1;
			if (GetMissionDifficulty() == 1)
			{
				my_SoldierID02 = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "Bush3",
					EnemyNumber = 3,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
				my_SoldierID02B = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "AlchemistsWithEscort",
					PathName = "Bush1",
					EnemyNumber = 2,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersBasic",
					PathName = "Bush1",
					EnemyNumber = 2,
					IsRunning = true
				});
			}
			else if (GetMissionDifficulty() == 2)
			{
				my_SoldierID02 = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "Bush3",
					EnemyNumber = 4,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
				my_SoldierID02B = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "AlchemistsWithEscort",
					PathName = "Bush1",
					EnemyNumber = 3,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersBasic",
					PathName = "Bush1",
					EnemyNumber = 2,
					IsRunning = true
				});
			}
			else
			{
				my_SoldierID02 = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "Bush3",
					EnemyNumber = 5,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
				my_SoldierID02B = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "AlchemistsWithEscort",
					PathName = "Bush1",
					EnemyNumber = 3,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
			}
		}
		// Wave 3 spawns once both wave-2 slots read -10; the sizes depend on difficulty.
		if (my_SoldierID02 == -10 && my_SoldierID02B == -10 && my_Attack == 1)
		{
			my_Attack = 2;
			if (GetMissionDifficulty() == 1)
			{
				my_SoldierID03 = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasicWithArchers",
					PathName = "Bush3",
					EnemyNumber = 3,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
				my_SoldierID03B = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "HeavySwordsmenBasic",
					PathName = "Bush1",
					EnemyNumber = 3,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
			}
			else if (GetMissionDifficulty() == 2)
			{
				my_SoldierID03 = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasicWithArchers",
					PathName = "Bush3",
					EnemyNumber = 4,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
				my_SoldierID03B = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "HeavySwordsmenBasic",
					PathName = "Bush1",
					EnemyNumber = 4,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
			}
			else
			{
				my_SoldierID03 = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasicWithArchers",
					PathName = "Bush3",
					EnemyNumber = 4,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
				my_SoldierID03B = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "HeavySwordsmenBasic",
					PathName = "Bush1",
					EnemyNumber = 4,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
			}
		}
		// Wave 4 spawns once wave 3 is cleared; the Bush3 group follows its path reversed.
		if (my_SoldierID03 == -10 && my_SoldierID03B == -10 && my_Attack == 2)
		{
			my_Attack = 3;
			if (GetMissionDifficulty() == 1)
			{
				my_SoldierID04 = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "Bush3",
					EnemyNumber = 2,
					Behaviour = CombatBehaviour.FocusedAggressive,
					PathReversed = true
				});
				my_SoldierID04B = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasicWithArchers",
					PathName = "Bush4",
					EnemyNumber = 3,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
			}
			else if (GetMissionDifficulty() == 2)
			{
				my_SoldierID04 = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "Bush3",
					EnemyNumber = 3,
					Behaviour = CombatBehaviour.FocusedAggressive,
					PathReversed = true
				});
				my_SoldierID04B = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasicWithArchers",
					PathName = "Bush4",
					EnemyNumber = 4,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
			}
			else
			{
				my_SoldierID04 = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "Bush3",
					EnemyNumber = 5,
					Behaviour = CombatBehaviour.FocusedAggressive,
					PathReversed = true
				});
				my_SoldierID04B = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasicWithArchers",
					PathName = "Bush4",
					EnemyNumber = 3,
					Behaviour = CombatBehaviour.FocusedAggressive
				});
			}
		}
		// The last cleared wave spawns nothing; raising my_Attack to 4 lets the hostage leave
		// crate 4 for state 8.
		if (my_SoldierID04 == -10 && my_SoldierID04B == -10 && my_Attack == 3)
		{
			my_Attack = 4;
		}
		// Releases the cooldown. Example: a leg started at timer 30.0 keeps my_start true until
		// the timer reads 34.0, and no further leg can start before then.
		if (my_start && m_missionTimer - my_timer >= 4f)
		{
			my_timer = m_missionTimer;
			my_start = false;
		}
		if (m_missionTimer >= 20f && mission_check == -1)
		{
			mission_check = 0;
		}
	}

	/// <summary>
	/// Turns each leg end into its waiting state; other entities, or arrivals in any other state,
	/// change nothing.
	/// </summary>
	public override void OnFinalWaypointReached(CombatEntity entity)
	{
		base.OnFinalWaypointReached(entity);
		if (m_hostage == entity && my_Destination == 0)
		{
			my_Destination = 1;
		}
		if (m_hostage == entity && my_Destination == 2)
		{
			my_Destination = 3;
		}
		if (m_hostage == entity && my_Destination == 4)
		{
			my_Destination = 5;
		}
		// At the last leg end, crate 04 is destroyed if it is alive and within 45 units, measured
		// excluding both radii. Its defense is first offset by minus its current value, then it
		// takes damage equal to its current health, credited to itself. It is deactivated in both
		// cases.
		if (m_hostage == entity && my_Destination == 6)
		{
			my_Destination = 7;
			if (m_crate04.IsWithinRangeExcludingRadiuses(m_hostage, 45f) && m_crate04.IsAlive)
			{
				m_crate04.CurrentData.AddStatBonus(StatType.Defense, 0f - m_crate04.CurrentData.GetStat(StatType.Defense));
				m_crate04.InflictDamage(m_crate04.CurrentData.CurrentHealth, m_crate04, false);
			}
			m_crate04.gameObject.SetActive(false);
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		// The hostage's destruction fails the mission only once my_check4 is set, that is, during
		// the rescue phase.
		if (my_check4 && m_hostage == entity)
		{
			TriggerMissionFailed();
		}
		// Runs once, because my_check4 guards it, and only when the cage actually died.
		if (m_cage == entity && entity.IsDead && !my_check4)
		{
			my_check4 = true;
			m_hostage = DeployEnemy(new EnemyConfig
			{
				CharID = "TribeSwordsmanEasy",
				PathName = "_DM_MudCage_ObjectLarge2",
				Alliance = CombatAlliance.Ally,
				Behaviour = CombatBehaviour.Basic,
				IgnorePathActions = true
			});
			// Example: a base health of 200 gives m_hostageHP 200, and the health bonus added is
			// 400.
			m_hostageHP = m_hostage.CurrentData.GetStat(StatType.Health);
			m_hostage.CurrentData.AddStatBonus(StatType.Defense, 0.35f);
			m_hostage.CurrentData.AddStatBonus(StatType.Health, m_hostageHP * 2f);
			my_marker = AddMarker(m_hostage, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.None, true);
			m_hostage.AlwaysVisible = true;
			// Leg 1 goes toward crate 1. The wave-1 groups are then created with IsRunning false,
			// and the Road group has a 5-second initial delay.
			m_hostage.GoAndFollowPath(Page.GetPathByName(my_PathID01), false, false);
			if (GetMissionDifficulty() == 1)
			{
				my_SoldierID01 = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasicWithArchers",
					PathName = "Road1",
					EnemyNumber = 3,
					InitialDelay = 5f,
					IsRunning = false
				});
				my_SoldierID01B = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "AlchemistsWithEscort",
					PathName = "Bush1",
					EnemyNumber = 1,
					InitialDelay = 0f,
					IsRunning = false,
					PathReversed = true
				});
			}
			else if (GetMissionDifficulty() == 2)
			{
				my_SoldierID01 = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasicWithArchers",
					PathName = "Road2",
					EnemyNumber = 4,
					InitialDelay = 5f,
					IsRunning = false
				});
				my_SoldierID01B = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "AlchemistsWithEscort",
					PathName = "Bush1",
					EnemyNumber = 2,
					InitialDelay = 0f,
					IsRunning = false,
					PathReversed = true
				});
			}
			else
			{
				my_SoldierID01 = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasicWithArchers",
					PathName = "Road1",
					EnemyNumber = 4,
					InitialDelay = 5f,
					IsRunning = false
				});
				my_SoldierID01B = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "AlchemistsWithEscort",
					PathName = "Bush1",
					EnemyNumber = 2,
					InitialDelay = 0f,
					IsRunning = false,
					PathReversed = true
				});
			}
			// The cutscene starts only after the hostage, marker and wave 1 exist.
			StartCoroutine(Cutscene());
		}
	}

	/// <summary>
	/// Waits one second, then pauses the game timer and hides the HUD while the dialogue coroutine
	/// runs. Afterwards it resumes and shows the objective, which now reads the second string
	/// because my_check4 is already true.
	/// </summary>
	private IEnumerator Cutscene()
	{
		yield return new WaitForSeconds(1f);
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_MISSION_DYNAMIC_MUD_CAGE_DIALOGUE"), StringLocalisation.Localise("STRING_NAME_TRIBE_SWORDSMAN"), "ui_portrait_tribesA"));
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.EnableHUD();
		PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), 1, 1);
	}
}
