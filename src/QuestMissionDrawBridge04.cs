/*
 * Runs a drawbridge mission page in two phases. First the player kills a quota of enemies from the
 * current page, while the progress text shows the kill count and the hero must survive. Reaching
 * the quota sets playedCutscene01 and runs Cutscene1. That cutscene deploys a rebel who works the
 * first crank and puts a tap marker on the second. While both cranks have users, Update raises the
 * percentage and starts the timed enemy waves once. At 100% the bridge animates, spawning stops,
 * enemies retreat and the outro completes the mission, but losing the rebel fails it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionDrawBridge04 : EmptyMission
{
	private TreeCamera m_camera;

	private CombatEntity m_drawBridge;

	private CombatEntity m_crank1;

	private CombatEntity m_crank2;

	private CombatEntity m_rebel;

	/// <summary>
	/// Kill quota for the first phase, counted in OnEntityDestroyed; reaching it switches the
	/// mission to the crank phase.
	/// </summary>
	private int m_enemiesToKill = 18;

	/// <summary>
	/// Crank progress, kept between 0 and 100; it is shown floored, so 42.9 displays as 42%.
	/// </summary>
	private float percentageComplete;

	/// <summary>
	/// Set once when the kill quota is met. It stops kill counting and switches the progress text
	/// and secondary objective to the crank phase.
	/// </summary>
	private bool playedCutscene01;

	private int m_enemiesKilled;

	/// <summary>
	/// Guards the one-time marker removal and wave creation in Update, which runs every frame.
	/// </summary>
	private bool enemiesSpawned;

	/// <summary>
	/// Tap marker on the second crank, created in Cutscene1 and removed when both cranks are first
	/// in use.
	/// </summary>
	private GameObject m_marker;

	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}

	public override bool OverridePanPosition()
	{
		return true;
	}

	public override Vector3 PanCameraToPositionOnTransition()
	{
		// Relies on OnMissionSetup having already deployed the bridge entity.
		return m_drawBridge.transform.position;
	}

	protected override string GetMissionObjectivesDescription()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_CLOSE_DRAWBRIDGE_DESC"));
	}

	protected override string GetAreaProgress()
	{
		// Before the quota this reads like "Kill enemies: 7/18"; afterwards it shows the crank
		// objective, the floored percentage and the rule that the rebel must survive.
		if (!playedCutscene01)
		{
			return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", m_enemiesKilled, m_enemiesToKill);
		}
		return StringLocalisation.Localise("STRING_QUEST27_PAGE2_OBJECTIVE_01") + "\n" + StringLocalisation.Localise("STRING_MISSIONTYPE_PERCENTAGE_DESC") + " " + System.Math.Floor(percentageComplete) + "%\n" + StringLocalisation.Localise("STRING_MISSIONTYPE_REBEL_MUST_SURVIVE");
	}

	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		if (!playedCutscene01)
		{
			return ScriptableMission.SecondaryObjType.HeroSurvive;
		}
		return ScriptableMission.SecondaryObjType.None;
	}

	protected override List<string> GetSecondaryObjectiveCharList()
	{
		return null;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_camera = m_combatController.CombatCamera;
		// The scene's static bridge object is hidden, and the bridge is deployed as a combat
		// entity instead, whose controller plays the "Active" animation in Update.
		GameObject gameObject = GameObject.Find("DrawBridge");
		if ((bool)gameObject)
		{
			gameObject.SetActive(false);
		}
		m_drawBridge = DeployEnemy(new EnemyConfig
		{
			CharID = "DrawBridge",
			PathName = "_QDrawBridge"
		});
		// Gives the bridge a defense bonus and makes it untappable.
		m_drawBridge.CurrentData.AddStatBonus(StatType.Defense, 1f);
		m_drawBridge.TapDisabled = true;
		m_crank1 = DeployEnemy(new EnemyConfig
		{
			CharID = "ObjectCrank",
			PathName = "_QCrank1"
		});
		// The first crank is the one the rebel uses, so its collider is turned off. Its "Graphics"
		// child is mirrored on X by a negative scale.
		m_crank1.gameObject.GetComponent<CapsuleCollider>().enabled = false;
		// Iterating a Transform visits only its direct children.
		foreach (Transform item in m_crank1.gameObject.transform)
		{
			if (item.name == "Graphics")
			{
				item.transform.localScale = new Vector3(-1f, 1f, 1f);
			}
		}
		m_crank2 = DeployEnemy(new EnemyConfig
		{
			CharID = "ObjectCrank",
			PathName = "_QCrank2"
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Sentry11",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic1",
			PathName = "Sentry1",
			EnemyNumber = 6
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "BanditSwordsmen1",
			PathName = "Sentry3",
			EnemyNumber = 6,
			Alliance = CombatAlliance.Enemy
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "BanditArchers2",
			PathName = "_QPatrol1",
			EnemyNumber = 1,
			Alliance = CombatAlliance.Enemy
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "ArchersBasic2",
			PathName = "_QPatrol2",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "HeavySwordsmenBasic3",
			PathName = "_QPatrol3",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic3",
			PathName = "_QSentry1",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic3",
			PathName = "_QSentry2",
			EnemyNumber = 1
		});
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
			CharID = "Hideout",
			PathName = "HidingSpot5"
		});
	}

	/// <summary>
	/// Runs the base deployment logic first, then starts the intro cutscene.
	/// </summary>
	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();
		StartCoroutine(IntroCutscene());
	}

	private IEnumerator IntroCutscene()
	{
		// Every cutscene pushes the CUTSCENE stage and pops it at its end, so the pushes and pops
		// must stay paired.
		m_combatController.PushStage(BattleStage.CUTSCENE);
		// The game timer stays paused only while the intro text is displayed.
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.DisableHUD();
		PlayerHUD.Instance.OnGamePause(false);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST34_PAGE4_INTRO_01"), GetAliveHeroName()));
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		// Pans to half a screen height before the page's start limit over 2.5 s, matching the wait
		// that follows.
		m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true, 2.5f);
		yield return new WaitForSeconds(2.5f);
		// Objectives are shown here by hand because ShouldShowObjectivesAtStart returns false.
		PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
		yield return new WaitForSeconds(2f);
		m_combatController.PopStage();
	}

	private IEnumerator Cutscene1()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();
		m_rebel = DeployEnemy(new EnemyConfig
		{
			CharID = "RebelRogueMedium",
			PathName = "_QRebel"
		});
		m_rebel.IsRunning = true;
		// Adds a health bonus of four times its max health, for example 400 for a max of 100.
		m_rebel.CurrentData.AddStatBonus(StatType.Health, m_rebel.CurrentData.MaxHealth * 4);
		// Pans to half a screen height past the page's end limit, where the rebel arrives.
		m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()), false, true, 2f);
		yield return new WaitForSeconds(2f);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST34_PAGE4_CUTSCENE1_01"), StringLocalisation.Localise("STRING_REBEL"), "ui_portrait_rebelA"));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST34_PAGE4_CUTSCENE1_02"), GetAliveHeroName()));
		// The rebel uses the first crank, which gives that crank a User, one of the two conditions
		// Update checks.
		m_rebel.PushOnDefaultOrSwapState(CombatState.UseObject, new CombatEvent(CombatEventType.Params, m_crank1));
		yield return new WaitForSeconds(2f);
		m_rebel.AlwaysVisible = true;
		// Marks the second crank for the player, who supplies its User.
		m_marker = AddMarker(m_crank2, StringLocalisation.Localise("STRING_CRANK_TAP_TO_USE"), Vector3.zero, ObjectiveType.UseObject, true);
		m_combatController.PopStage();
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// Only enemy-alliance entities spawned on the current page count, and only until the quota
		// is met.
		if (!playedCutscene01 && entity.Alliance == CombatAlliance.Enemy && entity.SpawnedCombatPageIndex == m_combatController.CurrentMissionPageIndex)
		{
			m_enemiesKilled++;
			if (m_enemiesKilled >= m_enemiesToKill)
			{
				// The flag is set before the coroutine starts, so extra kills cannot start
				// Cutscene1 a second time.
				playedCutscene01 = true;
				StartCoroutine(Cutscene1());
			}
		}
		// Destroying the rebel fails the mission at any point after Cutscene1 deploys it.
		if (entity == m_rebel)
		{
			TriggerMissionFailed();
		}
	}

	private void Update()
	{
		// Progress advances only while both cranks have a user. If either user stops, progress
		// pauses but is kept.
		if ((bool)m_crank1.User && (bool)m_crank2.User && percentageComplete < 100f)
		{
			if (!enemiesSpawned)
			{
				RemoveMarker(m_marker);
				enemiesSpawned = true;
				SpawnEnemyWaves();
			}
			// At 1.5 per second of game time, reaching 100 takes about 67 seconds of both cranks
			// in use.
			percentageComplete += 1.5f * MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
			if (percentageComplete >= 100f)
			{
				// Clamping to 100 makes the guard condition fail from then on, so this completion
				// block runs only once.
				percentageComplete = 100f;
				m_drawBridge.Controller.PlayAnimation("Active");
				StopAllSpawners();
				m_combatController.ForceAllPlayerEnemiesToRetreat();
				StartCoroutine(OutroCutscene());
			}
		}
	}

	private IEnumerator OutroCutscene()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();
		PlayerHUD.Instance.OnGamePause(false);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST34_PAGE4_OUTRO_01"), GetAliveHeroName()));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST34_PAGE4_OUTRO_02"), StringLocalisation.Localise("STRING_REBEL"), "ui_portrait_rebelA"));
		// Pause(false) leaves the timer running before the stage is popped and the mission is
		// completed.
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		m_combatController.PopStage();
		TriggerMissionComplete();
	}

	private void SpawnEnemyWaves()
	{
		// Creates seven repeating spawners with initial delays of 0, 5, 10 … 30 s, each spawning
		// again every 40 s.
		float initialDelay = 0f;
		float spawnDelay = 40f;
		int enemyNumber = 2;
		int archerCount = 0;
		// Counts archers among the active allies to size three of the wave groups.
		List<CombatEntity> activeEntities = m_combatController.GetActiveEntities(CombatAlliance.Ally);
		foreach (CombatEntity item in activeEntities)
		{
			if (item.CurrentData.GetClass() == ECharacterClass.Archer)
			{
				archerCount++;
			}
		}
		enemyNumber = 2;
		// With zero or one archer, the Road1, Bush1 and Road2 groups spawn 1 enemy instead of 2.
		if (archerCount <= 1)
		{
			enemyNumber = 1;
		}
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Road1",
			PathReversed = false,
			EnemyNumber = enemyNumber,
			InitialDelay = initialDelay,
			IsRunning = true,
			Behaviour = CombatBehaviour.FocusedAggressive,
			SpawnDelay = spawnDelay,
			TotalGroupsToSpawn = 0
		});
		initialDelay += 5f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenWithHeavy2",
			PathName = "Bush3",
			PathReversed = true,
			EnemyNumber = 3,
			InitialDelay = initialDelay,
			IsRunning = true,
			SpawnDelay = spawnDelay,
			TotalGroupsToSpawn = 0
		});
		initialDelay += 5f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Bush3",
			PathReversed = false,
			EnemyNumber = 3,
			InitialDelay = initialDelay,
			IsRunning = true,
			SpawnDelay = spawnDelay,
			TotalGroupsToSpawn = 0
		});
		initialDelay += 5f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "HeavySwordsmenBasic2",
			PathName = "Road1",
			PathReversed = true,
			EnemyNumber = 3,
			InitialDelay = initialDelay,
			IsRunning = true,
			SpawnDelay = spawnDelay,
			TotalGroupsToSpawn = 0
		});
		initialDelay += 5f;
		enemyNumber = 2;
		if (archerCount <= 1)
		{
			enemyNumber = 1;
		}
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic1",
			PathName = "Bush1",
			PathReversed = true,
			EnemyNumber = enemyNumber,
			InitialDelay = initialDelay,
			IsRunning = true,
			Behaviour = CombatBehaviour.FocusedAggressive,
			SpawnDelay = spawnDelay,
			TotalGroupsToSpawn = 0
		});
		initialDelay += 5f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "AttackDogs2",
			PathName = "Bush3",
			PathReversed = false,
			EnemyNumber = 2,
			InitialDelay = initialDelay,
			IsRunning = true,
			Alliance = CombatAlliance.Enemy,
			SpawnDelay = spawnDelay,
			TotalGroupsToSpawn = 0
		});
		initialDelay += 5f;
		enemyNumber = 2;
		if (archerCount <= 1)
		{
			enemyNumber = 1;
		}
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "AttackDogs2",
			PathName = "Road2",
			PathReversed = false,
			EnemyNumber = enemyNumber,
			InitialDelay = initialDelay,
			IsRunning = true,
			Alliance = CombatAlliance.Enemy,
			Behaviour = CombatBehaviour.FocusedAggressive,
			SpawnDelay = spawnDelay,
			TotalGroupsToSpawn = 0
		});
	}
}
