/*
 * Runs a destroy-the-cages mission in which breaking a cage frees an allied aggressive animal to
 * fight the guards. OnMissionSetup creates five cages, a campfire obstacle, six guard groups whose
 * spawner IDs are kept, and two passive animal spawners. OnGroupDestroyed handles every group
 * death. A cage death, while more than one cage remains, releases a random animal on that cage's
 * path and reveals all active enemies. The death of a guard group creates a first archer backup
 * once, and the death of that backup creates a second one once. When enemies are nearly gone, the
 * non-player allies are made to flee.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionWolfBox : DestroyObjectsMission
{
	/// <summary>
	/// Counts deaths of the first backup group.
	/// </summary>
	private int backupNum = 0;
	/// <summary>
	/// Counts deaths reported from the six guard spawners.
	/// </summary>
	private int Dcount = 0;

	/// <summary>
	/// Cages created in setup; a cage is removed once it has released an animal.
	/// </summary>
	private List<CombatEntity> fakeCages = new List<CombatEntity>();

	/// <summary>
	/// Spawner IDs from setup. The -1 default means no spawner has been created yet.
	/// </summary>
	private int m_Enemy1 = -1;
	private int m_Enemy2 = -1;
	private int m_Enemy3 = -1;
	private int m_Enemy4 = -1;
	private int m_Enemy5 = -1;
	private int m_Enemy6 = -1;
	/// <summary>
	/// The backups stay -1 until they are created, which is what limits each one to a single
	/// creation.
	/// </summary>
	private int m_Backup1 = -1;
	private int m_Backup2 = -1;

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

		// Five identical cages are placed on ObjectLarge paths at the mission's enemy level.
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

		// Group sizes are 1, 1, 1, 1, 3 and 2. The returned IDs are matched in OnGroupDestroyed.
		m_Enemy1 = SpawnDefaultUnit("SwordsmenBasic", 1, "Sentry1", 0, 0, 1, false);
		m_Enemy2 = SpawnDefaultUnit("ArchersBasic", 1, "Sentry2", 0, 0, 1, false);
		m_Enemy3 = SpawnDefaultUnit("ArchersBasic", 1, "Sentry3", 0, 0, 1, false);
		m_Enemy4 = SpawnDefaultUnit("SwordsmenBasic", 1, "Sentry4", 0, 0, 1, false);
		m_Enemy5 = SpawnDefaultUnit("SwordsmenBasic", 3, "Patrol1", 0, 0, 1, false);
		m_Enemy6 = SpawnDefaultUnit("ArchersBasic", 2, "Patrol1r", 0, 0, 1, false);

		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveEasy,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15.0f, 45.0f),
			SpawnDelay = FGRandom.GetRandomFloat(30.0f, 60.0f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});

		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveHard,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15.0f, 45.0f),
			SpawnDelay = FGRandom.GetRandomFloat(30.0f, 60.0f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
	}

	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		// Because of Count > 1, the last remaining cage releases nothing: of five cages, only the
		// first four destroyed free an animal.
		if (fakeCages.Count > 1 && fakeCages.Contains(lastDeadEntity))
		{
			// Only 1 and 2 are tested, so any other value falls through to the hard animal.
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
			// Only enemies active at this moment become always visible. Backup archers spawned
			// later are not affected.
			SetAllEnemysVisible(true);
			fakeCages.Remove(lastDeadEntity);
		}

		// Any guard group death lands here. Only the first one creates the backup, because
		// m_Backup1 is then no longer -1.
		if (spawnerID == m_Enemy1 || spawnerID == m_Enemy2 || spawnerID == m_Enemy3 || spawnerID == m_Enemy4 || spawnerID == m_Enemy5 || spawnerID == m_Enemy6)
		{
			Dcount++;
			if (m_Backup1 == -1)
			{
				// Three archers come along Road2 after a 5 s delay.
				m_Backup1 = CreateSpawner(new SpawnConfig {EnemyGroupBaseName = "ArchersBasic", EnemyNumber = 3, PathName = "Road2", PathReversed = false, InitialDelay = 5});
			}
		}

		if (spawnerID == m_Backup1)
		{
			backupNum++;
			if (m_Backup2 == -1)
			{
				// Three archers come through Bush2 in a random direction after 3 s. This is
				// created only on the first backup's death.
				m_Backup2 = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersBasic",
					EnemyNumber = 3,
					PathName = "Bush2",
					PathReversed = FGRandom.GetRandomBool(),
					InitialDelay = 3
				});
			}
		}

		// Once an enemy dies and at most one enemy is still reported active, every allied group
		// not under player control is forced to flee.
		if (lastDeadEntity.Alliance == CombatAlliance.Enemy && m_combatController.GetActiveEntities(CombatAlliance.Enemy).Count <= 1)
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
		// Only entities in the enemy alliance are touched.
		foreach (CombatEntity entity in m_combatController.GetActiveEntities(CombatAlliance.Enemy))
		{
			entity.AlwaysVisible = visible;
		}
	}
}
