/*
 * Runs a gate assault in which Emelia must survive. Setup registers the "Top" trigger volume and
 * deploys a reinforced gate, an archery tower and three spawners, plus a health box when Turk is
 * absent. Update starts phase two once the gate has taken damage and the HeavySwordsmenBasic2
 * patrol is gone. Phase two disables the volume, starts IntroCutscene, which switches the
 * objective text through my_check3, and schedules four waves on _Quest_Road1. Destroying the gate
 * leads to OutroCutscene, which completes the mission, and m_enemyRoad tracks whether phase two
 * has started.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestMissionCinderHavenChurch02 : KillEnemiesMission
{
	private bool my_check = false;
	private bool my_check2 = false;
	private bool my_check3 = false;
	/// <summary>
	/// Holds -1 at start, 1 when the gate dies before phase two, and 0 once phase two has started.
	/// </summary>
	private int m_enemyRoad = -1;

	private CombatEntity gate1;
	/// <summary>
	/// Base gate health, read in setup before any bonuses are added.
	/// </summary>
	private float gateHP = -1f;

	/// <summary>
	/// Holds -1 until setup stores the spawner ID; OnGroupDestroyed writes -10 once that group is
	/// gone, and Update tests for that value.
	/// </summary>
	private int PatrolSpawner01 = -1;

	private CombatEntity playerRobin = null;
	private CombatEntity playerLucius = null;
	private CombatEntity playerTurk = null;
	private CombatEntity playerEmelia = null;
	private CombatEntity playerSara = null;
	private UnityEngine.Collider m_collider;
	/// <summary>
	/// Chooses the branch in GetDistanceLeft; it starts true and nothing here changes it.
	/// </summary>
	protected bool CompleteWhenOneEnters =true;
	
	private bool my_robin = false;
	private bool my_lucius = false;
	private bool my_turk = false;
	private bool my_emelia = false;
	private bool my_sara = false;

	private List<string> m_Emelia = new List<string> {"Emelia"};

	public QuestMissionCinderHavenChurch02() {
		// left on purpose
	}
	
	protected override string GetMissionObjectivesDescription ()
	{
		// IntroCutscene sets my_check3, so the objective and progress strings both switch when
		// phase two's text ends.
		if (!my_check3)
		{
			return StringLocalisation.Localise ("STRING_QUEST30_PAGE2_OBJECTIVE_01");
		}
		else
		{
			return StringLocalisation.Localise("STRING_QUEST30_PAGE2_OBJECTIVE_02");
		}
	}

	protected override bool ShouldMakeAllPlayerGroupsVisible()
	{
		return true;
	}

	protected override string GetAreaProgress()
	{
		if (!my_check3)
		{
			// Before phase two, the progress line is the reach label followed by GetDistanceLeft
			// and "m".
			return StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT") + " " +  GetDistanceLeft() + "m" ;
		}
		else
		{
			return StringLocalisation.Localise("STRING_QUEST30_PAGE2_OBJECTIVE_02");
		}
	}

	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.HeroSurvive;
	}
	
	protected override List<string> GetSecondaryObjectiveCharList()
	{
		return m_Emelia;
	}

	/// <summary>
	/// Kill target for medium difficulty; in this file, completion comes from OutroCutscene.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 1000 ;
	}

	/// <summary>
	/// Scans the controllable members of every player group. In the first branch, members inside
	/// the volume's bounds are skipped and the smallest squared distance to the bounds is kept; if
	/// no member is outside, the value stays float.MaxValue and 0 is returned. The other branch
	/// keeps the largest squared distance instead. Example: a smallest squared distance of 2500
	/// gives a square root of 50, which is divided by 10 and truncated to 5.
	/// </summary>
	private int GetDistanceLeft() 
	{
		float closestSqrDistance = 0.0f;
		var playerGroups = m_combatController.GetPlayerGroups();
		if (CompleteWhenOneEnters)
		{
			closestSqrDistance = float.MaxValue;
			
			// For all player groups
			foreach (var group in playerGroups)
			{
				// For all entities
				foreach (var entity in group.GetMembers())
				{
					if (entity.IsControllable)
					{
						if (!m_collider.bounds.Contains( entity.transform.position ))
						{
							Vector3 closestPointOnBounds = m_collider.ClosestPointOnBounds( entity.transform.position );
							float distance = CombatEntity.GetSqrDistanceBetween( entity.transform.position, closestPointOnBounds);
							if (distance < closestSqrDistance)
							{
								closestSqrDistance = distance;
							}
						}
					}
				}
			}
		}
		else
		{
			closestSqrDistance = 0.0f;
			
			// For all player groups
			foreach (var group in playerGroups)
			{
				// For all entities
				foreach (var entity in group.GetMembers())
				{
					if (entity.IsControllable)
					{
						Vector3 closestPointOnBounds = m_collider.ClosestPointOnBounds( entity.transform.position );
						float distance = CombatEntity.GetSqrDistanceBetween( entity.transform.position, closestPointOnBounds);
						
						if (distance > closestSqrDistance)
							closestSqrDistance = distance;
					}
				}
			}
		}
		
		if (closestSqrDistance == float.MaxValue)
			return 0;
		
		return (int)(Mathf.Sqrt(closestSqrDistance) / 10f);
	}
	
	protected override float DelayMissionCompleteTime()
	{
		return 0.0f;
	}
	
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		m_collider = Page.GetTriggerVolume( "Top" );
		AddCollider( m_collider );

		// Variables
		gate1 = DeployEnemy( new EnemyConfig{
			CharID    = "CemetaryGate",
			PathName  = "_Quest_Gate1",
			Alliance  = CombatAlliance.Enemy
		});
		// The health bonus is twice the base value read here, e.g. a base of 500 adds 1000; the
		// defense bonus is 0.45.
		gateHP = gate1.CurrentData.GetStat(StatType.Health);
		gate1.CurrentData.AddStatBonus(StatType.Defense, 0.45f);
		gate1.CurrentData.AddStatBonus(StatType.Health, gateHP*2);

		DeployEnemy("ArcheryTowerMedium", "_Quest_ObjectSmall1", false, GetMission().GetEnemyLevel());
	
		//Enemy spawner
		CreateSpawner(new SpawnConfig{
			EnemyGroupName    = "SwordsmenBasic3",
			PathName          = "Sentry10",
			EnemyNumber       = 4
		});
		PatrolSpawner01 =  CreateSpawner(new SpawnConfig{
			EnemyGroupName    = "HeavySwordsmenBasic2",
			PathName          = "Sentry5",
			EnemyNumber       = 3
		});
		CreateSpawner(new SpawnConfig{
			EnemyGroupName    = "AttackDogsWithHandler3",
			PathName          = "Sentry7",
			EnemyNumber       = 4
		});
		//create health pack spawner
		if(!(TurkInMission()))
		{
			DeployEnemy( new EnemyConfig { CharID = "HealthBox", PathName = "ObjectLarge6" });
		}

	}
	
	/// <summary>
	/// No cutscene starts here; IntroCutscene runs only from Update when phase two begins.
	/// </summary>
	protected override void OnPlayerDeployed ()
	{
		playerRobin  = m_combatController.GetEntity("Robin"  , CombatEntityType.Human);
		playerLucius = m_combatController.GetEntity("Lucius" , CombatEntityType.Human);
		playerTurk   = m_combatController.GetEntity("Turk"   , CombatEntityType.Human);
		playerEmelia = m_combatController.GetEntity("Emelia" , CombatEntityType.Human);
		playerSara   = m_combatController.GetEntity("Sara"   , CombatEntityType.Human);

		if(playerRobin != null)
		{
			my_robin = true;
		}
		if(playerLucius != null)
		{
			my_lucius = true;
		}
		if(playerTurk != null)
		{
			my_turk = true;
		}
		if(playerEmelia != null)
		{
			my_emelia = true;
		}
		if(playerSara != null)
		{
			my_sara = true;
		}
		my_check = true;
	}
	private IEnumerator IntroCutscene()
	{
		// Waits 1.5 seconds after phase two begins before pausing for the text.
		yield return new WaitForSeconds(1.5f);

		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(true);	
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		
		yield return StartCoroutine( DisplayText( StringLocalisation.Localise("STRING_QUEST30_PAGE2_INTRO_01"), GetAliveHeroName()) );

		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		yield return new WaitForSeconds(1.0f);
		// Set after the text and a one-second wait; the next stage is then set before the cutscene
		// stage is popped, so the objectives shown use the phase-two description.
		my_check3 = true;
		m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
		PlayerHUD.Instance.EnableHUD();

		m_combatController.PopStage();

		PlayerHUD.Instance.ShowMissionObjectives( GetMissionObjectivesDescription(), 2, 4 );
	}
	
	private IEnumerator OutroCutscene()
	{
		// Pushes and pops the cutscene stage and pauses and resumes the timer in the same frame,
		// with no text, then completes after 0.5 seconds.
		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(true);	
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		m_combatController.PopStage();
		yield return new WaitForSeconds(0.5f);
		TriggerMissionComplete();
	}

	
	/// <summary>
	/// gate1 is read on every frame, so setup must have assigned it; -10 is the value
	/// OnGroupDestroyed writes, and my_check2 makes the phase-two block run only once.
	/// </summary>
	virtual protected void Update()
	{
		//trigger wave of enemies once the gate is damaged and the patrol is destroyed
		if(gate1.GetHealthNormalised() < 1 && !my_check2 && PatrolSpawner01 == -10)
		{
			my_check2 = true;
			// A gate destroyed earlier left m_enemyRoad at 1, so the outro starts now alongside
			// the intro and the waves.
			if(m_enemyRoad == 1)
			{
				StartCoroutine(OutroCutscene());
			}
			m_enemyRoad = 0;
			// Deactivates the Top volume's game object once phase two starts.
			m_collider.gameObject.SetActive(false);
			StartCoroutine(IntroCutscene());
			// Four running groups of three on _Quest_Road1 at 0, 13, 25 and 35 seconds.
			CreateSpawner(new SpawnConfig{
				EnemyGroupName  = "ArchersWithEscort3",
				PathName        = "_Quest_Road1",
				IsRunning       = true,
				EnemyNumber     = 3,
				InitialDelay    = 0
			});
			CreateSpawner(new SpawnConfig{
				EnemyGroupName  = "SwordsmenBasic2",
				PathName        = "_Quest_Road1",
				IsRunning       = true,
				EnemyNumber     = 3,
				InitialDelay    = 13
			});
			CreateSpawner(new SpawnConfig{
				EnemyGroupName  = "HeavySwordsmenBasic2",
				PathName        = "_Quest_Road1",
				IsRunning       = true,
				EnemyNumber     = 3,
				InitialDelay    = 25
			});
			CreateSpawner(new SpawnConfig{
				EnemyGroupName  = "ArchersWithEscort3",
				PathName        = "_Quest_Road1",
				IsRunning       = true,
				EnemyNumber     = 3,
				InitialDelay    = 35
			});
		}
		if(my_check)
		{
			
			if((my_robin && playerRobin != null && playerRobin.CurrentState   == CombatState.Attacking) ||
			   (my_lucius && playerLucius != null && playerLucius.CurrentState == CombatState.Engaging) ||
			   (my_turk && playerTurk != null && playerTurk.CurrentState     == CombatState.Engaging) ||
			   (my_emelia && playerEmelia != null && playerEmelia.CurrentState == CombatState.Engaging) ||
			   (my_sara && playerSara != null && playerSara.CurrentState     == CombatState.Engaging))
			{
				my_check= false;
			}
		}
	}
	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		base.OnGroupDestroyed(lastDeadEntity,spawnerID,fledMemebers);
		
		// -10 marks the patrol as destroyed; Update compares against this value instead of using a
		// separate flag.
		if(spawnerID == PatrolSpawner01)
		{
			PatrolSpawner01 = -10;
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// Clearing hero references keeps later state checks from reading destroyed heroes.
		if(playerRobin  == entity)
		{
			playerRobin  = null;
		}
		if(playerLucius == entity)
		{
			playerLucius = null;
		}
		if(playerTurk   == entity)
		{
			playerTurk   = null;
		}
		if(playerEmelia == entity)
		{
			playerEmelia = null;
		}
		if(playerSara   == entity)
		{
			playerSara   = null;
		}

		// m_enemyRoad is 0 only after the gate phase has started, so the gate dying earlier is
		// recorded and completes the mission once that phase starts.
		if(gate1 == entity && m_enemyRoad == 0)
		{
			StartCoroutine(OutroCutscene());
		}
		else if(gate1 == entity)
		{
			m_enemyRoad = 1;
		}
	}
}
