/*
 * Runs a camp mission in three phases: cut the six starting enemies down to one, play a cutscene
 * in which the survivors flee, then survive a countdown while timed enemy waves arrive.
 * OnMissionSetup places the camp and fills StartingEnemies. OnEntityDestroyed shrinks that list
 * and moves m_stage from Start to LastGuy. Update then watches the remaining enemy's health and
 * launches Cutscene01. The coroutine switches m_stage to Survive, restores control, starts the
 * timer and calls SpawnEnemies, after which Update counts m_timeLeft down and completes the
 * mission at zero. Both text methods read m_stage, so the HUD switches from a kill tally to a
 * countdown once Survive is reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System;
using System.Linq;

public class DynamicMissionCallForHelp : EmptyMission
{
	/// <summary>
	/// Stages only move forward: Start until one starting enemy is left, LastGuy until it drops to
	/// 20% health or the list is empty, Fleeing while the cutscene plays, and Survive for the
	/// countdown.
	/// </summary>
	private enum Stage
	{
		Start,
		LastGuy,
		Fleeing,
		Survive
	}

	private Stage m_stage;

	/// <summary>
	/// Starting enemies still alive; entries are removed as they are destroyed, and whoever is left
	/// when the kill phase ends is sent fleeing.
	/// </summary>
	private List<CombatEntity> StartingEnemies = new List<CombatEntity>();

	/// <summary>
	/// Size of StartingEnemies right after setup, kept so progress can be shown as kills out of the
	/// total.
	/// </summary>
	private int NumberOfEnemiesToKill;

	/// <summary>
	/// Countdown for the survive phase, seeded from m_surviveTime in setup and decremented only
	/// once m_timerStarted is set.
	/// </summary>
	protected TimeSpan m_timeLeft;

	protected bool m_timerStarted;

	private float m_surviveTime;

	protected override string GetAreaProgress()
	{
		if (m_stage == Stage.Survive)
		{
			return StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVE") + " " + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);
		}
		// Kills are derived from the list: with six starting enemies and four still alive, 6 - 4
		// gives "2/6".
		return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", NumberOfEnemiesToKill - StartingEnemies.Count, NumberOfEnemiesToKill);
	}

	protected override string GetMissionObjectivesDescription()
	{
		if (m_stage == Stage.Survive)
		{
			return StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVAL_DESC") + " " + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);
		}
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES_DESC"), NumberOfEnemiesToKill);
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		string text;
		// Difficulty 1 maps to Easy with 90 seconds to survive, 2 to Medium with 110, and any
		// other value, including 0, to Hard with 120; the suffix picks the matching enemy variants
		// below.
		switch (GetMissionDifficulty())
		{
		default:
			text = "Hard";
			m_surviveTime = 120f;
			break;
		case 1:
			text = "Easy";
			m_surviveTime = 90f;
			break;
		case 2:
			text = "Medium";
			m_surviveTime = 110f;
			break;
		}
		// The three tents are deployed but not added to StartingEnemies, so they do not count
		// toward the kill objective.
		DeployEnemy(new EnemyConfig
		{
			CharID = "Tent",
			PathName = "ObjectLarge3"
		});
		DeployEnemy(new EnemyConfig
		{
			CharID = "Tent",
			PathName = "ObjectLarge4"
		});
		DeployEnemy(new EnemyConfig
		{
			CharID = "Tent",
			PathName = "ObjectLarge5"
		});
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
		StartingEnemies.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "EnemySwordsman" + text,
			PathName = "Sentry1"
		}));
		StartingEnemies.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "EnemySwordsman" + text,
			PathName = "Sentry2"
		}));
		StartingEnemies.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "EnemySwordsman" + text,
			PathName = "Sentry3"
		}));
		StartingEnemies.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "EnemySwordsman" + text,
			PathName = "Sentry4"
		}));
		StartingEnemies.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "EnemyArcher" + text,
			PathName = "Patrol4r"
		}));
		StartingEnemies.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "HeavySwordsman" + text,
			PathName = "Sentry6"
		}));
		// Counted after the six deploys above, so this is 6.
		NumberOfEnemiesToKill = StartingEnemies.Count;
		m_timeLeft = TimeSpan.FromSeconds(m_surviveTime);
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// Only starting enemies drive the stages; tents and wave enemies are ignored here.
		if (!StartingEnemies.Contains(entity))
		{
			return;
		}
		StartingEnemies.Remove(entity);
		// When one enemy remains it is flagged so it can't be killed, leaving Update to end the
		// phase by its health; the m_stage check keeps this to one run.
		if (StartingEnemies.Count <= 1 && m_stage == Stage.Start)
		{
			foreach (CombatEntity startingEnemy in StartingEnemies)
			{
				startingEnemy.CanBeKilled = false;
			}
			m_stage = Stage.LastGuy;
		}
	}

	protected virtual void Update()
	{
		if (m_stage == Stage.LastGuy)
		{
			// Covers an empty list, in which case the health loop below has nothing to check.
			if (StartingEnemies.Count == 0)
			{
				StartCoroutine(Cutscene01());
				// StartCoroutine runs Cutscene01 up to its first yield before this line, so
				// m_stage is Fleeing while the dialogue shows and the coroutine later sets
				// Survive.
				m_stage = Stage.Fleeing;
			}
			foreach (CombatEntity startingEnemy in StartingEnemies)
			{
				// The first remaining enemy at or below 20% of its health triggers the cutscene;
				// break keeps the cutscene from starting twice in one frame.
				if (!(startingEnemy.GetHealthNormalised() <= 0.2f))
				{
					continue;
				}
				startingEnemy.Pop();
				StartCoroutine(Cutscene01());
				m_stage = Stage.Fleeing;
				break;
			}
		}
		else if (m_stage == Stage.Survive && m_timeLeft.Ticks != 0L && m_timerStarted)
		{
			// Each frame subtracts the game timer's delta, treated as seconds.
			m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
			if (m_timeLeft.TotalSeconds <= 0.0)
			{
				// Clamping to zero makes Ticks 0, which fails the check above on later frames, so
				// TriggerMissionComplete is called only once.
				m_timeLeft = TimeSpan.Zero;
				TriggerMissionComplete();
			}
		}
	}

	/// <summary>
	/// Freezes play, sends the remaining starting enemies running with a 0.7 movement bonus and an
	/// alert mark, shows one line of enemy dialogue, then after a further 2 seconds returns
	/// control, starts the countdown and queues the waves.
	/// </summary>
	private IEnumerator Cutscene01()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();
		PlayerCanMove(false);
		foreach (CombatEntity startingEnemy in StartingEnemies)
		{
			startingEnemy.SetDisabledFlag();
			startingEnemy.Controller.ShowHealthBar(false);
			startingEnemy.PushOnDefaultOrSwapState(CombatState.Fleeing);
			startingEnemy.IsRunning = true;
			startingEnemy.CurrentData.AddStatBonus(StatType.Movement, 0.7f);
			startingEnemy.CreateParticleOnCharacterAttach("CombatAlertedMark_2", BodyPart.Face);
		}
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_MISSION_DYNAMIC_CALL_FOR_HELP_CUTSCENE01_01"), StringLocalisation.Localise("STRING_NAME_ENEMY_SWORDSMAN"), GenericPortraits.PathFromEnum(Portraits.UI_port_comic_thugs)));
		// Set before ShowMissionObjectives so the description it builds is the survival text with
		// the time left.
		m_stage = Stage.Survive;
		PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
		yield return new WaitForSeconds(2f);
		PlayerCanMove(true);
		m_timerStarted = true;
		SetAllPlayerGroupsVisible(true);
		// Waves are queued in the same step that starts the countdown, so their delays run
		// alongside it.
		SpawnEnemies();
		m_combatController.PopStage();
		// After PlayerCanMove(true) restarts idle enemies, any starting enemy not in Fleeing is
		// pushed back into it and its speed recomputed from its current movement stat.
		foreach (CombatEntity startingEnemy2 in StartingEnemies)
		{
			if (startingEnemy2.CurrentState != CombatState.Fleeing)
			{
				startingEnemy2.PushOnDefaultOrSwapState(CombatState.Fleeing);
				startingEnemy2.CurrentMovementSpeed = CombatHelper.CalculateMovementSpeed(startingEnemy2.GetStateMovementSpeedType(), startingEnemy2.GetStat(StatType.Movement), startingEnemy2.GetAlliance());
			}
		}
	}

	/// <summary>
	/// Toggles sight and movement for every active ally; enemies are forced idle when movement is
	/// off and restarted from idle when it is on, so both sides freeze together during the
	/// cutscene.
	/// </summary>
	private void PlayerCanMove(bool move)
	{
		List<CombatEntity> activeEntities = CombatController.GetInstance().GetActiveEntities(CombatAlliance.Ally);
		foreach (CombatEntity item in activeEntities)
		{
			item.ActivateSight(move);
			item.AllowMovement(move);
		}
		List<CombatEntity> activeEntities2 = CombatController.GetInstance().GetActiveEntities(CombatAlliance.Enemy);
		if (!move)
		{
			m_combatController.ForceAllToIdle(activeEntities2);
		}
		else
		{
			m_combatController.ForceAllIdleToRestart(activeEntities2);
		}
	}

	/// <summary>
	/// Groups are queued by initial delay, each step adding 2, 4 or 8 seconds to a running total:
	/// 0, 4, 6, 14, 22 and so on up to 116 seconds for the last group.
	/// </summary>
	private void SpawnEnemies()
	{
		float initialDelay = 0f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 3,
			InitialDelay = initialDelay
		});
		initialDelay += 4f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathType = ECombatPathType.Road,
			PathReversed = true,
			EnemyNumber = 2,
			InitialDelay = initialDelay
		});
		initialDelay += 2f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Bush2",
			PathReversed = false,
			EnemyNumber = 2,
			InitialDelay = initialDelay
		});
		initialDelay += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AttackDogsWithHandler",
			PathType = ECombatPathType.Bush,
			PathReversed = true,
			EnemyNumber = 4,
			InitialDelay = initialDelay
		});
		initialDelay += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathType = ECombatPathType.Road,
			PathReversed = true,
			EnemyNumber = 2,
			InitialDelay = initialDelay
		});
		initialDelay += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistBasic",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 1,
			InitialDelay = initialDelay
		});
		initialDelay += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			PathType = ECombatPathType.Bush,
			PathReversed = false,
			EnemyNumber = 3,
			InitialDelay = initialDelay
		});
		initialDelay += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AttackDogsWithHandler",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 4,
			InitialDelay = initialDelay
		});
		initialDelay += 2f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathType = ECombatPathType.Bush,
			PathReversed = true,
			EnemyNumber = 2,
			InitialDelay = initialDelay
		});
		initialDelay += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistBasic",
			PathType = ECombatPathType.Road,
			PathReversed = true,
			EnemyNumber = 1,
			InitialDelay = initialDelay
		});
		initialDelay += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathType = ECombatPathType.Bush,
			PathReversed = false,
			EnemyNumber = 2,
			InitialDelay = initialDelay
		});
		initialDelay += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			PathType = ECombatPathType.Bush,
			PathReversed = true,
			EnemyNumber = 3,
			InitialDelay = initialDelay
		});
		initialDelay += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AttackDogsWithHandler",
			PathType = ECombatPathType.Road,
			PathReversed = true,
			EnemyNumber = 4,
			InitialDelay = initialDelay
		});
		initialDelay += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathType = ECombatPathType.Bush,
			PathReversed = false,
			EnemyNumber = 2,
			InitialDelay = initialDelay
		});
		// Same 88-second delay as the group above, since no time is added between them, but on the
		// reversed bush path.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathType = ECombatPathType.Bush,
			PathReversed = true,
			EnemyNumber = 2,
			InitialDelay = initialDelay
		});
		initialDelay += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistBasic",
			PathType = ECombatPathType.Road,
			PathReversed = false,
			EnemyNumber = 1,
			InitialDelay = initialDelay
		});
		initialDelay += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathType = ECombatPathType.Bush,
			PathReversed = false,
			EnemyNumber = 2,
			InitialDelay = initialDelay
		});
		initialDelay += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AttackDogsWithHandler",
			PathType = ECombatPathType.Road,
			PathReversed = true,
			EnemyNumber = 4,
			InitialDelay = initialDelay
		});
		initialDelay += 4f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathType = ECombatPathType.Bush,
			PathReversed = true,
			EnemyNumber = 2,
			InitialDelay = initialDelay
		});
	}
}
