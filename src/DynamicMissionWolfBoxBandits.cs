/*
 * Runs the cage-breaking mission against bandit guards, with no ambient animal spawners. It tracks
 * the bandit spawners by ID. The Neutral alliance is used both for revealing entities and for the
 * flee check. Breaking a cage, while more than one remains, frees a random allied aggressive
 * animal on that cage's path and reveals all neutral entities. From the sixth guard-group death
 * on, bandit archers are sent as backup, and each backup death resends them up to five times.
 * Non-player allies flee once active neutrals drop to the remaining cage count plus one.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionWolfBoxBandits : DestroyObjectsMission
{
	/// <summary>
	/// Counts deaths of backup groups. This caps the chain of replacements at five.
	/// </summary>
	private int backupNum = 0;
	/// <summary>
	/// Counts deaths reported from the six guard spawners.
	/// </summary>
	private int Dcount = 0;

	/// <summary>
	/// Cages created in setup; one is removed after it releases an animal.
	/// </summary>
	private List<CombatEntity> fakeCages = new List<CombatEntity>();

	private int m_Enemy1 = -1;
	private int m_Enemy2 = -1;
	private int m_Enemy3 = -1;
	private int m_Enemy4 = -1;
	private int m_Enemy5 = -1;
	private int m_Enemy6 = -1;
	/// <summary>
	/// Holds the ID of the most recent backup spawner, -1 before the first one.
	/// </summary>
	private int m_Backup1 = -1;

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CAGES_NAME");
	}

	protected override float DelayMissionCompleteTime()
	{
		return 2.0f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		// Five identical cages are placed at the mission's enemy level.
		fakeCages.Add(CreateDestroyableUnit("ObstacleCell", ECombatPathType.ObjectLarge, GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROY"),
			ObjectiveType.Cell));
		fakeCages.Add(CreateDestroyableUnit("ObstacleCell", ECombatPathType.ObjectLarge, GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROY"),
			ObjectiveType.Cell));
		fakeCages.Add(CreateDestroyableUnit("ObstacleCell", ECombatPathType.ObjectLarge, GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROY"),
			ObjectiveType.Cell));
		fakeCages.Add(CreateDestroyableUnit("ObstacleCell", ECombatPathType.ObjectLarge, GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROY"),
			ObjectiveType.Cell));
		fakeCages.Add(CreateDestroyableUnit("ObstacleCell", ECombatPathType.ObjectLarge, GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROY"),
			ObjectiveType.Cell));

		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

		// Group sizes are 1, 1, 1, 1, 2 and 1.
		m_Enemy1 = SpawnDefaultUnit("BanditSwordsmen", 1, "Sentry1", 0, 0, 1, false);
		m_Enemy2 = SpawnDefaultUnit("BanditArchers", 1, "Sentry2", 0, 0, 1, false);
		m_Enemy3 = SpawnDefaultUnit("BanditArchers", 1, "Sentry3", 0, 0, 1, false);
		m_Enemy4 = SpawnDefaultUnit("BanditSwordsmen", 1, "Sentry4", 0, 0, 1, false);
		m_Enemy5 = SpawnDefaultUnit("BanditSwordsmen", 2, "Patrol1", 0, 0, 1, false);
		m_Enemy6 = SpawnDefaultUnit("BanditArchers", 1, "Patrol1r", 0, 0, 1, false);
	}

	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		// The last remaining cage releases nothing, because Count must exceed 1.
		if (fakeCages.Count > 1 && fakeCages.Contains(lastDeadEntity))
		{
			// Only 1 and 2 are tested, so any other value gives the hard animal.
			int num = FGRandom.GetRandomInt(1, 3);
			if (num == 1)
			{
				CreateSpawner(new SpawnConfig
				{
					GroupType = EnemyGroupType.AnimalAggressiveEasy,
					PathName = lastDeadEntity.Path.name,
					TotalGroupsToSpawn = 1,
					Alliance = CombatAlliance.Ally

				});
			}
			else if (num == 2)
			{
				CreateSpawner(new SpawnConfig
				{
					GroupType = EnemyGroupType.AnimalAggressiveMedium,
					PathName = lastDeadEntity.Path.name,
					TotalGroupsToSpawn = 1,
					Alliance = CombatAlliance.Ally

				});
			}
			else
			{
				CreateSpawner(new SpawnConfig
				{
					GroupType = EnemyGroupType.AnimalAggressiveHard,
					PathName = lastDeadEntity.Path.name,
					TotalGroupsToSpawn = 1,
					Alliance = CombatAlliance.Ally
				});
			}
			SetAllEnemysVisible(true);
			fakeCages.Remove(lastDeadEntity);
		}

		// Each report from a guard spawner increments Dcount. From the sixth report on, every such
		// report creates a backup and overwrites m_Backup1.
		if (spawnerID == m_Enemy1 || spawnerID == m_Enemy2 || spawnerID == m_Enemy3 || spawnerID == m_Enemy4 || spawnerID == m_Enemy5 || spawnerID == m_Enemy6)
		{
			Dcount++;
			if (Dcount >= 6)
			{
				m_Backup1 = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "BanditArchers",
					EnemyNumber = 3,
					PathName = "Bush2",
					PathReversed = FGRandom.GetRandomBool(),
					InitialDelay = 5
				});
			}
		}

		// Each death of the current backup raises backupNum and, while it is 5 or less, creates a
		// replacement. For example, deaths 1 to 5 each send a new wave and the sixth does not.
		if (spawnerID == m_Backup1)
		{
			backupNum++;
			if (backupNum <= 5)
			{
				m_Backup1 = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "BanditArchers",
					EnemyNumber = 3,
					PathName = "Bush2",
					PathReversed = FGRandom.GetRandomBool(),
					InitialDelay = 5
				});
			}
		}

		// The threshold shrinks with the cages left. With three cages still in fakeCages, allies
		// flee once at most four neutrals are active.
		if (lastDeadEntity.Alliance == CombatAlliance.Neutral && m_combatController.GetActiveEntities(CombatAlliance.Neutral).Count <= fakeCages.Count + 1)
		{
			foreach (CombatEntity activeEntity in m_combatController.GetActiveEntities(CombatAlliance.Ally))
			{
				if (!activeEntity.IsPlayerControllable)
				{
					m_combatController.ForceGroupToFlee(activeEntity.CombatGroup, false);
				}
			}
		}
	}

	private void SetAllEnemysVisible(bool visible)
	{
		// This reveals the Neutral alliance, the same one the flee check counts.
		foreach (CombatEntity entity in m_combatController.GetActiveEntities(CombatAlliance.Neutral))
		{
			entity.AlwaysVisible = visible;
		}
	}
}
