/*
 * Runs a two-phase mission: the player brings their groups into a waypoint trigger, then survives
 * a 45-second countdown while enemy waves arrive. OnMissionSetup places towers, sentries and the
 * trigger, and caches the trigger's ground marker. Enter and exit events then run CheckComplete,
 * which recolours the marker and calls StartSurvival once the occupancy rule holds. StartSurvival
 * turns off the trigger, starts the timer that Update counts down to TriggerMissionComplete, and
 * starts the wave spawners whose IDs OnGroupDestroyed watches to launch further waves.
 * GetAreaProgress switches its HUD text from distance to time using the same timer flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DynamicMissionShadowFieldReturn : EmptyMission
{
	/// <summary>
	/// Written only by onEntityEntered below, and set the first time a player ally enters the
	/// waypoint trigger.
	/// </summary>
	protected bool m_reachedWaypoint;

	/// <summary>
	/// Survival duration; Update counts it down in game time once m_timerStarted is set, and
	/// StartSurvival formats it for the HUD.
	/// </summary>
	protected System.TimeSpan m_timeLeft = System.TimeSpan.FromSeconds( 45 );

	/// <summary>
	/// Picks the occupancy rule used by CheckComplete, CheckHide and GetDistanceLeft. True needs at
	/// least one controllable member of each group in the trigger; false needs every controllable
	/// member in it.
	/// </summary>
	protected bool CompleteWhenOneEnters = true;

	private string m_areaProgress = string.Empty;
	private string m_areaDescription = string.Empty;

	/// <summary>
	/// Set at the end of OnMissionSetup, after m_myCollider exists; until then the enter and exit
	/// events skip CheckComplete.
	/// </summary>
	private bool wayPointThere = false;
	/// <summary>
	/// Set by CheckHide when the occupancy rule holds; the exit handler only rechecks while it is
	/// set.
	/// </summary>
	private bool inside = false;
	private bool m_timerStarted;
	/// <summary>
	/// Shows the distance prompt until StartSurvival sets m_timerStarted, then the remaining time.
	/// The text is rebuilt from m_timeLeft on each call, so it follows Update's countdown.
	/// </summary>
	protected override string GetAreaProgress()
	{
		if ( m_timerStarted )
			return StringLocalisation.Localise( "STRING_MISSIONTYPE_SURVIVAL_DESC" ) + " : " + TimeString.GetFormatedTimeString( m_timeLeft.TotalMinutes );
		else
			return StringLocalisation.Localise( "STRING_MISSIONTYPE_REACHWAYPOINT" ) + " : " + GetDistanceLeft() + "m";
	}
	/// <summary>
	/// The waypoint trigger volume; its bounds drive both the occupancy checks and the distance
	/// readout.
	/// </summary>
	Collider m_myCollider;

	/// <summary>
	/// Renderer and texture set of the WaypointGroundMarker child, used by CheckComplete to swap
	/// the marker's texture.
	/// </summary>
	MeshRenderer m_myRenderer;

	CombatWaypointDesc m_myWaypointDesc;

	protected override string GetMissionObjectivesDescription()
	{
		return StringLocalisation.Localise( "STRING_MISSIONTYPE_REACHWAYPOINT_DESC" );
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		GameObject markerObj;
		EnemyConfig eConfig = new EnemyConfig();
		eConfig.CharID = "ArcheryTowerEasy";
		eConfig.PathName = "ObjectLarge5";
		DeployEnemy( eConfig );

		// The second tower depends on difficulty: an archery tower on Easy, and an alchemist tower
		// on any other setting.
		if ( GetMissionDifficulty() == (int)MissionDifficulty.Easy )
		{
			eConfig = new EnemyConfig();
			eConfig.CharID = "ArcheryTowerEasy";
			eConfig.PathName = "ObjectLarge6";
			DeployEnemy( eConfig );
		}
		else
		{
			eConfig = new EnemyConfig();
			eConfig.CharID = "AlchemistTowerEasy";
			eConfig.PathName = "ObjectLarge6";
			DeployEnemy( eConfig );
		}

		SpawnNavmeshObstacle( MonoSingleton<CombatLoader>.Instance.GetPrefab( ECombatAsset.Campfire ), "_questFamilyGrave", 1 );

		SpawnConfig config = new SpawnConfig();
		config.EnemyGroupBaseName = "SwordsmenBasic";
		config.PathName = "_DM_Sentry1";
		CreateSpawner( config );

		config = new SpawnConfig();
		config.EnemyGroupBaseName = "ArchersBasic";
		config.PathName = "_DM_Sentry2";
		CreateSpawner( config );

		config = new SpawnConfig();
		config.EnemyGroupBaseName = "SwordsmenBasic";
		config.PathName = "_DM_Sentry3";
		CreateSpawner( config );

		config = new SpawnConfig();
		config.EnemyGroupBaseName = "AlchemistBasic";
		config.PathName = "_DM_Sentry4";
		CreateSpawner( config );

		config = new SpawnConfig();
		config.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
		config.PathName = "Patrol4";
		config.EnemyNumber = 2;
		CreateSpawner( config );

		// Looks the trigger up by name. The marker lookup below needs it to have a child named
		// WaypointGroundMarker that carries both a MeshRenderer and a CombatWaypointDesc.
		m_myCollider = Page.GetTriggerVolume( "_DMShadowFieldReturn" );
		AddCollider( m_myCollider, ObjectiveType.Waypoint );

		markerObj = m_myCollider.transform.FindChild( "WaypointGroundMarker" ).gameObject;
		m_myRenderer = markerObj.GetComponent<MeshRenderer>();
		m_myWaypointDesc = markerObj.GetComponent<CombatWaypointDesc>();

		// Turns on the enter and exit checks only now that the collider and marker fields are
		// filled.
		wayPointThere = true;
	}

	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();
	}

/// <summary>
/// Marks the waypoint as reached the first time a player ally enters the named trigger; the flag
/// then stays set.
/// </summary>
public void onEntityEntered(CombatEntity entity, string collider){
if(entity.IsPlayerAlly && collider == "_DMShadowFieldReturn" && !m_reachedWaypoint){
m_reachedWaypoint=true;}
}
	/// <summary>
	/// Any ally entering any trigger reruns CheckComplete, because occupancy is worked out from
	/// bounds rather than from which collider fired. CheckHide runs only for the waypoint trigger,
	/// and only while inside is still unset.
	/// </summary>
	public override void
		OnEntityEntered( CombatEntity entity, string collider )
	{
		if ( wayPointThere && entity.IsPlayerAlly )
			CheckComplete();
		if ( collider == "_DMShadowFieldReturn" && !inside && entity.IsPlayerAlly )
			CheckHide();
	}

	/// <summary>
	/// Exits rerun the same check, so the marker texture goes back to normal when the last ally
	/// leaves.
	/// </summary>
	public override void
		OnEntityExited( CombatEntity entity, string collider )
	{
		if ( wayPointThere && entity.IsPlayerAlly )
			CheckComplete();
		if ( collider == "_DMShadowFieldReturn" && inside && entity.IsPlayerAlly )
			CheckHide();
	}

	private void CheckComplete()
	{
		if ( !m_combatController.IsGameInProgress() )
			return;

		List<CombatGroup> playerGroups = m_combatController.GetPlayerGroups();

		bool outSide = false;
		bool allInside = true;
		bool someoneInside = false;

		foreach ( CombatGroup group in playerGroups )
		{
			bool groupInside = false;
			bool hasControllable = false;

			foreach ( CombatEntity enemy in group.GetMembers() )
			{
				// A member still walking in on its entry path, not yet in the play area, aborts
				// the whole check. The waypoint cannot complete, and the marker keeps its texture,
				// until every unit has arrived.
				if ( enemy.EnteredPlayArea == false && enemy.CurrentState == CombatState.FollowPath )
				{
					return;
				}

				if ( enemy.IsControllable )
				{
					hasControllable = true;

					// Uses bounds intersection, so touching the trigger's edge counts as inside;
					// every controllable member needs a BoxCollider here.
					if ( !m_myCollider.bounds.Intersects( enemy.GetComponent<BoxCollider>().bounds ) )
					{
						outSide = true;

					}
					else
					{
						someoneInside = true;
						groupInside = true;
					}
				}
			}

			// A group with no controllable members never blocks. Example: group A has one member
			// in and one out, and group B has none in; this gives allInside false, someoneInside
			// true and outSide true.
			allInside &= groupInside || !hasControllable;
		}

		// Highlights the marker while any controllable member overlaps the trigger.
		m_myRenderer.material.mainTexture = someoneInside ? m_myWaypointDesc.somebodyInsideTexture : m_myWaypointDesc.normalTexture;

		if ( CompleteWhenOneEnters )
		{
			if ( allInside )
				StartSurvival();
		}
		else
		{
			if ( !outSide )
				StartSurvival();
		}
	}

	/// <summary>
	/// Applies the same per-group occupancy rule as CheckComplete, but only sets inside, with no
	/// marker or survival side effects; no code in this class clears inside.
	/// </summary>
	void CheckHide()
	{
		if ( !m_combatController.IsGameInProgress() )
			return;



		List<CombatGroup> playerGroups = m_combatController.GetPlayerGroups();

		bool outSide = false;
		bool allInside = true;

		foreach ( CombatGroup group in playerGroups )
		{
			bool groupInside = false;
			bool hasControllable = false;

			foreach ( CombatEntity enemy in group.GetMembers() )
			{
				if ( enemy.EnteredPlayArea == false && enemy.CurrentState == CombatState.FollowPath )
				{
					return;
				}

				if ( enemy.IsControllable )
				{
					hasControllable = true;

					if ( !m_myCollider.bounds.Intersects( enemy.GetComponent<BoxCollider>().bounds ) )
					{
						outSide = true;

					}
					else
					{
						groupInside = true;
					}
				}
			}

			allInside &= groupInside || !hasControllable;
		}


		if ( CompleteWhenOneEnters )
		{
			if ( allInside )
				inside = true;
		}
		else
		{
			if ( !outSide )
				inside = true;
		}
	}
	/// <summary>
	/// In the one-member mode, returns the nearest outside member's distance; members already
	/// inside are skipped, and if none is outside the float.MaxValue sentinel maps to 0. In the
	/// other mode, returns the farthest member's distance, which is 0 once all are inside, because
	/// the closest bounds point then equals the member's position.
	/// </summary>
	int GetDistanceLeft()
	{
		float distanceSqr = 0.0f;

		List<CombatGroup> playerGroups = m_combatController.GetPlayerGroups();

		if ( CompleteWhenOneEnters )
		{
			distanceSqr = float.MaxValue;

			foreach ( CombatGroup group in playerGroups )
			{
				foreach ( CombatEntity member in group.GetMembers() )
				{
					if ( member.IsControllable )
					{
						if ( !m_myCollider.bounds.Contains( member.transform.position ) )
						{
							Vector3 closestPoint = m_myCollider.ClosestPointOnBounds( member.transform.position );

							float newDistance = CombatEntity.GetSqrDistanceBetween( member.transform.position, closestPoint );

							if ( newDistance < distanceSqr )
								distanceSqr = newDistance;
						}
					}
				}
			}
		}
		else
		{
			distanceSqr = 0.0f;

			foreach ( CombatGroup group in playerGroups )
			{
				foreach ( CombatEntity member in group.GetMembers() )
				{
					if ( member.IsControllable )
					{
						Vector3 closestPoint = m_myCollider.ClosestPointOnBounds( member.transform.position );

						float newDistance = CombatEntity.GetSqrDistanceBetween( member.transform.position, closestPoint );

						if ( newDistance > distanceSqr )
							distanceSqr = newDistance;
					}
				}
			}

		}

		if ( distanceSqr == float.MaxValue )
			return 0;

		// Takes the square root, then divides by 10 and truncates: a squared distance of 2500
		// gives 50, shown as 5.
		return (int)( Mathf.Sqrt( distanceSqr ) / 10 );
	}

	protected virtual void Update()
	{
		// Runs only after StartSurvival. The Ticks check stops the countdown once it has hit zero,
		// so TriggerMissionComplete is called only once.
		if ( m_timeLeft.Ticks != 0 && m_timerStarted )
		{
			// Subtracts the game timer's frame delta as seconds, so the countdown follows that
			// timer rather than wall-clock time.
			m_timeLeft = m_timeLeft.Subtract( System.TimeSpan.FromSeconds( MonoSingleton<App>.Instance.GameTimer.GetDeltaTime() ) );

			if ( m_timeLeft.TotalSeconds <= 0 )
			{
				// Clamps the overshoot so the HUD never shows negative time.
				m_timeLeft = System.TimeSpan.Zero;
				TriggerMissionComplete();
			}
		}
	}

	void StartSurvival()
	{
		// Deactivating the trigger's GameObject stops Unity from sending further trigger events
		// from it.
		m_myCollider.gameObject.SetActive( false );

		m_areaProgress = StringLocalisation.Localise( "STRING_MISSIONTYPE_SURVIVAL_DESC" ) + " : " + TimeString.GetFormatedTimeString( m_timeLeft.TotalMinutes );
		m_areaDescription = StringLocalisation.Localise( "STRING_MISSIONTYPE_SURVIVAL_DESC" ) + " : " + TimeString.GetFormatedTimeString( m_timeLeft.TotalMinutes );

		PlayerHUD.Instance.ShowMidScreenMessage( m_areaDescription, 3.0f );
		PlayerHUD.Instance.ShowMissionObjectives( m_areaProgress, 1, 1 );
		// From here on, GetAreaProgress and Update switch to the countdown.
		m_timerStarted = true;

		SetAllPlayerGroupsVisible(true);
		//This will generate the groups individually.
		SurvivalSpawner();

	}

	/// <summary>
	/// Spawner IDs returned by CreateSpawner, -1 until assigned; OnGroupDestroyed compares against
	/// them to count survival-wave losses.
	/// </summary>
	int m_SurvivalEnemy1 = -1;
	int m_SurvivalEnemy2 = -1;
	int m_SurvivalEnemy3 = -1;
	int m_SurvivalEnemy4 = -1;
	int m_SurvivalEnemy5 = -1;
	int m_SurvivalEnemy6 = -1;
	int m_SurvivalEnemy7 = -1;

	/// <summary>
	/// Starts six spawners on staggered delays of 0, 5, 15, 18, 22 and 25 seconds. Only the two
	/// archer groups scale with difficulty: 3 members on Hard, 2 otherwise. Each call overwrites
	/// the stored IDs, so OnGroupDestroyed then tracks the newest set.
	/// </summary>
	void SurvivalSpawner()
	{
		int groupNum = 2;
		if ( GetMissionDifficulty() == (int)MissionDifficulty.Hard )
		{
			groupNum = 3;
		}


		SpawnConfig config;

		config = new SpawnConfig();
		config.EnemyGroupBaseName = "SwordsmenBasic";
		config.PathName = "Bush1";
		config.EnemyNumber = 3;
		m_SurvivalEnemy1 = CreateSpawner( config );

		config = new SpawnConfig();
		config.EnemyGroupBaseName = "ArchersBasic";
		config.PathName = "Bush2";
		config.PathReversed = true;
		config.EnemyNumber = groupNum;
		config.InitialDelay = 5f;

		m_SurvivalEnemy2 = CreateSpawner( config );

		config = new SpawnConfig();
		config.EnemyGroupBaseName = "SwordsmenBasic";
		config.PathName = "Bush1";
		config.EnemyNumber = 3;
		config.InitialDelay = 15f;
		m_SurvivalEnemy3 = CreateSpawner( config );

		config = new SpawnConfig();
		config.EnemyGroupBaseName = "HeavySwordsmenBasic";
		config.PathName = "Bush1";
		config.PathReversed = true;
		config.EnemyNumber = 3;
		config.InitialDelay = 18f;
		m_SurvivalEnemy4 = CreateSpawner( config );

		config = new SpawnConfig();
		config.EnemyGroupBaseName = "ArchersBasic";
		config.PathName = "Bush2";
		config.EnemyNumber = groupNum;
		config.InitialDelay = 22f;
		m_SurvivalEnemy5 = CreateSpawner( config );

		config = new SpawnConfig();
		config.EnemyGroupBaseName = "HeavySwordsmenBasic";
		config.PathName = "Bush1";
		config.EnemyNumber = 3;
		config.InitialDelay = 25f;
		m_SurvivalEnemy6 = CreateSpawner( config );
	}

	int _mDeathCount = 0;

	public override void
		OnGroupDestroyed( int spawnerID, int fledMembers )
	{
		// Only groups from the survival spawners count; the sentries and patrol from setup are
		// ignored.
		if ( spawnerID == m_SurvivalEnemy1 || spawnerID == m_SurvivalEnemy2 || spawnerID == m_SurvivalEnemy3 || spawnerID == m_SurvivalEnemy4 || spawnerID == m_SurvivalEnemy5 || spawnerID == m_SurvivalEnemy6 || spawnerID == m_SurvivalEnemy7 )
		{
			_mDeathCount++;

			// The counter is never reset, so after the seventh such loss, every further loss
			// starts another full set of waves.
			if ( _mDeathCount >= 7 )
			{
				SurvivalSpawner();
			}
		}
	}
}
