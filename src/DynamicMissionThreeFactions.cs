/*
 * Runs a kill-count mission in three waves where only player kills count. Setup creates three
 * first-wave spawners, and OnGroupDestroyed counts destroyed groups per wave; at two it raises a
 * flag that the next Update consumes to create the following wave, sized by difficulty. Several
 * spawner fields are reassigned by later waves and by OnGroupDestroyed itself, which rebuilds the
 * Bush2 bandit groups and the Road1 soldier groups each time the tracked one is destroyed. The
 * flags hand work from the destruction callback to Update and are cleared as soon as read, so each
 * raise creates one wave.
 */
using UnityEngine;

public class DynamicMissionThreeFactions : KillEnemiesMission 
{
	/// <summary>
	/// Medium kill count handed to the base; AllowedToKillCheck limits which deaths can add to it.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 25;
    }
	
	protected override void OnMissionSetup()
 	{
 		base.OnMissionSetup();
		// First wave: four archers on Patrol1, then five and four swordsmen on Patrol3 and
		// Patrol4; all three IDs feed firstWaveCount.
		m_Swordsman1ID = CreateSpawner(new SpawnConfig
 		{
 			EnemyGroupBaseName = "ArchersBasic",
			EnemyNumber = 4,
 			PathName = "Patrol1",
		});

		m_Swordsman2ID = CreateSpawner(new SpawnConfig
 		{
 			EnemyGroupBaseName = "SwordsmenBasic",
			EnemyNumber = 5,
 			PathName = "Patrol3",
		});

		m_Swordsman3ID = CreateSpawner(new SpawnConfig
 		{
 			EnemyGroupBaseName = "SwordsmenBasic",
			EnemyNumber = 4,
    		PathName = "Patrol4",
		});
    }
    
    private void Update()
    {
        // The flag is cleared before spawning so a later Update call cannot create the same wave
        // again.
        if (secondWave == true)
		{
			secondWave = false;
			
            // Difficulty only changes group sizes here: the Bush3 archers number 3, 4 or 5 and the
            // Bush2 bandits 1, 2 or 2; any value other than 1 or 2 takes the last branch.
            if (GetMissionDifficulty() == 1)
            {
                m_TribeSwordsman1ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    EnemyNumber = 3,
                    PathName = "Bush3",
                	PathReversed = FGRandom.GetRandomBool(),
                });
                m_TribeSwordsman2ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditArchers",
                    EnemyNumber = 3,
                    PathName = "Bush3",
                	PathReversed = FGRandom.GetRandomBool(),
					InitialDelay = 5.0f,
                });
                // The Bush2 bandits start after 1 second and the Bush3 archers after 5, so the
                // second wave arrives staggered.
                m_TribeSwordsman3ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    EnemyNumber = 1,
                    PathName = "Bush2",
                	PathReversed = FGRandom.GetRandomBool(),
					InitialDelay = 1.0f,
                });
                //soldiers's comming back.
                m_Swordsman3ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    EnemyNumber = 3,
                    PathName = "Road1",
					InitialDelay = 10.0f,
                });
                // This Bush1 spawner sends up to 10 groups, 20 seconds apart; when one of its
                // groups is destroyed, OnGroupDestroyed stores a Bush2 spawner's ID in this field,
                // so later groups from this spawner no longer match it.
                m_TribeSwordsman4ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    EnemyNumber = 3,
                    PathName = "Bush1",
					PathReversed = FGRandom.GetRandomBool(),
					InitialDelay = 1.0f,
					TotalGroupsToSpawn = 10,
					SpawnDelay = 20.0f,
                });
            }
            else if (GetMissionDifficulty() == 2)
            {
                m_TribeSwordsman1ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    EnemyNumber = 3,
                    PathName = "Bush3",
                    PathReversed = FGRandom.GetRandomBool(),
                });
                // Only the archer count grows with difficulty; the other settings repeat the
                // difficulty 1 branch.
                m_TribeSwordsman2ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditArchers",
                    EnemyNumber = 4,
                    PathName = "Bush3",
                    PathReversed = FGRandom.GetRandomBool(),
                    InitialDelay = 5.0f,
                });
                m_TribeSwordsman3ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    EnemyNumber = 2,
                    PathName = "Bush2",
                    PathReversed = FGRandom.GetRandomBool(),
                    InitialDelay = 1.0f,
                });
                //soldiers's comming back.
                m_Swordsman3ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    EnemyNumber = 3,
                    PathName = "Road1",
                    InitialDelay = 10.0f,
                });
                m_TribeSwordsman4ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    EnemyNumber = 3,
                    PathName = "Bush1",
                    PathReversed = FGRandom.GetRandomBool(),
                    InitialDelay = 1.0f,
                    TotalGroupsToSpawn = 10,
                    SpawnDelay = 20.0f,
                });
            }
            else
            {
                // Hard branch, also used for any difficulty value other than 1 or 2.
                m_TribeSwordsman1ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    EnemyNumber = 3,
                    PathName = "Bush3",
                    PathReversed = FGRandom.GetRandomBool(),
                });
                m_TribeSwordsman2ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditArchers",
                    EnemyNumber = 5,
                    PathName = "Bush3",
                    PathReversed = FGRandom.GetRandomBool(),
                    InitialDelay = 5.0f,
                });
                m_TribeSwordsman3ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    EnemyNumber = 2,
                    PathName = "Bush2",
                    PathReversed = FGRandom.GetRandomBool(),
                    InitialDelay = 1.0f,
                });
                //soldiers's comming back.
                m_Swordsman3ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    EnemyNumber = 3,
                    PathName = "Road1",
                    InitialDelay = 10.0f,
                });
                m_TribeSwordsman4ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    EnemyNumber = 3,
                    PathName = "Bush1",
                    PathReversed = FGRandom.GetRandomBool(),
                    InitialDelay = 1.0f,
                    TotalGroupsToSpawn = 10,
                    SpawnDelay = 20.0f,
                });
            }
		}
			
		// Raised when two second-wave bandit groups are destroyed; handled once, like secondWave.
		if (thirdWave == true)
		{
			thirdWave = false;
            // Difficulty 1 sends two archers per archer group; other values send three, while the
            // swordsmen groups stay at two.
            if (GetMissionDifficulty() == 1)
            {
                // Overwrites m_TribeSwordsman4ID, so from now on the Bush2 rebuild in
                // OnGroupDestroyed follows this group.
                m_TribeSwordsman4ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    EnemyNumber = 2,
                    PathName = "Bush1",
                    InitialDelay = 3.0f,
                	PathReversed = true,
                });
                m_TribeSwordsman5ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditArchers",
                    EnemyNumber = 2,
                    PathName = "Bush1",
                    InitialDelay = 3.0f,
                	PathReversed = true,
                });
                //soldiers's comming back.
                m_Swordsman4ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    EnemyNumber = 2,
                    PathName = "Road1",
                    InitialDelay = 3.0f,
                });
                m_Swordsman5ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersBasic",
                    EnemyNumber = 2,
                    PathName = "Road1",
                    InitialDelay = 3.0f,
                });
            }
            else if (GetMissionDifficulty() == 2)
            {
                // Same layout as difficulty 1 with an extra archer in each archer group.
                m_TribeSwordsman4ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    EnemyNumber = 2,
                    PathName = "Bush1",
                    InitialDelay = 3.0f,
                    PathReversed = true,
                });
                m_TribeSwordsman5ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditArchers",
                    EnemyNumber = 3,
                    PathName = "Bush1",
                    InitialDelay = 3.0f,
                    PathReversed = true,
                });
                //soldiers's comming back.
                m_Swordsman4ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    EnemyNumber = 2,
                    PathName = "Road1",
                    InitialDelay = 3.0f,
                });
                m_Swordsman5ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersBasic",
                    EnemyNumber = 3,
                    PathName = "Road1",
                    InitialDelay = 3.0f,
                });
            }
            else
            {
                // Matches the difficulty 2 branch exactly.
                m_TribeSwordsman4ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    EnemyNumber = 2,
                    PathName = "Bush1",
                    InitialDelay = 3.0f,
                    PathReversed = true,
                });
                m_TribeSwordsman5ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditArchers",
                    EnemyNumber = 3,
                    PathName = "Bush1",
                    InitialDelay = 3.0f,
                    PathReversed = true,
                });
                //soldiers's comming back.
                m_Swordsman4ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    EnemyNumber = 2,
                    PathName = "Road1",
                    InitialDelay = 3.0f,
                });
                m_Swordsman5ID = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersBasic",
                    EnemyNumber = 3,
                    PathName = "Road1",
                    InitialDelay = 3.0f,
                });
            }
        }
    }


    /// <summary>
    /// Deaths with no recorded killer, or with a killer the player does not control, return false
    /// and do not add to the kill count.
    /// </summary>
    protected override bool AllowedToKillCheck(CombatEntity entity)
    {
        if (entity.KilledBy != null && entity.KilledBy.IsPlayerControllable)
        {
            return true;
        }
        return false;
    }
    
    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		// Each destroyed group from a listed spawner adds one, whichever of the three IDs it
		// matches.
		if ((spawnerID == m_Swordsman1ID)||(spawnerID == m_Swordsman2ID)||(spawnerID == m_Swordsman3ID))
		{
			firstWaveCount++;
			// Example: two first-wave groups destroyed give a count of 2, the flag is raised and
			// the count set to -10; the third group then brings it to -9, far below 2, so the wave
			// is not raised again by it.
			if((firstWaveCount >= 2)&&(firstWaveCount!=-10))
			{
				secondWave = true;
				firstWaveCount = -10;
			}
		}
			
		// Same pattern for the three second-wave bandit spawners; reaching two raises thirdWave.
		if ((spawnerID == m_TribeSwordsman1ID)||(spawnerID == m_TribeSwordsman2ID)||(spawnerID == m_TribeSwordsman3ID))
		{
			secondWaveCount++;
			if((secondWaveCount >= 2)&&(secondWaveCount!=-10))
			{
				thirdWave = true;
				secondWaveCount = -10;
			}
		}
		
		if(spawnerID == m_TribeSwordsman4ID)
		{
			// Results below 1 send the rebuilt group along Bush2 in reverse, others forward; both
			// branches spawn two bandits after 15 seconds.
			int pathway = FGRandom.GetRandomIntExcludingMax(2);
			if(pathway<1)
			{
				// The new ID replaces the old one, so the rebuilt group triggers this branch again
				// when destroyed, and the cycle repeats.
				m_TribeSwordsman4ID = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "BanditSwordsmen",
					EnemyNumber = 2,
					PathName = "Bush2",
					PathReversed = true,
					InitialDelay = 15.0f,
				});
			}
			else
			{
				m_TribeSwordsman4ID = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "BanditSwordsmen",
					EnemyNumber = 2,
					PathName = "Bush2",
					PathReversed = false,
					InitialDelay = 15.0f,
				});
			}
		}
		
		if(spawnerID == m_TribeSwordsman5ID)
		{
			// Archers follow the same random-direction rebuild on Bush2 as the bandit swordsmen
			// above.
			int pathway = FGRandom.GetRandomIntExcludingMax(2);
			if(pathway<1)
			{
				m_TribeSwordsman5ID = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "BanditArchers",
					EnemyNumber = 2,
					PathName = "Bush2",
					PathReversed = true,
					InitialDelay = 15.0f,
				});
			}
			else
			{
				m_TribeSwordsman5ID = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "BanditArchers",
					EnemyNumber = 2,
					PathName = "Bush2",
					PathReversed = false,
					InitialDelay = 15.0f,
				});
			}
		}	
		
		//soldiers coming back
		if(spawnerID == m_Swordsman4ID)
		{
			// Rebuilt soldiers always take Road1 forward, two per group, 15 seconds later.
			m_Swordsman4ID = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				EnemyNumber = 2,
				PathName = "Road1",
				InitialDelay = 15.0f,
			});
		}
		if(spawnerID == m_Swordsman5ID)
		{
			// Archers return on Road1 the same way.
			m_Swordsman5ID = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				EnemyNumber = 2,
				PathName = "Road1",
				InitialDelay = 15.0f,
			});
		}
	}


    /// <summary>
    /// -1 means the spawner is not yet created; IDs are replaced as waves and rebuilds create new
    /// spawners.
    /// </summary>
    private int m_Swordsman1ID = -1;
    private int m_Swordsman2ID = -1;
    private int m_Swordsman3ID = -1;
    private int m_Swordsman4ID = -1;
    private int m_Swordsman5ID = -1;
    
    private int m_TribeSwordsman1ID = -1;
    private int m_TribeSwordsman2ID = -1;
    private int m_TribeSwordsman3ID = -1;
    private int m_TribeSwordsman4ID = -1;
    private int m_TribeSwordsman5ID = -1;

	/// <summary>
	/// Raised in OnGroupDestroyed and consumed by the next Update call.
	/// </summary>
	private bool secondWave = false;
	private bool thirdWave = false;
	/// <summary>
	/// Counts destroyed groups per wave; set to -10 once that wave's next wave is triggered.
	/// </summary>
	private int firstWaveCount = 0;
	private int secondWaveCount = 0;
}
