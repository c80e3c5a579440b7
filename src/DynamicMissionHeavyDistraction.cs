/*
 * Runs a two-phase kill mission. Setup places three archery towers, a large tent, a marching group
 * and two endless animal spawners, and the tower types depend on difficulty. OnGroupDestroyed
 * counts groups whose last dead entity is one of the stored towers, and the third such kill calls
 * StartHeavySpawn. StartHeavySpawn sets heavySpawned, reveals the player groups and stores the IDs
 * of three heavy-swordsman spawners. The same handler then counts groups from those spawners, and
 * the third completes the mission; GetProgressStringID reads heavySpawned and the two counters to
 * describe the current phase.
 */
using JsonFx.Json;
using UnityEngine;

public class DynamicMissionHeavyDistraction : KillEnemyMission
{
	//Mission Setup:
	// 3 Towers, towers get stronger on harder difficulties
	// 1 large tent next to the main tower
	// Player destroys the towers, then defeats the heavy units to win
	
	private int m_Heavy01ID = -1;
	private int m_Heavy02ID = -1;
	private int m_Heavy03ID = -1;
	
	/// <summary>
	/// Second-phase text set by StartHeavySpawn; both start empty and receive the same localised
	/// string.
	/// </summary>
	string m_areaDescription = string.Empty;
	string m_areaProgress= string.Empty;
	
	/// <summary>
	/// Phase counters read by GetProgressStringID; towerKill reaching 3 starts the heavy spawn and
	/// heavyKill reaching 3 completes the mission.
	/// </summary>
	private int towerKill = 0;
	private int heavyKill = 0;
			
	private int m_enemyLevel = 0;
	
	/// <summary>
	/// Set in StartHeavySpawn; switches the progress text from the tower count to the heavy count.
	/// </summary>
	private bool heavySpawned = false;
	
	/// <summary>
	/// Tower references compared against the last dead entity in OnGroupDestroyed; they remain null
	/// when the difficulty is not 1, 2 or 3.
	/// </summary>
	CombatEntity Tower1 = null;
	CombatEntity Tower2 = null;
	CombatEntity Tower3 = null;

	protected override string GetEnemyNameID ()
	{
		return StringLocalisation.Localise("STRING_DYNAMICMISSION_HEAVYDISTRACTION_OBJ1");
	}

	/// <summary>
	/// Builds a label followed by a count over a fixed total of 3, e.g. two towers down gives the
	/// tower label then ": 2/3".
	/// </summary>
	protected override string GetProgressStringID ()
	{
		if(!heavySpawned)
		{
			
			return StringLocalisation.Localise("STRING_DYNAMIC_MISSION_PROGRESS_DESTROY_TOWER") + ": " + string.Format("{0}/{1}", towerKill, 3);
		}
		else
		{
			return StringLocalisation.Localise("STRING_DYNAMICMISSION_HEAVYDISTRACTION_OBJ2") + ": " + string.Format("{0}/{1}", heavyKill, 3);;
		}
	}

	protected override string GetMissionObjectivesDescription ()
	{
		return StringLocalisation.Localise("STRING_DYNAMICMISSION_HEAVYDISTRACTION_OBJ1");
	}
	
