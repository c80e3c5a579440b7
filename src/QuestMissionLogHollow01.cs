using UnityEngine;
using System.Collections;

/// <summary>
/// Tutorial kill mission: after two small groups fall, it forces Lucius's special power and points
/// to where it should be used.
/// </summary>
public class QuestMissionLogHollow01 : KillEnemiesMission
{
	private const string Sentry_Spawner_01 = "_MissionSentry1";
	private const string Patrol_Spawner_01 = "_MissionPatrol1Short";
	/// <summary>
	/// The names don't match what they hold: Sentry_Spawner_02 uses the reinforce path and
	/// Patrol_Spawner_02 uses a sentry path.
	/// </summary>
	private const string Sentry_Spawner_02 = "_MissionReinforce1";
	private const string Patrol_Spawner_02 = "_MissionSentry2";

	private const string CAMERA_SCREEN_TOP = "QuestCameraScreenTop";
	private const string CAMERA_SCREEN_BOTTOM = "QuestCameraScreenBottom";

	private const string SPECIAL_MOVE = "_QuestSpecialMove";

	private const string ENEMY_TEXT = "QuestEnemies";

	private const string _CENTRE_TEXT = "Middle";

	private int sentriesDead = 0;
	private int mainGroupsDead = 0;
	private TreeCamera m_camera;

	private GameObject GotoMarker;

	private bool GotoDone = false;

	private bool enemiesTriggered = false;

	private GameObject m_SpecialPowerPositionMarker;

	private GameObject m_arrowGO;

	/// <summary>
	/// m_archersID actually spawns swordsmen; it and m_swordsmenRoadID are the "main groups"
	/// counted in OnEntityDestroyed.
	/// </summary>
	private int m_archersID = -1;
	private int m_swordsmenID = -1;
	private int m_swordsmenRoadID = -1;
	private int m_sentry1ID = -1;

