/*
 * Runs a mission to reach the "Top" volume that completes, with no delay, as soon as one entity
 * enters it, with a side objective that Emelia survives. Setup places four invisible, untappable
 * neutral villagers and five enemy spawners, and keeps the IDs of three patrol spawners.
 * OnPlayerDeployed looks up the heroes and arms my_check. Update then watches their combat states
 * and, on the first match, sends each villager running along its own flee path. When any of the
 * three patrol groups is destroyed, OnGroupDestroyed sets my_check2 and the next Update adds one
 * extra spawner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestMissionCinderHavenChurch01 : ReachWaypointMission
{
	/// <summary>
	/// my_check arms the hero-state watch, my_check2 records that a patrol group died, and
	/// my_check3 makes the extra spawner a one-shot.
	/// </summary>
	private bool my_check = false;
	private bool my_check2 = false;
	private bool my_check3 = false;
	/// <summary>
	/// A request that Update's flee block consumes and then clears.
	/// </summary>
	private bool m_makeVillagersFlee = false;

	/// <summary>
	/// Per-villager latches so that each flee setup runs once.
	/// </summary>
	private bool my_villager01 = false;
	private bool my_villager02 = false;
	private bool my_villager03 = false;
	private bool my_villager04 = false;

	/// <summary>
	/// Hold the IDs returned by CreateSpawner so OnGroupDestroyed can match them; they stay -1
	/// until setup assigns them.
	/// </summary>
	private int PatrolSpawner01 = -1;
	private int PatrolSpawner02 = -1;
	private int PatrolSpawner03 = -1;

	private CombatEntity playerRobin = null;
	private CombatEntity playerLucius = null;
	private CombatEntity playerTurk = null;
	private CombatEntity playerEmelia = null;
	private CombatEntity playerSara = null;
	/// <summary>
	/// Record which heroes were found at deployment; the checks in Update also test the reference
	/// itself, which OnEntityDestroyed sets to null.
	/// </summary>
	private bool my_Robin = false;
	private bool my_Lucius = false;
	private bool my_Emelia = false;
	private bool my_Turk = false;

	private CombatEntity VillagerSpawners01;
	private CombatEntity VillagerSpawners02;
	private CombatEntity VillagerSpawners03;
	private CombatEntity VillagerSpawners04;

	/// <summary>
	/// Returned by GetSecondaryObjectiveCharList, so the survive objective covers Emelia alone;
	/// each call returns the same list instance.
	/// </summary>
	private List<string> m_Emelia = new List<string> {"Emelia"};

	public QuestMissionCinderHavenChurch01() {
		// left on purpose
	}
	
	protected override bool CompleteWhenOneEnters()
	{
		return true;
	}
	
	protected override string NameOfCollider()
	{
		return "Top";
	}
	
	protected override float DelayMissionCompleteTime()
	{
		return 0.0f;
	}

	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.HeroSurvive;
	}
	
	protected override List<string> GetSecondaryObjectiveCharList()
	{
		return m_Emelia;
	}
	
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		// Variables
		VillagerSpawners01 = DeployEnemy( new EnemyConfig{
			CharID    = "VillagerMale",
			PathName  = "_Quest_Bush2",
			Behaviour = CombatBehaviour.Basic,
			Alliance  = CombatAlliance.Neutral
		});
		// Each villager is made untappable and invisible and given a 1.0 defense bonus.
		VillagerSpawners01.TapDisabled = true;
		VillagerSpawners01.IsInvisible = true;
		VillagerSpawners01.CurrentData.AddStatBonus(StatType.Defense, 1.0f);

		VillagerSpawners02  = DeployEnemy( new EnemyConfig{
			CharID    = "VillagerFemale",
			PathName  = "_Quest_Bush3",
			Behaviour = CombatBehaviour.Basic,
			Alliance  = CombatAlliance.Neutral
		});
		VillagerSpawners02.TapDisabled = true;
		VillagerSpawners02.IsInvisible = true;
		VillagerSpawners02.CurrentData.AddStatBonus(StatType.Defense, 1.0f);

		VillagerSpawners03 = DeployEnemy( new EnemyConfig{
			CharID    = "VillagerMale",
			PathName  = "_Quest_Bush4",
			Behaviour = CombatBehaviour.Basic,
			Alliance  = CombatAlliance.Neutral
		});
		VillagerSpawners03.TapDisabled = true;
		VillagerSpawners03.IsInvisible = true;
		VillagerSpawners03.CurrentData.AddStatBonus(StatType.Defense, 1.0f);

		VillagerSpawners04 = DeployEnemy( new EnemyConfig{
			CharID    = "VillagerMale",
			PathName  = "_Quest_Bush5",
			Behaviour = CombatBehaviour.Basic,
			Alliance  = CombatAlliance.Neutral
		});
		VillagerSpawners04.TapDisabled = true;
		VillagerSpawners04.IsInvisible = true;
		VillagerSpawners04.CurrentData.AddStatBonus(StatType.Defense, 1.0f);

		//Enemy spawner
		CreateSpawner(new SpawnConfig{
			EnemyGroupName    = "SwordsmenBasic2",
			PathName          = "Sentry5",
			EnemyNumber       = 3
		});
		CreateSpawner(new SpawnConfig{
			EnemyGroupName    = "ArchersWithEscort3",
			PathName          = "Sentry11",
			EnemyNumber       = 3
		});
		// Only these three IDs are kept, so the first two spawners' groups never affect my_check2.
		PatrolSpawner01 =  CreateSpawner(new SpawnConfig{
			EnemyGroupName    = "ArchersBasic2",
			PathName          = "_Quest_Sentry9",
			EnemyNumber       = 3
		});
		PatrolSpawner02 =  CreateSpawner(new SpawnConfig{
			EnemyGroupName    = "SwordsmenBasic2",
			PathName          = "Road1",
			EnemyNumber       = 3	
		});
		// Spawns a single group on _Quest_Bush1, 15 seconds in.
		PatrolSpawner03 = CreateSpawner(new SpawnConfig{ 
			EnemyGroupName    = "ArchersWithEscort3" ,
			PathName          = "_Quest_Bush1",
			EnemyNumber       = 3	,
			InitialDelay      = 15f,
			TotalGroupsToSpawn = 1
		});
	}
	
	protected override void OnPlayerDeployed ()
	{
		playerRobin  = m_combatController.GetEntity("Robin"  , CombatEntityType.Human);
		playerLucius = m_combatController.GetEntity("Lucius" , CombatEntityType.Human);
		playerTurk   = m_combatController.GetEntity("Turk"   , CombatEntityType.Human);
		playerEmelia = m_combatController.GetEntity("Emelia" , CombatEntityType.Human);

		// The cutscene runs as a coroutine, so the flags below are set in the same frame it
		// starts.
		StartCoroutine(IntroCutscene());
		if(playerRobin != null)
		{
			my_Robin = true;
		}
		if(playerLucius != null)
		{
			my_Lucius = true;
		}
		if(playerEmelia != null)
		{
			my_Emelia = true;
		}
		if(playerTurk != null)
		{
			my_Turk = true;
		}
		my_check = true;
	}
	
	private IEnumerator IntroCutscene()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(true);	
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		
		// The speaker comes from GetAliveHeroName.
		yield return StartCoroutine( DisplayText( StringLocalisation.Localise("STRING_QUEST30_PAGE1_INTRO_01"), GetAliveHeroName()) );
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.EnableHUD();
		m_combatController.PopStage();

	}
	
	virtual protected void Update()
	{

		if(my_check)
		{

			// Robin triggers on Attacking, while the other three trigger on Engaging; any one
			// match requests the flee and disarms my_check, so this fires at most once.
			if((my_Robin && playerRobin != null && playerRobin.CurrentState  == CombatState.Attacking) ||
			   (my_Lucius && playerLucius != null && playerLucius.CurrentState == CombatState.Engaging) ||
			   (my_Turk && playerTurk != null && playerTurk.CurrentState   == CombatState.Engaging) ||
			   (my_Emelia && playerEmelia != null && playerEmelia.CurrentState == CombatState.Engaging))
			{
				m_makeVillagersFlee = true;
				my_check= false;
			}

		}

		// Example: the _Quest_Sentry9 group dies, my_check2 becomes true, and on the next frame
		// one ArchersWithEscort2 spawner of four on _Quest_Bush7 is created with a 10 second
		// delay; my_check3 stops a second one.
		if(my_check2 && !my_check3)
		{
			my_check3 = true;

			CreateSpawner(new SpawnConfig{
				EnemyGroupName    = "ArchersWithEscort2" ,
				PathName          = "_Quest_Bush7",
				EnemyNumber       = 4,
				InitialDelay      = 10
			});
		}

		// Each villager gets the flee animation, its own _Quest_Flee path, a 0.5 movement bonus
		// and the running state; the request is then cleared.
		if(m_makeVillagersFlee)
		{
			if(VillagerSpawners01 != null && !my_villager01)
			{
				my_villager01 = true;
				VillagerSpawners01.ForceFleeingAni = true;
				VillagerSpawners01.GoAndFollowPath(Page.GetPathByName("_Quest_Flee2"),false,true);
				VillagerSpawners01.CurrentData.AddStatBonus(StatType.Movement, 0.5f);
				VillagerSpawners01.IsRunning = true;
			}
			if(VillagerSpawners02 != null && !my_villager02)
			{
				my_villager02 = true;
				VillagerSpawners02.ForceFleeingAni = true;
				VillagerSpawners02.GoAndFollowPath(Page.GetPathByName("_Quest_Flee3"),false,true);
				VillagerSpawners02.CurrentData.AddStatBonus(StatType.Movement, 0.5f);
				VillagerSpawners02.IsRunning = true;
			}
			if(VillagerSpawners03 != null && !my_villager03)
			{
				my_villager03 = true;
				VillagerSpawners03.ForceFleeingAni = true;
				VillagerSpawners03.GoAndFollowPath(Page.GetPathByName("_Quest_Flee4"),false,true);
				VillagerSpawners03.CurrentData.AddStatBonus(StatType.Movement, 0.5f);
				VillagerSpawners03.IsRunning = true;
			}
			if(VillagerSpawners04 != null && !my_villager04)
			{
				my_villager04 = true;
				VillagerSpawners04.ForceFleeingAni = true;
				VillagerSpawners04.GoAndFollowPath(Page.GetPathByName("_Quest_Flee5"),false,true);
				VillagerSpawners04.CurrentData.AddStatBonus(StatType.Movement, 0.5f);
				VillagerSpawners04.IsRunning = true;
			}

			m_makeVillagersFlee = false;
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// Setting these references to null makes the state checks in Update skip destroyed heroes.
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
	}

	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		base.OnGroupDestroyed(lastDeadEntity,spawnerID,fledMemebers);

		// All three IDs set the same single flag, so only the first patrol group destroyed has any
		// effect.
		if(spawnerID == PatrolSpawner01 && !my_check2)
		{
			my_check2 = true;
		}
		if(spawnerID == PatrolSpawner02 && !my_check2)
		{
			my_check2 = true;
		}
		if(spawnerID == PatrolSpawner03 && !my_check2)
		{
			my_check2 = true;
		}
	}
}
