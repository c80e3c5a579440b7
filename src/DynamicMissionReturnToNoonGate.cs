/*
 * Runs a mission in which using an object slides a metal gate shut while enemy waves attack.
 * OnMissionSetup places sentries, a patrol, a campfire obstacle, the gate and a second object, and
 * records the gate's start and end positions. Each OnEntityUsed call raises percentageComplete and
 * moves the gate along z in proportion to it. Reaching 100 completes the mission. Update reads the
 * percentage each frame to launch and refill two reinforcement waves, and OnGroupDestroyed counts
 * destroyed groups per wave so Update knows when to refill.
 */
using UnityEngine;

public class DynamicMissionReturnToNoonGate : EmptyMission
{
	/// <summary>
	/// Spawner IDs returned by CreateSpawner for each wave. They stay -1 until SpawnWave1 or
	/// SpawnWave2 runs and are overwritten on every refill, so OnGroupDestroyed credits only the
	/// latest groups.
	/// </summary>
	private int m_enemy1 = -1;
	private int m_enemy2 = -1;
	private int m_enemy3 = -1;
	private int m_enemy4 = -1;
	private int m_enemy5 = -1;
	private int m_enemy6 = -1;
	private int m_enemy7 = -1;
	private int m_enemy8 = -1;
	private int m_enemy9 = -1;
	private int m_enemy10 = -1;
	private int m_enemy11 = -1;
	private int m_enemy12 = -1;
	private int m_enemy13 = -1;
	private int m_enemy14 = -1;
	private int m_enemy15 = -1;
	private int m_enemy16 = -1;

	private CombatEntity m_gate = null;

	private float percentageComplete = 0;
	float gate_inc = 0;
	Vector3 gate_start;
	Vector3 gate_end;

	private Material m_gateMaterial;
	private Transform m_gateGraphic;

	bool Reinforcements1Spawned = false;
	bool Reinforcements2Spawned = false;

	int Wave1_DeathCount = 0;
	int Wave2_DeathCount = 0;
	int Wave3_DeathCount = 0;
	int Wave4_DeathCount = 0;

	protected override string GetAreaProgress( )
	{
		return StringLocalisation.Localise( "STRING_MISSIONTYPE_USEOBJECT_GATE_DESC" ) + ": " + (int)percentageComplete + "%";
	}
	
	protected override string GetMissionObjectivesDescription()
	{
		return string.Format( StringLocalisation.Localise( "STRING_MISSIONTYPE_USEOBJECT_GATE_DESC" ) );
	}
	
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup( );
		
