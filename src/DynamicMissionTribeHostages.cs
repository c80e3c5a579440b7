/*
 * Runs a rescue mission: free seven tribe members and kill 32 enemies. Three staged fights each
 * pair an enemy guard with an invisible tribe swordsman. Four cages are placed as destructible
 * obstacles. Guards, Tribe and Reinfocements are parallel lists, one entry per fight, and Cages
 * and CageReinfocements are parallel per cage. Update polls health every frame: a hurt guard frees
 * its captive, a hurt cage arms a marker, and some markers then create enemy spawners. Destroying
 * a cage frees another tribe member through a delayed SpawnGuy call, and OnEntityDestroyed
 * completes the mission once both counts reach their targets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionTribeHostages : EmptyMission
{
	private int m_enemiesKilled;

	private int m_tribeFreed;

	private List<CombatEntity> Tribe = new List<CombatEntity>();

	private List<CombatEntity> Guards = new List<CombatEntity>();

	/// <summary>
	/// Per-fight marker: -1 while the guard is unhurt, 0 once triggered; entry 0 is then replaced
	/// by the id returned from CreateSpawner, so it is not created again.
	/// </summary>
	private List<int> Reinfocements = new List<int>();

	/// <summary>
	/// Suffix appended to "EnemySwordsman" when guards are deployed, e.g. "EnemySwordsmanHard".
	/// </summary>
	private string EnemyDifficulty;

	private int missionDifficulty;

	/// <summary>
	/// Path of the most recently destroyed cage; SpawnGuy reads it 0.1 s later.
	/// </summary>
	private string m_path;

	private List<CombatEntity> Cages = new List<CombatEntity>();

	private List<int> CageReinfocements = new List<int>();

	private int NumberOfEnemiesToKill = 32;

	/// <summary>
	/// Seven matches the three fights plus four cages, each of which adds one to m_tribeFreed.
	/// </summary>
	private int NumberOfTribeToFree = 7;

	protected override string GetAreaProgress()
	{
		return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_FREETRIBE_OBJECTIVE") + ": " + string.Format("{0}/{1}", this.m_tribeFreed, this.NumberOfTribeToFree);
	}

	protected override string GetMissionObjectivesDescription()
	{
		return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_FREETRIBE_OBJECTIVE");
	}

	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.Custom;
	}

	/// <summary>
	/// Once the kill target is met, the secondary objective text becomes empty.
	/// </summary>
	public override string GetSecondaryObjectiveString()
	{
		if (this.m_enemiesKilled < this.NumberOfEnemiesToKill)
		{
			return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", this.m_enemiesKilled, this.NumberOfEnemiesToKill);
		}
		return string.Empty;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// Difficulty 1 maps to "Easy", 2 to "Medium", and any other value to "Hard".
		this.missionDifficulty = this.GetMissionDifficulty();
		if (this.missionDifficulty == 1)
		{
			this.EnemyDifficulty = "Easy";
		}
		else if (this.missionDifficulty == 2)
		{
			this.EnemyDifficulty = "Medium";
		}
		else
		{
			this.EnemyDifficulty = "Hard";
		}
		// Sets the first node of the Sentry5 path to a LookAt action before the third fight places
		// a tribe member on that path.
		CombatPath pathByName = this.m_currentPage.GetPathByName("Sentry5");
		pathByName.nodes[0].action = PathAction.LookAt;
		pathByName.nodes[0].data = 0;
		pathByName.nodes[0].actionTime = -1f;
		// Each call appends one entry to Guards, Tribe and Reinfocements, so index i refers to the
		// same fight in all three lists.
		this.SpawnFight("Sentry13", "ObjectLarge6");
		this.SpawnFight("_SentryRoad1", "_SentryRoad2");
		this.SpawnFight("ObjectSmall2", "Sentry5");
		this.SpawnCage("ObjectLarge1");
		this.SpawnCage("ObjectLarge3");
		this.SpawnCage("ObjectLarge5");
		this.SpawnCage("DM_55_ObjectLarge2");
		// Six standing enemy posts guarding the area.
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathName = "ObjectSmall1"
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathName = "Sentry10"
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "_DMTribeHostages_Sentry1",
			EnemyNumber = 2
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Patrol2",
			EnemyNumber = 3
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistBasic",
			PathName = "HidingSpot1",
			EnemyNumber = 1
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "_SentryRoad3",
			EnemyNumber = 3
		});
	}

	/// <summary>
	/// Deploys a guard and a captive, points the guard at the captive and pushes it straight into
	/// Attacking. The captive gets +1 Defense, a breathing animation and invisibility.
	/// </summary>
	private void SpawnFight(string guard_path, string tribe_path)
	{
		List<CombatEntity> guards = this.Guards;
		CombatEntity item = this.DeployEnemy(new EnemyConfig
		{
			CharID = "EnemySwordsman" + this.EnemyDifficulty,
			PathName = guard_path
		});
		CombatEntity combatEntity = item;
		guards.Add(item);
		List<CombatEntity> tribe = this.Tribe;
		CombatEntity item2 = this.DeployEnemy(new EnemyConfig
		{
			CharID = "TribeSwordsmanEasy",
			PathName = tribe_path,
			Behaviour = CombatBehaviour.Basic
		});
		CombatEntity combatEntity2 = item2;
		tribe.Add(item2);
		combatEntity2.CurrentData.AddStatBonus(StatType.Defense, 1f);
		combatEntity2.Controller.PlayAnimation("Breath");
		combatEntity.ChangeTarget(combatEntity2, true);
		combatEntity.Push(CombatState.Attacking, new CombatEventEnemySpotted(combatEntity.CurrentTarget, false));
		combatEntity2.IsInvisible = true;
		// -1 marks this fight as not yet broken up; Update relies on this value.
		this.Reinfocements.Add(-1);
	}

	private void SpawnCage(string path)
	{
		List<CombatEntity> cages = this.Cages;
		CombatEntity item = this.DeployEnemy(new EnemyConfig
		{
			CharID = "ObstacleCell",
			PathName = path
		});
		CombatEntity combatEntity = item;
		cages.Add(item);
		combatEntity.CurrentData.AddStatBonus(StatType.Defense, 0.5f);
		// -1 marks this cage as not yet damaged.
		this.CageReinfocements.Add(-1);
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		if (entity.Alliance == CombatAlliance.Enemy)
		{
			this.m_enemiesKilled++;
		}
		// A destroyed cage counts as one freed member. m_path is set after the Invoke call, but
		// Invoke runs SpawnGuy later, so it still sees this cage's path. Invoke finds the method
		// by its string name, so renaming SpawnGuy would break this.
		if (this.Cages.Contains(entity))
		{
			this.m_tribeFreed++;
			base.Invoke("SpawnGuy", 0.1f);
			this.m_path = entity.Path.name;
		}
		// Completion is checked only here, so freeing the last captive from a fight in Update
		// waits for the next destruction event.
		if (this.m_enemiesKilled >= this.NumberOfEnemiesToKill && this.m_tribeFreed >= this.NumberOfTribeToFree)
		{
			this.TriggerMissionComplete();
		}
	}

	/// <summary>
	/// Places a tribe swordsman on the destroyed cage's path, makes it invisible and sends it
	/// fleeing.
	/// </summary>
	private void SpawnGuy()
	{
		CombatEntity combatEntity = this.DeployEnemy(new EnemyConfig
		{
			CharID = "TribeSwordsmanEasy",
			PathName = this.m_path,
			Behaviour = CombatBehaviour.Basic
		});
		combatEntity.IsInvisible = true;
		combatEntity.PushOnDefaultOrSwapState(CombatState.Fleeing);
	}

	protected virtual void Update()
	{
		for (int i = 0; i < this.Tribe.Count; i++)
		{
			// The first frame a guard drops below full health, its captive flees and counts as
			// freed. Setting the marker to 0 keeps this from repeating.
			if (this.Guards[i].GetHealthNormalised() < 1f && this.Reinfocements[i] == -1)
			{
				this.Tribe[i].PushOnDefaultOrSwapState(CombatState.Fleeing);
				this.m_tribeFreed++;
				this.Reinfocements[i] = 0;
			}
		}
		// The bound is Tribe.Count (three), so only cages 0–2 are polled; the fourth cage's marker
		// never changes.
		for (int j = 0; j < this.Tribe.Count; j++)
		{
			if (this.Cages[j].GetHealthNormalised() < 1f && this.CageReinfocements[j] == -1)
			{
				this.CageReinfocements[j] = 0;
			}
		}
		// When the first fight breaks up, this spawner is created with 2 enemies per group, or 3
		// at difficulty 3, and its id replaces the 0.
		if (this.Reinfocements[0] == 0)
		{
			int num = 2;
			if (this.missionDifficulty == 3)
			{
				num = 3;
			}
			this.Reinfocements[0] = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasicWithArchers",
				EnemyNumber = num,
				PathName = "Bush4v",
				SpawnDelay = 35f,
				TotalGroupsToSpawn = 0
			});
		}
		// Cages 0, 1 and 2 each create their own reinforcement spawner the first time they are
		// damaged.
		if (this.CageReinfocements[0] == 0)
		{
			this.CageReinfocements[0] = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "AlchemistsWithSwordsmen",
				EnemyNumber = 3,
				PathName = "Road1",
				SpawnDelay = 40f,
				TotalGroupsToSpawn = 0
			});
		}
		if (this.CageReinfocements[1] == 0)
		{
			this.CageReinfocements[1] = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "HeavySwordsmenBasic",
				EnemyNumber = 3,
				PathName = "Bush1",
				PathReversed = true,
				SpawnDelay = 40f,
				TotalGroupsToSpawn = 0
			});
		}
		if (this.CageReinfocements[2] == 0)
		{
			this.CageReinfocements[2] = this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "AttackDogsWithHandler",
				EnemyNumber = 3,
				PathName = "Bush3",
				PathReversed = true,
				SpawnDelay = 40f,
				TotalGroupsToSpawn = 0
			});
		}
	}
}