	public override bool ShouldPanCameraOnTransition()
	{
		return false;
	}

	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}

	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 9;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		m_archersID = CreateSpawner( new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic1",
			EnemyNumber = 3,
			PathName = Sentry_Spawner_01
		} );
		m_swordsmenID = CreateSpawner( new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic1",
			EnemyNumber = 2,
			PathName = Patrol_Spawner_01
		} );
		m_swordsmenRoadID = CreateSpawner( new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic1",
			EnemyNumber = 3,
			PathName = Sentry_Spawner_02
		} );
		// No EnemyNumber is set, so this spawner uses the SpawnConfig default count.
		m_sentry1ID = CreateSpawner( new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic1",
			PathName = Patrol_Spawner_02
		} );

		// Get the camera
		m_camera = m_combatController.CombatCamera;

		// Point it to the bottom on mission start
		m_camera.PointTo(Page.GetPathByName(CAMERA_SCREEN_BOTTOM).transform.position, false, true);
	}

	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();

		// Start intro cutscene
		StartCoroutine(IntroCutscene());
	}

    // Ensure we clean up our listener when the page unloads
    protected override void OnDestroy()
    {
        // Unsubscribing here matters because SpecialPower.OnSpecialPowerActivated is static, so a
        // stale handler would keep this page alive and still run after it unloads.
        RemoveSpecialPowerArrow();

        base.OnDestroy();
    }

	/// <summary>
	/// Intro cutscene - Pan to quest point, display dialogue
	/// </summary>
	private IEnumerator IntroCutscene()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);

		App.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();

		// Wait for controls to fade in, if they have just spawned
		yield return new WaitForSeconds(2.0f);	

		// Point the camera to the quest point
		m_camera.PointTo(Page.GetPathByName(CAMERA_SCREEN_TOP).transform.position, false, true, 2f);

		// Display our dialogue
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST5_PAGE1_01_LUCIUS"), "Lucius"));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST5_PAGE1_02_LUCIUS"), "Lucius"));

		// The waypoint marker sits on node 0 of "Sentry10" and is removed once a controllable unit
		// reaches the "Middle" trigger.
		GotoMarker = AddMarker( null, StringLocalisation.Localise( "STRING_MISSIONTYPE_REACHWAYPOINT_DESC" ), m_currentPage.GetPathByName( "Sentry10" ).GetNode( 0 ).pos, ObjectiveType.None, true ); 

		// Return the camera to the bottom
		m_camera.PointTo(Page.GetPathByName(CAMERA_SCREEN_BOTTOM).transform.position, false, true, 1f);

		// Ready to roll
		PlayerHUD.Instance.EnableHUD();
		// SetNextStage comes before PopStage so that popping the cutscene moves straight into
		// showing the objectives.
		m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
		m_combatController.PopStage();

		CreateSpawner( "Rabbits", ECombatPathType.Bush, FGRandom.GetRandomBool(), 1, 1, 5.0f );
		CreateSpawner( "Deer", ECombatPathType.Bush, FGRandom.GetRandomBool(), 1, 1, 5.0f );
	}

	public override void OnGroupDestroyed( int spawnerID, int fledMembers )
	{
		base.OnGroupDestroyed(spawnerID, fledMembers);
		
		// We need to trigger the cutscene after two of the sentries
		if (spawnerID == m_sentry1ID || spawnerID == m_swordsmenID)
		{
			sentriesDead++;
			
			if (sentriesDead == 2)
			{
				// mainGroupsDead counts single deaths, not groups, so the tutorial is skipped once
				// five main-group units have died first.
				if (mainGroupsDead < 5)		// Five main groups to kill
				{
					// Trigger our cutscene
					StartCoroutine(SpecialMoveCutscene());
				}
			}
		}
	}

	public override void OnEntityDestroyed( CombatEntity entity )
	{
		base.OnEntityDestroyed( entity );
		
		// Main group check
		if (entity.CombatGroup.GetSpawnerID() == m_archersID || entity.CombatGroup.GetSpawnerID() == m_swordsmenRoadID)
		{
			mainGroupsDead++;
		}
	}
	
	/// <summary>
	/// Forces the player to activate their special power
	/// </summary>
	private IEnumerator SpecialMoveCutscene()
	{
		yield return new WaitForSeconds(1.0f);

		// The timer is paused during the tutorial text and resumed once the marker is placed.
		App.Instance.GameTimer.Pause(true);							
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();

		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST5_PAGE1_03_TUTORIAL"), "Lucius"));

		// Add our marker
		m_SpecialPowerPositionMarker = AddMarker( null, StringLocalisation.Localise("" ), m_currentPage.GetPathByName( SPECIAL_MOVE ).GetNode( 0 ).pos, ObjectiveType.None, true ); 

		// Enable our controls
		PlayerHUD.Instance.EnableHUD();
		App.Instance.GameTimer.Pause(false);	

		// Force special now active
		CombatEntity lucius = CombatController.GetInstance().GetHero("Lucius");
		// Power slot 0 is made ready so the player can use it right away; the listener added below
		// removes the arrow when it is used.
		lucius.ForcePowerReady(0);

		// Add a listener for when the special power is used
		SpecialPower.OnSpecialPowerActivated += OnSpecialPowerActivated;
	}

	/// <summary>
	/// Raised when an entity enters a trigger
	/// </summary>
	/// <param name="entity">Entity entered.</param>
	/// <param name="collider">Collider entered.</param>
	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		if (!enemiesTriggered)
		{
			// The arrow goes up only when the special-power marker exists, which means the
			// tutorial cutscene has already run.
			if ( entity.IsPlayerControllable && ( collider == ENEMY_TEXT) )
			{
				// Forward our spawners to visible
				SetAllPlayerGroupsVisible(true);
				enemiesTriggered = true;
	
				// Remove our marker
				if (m_SpecialPowerPositionMarker != null)
				{
					RemoveMarker(m_SpecialPowerPositionMarker);

					if (m_arrowGO == null)
					{
						m_arrowGO = (GameObject.Instantiate(App.Instance.TutorialManager.m_arrowUIPrefab)) as GameObject;

						// Find the position
						GameObject uiAnchor = GameObject.Find("ButtonSpecial_Anchor");

						//Position it
						m_arrowGO.transform.position = uiAnchor.transform.position + ((Vector3.up * 0.24f)) - (Vector3.forward * 0.001f);
					}
				}
			}
		}

		if ( entity.IsPlayerControllable )
		{
			if( collider == _CENTRE_TEXT)
			{
				if (!GotoDone)
				{
					GotoDone = true;
					// GotoDone makes this run once, so RemoveMarker is never called twice for the
					// same marker.
					RemoveMarker(GotoMarker);
				}
			}
		}
	}


	public override void OnMissionSuccess()
	{
		base.OnMissionSuccess();		
		
		// Disable our spawners
		SetAllPlayerGroupsVisible(false);
	}
	
    /// <summary>
    /// Removes our special power arrow.
    /// </summary>
    private void RemoveSpecialPowerArrow()
    {
        // Remove the listener
        SpecialPower.OnSpecialPowerActivated -= OnSpecialPowerActivated;

        // The listener is removed on every call, so calling this twice, from the power event and
        // then from OnDestroy, is harmless.
        if (m_arrowGO != null)
        {
            GameObject.Destroy(m_arrowGO);
        }
    }

    /// <summary>
    /// Raised so we know we can now remove the marker
    /// </summary>
    private void OnSpecialPowerActivated(CombatEntity entity, SpecialPower power)
    {    
        RemoveSpecialPowerArrow();
    }
}
