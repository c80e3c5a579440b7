/*
 * Runs a kill-count mission with lookouts that can raise the alarm. OnMissionSetup deploys three
 * slowed archer lookouts, kept in EnemyLookouts, plus four bomb barrels above the mission's enemy
 * level and three sentry groups. IntroCutscene moves the camera over a barrel and a lookout with
 * dialogue before showing the objectives. While the alarm is not raised, Update sends any lookout
 * that starts fighting running along the warning path. The first lookout to reach the _DMStealth
 * trigger raises the alarm in OnEntityEntered, which also reveals the player groups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionStealth : KillEnemiesMission
{
	/// <summary>
	/// Set once a lookout reaches the trigger; after that, Update stops checking the lookouts.
	/// </summary>
	private bool callReinforcements;
	
	/// <summary>
	/// Only these three entities can raise the alarm.
	/// </summary>
	private List<CombatEntity> EnemyLookouts = new List<CombatEntity>();


	TreeCamera m_camera;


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
		// Kills required on Medium.
		return 12;
	}

	protected override float DelayMissionCompleteTime()
	{
		return 2.0f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		m_camera =m_combatController.CombatCamera;

		EnemyLookouts.Add( DeployEnemy( new EnemyConfig() { CharID = "EnemyArcherMedium", PathName = "_DMStealth_Patrol1" } ) );
		EnemyLookouts.Add( DeployEnemy( new EnemyConfig() { CharID = "EnemyArcherMedium", PathName = "_DMStealth_Lookout1" } ) );
		EnemyLookouts.Add( DeployEnemy( new EnemyConfig() { CharID = "EnemyArcherMedium", PathName = "Sentry7" } ) );

		// Each barrel is five levels above the mission's enemy level.
		DeployEnemy( new EnemyConfig() { CharID = "BombBarrel", PathName = "_DMStealth_BombBarrel01", EnemyLevel = GetMission().GetEnemyLevel() + 5 } );
		DeployEnemy( new EnemyConfig() { CharID = "BombBarrel", PathName = "_DMStealth_BombBarrel02", EnemyLevel = GetMission().GetEnemyLevel() + 5 } );
		DeployEnemy( new EnemyConfig() { CharID = "BombBarrel", PathName = "_DMStealth_BombBarrel03", EnemyLevel = GetMission().GetEnemyLevel() + 5 } );
		DeployEnemy( new EnemyConfig() { CharID = "BombBarrel", PathName = "_DMStealth_BombBarrel04", EnemyLevel = GetMission().GetEnemyLevel() + 5 } );


		CreateSpawner( new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DMStealth_Sentry1", EnemyNumber = 3 } );
		CreateSpawner( new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DMStealth_Sentry2", EnemyNumber = 3 } );
		CreateSpawner( new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DMStealth_Sentry3", EnemyNumber = 3 } );

		foreach ( CombatEntity lookout in EnemyLookouts )
		{
			// Every lookout gets the same -0.25 movement stat bonus.
			lookout.CurrentData.AddStatBonus( StatType.Movement, -0.25f );
		}
	}
	
	protected override void OnPlayerDeployed()
	{

		StartCoroutine( IntroCutscene() );
	}
	
	/// <summary>
	/// Keeps the cutscene stage pushed for the whole camera tour with the HUD disabled. It then
	/// shows the objectives with the current page index and page count, and pops the stage two
	/// seconds later.
	/// </summary>
	IEnumerator IntroCutscene()
	{
		m_combatController.PushStage( BattleStage.CUTSCENE );
		MonoSingleton<App>.Instance.GameTimer.Pause( false );
		PlayerHUD.Instance.DisableHUD();
		
		m_camera.PointTo( m_currentPage.GetPathByName("_DMStealth_BombBarrel01").transform.position, false, true, 1f );
		
		yield return new WaitForSeconds( 1 );
		
		MonoSingleton<App>.Instance.GameTimer.Pause( false );
		PlayerHUD.Instance.OnGamePause( false );
		yield return base.StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_MISSION_DYNAMIC_STEALTH_DIALOGUE1" ), GetAliveHeroName() ) );
		MonoSingleton<App>.Instance.GameTimer.Pause( false );
		
		m_camera.PointTo( m_currentPage.GetPathByName("_DMStealth_Lookout1").transform.position, false, true, 2f );
		yield return new WaitForSeconds( 2 );

		yield return base.StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_MISSION_DYNAMIC_STEALTH_DIALOGUE2" ), GetAliveHeroName() ) );
		MonoSingleton<App>.Instance.GameTimer.Pause( false );

		// Aims at the page's starting z limit, pulled back by half the camera's vertical size.
		m_camera.PointTo( new Vector3( 0, 0, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize() ), false, true, 1f );
		
		yield return new WaitForSeconds( 1 );
		
		PlayerHUD.Instance.ShowMissionObjectives( GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages );
		
		yield return new WaitForSeconds( 2 );
		
		m_combatController.PopStage();
	}


	public override void OnEntityEntered( CombatEntity entity, string collider )
	{
		base.OnEntityEntered( entity, collider );

		// Only a lookout entering _DMStealth raises the alarm, and only the first time.
		if ( !callReinforcements && EnemyLookouts.Contains( entity ) && collider == "_DMStealth" )
		{
			callReinforcements = true;

			// That lookout is then sent back onto its patrol path.
			entity.GoAndFollowPath( Page.GetPathByName( "_DMStealth_Patrol1" ), false, false );

			SetAllPlayerGroupsVisible(true);
		}
	}

	protected virtual void Update()
	{
		if ( !callReinforcements )
		{
			foreach ( CombatEntity entity in EnemyLookouts )
			{
				// A lookout that is attacking or engaging gets an alert mark and runs toward the
				// warning path. This repeats every frame while it stays in that state, until the
				// alarm flag is set.
				if ( entity.CurrentState == CombatState.Attacking || entity.CurrentState == CombatState.Engaging )
				{
					entity.CreateParticleOnCharacterAttach( "CombatAlertedMark_2", BodyPart.Face );

					entity.GoAndFollowPath( Page.GetPathByName( "_DMStealth_Warn" ), false, true );
					entity.IsRunning = true;
				}
			}
		}
	}
}
