/*
 * Runs a maze mission whose objective is a reinforced wooden chest, guarded by a barricade,
 * towers, sentries and a patrol. Damaging the barricade starts reinforcement waves on "Bush4" that
 * refill whenever both groups are wiped, and they stop once the barricade dies. Towers from the
 * difficulty branch go into a list that OnGroupDestroyed shrinks. When the list is empty and the
 * player has entered the maze trigger, Update spawns one backup wave.
 */
using UnityEngine;

public class DynamicMissionMaze : DestroyObjectsMission
{
	private CombatEntity 			m_Barricade1;
	/// <summary>
	/// Latch so the first reinforcement wave is created only once.
	/// </summary>
	private bool					BarricadeReinforcements1Spawn;

	/// <summary>
	/// Spawner IDs of the current reinforcement pair. They stay -1 until the barricade is first
	/// damaged and are replaced on each respawn.
	/// </summary>
	private int 					m_Reinforcement1 = -1;
	private int 					m_Reinforcement2 = -1;
	private bool					m_Barricade1Alive = true;
	private CombatEntity			m_chest;

	/// <summary>
	/// Counts destroyed reinforcement groups since the last respawn and goes back to 0 when it
	/// reaches 2.
	/// </summary>
	private int						killcount;

	/// <summary>
	/// Holds only the towers from the difficulty branch. The archery tower at "ObjectLarge3" is
	/// deployed outside it and does not delay the backup wave.
	/// </summary>
	private System.Collections.Generic.List<CombatEntity>	m_towersList = new System.Collections.Generic.List<CombatEntity>();

	private bool					m_trigger_backup;
	private bool					m_backup_spawned;


	public DynamicMissionMaze()
	{
		
	}


	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CHEST_NAME");
	}

	protected override float DelayMissionCompleteTime()
	{
		return 2.0f;
	}


	protected override void	OnMissionSetup()
	{
		base.OnMissionSetup();

		m_chest = CreateDestroyableUnit("WoodChest", "_DM_Maze_Objective", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_CHEST"), ObjectiveType.Crate);
		m_chest.CurrentData.AddStatBonus(StatType.Defense, 0.8f);

		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "_DM_Maze_Fire", 1);

		CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Maze_Sentry4" });
		CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "_DM_Maze_Sentry5" });
		CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Maze_Sentry6" });

		m_Barricade1 = DeployEnemy(new EnemyConfig { CharID = "ObstacleBarricade", PathName = "_DM_Maze_ObjectLarge1" });

		DeployEnemy(new EnemyConfig { CharID = "ArcheryTowerEasy", PathName = "ObjectLarge3" });

		// Difficulty 1 lists one tower and 2 lists two easy archery towers. Any other value,
		// including 0 or below, lists one archery tower and one alchemist tower.
		if (GetMissionDifficulty() == 1)
		{
			m_towersList.Add(DeployEnemy(new EnemyConfig { CharID = "ArcheryTowerEasy", PathName = "_DM_Maze_ObjectLarge2" }));
		}
		else if (this.GetMissionDifficulty() == 2)
		{
			m_towersList.Add(DeployEnemy(new EnemyConfig { CharID = "ArcheryTowerEasy", PathName = "_DM_Maze_ObjectLarge3"}));
			m_towersList.Add(DeployEnemy(new EnemyConfig { CharID = "ArcheryTowerEasy", PathName = "_DM_Maze_ObjectLarge2" }));
		}
		else
		{
			m_towersList.Add(DeployEnemy(new EnemyConfig { CharID = "ArcheryTowerEasy", PathName = "_DM_Maze_ObjectLarge3" }));
			m_towersList.Add(DeployEnemy(new EnemyConfig { CharID = "AlchemistTowerEasy", PathName = "_DM_Maze_ObjectLarge2" }));
		}

		DeployEnemy(new EnemyConfig { CharID = "EnemySwordsmanMedium", PathName = "_DM_Maze_Sentry1" });
		DeployEnemy(new EnemyConfig { CharID = "HeavySwordsmanHard", PathName = "_DM_Maze_Sentry2" });
		DeployEnemy(new EnemyConfig { CharID = "EnemySwordsmanMedium", PathName = "_DM_Maze_Sentry3" });

		CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersWithEscort", PathName = "_DM_Maze_Patrol1", EnemyNumber = 3 });
	}

	public override void	OnEntityEntered(CombatEntity entity, string collider)
	{
		if (entity.IsPlayerControllable && collider == "_DM_Maze_trigger")
		{
			if (!m_trigger_backup)
			{
				// Never reset, so one entry is enough for the backup condition in Update.
				m_trigger_backup = true;
			}
		}
	}

	private void	Update()
	{
		// Any damage at all, for example health at 0.99, starts the first wave. The flag stops
		// later calls from creating more spawners.
		if (m_Barricade1.GetHealthNormalised() < 1.0f && !BarricadeReinforcements1Spawn)
		{
			BarricadeReinforcements1Spawn = true;
			m_Reinforcement1 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Bush4", EnemyNumber = 3, PathReversed = FGRandom.GetRandomBool(), InitialDelay = 5.0f});
			m_Reinforcement2 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Bush4", EnemyNumber = 2, PathReversed = FGRandom.GetRandomBool(), InitialDelay = 6.0f});
		}

		// The towers can fall before or after the player reaches the trigger. The wave spawns on
		// the first check where both conditions hold, and m_backup_spawned keeps it to a single
		// wave.
		if (m_towersList.Count <= 0 && m_trigger_backup && !m_backup_spawned)
		{
			m_backup_spawned = true;
			SetAllPlayerGroupsVisible(true);
			CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Bush2", EnemyNumber = 2});
			CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Bush2", EnemyNumber = 1, InitialDelay = 1.0f});
		}
	}

	public override void 	OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		if (m_Barricade1Alive == true)
		{
			if (spawnerID == m_Reinforcement1 || spawnerID == m_Reinforcement2)
			{
				// Example: the swordsmen group dies (count 1), then the archers group dies (count
				// 2). A fresh pair then spawns with new IDs and the count restarts.
				killcount++;
				if(killcount >= 2)
				{
					killcount = 0;
					m_Reinforcement1 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Bush4", EnemyNumber = 3, PathReversed = FGRandom.GetRandomBool(), InitialDelay = 5.0f});
					m_Reinforcement2 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Bush4", EnemyNumber = 2, PathReversed = FGRandom.GetRandomBool(), InitialDelay = 7.0f});
				}
			}
		}

		// Clearing the flag ends the respawn loop above for every later group death.
		if (lastDeadEntity == m_Barricade1)
		{
			m_Barricade1Alive = false;
			killcount = 0;
		}

		// Emptying this list is what lets Update release the backup wave.
		if (m_towersList.Contains(lastDeadEntity))
		{
			m_towersList.Remove(lastDeadEntity);
		}
	}
}
