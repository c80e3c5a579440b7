/*
 * Runs a timed silver-collection fight. Setup places sentries, a patrol and corpse effects, with
 * difficulty setting the silver target and the reinforcement settings. Kills of neutral humans can
 * drop silver, and picking silver up fills a counter toward the target. Once the target is met,
 * spawners stop, enemies retreat and a marked heavy swordsman is deployed; its death drops the
 * mission reward and completes the mission. Update runs alongside this: it adds repeating
 * reinforcements after five counted kills, counts down a three-minute clock that fails the mission
 * at zero, and removes the boss marker once the boss is hurt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionStolenSilver : EmptyMission
{
	public DynamicMissionStolenSilver()
		: base()
	{
	}

	protected override string GetMissionObjectivesDescription()
	{
		return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_STOLEN_SILVER_OBJECTIVE");
	}

	protected override string GetAreaProgress()
	{
		// Until the target is met the HUD shows the silver count, such as 150/600; after that it
		// names the bandit chief to kill.
		if(m_silverCollected < m_silverToCollect)
			return StringLocalisation.Localise("STRING_MISSIONTYPE_COLLECT_SILVER") + ": " + m_silverCollected + "/" + m_silverToCollect;
		else
			return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL") + " " + StringLocalisation.Localise("STRING_MISSION_DYNAMIC_KILL_BANDIT_CHIEF_NAME2");
	}

	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.Custom;
	}
	
	public override string GetSecondaryObjectiveString()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_TIME_REMAINING_DESC"), TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		// 4 - 1 gives a three-minute limit, which Update counts down.
		m_timeLeft = TimeSpan.FromMinutes(4f - 1);

		// Any difficulty other than Easy or Medium takes the hardest settings: 800 silver, three
		// enemies per reinforcement group and a reinforcement delay of 20.
		if(GetMissionDifficulty() == (int)Difficulty.Easy)
		{
			m_reinforcementDelay = 24;
			m_reinforcementNumber = 2;

			m_silverToCollect = 600;
		}
		else if(GetMissionDifficulty() == (int)Difficulty.Medium)
		{
			m_reinforcementDelay = 22;
			m_reinforcementNumber = 2;

			m_silverToCollect = 700;
		}
		else
		{
			m_reinforcementDelay = 20;
			m_reinforcementNumber = 3;

			m_silverToCollect = 800;
		}

		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire");

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "BanditSwordsmen",
			PathName = "Sentry1",
			EnemyNumber = 1
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "BanditSwordsmen",
			PathName = "Sentry2",
			EnemyNumber = 1
		});
		
		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "BanditArchers",
			PathName = "Sentry3",
			EnemyNumber = 1
		});
		
		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "BanditSwordsmen",
			PathName = "Sentry4",
			EnemyNumber = 1
		});

		SpawnParticle("sfx_part_DeadVillager", "Sentry5");
		SpawnParticle("sfx_part_DeadVillager", "Sentry7");
		SpawnParticle("sfx_part_DeadVillager", "Sentry9");

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "BanditSwordsmen",
			PathName = "Patrol1",
			EnemyNumber = 2
		});
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		// Only neutral humans that were killed by something, and only while silver is still
		// needed, count toward reinforcements and can drop silver. The boss is deployed only after
		// the target is met, so it never enters this branch.
		if(entity.Alliance == CombatAlliance.Neutral && m_silverCollected < m_silverToCollect && entity.KilledBy != null && entity.IsHuman)
		{
			m_enemiesKilled++;

			// Integer Range excludes the upper bound, so rand is 0 to 3 and silver drops on 3 of 4
			// counted kills, unless the victim was fleeing.
			int rand = UnityEngine.Random.Range(0, 4);

			if(rand != 0)
			{
				if(!entity.IsFleeing)
				{
					MissionReward reward = new MissionReward(0, RewardType.Silver, GetMission().DifficultyLevel, true, m_silverAmount);
					reward.rewardID = "Silver1_00";
					CombatController.GetInstance().LootManager.DropLoot(entity, reward, false);
				}
			}
		}

		// The boss drops the mission's own reward amount rather than the per-pickup 50, then the
		// mission completes.
		if(entity == m_bossEnemy)
		{
			MissionReward reward = new MissionReward(0, RewardType.Silver, GetMission().DifficultyLevel, true, m_combatController.CurrentMission.GetMission().Reward.amount);
			reward.rewardID = "Silver1_00";
			CombatController.GetInstance().LootManager.DropLoot(entity, reward, false, false);
			TriggerMissionComplete();
		}
	}

	public override void OnLootsPicked(List<LootObject> objects)
	{
		// The break credits at most one m_silverAmount per call, however many silver loots were
		// picked. With 50 per pickup, Easy needs 12 pickups to reach 600.
		foreach(LootObject obj in objects)
		{
			if(obj.rewardType == RewardType.Silver)
			{
				m_silverCollected += m_silverAmount;
				break;
			}
		}

		// m_bossSpawned keeps this block to a single run while later pickups keep arriving.
		if(m_silverCollected >= m_silverToCollect && !m_bossSpawned)
		{
			m_bossSpawned = true;

			StopAllSpawners();

			SetAllPlayerGroupsVisible(true);

			m_combatController.ForceAllPlayerEnemiesToRetreat();

			m_bossEnemy = DeployEnemy(new EnemyConfig {
				CharID = "HeavySwordsmanMedium",
				PathType = ECombatPathType.Refuge,
				IgnorePathActions = true,
				Alliance = CombatAlliance.Neutral
			});

			m_marker = AddMarker(m_bossEnemy, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"));
		}
	}

	protected virtual void Update()
	{
		// Reinforcements start once, at the fifth counted kill; only the wolf group sets a neutral
		// alliance here.
		if(m_enemiesKilled >= 5 && !m_reinforcements)
		{
			m_reinforcements = true;

			CreateSpawner(new SpawnConfig {
				EnemyGroupBaseName = "WolvesWithBanditHandler",
				PathType = ECombatPathType.Bush,
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = m_reinforcementNumber,
				TotalGroupsToSpawn = 0,
				SpawnDelay = m_reinforcementDelay,
				InitialDelay = 8,
				Alliance = CombatAlliance.Neutral
			});

			CreateSpawner(new SpawnConfig {
				EnemyGroupBaseName = "BanditSwordsmen",
				PathType = ECombatPathType.Bush,
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = m_reinforcementNumber,
				TotalGroupsToSpawn = 0,
				SpawnDelay = m_reinforcementDelay,
				InitialDelay = 0
			});

			CreateSpawner(new SpawnConfig {
				EnemyGroupBaseName = "BanditSwordsmen",
				PathType = ECombatPathType.Road,
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = 3,
				TotalGroupsToSpawn = 0,
				SpawnDelay = 20,
				InitialDelay = 3
			});
		}

		// A zero TimeSpan skips the countdown, both before setup sets the limit and after the
		// limit has run out, so the failure fires only once.
		if (m_timeLeft.Ticks != 0)
		{
			m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(App.Instance.GameTimer.GetDeltaTime()));
			if(m_timeLeft.TotalSeconds <= 0)
			{
				m_timeLeft = TimeSpan.Zero;
				TriggerMissionFailed();
			}
		}

		// The target marker is removed once, the first time the boss takes damage.
		if(m_bossEnemy != null && m_bossEnemy.GetHealthNormalised() < 1f && m_marker != null)
		{
			RemoveMarker(m_marker);
			m_marker = null;
		}
	}

	private CombatEntity m_bossEnemy;
	private GameObject m_marker;
	private bool m_bossSpawned = false;
	private int m_silverCollected = 0;
	private int m_silverToCollect = 600;
	private int m_silverAmount = 50;
	private int m_reinforcementDelay = -1;
	private int m_reinforcementNumber = -1;
	private bool m_reinforcements = false;
	private int m_enemiesKilled = 0;
	protected TimeSpan m_timeLeft;
}
