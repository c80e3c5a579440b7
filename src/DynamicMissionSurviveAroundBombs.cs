/*
 * Sets up a timed survival encounter: setup schedules enemy groups in timed waves and places bomb
 * barrels and passive animals, plus a health box at difficulty 3. OnMissionSetup stores the
 * difficulty and the wave times in fields that OnGroupDestroyed reads later, so setup must run
 * before any group is destroyed. OnGroupDestroyed matches the destroyed spawner against the stored
 * IDs and creates a replacement group with delay 15. It writes the new ID back, so the replacement
 * is in turn replaced. Wave 1 and 2 groups are replaced only while m_missionTimer is at most the
 * second wave time, and wave 3 alchemists and wave 4 swordsmen at any time.
 */
using UnityEngine;
using System;

public class DynamicMissionSurviveAroundBombs : SurvivalMission
{
	public DynamicMissionSurviveAroundBombs()
	{
	}

	/// <summary>
	/// Spawner IDs returned by CreateSpawner for the groups that get replaced when destroyed; -1
	/// until OnMissionSetup assigns them. Each one is overwritten with its replacement's ID, so
	/// later destructions are matched too.
	/// </summary>
	private int		m_Swordsman1ID = -1;
	private int		m_Swordsman2ID = -1;
	private int		m_Swordsman3ID = -1;
	private int		m_Archers1ID = -1;
	private int		m_Alchemists1ID = -1;
	private int		m_Alchemists2ID = -1;
	private int		m_Alchemists3ID = -1;
	/// <summary>
	/// Wave delays filled in by OnMissionSetup as 20, 40 and 60 and passed as InitialDelay;
	/// secondWave also serves as the replacement cutoff in OnGroupDestroyed.
	/// </summary>
	private float   firstWave = -1.0f;
	private float   secondWave = -1.0f;
	private float   thirdWave = -1.0f;
	/// <summary>
	/// Difficulty read once during setup. Only the value 3 changes anything here: it adds the
	/// health box and selects the AlchemistBasic2 group instead of AlchemistBasic.
	/// </summary>
	private int 	missionD = -1;
	
	protected override TimeSpan SetMediumDifficultySurvivalTime()
	{
		// 1.15 minutes gives 69 seconds of survival time at medium difficulty.
		return TimeSpan.FromMinutes(1.15);
	}

