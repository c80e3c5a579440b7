/*
 * Runs a kill-count mission in which only aggressive entities count, with a medium-difficulty
 * target of 30 kills. OnMissionSetup places campfire obstacles, fixed sentry spawners, three
 * directly deployed swordsmen, tents, a barrel and ambient animal spawners. Update watches the
 * kill count: allied guardians arrive after the 11th kill, and player groups are hidden after the
 * 25th. The first time a player ally enters QuestMiddle while the Sentry7 walker is alive, that
 * walker moves off and AlarmCutscene plays dialogue, then starts enemy reinforcements. Boolean
 * latches make each of these events fire once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionNewBridge02 : KillEnemiesMission
{
	/// <summary>
	/// Holds the ID returned by CreateSpawner for the heavy swordsman created in OnEntityDestroyed;
	/// -1 means it has not been created, which limits that spawn to once.
	/// </summary>
	private int m_Sentry05ID = -1;

	private CombatEntity m_Tent05ID;

	/// <summary>
	/// The swordsman deployed on Sentry7, kept so the alarm can send it along GoToSentry7; it is
	/// reset to null when destroyed, and the alarm cannot start without it.
	/// </summary>
	private CombatEntity m_Walker03ID;

	/// <summary>
	/// One-time latches: my_tribe for the ally reinforcement, my_tribe2 for hiding player groups,
	/// my_Alarm for the alarm cutscene.
	/// </summary>
	private bool my_tribe;

	private bool my_tribe2;

	private bool my_Alarm;

	/// <summary>
	/// While true, TriggerMissionComplete clears enemy, ally and player visibility before
	/// completing; FleeCutscene is the only shown code that sets it false.
	/// </summary>
	private bool m_overrideEndTrigger = true;

	public QuestMissionNewBridge02()
	{
	}

	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 30;
	}

	protected override int GetEnemiesTypeAllowedToKillMask()
	{
		return 3;
	}

	/// <summary>
	/// Returns the entity's IsAggressive flag, so an entity counts toward the target only while it
	/// is aggressive.
	/// </summary>
	protected override bool AllowedToKillCheck(CombatEntity entity)
	{
		return entity.IsAggressive;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// Obstacles and sentry spawners come in three clusters, each begun by a campfire:
		// Campfire, CampfireQuest1 and CampfireQuest.
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Sentry1",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			InitialDelay = 0f
		});
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "AttackDogsWithHandler2",
			PathName = "Sentry2",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 2,
			InitialDelay = 0f
		});
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Sentry4",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			InitialDelay = 0f
		});
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "ArchersWithLeader2",
			PathName = "Sentry3",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			InitialDelay = 0f
		});
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "CampfireQuest1", 1);
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "SentryQuest33",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			InitialDelay = 0f
		});
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "AttackDogsWithHandler2",
			PathName = "SentryQuest22",
			EnemyNumber = 2,
			TotalGroupsToSpawn = 1,
			InitialDelay = 0f
		});
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "SentryQuest44",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			InitialDelay = 0f
		});
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "CampfireQuest", 1);
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "SentryQuest1",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			InitialDelay = 0f
		});
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "ArchersWithLeader2",
			PathName = "SentryQuest2",
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			InitialDelay = 0f
		});
		base.DeployEnemy(new EnemyConfig()
		{
			CharID = "EnemySwordsmanHard",
			PathName = "Sentry11",
			Alliance = CombatAlliance.Enemy
		});
		base.DeployEnemy(new EnemyConfig()
		{
			CharID = "EnemySwordsmanHard",
			PathName = "Sentry12",
			Alliance = CombatAlliance.Enemy
		});
		// Only this one of the three hard swordsmen is stored, because OnEntityEntered sends it
		// along GoToSentry7 when the alarm is raised.
		this.m_Walker03ID = base.DeployEnemy(new EnemyConfig()
		{
			CharID = "EnemySwordsmanHard",
			PathName = "Sentry7",
			Alliance = CombatAlliance.Enemy
		});
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "AttackDogsWithHandler1",
			PathName = "PatrolQuest3",
			EnemyNumber = 3,
			TotalGroupsToSpawn = 1,
			InitialDelay = 0f
		});
		base.DeployEnemy("Tent", "ObjectLarge1", false, base.GetMission().GetEnemyLevel());
		base.DeployEnemy("Tent", "ObjectLarge2", false, base.GetMission().GetEnemyLevel());
		base.DeployEnemy("Tent", "ObjectLarge3", false, base.GetMission().GetEnemyLevel());
		base.DeployEnemy("Tent", "ObjectLarge4", false, base.GetMission().GetEnemyLevel());
		base.DeployEnemy("Tent", "ObjectLarge5", false, base.GetMission().GetEnemyLevel());
		base.DeployEnemy("BombBarrel", "ObjectSmall5", false, base.GetMission().GetEnemyLevel());
		// The direction, initial delay (15–45 s) and spawn interval (30–60 s) are drawn once here,
		// so each bush keeps its own timing for the whole mission.
		base.CreateSpawner(new SpawnConfig()
		{
			GroupType = EnemyGroupType.AnimalPassiveEasy,
			PathName = "BushQuest1",
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
		base.CreateSpawner(new SpawnConfig()
		{
			GroupType = EnemyGroupType.AnimalPassiveEasy,
			PathName = "BushQuest2",
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
		base.CreateSpawner(new SpawnConfig()
		{
			GroupType = EnemyGroupType.AnimalPassiveEasy,
			PathName = "BushQuest3",
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
	}

	/// <summary>
	/// Polled each frame, and the latches make each branch fire once. When NumberOfEnemiesKilled
	/// goes from 10 to 11 the ally guardians arrive. At 25, five kills before the medium target of
	/// 30, player groups are hidden again.
	/// </summary>
	public void Update()
	{
		if (!this.my_tribe && this.NumberOfEnemiesKilled > 10)
		{
			this.my_tribe = true;
			this.StartReinforcementAlly();
		}
		if (!this.my_tribe2 && this.NumberOfEnemiesKilled > 24)
		{
			this.my_tribe2 = true;
			base.SetAllPlayerGroupsVisible(false);
		}
	}

	/// <summary>
	/// Called only from AlarmCutscene. It starts three aggressive, running spawners, each set for
	/// two groups with EnemyNumber 3. Their first groups start after 10, 15 and 20 s, and their
	/// later groups follow 20, 25 and 25 s after that. Player groups become visible at the end.
	/// </summary>
	private void StartReinforcement()
	{
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "ArchersWithLeader2",
			PathName = "BushTribe2",
			EnemyNumber = 3,
			TotalGroupsToSpawn = 2,
			EnemyLevel = base.GetMission().GetEnemyLevel(),
			InitialDelay = 10f,
			SpawnDelay = 20f,
			IsRunning = true,
			Behaviour = CombatBehaviour.Aggressive
		});
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "SwordsmenBasic1",
			PathName = "BushTribe6",
			EnemyNumber = 3,
			TotalGroupsToSpawn = 2,
			EnemyLevel = base.GetMission().GetEnemyLevel(),
			InitialDelay = 15f,
			SpawnDelay = 25f,
			IsRunning = true,
			Behaviour = CombatBehaviour.Aggressive
		});
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "BushTribe2",
			EnemyNumber = 3,
			TotalGroupsToSpawn = 2,
			EnemyLevel = base.GetMission().GetEnemyLevel(),
			InitialDelay = 20f,
			SpawnDelay = 25f,
			IsRunning = true,
			Behaviour = CombatBehaviour.Aggressive
		});
		base.SetAllPlayerGroupsVisible(true);
	}

	/// <summary>
	/// Two allied spawners with EnemyNumber 2 each start at once and run forward along BushTribe1
	/// and BushTribe5.
	/// </summary>
	private void StartReinforcementAlly()
	{
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "TribeGuardians4",
			PathName = "BushTribe1",
			PathReversed = false,
			EnemyNumber = 2,
			Alliance = CombatAlliance.Ally,
			Behaviour = CombatBehaviour.Aggressive,
			InitialDelay = 0f,
			IsRunning = true
		});
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "TribeGuardians4",
			PathName = "BushTribe5",
			PathReversed = false,
			EnemyNumber = 2,
			Alliance = CombatAlliance.Ally,
			Behaviour = CombatBehaviour.Aggressive,
			InitialDelay = 0f,
			IsRunning = true
		});
	}

	/// <summary>
	/// Waits 2 s, then pushes the CUTSCENE stage, pauses the timer and hides the HUD for the alert
	/// line. It then resumes the timer and queues SHOWOBJECTIVES as the next stage before popping
	/// the cutscene stage. After another 0.5 s the reinforcements start.
	/// </summary>
	private IEnumerator AlarmCutscene()
	{
		yield return new WaitForSeconds(2f);
		this.m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		yield return base.StartCoroutine(this.DisplayText(StringLocalisation.Localise("STRING_QUEST20_PAGE2_SWORDMAN_ALERTED"), StringLocalisation.Localise("STRING_NAME_ENEMY_SWORDSMAN"), "ui_portrait_sheriffsmenA"));
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		this.m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
		PlayerHUD.Instance.EnableHUD();
		this.m_combatController.PopStage();
		yield return new WaitForSeconds(0.5f);
		this.StartReinforcement();
		yield break;
	}

	private IEnumerator FleeCutscene()
	{
		yield return new WaitForSeconds(0.1f);
		this.m_overrideEndTrigger = false;
		yield break;
	}

	/// <summary>
	/// The base handler runs first. If the walker is destroyed before a player ally reaches
	/// QuestMiddle, the alarm and its reinforcements never happen.
	/// </summary>
	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);
		if (entity.IsPlayerAlly && collider == "QuestMiddle" && !this.my_Alarm)
		{
			if (this.m_Walker03ID != null)
			{
				// The latch is set before the coroutine starts, so entries during the 2 s wait
				// cannot start a second cutscene.
				this.my_Alarm = true;
				this.GoToPath(this.m_Walker03ID, "GoToSentry7");
				base.StartCoroutine(this.AlarmCutscene());
			}
		}
	}

	/// <summary>
	/// Player groups start hidden until StartReinforcement makes them visible.
	/// </summary>
	protected override void OnPlayerDeployed()
	{
		base.SetAllPlayerGroupsVisible(false);
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		if (entity.IsDead && entity == this.m_Tent05ID && this.m_Sentry05ID == -1)
		{
			this.m_Sentry05ID = base.CreateSpawner(new SpawnConfig()
			{
				EnemyGroupName = "HeavySwordsmenBasic1",
				PathName = entity.Path.name,
				EnemyNumber = 1
			});
		}
		// Clearing the reference stops OnEntityEntered from ordering a destroyed entity to move.
		if (entity == this.m_Walker03ID)
		{
			this.m_Walker03ID = null;
		}
	}

	/// <summary>
	/// Affects only Enemy-alliance entities active at the time of the call; entities spawned later
	/// are not touched.
	/// </summary>
	private void SetAllEnemyGroupsVisible(bool visible)
	{
		List<CombatEntity> activeEnemies = CombatController.GetInstance().GetActiveEnemies(CombatAlliance.Enemy);
		foreach (CombatEntity combatEntity in activeEnemies)
		{
			combatEntity.AlwaysVisible = visible;
		}
	}

	private void SetAllAllyGroupsVisible(bool visible)
	{
		List<CombatEntity> activeEnemies = CombatController.GetInstance().GetActiveEnemies(CombatAlliance.Ally);
		foreach (CombatEntity combatEntity in activeEnemies)
		{
			combatEntity.AlwaysVisible = visible;
		}
	}

	public override void OnMissionSuccess()
	{
		base.SetAllPlayerGroupsVisible(false);
		base.OnMissionSuccess();
	}

	/// <summary>
	/// Both branches end in the base completion; only the override branch clears visibility first.
	/// </summary>
	protected override void TriggerMissionComplete()
	{
		if (this.m_overrideEndTrigger)
		{
			this.SetAllEnemyGroupsVisible(false);
			this.SetAllAllyGroupsVisible(false);
			base.SetAllPlayerGroupsVisible(false);
			this.m_overrideEndTrigger = true;
			base.TriggerMissionComplete();
		}
		else
		{
			base.TriggerMissionComplete();
		}
	}

	public void GoToPath(CombatEntity entity, string path)
	{
		CombatPath pathByName = Page.GetPathByName(path);
		entity.AllowMovement(true);
		entity.GoAndFollowPath(pathByName, false, true);
	}
}
