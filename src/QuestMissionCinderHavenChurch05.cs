/*
 * Runs a scripted church mission in three phases. Setup places two six-swordsman spawners and a
 * fake sheriff left at 1 health. OnGroupDestroyed and OnEntityDestroyed record their loss, and
 * Update starts AmbushCutscene once all three are gone. The ambush deploys the sheriff, two guards
 * and two weakened dark knights, and moves heroes along flee paths. It then sets
 * m_CutsceneWasPlayed, which flips the objective text, schedules seven delayed reinforcement
 * spawners and arms completion once OnEntityDestroyed has cleared both dark knight references.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionCinderHavenChurch05 : KillEnemiesMission
{
	/// <summary>
	/// Set when AmbushCutscene is started, so Update cannot launch it a second time.
	/// </summary>
	private bool m_AmbushWasPlayed;

	/// <summary>
	/// Latches completion so Update calls TriggerMissionComplete only once.
	/// </summary>
	private bool m_EndMission;

	/// <summary>
	/// Set at the very end of AmbushCutscene; it gates the objective text, the reinforcement
	/// spawners and the completion check.
	/// </summary>
	private bool m_CutsceneWasPlayed;

	/// <summary>
	/// Makes the reinforcement spawners in Update one-shot.
	/// </summary>
	private bool m_BackupEnemySpawned;

	/// <summary>
	/// Makes the player-group reveal in OnEntityEntered one-shot.
	/// </summary>
	private bool m_EnterCollider;

	/// <summary>
	/// Hero references are cached in OnPlayerDeployed and nulled in OnEntityDestroyed, so the flee
	/// moves in AmbushCutscene check each for null and IsAlive before use.
	/// </summary>
	private CombatEntity playerRobin;

	private CombatEntity playerLucius;

	private CombatEntity playerTurk;

	private CombatEntity playerEmelia;

	private CombatEntity playerSara;

	private CombatEntity Sheriff;

	private CombatEntity FakeSheriff;

	private CombatEntity GuardID01;

	private CombatEntity GuardID02;

	/// <summary>
	/// The two dark knights are the completion targets: Update ends the mission once both
	/// references are null.
	/// </summary>
	private CombatEntity m_DKnight01;

	private CombatEntity m_DKnight02;

	private TreeCamera m_camera;

	/// <summary>
	/// Starts at -1, then holds the spawner ID from CreateSpawner, and becomes -10 once
	/// OnGroupDestroyed reports that group wiped out; Update tests both for -10.
	/// </summary>
	private int m_FakeEnemies01 = -1;

	private int m_FakeEnemies02 = -1;

	protected bool CompleteWhenOneEnters = true;

	/// <summary>
	/// Single-entry list naming the hero that the HeroSurvive secondary objective tracks.
	/// </summary>
	private List<string> m_Emelia = new List<string> { "Emelia" };

	protected override string GetMissionObjectivesDescription()
	{
		// Text switches from the first objective to the second once the ambush cutscene has
		// finished.
		if (!m_CutsceneWasPlayed)
		{
			return StringLocalisation.Localise("STRING_QUEST30_PAGE5_OBJECTIVE_01");
		}
		return StringLocalisation.Localise("STRING_QUEST30_PAGE2_OBJECTIVE_02");
	}

	protected override bool ShouldMakeAllPlayerGroupsVisible()
	{
		return true;
	}

	protected override string GetAreaProgress()
	{
		if (!m_CutsceneWasPlayed)
		{
			return StringLocalisation.Localise("STRING_QUEST30_PAGE5_OBJECTIVE_01");
		}
		return StringLocalisation.Localise("STRING_QUEST30_PAGE5_OBJECTIVE_02");
	}

	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.HeroSurvive;
	}

	protected override List<string> GetSecondaryObjectiveCharList()
	{
		return m_Emelia;
	}

	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		// Update triggers completion when both dark knights are destroyed, independently of this
		// kill target.
		return 1000;
	}

	protected override float DelayMissionCompleteTime()
	{
		return 0f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// Player groups stay hidden until OnEntityEntered sees a player-controllable unit reach
		// _Quest_Upper.
		SetAllPlayerGroupsVisible(false);
		m_camera = m_combatController.CombatCamera;
		// The extra health box at ObjectLarge6 is placed only when Turk is not in the mission.
		if (!TurkInMission())
		{
			DeployEnemy(new EnemyConfig
			{
				CharID = "HealthBox",
				PathName = "ObjectLarge6"
			});
		}
		DeployEnemy(new EnemyConfig
		{
			CharID = "HealthBox",
			PathName = "_Quest_ObjectSmall4"
		});
		// Spawner IDs are kept so OnGroupDestroyed can recognise these two groups; clearing both
		// is one of the ambush conditions.
		m_FakeEnemies01 = CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "_Quest_Sentry7",
			EnemyNumber = 6
		});
		m_FakeEnemies02 = CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "_Quest_Sentry8",
			EnemyNumber = 6
		});
		FakeSheriff = DeployEnemy(new EnemyConfig
		{
			CharID = "FakeSheriff",
			PathName = "_Quest_Sentry10"
		});
		// Damage equal to current health minus one leaves the fake sheriff at 1 health: for
		// example, 250 health takes 249 and keeps 1. The fake sheriff is passed as its own damage
		// source.
		FakeSheriff.InflictDamage(FakeSheriff.CurrentData.CurrentHealth - 1, FakeSheriff, false);
		FakeSheriff.Controller.ShowHealthBar(false, false);
	}

	protected override void OnPlayerDeployed()
	{
		playerRobin = m_combatController.GetEntity("Robin", CombatEntityType.Human);
		playerLucius = m_combatController.GetEntity("Lucius", CombatEntityType.Human);
		playerTurk = m_combatController.GetEntity("Turk", CombatEntityType.Human);
		playerEmelia = m_combatController.GetEntity("Emelia", CombatEntityType.Human);
		playerSara = m_combatController.GetEntity("Sara", CombatEntityType.Human);
		StartCoroutine(IntroCutscene());
	}

	private IEnumerator IntroCutscene()
	{
		// The cutscene stage is pushed first and popped last, and SetNextStage queues the
		// objectives screen before the pop.
		m_combatController.PushStage(BattleStage.CUTSCENE);
		// The game timer is paused for the intro line, while the HUD is told the game is not
		// paused and is then hidden for the dialogue.
		MonoSingleton<App>.Instance.GameTimer.Pause(pause: true);
		PlayerHUD.Instance.OnGamePause(pause: false);
		PlayerHUD.Instance.DisableHUD();
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST30_PAGE5_INTRO_01"), GetAliveHeroName()));
		MonoSingleton<App>.Instance.GameTimer.Pause(pause: false);
		m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
		PlayerHUD.Instance.EnableHUD();
		m_combatController.PopStage();
	}

	private IEnumerator AmbushCutscene()
	{
		// Started from Update after both fake swordsman groups and the fake sheriff are gone.
		yield return new WaitForSeconds(1f);
		List<CombatEntity> movementList = new List<CombatEntity>();
		// All entities are forced idle before the scripted moves, and ForceAllIdleToRestart near
		// the end is the counterpart call.
		m_combatController.ForceAllToIdle(movementList);
		PlayerHUD.Instance.DisableHUD();
		// The sheriff, guards and dark knights are deployed passive and running for their scripted
		// walk. The knights reuse the guards' start paths, _Quest_Sentry1 and _Quest_Sentry3.
		Sheriff = DeployEnemy(new EnemyConfig
		{
			CharID = "SheriffBlackthorne",
			PathName = "_Quest_Sentry2"
		});
		Sheriff.BecomePassive();
		Sheriff.IsRunning = true;
		GuardID01 = DeployEnemy(new EnemyConfig
		{
			CharID = "HeavySwordsmanElite",
			PathName = "_Quest_Sentry1"
		});
		GuardID01.BecomePassive();
		GuardID01.IsRunning = true;
		GuardID02 = DeployEnemy(new EnemyConfig
		{
			CharID = "HeavySwordsmanElite",
			PathName = "_Quest_Sentry3"
		});
		GuardID02.BecomePassive();
		GuardID02.IsRunning = true;
		m_DKnight01 = DeployEnemy(new EnemyConfig
		{
			CharID = "DarkKnightBronze",
			PathName = "_Quest_Sentry1"
		});
		m_DKnight01.BecomePassive();
		m_DKnight01.IsRunning = true;
		m_DKnight01.MovementController.Priority = 0;
		m_DKnight02 = DeployEnemy(new EnemyConfig
		{
			CharID = "DarkKnightBronze",
			PathName = "_Quest_Sentry3"
		});
		m_DKnight02.BecomePassive();
		m_DKnight02.IsRunning = true;
		m_DKnight02.MovementController.Priority = 0;
		// Allies are made passive and invisible during the ambush, and are made visible again
		// after the sheriff's group leaves.
		foreach (CombatEntity activeEntity in m_combatController.GetActiveEntities(CombatAlliance.Ally))
		{
			activeEntity.BecomePassive();
			activeEntity.IsInvisible = true;
		}
		Sheriff.GoAndFollowPath(Page.GetPathByName("_Quest_Bush2"), reversed: false, forced: true);
		GuardID01.GoAndFollowPath(Page.GetPathByName("_Quest_Bush1"), reversed: false, forced: true);
		GuardID02.GoAndFollowPath(Page.GetPathByName("_Quest_Bush3"), reversed: false, forced: true);
		m_DKnight01.GoAndFollowPath(Page.GetPathByName("_Quest_Bush4"), reversed: false, forced: true);
		m_DKnight02.GoAndFollowPath(Page.GetPathByName("_Quest_Bush5"), reversed: false, forced: true);
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST30_PAGE5_INTRO_02"), GetAliveHeroName()));
		yield return new WaitForSeconds(1f);
		m_camera.PointTo(Page.GetPathByName("Sentry12").transform.position, lockToTarget: false, limit: true, 1f);
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST30_PAGE5_INTRO_03"), "SheriffBlackthorne"));
		// One hero flees on each path. Lucius takes _Quest_Flee1, or Turk if Lucius is gone; Robin
		// takes _Quest_Flee3, or Sara; Emelia takes _Quest_Flee2.
		if (playerLucius != null && playerLucius.IsAlive)
		{
			playerLucius.GoAndFollowPath(Page.GetPathByName("_Quest_Flee1"), reversed: false, forced: true);
		}
		else if (playerTurk != null && playerTurk.IsAlive)
		{
			playerTurk.GoAndFollowPath(Page.GetPathByName("_Quest_Flee1"), reversed: false, forced: true);
		}
		if (playerRobin != null && playerRobin.IsAlive)
		{
			playerRobin.GoAndFollowPath(Page.GetPathByName("_Quest_Flee3"), reversed: false, forced: true);
		}
		else if (playerSara != null && playerSara.IsAlive)
		{
			playerSara.GoAndFollowPath(Page.GetPathByName("_Quest_Flee3"), reversed: false, forced: true);
		}
		if (playerEmelia != null && playerEmelia.IsAlive)
		{
			playerEmelia.GoAndFollowPath(Page.GetPathByName("_Quest_Flee2"), reversed: false, forced: true);
		}
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST30_PAGE5_INTRO_04"), "SheriffBlackthorne"));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST30_PAGE5_INTRO_05"), "Emelia"));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST30_PAGE5_INTRO_06"), "SheriffBlackthorne"));
		// After the last line, the sheriff and both guards head along _Quest_Bush2_Flee, while the
		// dark knights get no new path.
		Sheriff.GoAndFollowPath(Page.GetPathByName("_Quest_Bush2_Flee"), reversed: false, forced: true);
		Sheriff.IsRunning = true;
		GuardID01.GoAndFollowPath(Page.GetPathByName("_Quest_Bush2_Flee"), reversed: false, forced: true);
		GuardID02.GoAndFollowPath(Page.GetPathByName("_Quest_Bush2_Flee"), reversed: false, forced: true);
		yield return new WaitForSeconds(2f);
		// After a 2 second wait, allies, both guards and both knights enter the play area, and
		// allies become visible; the sheriff is not brought into play.
		foreach (CombatEntity activeEntity2 in m_combatController.GetActiveEntities(CombatAlliance.Ally))
		{
			activeEntity2.EnterPlayArea(inPlayArea: true);
			activeEntity2.IsInvisible = false;
		}
		GuardID01.EnterPlayArea(inPlayArea: true);
		GuardID02.EnterPlayArea(inPlayArea: true);
		m_DKnight01.EnterPlayArea(inPlayArea: true);
		m_DKnight02.EnterPlayArea(inPlayArea: true);
		// Both knights get a -0.35 damage stat bonus.
		m_DKnight01.CurrentData.AddStatBonus(StatType.Damage, -0.35f);
		m_DKnight02.CurrentData.AddStatBonus(StatType.Damage, -0.35f);
		List<CombatEntity> finishedEntities = new List<CombatEntity>();
		m_combatController.ForceAllIdleToRestart(finishedEntities);
		PlayerHUD.Instance.EnableHUD();
		// Set last, so the objective text, reinforcements and completion check in Update wait for
		// the whole cutscene.
		m_CutsceneWasPlayed = true;
	}

	protected override void TriggerMissionComplete()
	{
		base.TriggerMissionComplete();
	}

	protected virtual void Update()
	{
		// Knight references are also null before the ambush deploys them, so m_CutsceneWasPlayed
		// keeps the mission from completing at once; m_EndMission stops repeat calls.
		if (m_CutsceneWasPlayed && !m_EndMission && m_DKnight01 == null && m_DKnight02 == null)
		{
			m_EndMission = true;
			TriggerMissionComplete();
		}
		// Seven reinforcement spawners are created in one frame, with initial delays from 5 to 70
		// seconds.
		if (m_CutsceneWasPlayed && !m_BackupEnemySpawned)
		{
			m_BackupEnemySpawned = true;
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "ArchersBasic1",
				PathName = "Bush1",
				EnemyNumber = 1,
				InitialDelay = 5f
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "ArchersBasic1",
				PathName = "_Quest_Bush2B",
				EnemyNumber = 1,
				InitialDelay = 25f
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "AlchemistBasic1",
				PathName = "_Quest_Bush2B",
				EnemyNumber = 1,
				InitialDelay = 40f
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "ArchersBasic1",
				PathName = "_Quest_Bush1B",
				EnemyNumber = 2,
				InitialDelay = 60f
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "AlchemistBasic1",
				PathName = "_Quest_Bush2B",
				EnemyNumber = 1,
				InitialDelay = 60f
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "ArchersBasic1",
				PathName = "Bush2",
				EnemyNumber = 2,
				InitialDelay = 70f
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "ArchersBasic1",
				PathName = "_Quest_Bush2B",
				EnemyNumber = 2,
				InitialDelay = 70f
			});
		}
		// The ambush starts only after OnGroupDestroyed has marked both fake groups with -10 and
		// OnEntityDestroyed has cleared FakeSheriff.
		if (m_FakeEnemies01 == -10 && m_FakeEnemies02 == -10 && FakeSheriff == null && !m_AmbushWasPlayed)
		{
			m_AmbushWasPlayed = true;
			StartCoroutine(AmbushCutscene());
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// Update and AmbushCutscene rely on these cleared references to tell that an entity is
		// gone.
		if (entity == GuardID01)
		{
			GuardID01 = null;
		}
		if (entity == GuardID02)
		{
			GuardID02 = null;
		}
		if (entity == m_DKnight01)
		{
			m_DKnight01 = null;
		}
		if (entity == m_DKnight02)
		{
			m_DKnight02 = null;
		}
		if (playerRobin == entity)
		{
			playerRobin = null;
		}
		if (playerLucius == entity)
		{
			playerLucius = null;
		}
		if (playerTurk == entity)
		{
			playerTurk = null;
		}
		if (playerEmelia == entity)
		{
			playerEmelia = null;
		}
		if (playerSara == entity)
		{
			playerSara = null;
		}
		if (FakeSheriff == entity)
		{
			// The vanishing effect is placed at the fake sheriff's position before the reference
			// is cleared, because the position is read through that reference.
			CombatController.GetInstance().CreateEffect("Vanishing_02", FakeSheriff.gameObject.transform.position);
			FakeSheriff = null;
		}
	}

	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);
		// -10 marks a cleared group, and the != -10 test keeps an already cleared slot from being
		// matched again.
		if (m_FakeEnemies01 != -10 && spawnerID == m_FakeEnemies01)
		{
			m_FakeEnemies01 = -10;
		}
		if (m_FakeEnemies02 != -10 && spawnerID == m_FakeEnemies02)
		{
			m_FakeEnemies02 = -10;
		}
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);
		// Only the first player-controllable unit entering _Quest_Upper reveals all player groups.
		if (entity.IsPlayerControllable && collider == "_Quest_Upper" && !m_EnterCollider)
		{
			SetAllPlayerGroupsVisible(visible: true);
			m_EnterCollider = true;
		}
	}
}
