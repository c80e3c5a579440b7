/*
 * Runs a kill-enemies mission with five initial groups: two mixed groups on the patrol paths, then
 * alchemists, heavy swordsmen and archers on Road1. OnGroupDestroyed records each destroyed
 * spawner ID and flags the tracked groups whose IDs are in that record. Update checks the flags
 * every frame. Once all five are set, it clears three of them and spawns a fresh wave of those
 * three group types on Road1.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicMissionArmyAttack : KillEnemiesMission
{
	bool sanda01Killed=false;
	bool sanda02Killed=false;
	bool heavySword01Killed=false;
	
	bool m_Archer01Killed = false;
	
	bool alchemist01Killed=false;
	
	int m_sanda01ID = -1;
	int m_sanda02ID = -1;
	int m_alchemist01ID = -1;
	
	int m_heavySwords01ID = -1;
	int m_Archer01ID = -1;
	
	/// <summary>
	/// Every destroyed spawner ID is appended and never removed. The checks below use Contains, so
	/// the order in which groups die does not matter.
	/// </summary>
	private List<int> deadGroups = new List<int>();
	
	public DynamicMissionArmyAttack():base()	{}

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 10;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
		
		// The alchemist, heavy swordsmen and archer calls below differ from these in their path
		// and their fourth argument (10, 18 and 20).
		m_sanda01ID = SpawnDefaultUnit(
			"SwordsmenBasicWithArchers",
            2, "Patrol1", 0, 0, 1, false);
        m_sanda02ID = SpawnDefaultUnit(
			"SwordsmenBasicWithArchers",
			2, "Patrol4", 0, 0, 1, false);
		m_alchemist01ID = SpawnDefaultUnit(
			"AlchemistBasic",
            2, "Road1", 10, 0, 1, false);
		
		
		m_heavySwords01ID = SpawnDefaultUnit(
			"HeavySwordsmenBasic",
            2, "Road1", 18, 0, 1, false);
		
		m_Archer01ID = SpawnDefaultUnit(
			"ArchersBasic",
            2, "Road1", 20, 0, 1, false);
        //Neutral sheep that film
        CreateSpawner(new SpawnConfig()
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15, 45),
            SpawnDelay = FGRandom.GetRandomFloat(30, 60),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });

        CreateSpawner(new SpawnConfig()
        {
            GroupType = EnemyGroupType.AnimalPassiveHard,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15, 45),
            SpawnDelay = FGRandom.GetRandomFloat(30, 60),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        deadGroups.Add(spawnerID);

        if (deadGroups.Contains(m_sanda01ID) && !sanda01Killed)
        {
            sanda01Killed = true;
        }
		if (deadGroups.Contains(m_sanda02ID) && !sanda02Killed)
        {
            sanda02Killed = true;
        }
		if (deadGroups.Contains(m_alchemist01ID) && !alchemist01Killed)
        {
            alchemist01Killed = true;
        }
		if (deadGroups.Contains(m_heavySwords01ID) && !heavySword01Killed)
        {
            heavySword01Killed = true;
        }
		if (deadGroups.Contains(m_Archer01ID) && !m_Archer01Killed)
        {
            m_Archer01Killed = true;
        }
    }
	
	private void Update()
	{
		// Only the two mixed flags and the alchemist flag are cleared. The heavy swordsmen and
		// archer flags stay true, so each later wave depends only on its three new groups.
		if (sanda01Killed && sanda02Killed && alchemist01Killed && heavySword01Killed && m_Archer01Killed)
		{
			sanda01Killed = false;
			sanda02Killed = false;
			alchemist01Killed = false;
			
			m_sanda01ID = SpawnDefaultUnit(
			"SwordsmenBasicWithArchers",
            2, "Road1", 0, 0, 1, false);
			
			m_sanda02ID = SpawnDefaultUnit(
			"SwordsmenBasicWithArchers",
			2, "Road1", 0, 0, 1, false);
			
			m_alchemist01ID = SpawnDefaultUnit(
			"AlchemistBasic",
            2, "Road1", 10, 0, 1, false);
		}
    }
}
