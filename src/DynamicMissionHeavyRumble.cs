/*
 * Runs a kill-count mission with two stored patrol pairs, each a heavy swordsman group plus an
 * archer group. OnGroupDestroyed records every destroyed spawner ID in deadGroups. Once both IDs
 * of a pair appear there, it spawns that pair again on a road and stores the new IDs. Difficulty 3
 * or above adds a health box.
 */
using System;
using JsonFx.Json;
using System.Collections.Generic;
using UnityEngine;

	
public class DynamicMissionHeavyRumble : KillEnemiesMission
{
	//mission setup:
	// heavy swordsmen and archer patrols,
	// when both groups of a pair are killed, the pair is sent again

	private System.Collections.Generic.List<int> deadGroups = new System.Collections.Generic.List<int>();
	private int m_swordsmenHeavy01ID = -1;
	private int m_swordsmenHeavy02ID = -1;
	
	private int m_Archery01ID = -1;
	private int m_Archery02ID = -1;
	
	int Missiondifficulty = -1;
	
	/// <summary>
	/// Medium needs 8 kills.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill ()
	{
		return 8;
	}
	
	protected override void OnMissionSetup ()
	{
		base.OnMissionSetup ();
		
		//difficulty level to control whether a health box is placed
		Missiondifficulty = GetMissionDifficulty();
		m_swordsmenHeavy01ID = SpawnDefaultUnit ("HeavySwordsmenWithLeader", 1, "Patrol1");
		m_Archery01ID = SpawnDefaultUnit ("ArchersWithLeader", 2, "Patrol2");
		// The second pair starts on Road1 with trailing values 15.0f and 16.0f; its respawns reuse
		// Road1 with the same values, while the first pair respawns on Road2.
		m_swordsmenHeavy02ID = SpawnDefaultUnit ("HeavySwordsmenWithLeader", 2, "Road1", 15.0f);
		m_Archery02ID = SpawnDefaultUnit ("ArchersWithLeader", 2, "Road1", 16.0f);
		
		
		if(Missiondifficulty >= 3)
		{
			DeployEnemy ("HealthBox",ECombatPathType.ObjectSmall,false,GetMission().GetEnemyLevel());
		}
		
		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveEasy,

			PathType = ECombatPathType.Bush,

			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15.0f,45.0f),
			SpawnDelay = FGRandom.GetRandomFloat(30.0f,60.0f),
			TotalGroupsToSpawn = 0,//spawn forever
			EnemyLevel = 1
		});
		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveHard,

			PathType = ECombatPathType.Bush,

			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15.0f,45.0f),
			SpawnDelay = FGRandom.GetRandomFloat(30.0f,60.0f),
			TotalGroupsToSpawn = 0,//spawn forever
			EnemyLevel = 1
		});
	}
	
	//Respawn the enemies
	public override void OnGroupDestroyed (int spawnerID, int fledMembers)
	{
		// Example: pair one has IDs 4 and 5. When 4 dies only 4 is listed and nothing happens;
		// when 5 dies both are listed and the pair respawns with new IDs, which must both die
		// before that pair respawns again.
		deadGroups.Add (spawnerID);
		//if the group is completley dead
		
		if(deadGroups.Contains(m_Archery01ID) && deadGroups.Contains(m_swordsmenHeavy01ID))
		{
			//respawn
			m_swordsmenHeavy01ID = SpawnDefaultUnit ("HeavySwordsmenWithLeader", 1, "Road2", 15.0f);
			m_Archery01ID = SpawnDefaultUnit ("ArchersWithLeader", 2, "Road2", 16.0f);
			
		}
		
		if(deadGroups.Contains(m_Archery02ID) && deadGroups.Contains(m_swordsmenHeavy02ID))
		{
			//respawn
			m_swordsmenHeavy02ID = SpawnDefaultUnit ("HeavySwordsmenWithLeader", 2, "Road1", 15.0f);
			m_Archery02ID = SpawnDefaultUnit ("ArchersWithLeader", 2, "Road1", 16.0f);
			
		}
	}
}
