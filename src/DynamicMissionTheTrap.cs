/*
 * Sets up a reach-the-waypoint mission through a fortified area. Setup places barricades, market
 * stalls, bomb barrels and difficulty-matched towers, weakens the barricades and stalls by
 * difficulty, points the two alchemist towers at fixed fire-point paths and creates two wave
 * spawners. The base mission is given the collider name "Top" and told to complete when one unit
 * enters. OnEntityEntered watches player units crossing the "Middle" and "Upper" colliders and
 * creates one extra spawner for each, guarded by the -1 fields so each block runs only while its
 * field is unset.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicMissionTheTrap : ReachWaypointMission
{
	protected override string GetMissionObjectivesDescription()
	{
		return StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT_DESC");
	}
		
	protected override bool CompleteWhenOneEnters()
	{
		return true;
	}
	
	protected override string NameOfCollider()
	{
		return "Top";
	}

	protected override string GetAreaProgress()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT_DESC");
    }

	protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        //Barricades.
        Barricades.Add(DeployEnemy("ObstacleBarricade", "_DM_TheTrap_ObjectLarge6", false, this.GetMission().GetEnemyLevel()));

        Barricades.Add(DeployEnemy("ObstacleBarricade", "_DM_TheTrap_ObjectLarge2", false, this.GetMission().GetEnemyLevel()));

        Barricades.Add(DeployEnemy("ObstacleBarricade", "_DM_TheTrap_ObjectLarge3", false, this.GetMission().GetEnemyLevel()));

        Barricades.Add(DeployEnemy("ObstacleBarricade", "_DM_TheTrap_ObjectLarge5", false, this.GetMission().GetEnemyLevel()));

        // The stalls use fixed enemy levels of 20 and 5 instead of the mission's enemy level.
        Barricades.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "MarketStallPots",
			EnemyLevel = 20,
			PathName = "_DM_TheTrap_ObjectLarge1",
			Alliance = CombatAlliance.Enemy,
		}));

		Barricades.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "MarketStallFlowers",
			EnemyLevel = 5,
			PathName = "_DM_TheTrap_ObjectLarge1B",
			Alliance = CombatAlliance.Enemy,
		}));

		Barricades.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "MarketStallFlowers",
			EnemyLevel = 5,
			PathName = "_DM_TheTrap_ObjectLarge3D",
			Alliance = CombatAlliance.Enemy,
		}));

		//Modify the health of the barricades based on difficulty.
		foreach(CombatEntity b in Barricades)
		{
			// Read before the bonus is applied, so the reduction is a share of the unmodified
			// maximum.
			float oldHealth = b.CurrentData.MaxHealth;
			// Difficulties 1 and 2 take away half, difficulty 3 a quarter, and any other value
			// leaves health unchanged; e.g. a max of 200 gets a bonus of -100 at 1 or 2 and -50 at
			// 3.
			if(GetMissionDifficulty()==1)
			{
				b.CurrentData.AddStatBonus(StatType.Health, -oldHealth/2);
			}
			else if (GetMissionDifficulty()==2)
			{
				b.CurrentData.AddStatBonus(StatType.Health, -oldHealth/2);
			}
			else if(GetMissionDifficulty()==3)
			{
				b.CurrentData.AddStatBonus(StatType.Health, -oldHealth/4);
			}
		}

		//Bomb barrels
        DeployEnemy("BombBarrel", "_DM_TheTrap_ObjectLarge1C", false, this.GetMission().GetEnemyLevel());
		// The barrels are deployed at the mission's enemy level and kept in no field or list.
		DeployEnemy("BombBarrel", "_DM_TheTrap_ObjectLarge1D", false, this.GetMission().GetEnemyLevel());
		DeployEnemy("BombBarrel", "_DM_TheTrap_ObjectLarge1E", false, this.GetMission().GetEnemyLevel());

		//Towers
        CombatEntity tower1 = null;
        CombatEntity tower2 = null;
		// Each difficulty places one archery tower and two alchemist towers at the same three
		// spots; only the alchemist towers are kept, in tower1 and tower2.
		if(GetMissionDifficulty()==1)
		{
			DeployEnemy("ArcheryTowerEasy", "_DM_TheTrap_ObjectLarge3B", false, this.GetMission().GetEnemyLevel());
            tower1 = DeployEnemy("AlchemistTowerEasy", "_DM_TheTrap_ObjectLarge3C", false, this.GetMission().GetEnemyLevel());
            tower2 = DeployEnemy("AlchemistTowerEasy", "_DM_TheTrap_ObjectLarge2B", false, this.GetMission().GetEnemyLevel());
        }
		if (GetMissionDifficulty()==2)
		{
			DeployEnemy("ArcheryTowerMedium", "_DM_TheTrap_ObjectLarge3B", false, this.GetMission().GetEnemyLevel());
            tower1 = DeployEnemy("AlchemistTowerMedium", "_DM_TheTrap_ObjectLarge3C", false, this.GetMission().GetEnemyLevel());
            tower2 = DeployEnemy("AlchemistTowerMedium", "_DM_TheTrap_ObjectLarge2B", false, this.GetMission().GetEnemyLevel());
        }
		if(GetMissionDifficulty()==3)
		{
			DeployEnemy("ArcheryTowerHard", "_DM_TheTrap_ObjectLarge3B", false, this.GetMission().GetEnemyLevel());
            tower1 = DeployEnemy("AlchemistTowerHard", "_DM_TheTrap_ObjectLarge3C", false, this.GetMission().GetEnemyLevel());
            tower2 = DeployEnemy("AlchemistTowerHard", "_DM_TheTrap_ObjectLarge2B", false, this.GetMission().GetEnemyLevel());
        }

        // Each alchemist tower gets its own fire-point path, FirePoints2 for tower1 and
        // FirePoints3 for tower2.
        CombatPath towerPath1 = Page.GetPathByName("_DM_TheTrap_FirePoints2");
        CombatPath towerPath2 = Page.GetPathByName("_DM_TheTrap_FirePoints3");

        // tower1 and tower2 are assigned only inside the difficulty 1, 2 and 3 branches above, and
        // these calls use whichever pair was deployed.
        tower1.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(towerPath1));
        tower2.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(towerPath2));

		//Waves
		CreateSpawner(new SpawnConfig
 		{
 			EnemyGroupBaseName = "SwordsmenBasicWithArchers",
 			PathName = "Bush5",
 			EnemyNumber = 3,
 			InitialDelay = 12,
 			IsRunning = false,
		});
		
		CreateSpawner(new SpawnConfig
 		{
 			EnemyGroupBaseName = "HeavySwordsmenBasic",
 			PathName = "Bush4",
 			EnemyNumber = 3,
 			InitialDelay = 22,
 			IsRunning = false,
			PathReversed = true,
		});  
    }

	public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // Base handling runs first for every entity, player-controlled or not.
        base.OnEntityEntered(entity, collider);

        //If the player's units hit colliders.
        if(entity.IsPlayerControllable)
        {
			// Once m_Patrol2 holds the returned ID, later entries into "Middle" skip this block;
			// the same entry also makes all player groups visible.
			if((collider=="Middle")&&(m_Patrol2==-1))
			{
				m_Patrol2 = CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersWithEscort",
					PathName = "Road2",
					EnemyNumber = 5,
					InitialDelay = 0,
					IsRunning = false,
					PathReversed = true,
				}); 
				this.SetAllPlayerGroupsVisible(true);
				
			}
				
			// "Upper" uses m_Patrol3 in the same way, spawning five swordsmen on Bush2 in reverse
			// with no visibility change.
			if((collider=="Upper")&&(m_Patrol3==-1))
		    {
			    m_Patrol3 = CreateSpawner(new SpawnConfig
			    {
				    EnemyGroupBaseName = "SwordsmenBasic",
				    PathName = "Bush2",
				    EnemyNumber = 5,
				    InitialDelay = 0,
				    IsRunning = false,
				    PathReversed = true,
			    }); 
            
		    }
		}
    }

	/// <summary>
	/// Filled during setup and read only by the health-reduction loop.
	/// </summary>
	private List<CombatEntity> Barricades = new List<CombatEntity>();

	/// <summary>
	/// -1 means the matching collider has not yet been entered by a player unit.
	/// </summary>
	private int m_Patrol2 = -1;
    private int m_Patrol3 = -1;
}
