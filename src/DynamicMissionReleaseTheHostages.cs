/*
 * Sets up five hostage camps and frees each hostage once its guard is drawn into combat. Each camp
 * has a passive villager held by a deployed bandit swordsman, plus extra guards from spawners.
 * OnMissionSetup stores each hostage and its first guard in paired numbered fields. Each frame,
 * Update reads every stored guard's combat state; the first time one is Attacking or Engaging, it
 * sends the matching hostage fleeing, counts the release, latches that camp's flag and starts that
 * camp's reinforcement spawners. The release counter feeds the progress text, the completion test
 * at the end of Update and the player-group reveal in OnEntityDestroyed.
 */
using UnityEngine;

public class DynamicMissionReleaseTheHostages : KillEnemiesMission
{
	/// <summary>
	/// Number of hostages freed so far. Update raises it at most once per camp because each raise
	/// sits behind that camp's latch flag, so it tops out at five.
	/// </summary>
	private int m_hostagesReleased;

	/// <summary>
	/// Target used by the objective text, the progress line and both completion checks; it matches
	/// the five hostage camps set up below.
	/// </summary>
	private int m_hostagesToRelease = 5;

	/// <summary>
	/// Each hostage field is paired by number with a guard field and a latch flag below; Update
	/// frees hostage N when guard N enters combat.
	/// </summary>
	private CombatEntity m_hostage01;

	private CombatEntity m_hostage02;

	private CombatEntity m_hostage03;

	private CombatEntity m_hostage04;

	private CombatEntity m_hostage05;

	/// <summary>
	/// Only these deployed guards are watched; the extra guards created by spawners never trigger a
	/// release.
	/// </summary>
	private CombatEntity m_guard01;

	private CombatEntity m_guard02;

	private CombatEntity m_guard03;

	private CombatEntity m_guard04;

	private CombatEntity m_guard05;

	/// <summary>
	/// Set the first time a camp's guard enters combat, so that camp's hostage is pushed to
	/// Fleeing, counted and reinforced only once.
	/// </summary>
	private bool m_GroupActive01;

	private bool m_GroupActive02;

	private bool m_GroupActive03;

	private bool m_GroupActive04;

	private bool m_GroupActive05;

