/*
 * Runs a kill-count mission, 20 kills on medium difficulty, in which defeating four camp sentries
 * unlocks timed reinforcement waves, and losing Lucius fails the mission. OnMissionSetup creates
 * the sentry and grave-robber spawners and keeps the four sentry spawner IDs. OnGroupDestroyed
 * compares each destroyed spawner ID against those four and against two tracked wave IDs to decide
 * what to spawn next. OnPlayerDeployed starts the intro dialogue and caches the Lucius and Emelia
 * entities, which the dialogue and the death check read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionShadowFieldCemetery01 : KillEnemiesMission
{
	/// <summary>
	/// Counts destroyed sentry groups; reaching 4 triggers the reinforcement waves.
	/// </summary>
	private int m_campSentriesDefeated;

	/// <summary>
	/// Counts destroyed groups from the two tracked wave spawners; reaching 2 spawns the next pair.
	/// </summary>
	private int m_enemiesDefeated;

	/// <summary>
	/// Sentry spawner IDs stay -1 until OnMissionSetup assigns them.
	/// </summary>
	private int m_campSentry01ID = -1;

	private int m_campSentry02ID = -1;

	private int m_campSentry03ID = -1;

	private int m_campSentry04ID = -1;

	private int m_enemiesID01 = -1;

	private int m_enemiesID02 = -1;

	private CombatEntity playerLucius;

	private CombatEntity playerEmelia;

	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 20;
	}

	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.HeroSurvive;
	}

	protected override List<string> GetSecondaryObjectiveCharList()
	{
		return null;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		base.SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "_questCampfire", 1);
		this.m_campSentry01ID = this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic3",
			PathName = "_questSentry1",
			EnemyNumber = 1
		});
		this.m_campSentry02ID = this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic3",
			PathName = "_questSentry2",
			EnemyNumber = 1
		});
		this.m_campSentry03ID = this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic3",
			PathName = "_questSentry3",
			EnemyNumber = 1
		});
		this.m_campSentry04ID = this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic3",
			PathName = "_questSentry4",
			EnemyNumber = 1
		});
		// Grave-robber spawner IDs are not kept, so destroying those groups advances neither
		// counter.
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic3",
			PathName = "_questGraveRobber1",
			EnemyNumber = 1
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic3",
			PathName = "_questGraveRobber2",
			EnemyNumber = 1
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic3",
			PathName = "_questGraveRobber3",
			EnemyNumber = 1
		});
	}

	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		if (spawnerID == this.m_campSentry01ID || spawnerID == this.m_campSentry02ID || spawnerID == this.m_campSentry03ID || spawnerID == this.m_campSentry04ID)
		{
			this.m_campSentriesDefeated++;
			// The counter resets to 0, so the waves are created once per four sentry defeats; only
			// four sentry spawners are created.
			if (this.m_campSentriesDefeated == 4)
			{
				this.m_campSentriesDefeated = 0;
				base.SetAllPlayerGroupsVisible(true);
				// The waves start at 0, 15, 30 and 45 s. Only the first two IDs are kept, so the
				// two later waves never advance m_enemiesDefeated.
				this.m_enemiesID01 = this.CreateSpawner(new SpawnConfig
				{
					EnemyGroupName = "SwordsmenBasicWithArchers2",
					PathName = "Bush3",
					PathReversed = true,
					EnemyNumber = 3,
					TotalGroupsToSpawn = 1
				});
				this.m_enemiesID02 = this.CreateSpawner(new SpawnConfig
				{
					EnemyGroupName = "AlchemistsWithEscort1",
					PathName = "Bush2",
					EnemyNumber = 2,
					TotalGroupsToSpawn = 1,
					InitialDelay = 15f
				});
				this.CreateSpawner(new SpawnConfig
				{
					EnemyGroupName = "SwordsmenBasicWithArchers2",
					PathName = "Bush4",
					EnemyNumber = 3,
					TotalGroupsToSpawn = 1,
					InitialDelay = 30f
				});
				this.CreateSpawner(new SpawnConfig
				{
					EnemyGroupName = "AlchemistsWithEscort1",
					PathName = "Road1",
					EnemyNumber = 2,
					TotalGroupsToSpawn = 1,
					InitialDelay = 45f
				});
			}
		}
		if (spawnerID == this.m_enemiesID01 || spawnerID == this.m_enemiesID02)
		{
			this.m_enemiesDefeated++;
			// Each time both tracked groups fall, new groups with the same paths replace them and
			// overwrite the IDs. This cycle repeats for as long as the mission runs.
			if (this.m_enemiesDefeated == 2)
			{
				this.m_enemiesDefeated = 0;
				this.m_enemiesID01 = this.CreateSpawner(new SpawnConfig
				{
					EnemyGroupName = "SwordsmenBasicWithArchers3",
					PathName = "Bush3",
					PathReversed = true,
					EnemyNumber = 3,
					TotalGroupsToSpawn = 1
				});
				this.m_enemiesID02 = this.CreateSpawner(new SpawnConfig
				{
					EnemyGroupName = "AlchemistsWithEscort2",
					PathName = "Bush2",
					EnemyNumber = 2,
					TotalGroupsToSpawn = 1,
					InitialDelay = 15f
				});
			}
		}
	}

	public override void OnMissionSuccess()
	{
		// Player groups are hidden before the base success handling runs.
		base.SetAllPlayerGroupsVisible(false);
		base.OnMissionSuccess();
	}

	private IEnumerator Intro()
	{
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		yield return base.StartCoroutine(base.DisplayText(StringLocalisation.Localise("STRING_QUEST19_PAGE1_INTRO_01"), "Lucius"));
		// By the time this check runs, the first line has finished and OnPlayerDeployed has
		// already assigned playerEmelia, because StartCoroutine returns at the coroutine's first
		// yield. Emelia speaks only if she is present and alive.
		if (this.playerEmelia != null && this.playerEmelia.IsAlive)
		{
			yield return base.StartCoroutine(base.DisplayText(StringLocalisation.Localise("STRING_QUEST19_PAGE1_INTRO_02"), "Emelia"));
		}
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.EnableHUD();
		yield break;
	}

	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();
		base.StartCoroutine(this.Intro());
		// The entities are looked up after the intro starts, which works because the intro reads
		// playerEmelia only after its first line.
		this.playerLucius = this.m_combatController.GetEntity("Lucius", CombatEntityType.Human);
		this.playerEmelia = this.m_combatController.GetEntity("Emelia", CombatEntityType.Human);
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// Losing Lucius fails the mission.
		if (entity == this.playerLucius)
		{
			this.TriggerMissionFailed();
		}
	}
}
