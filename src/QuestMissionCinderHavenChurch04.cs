/*
 * A scripted kill-enemies mission. Setup deploys a locked church gate, a campfire obstacle, hidden
 * neutral villagers, market stalls, decoys and three patrol spawners. Once players are deployed,
 * the patrol members are gathered into EnemyList. The first damage to any of them, or a player
 * entering the "_Quest_Top" volume, runs MiddleCutscene, which switches the objective text and
 * makes the villagers flee. OnGroupDestroyed chains follow-up spawners and marks each destroyed
 * group's ID as -10. When all seven IDs read -10, Update calls TriggerMissionComplete, which plays
 * the gate-opening coroutine before the base completion runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Arrive at the church - 1 objective.
/// </summary>
public class QuestMissionCinderHavenChurch04 : KillEnemiesMission
{
	// local variables
	bool m_overrideEndTrigger = true;
	TreeCamera m_camera = null;
	Collider m_collider = null;
	/// <summary>
	/// Both strings are only filled in MiddleCutscene, where they are pushed to the HUD.
	/// </summary>
	string m_areaProgress = string.Empty;
	string m_areaDescription = string.Empty;
	
	// Defining the different spawners
	int PatrolSpawner01 = -1;
	int PatrolSpawner02 = -1;
	int PatrolSpawner03 = -1;
	int ArcherSpawner01 = -1;
	int ArcherSpawner02 = -1;
	int ArcherSpawner03 = -1;
	int ArcherSpawner04 = -1;
	/// <summary>
	/// Filled once in OnPlayerDeployed from the three patrol spawners; Update scans it for the
	/// first damage.
	/// </summary>
	List<CombatEntity> EnemyList = new List<CombatEntity>();
	
	// switch variables
	bool my_check2 = false;
	bool my_check3 = false;
	bool my_check4 = false;
	bool my_check5 = false;

	//Defining the gate
	CombatEntity gate1;
	
	//Defining the players
	CombatEntity playerRobin;
	CombatEntity playerLucius;
	CombatEntity playerTurk;
	CombatEntity playerEmelia;
	CombatEntity playerSara;
	
	//Defining the markers
	CombatEntity StallMarkerSpawners01 = null;
	CombatEntity StallMarkerSpawners02 = null;
	CombatEntity StallMarkerSpawners03 = null;

	//Defining the villagers
	CombatEntity VillagerSpawners01 = null;
	CombatEntity VillagerSpawners02 = null;
	CombatEntity VillagerSpawners03 = null;
	CombatEntity VillagerSpawners04 = null;
	CombatEntity VillagerSpawners05 = null;
	/// <summary>
	/// A one-shot request that the next Update consumes; the per-villager flags make sure each
	/// villager's flee setup runs only once.
	/// </summary>
	bool m_makeVillagersFlee = false;
	bool my_villager01 = false;
	bool my_villager02 = false;
	bool my_villager03 = false;
	bool my_villager04 = false;
	bool my_villager05 = false;
	

	/// <summary>
	/// Chooses the distance GetDistanceLeft reports: true gives the nearest controllable member
	/// outside the volume, false gives the farthest member.
	/// </summary>
	protected bool CompleteWhenOneEnters = true;
	
	/// <summary>
	/// Returned as the character list for the HeroSurvive secondary objective.
	/// </summary>
	List<string> m_Emelia = new List<string>() { "Emelia" };
	
	#region GET INFO
	/// <summary>
	/// Three states: before the middle cutscene the reach objective is shown, between it and the
	/// end the defeat-all text is shown, and once my_check4 is set the reach objective is shown
	/// again.
	/// </summary>
	protected override string GetMissionObjectivesDescription()
	{
		if(!my_check3)
			return StringLocalisation.Localise("STRING_QUEST30_PAGE4_OBJECTIVE_01");
		else if(my_check3 && !my_check4)
			return StringLocalisation.Localise("STRING_MISSIONTYPE_DEFEAT_ALL_ENEMIES");
		else
			return StringLocalisation.Localise("STRING_QUEST30_PAGE4_OBJECTIVE_01");
	}
	
	protected override bool ShouldMakeAllPlayerGroupsVisible()
	{
		return true;
	}
	
	/// <summary>
	/// Follows the same three states as the objective description, adding " &lt;n&gt;m" from
	/// GetDistanceLeft to the reach text.
	/// </summary>
	protected override string GetAreaProgress()
	{
		if(!my_check3)
			return StringLocalisation.Localise("STRING_QUEST30_PAGE4_OBJECTIVE_01") + " " + GetDistanceLeft() + "m";
		else if(my_check3 && !my_check4)
			return StringLocalisation.Localise("STRING_MISSIONTYPE_DEFEAT_ALL_ENEMIES");
		else
			return StringLocalisation.Localise("STRING_QUEST30_PAGE4_OBJECTIVE_01") + " " + GetDistanceLeft() + "m";

	}
	
	// How many enemies need to be to complete the mission - INVALID
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		// A fixed 1000. For comparison, the EnemyNumber values of every spawner in this class add
		// up to 15 (1+2+1 for the patrols, 3+2+3+3 for the follow-ups).
		return 1000;
	}

	/// <summary>
	/// Works in squared distances and takes a single square root at the end. For example, a squared
	/// distance of 2500 gives sqrt 50, divided by 10 and truncated to 5.
	/// </summary>
	int GetDistanceLeft()
	{
		float minDistance = 0f;
		List<CombatGroup> players = m_combatController.GetPlayerGroups();
		
		if(CompleteWhenOneEnters)
		{
			minDistance = float.MaxValue;
			
			foreach (CombatGroup group in players)
			{
				foreach (CombatEntity member in group.GetMembers())
				{
					// Members already inside the bounds are skipped, so a member who has arrived
					// does not pull the nearest distance down to zero.
					if ( member.IsControllable && !m_collider.bounds.Contains(member.transform.position) )
					{
						Vector3 aClosestPoint = m_collider.ClosestPointOnBounds(member.transform.position);
						float sqrDist = CombatEntity.GetSqrDistanceBetween(member.transform.position, aClosestPoint);
						if (sqrDist < minDistance)
						{
							minDistance = sqrDist;
						}
					}
				}
			}
		}
		else
		{
			minDistance = 0f;

			foreach (CombatGroup group in players)
			{
				foreach (CombatEntity member in group.GetMembers())
				{
					if ( member.IsControllable )
					{
						// Unity's ClosestPointOnBounds returns the point itself when it lies
						// inside the bounds, so a member inside contributes 0 here.
						Vector3 aClosestPoint = m_collider.ClosestPointOnBounds(member.transform.position);
						float sqrDist = CombatEntity.GetSqrDistanceBetween(member.transform.position, aClosestPoint);
						if (sqrDist > minDistance)
						{
							minDistance = sqrDist;
						}
					}
				}
			}
		}
		
		// Reachable only in the nearest-member mode, when no controllable member is outside the
		// volume. The method then reports 0 instead of taking the square root of float.MaxValue.
		if ( minDistance == float.MaxValue )
		{
			return 0;
		}
		
		return (int)(Mathf.Sqrt(minDistance)/10);
	}

	// Get secondary objective
	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.HeroSurvive;
	}

	protected override List<string> GetSecondaryObjectiveCharList()
	{
		return m_Emelia;
	}
	#endregion
	
	protected override float DelayMissionCompleteTime()
	{
		// No extra delay before completion; the gate cutscene supplies its own waits.
		return 0f;
	}
	
	// Mission Setup
	protected override void OnMissionSetup()
	{
		// Base setup runs before any entity or spawner here is created.
		base.OnMissionSetup();
		
		m_camera = m_combatController.CombatCamera;
		// OnEntityEntered matches this volume by the name string, so the name passed here and the
		// one tested there must stay identical. GetDistanceLeft also measures against this
		// collider.
		m_collider = Page.GetTriggerVolume("_Quest_Top");
		AddCollider(m_collider);

		//Locking the gate
		gate1 = DeployEnemy(new EnemyConfig { CharID = "ChurchDoor", PathName = "_Quest_Gate1", Alliance = CombatAlliance.Enemy });
		gate1.TapDisabled = true;
		
		//Deploying the Campfire
		SpawnNavmeshObstacle( MonoSingleton<CombatLoader>.Instance.GetPrefab( ECombatAsset.Campfire ), "_Quest_Campfire", 1 );
		
		//Villagers 
		VillagerSpawners01 = DeployEnemy(new EnemyConfig { CharID = "VillagerMale", PathName = "_Quest_Bush3", Behaviour = CombatBehaviour.Basic, Alliance = CombatAlliance.Neutral});
		VillagerSpawners01.TapDisabled = true;
		VillagerSpawners01.IsInvisible = true;
		
		VillagerSpawners02 = DeployEnemy(new EnemyConfig { CharID = "VillagerFemale", PathName = "_Quest_Bush4", Behaviour = CombatBehaviour.Basic, Alliance = CombatAlliance.Neutral});
		VillagerSpawners02.TapDisabled = true;
		VillagerSpawners02.IsInvisible = true;
		
		VillagerSpawners03 = DeployEnemy(new EnemyConfig { CharID = "VillagerMale", PathName = "_Quest_Bush5", Behaviour = CombatBehaviour.Basic, Alliance = CombatAlliance.Neutral});
		VillagerSpawners03.TapDisabled = true;
		VillagerSpawners03.IsInvisible = true;
		
		VillagerSpawners04 = DeployEnemy(new EnemyConfig { CharID = "VillagerMale", PathName = "_Quest_Bush6", Behaviour = CombatBehaviour.Basic, Alliance = CombatAlliance.Neutral});
		VillagerSpawners04.TapDisabled = true;
		VillagerSpawners04.IsInvisible = true;
			
		VillagerSpawners05 = DeployEnemy(new EnemyConfig { CharID = "VillagerMale", PathName = "_Quest_Bush7", Behaviour = CombatBehaviour.Basic, Alliance = CombatAlliance.Neutral});
		VillagerSpawners05.TapDisabled = true;
		VillagerSpawners05.IsInvisible = true;

		
		// Spawner Definition
		// Types of enemies
		PatrolSpawner01 = CreateSpawner(new SpawnConfig { EnemyGroupName = "AlchemistBasic2", PathName = "_Quest_Sentry1", EnemyNumber = 1 });
		PatrolSpawner02 = CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic2", PathName = "_Quest_Sentry14", EnemyNumber = 2 });
		PatrolSpawner03 = CreateSpawner(new SpawnConfig { EnemyGroupName = "ArchersBasic2", PathName = "_Quest_Sentry12", EnemyNumber = 1 });
	
	   // BIG Barrels
		StallMarkerSpawners01 = DeployEnemy(new EnemyConfig { CharID = "MarketStallPots", EnemyLevel = 5, PathName = "_Quest_ObjectSmall6", Alliance = CombatAlliance.Enemy});
		StallMarkerSpawners01.TapDisabled = true;
		StallMarkerSpawners02 = DeployEnemy(new EnemyConfig { CharID = "MarketStallPots", EnemyLevel = 5, PathName = "_Quest_ObjectSmall5", Alliance = CombatAlliance.Enemy});
		StallMarkerSpawners02.TapDisabled = true;
		StallMarkerSpawners03 = DeployEnemy(new EnemyConfig { CharID = "MarketStallFlowers", EnemyLevel = 5, PathName = "_Quest_ObjectSmall4", Alliance = CombatAlliance.Enemy});
		StallMarkerSpawners03.TapDisabled = true;
		
		// Small Barrels
		DeployEnemy(new EnemyConfig { CharID = "MarketStallFlowers", EnemyLevel = 5, PathName = "_Quest_ObjectLarge5", Alliance = CombatAlliance.Enemy});
		StallMarkerSpawners01.TapDisabled = true;
		
		DeployEnemy(new EnemyConfig { CharID = "MarketStallPots", EnemyLevel = 5, PathName = "_Quest_ObjectLarge6", Alliance = CombatAlliance.Enemy});
		StallMarkerSpawners02.TapDisabled = true;
		
		DeployEnemy(new EnemyConfig { CharID = "MarketStallFlowers", EnemyLevel = 5, PathName = "_Quest_ObjectSmall3", Alliance = CombatAlliance.Enemy});
		StallMarkerSpawners01.TapDisabled = true;
		
		DeployEnemy(new EnemyConfig { CharID = "MarketStallPots", EnemyLevel = 5, PathName = "_Quest_ObjectSmall4", Alliance = CombatAlliance.Enemy});
		StallMarkerSpawners02.TapDisabled = true;
		
		// Decoy
		DeployEnemy("Hideout", "_Quest_ObjectSmall7", false, GetMission().GetEnemyLevel());
		DeployEnemy("Hideout", "_Quest_ObjectSmall8", false, GetMission().GetEnemyLevel());
		
		// HealthBox - Turk not on mission
		if(!TurkInMission())
		{
			// Deployed only when TurkInMission reports false.
			DeployEnemy(new EnemyConfig { CharID = "HealthBox", PathName = "HidingSpot6"});
		}
	}	
	
	// Player - Abilities
	protected override void OnPlayerDeployed()
	{
		//Getting the Player Character
		playerRobin = m_combatController.GetEntity("Robin", CombatEntityType.Human);
		playerLucius = m_combatController.GetEntity("Lucius", CombatEntityType.Human);
		playerTurk = m_combatController.GetEntity("Turk", CombatEntityType.Human);
		playerEmelia = m_combatController.GetEntity("Emelia", CombatEntityType.Human);
		playerSara = m_combatController.GetEntity("Sara", CombatEntityType.Human);

		// intitialise the check for the patrol path change
		my_check5 = true;
		
		// Get the spawners group and kill them all to lead on the next one
		List<CombatEntity> list1 = GetAllEntitiesFromSpawner(PatrolSpawner01);
		// Copies the members of each patrol group into the shared list that Update checks for
		// health below 1.
		foreach(CombatEntity current in list1)
		{
			EnemyList.Add(current);
		}
		
		// Get the spawners group and kill them all to lead on the next one
		List<CombatEntity> list2 = GetAllEntitiesFromSpawner(PatrolSpawner02);
		foreach(CombatEntity current in list2)
		{
			EnemyList.Add(current);
		}
		
		// Get the spawners group and kill them all to lead on the next one
		List<CombatEntity> list3 = GetAllEntitiesFromSpawner(PatrolSpawner03);
		foreach(CombatEntity current in list3)
		{
			EnemyList.Add(current);
		}
	}	

	#region CUTSCENES	
	
	// Middle Cutscene
	protected void MiddleCutscene()
	{
		// Clears my_check5 so Update stops scanning, and sets my_check3 so both objective getters
		// switch to the defeat-all text.
		my_check5 = false;
		my_check3 = true;
		
		SetAllPlayerGroupsVisible(true);
		m_makeVillagersFlee = true;

		// Actualise the fucking mission goal
		{
			// Shows the defeat-all text as a mid-screen message for 3 seconds and as the objective
			// line.
			m_areaProgress = StringLocalisation.Localise("STRING_MISSIONTYPE_DEFEAT_ALL_ENEMIES");
			m_areaDescription = StringLocalisation.Localise("STRING_MISSIONTYPE_DEFEAT_ALL_ENEMIES");
			PlayerHUD.Instance.ShowMidScreenMessage(m_areaDescription, 3f);
			PlayerHUD.Instance.ShowMissionObjectives(m_areaProgress, 1, 1);
		}
	}
	
	private IEnumerator OutroCutscene2()
	{
		// Cleared first, so that the TriggerMissionComplete call at the end goes to the base
		// instead of restarting this coroutine.
		m_overrideEndTrigger = false;
		// The camera turns to the gate and the script waits 1.5 s. Only then does the cutscene
		// stage start, the game timer pause and the HUD hide.
		m_camera.PointTo(Page.GetPathByName("_Quest_Gate1").transform.position, false, true, 1f);
		yield return new WaitForSeconds(1.5f);
		
		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();
		
		yield return new WaitForSeconds(1f);

		//Opening the gate
		gate1.Controller.PlayAnimation("Open");
		// Removing the obstruction along with the animation lets units path through the opened
		// gate.
		gate1.EnableObstruction(false);
		
		yield return new WaitForSeconds(1f);
		
		// Undoes the pause, the HUD hide and the pushed stage from earlier in the coroutine; these
		// pairs must stay balanced.
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.EnableHUD();
		m_combatController.PopStage();
		
		TriggerMissionComplete();
	}
	
	protected override void TriggerMissionComplete()
	{
		// The first call starts the cutscene, and the cutscene's final call takes the else branch.
		if (m_overrideEndTrigger)
		{
			StartCoroutine(OutroCutscene2());
		}
		else
		{
			base.TriggerMissionComplete();
		}
	}
	#endregion
	
	// END of Cutscene
	#region UPDATE FUNCTIONS
	
	protected virtual void Update()
	{
		// MIDDLE CUTSCENE
		if(my_check5)
		{
			// Any patrol member below full normalised health, meaning any damage at all, starts
			// the middle cutscene.
			foreach(CombatEntity current in EnemyList)
			{
				if(current.GetHealthNormalised() < 1.0f)
				{
					MiddleCutscene();
				}
			}
		}
		
		// END
		if(PatrolSpawner01 == -10 && PatrolSpawner02 == -10 && PatrolSpawner03 == -10 && ArcherSpawner01 == -10 && ArcherSpawner02 == -10 && ArcherSpawner03 == -10 && ArcherSpawner04 == -10 && !my_check4 )
		{
			// Set before the call so the end is triggered only once. The IDs only reach -10
			// through OnGroupDestroyed, so all seven groups, including every follow-up wave, must
			// be destroyed.
			my_check4 = true;
			TriggerMissionComplete();
		}
		
		if(m_makeVillagersFlee)
		{
			// Each villager gets a 0.25 movement bonus, the fleeing animation and its own flee
			// path, and is set to running. The request flag is cleared after all five are handled.
			if(VillagerSpawners01 != null && my_villager01 == false)
			{
				my_villager01 = true;
				VillagerSpawners01.CurrentData.AddStatBonus(StatType.Movement,0.25f);
				VillagerSpawners01.ForceFleeingAni = true;
				VillagerSpawners01.GoAndFollowPath(Page.GetPathByName("_Quest_Flee3"),false,true);
				VillagerSpawners01.IsRunning = true;
			}		
			if(VillagerSpawners02 != null && my_villager02 == false)
			{
				my_villager02 = true;
				VillagerSpawners02.CurrentData.AddStatBonus(StatType.Movement,0.25f);
				VillagerSpawners02.ForceFleeingAni = true;
				VillagerSpawners02.GoAndFollowPath(Page.GetPathByName("_Quest_Flee4"),false,true);
				VillagerSpawners02.IsRunning = true;
			}
			if(VillagerSpawners03 != null && my_villager03 == false)
			{
				my_villager03 = true;
				VillagerSpawners03.CurrentData.AddStatBonus(StatType.Movement,0.25f);
				VillagerSpawners03.ForceFleeingAni = true;
				VillagerSpawners03.GoAndFollowPath(Page.GetPathByName("_Quest_Flee5"),false,true);
				VillagerSpawners03.IsRunning = true;
			}
			if(VillagerSpawners04 != null && my_villager04 == false)
			{
				my_villager04 = true;
				VillagerSpawners04.CurrentData.AddStatBonus(StatType.Movement,0.25f);
				VillagerSpawners04.ForceFleeingAni = true;
				VillagerSpawners04.GoAndFollowPath(Page.GetPathByName("_Quest_Flee6"),false,true);
				VillagerSpawners04.IsRunning = true;
			}
			if(VillagerSpawners05 != null && my_villager05 == false)
			{
				my_villager05 = true;
				VillagerSpawners05.CurrentData.AddStatBonus(StatType.Movement,0.25f);
				VillagerSpawners05.ForceFleeingAni = true;
				VillagerSpawners05.GoAndFollowPath(Page.GetPathByName("_Quest_Flee7"),false,true);
				VillagerSpawners05.IsRunning = true;
			}
			m_makeVillagersFlee = false;
		}
	}	
	
	// Groups
	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		// Each test also requires the ID to differ from -1, so a spawner that was never created
		// cannot match. A destroyed patrol is marked -10 and replaced by follow-ups: patrol 1 adds
		// two groups (the second after a 5-second delay), while patrols 2 and 3 add one group
		// each.
		base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);
		
		// Stuff once a group is destroyedw
		if (spawnerID == PatrolSpawner01 && PatrolSpawner01 != -1)
		{
			PatrolSpawner01 = -10;
			ArcherSpawner01 = CreateSpawner(new SpawnConfig { EnemyGroupName = "HeavySwordsmenWithLeader2", PathName = "_Quest_Bush1", EnemyNumber = 3});
			ArcherSpawner02 = CreateSpawner(new SpawnConfig { EnemyGroupName = "AlchemistBasic2", PathName = "_Quest_Bush2", EnemyNumber = 2, SpawnDelay = 5 });
		}
		if (spawnerID == PatrolSpawner02 && PatrolSpawner02 != -1)
		{
			PatrolSpawner02 = -10;
			ArcherSpawner03 = CreateSpawner(new SpawnConfig { EnemyGroupName = "ArchersBasic2", PathName = "_Quest_Bush1", EnemyNumber = 3, SpawnDelay = 5 });
		}
		if (spawnerID == PatrolSpawner03 && PatrolSpawner03 != -1)
		{
			PatrolSpawner03 = -10;
			ArcherSpawner04 = CreateSpawner(new SpawnConfig { EnemyGroupName = "HeavySwordsmenWithLeader2", PathName = "_Quest_Bush2", EnemyNumber = 3, SpawnDelay = 5 });
		}
		if (spawnerID == ArcherSpawner01 && ArcherSpawner01 != -1)
		{
			// Follow-up groups start nothing new; they are only marked destroyed for Update's end
			// check.
			ArcherSpawner01 = -10;
		}
		if (spawnerID == ArcherSpawner02 && ArcherSpawner02 != -1)
		{
			ArcherSpawner02 = -10;
		}
		if (spawnerID == ArcherSpawner03 && ArcherSpawner03 != -1)
		{
			ArcherSpawner03 = -10;
		}
		if (spawnerID == ArcherSpawner04 && ArcherSpawner04 != -1)
		{
			ArcherSpawner04 = -10;
		}
	}	

	// Event when a player group enters the collider
	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);
		
		// Requires a player-controllable entity in the named volume before the end is triggered.
		// my_check2 makes this path fire only once.
		if(entity.IsPlayerControllable && collider == "_Quest_Top" && !my_check2 && !my_check4)
		{
			my_check2 = true;
			MiddleCutscene();
		}
	}
	
	// Checking for Valid Characters - if one of them is dead, it won't trigger
	public override void OnEntityDestroyed(CombatEntity entity)
	{
		// Base handling runs first; the matching cached hero reference is then cleared so it no
		// longer points at a destroyed entity.
		base.OnEntityDestroyed(entity);
	
		if(playerRobin == entity)
		{
			playerRobin = null;
		}
		if(playerLucius == entity)
		{
			playerLucius = null;
		}
		if(playerTurk == entity)
		{
			playerTurk = null;
		}
		if(playerEmelia == entity)
		{
			playerEmelia = null;		
		}
		if(playerSara == entity)
		{
			playerSara = null;
		}
	}	
	#endregion
}
