/*
 * Runs a destroy-object mission whose target is a prison cell built with a large health bonus and
 * guarded by a sheriff and four guards frozen at their posts. OnGroupDestroyed replaces each of
 * four tracked heavy-swordsman groups twice with Road1 reinforcements, stepping a per-chain
 * counter from -1 to 1 to 2. Update deploys one extra knight once any two chains reach 2 and the
 * cell falls below a quarter of its health. Entering Upper plays sheriff dialogue and sends the
 * sheriff and guards down road paths. Destroying the cell deploys Lucius and completes the
 * mission, and the result panel is held back until OutroCutscene ends.
 */
using System.Collections;
using UnityEngine;

public class QuestMissionNewBridge03 : DestroyObjectsMission
{
	/// <summary>
	/// One-time latches: my_Outro for OutroCutscene, my_Outro01 for the Upper trigger, my_Outro02
	/// for SheriffCutscene.
	/// </summary>
	private bool my_Outro;

	private bool my_Outro01;

	private bool my_Outro02;

	/// <summary>
	/// Set once the bomb-frog spawner's group is destroyed.
	/// </summary>
	private bool allVisible;

	/// <summary>
	/// Current spawner IDs of the four tracked heavy-swordsman chains; OnGroupDestroyed overwrites
	/// each one with the ID of its replacement spawner.
	/// </summary>
	private int m_Swordsmen01ID = -1;

	private int m_Swordsmen02ID = -1;

	private int m_Swordsmen03ID = -1;

	private int m_Swordsmen04ID = -1;

	/// <summary>
	/// Spawner ID of the animal group from the Lower trigger; it stays -1 until that group is
	/// created, which limits the spawn to once.
	/// </summary>
	private int m_animal01ID = -1;

	private int my_spawner = -1;

	/// <summary>
	/// Stage of each chain: -1 before its first group falls, 1 after the first replacement, 2 after
	/// the second. m_EnemyKilled05 goes from -1 to 1 when the extra knight is deployed.
	/// </summary>
	private int m_EnemyKilled01 = -1;

	private int m_EnemyKilled02 = -1;

	private int m_EnemyKilled03 = -1;

	private int m_EnemyKilled04 = -1;

	private int m_EnemyKilled05 = -1;

	/// <summary>
	/// Set when the cell is destroyed; once it is non-null, Lucius cannot be deployed a second
	/// time.
	/// </summary>
	private CombatEntity Lucius;

	/// <summary>
	/// Looked up in OnPlayerDeployed and cleared when destroyed; OutroCutscene skips its dialogue
	/// while it is null.
	/// </summary>
	private CombatEntity playerRobin;

	private CombatEntity CellCart;

	private CombatEntity Sheriff;

	private CombatEntity GuardID01;

	private CombatEntity GuardID02;

	private CombatEntity GuardID03;

	private CombatEntity GuardID04;

	private CombatEntity GuardID05;

	/// <summary>
	/// Cached at setup for the camera pan in the Upper trigger.
	/// </summary>
	private TreeCamera m_camera;

