/*
 * Sets up three hostage camps, each a passive villager ringed by deployed bandits whose references
 * go into a per-camp list. Each hostage is freed when any guard in its camp enters combat. Every
 * frame, Update polls all guards of each camp not yet latched; on the first Attacking or Engaging
 * state, it sends that camp's hostage fleeing and latches the camp. OnEntityDestroyed runs the
 * base kill handling, then, once all three camps are latched and the kill target is unmet, starts
 * road reinforcements a single time.
 */
using System.Collections.Generic;

public class DynamicMissionRescueHostages : KillEnemiesMission
{
	private CombatEntity m_hostage01;

	private CombatEntity m_hostage02;

	private CombatEntity m_hostage03;

	/// <summary>
	/// Guard lists for each camp, filled in OnMissionSetup in deployment order; the animation calls
	/// index into that order.
	/// </summary>
	private List<CombatEntity> Guards01 = new List<CombatEntity>();

	private List<CombatEntity> Guards02 = new List<CombatEntity>();

	private List<CombatEntity> Guards03 = new List<CombatEntity>();

	/// <summary>
	/// Set once any guard of that camp enters combat; all three must be set before the road
	/// reinforcements start.
	/// </summary>
	private bool m_GroupActive01;

	private bool m_GroupActive02;

	private bool m_GroupActive03;

	/// <summary>
	/// One-time latch for the road reinforcements in OnEntityDestroyed.
	/// </summary>
	private bool m_spawnRoadEnemies;

