/*
 * Runs a crank-the-gate mission: using the crank fills percentageComplete over 45 seconds of use
 * and slides the gate along z, and reaching 100 completes the mission at once. OnMissionSetup
 * deploys the crank, an allied passive gate, towers and sentries, captures the gate's start and
 * end positions, and picks the wave size from difficulty. OnPlayerDeployed hides the player groups
 * and plays an intro that pans the camera and then hands over to the objectives stage. When a
 * controllable unit first enters the gate trigger, StartDefence launches two enemy spawners sized
 * by that difficulty value.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
public class DynamicMissionSnowbourneGate : EmptyMission
{


	/// <summary>
	/// Together with the next override, leaves the camera pan and the objectives display to the
	/// Intro coroutine.
	/// </summary>
	public override bool ShouldPanCameraOnTransition()
	{
		return false;
	}

	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}

	protected override string GetMissionObjectivesDescription()
	{
		return String.Format( StringLocalisation.Localise( "STRING_MISSIONTYPE_USEOBJECT_GATE_DESC" ) );
	}

	/// <summary>
	/// Seconds of crank use needed to go from 0 to 100 percent; crankSpeed is derived from it.
	/// </summary>
	private float GetTotalUseTime()
	{
		return ( 45f );
	}

	protected override float DelayMissionCompleteTime()
	{
		return 0.0f;
	}

	float percentageComplete;
	float crankSpeed;
	/// <summary>
	/// Floors the value for display, so 99.9 shows as 99 until the gate is fully open.
	/// </summary>
	protected override string GetAreaProgress()
	{
		return StringLocalisation.Localise( "STRING_MISSIONTYPE_USEOBJECT_GATE_DESC" ) + ": " + Math.Floor( percentageComplete ) + "%";
	}

	/// <summary>
	/// Members per group in StartDefence; OnMissionSetup replaces this default with 2, 3 or 4 by
	/// difficulty.
	/// </summary>
	int enemyNo = 4;

	/// <summary>
	/// Latch that makes StartDefence run only once.
	/// </summary>
	bool DefenceStart;

	CombatEntity gate1;

	TreeCamera m_camera;

	Material m_gateMaterial;
	Transform m_gateGraphic;

	Vector3 gate_start;
	Vector3 gate_end;

	/// <summary>
	/// Gate travel along z for each percent of crank progress.
	/// </summary>
	float gate_inc;

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		m_camera = m_combatController.CombatCamera;

		// 100 / 45 gives about 2.22 percent per second of use.
		crankSpeed = 100 / GetTotalUseTime();

		EnemyConfig config = new EnemyConfig();

		config.CharID = "ObjectCrank";
		config.PathName = "ObjectLarge1";

		DeployEnemy( config );

		EnemyConfig gConfig = new EnemyConfig();
		gConfig.CharID = "MetalGate";
		gConfig.EnemyLevel = 20;
		gConfig.PathName = "_QuestGate";
		gConfig.Alliance = CombatAlliance.Ally;
		gConfig.Behaviour = CombatBehaviour.Passive;

		// The first node of the gate's path is edited before DeployEnemy is given the same path
		// name.
		CombatPath gateP = m_currentPage.GetPathByName( "_QuestGate" );
		gateP.nodes[ 0 ].pos.x = -0.4381981f;
		gateP.nodes[ 0 ].pos.z = 11924.03f;

		gate1 = DeployEnemy( gConfig );


		// Lowers the Graphics child 250 units below the gate and caches its material; Update
		// relies on this child having been found.
		foreach ( Transform child in gate1.gameObject.transform )
		{
			if ( child.name == "Graphics" )
			{
				m_gateGraphic = child;

				m_gateGraphic.position = new Vector3( gate1.transform.position.x, gate1.transform.position.y - 250, gate1.transform.position.z );

				m_gateMaterial = m_gateGraphic.GetComponent<Renderer>().material;
			}
		}

		gate_start = new Vector3( gate1.transform.position.x, gate1.transform.position.y, gate1.transform.position.z );
		gate_end = new Vector3( gate1.transform.position.x, gate1.transform.position.y, 12083 );

		// Spreads the z travel from the start to gate_end over 100 steps, so at 100 percent the
		// gate reaches gate_end.z.
		gate_inc = ( ( gate_end.z ) - ( gate1.transform.position.z ) ) / 100;
		m_camera.PointTo( gate1.transform.position, false, true, 1f );


		config = new EnemyConfig();

		config.CharID = "ArcheryTower";
		config.PathName = "ObjectLarge3";

		DeployEnemy( config );

		config = new EnemyConfig();
		config.CharID = "ArcheryTower";
		config.PathName = "ObjectLarge4";

		DeployEnemy( config );

		SpawnConfig sconfig = new SpawnConfig();
		sconfig.EnemyGroupBaseName = "SwordsmenBasic";
		sconfig.PathName = "Sentry12";
		sconfig.EnemyNumber = 1;
		sconfig.TotalGroupsToSpawn = 1;
		CreateSpawner( sconfig );

		sconfig = new SpawnConfig();
		sconfig.EnemyGroupBaseName = "SwordsmenBasic";
		sconfig.PathName = "Sentry13";
		sconfig.EnemyNumber = 1;
		sconfig.TotalGroupsToSpawn = 1;
		CreateSpawner( sconfig );

		sconfig = new SpawnConfig();
		sconfig.EnemyGroupBaseName = "SwordsmenBasic";
		sconfig.PathName = "Sentry8";
		sconfig.EnemyNumber = 1;
		sconfig.TotalGroupsToSpawn = 1;
		CreateSpawner( sconfig );

		sconfig = new SpawnConfig();
		sconfig.EnemyGroupBaseName = "AttackDogsWithHandler";
		sconfig.PathName = "Patrol1";
		sconfig.EnemyNumber = 4;
		sconfig.TotalGroupsToSpawn = 1;
		CreateSpawner( sconfig );

		SpawnNavmeshObstacle( MonoSingleton<CombatLoader>.Instance.GetPrefab( ECombatAsset.Campfire ), "Campfire", 1 );

		sconfig = new SpawnConfig();
		sconfig.EnemyGroupBaseName = "SwordsmenBasic";
		sconfig.PathName = "Sentry1";
		sconfig.EnemyNumber = 1;
		sconfig.TotalGroupsToSpawn = 1;
		CreateSpawner( sconfig );

		sconfig = new SpawnConfig();
		sconfig.EnemyGroupBaseName = "SwordsmenBasic";
		sconfig.PathName = "Sentry2";
		sconfig.EnemyNumber = 1;
		sconfig.TotalGroupsToSpawn = 1;
		CreateSpawner( sconfig );

		sconfig = new SpawnConfig();
		sconfig.EnemyGroupBaseName = "SwordsmenBasic";
		sconfig.PathName = "Sentry4";
		sconfig.EnemyNumber = 1;
		sconfig.TotalGroupsToSpawn = 1;
		CreateSpawner( sconfig );


		// Easy gives 2, Medium 3, and any other value 4.
		if ( GetMissionDifficulty() == (int)MissionDifficulty.Easy )
		{
			enemyNo = 2;
		}
		else if ( GetMissionDifficulty() == (int)MissionDifficulty.Medium )
		{
			enemyNo = 3;
		}
		else
		{
			enemyNo = 4;
		}
	}

	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();

		StartCoroutine( Intro() );

		// The player groups stay hidden from the start of this mission.
		SetAllPlayerGroupsVisible(false);
	}

	/// <summary>
	/// Holds the battle in the cutscene stage and pauses the game timer only while the hero's line
	/// is shown. It then pans to the bottom path and waits 2 seconds before queuing SHOWOBJECTIVES
	/// and popping the cutscene stage.
	/// </summary>
	IEnumerator Intro()
	{
		m_combatController.PushStage( BattleStage.CUTSCENE );
		MonoSingleton<App>.Instance.GameTimer.Pause( true );
		PlayerHUD.Instance.OnGamePause( false );

		yield return base.StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_DYNAMIC_SNOWBOURNE_GATE_HERO1" ), GetAliveHeroName() ) );

		MonoSingleton<App>.Instance.GameTimer.Pause( false );

		CombatPath wp = Page.GetPathByName( "_QuestScreenBottom" );

		m_camera.PointTo( wp.transform.position, false, true, 2f );

		yield return new WaitForSeconds( 2f );

		m_combatController.SetNextStage( BattleStage.SHOWOBJECTIVES );
		m_combatController.PopStage();
	}



	/// <summary>
	/// Progress grows by the game timer's frame delta, not by the seconds argument: at 2.22 percent
	/// per second, a 0.02 s frame adds about 0.044. Once progress passes 100 this block stops
	/// running, so TriggerMissionComplete fires once; the last step can overshoot 100 slightly.
	/// </summary>
	public override void OnEntityUsed( CombatEntity entity, float seconds )
	{
		if ( percentageComplete < 100 )
		{
			percentageComplete += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime() * crankSpeed;

			if ( percentageComplete >= 100 )
			{
				TriggerMissionComplete();
			}

			// The position is recomputed from gate_start on each call rather than moved step by
			// step, so it always matches the current percentage.
			gate1.transform.position = new Vector3( gate_start.x,
			                                       gate_start.y,
			                                       gate_start.z + ( percentageComplete * gate_inc ) );
		}
	}


	protected virtual void Update()
	{
		// Reapplies the cached material every frame.
		m_gateGraphic.renderer.material = m_gateMaterial;
	}

	/// <summary>
	/// Two spawners of three groups each, spawned ten seconds apart; the second uses the same path
	/// reversed and starts 15 seconds later.
	/// </summary>
	private void StartDefence()
	{
		SpawnConfig sconfig = new SpawnConfig();
		sconfig.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
		sconfig.PathName = "Bush1v";
		sconfig.EnemyNumber = enemyNo;
		sconfig.PathReversed = false;
		sconfig.TotalGroupsToSpawn = 3;
		sconfig.SpawnDelay = 10;
		CreateSpawner( sconfig );
		sconfig = new SpawnConfig();
		sconfig.EnemyGroupBaseName = "ArchersWithEscort";
		sconfig.PathName = "Bush1v";
		sconfig.EnemyNumber = enemyNo;
		sconfig.PathReversed = true;
		sconfig.TotalGroupsToSpawn = 3;
		sconfig.SpawnDelay = 10;
		sconfig.InitialDelay = 15;
		CreateSpawner( sconfig );
	}

	public override void OnEntityEntered( CombatEntity entity, string collider )
	{
		// Only the first player-controllable unit to reach the gate trigger starts the defence.
		if ( entity.IsPlayerControllable && collider == "_DM_SnowbourneGate_Trigger" && !DefenceStart )
		{
			DefenceStart = true;
			StartDefence();
		}
	}
}