	protected override void OnPlayerDeployed()
	{
		StartSurvivalTimer();
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		missionD = GetMissionDifficulty ();
		// Resulting delays are 20 for wave 2, 40 for the archers and 60 for wave 3, with thirdWave
		// + 10 = 70 for wave 4 and thirdWave + 15 = 75 for wave 5.
		firstWave = 20f;
		secondWave = 40f;
		thirdWave = 60f;
	
		if(missionD == 3) //jika level 3ke atas
		{
			DeployEnemy("HealthBox", "ObjectSmall2", false, GetMission().GetEnemyLevel());
		}

		//
		//WAVE 1
		//

		m_Swordsman1ID = CreateSpawner(new SpawnConfig() {
			EnemyGroupBaseName="SwordsmenBasic",
			PathName="Patrol1",
			EnemyNumber=2,
			InitialDelay=0.0f
		});

		/*
		*jika level 3ke atas ganti spawn Enemy basic jadi advanced, level 2 kebawah tetap jadi basic
		*/
		if(missionD == 3)
		{
			// Difficulty 3 names the group directly through EnemyGroupName, while other values set
			// EnemyGroupBaseName "AlchemistBasic", so the two branches differ in both the name and
			// the field used.
			m_Alchemists1ID = CreateSpawner(new SpawnConfig() {
				EnemyGroupName="AlchemistBasic2",
				PathName="Road1",
				EnemyNumber=1,
				InitialDelay = 0.0f
			});
		}
		else
		{
			m_Alchemists1ID = CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="AlchemistBasic",
				PathName="Road1",
				EnemyNumber=1,
				InitialDelay = 0.0f
			});
		}

		//
		//WAVE 2
		//
		/*
		*jika level 3ke atas ganti spawn Enemy basic jadi advanced, level 2 kebawah tetap jadi basic
		*/
		if(missionD == 3)
		{
		// Wave 2 spawners pick a path by type (Road) with a random PathReversed instead of naming
		// a path.
		m_Alchemists2ID = CreateSpawner(new SpawnConfig() {
			EnemyGroupName="AlchemistBasic2",
			PathType=ECombatPathType.Road,
			PathReversed=FGRandom.GetRandomBool(),
			EnemyNumber=1,
			InitialDelay = firstWave
		});
		}
		else
		{
			m_Alchemists2ID = CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="AlchemistBasic",
				PathType=ECombatPathType.Road,
				PathReversed=FGRandom.GetRandomBool(),
				EnemyNumber=1,
				InitialDelay = firstWave
			});
		}

		m_Swordsman2ID = CreateSpawner(new SpawnConfig() {
			EnemyGroupBaseName="SwordsmenBasic",
			PathType=ECombatPathType.Road,
			PathReversed=FGRandom.GetRandomBool(),
			EnemyNumber=2,
			InitialDelay = firstWave
		});

		m_Archers1ID = CreateSpawner(new SpawnConfig() {
			EnemyGroupBaseName="ArchersBasic",
			PathType=ECombatPathType.Road,
			PathReversed=FGRandom.GetRandomBool(),
			EnemyNumber=2,
			InitialDelay = secondWave
		});

		//
		//WAVE 3
		//
		/*
		*jika level 3ke atas ganti spawn Enemy basic jadi advanced, level 2 kebawah tetap jadi basic
		*/
		if(missionD == 3)
		{
		// Wave 3 moves to Bush paths. This alchemist is replaced whenever its group is destroyed,
		// because its check in OnGroupDestroyed lies outside the timer condition.
		m_Alchemists3ID = CreateSpawner(new SpawnConfig() {
			EnemyGroupName="AlchemistBasic2",
			PathType=ECombatPathType.Bush,
			PathReversed=FGRandom.GetRandomBool(),
			EnemyNumber=1,
			InitialDelay = thirdWave
		});
		}
		else
		{
			m_Alchemists3ID = CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="AlchemistBasic",
				PathType=ECombatPathType.Bush,
				PathReversed=FGRandom.GetRandomBool(),
				EnemyNumber=1,
				InitialDelay = thirdWave
			});
		}

		//
		//WAVE 4
		//

		m_Swordsman3ID = CreateSpawner(new SpawnConfig() {
			EnemyGroupBaseName="SwordsmenBasic",
			PathType=ECombatPathType.Bush,
			PathReversed=FGRandom.GetRandomBool(),
			EnemyNumber=2,
			InitialDelay = thirdWave + 10
		});

		//
		//WAVE 5
		//
		CreateSpawner(new SpawnConfig() {
			EnemyGroupBaseName="ArchersBasic",
			PathType=ECombatPathType.Bush,
			PathReversed=FGRandom.GetRandomBool(),
			EnemyNumber=2,
			InitialDelay = thirdWave + 15
		});

		// Thirteen BombBarrel objects are placed, one on each of Sentry1 to Sentry13, all at the
		// mission's enemy level. The wave 5 archers created just before keep no spawner ID, so
		// OnGroupDestroyed never replaces them.
		DeployEnemy("BombBarrel", "Sentry1", false, GetMission().GetEnemyLevel());
		DeployEnemy("BombBarrel", "Sentry2", false, GetMission().GetEnemyLevel());
		DeployEnemy("BombBarrel", "Sentry3", false, GetMission().GetEnemyLevel());
		DeployEnemy("BombBarrel", "Sentry4", false, GetMission().GetEnemyLevel());
		DeployEnemy("BombBarrel", "Sentry5", false, GetMission().GetEnemyLevel());
		DeployEnemy("BombBarrel", "Sentry6", false, GetMission().GetEnemyLevel());
		DeployEnemy("BombBarrel", "Sentry7", false, GetMission().GetEnemyLevel());
		DeployEnemy("BombBarrel", "Sentry8", false, GetMission().GetEnemyLevel());
		DeployEnemy("BombBarrel", "Sentry9", false, GetMission().GetEnemyLevel());
		DeployEnemy("BombBarrel", "Sentry10", false, GetMission().GetEnemyLevel());
		DeployEnemy("BombBarrel", "Sentry11", false, GetMission().GetEnemyLevel());
		DeployEnemy("BombBarrel", "Sentry12", false, GetMission().GetEnemyLevel());
		DeployEnemy("BombBarrel", "Sentry13", false, GetMission().GetEnemyLevel());

		// Two passive animal spawners, easy and hard, are created at level 1 regardless of
		// difficulty. Their initial delay (15 to 45) and spawn delay (30 to 60) are drawn once,
		// here at setup.
		CreateSpawner(new SpawnConfig() {
			GroupType=EnemyGroupType.AnimalPassiveEasy,
			PathType=ECombatPathType.Bush,
			PathReversed=FGRandom.GetRandomBool(),
			InitialDelay=FGRandom.GetRandomFloat(15, 45),
			SpawnDelay=FGRandom.GetRandomFloat(30, 60),
			TotalGroupsToSpawn=0,
			EnemyLevel=1
		});
		
		CreateSpawner(new SpawnConfig() {
			GroupType=EnemyGroupType.AnimalPassiveHard,
			PathType=ECombatPathType.Bush,
			PathReversed=FGRandom.GetRandomBool(),
			InitialDelay=FGRandom.GetRandomFloat(15, 45),
			SpawnDelay=FGRandom.GetRandomFloat(30, 60),
			TotalGroupsToSpawn=0,
			EnemyLevel=1
		});
	}

	/// <summary>
	/// Every replacement uses InitialDelay 15, and its ID replaces the old one, so the chain goes
	/// on for as long as the conditions below hold.
	/// </summary>
	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		// Wave 1 and 2 groups are replaced only while m_missionTimer <= secondWave (40), the equal
		// case included. After that, destroying them spawns nothing.
		if( m_missionTimer <= secondWave)
		{
			if (spawnerID == m_Swordsman1ID)
			{
				// The first swordsmen are replaced on a Bush path, not on Patrol1 where they
				// started.
				m_Swordsman1ID = CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="SwordsmenBasic",
				PathType=ECombatPathType.Bush,
				PathReversed=FGRandom.GetRandomBool(),
				EnemyNumber=2,
				InitialDelay=15
			});
			}
			if (spawnerID == m_Alchemists1ID)
			{
				/*
				*jika level 3ke atas ganti spawn Enemy basic jadi advanced, level 2 kebawah tetap jadi basic
				*/
				if(missionD == 3)
				{
					m_Alchemists1ID = CreateSpawner(new SpawnConfig() {
					EnemyGroupName="AlchemistBasic2",
					PathType=ECombatPathType.Road,
					PathReversed=FGRandom.GetRandomBool(),
					EnemyNumber=1,
					InitialDelay = 15
				});
				}
				else
				{
						m_Alchemists1ID = CreateSpawner(new SpawnConfig() {
						EnemyGroupBaseName="AlchemistBasic",
						PathType=ECombatPathType.Road,
						PathReversed=FGRandom.GetRandomBool(),
						EnemyNumber=1,
						InitialDelay = 15
					});
				}
				
			}
			if (spawnerID == m_Alchemists2ID)
			{
				/*
				*jika level 3ke atas ganti spawn Enemy basic jadi advanced, level 2 kebawah tetap jadi basic
				*/
				if(missionD == 3)
				{
					m_Alchemists2ID = CreateSpawner(new SpawnConfig() {
					EnemyGroupName="AlchemistBasic2",
					PathType=ECombatPathType.Road,
					PathReversed=FGRandom.GetRandomBool(),
					EnemyNumber=1,
					InitialDelay = 15
				});
				}
				else
				{
						m_Alchemists2ID = CreateSpawner(new SpawnConfig() {
						EnemyGroupBaseName="AlchemistBasic",
						PathType=ECombatPathType.Road,
						PathReversed=FGRandom.GetRandomBool(),
						EnemyNumber=1,
						InitialDelay = 15
					});
				}
				
			}
			if (spawnerID == m_Swordsman2ID)
			{
				m_Swordsman2ID = CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="SwordsmenBasic",
				PathType=ECombatPathType.Road,
				PathReversed=FGRandom.GetRandomBool(),
				EnemyNumber=2,
				InitialDelay=15f
			});
			}
			if (spawnerID == m_Archers1ID)
			{
				m_Archers1ID = CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="ArchersBasic",
				PathType=ECombatPathType.Road,
				PathReversed=FGRandom.GetRandomBool(),
				EnemyNumber=2,
				InitialDelay=15
			});
			}
		}

		// This check sits outside the timer condition, so wave 3 alchemists are replaced every
		// time their group is destroyed.
		if (spawnerID == m_Alchemists3ID)
		{
			/*
			*jika level 3ke atas ganti spawn Enemy basic jadi advanced, level 2 kebawah tetap jadi basic
			*/
			if(missionD == 3)
			{
				m_Alchemists3ID = CreateSpawner(new SpawnConfig() {
				EnemyGroupName="AlchemistBasic2",
				PathType=ECombatPathType.Bush,
				PathReversed=FGRandom.GetRandomBool(),
				EnemyNumber=1,
				InitialDelay = 15
			});
			}
			else
			{
						m_Alchemists3ID = CreateSpawner(new SpawnConfig() {
						EnemyGroupBaseName="AlchemistBasic",
						PathType=ECombatPathType.Bush,
						PathReversed=FGRandom.GetRandomBool(),
						EnemyNumber=1,
						InitialDelay = 15
					});
			}
			
		}
		if (spawnerID == m_Swordsman3ID)
		{
			// Each destroyed wave 4 swordsmen group brings a new swordsmen group and an extra
			// archer group, both with delay 15. The archer ID is not kept, so every such
			// destruction adds one more archer group that is never replaced.
			m_Swordsman3ID = CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="SwordsmenBasic",
				PathType=ECombatPathType.Bush,
				PathReversed=FGRandom.GetRandomBool(),
				EnemyNumber=2,
				InitialDelay=15f
			});
			CreateSpawner(new SpawnConfig() {
				EnemyGroupBaseName="ArchersBasic",
				PathType=ECombatPathType.Bush,
				PathReversed=FGRandom.GetRandomBool(),
				EnemyNumber=2,
				InitialDelay=15f
			});
		}
	}
}