	private string enemyDificulty;

	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 18;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		SpawnParticle("sfx_part_DeadVillager", "Sentry13", 0);
		SpawnParticle("sfx_part_DeadVillager", "Sentry10", 0);
		SpawnParticle("sfx_part_DeadVillager", "ObjectLarge2", 0);
		SpawnParticle("sfx_part_DeadVillager", "ObjectSmall3", 0);
		SpawnParticle("sfx_part_DeadVillager", "Sentry8", 0);
		// Difficulty 2 and above adds a patrol of two swordsmen.
		if (GetMissionDifficulty() >= 2)
		{
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "BanditSwordsmen",
				PathName = "_DM71_Patrol",
				EnemyNumber = 2
			});
		}
		// Difficulty 1 picks Easy, 2 picks Medium and any other value Hard; for example,
		// difficulty 3 deploys "BanditArcherHard".
		if (GetMissionDifficulty() == 1)
		{
			enemyDificulty = "Easy";
		}
		else if (GetMissionDifficulty() == 2)
		{
			enemyDificulty = "Medium";
		}
		else
		{
			enemyDificulty = "Hard";
		}
		m_hostage01 = DeployEnemy(new EnemyConfig
		{
			CharID = "VillagerMale",
			PathName = "_DM71_Group1_Hostage",
			Behaviour = CombatBehaviour.Passive
		});
		m_hostage01.ActivateSight(false);
		m_hostage01.Controller.PlayAnimation("Breath");
		Guards01.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "BanditSwordsman" + enemyDificulty,
			PathName = "_DM71_Group1_Guard0"
		}));
		Guards01.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "BanditArcher" + enemyDificulty,
			PathName = "_DM71_Group1_Guard1"
		}));
		Guards01.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "BanditSwordsman" + enemyDificulty,
			PathName = "_DM71_Group1_Guard2"
		}));
		Guards01.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "BanditArcher" + enemyDificulty,
			PathName = "_DM71_Group1_Guard3"
		}));
		Guards01.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "BanditSwordsman" + enemyDificulty,
			PathName = "_DM71_Group1_Guard4"
		}));
		// Indexes 0, 2 and 4 are the three swordsmen in deployment order; 0 and 4 play an attack
		// animation and 2 a victory pose.
		Guards01[4].Controller.PlayAnimation("SwordAttack");
		Guards01[0].Controller.PlayAnimation("SwordAttack");
		Guards01[2].Controller.PlayAnimation("Victory");
		m_hostage02 = DeployEnemy(new EnemyConfig
		{
			CharID = "VillagerMale",
			PathName = "_DM71_Group2_Hostage",
			Behaviour = CombatBehaviour.Passive
		});
		m_hostage02.ActivateSight(false);
		m_hostage02.Controller.PlayAnimation("Breath");
		Guards02.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "BanditSwordsman" + enemyDificulty,
			PathName = "_DM71_Group2_Guard0"
		}));
		Guards02.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "BanditSwordsman" + enemyDificulty,
			PathName = "_DM71_Group2_Guard1"
		}));
		Guards02.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "BanditArcher" + enemyDificulty,
			PathName = "_DM71_Group2_Guard2"
		}));
		Guards02.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "BanditSwordsman" + enemyDificulty,
			PathName = "_DM71_Group2_Guard3"
		}));
		// Camp 2 has four guards: index 2 is the archer in a victory pose, and 1 and 3 are
		// attacking swordsmen.
		Guards02[1].Controller.PlayAnimation("SwordAttack");
		Guards02[2].Controller.PlayAnimation("Victory");
		Guards02[3].Controller.PlayAnimation("SwordAttack");
		m_hostage03 = DeployEnemy(new EnemyConfig
		{
			CharID = "VillagerMale",
			PathName = "_DM71_Group3_Hostage",
			Behaviour = CombatBehaviour.Passive
		});
		m_hostage03.ActivateSight(false);
		m_hostage03.Controller.PlayAnimation("Breath");
		Guards03.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "BanditSwordsman" + enemyDificulty,
			PathName = "_DM71_Group3_Guard0"
		}));
		Guards03.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "BanditArcher" + enemyDificulty,
			PathName = "_DM71_Group3_Guard1"
		}));
		Guards03.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "BanditSwordsman" + enemyDificulty,
			PathName = "_DM71_Group3_Guard2"
		}));
		Guards03.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "BanditArcher" + enemyDificulty,
			PathName = "_DM71_Group3_Guard3"
		}));
		Guards03.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "BanditSwordsman" + enemyDificulty,
			PathName = "_DM71_Group3_Guard4"
		}));
		Guards03[4].Controller.PlayAnimation("SwordAttack");
		Guards03[0].Controller.PlayAnimation("SwordAttack");
		Guards03[2].Controller.PlayAnimation("Victory");
	}

	protected virtual void Update()
	{
		// The loop does not stop at the first match, so each guard in combat that frame pushes the
		// hostage to Fleeing; the latch only stops later frames.
		if (!m_GroupActive01)
		{
			foreach (CombatEntity g in Guards01)
			{
                if (g.CurrentState == CombatState.Attacking || g.CurrentState == CombatState.Engaging)
                {
                    m_hostage01.PushOnDefaultOrSwapState(CombatState.Fleeing);
                    m_GroupActive01 = true;
                }
				
			}
		}
		if (!m_GroupActive02)
		{
			foreach (CombatEntity enemy in Guards02)
			{
				if (enemy.CurrentState == CombatState.Attacking || enemy.CurrentState == CombatState.Engaging)
				{
					m_hostage02.PushOnDefaultOrSwapState(CombatState.Fleeing);
					m_GroupActive02 = true;
				}
			}
		}
		// Returning here skips only the third camp's check, which is the last step in Update.
		if (m_GroupActive03)
		{
			return;
		}
		foreach (CombatEntity guard in Guards03)
		{
			if (guard.CurrentState == CombatState.Attacking || guard.CurrentState == CombatState.Engaging)
			{
				m_hostage03.PushOnDefaultOrSwapState(CombatState.Fleeing);
				m_GroupActive03 = true;
			}
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// Proceeds only when all three camps are latched, the kill target is still unmet, and the
		// spawns have not yet started.
		if (!m_GroupActive01 || !m_GroupActive02 || !m_GroupActive03 || NumberOfEnemiesKilled >= NumberOfEnemiesToKill || m_spawnRoadEnemies)
		{
			return;
		}
		m_spawnRoadEnemies = true;
		SetAllPlayerGroupsVisible(true);
		// Group size is 4 except on difficulty 2, where it is 2; difficulty 3 keeps 4 and adds a
		// second, reversed spawner of 2 below.
		int enemyNumber = 4;
		if (GetMissionDifficulty() == 2)
		{
			enemyNumber = 2;
		}
		// Road-path swordsmen start after 6 seconds, with 40 seconds between groups.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "BanditSwordsmen",
			PathType = ECombatPathType.Road,
			EnemyNumber = enemyNumber,
			SpawnDelay = 40f,
			TotalGroupsToSpawn = 0,
			InitialDelay = 6f
		});
		if (GetMissionDifficulty() == 3)
		{
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BanditSwordsmen1",
				PathType = ECombatPathType.Road,
				PathReversed = true,
				EnemyNumber = 2,
				SpawnDelay = 40f,
				TotalGroupsToSpawn = 0,
				InitialDelay = 4f
			});
		}
	}
}
