/*
 * Scripts a gate mission in which the player works a crank while a metal gate slides along z, and
 * the mission completes once progress reaches 100. Setup deploys the gate, crank, bomb barrel,
 * loot box and enemy groups, and records the gate's start position and its per-percent step. On
 * deployment the intro dialogue plays while the gate guards stay frozen until a player unit
 * reaches _QTrigger2. The first crank use reveals the player groups and starts a timed battle.
 * Full progress removes the gate's navmesh obstacle and runs an outro that stops the spawners,
 * forces enemies to retreat, hides the allies and triggers completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionBrightstoneCastle01 : EmptyMission {
	private TreeCamera m_camera;
	
	/// <summary>
	/// Crank progress from 0 to 100; OnEntityUsed raises it and clamps it at 100.
	/// </summary>
	private float percentageComplete;
	
	private CombatEntity m_gate;
	/// <summary>
	/// Kept so that Update can reassign this material to the gate graphic every frame.
	/// </summary>
	private Material m_gateMaterial;

	// Gate downwards
	private Transform m_gateGraphic;
	private Vector3 gate_start;
	private Vector3 gate_end;
	/// <summary>
	/// Distance along z that the gate moves for each percent of progress.
	/// </summary>
	private float gate_inc;


	/// <summary>
	/// Holds the starting archers, whose movement is switched off on deployment.
	/// </summary>
	private int startingArchers = -1;
	
	/// <summary>
	/// Each stays -1 until its trigger creates the spawner, so each trigger spawns at most once.
	/// </summary>
	private int m_enemySpawner01 = -1;
	private int m_enemySpawner02 = -1;
	
	/// <summary>
	/// Guard groups held without sight or movement from deployment until _QTrigger2 is entered.
	/// </summary>
	private List<int> GateEnemySpawners = new List<int>();


	public override bool FadeTransition() {
		return true;
	}

	#region ScriptableMission inherited methods

	
	protected override string GetAreaProgress() {
		// The cast truncates, so a progress of 99.9 shows as 99%.
		return StringLocalisation.Localise("STRING_MISSIONTYPE_USEOBJECT_GATE_DESC") + ": " + (int) percentageComplete + "%";
	}

	protected override string GetMissionObjectivesDescription() {
		return string.Format( StringLocalisation.Localise("STRING_MISSIONTYPE_USEOBJECT_GATE_DESC") );
	}

	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective() {
		return ScriptableMission.SecondaryObjType.HeroSurvive;
	}
	
	protected override List<string> GetSecondaryObjectiveCharList() {
		return null;
	}

	protected override void OnMissionSetup() {
		base.OnMissionSetup ();
		
		// Get the camera
		m_camera = m_combatController.CombatCamera;

		// Deploy the Gate
		m_gate = DeployEnemy( new EnemyConfig {
				CharID = "MetalGate",
				PathName = "_QGate"
			} );
		m_gate.TapDisabled = true;
		// End points for the gate closing up
		gate_start = new Vector3( m_gate.transform.position.x, m_gate.transform.position.y, m_gate.transform.position.z );
		// Only z differs from the start, so the gate moves in a straight line along z to 3073.
		gate_end = new Vector3(m_gate.transform.position.x, m_gate.transform.position.y, 3073.0f);

		// Example: with the gate at z 2973, gate_inc is (3073 - 2973) / 100 = 1, so at 50 percent
		// the gate sits at z 3023 and at 100 percent it reaches gate_end.
		gate_inc = (gate_end.z - m_gate.transform.position.z)/100.0f;
			
		foreach(Transform child in m_gate.gameObject.transform) {
			
			if( child.name == "Graphics"){
				m_gateGraphic = child.transform;
				// Move the graphic lower to hide parts of the closing gate
				m_gateGraphic.position = new Vector3(m_gate.transform.position.x, m_gate.transform.position.y - 250.0f, m_gate.transform.position.z);
				m_gateMaterial = m_gateGraphic.renderer.material;
			}
		}

		// Deploy the Object
		DeployEnemy( new EnemyConfig {
				CharID = "ObjectCrank",
				PathName = "ObjectSmall1"
			} );
		
		// Deploy enemies
		startingArchers = CreateSpawner( new SpawnConfig {
			EnemyGroupName = "ArchersBasic1",
			PathName = "Sentry11",
			EnemyNumber = 2
		} );

		GateEnemySpawners.Add(
			CreateSpawner( new SpawnConfig {
				EnemyGroupName = "SwordsmenBasic3",
				PathName = "_QSentry1",
				EnemyNumber = 2
			} ) );
		GateEnemySpawners.Add(
			CreateSpawner( new SpawnConfig {
				EnemyGroupName = "SwordsmenBasic3",
				PathName = "_QSentry2",
				EnemyNumber = 2
			} ) );

		CreateSpawner( new SpawnConfig {
				EnemyGroupName = "SwordsmenBasic1",
				PathName = "Patrol3r",
				EnemyNumber = 4
			} );
		CreateSpawner( new SpawnConfig {
				EnemyGroupName = "BannermanDefenceWithSwordsmen2",
				PathName = "_QPatrol1",
				EnemyNumber = 3
		} );

		// Spawn the campfire
		SpawnNavmeshObstacle( MonoSingleton<CombatLoader>.Instance.GetPrefab( ECombatAsset.Campfire ),
		                      "Campfire" , 1);
		
		CreateSpawner( new SpawnConfig {
				EnemyGroupName = "HeavySwordsmenBasic2",
				PathName = "Sentry1",
				EnemyNumber = 1
			} );
		CreateSpawner( new SpawnConfig {
				EnemyGroupName = "HeavySwordsmenBasic2",
				PathName = "Sentry2",
				EnemyNumber = 1
			} );
		CreateSpawner( new SpawnConfig {
				EnemyGroupName = "ArchersBasic1",
				PathName = "Sentry3",
				EnemyNumber = 1
			} );
		CreateSpawner( new SpawnConfig {
				EnemyGroupName = "ArchersBasic1",
				PathName = "Sentry4",
				EnemyNumber = 1
			} );

		// Boost damage from barrel
		CombatEntity barrel = DeployEnemy( new EnemyConfig {
			CharID = "BombBarrel",
			PathName = "_QBombBarrel1"
		} );
		barrel.CurrentData.AddStatBonus(StatType.Damage, 3.0f);

		// Deploy objectives
		DeployEnemy( new EnemyConfig {
				CharID = "LootBox",
				PathName = "ObjectLarge6"
			} );
	}

	protected override void OnPlayerDeployed() {
		base.OnPlayerDeployed();
		StartCoroutine(IntroCutscene());
		
		// These guards lose both sight and movement until _QTrigger2 restores them; the starting
		// archers lose only movement, and this class never restores it.
		foreach(int group in GateEnemySpawners) {
			foreach( CombatEntity enemy in GetAllEntitiesFromSpawner(group) ) {
				enemy.ActivateSight( false );
				enemy.AllowMovement( false );
			}
		}
		foreach( CombatEntity enemy in GetAllEntitiesFromSpawner(startingArchers) ) {
			enemy.AllowMovement( false );
		}
		
	}

	public override void OnEntityUsed(CombatEntity entity, float seconds)
	{
		// Only if the gate is not completed
		if(percentageComplete < 100) {
			// Progress is still exactly 0 only before the first use advances it, so the fight and
			// the group visibility start on that first use.
			if(percentageComplete == 0) {
				// make all ally groups visible
				SetAllPlayerGroupsVisible(true);
				// one time spawn of enemy groups defending
				SpawnFight();
			}
			// Boost a bit the conquer rate
			percentageComplete += (1.7f * MonoSingleton<App>.Instance.GameTimer.GetDeltaTime());

			// Conquer Gate completed
			if(percentageComplete >= 100) {
				// Clamps any overshoot so that the gate stops exactly at gate_end.
				percentageComplete = 100;
				// Switching off carving and the obstacle lets units path through the open gate.
				m_gate.gameObject.GetComponent<NavMeshObstacle>().carving = false;
				m_gate.gameObject.GetComponent<NavMeshObstacle>().enabled = false;

				StartCoroutine(OutroCutscene());

			}
			// Update the gate closing
			m_gate.transform.position = new Vector3(gate_start.x, gate_start.y, gate_start.z + percentageComplete * gate_inc);

		
		}
		
	}

	// Keep the gate graphic material
	protected virtual void Update () {
		// Reassigns the kept material every frame, so the gate graphic keeps using that instance.
		m_gateGraphic.renderer.material = m_gateMaterial;
	}

	public override void OnEntityEntered( CombatEntity entity, string collider ) {
		// Only Ally units are taken in account
		if ( entity.IsPlayerControllable ) {

			if ( collider == "_QTrigger1" && m_enemySpawner01 == -1) {
				m_enemySpawner01 = CreateSpawner( new SpawnConfig {
						EnemyGroupName = "SwordsmenBasic2",
						PathName = "Bush4v",
						EnemyNumber = 3
					} );
			}
			// Entering _QTrigger2 also releases the gate guards frozen in OnPlayerDeployed, once
			// together with its spawner.
			if ( collider == "_QTrigger2" && m_enemySpawner02 == -1) {
				m_enemySpawner02 = CreateSpawner( new SpawnConfig {
						EnemyGroupName = "SwordsmenWithHeavy2",
						PathName = "Bush2",
						EnemyNumber = 3,
						IsRunning = true 
					} );

				// Activate the stationary enemies
				foreach(int group in GateEnemySpawners) {
					foreach( CombatEntity enemy in GetAllEntitiesFromSpawner(group) ) {
						enemy.ActivateSight( true );
						enemy.AllowMovement( true );
					}
				}
			}
		}
	}

	#endregion

	IEnumerator IntroCutscene() {
		
		m_combatController.PushStage( BattleStage.CUTSCENE );
		
		MonoSingleton<App>.Instance.GameTimer.Pause( false );
		PlayerHUD.Instance.DisableHUD();
		PlayerHUD.Instance.OnGamePause(false);
		
		yield return StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_QUEST35_PAGE1_INTRO_01" ), "Robin" ) );
		
		yield return StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_QUEST35_PAGE1_INTRO_02" ), "Robin" ) );
		yield return StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_QUEST35_PAGE1_INTRO_03" ), "Emelia" ) );
		yield return StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_QUEST35_PAGE1_INTRO_04" ), "Sara" ) );
		yield return StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_QUEST35_PAGE1_INTRO_05" ), "Robin" ) );

		MonoSingleton<App>.Instance.GameTimer.Pause(false);

		// This patrol is created only after all five dialogue lines have finished.
		CreateSpawner( new SpawnConfig {
			EnemyGroupName = "SwordsmenBasic1",
			PathName = "_QPatrol0",
			EnemyNumber = 3
		} );

		m_combatController.PopStage();

	}

	IEnumerator OutroCutscene() {
		// Clear the encounter
		m_combatController.PushStage( BattleStage.CUTSCENE );
		
		MonoSingleton<App>.Instance.GameTimer.Pause( false );
		PlayerHUD.Instance.DisableHUD();
		PlayerHUD.Instance.OnGamePause( false );
		
		StopAllSpawners();
		// Force to idle all units everywhere
		List<CombatEntity> adjustments = new List<CombatEntity>();
		m_combatController.ForceAllToIdle(adjustments);

		// Remove the entire upper group, they'll retreat
		m_combatController.ForceAllPlayerEnemiesToRetreat();

		// Aims the camera past the end of the page by half its vertical size, panning over one
		// second.
		m_camera.PointTo( new Vector3( 0, 0, (m_currentPage.LimitZEnd ) + m_camera.GetVerticalHalfSize()),
		                 false, true, 1f );
		
		yield return StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_QUEST35_PAGE1_OUTRO_01" ), "Robin" ) );
		
		MonoSingleton<App>.Instance.GameTimer.Pause( false );
		m_combatController.PopStage();
		
		// Undoes the visibility switched on by the first crank use, and clears AlwaysVisible on
		// each active ally, such as the allied groups SpawnFight created with AlwaysVisible set.
		SetAllPlayerGroupsVisible(false);
		List<CombatEntity> entities = m_combatController.GetActiveEntities(CombatAlliance.Ally);
		foreach(CombatEntity entity in entities) {
			entity.AlwaysVisible = false;
		}
		
		// Completion is triggered only after the dialogue and the visibility reset.
		TriggerMissionComplete();
	}

	private void SpawnFight() {
		// Spawn group one and two, after the first group has moved to the upper gates, respawn again
		float delay = 0.0f;
		float spawnDelay = 20.0f;// Until the challenge finishes (min 1 group)
		int totalGroups = 3;
		CreateSpawner( new SpawnConfig {
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Bush1",
			EnemyNumber = 5,
			AlwaysVisible = true,
			InitialDelay = delay,
			SpawnDelay = spawnDelay,
			TotalGroupsToSpawn = totalGroups
		} );
		// Allies spawn again soon
		delay = delay + 1.0f;
		CreateSpawner( new SpawnConfig {
			EnemyGroupName = "TribeSwordsmen1",
			PathName = "Bush1",
			PathReversed = true,
			EnemyNumber = 2,
			AlwaysVisible = true,
			Alliance = CombatAlliance.Ally,
			InitialDelay = delay,
			SpawnDelay = spawnDelay*2,
			TotalGroupsToSpawn = totalGroups
		} );
		
		delay = delay + 4.0f;
		CreateSpawner( new SpawnConfig {
			EnemyGroupName = "RebelArchers2",
			PathName = "Bush1",
			EnemyNumber = 2,
			AlwaysVisible = true,
			Alliance = CombatAlliance.Ally,
			InitialDelay = delay,
			SpawnDelay = spawnDelay*2,
			TotalGroupsToSpawn = totalGroups
		} );
		
		delay = delay + 1.0f;
		CreateSpawner( new SpawnConfig {
			EnemyGroupName = "BanditArchers1",
			PathName = "Bush4",
			EnemyNumber = 1,
			AlwaysVisible = true,
			Alliance = CombatAlliance.Enemy,
			InitialDelay = delay,
			SpawnDelay = spawnDelay,
			TotalGroupsToSpawn = totalGroups
		} );

		delay = delay + 4.0f;
		CreateSpawner( new SpawnConfig {
			EnemyGroupName = "AttackDogsWithHeavy2",
			PathName = "Bush1",
			PathReversed = true,
			EnemyNumber = 4,
			AlwaysVisible = true,
			InitialDelay = delay,
			SpawnDelay = spawnDelay,
			TotalGroupsToSpawn = totalGroups
		} );
	}
}