	protected override void OnMissionSetup ()
	{
		base.OnMissionSetup ();
		
		// Towers are deployed one level below this, e.g. an enemy level of 5 gives level 4 towers;
		// the tent sets no EnemyLevel.
		m_enemyLevel = m_mission.GetEnemyLevel ();
		//check to see what difficulty we are on
		if(GetMissionDifficulty() == 1)//easy
		{
			// Easy uses the easy tower type for all three, medium switches Tower2 to the medium
			// type, and hard switches Tower2 and Tower3; in every case only Tower1 is registered
			// as the main enemy entity.
			Tower1 = DeployEnemy(new EnemyConfig
			{           
			    CharID = "ArcheryTowerEasy", 
			                EnemyLevel = m_enemyLevel - 1, 
			                PathName = "DM_HeavyDistraction_Tower1"
			});
			
			SetMainEnemyEntity(Tower1);
			
			Tower2 = DeployEnemy(new EnemyConfig
			{           
			    CharID = "ArcheryTowerEasy", 
			                EnemyLevel = m_enemyLevel - 1, 
			                PathName = "DM_HeavyDistraction_Tower2"
			});
			
			Tower3 = DeployEnemy(new EnemyConfig
			{           
			    CharID = "ArcheryTowerEasy", 
			                EnemyLevel = m_enemyLevel - 1, 
			                PathName = "DM_HeavyDistraction_Tower3"
			});
		}
		
		if(GetMissionDifficulty() == 2)//medium
		{
			Tower1 = DeployEnemy(new EnemyConfig
			{           
			    CharID = "ArcheryTowerEasy", 
			                EnemyLevel = m_enemyLevel - 1, 
			                PathName = "DM_HeavyDistraction_Tower1"
			});
			
			SetMainEnemyEntity(Tower1);
			
			Tower2 = DeployEnemy(new EnemyConfig
			{           
			    CharID = "ArcheryTowerMedium", 
			                EnemyLevel = m_enemyLevel - 1, 
			                PathName = "DM_HeavyDistraction_Tower2"
			});
			
			Tower3 = DeployEnemy(new EnemyConfig
			{           
			    CharID = "ArcheryTowerEasy", 
			                EnemyLevel = m_enemyLevel - 1, 
			                PathName = "DM_HeavyDistraction_Tower3"
			});
		}
		
		if(GetMissionDifficulty() == 3)//hard
		{
			Tower1 = DeployEnemy(new EnemyConfig
			{           
			    CharID = "ArcheryTowerEasy", 
			                EnemyLevel = m_enemyLevel - 1, 
			                PathName = "DM_HeavyDistraction_Tower1"
			});
			
			SetMainEnemyEntity(Tower1);
			
			Tower2 = DeployEnemy(new EnemyConfig
			{           
			    CharID = "ArcheryTowerMedium", 
			                EnemyLevel = m_enemyLevel - 1, 
			                PathName = "DM_HeavyDistraction_Tower2"
			});
			
			Tower3 = DeployEnemy(new EnemyConfig
			{           
			    CharID = "ArcheryTowerMedium", 
			                EnemyLevel = m_enemyLevel - 1, 
			                PathName = "DM_HeavyDistraction_Tower3"
			});
		}

		DeployEnemy(new EnemyConfig
		{           
		    CharID = "TentLarge", 
		                PathName = "DM_HeavyDistraction_BigTent"
		});
		
		// A marching group of swordsmen with archers on the fixed marching path, present from the
		// start rather than after the towers fall.
		SpawnConfig config = new SpawnConfig();
		config.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
		config.EnemyNumber = 3;
		config.PathName = "DM_HeavyDistraction_Marching1";
		
		CreateSpawner(config);
		
		// Ambient animal spawners with random direction, a first delay drawn from 15 to 45 and a
		// gap drawn from 30 to 60; TotalGroupsToSpawn of 0 keeps them spawning.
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
	
	/// <summary>
	/// Both checks run on every call. The third tower-group death starts the heavy phase, and the
	/// third group death from the heavy spawners completes the mission.
	/// </summary>
	public override void OnGroupDestroyed (CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		if(lastDeadEntity == Tower1 || lastDeadEntity == Tower2 || lastDeadEntity == Tower3)
		{
			towerKill++;
			if(towerKill >= 3)
			{
				StartHeavySpawn ();
			}
		}
		
		if(spawnerID == m_Heavy01ID || spawnerID == m_Heavy02ID || spawnerID == m_Heavy03ID)
		{
			heavyKill++;
			if(heavyKill >= 3)
			{
				TriggerMissionComplete ();
			}
		}
		
	}
	
	/// <summary>
	/// Marks the main enemy killed when the destroyed group came from the stored enemy spawner, and
	/// only if that ID is not -1; this overload leaves the tower and heavy counters alone.
	/// </summary>
	public override void OnGroupDestroyed (int spawnerID, int fledMembers)
	{
		if( m_enemySpawnerID != -1 && spawnerID == m_enemySpawnerID)
		{
			m_mainEnemyKilled = true;
		}
	}
	
	/// <summary>
	/// Marks the main enemy killed when the destroyed entity is the stored main enemy entity; the
	/// null check stops a match while that reference is unset.
	/// </summary>
	public override void OnEntityDestroyed (CombatEntity entity)
	{
		if(null != m_enemyEntity && entity == m_enemyEntity)
		{
			m_mainEnemyKilled = true;
		}
	}
	
	/// <summary>
	/// Called from OnGroupDestroyed once towerKill reaches 3; from here GetProgressStringID reports
	/// heavy kills instead of towers.
	/// </summary>
	void StartHeavySpawn()
	{
		heavySpawned = true;
		
		m_areaDescription = StringLocalisation.Localise("STRING_DYNAMICMISSION_HEAVYDISTRACTION_OBJ2");
		m_areaProgress = StringLocalisation.Localise("STRING_DYNAMICMISSION_HEAVYDISTRACTION_OBJ2"); 
		PlayerHUD.Instance.ShowMidScreenMessage (m_areaDescription,3);
		PlayerHUD.Instance.ShowMissionObjectives (m_areaProgress, 1, 1);
		
		// Reveals the player groups as the heavy phase begins.
		SetAllPlayerGroupsVisible(true);

		// Three one-unit heavy spawners: one on a road path, the others on Bush2 and Bush3 with
		// random direction and first delays of 2 and 4. Their stored IDs are what OnGroupDestroyed
		// counts toward completion.
		m_Heavy01ID = CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathType = ECombatPathType.Road,
			EnemyNumber = 1
		});

		m_Heavy02ID = CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathName = "Bush2",
			PathReversed = FGRandom.GetRandomBool(),
			EnemyNumber = 1,
			InitialDelay = 2
		});

		m_Heavy03ID = CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathName = "Bush3",
			PathReversed = FGRandom.GetRandomBool(),
			EnemyNumber = 1,
			InitialDelay = 4
		});
		
		
		// Medium adds 2 swordsmen with archers on Road1 and hard adds 3, while easy adds none;
		// these spawner IDs are not kept, so their groups do not count toward completion.
		if(GetMissionDifficulty () == 2)//medium
		{
			SpawnConfig config = new SpawnConfig();
			config.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
			config.EnemyNumber = 2;
			config.PathName = "Road1";
			
			CreateSpawner(config);
		}
		
		if(GetMissionDifficulty () == 3)//hard
		{
			SpawnConfig config = new SpawnConfig();
			config.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
			config.EnemyNumber = 3;
			config.PathName = "Road1";
			
			CreateSpawner(config);
		}
	}
}
