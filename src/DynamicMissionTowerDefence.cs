/*
 * Runs a tower-defence mission in which the player must destroy an elite archery tower.
 * OnMissionSetup reads the difficulty and deploys the tower with extra health. It places guard
 * squads for that difficulty, starts two passive animal spawners and registers the tower as the
 * main enemy. Every frame, Update checks the tower's health, and the first time it drops below
 * full it calls StartSpawningReinforcements once, which opens reinforcement spawners at four entry
 * paths. Missiondifficulty is set in setup and read again when reinforcements start, so setup must
 * run before Update.
 */
using UnityEngine;

public class DynamicMissionTowerDefence : KillEnemyMission
{
	//non config vars
	private bool spawnersActive = false;
	private CombatEntity tower;
	
	/// <summary>
	/// Stays -1 until OnMissionSetup runs. A difficulty outside 1 to 3 matches none of the
	/// branches, so no guards and no reinforcements spawn.
	/// </summary>
	private int Missiondifficulty = -1;
	
	
	protected override string GetEnemyNameID()
	{
		return "STRING_MISSION_DYNAMIC_TOWER_DEFENCE_TARGET";
	}
	
	protected override string GetAreaProgress()
	{
		// Progress is binary because there is exactly one main target.
		string str = m_mainEnemyKilled ? "1/1" : "0/1";
		return StringLocalisation.Localise("STRING_DYNAMIC_MISSION_PROGRESS_DESTROY_TOWER") + ": " + str;
	}
	
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		
		Missiondifficulty = GetMissionDifficulty();
		
		// The division uses a float literal, so it is not truncated. For example, difficulty 2
		// gives 1.2 + 0.2 = 1.4.
		float towerIncrease = 1.2f + (Missiondifficulty / 10f);
		
		// The tower must exist before the bonus line, because that line reads the tower's own
		// health stat.
		tower = DeployEnemy("ArcheryTowerElite","DM_TowerDefence_Tower1", false, GetMission().GetEnemyLevel());
		// The bonus is the tower's current health times the factor, added on top. At difficulty 2
		// a tower with 100 health gains 140, for 240 in total.
		tower.CurrentData.AddStatBonus(StatType.Health, tower.CurrentData.GetStat(StatType.Health) *towerIncrease);
		
		// The layouts for difficulties 1 and 3 are identical. Difficulty 2 adds one more swordsman
		// at the first sentry.
		if (Missiondifficulty == 1)
		{
			SpawnDefaultUnit("ArchersBasic", 3, "DM_TowerDefence_Patrol1");
			SpawnDefaultUnit("SwordsmenBasic", 2, "DM_TowerDefence_Sentry1");
			SpawnDefaultUnit("SwordsmenBasic", 2, "DM_TowerDefence_Sentry2");			
		}
		else if (Missiondifficulty == 2)
		{
			SpawnDefaultUnit("ArchersBasic", 3, "DM_TowerDefence_Patrol1");
			SpawnDefaultUnit("SwordsmenBasic", 3, "DM_TowerDefence_Sentry1");
			SpawnDefaultUnit("SwordsmenBasic", 2, "DM_TowerDefence_Sentry2");				
		}
		else if (Missiondifficulty == 3)
		{
			SpawnDefaultUnit("ArchersBasic", 3, "DM_TowerDefence_Patrol1");
			SpawnDefaultUnit("SwordsmenBasic", 2, "DM_TowerDefence_Sentry1");
			SpawnDefaultUnit("SwordsmenBasic", 2, "DM_TowerDefence_Sentry2");		
		}
		
		SpawnConfig animalPassive1 = new SpawnConfig();
		animalPassive1.GroupType = EnemyGroupType.AnimalPassiveEasy;
		animalPassive1.PathType = ECombatPathType.Bush;
		animalPassive1.PathReversed = FGRandom.GetRandomBool();
		animalPassive1.InitialDelay = FGRandom.GetRandomFloat(15f, 45f);
		animalPassive1.SpawnDelay = FGRandom.GetRandomFloat(30f, 60f);
		animalPassive1.TotalGroupsToSpawn = 0;
		animalPassive1.EnemyLevel = 1;
		CreateSpawner(animalPassive1);
		
		SpawnConfig animalPassive2 = new SpawnConfig();
		animalPassive2.GroupType = EnemyGroupType.AnimalPassiveHard;
		animalPassive2.PathType = ECombatPathType.Bush;
		animalPassive2.PathReversed = FGRandom.GetRandomBool();
		animalPassive2.InitialDelay = FGRandom.GetRandomFloat(15f, 45f);
		animalPassive2.SpawnDelay = FGRandom.GetRandomFloat(30f, 60f);
		animalPassive2.TotalGroupsToSpawn = 0;
		animalPassive2.EnemyLevel = 1;
		CreateSpawner(animalPassive2);
		
		
		
		
		// Registered last, after all spawners exist. This is the entity whose death the base
		// mission tracks as the main kill.
		SetMainEnemyEntity(tower);
	}
	
	
	/// <summary>
	/// One-shot: spawnersActive blocks every call after the first, so repeated calls from Update on
	/// later frames add no extra spawners.
	/// </summary>
	void StartSpawningReinforcements()
	{
		if (spawnersActive == false)
		{
			if (Missiondifficulty == 1)
			{
				SpawnDefaultUnit("SwordsmenBasic", 1, "DM_TowerDefence_Entry1", 0,45,10);
				SpawnDefaultUnit("ArchersBasic", 1, "DM_TowerDefence_Entry2", 5,60,10);
				SpawnDefaultUnit("SwordsmenBasic", 1, "DM_TowerDefence_Entry3", 10,25,10);
				SpawnDefaultUnit("ArchersBasic", 1, "DM_TowerDefence_Entry4", 18,30,10);
			}
			else if (Missiondifficulty == 2)
			{
				SpawnDefaultUnit("SwordsmenBasic", 1, "DM_TowerDefence_Entry1", 0,45,10);
				SpawnDefaultUnit("ArchersBasic", 2, "DM_TowerDefence_Entry2", 5,60,10);
				SpawnDefaultUnit("SwordsmenBasic", 1, "DM_TowerDefence_Entry3", 10,25,10);
				SpawnDefaultUnit("ArchersBasic", 1, "DM_TowerDefence_Entry4", 18,30,10);	
			}
			else if (Missiondifficulty == 3)
			{
				// At difficulty 3 the archers and swordsmen swap entry points and counts compared
				// with the lower difficulties.
				SpawnDefaultUnit("ArchersBasic", 2, "DM_TowerDefence_Entry2", 0,45,10);
				SpawnDefaultUnit("SwordsmenBasic", 3, "DM_TowerDefence_Entry1", 5,60,10);
				SpawnDefaultUnit("ArchersBasic", 2, "DM_TowerDefence_Entry4", 10,25,10);
				SpawnDefaultUnit("SwordsmenBasic", 1, "DM_TowerDefence_Entry3", 18,30,10);	
				
			}
			// Set after the spawners are created, so the guard holds for every following frame.
			spawnersActive = true;
		}
	}
	
	/// <summary>
	/// Polled every frame. Any damage at all, so that normalised health is below 1, starts
	/// reinforcements. tower must already be set by OnMissionSetup.
	/// </summary>
	protected virtual void Update()
	{
		if (tower.GetHealthNormalised() < 1)
		{
			StartSpawningReinforcements();
		}
	}
}
