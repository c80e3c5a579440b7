/*
 * Sets up a mission to destroy a prison cell guarded by archers, sentries and an archery tower.
 * The camera is not panned on page transition and the objectives are not shown at the start. On
 * deployment, an intro cutscene pans the camera to the cage, plays a line from the first hero
 * found in a fixed order, then shows the objectives. When a player ally enters certain colliders,
 * burrower and road-swordsmen spawners are created, each once. Destroying the cage deploys a
 * tribesman, plays a short outro, walks him along his path and then triggers mission completion.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class QuestMissionForgottenPath01 : DestroyObjectsMission
{	

	
	CombatEntity cage;
	/// <summary>
	/// Set when the burrower spawners are created, so "_QuestSpawnBurrowers" triggers them once.
	/// </summary>
	bool burrowersSpawn = false;
	
	/// <summary>
	/// -1 means the road spawner does not exist yet. Once it is created, it holds the spawner ID,
	/// which also blocks further spawns from "Middle".
	/// </summary>
	int m_roadSwordsmen01 = -1;
    TreeCamera m_camera;
	private CombatEntity m_capturedTribesman;
	
	/// <summary>
	/// The same path name places the cage and aims the intro camera, so the two always match.
	/// </summary>
	string cagePosition = "ObjectLarge2";



    /// <summary>
    /// Returns false so the camera is not panned on page transition, leaving the camera to the
    /// intro cutscene.
    /// </summary>
    public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }
    /// <summary>
    /// The objectives are shown near the end of IntroCutscene instead.
    /// </summary>
    public override bool ShouldShowObjectivesAtStart() 
    {
        return false;
    }

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise( "STRING_DESTRUCTIBLE_OBJECT_CAGE_NAME" );
	}

	protected override float DelayMissionCompleteTime()
	{
		// A very short delay, since OutroCutscene already waits and calls TriggerMissionComplete
		// itself.
		return 0.2f;
	}
	 
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
        m_camera = m_combatController.CombatCamera;

		
		// Uses the mission's enemy level with no extra bonus, unlike the harder barricade and
		// chest objectives.
		cage = CreateDestroyableUnit( "ObstacleCell", cagePosition, GetMission().GetEnemyLevel(), StringLocalisation.Localise( "STRING_DESTRUCTIBLE_OBJECT_PRISON_CELL_NAME" ), ObjectiveType.Cell);		
	
		DeployEnemy( new EnemyConfig(){ CharID = "LootBox", PathName = "ObjectSmall5" } );
		DeployEnemy( new EnemyConfig(){ CharID = "HealthBox", PathName = "ObjectSmall1" } );
		DeployEnemy( new EnemyConfig(){ CharID = "ArcheryTowerMedium", PathName = "ObjectLarge3" } );
		
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenBasic3", PathName = "Sentry6", EnemyNumber = 1} );
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenBasic3", PathName = "Sentry7", EnemyNumber = 1} );

		
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "ArchersBasic2", PathName = "_QuestPlatformPatrol1", EnemyNumber = 1} );
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "ArchersBasic2", PathName = "Sentry12", EnemyNumber = 1} );
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "ArchersBasic2", PathName = "Sentry9", EnemyNumber = 2} );
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "ArchersBasic2", PathName = "Sentry10", EnemyNumber = 1} );
		
		// Puts a target marker on the cage with a zero offset.
		AddMarker( cage, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER" ), Vector3.zero, ObjectiveType.Cell, true );
		
		// Sets the camera's starting view at the bottom of the screen, where IntroCutscene also
		// begins.
		m_camera.PointTo(Page.GetPathByName("_QuestScreenBottom").transform.position, false, true, 0);
	}

	CombatEntity playerLucius;
	CombatEntity playerRobin;
	CombatEntity playerTurk;

    protected override void OnPlayerDeployed()
    {
		// Any of these can be null if that hero is not deployed. IntroCutscene picks its speaker
		// from them.
		playerLucius = m_combatController.GetEntity( "Lucius",  CombatEntityType.Human);
		playerRobin = m_combatController.GetEntity( "Robin",  CombatEntityType.Human);
		playerTurk = m_combatController.GetEntity( "Turk",  CombatEntityType.Human);
        StartCoroutine(IntroCutscene());
    }

    /// <summary>
    /// Pushes the cutscene stage and makes sure the timer is running. It then points the camera at
    /// the screen bottom, moves it to the cage after half a second, plays one line, returns the
    /// camera, shows the objectives and pops the stage. The waits add up to about 6.5 seconds, plus
    /// the time the dialogue takes.
    /// </summary>
    IEnumerator IntroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        m_camera.PointTo(Page.GetPathByName("_QuestScreenBottom").transform.position, false, true, 0);

        yield return new WaitForSeconds(.5f);
        m_camera.PointTo(Page.GetPathByName(cagePosition).transform.position, false, true, 2);

        yield return new WaitForSeconds(2);
    	// Picks the speaker in the order Robin, Lucius, Turk, then Emelia if none of the three is
    	// deployed. The text string is the same in every branch.
    	if(playerRobin != null)
    	{
        	yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST22_PAGE1_ROBIN_INTRO"), "Robin"));
      	}
    	else if(playerLucius != null)
    	{
        	yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST22_PAGE1_ROBIN_INTRO"), "Lucius"));
      	}
    	else if(playerTurk != null)
    	{
        	yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST22_PAGE1_ROBIN_INTRO"), "Turk"));
    	}
    	else 
      	{
         	yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST22_PAGE1_ROBIN_INTRO"), "Emelia"));
      	}
		
		
         m_camera.PointTo(Page.GetPathByName("_QuestScreenBottom").transform.position, false, true, 2);
		yield return new WaitForSeconds(2);
        // Shows the objectives with the current page index and the page count.
        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(),m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);

        yield return new WaitForSeconds(2);
        m_combatController.PopStage();

    }
	
	public override void OnEntityEntered( CombatEntity entity, string collider )
	{
		
		// Only player allies trigger spawns, and each collider check has its own once-only guard.
		if(entity.IsPlayerAlly)
		{	
			if(collider == "_QuestSpawnBurrowers" && !burrowersSpawn)
			{					
				burrowersSpawn = true;
				
				// Four spawners cover both directions of paths Bush3 and Bush2, each with two
				// burrowers.
				CreateSpawner( new SpawnConfig(){ EnemyGroupName = "Burrowers1", PathName = "Bush3", EnemyNumber = 2} );
				CreateSpawner( new SpawnConfig(){ EnemyGroupName = "Burrowers1", PathName = "Bush3", PathReversed = true, EnemyNumber = 2} );
				CreateSpawner( new SpawnConfig(){ EnemyGroupName = "Burrowers1", PathName = "Bush2", EnemyNumber = 2} );
				CreateSpawner( new SpawnConfig(){ EnemyGroupName = "Burrowers1", PathName = "Bush2", PathReversed = true, EnemyNumber = 2} );
				
			}
			if(collider == "Middle" && m_roadSwordsmen01 == -1 )
			{
				// This spawner is chosen by path type (Road) rather than by a path name, and
				// spawns two groups of four, 40 seconds apart.
				m_roadSwordsmen01 = CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenBasic3", PathType = ECombatPathType.Road, EnemyNumber = 4, SpawnDelay = 40f, TotalGroupsToSpawn = 2} );
				
			}
		}
		
	}
	
	public override void OnEntityDestroyed( CombatEntity entity )
	{
		// Only the cage's destruction leads to the outro. No other entity is handled here.
		if(entity == cage)
		{
			// The freed tribesman is deployed at the path that OutroCutscene later makes him
			// follow.
			m_capturedTribesman	= DeployEnemy( new EnemyConfig(){ CharID = "TribeSwordsmanEasy", PathName = "_QuestCapturedTribesman" } );
	
			StartCoroutine( OutroCutscene());
		}	
	}
	
    IEnumerator OutroCutscene()
	{
	
		yield return new WaitForSeconds( .5f );
		// The game timer is paused and the HUD turned off only for the dialogue line. Both are
		// restored before the tribesman starts walking.
		m_combatController.PushStage( BattleStage.CUTSCENE );
		
			MonoSingleton<App>.Instance.GameTimer.Pause( true );
			PlayerHUD.Instance.OnGamePause( false );
			PlayerHUD.Instance.DisableHUD();	
		
		yield return StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_QUEST22_PAGE1_TRIBE_OUTRO" ), StringLocalisation.Localise( "STRING_NAME_TRIBE_SWORDSMAN" ), "ui_portrait_tribesA" ) );
			
			PlayerHUD.Instance.EnableHUD();
			MonoSingleton<App>.Instance.GameTimer.Pause( false );
		
		CombatPath pathID = Page.GetPathByName("_QuestCapturedTribesman");
        // Reads m_capturedTribesman without a null check, relying on the deployment made when the
        // cage was destroyed.
        m_capturedTribesman.GoAndFollowPath(pathID, false, true);
		
		yield return new WaitForSeconds( .5f );
		
		// Pops the cutscene stage before completion is triggered, half a second after the
		// tribesman starts walking.
		m_combatController.PopStage();
		TriggerMissionComplete();
	
	}
	
}
