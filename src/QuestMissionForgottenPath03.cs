/*
 * Runs a tent-destruction mission alongside an allied tribesman. Setup places six tents, eight
 * single sentries and the captured ally, and the player deploy starts an intro cutscene whose end
 * sets startTribeAttack. Update then launches the tribesman and allied bush spawners once. On a
 * repeating timer it tops up enemies from random surviving tents and allies from bushes while the
 * two counters stay under their caps. OnEntityDestroyed keeps the counters and the tent list
 * current, and the last tent's death sets m_Ready, which Update turns into a single exit cutscene
 * that completes the mission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionForgottenPath03 : DestroyObjectsMission
{
	private CombatEntity m_capturedTribesman;

	/// <summary>
	/// Running estimate of live enemies, starting at eight to match the eight one-swordsman sentry
	/// spawners made in OnMissionSetup; it is raised when spawners are created, not when units
	/// appear, and lowered in OnEntityDestroyed.
	/// </summary>
	private int enemiesOnScreen = 8;

	/// <summary>
	/// Starts at one for the captured tribesman deployed as an ally; each ally spawner adds two at
	/// creation.
	/// </summary>
	private int alliesOnScreen = 1;

	/// <summary>
	/// ID of the spawner made by the latest SpawnEnemyUnit call, or -1 before the first;
	/// OnGroupDeployed reroutes groups from this one spawner only.
	/// </summary>
	private int m_enemySpawner = -1;

	private bool startTribeAttack;

	private bool createdTrieSpawners;

	/// <summary>
	/// Tents still standing; an entry is removed when it dies.
	/// </summary>
	private List<CombatEntity> Tents = new List<CombatEntity>();

	/// <summary>
	/// Shown against a fixed total of 6 in GetAreaProgress.
	/// </summary>
	private int m_tentsDestroyed;

	private List<string> TentEnemyTypes = new List<string>();

	/// <summary>
	/// m_Ready marks the last tent's death and m_Outro records that ExitCutscene has started, so
	/// Update launches the outro a single time.
	/// </summary>
	private bool m_Outro;

	private bool m_Ready;

	/// <summary>
	/// Countdown to the next reinforcement check, reduced by the game timer's delta in each Update
	/// once the tribe attack begins.
	/// </summary>
	protected TimeSpan m_timeLeft;

	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}

	protected override bool ShouldMakeAllPlayerGroupsVisible()
	{
		return false;
	}

	protected override string GetObjectName()
	{
		if (this.Tents.Count > 1)
		{
			return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_TENTS_NAME");
		}
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_TENT_NAME");
	}

	protected override float DelayMissionCompleteTime()
	{
		return 0f;
	}

	protected override string GetAreaProgress()
	{
		if (this.Tents.Count > 1)
		{
			// Reads like "Destroy Tents 2/6" while two or more tents remain; with one left, only
			// the action and the singular name are shown, without a count.
			return StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROY") + " " + this.GetObjectName() + " " + this.m_tentsDestroyed + "/6";
		}
		return StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROY") + " " + this.GetObjectName();
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// The first reinforcement check comes after 0.1 minutes, about 6 seconds of game time;
		// later intervals are 0.2 minutes.
		this.m_timeLeft = TimeSpan.FromMinutes(0.10000000149011612);
		this.TentEnemyTypes.Add("SwordsmenBasic1");
		this.TentEnemyTypes.Add("ArchersBasic1");
		this.m_capturedTribesman = base.DeployEnemy(new EnemyConfig
		{
			CharID = "TribeSwordsmanEasy",
			PathName = "_QuestTibeMember",
			Alliance = CombatAlliance.Ally
		});
		CombatPath pathByName = this.Page.GetPathByName("_QuestTibeMember");
		this.m_capturedTribesman.GoAndFollowPath(pathByName, false, true);
		this.m_capturedTribesman.CurrentData.AddStatBonus(StatType.Defense, 1f);
		// Each of the six tents sits on its own large-object path; OnEntityDestroyed matches these
		// entries, and SpawnEnemyUnit spawns from their paths.
		this.Tents.Add(base.CreateDestroyableUnit("Tent", "ObjectLarge1", 15, StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
		this.Tents.Add(base.CreateDestroyableUnit("Tent", "ObjectLarge2", 15, StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
		this.Tents.Add(base.CreateDestroyableUnit("Tent", "ObjectLarge3", 15, StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
		this.Tents.Add(base.CreateDestroyableUnit("Tent", "ObjectLarge4", 15, StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
		this.Tents.Add(base.CreateDestroyableUnit("Tent", "ObjectLarge5", 15, StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
		this.Tents.Add(base.CreateDestroyableUnit("Tent", "ObjectLarge6", 15, StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
		if (!this.TurkInMission())
		{
			base.DeployEnemy(new EnemyConfig
			{
				CharID = "HealthBox",
				PathName = "ObjectSmall2"
			});
			base.DeployEnemy(new EnemyConfig
			{
				CharID = "HealthBox",
				PathName = "ObjectSmall5"
			});
		}
		base.SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Sentry1",
			EnemyNumber = 1
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Sentry2",
			EnemyNumber = 1
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Sentry3",
			EnemyNumber = 1
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Sentry4",
			EnemyNumber = 1
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Sentry7",
			EnemyNumber = 1
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Sentry8",
			EnemyNumber = 1
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Sentry9",
			EnemyNumber = 1
		});
		base.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Sentry10",
			EnemyNumber = 1
		});
	}

	protected override void OnPlayerDeployed()
	{
		base.StartCoroutine(this.IntroCutscene());
	}

	private IEnumerator IntroCutscene()
	{
		// The cutscene stage is pushed before the dialogue and popped only after SHOWOBJECTIVES is
		// set as the next stage.
		this.m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		yield return new WaitForSeconds(2f);
		yield return base.StartCoroutine(base.DisplayText(StringLocalisation.Localise("STRING_QUEST22_PAGE3_TRIBE_INTRO_01"), StringLocalisation.Localise("STRING_NAME_TRIBE_SWORDSMAN"), "ui_portrait_tribesA"));
		yield return base.StartCoroutine(base.DisplayText(StringLocalisation.Localise("STRING_QUEST22_PAGE3_TRIBE_INTRO_02"), StringLocalisation.Localise("STRING_NAME_TRIBE_SWORDSMAN"), "ui_portrait_tribesA"));
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		this.m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
		PlayerHUD.Instance.EnableHUD();
		this.m_combatController.PopStage();
		this.startTribeAttack = true;
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		if (entity.Alliance == CombatAlliance.Enemy)
		{
			this.enemiesOnScreen--;
		}
		if (entity.Alliance == CombatAlliance.Ally)
		{
			this.alliesOnScreen--;
		}
		// Count is checked before Remove, so it still includes the tent just destroyed. With six
		// standing, the first kill sees 6 and spawns a heavy swordsman on that tent's path; the
		// last kill sees 1 and sets m_Ready instead.
		if (entity.IsDead && this.Tents.Contains(entity))
		{
			this.m_tentsDestroyed++;
			if (this.Tents.Count > 1)
			{
				this.CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "HeavySwordsmenBasic",
					PathName = entity.Path.name,
					EnemyNumber = 1
				});
				this.enemiesOnScreen++;
			}
			else if (this.Tents.Count == 1)
			{
				this.m_Ready = true;
			}
			this.Tents.Remove(entity);
		}
	}

	private IEnumerator ExitCutscene()
	{
		// Spawners stop and player enemies retreat first, leaving three seconds before the HUD and
		// input are turned off.
		this.StopAllSpawners();
		this.m_combatController.ForceAllPlayerEnemiesToRetreat();
		yield return new WaitForSeconds(3f);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		this.m_combatController.InputEnabled = false;
		yield return new WaitForSeconds(1.5f);
		yield return base.StartCoroutine(base.DisplayText(StringLocalisation.Localise("STRING_QUEST22_PAGE3_TRIBE_OUTRO"), StringLocalisation.Localise("STRING_NAME_TRIBE_SWORDSMAN"), "ui_portrait_tribesA"));
		base.TriggerMissionComplete();
		yield break;
	}

	protected virtual void Update()
	{
		// The tribesman runs along the second quest path. Two allied spawners of two each start
		// from Bush1 and Bush3 in opposite directions after 5 seconds, so alliesOnScreen rises by
		// 4 at once.
		if (this.startTribeAttack && !this.createdTrieSpawners)
		{
			this.createdTrieSpawners = true;
			CombatPath pathByName = this.Page.GetPathByName("_QuestTibeMember2");
			this.m_capturedTribesman.GoAndFollowPath(pathByName, false, false);
			this.m_capturedTribesman.IsRunning = true;
			this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "TribeSwordsmen2",
				PathName = "Bush1",
				PathReversed = false,
				EnemyNumber = 2,
				InitialDelay = 5f,
				Alliance = CombatAlliance.Ally
			});
			this.alliesOnScreen += 2;
			this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "TribeSwordsmen2",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 2,
				InitialDelay = 5f,
				Alliance = CombatAlliance.Ally
			});
			this.alliesOnScreen += 2;
		}
		if (this.startTribeAttack)
		{
			// Example: once the summed deltas pass about 6 seconds, the timer resets to 12 seconds
			// and both caps are checked. Below 10 enemies with a tent standing adds three enemies;
			// below 4 allies adds two.
			this.m_timeLeft = this.m_timeLeft.Subtract(TimeSpan.FromSeconds((double)MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
			if (this.m_timeLeft.TotalSeconds <= 0.0)
			{
				this.m_timeLeft = TimeSpan.FromMinutes(0.20000000298023224);
				// Enemy top-ups end once no tent remains, since SpawnEnemyUnit picks a tent's path
				// to spawn on.
				if (this.enemiesOnScreen < 10 & this.Tents.Count > 0)
				{
					this.SpawnEnemyUnit();
				}
				if (this.alliesOnScreen < 4)
				{
					this.SpawnTribeUnit();
				}
			}
		}
		if (this.m_Ready && !this.m_Outro)
		{
			this.m_Outro = true;
			base.StartCoroutine(this.ExitCutscene());
		}
	}

	public override void OnGroupDeployed(int spawnerID, CombatGroup group)
	{
		// Every member of a group from the latest enemy spawner is sent onto Patrol4.
		if (spawnerID == this.m_enemySpawner)
		{
			List<CombatEntity> members = group.GetMembers();
			using (List<CombatEntity>.Enumerator enumerator = members.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					CombatEntity combatEntity = enumerator.Current;
					combatEntity.GoAndFollowPath(this.Page.GetPathByName("Patrol4"), false, false);
				}
			}
		}
	}

	private void SpawnEnemyUnit()
	{
		// Random.Range with int bounds excludes the maximum, so any surviving tent can be picked;
		// with one tent left, the index is 0.
		int index = UnityEngine.Random.Range(0, this.Tents.Count);
		CombatEntity combatEntity = this.Tents[index];
		index = UnityEngine.Random.Range(0, this.TentEnemyTypes.Count);
		string enemyGroupName = this.TentEnemyTypes[index];
		this.m_enemySpawner = this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = enemyGroupName,
			PathName = combatEntity.Path.name,
			IgnorePathActions = true,
			EnemyNumber = 3
		});
		this.enemiesOnScreen += 3;
	}

	private void SpawnTribeUnit()
	{
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "TribeSwordsmen2",
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			EnemyNumber = 2,
			Alliance = CombatAlliance.Ally
		});
		this.alliesOnScreen += 2;
	}
}
