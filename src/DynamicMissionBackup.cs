/*
 * Runs a kill-enemies mission that starts with one swordsman group and one archer group on the
 * patrol paths, plus spawners of passive animals. Each destroyed tracked group spawns a follow-up
 * group on a random Bush path. The swordsman chain goes 1, then 1, then 2, and keeps spawning 2
 * indefinitely. The archer chain goes 1, then 1, then a last untracked 1.
 */
using UnityEngine;

public class DynamicMissionBackup : KillEnemiesMission
{
	int m_Swordsman1ID = -1;
	int m_Swordsman2ID = -1;
	int m_Swordsman3ID = -1;
	int m_Archer1ID = -1;
	int m_Archer2ID = -1;
	
	public DynamicMissionBackup():	base() {}

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 10;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

		m_Swordsman1ID = SpawnDefaultUnit(
			"SwordsmenBasic",
			1, "Patrol1");
			
		m_Archer1ID = SpawnDefaultUnit(
			"ArchersBasic",
			1, "Patrol1r");
		
		//Neutral sheep that film
        CreateSpawner(new SpawnConfig() { 
			GroupType = EnemyGroupType.AnimalPassiveEasy, 
			PathType = ECombatPathType.Bush, 
			PathReversed = FGRandom.GetRandomBool(), 
			InitialDelay = FGRandom.GetRandomFloat(15,45), 
			SpawnDelay = FGRandom.GetRandomFloat(30,60), 
			TotalGroupsToSpawn = 0,
            EnemyLevel = 1
		});

        CreateSpawner(new SpawnConfig() { 
			GroupType = EnemyGroupType.AnimalPassiveHard, 
			PathType = ECombatPathType.Bush, 
			PathReversed = FGRandom.GetRandomBool(), 
			InitialDelay = FGRandom.GetRandomFloat(15,45), 
			SpawnDelay = FGRandom.GetRandomFloat(30,60), 
			TotalGroupsToSpawn = 0,
            EnemyLevel = 1
		});
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
		if (spawnerID == m_Swordsman1ID)
		{
			m_Swordsman2ID = SpawnDefaultUnit(
				"SwordsmenBasic", 
				1, ECombatPathType.Bush, 0, 0, 1, FGRandom.GetRandomBool());
		}
		if (spawnerID == m_Archer1ID)
		{
			m_Archer2ID = SpawnDefaultUnit(
				"ArchersBasic", 
				1, ECombatPathType.Bush, 0, 0, 1, FGRandom.GetRandomBool());
		}
		if (spawnerID == m_Swordsman2ID)
		{
			m_Swordsman3ID = SpawnDefaultUnit(
				"SwordsmenBasic", 
				2, ECombatPathType.Bush, 0, 0, 1, FGRandom.GetRandomBool());
		}
		// The returned ID is not stored, so the archer chain ends with this group.
		if (spawnerID == m_Archer2ID)
		{
			SpawnDefaultUnit(
				"ArchersBasic", 
				1, ECombatPathType.Bush, 0, 0, 1, FGRandom.GetRandomBool());
		}
		if (spawnerID == m_Swordsman3ID)
		{
			// Storing the new ID in m_Swordsman3ID again means each destroyed third-stage group
			// spawns another group of 2.
			m_Swordsman3ID = SpawnDefaultUnit(
				"SwordsmenBasic", 
				2, ECombatPathType.Bush, 0, 0, 1, FGRandom.GetRandomBool());
		}
    }
}
