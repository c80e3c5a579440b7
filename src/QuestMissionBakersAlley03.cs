/*
 * Runs an escort page in which a villager entity moves between three hideouts as enemy waves are
 * cleared, and must reach the Top trigger volume alive. Setup deploys the hideouts, the villager,
 * two campfires with four sentries each and, unless TurkInMission returns true, a health box.
 * Killing all four sentries of a campfire starts a spawner, and OnGroupDestroyed turns each
 * destroyed wave into flags or path orders. Update acts on each flag once, moving the villager to
 * the next hideout or starting the last dog wave, and uses currentHidingSpot to re-send an idle
 * villager. The villager's death fails the mission; its arrival at Top completes it.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionBakersAlley03 : EmptyMission
{	
	/// <summary>
	/// Spawner IDs of the two dog waves; the second is created from Update.
	/// </summary>
	private int dogHandlers1 = -1;
	private int dogHandlers2 = -1;
	
	private CombatEntity m_campFireSoldier1  = null;
	private CombatEntity m_campFireSoldier2  = null;
	private CombatEntity m_campFireSoldier3  = null;
	private CombatEntity m_campFireSoldier4  = null;
	/// <summary>
	/// Per-campfire sentry death counters; each resets to 0 after reaching 4 and starting its wave.
	/// </summary>
	private int campFireDCount1 = 0;
	
	private CombatEntity m_campFireSoldier5  = null;
	private CombatEntity m_campFireSoldier6  = null;
	private CombatEntity m_campFireSoldier7  = null;
	private CombatEntity m_campFireSoldier8  = null;
	private int campFireDCount2 = 0;
					
	/// <summary>
	/// Spawner ID of the wave started by the second campfire.
	/// </summary>
	private int Patrol1 = -1;			
	private Collider m_myCollider;
	private CombatEntity m_villager;
	
	private CombatEntity m_hide1;
	private CombatEntity m_hide2;
	private CombatEntity m_hide3;
	
	protected bool CompleteWhenOneEnters = true;	
	
	/// <summary>
	/// OnGroupDestroyed sets each hide flag and Update sets each Done flag, so each hideout move
	/// happens only once.
	/// </summary>
	private bool hideOne = false;
	private bool hideOneDone = false;
	private bool hideTwo = false;
	private bool hideTwoDone = false;
	private bool hideThree = false;
	/// <summary>
	/// The hideout the villager should be at: 1 to 3, or -1 once it is heading to _questFinish.
	/// </summary>
	private int currentHidingSpot = -1;
	
	private GameObject my_MarkerID;
	
	protected override string GetMissionObjectivesDescription()
	{
		
		
        return StringLocalisation.Localise("STRING_MISSION_ESCORT_VILLAGER");
	}
	
	protected override string GetAreaProgress()
	{
		// The progress text shows GetDistanceLeft followed by an m suffix.
		return 	StringLocalisation.Localise("STRING_MISSIONTYPE_VILLAGER_REACHWAYPOINT") + " : " + GetDistanceLeft() + "m";
				
	}
	
	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.Custom;
	}
	
	public override string GetSecondaryObjectiveString()
	{
		return StringLocalisation.Localise("STRING_MISSION_ESCORT_VILLAGER_SECONDARY");
	}
	
	protected override void OnMissionSetup()
	{
		
		base.OnMissionSetup();
		
		// Reaching the Top volume is the waypoint objective; OnEntityEntered matches it by the
		// name Top.
		m_myCollider = Page.GetTriggerVolume("Top");
		AddCollider(m_myCollider, ObjectiveType.Waypoint);
		
		
		
		//VILLAGER
		m_hide1 = DeployEnemy(new EnemyConfig{CharID = "Hideout",PathName = "_questHidingSpot1"});
		m_hide2 = DeployEnemy(new EnemyConfig{CharID = "Hideout",PathName = "_questHidingSpot2"});
		m_hide3 = DeployEnemy(new EnemyConfig{CharID = "Hideout",PathName = "HidingSpot2"});
		// Deployed through DeployEnemy with path type Player3, and its path actions are ignored.
		m_villager = DeployEnemy(new EnemyConfig{CharID = "AlexWest",PathType = ECombatPathType.Player3, IgnorePathActions = true});
		
		// Behaviour is set to None. The health bonus equals 1.3 times its current health, and
		// Movement is lowered by 0.05.
		m_villager.Behaviour = CombatBehaviour.None;		
		m_villager.CurrentData.AddStatBonus(StatType.Health, m_villager.CurrentData.GetStat(StatType.Health) * 1.3f);
		m_villager.CurrentData.AddStatBonus(StatType.Movement, -0.05f);
		m_villager.AllowMovement(true);
		
		
		//CAMPFIRE LEVEL 1
		m_campFireSoldier1 = DeployEnemy(new EnemyConfig{
			CharID = "EnemySwordsmanMedium", 
			PathName = "_questSentry1"});
		
		m_campFireSoldier2 = DeployEnemy(new EnemyConfig{
			CharID = "EnemySwordsmanHard", 
			PathName = "_questSentry3"});
		
		m_campFireSoldier3 = DeployEnemy(new EnemyConfig{
			CharID = "EnemyArcherMedium", 
			PathName = "_questSentry2"});
		
		m_campFireSoldier4 = DeployEnemy(new EnemyConfig{
			CharID = "EnemyArcherMedium", 
			PathName = "_questSentry4"});
		
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab (ECombatAsset.Campfire), "_questCampfire", 1);
		
		
		
		//CAMPFIRE LEVEL 2
		m_campFireSoldier5 = DeployEnemy(new EnemyConfig{
			CharID = "EnemySwordsmanMedium", 
			PathName = "Sentry1"});
		
		m_campFireSoldier6 = DeployEnemy(new EnemyConfig{
			CharID = "EnemySwordsmanHard", 
			PathName = "Sentry2"});
		
		m_campFireSoldier7 = DeployEnemy(new EnemyConfig{
			CharID = "EnemyArcherMedium", 
			PathName = "Sentry3"});
		
		m_campFireSoldier8 = DeployEnemy(new EnemyConfig{
			CharID = "EnemyArcherMedium", 
			PathName = "Sentry4"});
		
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab (ECombatAsset.Campfire), "Campfire", 1);
		
		
		
		//OBJECTIVE
		if(TurkInMission() == false)
		{
			DeployEnemy(new EnemyConfig{
				CharID = "HealthBox", 
				PathName = "ObjectSmall3"});
		}
	}
	
	protected override void OnPlayerDeployed()
	{
		StartCoroutine(IntroCutscene());
	}
	
	private System.Collections.IEnumerator IntroCutscene()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		
		PlayerHUD.Instance.DisableHUD();
		
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST28_PAGE3_INTRO_01"),"AlexWest"));
		
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		
		PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
		
		yield return new WaitForSeconds(4f);
		
		// After the stage pops, the villager hides at the first hideout and gets a protect marker,
		// which OnMissionSuccess removes.
		m_combatController.PopStage();
		
		
		m_villager.PushOnDefaultOrSwapState(CombatState.Hiding, new CombatStateHideParams(m_hide1, true));
		currentHidingSpot = 1;
		
		my_MarkerID = AddMarker(m_villager, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.None, true);
	}
	
	public override void OnEntityDestroyed(CombatEntity entity)
	{
		if(entity == m_campFireSoldier1 || entity == m_campFireSoldier2 || entity == m_campFireSoldier3 || entity == m_campFireSoldier4)
		{	
			campFireDCount1++;
			
			// The fourth death among the first campfire's sentries starts the first dog wave on
			// _questPatrol1.
			if(campFireDCount1 >= 4)
			{
				campFireDCount1 = 0;
				
				dogHandlers1 = CreateSpawner(new SpawnConfig{
					EnemyGroupName = "AttackDogsWithHandler2", 
					PathName = "_questPatrol1", 
					EnemyNumber = 4});
			}
		}
		if(entity == m_campFireSoldier5 || entity == m_campFireSoldier6 || entity == m_campFireSoldier7 || entity == m_campFireSoldier8)
		{	
			campFireDCount2++;
			
			// Likewise, the second campfire's fourth death starts Patrol1 on _questPatrol2.
			if(campFireDCount2 >= 4)
			{
				campFireDCount2 = 0;
				
				Patrol1 = CreateSpawner(new SpawnConfig{
					EnemyGroupName = "AlchemistsWithSwordsmen2", 
					PathName = "_questPatrol2", 
					EnemyNumber = 3});
			}
		}
		
		if(entity == m_villager)
		{
			// Clearing the field stops this branch from matching again.
			m_villager = null;
			TriggerMissionFailed();
		}
	}
	
	public override void OnGroupDestroyed(int spawnerID, int fledMemebers)
	{
		// When the first dog wave is gone, this flags the move to hideout 2 and sends a reversed
		// wave along Bush5 after 3 s.
		if(spawnerID == dogHandlers1)
		{
			hideOne = true;
			
			CreateSpawner(new SpawnConfig{
				EnemyGroupName = "HeavyWithArchers2", 
				PathName = "Bush5", 
				EnemyNumber = 4, 
				InitialDelay = 3.0f,
				PathReversed = true});		
		}
		// When Patrol1 is gone, this flags the move to hideout 3 and the last dog wave, and sends
		// another dog group along _questPatrol2. That group's ID is not stored, so its destruction
		// triggers nothing here.
		if(spawnerID == Patrol1)
		{
			hideTwo = true;
			hideThree = true;
			
			CreateSpawner(new SpawnConfig{
				EnemyGroupName = "AttackDogsWithHandler2", 
				PathName = "_questPatrol2", 
				EnemyNumber = 4, 
				InitialDelay = 3.0f});		
		}
		// When the last dog wave is gone, the villager walks to _questFinish, and -1 marks that no
		// hideout is its target.
		if(spawnerID == dogHandlers2)
		{
			m_villager.GoAndFollowPath(Page.GetPathByName("_questFinish"), false, true);
			currentHidingSpot = -1;
		}
	}
		
	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		
		if(entity == m_villager && collider == "Top")
		{
			// Removes the villager's group from action before completing the mission.
			m_villager.CombatGroup.RemovedFromAction = true;
			TriggerMissionComplete();
		}
	}
	
	protected void Update()
	{
		// The move to hideout 2 also makes the villager invisible, which the hideThree check below
		// waits for.
		if(hideOne && hideOneDone == false)
		{
			hideOneDone = true;
			
			m_villager.PushOnDefaultOrSwapState(CombatState.Hiding, new CombatStateHideParams(m_hide2, true));
			
			
			m_villager.IsInvisible = true;
			
			currentHidingSpot = 2;
		}
		
		// The move to hideout 3 requires the hideout 2 move to have run first.
		if(hideTwo && hideOneDone && hideTwoDone == false)
		{
			hideTwoDone = true;
			
			m_villager.PushOnDefaultOrSwapState(CombatState.Hiding, new CombatStateHideParams(m_hide3, true));
			
			currentHidingSpot = 3;
		}
		// Clears its own flag, so the final dog wave spawns only once.
		if(hideThree == true && m_villager.IsInvisible == true)
		{
			hideThree = false;
			
			dogHandlers2 = CreateSpawner(new SpawnConfig{
					EnemyGroupName = "AttackDogsWithHandler2", 
					PathName = "_questPatrol3", 
					EnemyNumber = 4});
		}
			
		// Each frame the villager is idle, it is re-sent to its current target; spot 1 has no
		// branch here.
		if(m_villager && m_villager.CurrentState == CombatState.Idle)
		{
			if(currentHidingSpot == 2)
			{
				m_villager.PushOnDefaultOrSwapState(CombatState.Hiding, new CombatStateHideParams(m_hide2, true));
			}
			else if(currentHidingSpot == 3)
			{
				m_villager.PushOnDefaultOrSwapState(CombatState.Hiding, new CombatStateHideParams(m_hide3, true));
			}
			else if(currentHidingSpot == -1)
			{
				m_villager.GoAndFollowPath(Page.GetPathByName("_questFinish"), false, true);
			}
		}
	}
	
	private int GetDistanceLeft()
	{
		float longestDistance = 0f;
		
		// Only one point is measured: the villager's squared distance to the nearest point on the
		// Top volume's bounds. For example, a squared distance of 2500 gives a square root of 50,
		// which divided by 10 and truncated gives 5.
		Vector3 closestPoint = m_myCollider.ClosestPointOnBounds(m_villager.transform.position);
		float p = CombatEntity.GetSqrDistanceBetween(m_villager.transform.position, closestPoint);
		if (p > longestDistance)
		{
			longestDistance = p;
		}

		// Returns 0 only if the squared distance equals float.MaxValue.
		if (longestDistance == float.MaxValue)
		{
			return 0;
		}
		else
		{
			return (int)(Mathf.Sqrt(longestDistance) / 10.0f);
		}
	}
	
	public override void OnMissionSuccess()
	{
		base.OnMissionSuccess();
		// Hides all player groups, then removes and destroys the marker added in the intro.
		SetAllPlayerGroupsVisible(false);
		RemoveMarker(my_MarkerID);
		Destroy(my_MarkerID);
	}
}