		CreateSpawner( new SpawnConfig(){ EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_NoonGateShut_Sentry1" } );
		CreateSpawner( new SpawnConfig(){ EnemyGroupBaseName = "ArchersBasic", PathName = "_DM_NoonGateShut_Sentry2" } );
		CreateSpawner( new SpawnConfig(){ EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_NoonGateShut_Sentry3" } );
		CreateSpawner( new SpawnConfig(){ EnemyGroupBaseName = "AlchemistBasic", PathName = "_DM_NoonGateShut_Sentry4" } );


		
		SpawnNavmeshObstacle( MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "_DM_NoonGateShut_Campfire", 1);
		
		CreateSpawner( new SpawnConfig(){ EnemyGroupBaseName = "SwordsmenWithHeavy", PathName = "Patrol4" ,EnemyNumber=3} );
		
		m_gate = DeployEnemy( new EnemyConfig(){ CharID = "MetalGate",PathName="_QGate"} );
		m_gate.TapDisabled = true;
		gate_start = new Vector3(m_gate.transform.position.x,m_gate.transform.position.y,m_gate.transform.position.z);
		gate_end = new Vector3 (m_gate.transform.position.x,m_gate.transform.position.y,5780);
		// gate_inc is one percent of the z travel. Example: a gate starting at z 5700 gives
		// (5780-5700)/100 = 0.8, so at 50% the gate sits at z 5740 and at 100% exactly at 5780.
		gate_inc = (gate_end.z-m_gate.transform.position.z)/100;
		//graphics transform for gate (child of gate)
		foreach ( Transform child in m_gate.gameObject.transform )
		{
			if (child.name=="Graphics")
			{
				m_gateGraphic = child.transform;
				// Drops the graphics child 250 units below the gate's own position.
				m_gateGraphic.position = new Vector3(m_gate.transform.position.x,m_gate.transform.position.y-250,m_gate.transform.position.z);
				m_gateMaterial = m_gateGraphic.renderer.material;
			}
		}
		
		DeployEnemy(new EnemyConfig() { CharID = "ObjectCrank", PathName = "ObjectSmall2" }) ;
		
	}
	
	public override void OnEntityUsed(CombatEntity entity, float seconds)
	{

		//close gate
		if (percentageComplete < 100)
		{
			// The step is a fixed 0.075 per call and does not depend on seconds, so closing from 0
			// takes about 1334 calls. The used entity is not checked.
			percentageComplete += 0.075f;
			if (percentageComplete >= 100)
			{
				percentageComplete = 100;
				// Stops the gate's obstacle from carving the navmesh once it is fully shut, before
				// the mission is flagged complete.
				m_gate.gameObject.GetComponent<NavMeshObstacle>().carving = false;
				TriggerMissionComplete();
			}
			m_gate.transform.position = new Vector3(gate_start.x,gate_start.y,gate_start.z+((float)percentageComplete)*gate_inc);//close gate
		}

	}

	protected virtual void Update()
	{
		// Reassigns the cached material every frame. This needs OnMissionSetup to have found a
		// child named Graphics.
		m_gateGraphic.renderer.material = m_gateMaterial;
		
		
		// Wave 1 starts once progress reaches 1% and wave 2 at 50%. The Spawned flags make each
		// first launch happen on a single frame.
		if ( percentageComplete >= 1 && Reinforcements1Spawned==false)
		{
			SpawnWave1();
			SetAllPlayerGroupsVisible(true);
			Reinforcements1Spawned = true;
		}
		
		// Refills wave 1 once four of its group destructions are counted, but only while progress
		// is at most 45%. Wave 2 refills the same way up to 95%. Resetting the count first gives
		// one refill per four losses.
		if (percentageComplete<=45 && Wave1_DeathCount >= 4)
		{
			Wave1_DeathCount=0;
			SpawnWave1();
			SetAllPlayerGroupsVisible(true);
		}
		
		if ( percentageComplete >= 50 && Reinforcements2Spawned==false)
		{
			SpawnWave2();
			SetAllPlayerGroupsVisible(true);
			Reinforcements2Spawned = true;
		}
		
		if (percentageComplete<=95 && Wave2_DeathCount >= 4)
		{
			Wave2_DeathCount=0;
			SpawnWave2();
			SetAllPlayerGroupsVisible(true);
		}
	}

	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		// Counts destroyed groups per wave by comparing the spawner ID with the IDs stored when
		// that wave was created.
		if (spawnerID == m_enemy1 || spawnerID == m_enemy2 || spawnerID == m_enemy3 || spawnerID == m_enemy4)
		{
			Wave1_DeathCount++;
		}
		if (spawnerID == m_enemy5 || spawnerID == m_enemy6 || spawnerID == m_enemy7 || spawnerID == m_enemy8)
		{
			Wave2_DeathCount++;
		}
		if (spawnerID == m_enemy9 || spawnerID == m_enemy10 || spawnerID == m_enemy11 || spawnerID == m_enemy12)
		{
			Wave3_DeathCount++;
		}
		if (spawnerID == m_enemy13 || spawnerID == m_enemy14 || spawnerID == m_enemy15 || spawnerID == m_enemy16)
		{
			Wave4_DeathCount++;
		}
		
	}
	
	void SpawnWave1()
	{
		// Two groups start at once and two after a 5 second delay, on paths Bush2 and Bush3 in
		// both directions.
		m_enemy1 = CreateSpawner( new SpawnConfig(){ EnemyGroupBaseName = "ArchersBasic", PathName = "Bush2" ,EnemyNumber=2} );
		m_enemy2 = CreateSpawner( new SpawnConfig(){ EnemyGroupBaseName = "SwordsmenBasic", PathName = "Bush3" ,PathReversed=true,EnemyNumber=3} );
		m_enemy3 = CreateSpawner( new SpawnConfig(){ EnemyGroupBaseName = "SwordsmenBasic", PathName = "Bush2", PathReversed=true ,EnemyNumber=3,InitialDelay=5f} );
		m_enemy4 = CreateSpawner( new SpawnConfig(){ EnemyGroupBaseName = "AlchemistBasic", PathName = "Bush3" ,EnemyNumber=1,InitialDelay=5f} );
	}
	
	void SpawnWave2()
	{
		m_enemy5 = CreateSpawner( new SpawnConfig(){ EnemyGroupBaseName = "AttackDogsWithHandler", PathName = "Bush2" ,EnemyNumber=4} );
		m_enemy6 = CreateSpawner( new SpawnConfig(){ EnemyGroupBaseName = "SwordsmenBasic", PathName = "Bush3" ,PathReversed=true,EnemyNumber=1} );
		m_enemy7 = CreateSpawner( new SpawnConfig(){ EnemyGroupBaseName = "HeavySwordsmenBasic", PathName = "Bush2", PathReversed=true ,EnemyNumber=3,InitialDelay=5f} );
		m_enemy8 = CreateSpawner( new SpawnConfig(){ EnemyGroupBaseName = "AlchemistBasic", PathName = "Bush3" ,EnemyNumber=1,InitialDelay=5f} );
	}
}
