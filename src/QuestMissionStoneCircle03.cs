/*
 * Runs a timed survival defence around a sword-in-stone. Setup places the sword obstacle, boxes,
 * fungi bombs and a marker, then pans the camera. When players deploy, a dialogue cutscene plays
 * and then sets the first objective text. A player ally's first entry into "Middle" removes the
 * marker and starts the survival timer and the spawners. Two of those groups replace themselves
 * whenever destroyed, on a bush path chosen from the quest zone the player last entered. Until the
 * timer starts, the HUD text getters return cached strings; afterwards they build live countdown
 * text from m_timeLeft.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class QuestMissionStoneCircle03 : SurvivalMission
{
	/// <summary>
	/// False until the first ally entry into "Middle". It switches both HUD getters to countdown
	/// text and stops the timer and spawners from starting twice.
	/// </summary>
	private bool startTimer = false;
	private TreeCamera m_camera;
	private GameObject swordinstone;
	private GameObject marker;
	/// <summary>
	/// IDs of the two self-replacing enemy groups, -1 until the timer starts. Each is overwritten
	/// with its replacement's ID in OnGroupDestroyed.
	/// </summary>
	private int m_SandA01 = -1;
	private int m_SandA02 = -1;
	/// <summary>
	/// Last quest zone ("_QuestTop", "_QuestMiddle" or "_QuestBottom") a player ally entered,
	/// starting at middle; it selects the bush set in PickRandomPath.
	/// </summary>
	private string playerColliderPosition = "_QuestMiddle";
	/// <summary>
	/// Cached texts shown before the timer starts. The intro cutscene sets them, and they are
	/// rewritten when the timer starts.
	/// </summary>
	private string m_areaProgress = string.Empty;
	private string m_areaDescription = string.Empty;
	
	public override bool ShouldPanCameraOnTransition()
	{
          return false;
	}
	
	 public override bool ShouldShowObjectivesAtStart()
    {
        return false;
     }
	
	/// <summary>
	/// 1.5 minutes, that is 90 seconds, of survival on medium difficulty.
	/// </summary>
	protected override TimeSpan SetMediumDifficultySurvivalTime()
    {
        return TimeSpan.FromMinutes(1.5);
    }
	
		protected override float DelayMissionCompleteTime()
    {
        return 2.0f;
    }
	
	protected override string GetMissionObjectivesDescription()
   {
	   if (startTimer)
       {
		// TotalMinutes is fractional, so 90 seconds left is passed as 1.5.
		string timeRemained = TimeString.GetFormatedTimeString( m_timeLeft.TotalMinutes );
        return StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVAL_DESC") + " " + timeRemained;
	    }
		else
		{
		   return m_areaDescription;
		}
        
    }
	
	protected override string GetAreaProgress()
    {
       if (startTimer)
       {
		string timeRemained = TimeString.GetFormatedTimeString( m_timeLeft.TotalMinutes );
        return StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVE") + " " + timeRemained;
	    }
		else
		{
		   return m_areaProgress;
		}
    }
	
	 protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
		
        //Spawnables.
        swordinstone = SpawnNavmeshObstacle( MonoSingleton<CombatLoader>.Instance.GetPrefab( ECombatAsset.SwampSwordInStone ), "_SwordInTheStone", 1 );

       //objects
	   DeployEnemy(new EnemyConfig() { CharID = "HealthBox", PathName = "ObjectSmall4" });
		DeployEnemy(new EnemyConfig() { CharID = "HealthBox", PathName = "ObjectSmall2" });
		DeployEnemy(new EnemyConfig() { CharID = "LootBox", PathName = "HidingSpot3"});
		
		//mushrom bomb
		DeployEnemy( new EnemyConfig() { CharID = "FungiBomb", PathName = "_BombFunghi01" } );
		DeployEnemy(new EnemyConfig() { CharID = "FungiBomb", PathName = "_BombFunghi02" });
		DeployEnemy(new EnemyConfig() { CharID = "FungiBomb", PathName = "_BombFunghi03" });
		
		//marker
		marker = AddMarker(null, StringLocalisation.Localise("STRING_BUILDING_SWORDINTHESTONE_NAME"), swordinstone.transform.position + new Vector3(0.0f, 0.0f, 75.0f), ObjectiveType.None, true);
		// The camera must be assigned before IntroCamera starts, because that coroutine uses
		// m_camera at once.
		m_camera = m_combatController.CombatCamera;
		 StartCoroutine( IntroCamera() );
    }
	 
	public string PickRandomPath()
    {
        string selectedpath = string.Empty;
        // Integer Random.Range excludes its maximum, so this yields 1, 2 or 3. For example, a roll
        // of 2 while the player was last at "_QuestTop" picks "_Bush2".
        int randomPath = UnityEngine.Random.Range(1, 4);

        if (playerColliderPosition == "_QuestTop")
        {
             if ( randomPath == 1)
            {
              selectedpath =  "_Bush1";
            }
            else if ( randomPath == 2)
            {
             selectedpath = "_Bush2";
            }
            else if ( randomPath == 3)
            {
             selectedpath = "_Bush3";
            }
            else
            {
             selectedpath = "_Bush4";
            }
        }
        else if (playerColliderPosition == "_QuestMiddle")
        {
            if ( randomPath == 1)
            {
              selectedpath = "_Bush5";
            }
            else if ( randomPath == 2)
            {
             selectedpath = "_Bush6";
            }
            else if ( randomPath == 3)
            {
             selectedpath = "_Bush7";
            }
            else
            {
              selectedpath = "_Bush8";
            }
        }
        else
        {
             if ( randomPath == 1)
            {
              selectedpath = "_Bush9";
            }
            else if ( randomPath == 2)
            {
             selectedpath = "_Bush10";
            }
            else if ( randomPath == 3)
            {
             selectedpath = "_Bush11";
            }
            else
            {
              selectedpath = "_Bush12";
            }
        }

        return selectedpath;
    }
	
	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		// Replacing the stored ID keeps the chain going: every time a group dies, a new one spawns
		// 5 later on a fresh random path and direction that follow the player's latest zone.
		if (spawnerID == m_SandA01)
        {
            m_SandA01 = CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeSwordsmenWithArchers2", PathName = PickRandomPath(), EnemyNumber = 3, TotalGroupsToSpawn = 1, InitialDelay = 5 ,Alliance = CombatAlliance.Enemy ,PathReversed = FGRandom.GetRandomBool()});
        }
        if (spawnerID == m_SandA02)
        {
            m_SandA02 = CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeSwordsmenWithArchers2", PathName = PickRandomPath(), EnemyNumber = 3, TotalGroupsToSpawn = 1, InitialDelay = 5 ,Alliance = CombatAlliance.Enemy ,PathReversed = FGRandom.GetRandomBool()});
        }
	}
	
	public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        if (entity.IsPlayerAlly)
        {
            //check where the player entered
            if (collider == "_QuestBottom" || collider == "_QuestMiddle" || collider ==  "_QuestTop" )
            {
                playerColliderPosition = collider;
            }
			
			 // "Middle" is a different collider from "_QuestMiddle". The flag makes this block run
			 // only once.
			 if (collider == "Middle" && startTimer == false)
                {
                    startTimer = true;
					
					// m_timeLeft is read before StartSurvivalTimer, so the shown time is the full
					// survival time.
					string timeRemainedStart = TimeString.GetFormatedTimeString( m_timeLeft.TotalMinutes );
					 m_areaProgress = StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVAL_DESC") + " " + timeRemainedStart; 
					m_areaDescription = StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVE") + " " + TimeString.GetFormatedTimeString( m_timeLeft.TotalMinutes );
					
					//show text
					PlayerHUD.Instance.ShowMidScreenMessage( m_areaDescription, 3f);
					PlayerHUD.Instance.ShowMissionObjectives(m_areaProgress, 1, 1);
					
					//unspawn marker
					if (marker != null)
					{
					// The marker may be null if AddMarker returned nothing, so it is removed only
					// when it exists.
					RemoveMarker( marker );
                    }
					
					//start survival timer
					StartSurvivalTimer();
					//create spawner
					m_SandA01 = CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeSwordsmenWithArchers2", PathName = PickRandomPath(), EnemyNumber = 3, TotalGroupsToSpawn = 1, InitialDelay = 0 ,Alliance = CombatAlliance.Enemy ,PathReversed = FGRandom.GetRandomBool()});
					m_SandA02 = CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeSwordsmenWithArchers2", PathName = PickRandomPath(), EnemyNumber = 3, TotalGroupsToSpawn = 1, InitialDelay = 3 ,Alliance = CombatAlliance.Enemy ,PathReversed = FGRandom.GetRandomBool()});
					//alchemists
					CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeAlchemists1", PathType = ECombatPathType.Road, EnemyNumber = 1 , TotalGroupsToSpawn = 0,
                               InitialDelay = 0, SpawnDelay = 60 ,Alliance = CombatAlliance.Enemy});
					CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeAlchemists1", PathType = ECombatPathType.Road, EnemyNumber = 1 , TotalGroupsToSpawn = 0,
                               InitialDelay = 30, SpawnDelay = 60 ,Alliance = CombatAlliance.Enemy, PathReversed = true});
                    //aggresive animals
                    CreateSpawner(new SpawnConfig() { EnemyGroupName = "Capybaras", EnemyLevel = 1, PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), EnemyNumber = 1 ,
                               InitialDelay = 15, SpawnDelay = 30 });
                }
           }
	  }

	  protected override void OnPlayerDeployed()
    {
        CombatEntity lucius = m_combatController.GetEntity("Lucius", CombatEntityType.Human);
        CombatEntity robin = m_combatController.GetEntity("Robin", CombatEntityType.Human);

        // The intro cutscene starts only once players are deployed.
        StartCoroutine(IntroCutscene());
    }
	  
	  
	  /// <summary>
	  /// Pans to the top camera point and then to the sword. Each wait matches the 3-second pan, so
	  /// the second pan begins after the first finishes.
	  /// </summary>
	  private IEnumerator IntroCamera()
    {
        m_camera.PointTo( ( Page.GetPathByName("QuestCameraTopPoint") ).transform.position  , false, true, 3f);
        yield return new WaitForSeconds(3f);

        m_camera.PointTo( (Page.GetPathByName("_SwordInTheStone")).transform.position, false, true, 3f);
        yield return new WaitForSeconds(3f);

    }

	 private IEnumerator IntroCutscene()
    {
        // PushStage here is paired with PopStage after the camera reset, so everything in between
        // runs in the cutscene stage.
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        // Each line is awaited, so the dialogue plays in order.
        yield return StartCoroutine( DisplayText(StringLocalisation.Localise("STRING_QUEST15_PAGE3_LUCIUS"), "Lucius" )  );
        yield return StartCoroutine( DisplayText(StringLocalisation.Localise("STRING_QUEST15_PAGE3_TURK"), "Turk" )  );
        yield return StartCoroutine( DisplayText(StringLocalisation.Localise("STRING_QUEST15_PAGE3_LUCIUS2"), "Lucius" ) );
        

        m_camera.PointTo( ( Page.GetPathByName("QuestCameraResetPoint") ).transform.position  , false, true, 3f);
        yield return new WaitForSeconds(3f);

        m_combatController.PopStage();
		  
		  //text
		  m_areaProgress = StringLocalisation.Localise("STRING_QUEST15_OBJECTIVE01");
		  m_areaDescription = m_areaProgress;
					
					//show text
					PlayerHUD.Instance.ShowMidScreenMessage( m_areaDescription, 3f);
					PlayerHUD.Instance.ShowMissionObjectives(m_areaProgress, 1, 1);

    }
	

}
