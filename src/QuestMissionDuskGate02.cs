/*
 * Runs a two-phase mission in which heroes collect six barrels and then crank a cart. OnEntityUsed
 * adds use time to each barrel's percentage, and removes a barrel once it reaches 100. When the
 * last barrel goes, the towers are destroyed, the spawners stop and Cutscene01 sends an allied
 * cart with a rebel to a waypoint. OnFinalWaypointReached then sets m_cartInPlace, which switches
 * OnEntityUsed to cranking the replacement cart. When the crank fills, FinalCutscene swaps in the
 * bomb cart and completes the mission. Patrol groups respawn while m_cart is still null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestMissionDuskGate02 : EmptyMission
{
	private TreeCamera m_camera;
	/// <summary>
	/// Its Count is the collection target, used both in the progress text and in the end-of-phase
	/// check in OnEntityUsed.
	/// </summary>
	private List<CombatEntity> Barrels = new List<CombatEntity>();
	/// <summary>
	/// Progress of each barrel on a 0 to 100 scale, keyed by the barrel entity.
	/// </summary>
	private Dictionary<CombatEntity, float> BarrelPercentage = new Dictionary<CombatEntity, float>();
	private float m_shownPercentage = 0.0f;
	/// <summary>
	/// Percentage points gained per second of use. At 200, half a second of use in total fills a
	/// barrel or the cart.
	/// </summary>
	private float m_useSpeed = 200.0f;
	private int m_barrelsCollected = 0;

	private CombatEntity m_cart = null;
	/// <summary>
	/// Set once, by OnFinalWaypointReached. It changes what OnEntityUsed does and releases the wait
	/// in CartInPlace.
	/// </summary>
	private bool m_cartInPlace = false;
	private float m_cartPercentage = 0.0f;

	private CombatEntity m_rebel01  = null;

	/// <summary>
	/// Ids from CreateSpawner, or -1 before setup. OnGroupDestroyed matches a destroyed group
	/// against them and stores the id of the group that replaces it.
	/// </summary>
	private int m_enemySpawner01 = -1;
	private int m_enemySpawner02 = -1;
	private int m_enemySpawner03 = -1;

	/// <summary>
	/// Set to null in OnEntityDestroyed, so the end-of-phase step damages only towers that are
	/// still standing.
	/// </summary>
	private CombatEntity m_tower01  = null;
	private CombatEntity m_tower02  = null;


	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}

	protected override string	GetAreaProgress()
	{
		// Before the cart arrives, the text ends in a count such as ": 2/6" when two of six
		// barrels are collected.
		if ( m_cartInPlace)
		{
			return StringLocalisation.Localise("STRING_QUEST31_PAGE2_OBJECTIVE_01");
		}

		return string.Format( StringLocalisation.Localise("STRING_MISSIONTYPE_COLLECT"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_BOMB_BARRELS")) + ": " + string.Format("{0}/{1}", m_barrelsCollected, Barrels.Count);
	}	

	protected override string GetMissionObjectivesDescription()
	{
		return string.Format( StringLocalisation.Localise("STRING_MISIONDESCRIPTION_COLLECT"), Barrels.Count, StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_BOMB_BARRELS") );
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_camera = m_combatController.CombatCamera;

		Barrels.Add( DeployEnemy( new EnemyConfig{CharID = "UseBombBarrel", PathName = "_QBarrel1" } ) );
		Barrels.Add( DeployEnemy( new EnemyConfig{CharID = "UseBombBarrel", PathName = "_QBarrel2" } ) );
		Barrels.Add( DeployEnemy( new EnemyConfig{CharID = "UseBombBarrel", PathName = "_QBarrel3" } ) );
		Barrels.Add( DeployEnemy( new EnemyConfig{CharID = "UseBombBarrel", PathName = "_QBarrel4" } ) );
		Barrels.Add( DeployEnemy( new EnemyConfig{CharID = "UseBombBarrel", PathName = "_QBarrel5" } ) );
		Barrels.Add( DeployEnemy( new EnemyConfig{CharID = "UseBombBarrel", PathName = "_QBarrel6" } ) );
		foreach (CombatEntity barrel in Barrels)
		{
			// Every barrel starts at 0, so OnEntityUsed can index the dictionary directly.
			BarrelPercentage.Add(barrel, 0.0f);
			AddMarker( barrel, StringLocalisation.Localise("STRING_TAP_TO_COLLECT"), Vector3.zero, ObjectiveType.UseObject, true);
		}

		// The three patrol groups are kept by id so they can be respawned. The sentry groups
		// further down are not tracked.
		m_enemySpawner01 = CreateSpawner( new SpawnConfig{EnemyGroupName="BannermanDefenceWithSwordsmen2", PathName="_QPatrol1_0", EnemyNumber = 3 } );
		m_enemySpawner02 = CreateSpawner( new SpawnConfig{EnemyGroupName="ArchersBasic2" , PathName = "_QPatrol2_0" , EnemyNumber = 2 } );
		m_enemySpawner03 = CreateSpawner( new SpawnConfig{EnemyGroupName="ArchersBasic2" , PathName = "_QPatrol3_0" , EnemyNumber = 2 } );

		// -- Towers:
		m_tower01 = DeployEnemy( new EnemyConfig{CharID = "AlchemistTowerEasy", PathName="ObjectLarge3" } );
		m_tower02 = DeployEnemy( new EnemyConfig{CharID = "AlchemistTowerEasy", PathName="ObjectLarge5" } );

		// -- Enemies at the end:
		CreateSpawner( new SpawnConfig{EnemyGroupName="HeavySwordsmenBasic3" , PathName = "Sentry10" , EnemyNumber = 1 } );
		CreateSpawner( new SpawnConfig{EnemyGroupName="SwordsmenBasic3" , PathName = "Sentry8" , EnemyNumber = 1 } );
		CreateSpawner( new SpawnConfig{EnemyGroupName="SwordsmenBasic3" , PathName = "Sentry9" , EnemyNumber = 1 } );
		CreateSpawner( new SpawnConfig{EnemyGroupName="HeavySwordsmenBasic3" , PathName = "Sentry5" , EnemyNumber = 1 } );

		// -- The Turkish Invasion signs up for this mission yet hasn't any enemy at all. This object decreases the crazines of your heroes.
		if ( !TurkInMission() )
			DeployEnemy( new EnemyConfig{CharID = "HealthBox", PathName="ObjectLarge4" } );
	}

	protected override void	OnPlayerDeployed()
	{
		StartCoroutine(IntroCutscene());
	}


	IEnumerator	IntroCutscene()
	{
		// PushStage and the closing PopStage bracket the scripted sequence. Cutscene01 and
		// FinalCutscene follow the same pattern.
		m_combatController.PushStage(BattleStage.CUTSCENE);
		App.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST31_PAGE2_INTRO_01"), GetAliveHeroName()));

		// Show objectives at start of mission.
		PlayerHUD.Instance.ShowMissionObjectives( GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages );
		// Leaves the objectives on screen for two seconds before the stage is popped.
		yield return new WaitForSeconds(2.0f);
		m_combatController.PopStage();
	}	


	/// <summary>
	/// Takes the seconds of use since the previous call. While m_cartInPlace is false, entity must
	/// be a barrel, because BarrelPercentage is indexed without a check. Example: at 0.05 seconds
	/// per call each call adds 10, so the tenth call reaches 100.
	/// </summary>
	public override void OnEntityUsed(CombatEntity entity, float seconds)
	{
		m_shownPercentage = 0;
		if (!m_cartInPlace)
		{
			// A barrel at 100 or more has already been collected and gains nothing more.
			if (BarrelPercentage[entity] < 100.0f)
			{
				BarrelPercentage[entity] += seconds * m_useSpeed;
				if (BarrelPercentage[entity] > m_shownPercentage)
					m_shownPercentage = BarrelPercentage[entity];

				// On completion, each group member still using an object is reset to Idle, so none
				// keeps using the barrel that is vanishing.
				if ( BarrelPercentage[entity] >= 100.0f )
				{
					// Remove state from all in the group:
					List<CombatEntity> members = entity.User.CombatGroup.GetMembers();
					foreach (CombatEntity MyMember in members)
					{
						if ( MyMember.HasStateOnStack( CombatState.UseObject ) )
						{
							MyMember.ClearStates();
							MyMember.StartOrRestartDefault( CombatState.Idle );
						}
					}
					m_barrelsCollected++;
					CombatController.GetInstance().CreateEffect("Vanishing_02" ,entity.transform.position);
					// The barrel leaves combat and is queued for deletion, but its entry stays in
					// BarrelPercentage.
					m_combatController.DisableForCombat(entity);
					m_combatController.RegisterForDelete(entity);
					if ( m_barrelsCollected >= Barrels.Count )
					{
						// Damage of twice the tower's max health, with the tower as its own
						// source, brings down each tower that remains.
						if ( m_tower01 )
							m_tower01.InflictDamage(m_tower01.CurrentData.MaxHealth * 2, m_tower01, false);
						if ( m_tower02 )
							m_tower02.InflictDamage(m_tower02.CurrentData.MaxHealth * 2, m_tower02, false);

						StopAllSpawners();  // Stop the defenders respawning.
						m_combatController.ForceAllPlayerEnemiesToRetreat(); // Stop waiting for the towers to die if the barrels are all picked up.
						StartCoroutine(Cutscene01());
					}
				}
			}
		}
		else
		{
			// Cart progress is a single total that builds over every call, whichever entity is
			// passed in.
			m_cartPercentage += seconds * m_useSpeed;
			m_shownPercentage = m_cartPercentage;
			if ( m_cartPercentage >= 100.0f )
			{
				// Remove state from all in the group:
				List<CombatEntity> members = entity.User.CombatGroup.GetMembers();
				foreach (CombatEntity MyMember in members)
				{
					if ( MyMember.HasStateOnStack( CombatState.UseObject ) )
					{
						MyMember.ClearStates();
						MyMember.StartOrRestartDefault( CombatState.Idle );
					}
				}
				StartCoroutine(FinalCutscene());
			}
		}
	}
	
	/// <summary>
	/// Deploys an allied cart with the rebel attached, pans the camera, plays the dialogue, and
	/// then waits for the cart to arrive before swapping it for a cart the heroes can use.
	/// </summary>
	IEnumerator Cutscene01()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		App.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();

		// Spawn cart and cart driver here as unkillable:
		m_cart = DeployEnemy( new EnemyConfig{CharID = "EmptyCart", PathName="_QCart1", Alliance = CombatAlliance.Ally, Behaviour = CombatBehaviour.Basic }  );
		m_rebel01 = DeployEnemy( new EnemyConfig{CharID = "RebelSwordsmanMedium", PathName="_QCart1", Alliance = CombatAlliance.Ally, Behaviour = CombatBehaviour.Basic }  );

		AttachEntity(m_cart, m_rebel01, false);
		// Adds a movement bonus to the cart so it reaches its waypoint sooner.
		m_cart.CurrentData.AddStatBonus( StatType.Movement, 1.0f );  // Speeds things up.

		// Aims the camera half its vertical size beyond the page's far Z limit, over 1.5 seconds.
		// The wait below lasts the same time.
		m_camera.PointTo(new Vector3( 0.0f , 0.0f, m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()) , false, true , 1.5f);
		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST31_PAGE2_CUTSCENE1_01"), StringLocalisation.Localise("STRING_REBEL"), "ui_portrait_rebel"));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST31_PAGE2_CUTSCENE1_02"), GetAliveHeroName()));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST31_PAGE2_CUTSCENE1_03"), StringLocalisation.Localise("STRING_REBEL"), "ui_portrait_rebel"));

		// CartInPlace checks once per frame until OnFinalWaypointReached sets the flag.
		yield return StartCoroutine(CartInPlace());		// Wait until cart is in position!
		m_cart.DetachEntity(  );
		m_rebel01.Pop();
		m_combatController.DisableForCombat(m_cart);
		m_combatController.RegisterForDelete(m_cart);

		// m_cart now points to the usable cart. Because m_cartInPlace is already true,
		// OnEntityUsed treats any use as cranking.
		m_cart = DeployEnemy ( new EnemyConfig{CharID = "UseEmptyCart" , PathName="_QCart2" } );
		AddMarker( m_cart, StringLocalisation.Localise("STRING_CRANK_TAP_TO_USE"), Vector3.zero, ObjectiveType.UseObject, true);

		m_combatController.PopStage();
	}
	
	IEnumerator CartInPlace()
	{
		while(!m_cartInPlace)
		{
			yield return null;
		}
	}

	public override void OnFinalWaypointReached( CombatEntity entity )
	{
		// Only the arrival of the driven cart counts, and the flag never goes back to false.
		if ( entity == m_cart && !m_cartInPlace)
			m_cartInPlace = true;
	}
	
	IEnumerator FinalCutscene()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		App.Instance.GameTimer.Pause(false);

		// Move it up:
		m_cart.gameObject.GetComponent<NavMeshObstacle>().carving = false;	// Disable obstacle temporarily!
		// A tenth of a second passes between turning carving off and swapping the cart.
		yield return new WaitForSeconds(0.1f);
        // The vanishing effect is placed 10 units above the cart.
        Vector3 newPos = new Vector3(m_cart.transform.position.x, m_cart.transform.position.y + 10f, m_cart.transform.position.z);
		CombatController.GetInstance().CreateEffect("Vanishing_02" ,newPos);
		CombatEntity m_newCart = DeployEnemy ( new EnemyConfig{CharID = "BombCart" , PathName="_QCart3" , Alliance = CombatAlliance.Ally, Behaviour = CombatBehaviour.Basic } );
		m_combatController.DisableForCombat(m_cart);
		m_combatController.RegisterForDelete(m_cart);
		// The same rebel from Cutscene01 is attached to the bomb cart.
		AttachEntity(m_newCart, m_rebel01, false);

		m_combatController.PopStage();
		// The mission completes right after the stage is popped, without waiting for the bomb cart
		// to move.
		TriggerMissionComplete();
	}

	protected virtual void Update() 
	{
		// Each frame, the shown percentage goes back to 0 if no barrel has a user. Use of the cart
		// is not checked here.
		if (!BarrelsBeingUsed ())
		{
			m_shownPercentage = 0;
		}
	}

	private void SpawnNewCart()
	{
		m_cart = DeployEnemy(new EnemyConfig{CharID = "BombCart", PathName = "_QCart2", Alliance = CombatAlliance.Ally, Behaviour = CombatBehaviour.Basic});
	}

	/// <summary>
	/// Returns true if any barrel has a non-null User. The loop scans every barrel even after a
	/// match.
	/// </summary>
	private bool BarrelsBeingUsed()
	{
		bool result = false;

		foreach(CombatEntity barrel in Barrels)
		{
			if (barrel.User != null)
			{
				result = true;
			}
		}

		return result;
	}

	public override void OnGroupDestroyed( int spawnerID, int fledMembers )
	{
		// m_cart stays null until Cutscene01 deploys the cart, so patrols respawn only during the
		// barrel phase.
		if ( !m_cart )	// Group battling the barrels has been killed.
		{
			if ( spawnerID == m_enemySpawner01)
			{
				// Each replacement uses the patrol's _1 path. The delay is 10 seconds for the
				// bannerman group and 20 seconds for the archers.
				m_enemySpawner01 = CreateSpawner( new SpawnConfig{EnemyGroupName="BannermanDefenceWithSwordsmen2", PathName="_QPatrol1_1", EnemyNumber = 3, InitialDelay = 10.0f } );							
			}
			if ( spawnerID == m_enemySpawner02)
			{
				m_enemySpawner02 = CreateSpawner( new SpawnConfig{EnemyGroupName="ArchersBasic2" , PathName = "_QPatrol2_1" , EnemyNumber = 2, InitialDelay = 20.0f } );							
			}
			if ( spawnerID == m_enemySpawner03)
			{
				m_enemySpawner03 = CreateSpawner( new SpawnConfig{EnemyGroupName="ArchersBasic2" , PathName = "_QPatrol3_1" , EnemyNumber = 2, InitialDelay = 20.0f } );							
			}
		}
	}

	public override void OnEntityDestroyed( CombatEntity entity )
	{
		if ( entity == m_tower01 )
			m_tower01 = null;
		if ( entity == m_tower02 )
			m_tower02 = null;
	}
}
