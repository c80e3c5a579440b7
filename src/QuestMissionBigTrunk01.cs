/*
 * Scripts a mission where the player must destroy a gate obstacle guarded by archers, an archery
 * tower and a health box. OnMissionSetup spawns the groups and deploys the objectives, storing the
 * entities that OnPlayerDeployed later marks on the HUD, so setup has to run first. Deployment
 * starts the Intro coroutine, which holds the battle in a cutscene stage while the camera pans
 * over the page and a dialogue line plays, then restores the HUD and shows the objectives.
 * Destroying either of two archer groups starts a one-time swordsman reinforcement spawner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionBigTrunk01 : DestroyObjectsMission {
	private GameObject m_TowerMarker;

	private TreeCamera m_camera;

	private CombatEntity Tower;
	private CombatEntity Health;
	private CombatEntity Blockade;
	private int m_Group2ID = -1;
	private int m_Group3ID = -1;
	private int m_Group8ID = -1;

	/// <summary>
	/// Empty until OnPlayerDeployed sets it; GetAreaProgress reads empty as nothing to show.
	/// </summary>
	private string m_areaProgress = string.Empty;

	#region ScriptableMission inherited methods

	protected override string GetReleaseCharacter() {
		return string.Empty;
	}

	protected override string GetAreaProgress() {
		// While no progress text is set, the bar is hidden on every call and the empty string is
		// still returned.
		if ( m_areaProgress == string.Empty ) {
			PlayerHUD.Instance.ShowAreaProgressBar( false );
		}

		return m_areaProgress;
	}

	protected override string GetObjectName () {
		return StringLocalisation.Localise ("STRING_DESTRUCTIBLE_OBJECT_GATE_NAME");
	}

	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}

	public override bool ShouldPanCameraOnTransition() {
		// Manual camera pan in the intro dialogue
		return false;
	}

	protected override void OnMissionSetup() {
		base.OnMissionSetup ();
		PlayerHUD.Instance.DisableHUD();

		// Get the camera
		m_camera = m_combatController.CombatCamera;

		// Spawn the enemies
		CreateSpawner( new SpawnConfig {
				EnemyGroupName = "ArchersWithEscort1",
				PathName = "Sentry12",
				EnemyNumber = 2
			} );

		// The IDs of these two archer groups are kept so OnGroupDestroyed can recognise either of
		// them.
		m_Group2ID = CreateSpawner( new SpawnConfig {
				EnemyGroupName = "ArchersBasic1",
				PathName = "Sentry5"
			} );
		
		m_Group3ID = CreateSpawner( new SpawnConfig {
				EnemyGroupName = "ArchersBasic1",
				PathName = "Sentry7"
			} );

		CreateSpawner( new SpawnConfig {
				EnemyGroupName = "Rabbits",
				EnemyLevel = 1,
				PathType = ECombatPathType.Bush,
				PathReversed = UnityEngine.Random.value > 0.5f,
				InitialDelay = 30f,
				TotalGroupsToSpawn = 0,
				SpawnDelay = 30f
			} );

		// Deploy objectives
		Blockade = CreateDestroyableUnit(
			"ObstacleGate", "BigTrunk", GetMission().GetEnemyLevel(),
			StringLocalisation.Localise( "STRING_DESTROY_GATE" ),
			ObjectiveType.DestroyObject );
		Health = DeployEnemy( new EnemyConfig {
				CharID = "HealthBox",
				PathName = "ObjectSmall3",
			} );
		Tower = DeployEnemy( new EnemyConfig {
				CharID = "ArcheryTower",
				PathName = "ObjectLarge4",
				EnemyLevel = 1
			} );

		// The tower marker is visible only during the intro pan; Intro removes it after the first
		// dialogue line.
		m_TowerMarker = AddMarker(Tower, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), Vector3.zero, ObjectiveType.Tower, true);
	}


	IEnumerator Intro() {
		// Paired with PopStage at the end of the coroutine, so every step in between runs in the
		// cutscene stage.
		m_combatController.PushStage( BattleStage.CUTSCENE );

		MonoSingleton<App>.Instance.GameTimer.Pause( false );
		// Snaps instantly, with a duration of 0, to the start of the page, offset by half the
		// camera's vertical size, before the pan to the end.
		m_camera.PointTo( new Vector3( 0, 0, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize() ),
		                  false, true, 0f );
		
		yield return new WaitForSeconds( 0f );
		
		// point at end of patrol
		m_camera.PointTo( new Vector3( 0, 0, m_currentPage.LimitZEnd - m_camera.GetVerticalHalfSize() ),
		                 false, true, 2.5f);
		
		// Matches the 2.5 second pan so the dialogue begins once the camera reaches the end of the
		// page.
		yield return new WaitForSeconds( 2.5f );
		
		MonoSingleton<App>.Instance.GameTimer.Pause( true );
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();

		// Intro Quest 1
		yield return StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_BIGTRUNK_ROBIN1" ), "Robin" ) );
		
		RemoveMarker(m_TowerMarker);
		
		MonoSingleton<App>.Instance.GameTimer.Pause( false );
		PlayerHUD.Instance.OnGamePause( false );
		// point quickly back to player
		m_camera.PointTo( new Vector3( 0, 0, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize() ),
				                  false, true, 2.5f );

		PlayerHUD.Instance.EnableHUD();
		// Gives the 2.5 second return pan most of its time before the objectives panel appears.
		yield return new WaitForSeconds( 2f );

		// show objectives
		PlayerHUD.Instance.ShowMissionObjectives( GetMissionObjectivesDescription(),
		                                       m_combatController.CurrentMissionPageIndex,
		                                       m_combatController.MissionPages );

		m_combatController.PopStage();
	}

	protected override void OnPlayerDeployed() {
		base.OnPlayerDeployed();

		// Intro runs as a coroutine, so the area text and markers below are set at once rather
		// than after the cutscene.
		StartCoroutine( Intro() );
		m_areaProgress = StringLocalisation.Localise("STRING_DESTROY_GATE");

		// Init HUD
		AddMarker(Health, StringLocalisation.Localise("STRING_GUI_HP"), Vector3.zero, ObjectiveType.None, true);
		AddMarker(Blockade, StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROY"), Vector3.zero, ObjectiveType.DestroyObject, true);
	}

	#endregion

	public override void OnGroupDestroyed( int spawnerID, int fledMembers ) {
				// The -1 check on m_Group8ID means only the first of the two archer groups to be
				// destroyed creates the reinforcements: two one-swordsman groups, with an initial
				// delay of 12 and a spawn delay of 10 between them.
				if ( spawnerID == m_Group2ID || m_Group3ID == spawnerID ) {
						if ( m_Group8ID == -1 ) {
			
								m_Group8ID = CreateSpawner( new SpawnConfig {
										EnemyGroupName = "SwordsmenBasic1",
										PathName = "Bush1",
										PathReversed = FGRandom.GetRandomBool(),
										EnemyNumber = 1,
										InitialDelay = 12f,
										TotalGroupsToSpawn = 2,
										SpawnDelay = 10f
								} );
						}
		}
	}
}