	public QuestMissionNewBridge03()
	{
	}

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_PRISON_CELL_NAME");
	}

	/// <summary>
	/// Seconds of delay before completion, as reported to the base mission.
	/// </summary>
	protected override float DelayMissionCompleteTime()
	{
		return 2f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// The sheriff and four guards are frozen with AllowMovement(false) until SheriffCutscene
		// releases them, which is why their references are kept.
		this.Sheriff = base.DeployEnemy(new EnemyConfig()
		{
			CharID = "SheriffBlackthorne",
			PathName = "SentryQuest1"
		});
		this.Sheriff.AllowMovement(false);
		this.GuardID01 = base.DeployEnemy(new EnemyConfig()
		{
			CharID = "HeavySwordsmanElite",
			PathName = "SentryQuest2"
		});
		this.GuardID02 = base.DeployEnemy(new EnemyConfig()
		{
			CharID = "HeavySwordsmanElite",
			PathName = "SentryQuest3"
		});
		this.GuardID03 = base.DeployEnemy(new EnemyConfig()
		{
			CharID = "DarkKnightBronze",
			PathName = "SentryQuest4"
		});
		this.GuardID04 = base.DeployEnemy(new EnemyConfig()
		{
			CharID = "DarkKnightBronze",
			PathName = "SentryQuest5"
		});
		this.GuardID01.AllowMovement(false);
		this.GuardID02.AllowMovement(false);
		this.GuardID03.AllowMovement(false);
		this.GuardID04.AllowMovement(false);
		this.SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "SwordsmenBasic1",
			PathName = "Sentry1",
			InitialDelay = 0f,
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			EnemyLevel = base.GetMission().GetEnemyLevel(),
			IsRunning = true
		});
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "ArchersWithLeader2",
			PathName = "Sentry3",
			InitialDelay = 0f,
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			EnemyLevel = base.GetMission().GetEnemyLevel(),
			IsRunning = true
		});
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "SwordsmenBasic1",
			PathName = "Sentry4",
			InitialDelay = 0f,
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			EnemyLevel = base.GetMission().GetEnemyLevel(),
			IsRunning = true
		});
		// These four spawner IDs are kept so OnGroupDestroyed can recognise their groups and start
		// the Road1 replacements.
		this.m_Swordsmen01ID = base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "HeavySwordsmenBasic2",
			PathName = "Sentry5",
			InitialDelay = 0f,
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			EnemyLevel = base.GetMission().GetEnemyLevel(),
			IsRunning = true
		});
		this.m_Swordsmen02ID = base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "HeavySwordsmenBasic1",
			PathName = "Sentry6",
			InitialDelay = 0f,
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			EnemyLevel = base.GetMission().GetEnemyLevel(),
			IsRunning = true
		});
		this.m_Swordsmen03ID = base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "HeavySwordsmenBasic1",
			PathName = "SentryQuest6",
			InitialDelay = 0f,
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			EnemyLevel = base.GetMission().GetEnemyLevel(),
			IsRunning = true
		});
		this.m_Swordsmen04ID = base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "HeavySwordsmenBasic2",
			PathName = "SentryQuest7",
			InitialDelay = 0f,
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			EnemyLevel = base.GetMission().GetEnemyLevel(),
			IsRunning = true
		});
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "HeavySwordsmenBasic2",
			PathName = "Patrol1",
			InitialDelay = 0f,
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			EnemyLevel = base.GetMission().GetEnemyLevel(),
			IsRunning = true
		});
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "ArchersWithLeader1",
			PathName = "Patrol5",
			InitialDelay = 0f,
			EnemyNumber = 3,
			TotalGroupsToSpawn = 1,
			EnemyLevel = base.GetMission().GetEnemyLevel(),
			IsRunning = true
		});
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "AlchemistBasic2",
			PathName = "Sentry8",
			InitialDelay = 0f,
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			EnemyLevel = base.GetMission().GetEnemyLevel(),
			IsRunning = true
		});
		base.CreateSpawner(new SpawnConfig()
		{
			EnemyGroupName = "HeavySwordsmenBasic1",
			PathName = "Sentry7",
			InitialDelay = 0f,
			EnemyNumber = 1,
			TotalGroupsToSpawn = 1,
			EnemyLevel = base.GetMission().GetEnemyLevel(),
			IsRunning = true
		});
		// The cell is created one level above the mission's enemy level.
		this.CellCart = this.CreateDestroyableUnit("ObstacleCell", "ObjectLarge1", base.GetMission().GetEnemyLevel() + 1, StringLocalisation.Localise("STRING_TUTORIAL_RELEASE_VILLAGER"), ObjectiveType.Cell);
		// Adds sixteen times the current Health stat as a bonus; for example, a Health stat of 200
		// gives a bonus of 3200.
		this.CellCart.CurrentData.AddStatBonus(StatType.Health, this.CellCart.CurrentData.GetStat(StatType.Health) * 16f);
		// The bomb-frog spawner ID is kept so OnGroupDestroyed can tell its group apart.
		this.my_spawner = base.CreateAutoObjectSpawner("BombFrogCage", "BombFrogs", "BombPath1", 20f);
		base.DeployEnemy("Tent", "ObjectLarge6", false, base.GetMission().GetEnemyLevel());
		base.DeployEnemy("Tent", "ObjectLarge5", false, base.GetMission().GetEnemyLevel());
		base.SetAllPlayerGroupsVisible(false);
		base.DeployEnemy(new EnemyConfig()
		{
			CharID = "HealthBox",
			PathName = "ObjectSmall4"
		});
		this.m_camera = this.m_combatController.CombatCamera;
	}

	protected override void OnPlayerDeployed()
	{
		// The player's Robin entity is stored for the outro check, and player groups start hidden.
		this.playerRobin = this.m_combatController.GetEntity("Robin", CombatEntityType.Human);
		base.SetAllPlayerGroupsVisible(false);
	}

	/// <summary>
	/// Polled each frame. The six ORed pairs cover every pair of the four chains, so the test holds
	/// once any two chains reach stage 2. The knight is then deployed on Road1 only the first time
	/// the cell's normalised health is also below 0.25. Its group gets an objective indicator, and
	/// m_EnemyKilled05 keeps this to once.
	/// </summary>
	public void Update()
	{
		if (this.m_EnemyKilled01 == 2 && this.m_EnemyKilled02 == 2 || this.m_EnemyKilled03 == 2 && this.m_EnemyKilled04 == 2 || this.m_EnemyKilled01 == 2 && this.m_EnemyKilled03 == 2 || this.m_EnemyKilled01 == 2 && this.m_EnemyKilled04 == 2 || this.m_EnemyKilled02 == 2 && this.m_EnemyKilled03 == 2 || this.m_EnemyKilled02 == 2 && this.m_EnemyKilled04 == 2)
		{
			if (this.m_EnemyKilled05 == -1 && this.CellCart.GetHealthNormalised() < 0.25f)
			{
				this.m_EnemyKilled05 = 1;
				this.GuardID05 = base.DeployEnemy(new EnemyConfig()
				{
					CharID = "DarkKnightBronze",
					PathName = "Road1",
					Behaviour = CombatBehaviour.Aggressive
				});
				this.m_combatController.AddIndicator(this.GuardID05.CombatGroup, ObjectiveType.DarkKnightBronze, null);
			}
		}
	}

	/// <summary>
	/// The base handler runs first. Chain 01, for example: when its Sentry5 group dies, the counter
	/// becomes 1 and a Road1 spawner with a 7 s delay replaces the ID. When that group dies, the
	/// counter becomes 2 and one final spawner starts. The stage-1 checks below compare against the
	/// ID just reassigned.
	/// </summary>
	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);
		if (spawnerID == this.my_spawner && !this.allVisible)
		{
			this.allVisible = true;
		}
		if (spawnerID == this.m_Swordsmen01ID && this.m_EnemyKilled01 == -1)
		{
			this.m_EnemyKilled01 = 1;
			this.m_Swordsmen01ID = base.CreateSpawner(new SpawnConfig()
			{
				EnemyGroupName = "HeavySwordsmenBasic2",
				PathName = "Road1",
				InitialDelay = 7f,
				EnemyNumber = 1,
				TotalGroupsToSpawn = 1,
				EnemyLevel = base.GetMission().GetEnemyLevel(),
				Behaviour = CombatBehaviour.Aggressive,
				IsRunning = false
			});
		}
		if (spawnerID == this.m_Swordsmen02ID && this.m_EnemyKilled02 == -1)
		{
			this.m_EnemyKilled02 = 1;
			this.m_Swordsmen02ID = base.CreateSpawner(new SpawnConfig()
			{
				EnemyGroupName = "HeavySwordsmenBasic2",
				PathName = "Road1",
				InitialDelay = 7f,
				EnemyNumber = 1,
				TotalGroupsToSpawn = 1,
				EnemyLevel = base.GetMission().GetEnemyLevel(),
				Behaviour = CombatBehaviour.Aggressive,
				IsRunning = true
			});
		}
		if (spawnerID == this.m_Swordsmen03ID && this.m_EnemyKilled03 == -1)
		{
			this.m_EnemyKilled03 = 1;
			this.m_Swordsmen03ID = base.CreateSpawner(new SpawnConfig()
			{
				EnemyGroupName = "HeavySwordsmenBasic2",
				PathName = "Road1",
				InitialDelay = 7f,
				EnemyNumber = 1,
				TotalGroupsToSpawn = 1,
				EnemyLevel = base.GetMission().GetEnemyLevel(),
				Behaviour = CombatBehaviour.Aggressive,
				IsRunning = false
			});
		}
		if (spawnerID == this.m_Swordsmen04ID && this.m_EnemyKilled04 == -1)
		{
			this.m_EnemyKilled04 = 1;
			this.m_Swordsmen04ID = base.CreateSpawner(new SpawnConfig()
			{
				EnemyGroupName = "HeavySwordsmenBasic2",
				PathName = "Road1",
				InitialDelay = 7f,
				EnemyNumber = 1,
				TotalGroupsToSpawn = 1,
				EnemyLevel = base.GetMission().GetEnemyLevel(),
				Behaviour = CombatBehaviour.Aggressive,
				IsRunning = true
			});
		}
		// In the second round, chains 01 and 03 again spawn one non-running swordsman, while 02
		// and 04 spawn two running ones. At stage 2 no branch matches, so a chain's last group
		// starts nothing further.
		if (spawnerID == this.m_Swordsmen01ID && this.m_EnemyKilled01 == 1)
		{
			this.m_EnemyKilled01 = 2;
			this.m_Swordsmen01ID = base.CreateSpawner(new SpawnConfig()
			{
				EnemyGroupName = "HeavySwordsmenBasic2",
				PathName = "Road1",
				InitialDelay = 7f,
				EnemyNumber = 1,
				TotalGroupsToSpawn = 1,
				EnemyLevel = base.GetMission().GetEnemyLevel(),
				Behaviour = CombatBehaviour.Aggressive,
				IsRunning = false
			});
		}
		if (spawnerID == this.m_Swordsmen02ID && this.m_EnemyKilled02 == 1)
		{
			this.m_EnemyKilled02 = 2;
			this.m_Swordsmen02ID = base.CreateSpawner(new SpawnConfig()
			{
				EnemyGroupName = "HeavySwordsmenBasic2",
				PathName = "Road1",
				InitialDelay = 7f,
				EnemyNumber = 2,
				TotalGroupsToSpawn = 1,
				EnemyLevel = base.GetMission().GetEnemyLevel(),
				Behaviour = CombatBehaviour.Aggressive,
				IsRunning = true
			});
		}
		if (spawnerID == this.m_Swordsmen03ID && this.m_EnemyKilled03 == 1)
		{
			this.m_EnemyKilled03 = 2;
			this.m_Swordsmen03ID = base.CreateSpawner(new SpawnConfig()
			{
				EnemyGroupName = "HeavySwordsmenBasic2",
				PathName = "Road1",
				InitialDelay = 7f,
				EnemyNumber = 1,
				TotalGroupsToSpawn = 1,
				EnemyLevel = base.GetMission().GetEnemyLevel(),
				Behaviour = CombatBehaviour.Aggressive,
				IsRunning = false
			});
		}
		if (spawnerID == this.m_Swordsmen04ID && this.m_EnemyKilled04 == 1)
		{
			this.m_EnemyKilled04 = 2;
			this.m_Swordsmen04ID = base.CreateSpawner(new SpawnConfig()
			{
				EnemyGroupName = "HeavySwordsmenBasic2",
				PathName = "Road1",
				InitialDelay = 7f,
				EnemyNumber = 2,
				TotalGroupsToSpawn = 1,
				EnemyLevel = base.GetMission().GetEnemyLevel(),
				Behaviour = CombatBehaviour.Aggressive,
				IsRunning = true
			});
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		// Clearing playerRobin tells OutroCutscene that the player entity is gone.
		if (entity == this.playerRobin)
		{
			this.playerRobin = null;
		}
		// The cell's death deploys a passive Lucius on the cell's own path and completes the
		// mission; the Lucius null check keeps this to once.
		if (entity.IsDead && entity == this.CellCart && this.Lucius == null)
		{
			this.Lucius = base.DeployEnemy(new EnemyConfig()
			{
				CharID = "Lucius",
				Behaviour = CombatBehaviour.Passive,
				PathName = entity.Path.name
			});
			this.TriggerMissionComplete();
		}
	}

	/// <summary>
	/// Hides the result panel right after the base completion. If the character manager finds the
	/// Lucius character, it marks it as no longer captured and queues it as a pending reward.
	/// OutroCutscene then shows the panel again when it ends.
	/// </summary>
	protected override void TriggerMissionComplete()
	{
		base.TriggerMissionComplete();
		this.m_showResultPanel = false;
		Character character = MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Lucius");
		if (character != null)
		{
			character.IsCaptured = false;
			MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward(character);
		}
		base.StartCoroutine(this.OutroCutscene());
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);
		// Spawns one aggressive animal group five levels above the mission's enemy level; the
		// stored spawner ID keeps it from spawning again.
		if (entity.IsPlayerAlly && collider == "Lower" && this.m_animal01ID == -1)
		{
			this.m_animal01ID = base.CreateSpawner(new SpawnConfig()
			{
				GroupType = EnemyGroupType.AnimalAggressiveHard,
				PathName = "BushQuest",
				EnemyLevel = base.GetMission().GetEnemyLevel() + 5,
				TotalGroupsToSpawn = 1
			});
		}
		// Pans the camera to the Sentry6 path's position and starts SheriffCutscene, once.
		if (entity.IsPlayerAlly && collider == "Upper" && !this.my_Outro01)
		{
			this.my_Outro01 = true;
			this.m_camera.PointTo(Page.GetPathByName("Sentry6").transform.position, false, true, 1f);
			base.StartCoroutine(this.SheriffCutscene());
		}
	}

	/// <summary>
	/// Acts once and only while the sheriff is alive. After 1 s it pauses the timer, hides the HUD
	/// and shows two sheriff lines. It then restores the HUD and timer and releases the sheriff and
	/// the four guards to run along RoadQuest, RoadQuest1 and RoadQuest2.
	/// </summary>
	private IEnumerator SheriffCutscene()
	{
		if (this.Sheriff != null && !this.my_Outro02)
		{
			this.my_Outro02 = true;
			if (this.Sheriff.IsAlive)
			{
				yield return new WaitForSeconds(1f);
				MonoSingleton<App>.Instance.GameTimer.Pause(true);
				PlayerHUD.Instance.OnGamePause(false);
				PlayerHUD.Instance.DisableHUD();
				yield return base.StartCoroutine(this.DisplayText(StringLocalisation.Localise("STRING_QUEST20_PAGE3_SHERIFF_OUTRO_01"), "SheriffBlackthorne"));
				yield return base.StartCoroutine(this.DisplayText(StringLocalisation.Localise("STRING_QUEST20_PAGE3_SHERIFF_OUTRO_02"), "SheriffBlackthorne"));
				PlayerHUD.Instance.EnableHUD();
				MonoSingleton<App>.Instance.GameTimer.Pause(false);
				this.Sheriff.AllowMovement(true);
				this.Sheriff.IsRunning = true;
				this.Sheriff.GoAndFollowPath(Page.GetPathByName("RoadQuest"), false, true);
				this.GuardID01.AllowMovement(true);
				this.GuardID01.IsRunning = true;
				this.GuardID01.GoAndFollowPath(Page.GetPathByName("RoadQuest2"), false, true);
				this.GuardID02.AllowMovement(true);
				this.GuardID02.IsRunning = true;
				this.GuardID02.GoAndFollowPath(Page.GetPathByName("RoadQuest1"), false, true);
				this.GuardID03.AllowMovement(true);
				this.GuardID03.IsRunning = true;
				this.GuardID03.GoAndFollowPath(Page.GetPathByName("RoadQuest2"), false, true);
				this.GuardID04.AllowMovement(true);
				this.GuardID04.IsRunning = true;
				this.GuardID04.GoAndFollowPath(Page.GetPathByName("RoadQuest1"), false, true);
			}
		}
	}

	/// <summary>
	/// Plays two dialogue lines only if the player entity still exists, is alive and the outro has
	/// not run. m_showResultPanel is reset to true in every case, so the panel still appears when
	/// the dialogue is skipped.
	/// </summary>
	private IEnumerator OutroCutscene()
	{
		if (this.playerRobin != null && !this.my_Outro)
		{
			this.my_Outro = true;
			if (this.playerRobin.IsAlive)
			{
				yield return new WaitForSeconds(1f);
				MonoSingleton<App>.Instance.GameTimer.Pause(true);
				PlayerHUD.Instance.OnGamePause(false);
				PlayerHUD.Instance.DisableHUD();
				yield return base.StartCoroutine(this.DisplayText(StringLocalisation.Localise("STRING_QUEST20_PAGE3_LUCIUS_OUTRO_01"), "Lucius"));
				yield return base.StartCoroutine(this.DisplayText(StringLocalisation.Localise("STRING_QUEST20_PAGE3_LUCIUS_OUTRO_02"), "Robin"));
				MonoSingleton<App>.Instance.GameTimer.Pause(false);
			}
		}
		this.m_showResultPanel = true;
		yield break;
	}

	/// <summary>
	/// Player groups are hidden after the base success handling.
	/// </summary>
	public override void OnMissionSuccess()
	{
		base.OnMissionSuccess();
		base.SetAllPlayerGroupsVisible(false);
	}
}