	/// <summary>
	/// Suffix appended to the guard character ID to pick its variant; it is set in OnMissionSetup
	/// before any guard is deployed.
	/// </summary>
	private string enemyDificulty;

	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 100;
	}

	protected override string GetMissionObjectivesDescription()
	{
		// The localised format string receives the target count as its single argument, for
		// example 5.
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_RELEASE_HOSTAGES_DESC"), m_hostagesToRelease);
	}

	protected override string GetAreaProgress()
	{
		// Builds the localised label followed by the count; for example, with two camps freed it
		// reads "label: 2/5".
		return string.Concat(StringLocalisation.Localise("STRING_MISSIONTYPE_RELEASE_HOSTAGES"), ": ", m_hostagesReleased, "/", m_hostagesToRelease);
	}

	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.Custom;
	}

	public override string GetSecondaryObjectiveString()
	{
		return StringLocalisation.Localise("STRING_MISSIONTYPE_DEFEAT_ALL_ENEMIES");
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// Five dead-villager particle effects are placed at fixed map paths as scenery before any
		// combatant appears.
		SpawnParticle("sfx_part_DeadVillager", "Sentry13", 0);
		SpawnParticle("sfx_part_DeadVillager", "Sentry10", 0);
		SpawnParticle("sfx_part_DeadVillager", "ObjectLarge2", 0);
		SpawnParticle("sfx_part_DeadVillager", "ObjectSmall3", 0);
		SpawnParticle("sfx_part_DeadVillager", "Sentry5", 0);
		// Difficulty 1 picks Medium and 2 picks Hard; any other value, including 0 or 3, falls
		// through to Elite, so difficulty 3 deploys "BanditSwordsmanElite".
		if (GetMissionDifficulty() == 1)
		{
			enemyDificulty = "Medium";
		}
		else if (GetMissionDifficulty() == 2)
		{
			enemyDificulty = "Hard";
		}
		else
		{
			enemyDificulty = "Elite";
		}
		// Each camp repeats one pattern: a passive hostage with sight turned off and a breathing
		// animation, a named guard in a victory pose, then spawners placing one more swordsman and
		// one archer on the camp's other guard paths.
		m_hostage01 = DeployEnemy(new EnemyConfig
		{
			CharID = "VillagerMale",
			PathName = "_DM_Group1_Hostage",
			Behaviour = CombatBehaviour.Passive
		});
		m_hostage01.ActivateSight(false);
		m_hostage01.Controller.PlayAnimation("Breath");
		// The guard is kept in a field because Update polls its state; the spawned guards are not
		// kept.
		m_guard01 = DeployEnemy(new EnemyConfig
		{
			CharID = "BanditSwordsman" + enemyDificulty,
			PathName = "_DM_Group1_Guard01"
		});
		m_guard01.Controller.PlayAnimation("Victory");
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "BanditSwordsmen",
			PathName = "_DM_Group1_Guard02",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "BanditArchers",
			PathName = "_DM_Group1_Guard03",
			EnemyNumber = 1
		});
		m_hostage02 = DeployEnemy(new EnemyConfig
		{
			CharID = "VillagerMale",
			PathName = "_DM_Group2_Hostage",
			Behaviour = CombatBehaviour.Passive
		});
		m_hostage02.ActivateSight(false);
		m_hostage02.Controller.PlayAnimation("Breath");
		m_guard02 = DeployEnemy(new EnemyConfig
		{
			CharID = "BanditSwordsman" + enemyDificulty,
			PathName = "_DM_Group2_Guard01"
		});
		m_guard02.Controller.PlayAnimation("Victory");
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "BanditSwordsmen",
			PathName = "_DM_Group2_Guard02",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "BanditArchers",
			PathName = "_DM_Group2_Guard03",
			EnemyNumber = 1
		});
		m_hostage03 = DeployEnemy(new EnemyConfig
		{
			CharID = "VillagerMale",
			PathName = "_DM_Group3_Hostage",
			Behaviour = CombatBehaviour.Passive
		});
		m_hostage03.ActivateSight(false);
		m_hostage03.Controller.PlayAnimation("Breath");
		m_guard03 = DeployEnemy(new EnemyConfig
		{
			CharID = "BanditSwordsman" + enemyDificulty,
			PathName = "_DM_Group3_Guard01"
		});
		m_guard03.Controller.PlayAnimation("Victory");
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "BanditSwordsmen",
			PathName = "_DM_Group3_Guard02",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "BanditArchers",
			PathName = "_DM_Group3_Guard03",
			EnemyNumber = 1
		});
		m_hostage04 = DeployEnemy(new EnemyConfig
		{
			CharID = "VillagerMale",
			PathName = "_DM_Group4_Hostage",
			Behaviour = CombatBehaviour.Passive
		});
		m_hostage04.ActivateSight(false);
		m_hostage04.Controller.PlayAnimation("Breath");
		m_guard04 = DeployEnemy(new EnemyConfig
		{
			CharID = "BanditSwordsman" + enemyDificulty,
			PathName = "_DM_Group4_Guard01"
		});
		m_guard04.Controller.PlayAnimation("Victory");
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "BanditSwordsmen",
			PathName = "_DM_Group4_Guard02",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "BanditArchers",
			PathName = "_DM_Group4_Guard03",
			EnemyNumber = 1
		});
		m_hostage05 = DeployEnemy(new EnemyConfig
		{
			CharID = "VillagerMale",
			PathName = "_DM_Group5_Hostage",
			Behaviour = CombatBehaviour.Passive
		});
		m_hostage05.ActivateSight(false);
		m_hostage05.Controller.PlayAnimation("Breath");
		m_guard05 = DeployEnemy(new EnemyConfig
		{
			CharID = "BanditSwordsman" + enemyDificulty,
			PathName = "_DM_Group5_Guard01"
		});
		m_guard05.Controller.PlayAnimation("Victory");
		// Camp 5 gets only the extra swordsman spawner, with no archer spawner.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "BanditSwordsmen",
			PathName = "_DM_Group5_Guard02",
			EnemyNumber = 1
		});
	}

	/// <summary>
	/// Runs each frame. The five blocks are independent, so several camps can be freed in the same
	/// frame, and each one still starts its own spawners.
	/// </summary>
	protected virtual void Update()
	{
		if (m_guard01.CurrentState == CombatState.Attacking || m_guard01.CurrentState == CombatState.Engaging)
		{
			if (!m_GroupActive01)
			{
				// The latch set just below stops later frames from repeating the flee, count and
				// spawn while the guard stays in combat.
				m_hostage01.PushOnDefaultOrSwapState(CombatState.Fleeing);
				m_hostagesReleased++;
				m_GroupActive01 = true;
				// Four swordsmen with archers arrive along Bush4, reversed, 3 seconds later.
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "BanditSwordsmenWithArchers",
					PathName = "Bush4",
					PathReversed = true,
					EnemyNumber = 4,
					InitialDelay = 3f
				});
			}
		}
		if (m_guard02.CurrentState == CombatState.Attacking || m_guard02.CurrentState == CombatState.Engaging)
		{
			if (!m_GroupActive02)
			{
				m_hostage02.PushOnDefaultOrSwapState(CombatState.Fleeing);
				m_hostagesReleased++;
				m_GroupActive02 = true;
				// These wolf groups are spawned with Neutral alliance, so the completion check at
				// the end of Update waits until they are no longer active.
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "WolvesWithBanditHandler",
					PathName = "Bush2",
					EnemyNumber = 5,
					InitialDelay = 3f,
					Alliance = CombatAlliance.Neutral
				});
			}
		}
		if (m_guard03.CurrentState == CombatState.Attacking || m_guard03.CurrentState == CombatState.Engaging)
		{
			if (!m_GroupActive03)
			{
				m_hostage03.PushOnDefaultOrSwapState(CombatState.Fleeing);
				m_hostagesReleased++;
				m_GroupActive03 = true;
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "BanditSwordsmenWithArchers",
					PathName = "Bush1",
					PathReversed = true,
					EnemyNumber = 4,
					InitialDelay = 6f
				});
			}
		}
		if (m_guard04.CurrentState == CombatState.Attacking || m_guard04.CurrentState == CombatState.Engaging)
		{
			if (!m_GroupActive04)
			{
				m_hostage04.PushOnDefaultOrSwapState(CombatState.Fleeing);
				m_hostagesReleased++;
				m_GroupActive04 = true;
				// Camp 4 starts two waves: wolves on Bush3 after 6 seconds and three swordsmen
				// along Bush2 after 10 seconds.
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "WolvesWithBanditHandler",
					PathName = "Bush3",
					EnemyNumber = 5,
					InitialDelay = 6f,
					Alliance = CombatAlliance.Neutral
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "BanditSwordsmen",
					PathName = "Bush2",
					PathReversed = true,
					EnemyNumber = 3,
					InitialDelay = 10f
				});
			}
		}
		if (m_guard05.CurrentState == CombatState.Attacking || m_guard05.CurrentState == CombatState.Engaging)
		{
			if (!m_GroupActive05)
			{
				m_hostage05.PushOnDefaultOrSwapState(CombatState.Fleeing);
				m_hostagesReleased++;
				m_GroupActive05 = true;
				// Camp 5 sends four swordsmen after 6 seconds and three archers after 10 seconds,
				// both down Bush2 reversed.
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "BanditSwordsmen",
					PathName = "Bush2",
					PathReversed = true,
					EnemyNumber = 4,
					InitialDelay = 6f
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "BanditArchers",
					PathName = "Bush2",
					PathReversed = true,
					EnemyNumber = 3,
					InitialDelay = 10f
				});
			}
		}
		// Checked every frame after the group checks. The mission completes on the first frame after
		// every hostage is released with no active Neutral entities.
		if (m_hostagesReleased >= m_hostagesToRelease && m_combatController.GetActiveEntities(CombatAlliance.Neutral).Count == 0)
		{
			TriggerMissionComplete();
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		// Once all five hostages are freed, every later destruction makes all player groups
		// visible; before that, the method does nothing.
		if (m_hostagesReleased >= m_hostagesToRelease)
		{
			SetAllPlayerGroupsVisible(true);
		}
	}
}
