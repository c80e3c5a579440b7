/*
 * Runs a three-phase quest page. Players first cross guarded ground toward a waypoint. A trigger
 * volume then starts a cutscene that lands a flying character and opens a timed survival phase
 * with scheduled enemy waves. When the timer runs out the character flies off and the waypoint
 * becomes the goal again. OnEntityEntered reacts to named trigger volumes and reruns
 * CheckComplete, which decides success from which controllable player members overlap the "Top"
 * volume, while Update drives the survival countdown and the bomb tower's firing sequence through
 * bombTowerState.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class QuestMissionInfestedWaters01 : SurvivalMission
{

	/// <summary>
	/// Null until StartSurvivalIntro deploys it; the countdown in Update that reads it only starts
	/// after that deployment.
	/// </summary>
	private CombatEntity evilWaka;
	
	/// <summary>
	/// Deployed in OnMissionSetup and driven by bombTowerState; firePoints1 is its first target
	/// path and firePoints2 the one used after it first takes damage.
	/// </summary>
	private CombatEntity BombTower1;
	private CombatPath firePoints1;
	private CombatPath firePoints2;
	
	/// <summary>
	/// 0 = idle before the waypoint phase, 1 = firing at firePoints1, 2 = just stopped after first
	/// damage, 3 = firing at firePoints2, -1 = stopped for good by the finish trigger or mission
	/// end.
	/// </summary>
	private int bombTowerState = 0;
	
	/// <summary>
	/// True only between StartSurvival01 and StartWaypoint; picks the objective text and progress
	/// readout, and gates the failure check in OnGroupDestroyed.
	/// </summary>
	private bool survivalStart;
	/// <summary>
	/// One-shot guard so only the first ally entry into the backup trigger starts the survival
	/// intro.
	/// </summary>
	private bool survivalTriggerd;
	
	/// <summary>
	/// One-shot guard so the tower escort group spawns only on the first ally entry into the bomb
	/// start trigger.
	/// </summary>
	private bool backupSpawned;
	
	/// <summary>
	/// The "Top" trigger volume is both the waypoint goal and the area GetDistanceLeft measures to;
	/// it is deactivated for survival and reactivated for the final waypoint phase.
	/// </summary>
	private Collider m_collider;
	/// <summary>
	/// Ground marker renderer whose texture CheckComplete swaps between the two textures held by
	/// m_waypointDesc.
	/// </summary>
	private MeshRenderer m_renderer;
	private CombatWaypointDesc m_waypointDesc;
	
	private TreeCamera m_treeCamera;
	
	/// <summary>
	/// When true, each group with a controllable member needs one member inside the volume; when
	/// false, every controllable member must be inside. It also switches how GetDistanceLeft
	/// measures.
	/// </summary>
	protected bool CompleteWhenOneEnters = true;
	
	/// <summary>
	/// HUD strings rebuilt at each phase change and passed to the mid-screen message and the
	/// objectives panel.
	/// </summary>
	private string m_areaProgress = string.Empty;
    private string m_areaDescription = string.Empty;
	
	protected override bool ShouldMakeAllPlayerGroupsVisible()
	{
		return false;
	}
	
	/// returns survival mission desc and time left if in survival mode
	protected override string GetMissionObjectivesDescription()
	{
		if (survivalStart)
		{
			// m_timeLeft is passed as the format argument, so the localised string's placeholder
			// receives the TimeSpan itself.
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFEND_SPIRIT"),m_timeLeft);
		}
		else
		{
			return StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT_DESC");	
		}
	}
	
	protected override TimeSpan SetMediumDifficultySurvivalTime()
	{
        return TimeSpan.FromMinutes(1);
	}
	
	/// returns survival mission desc and time left if in survival mode
	protected override string GetAreaProgress() 
    {
		if(survivalStart){
			// TotalMinutes is fractional, e.g. 90 seconds left gives 1.5, which TimeString turns
			// into display text.
			return StringLocalisation.Localise("STRING_MISSIONTYPE_DEFEND_SPIRIT") + " " + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);
		}
		else
		{
			return StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT") + " : " + GetDistanceLeft() + "m";
		}
    }
	
	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();
		m_combatController.GetEntity("Lucius", CombatEntityType.Human);
		m_combatController.GetEntity("Robin", CombatEntityType.Human);
		m_combatController.GetEntity("Turk", CombatEntityType.Human);
		m_combatController.GetEntity("Emelia", CombatEntityType.Human);
	}
	
	// Mission - Load resources, create game objects and assign cameras
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_treeCamera = CombatController.GetInstance().CombatCamera;
		// A child named WaypointGroundMarker is expected under this volume; its renderer and
		// texture set feed CheckComplete.
		m_collider = Page.GetTriggerVolume("Top");
		AddCollider(m_collider, ObjectiveType.Waypoint);
		GameObject indicator = m_collider.transform.FindChild("WaypointGroundMarker").gameObject;
		m_renderer = indicator.GetComponent<MeshRenderer>();
		m_waypointDesc = indicator.GetComponent<CombatWaypointDesc>();

		// Target paths for the bomb tower's two firing phases, looked up once here and used later
		// by StartWaypoint and Update.
		firePoints1 = m_currentPage.GetPathByName("_questBombTowerFire");
		firePoints2 = m_currentPage.GetPathByName("_questBombTowerFire2");
		
		// Static guards and archer spawners are placed before play begins; none of them is kept in
		// a field.
		EnemyConfig qiansha_wusheng_config = new EnemyConfig();
		qiansha_wusheng_config.CharID = "HeavySwordsmanHard";
		qiansha_wusheng_config.PathName = "Sentry13";
		DeployEnemy(qiansha_wusheng_config);
		
		EnemyConfig qiansha_wusheng_config_2 = new EnemyConfig();
		qiansha_wusheng_config_2.CharID = "HeavySwordsmanHard";
		qiansha_wusheng_config_2.PathName = "Sentry12";
		DeployEnemy(qiansha_wusheng_config_2);
		
		// 弓箭手
		SpawnConfig gongjianshou_config = new SpawnConfig();
		gongjianshou_config.EnemyGroupName = "ArchersWithEscort2";
		gongjianshou_config.PathName = "Patrol5";
        gongjianshou_config.EnemyNumber = 3;
		CreateSpawner(gongjianshou_config);
		
		EnemyConfig qiansha_wusheng_config_3 = new EnemyConfig();
		qiansha_wusheng_config_3.CharID = "HeavySwordsmanHard";
		qiansha_wusheng_config_3.PathName = "Sentry10";
		DeployEnemy(qiansha_wusheng_config_3);
		
		EnemyConfig qiansha_wusheng_config_4 = new EnemyConfig();
		qiansha_wusheng_config_4.CharID = "HeavySwordsmanHard";
		qiansha_wusheng_config_4.PathName = "Sentry7";
		DeployEnemy(qiansha_wusheng_config_4);
		
		// 弓箭手
		SpawnConfig gongjianshou_config_2 = new SpawnConfig();
		gongjianshou_config_2.EnemyGroupName = "ArchersWithEscort2";
		gongjianshou_config_2.PathName = "_questBurrowersPatrol1";
        gongjianshou_config_2.EnemyNumber = 3;
		CreateSpawner(gongjianshou_config_2);

		// Kept in BombTower1 so Update, the finish trigger and the mission-end handlers can push
		// and pop its firing state.
		EnemyConfig bomb_tower_num_1_config = new EnemyConfig();
		bomb_tower_num_1_config.CharID = "AlchemistTowerMedium";
		bomb_tower_num_1_config.PathName = "_questBombTower";
		BombTower1 = DeployEnemy(bomb_tower_num_1_config);
	}

	/// <summary>
	/// Returns the distance shown in the waypoint text. Squared distances are compared in the
	/// loops, then the chosen one is rooted, divided by 10 and truncated; e.g. a squared distance
	/// of 2500 gives 50 and then 5.
	/// </summary>
	private int GetDistanceLeft()
	{
		float minDistance = 0;

		List<CombatGroup> playerGroups = m_combatController.GetPlayerGroups();
		// With the one-per-group rule, report the nearest member still outside; members already
		// inside are skipped.
		if (CompleteWhenOneEnters)
		{
			// Starts at MaxValue so any real distance replaces it; it stays MaxValue if no
			// controllable member is outside.
			minDistance = float.MaxValue;
			foreach (CombatGroup group in playerGroups)
			{
				foreach (CombatEntity member in group.GetMembers())
				{
					if (member.IsControllable)
					{
						if (!m_collider.bounds.Contains(member.transform.position))
						{
							Vector3 point = m_collider.ClosestPointOnBounds(member.transform.position);
							// Distance is measured from the member's position point, while
							// CheckComplete tests box-collider bounds, so this readout can be
							// nonzero when completion already holds.
							float dist = CombatEntity.GetSqrDistanceBetween(member.transform.position, point);
							if (dist < minDistance)
							{
								minDistance = dist;
							}
						}
					}
				}
			}
		}
		else
		{
			// With the all-members rule, report the farthest member instead; a member inside
			// measures 0, so this is 0 only when everyone is inside.
			minDistance = 0;
			foreach (CombatGroup group in playerGroups)
			{
				foreach (CombatEntity member in group.GetMembers())
				{
					if (member.IsControllable)
					{
						Vector3 point = m_collider.ClosestPointOnBounds(member.transform.position);
						float dist = CombatEntity.GetSqrDistanceBetween(member.transform.position, point);
						if (dist > minDistance)
						{
							minDistance = dist;
						}
					}
				}
			}
			
		}
		
		// With no controllable member outside under the one-per-group rule, 0 is reported instead
		// of the root of MaxValue.
		if (minDistance == float.MaxValue)
		{
			return 0;
		}
		
		return (int)(Mathf.Sqrt(minDistance) / 10f);
	}

	protected override void Update()
	{
		// Counts down only while time remains and the timer has started; clamping to exactly zero
		// below makes this block run once, so StartSurvivalEnd is started a single time.
		if (m_timeLeft.Ticks != 0 && m_timerStarted)
		{
			m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
			if (m_timeLeft.TotalSeconds <= 0)
			{
				m_timeLeft = TimeSpan.Zero;
				evilWaka.AlwaysVisible = false;
				StartCoroutine(StartSurvivalEnd());
			}
		}
		// This check runs before the damage check, so the switch takes two frames: frame N sees
		// damage and pops (1 to 2), frame N+1 pushes firing at firePoints2 (2 to 3).
		if(bombTowerState==2){
			bombTowerState=3;
			BombTower1.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePoints2));
		}
		// Any damage below full health ends the first firing phase; this only applies in state 1,
		// so damage in state 3 changes nothing.
		if (BombTower1.GetHealthNormalised() < 1.0f && bombTowerState == 1)
		{
			BombTower1.Pop();
			bombTowerState = 2;
		}
	}
	
	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		// Every group destruction during survival checks whether the flying character has died,
		// and its death fails the mission.
		if (evilWaka != null && survivalStart == true)
		{
			if (evilWaka.IsDead == true)
			{
				TriggerMissionFailed();
			}
		}
	}
	
	/// Special trigger mission for objective waypoints
	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);
		if (entity.IsPlayerAlly)
		{
			// Spawns one escort group, a single time, on a road-type path instead of a named one.
			if (collider == "_questBombTriggerS" && backupSpawned == false)
			{
				backupSpawned = true;
				// Tower Escort
				SpawnConfig tower_escort_config = new SpawnConfig();
				tower_escort_config.EnemyGroupName = "SwordsmenBasicWithArchers3";
				tower_escort_config.PathType = ECombatPathType.Road;
                tower_escort_config.EnemyNumber = 3;
                tower_escort_config.TotalGroupsToSpawn = 1;
				CreateSpawner(tower_escort_config);

			}
			// Once firing has begun, the finish trigger stops the tower and sets -1, which blocks
			// both Update transitions and this branch on later entries.
			if (bombTowerState >= 1 && collider == "_questBombTriggerF")
			{
				bombTowerState = -1;
				BombTower1.Pop();
			}
			if(survivalTriggerd == false && collider == "_questBackupTrigger"){
				survivalTriggerd = true;
				StartCoroutine(StartSurvivalIntro());
			}

            // Completion is rechecked on every ally entry into any volume, not only the waypoint.
            CheckComplete();
		}
	}

	/// <summary>
	/// Called at the end of StartSurvivalIntro; hides the waypoint volume and starts the survival
	/// timer whose expiry Update watches.
	/// </summary>
	private void StartSurvival01()
	{
		PlayerHUD.Instance.EnableHUD();
		
		survivalStart = true;
        m_areaProgress = string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFEND_SPIRIT"), m_timeLeft);
        m_areaDescription = StringLocalisation.Localise("STRING_MISSIONTYPE_DEFEND_SPIRIT") + " " + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);

        PlayerHUD.Instance.ShowMidScreenMessage(m_areaDescription, 3);
        PlayerHUD.Instance.ShowMissionObjectives(m_areaProgress, 1, 1);

        // Deactivated so the waypoint cannot be reached during survival; StartWaypoint reactivates
        // it.
        m_collider.gameObject.SetActive(false);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		// start the timer for survival mission
		StartSurvivalTimer();

		// Three pairs of single groups of two: no delay set and 1 on _questEnterySoldiers, 20 and
		// 21 on _questEnterySoldiers2, then 40 and 41 back on _questEnterySoldiers.
		SpawnConfig swordsWith2_config = new SpawnConfig();
		swordsWith2_config.EnemyGroupName = "SwordsmenWithLeader2";
		swordsWith2_config.PathName = "_questEnterySoldiers";
        swordsWith2_config.EnemyNumber = 2;
        swordsWith2_config.TotalGroupsToSpawn = 1;
		CreateSpawner(swordsWith2_config);

		SpawnConfig archerWithLeader_config = new SpawnConfig();
		archerWithLeader_config.EnemyGroupName = "ArchersWithLeader1";
		archerWithLeader_config.PathName = "_questEnterySoldiers";
        archerWithLeader_config.EnemyNumber = 2;
        archerWithLeader_config.TotalGroupsToSpawn = 1;
        archerWithLeader_config.InitialDelay = 1;
		CreateSpawner(archerWithLeader_config);

        SpawnConfig swordsman_archer_1_config = new SpawnConfig();
        swordsman_archer_1_config.EnemyGroupName = "SwordsmenWithLeader1";
        swordsman_archer_1_config.PathName = "_questEnterySoldiers2";
        swordsman_archer_1_config.EnemyNumber = 2;
        swordsman_archer_1_config.TotalGroupsToSpawn = 1;
        swordsman_archer_1_config.InitialDelay = 20;
        CreateSpawner(swordsman_archer_1_config);

        SpawnConfig archer_with_leader_2_config = new SpawnConfig();
        archer_with_leader_2_config.EnemyGroupName = "ArchersWithLeader1";
        archer_with_leader_2_config.PathName = "_questEnterySoldiers2";
        archer_with_leader_2_config.EnemyNumber = 2;
        archer_with_leader_2_config.TotalGroupsToSpawn = 1;
        archer_with_leader_2_config.InitialDelay = 21;
        CreateSpawner(archer_with_leader_2_config);

        SpawnConfig swordsman_archer_2_config = new SpawnConfig();
        swordsman_archer_2_config.EnemyGroupName = "SwordsmenWithLeader1";
        swordsman_archer_2_config.PathName = "_questEnterySoldiers";
        swordsman_archer_2_config.EnemyNumber = 2;
        swordsman_archer_2_config.TotalGroupsToSpawn = 1;
        swordsman_archer_2_config.InitialDelay = 40;
        CreateSpawner(swordsman_archer_2_config);

        SpawnConfig archer_with_leader_3_config = new SpawnConfig();
        archer_with_leader_3_config.EnemyGroupName = "ArchersWithLeader1";
        archer_with_leader_3_config.PathName = "_questEnterySoldiers";
        archer_with_leader_3_config.EnemyNumber = 2;
        archer_with_leader_3_config.TotalGroupsToSpawn = 1;
        archer_with_leader_3_config.InitialDelay = 41;
        CreateSpawner(archer_with_leader_3_config);


	}

	/// <summary>
	/// Runs once from the backup trigger. It freezes player control, lands the flying character
	/// with a scripted flight, awaits two dialogue lines and then starts the survival phase.
	/// </summary>
	IEnumerator StartSurvivalIntro()
	{
		m_combatController.StopAllPlayerCharacters();
		m_combatController.InputEnabled = false;
		PlayerHUD.Instance.DisableHUD();
		m_treeCamera.PointTo(new Vector3(0, 0, 1999.865f), false, true, 1f);

		
		EnemyConfig evil = new EnemyConfig();
		evil.CharID = "EvilWakabaSmall";
		evil.PathName = "_questEnteryWakaba";
		evilWaka = DeployEnemy(evil);
		m_combatController.AddIndicator(evilWaka.CombatGroup, ObjectiveType.Shinkin, null);
	
		
		evilWaka.IsRunning = true;
		evilWaka.AlwaysVisible = true;
		evilWaka.gameObject.name = "EvilWaka";
		// Navigation and states are cleared so only the tween below moves it, facing south, while
		// Fly plays.
		evilWaka.DisableNavigation();
		evilWaka.ClearStates();
		evilWaka.Controller.OverrideDirection(OscarDirection.S);
		evilWaka.StartDefaultState(CombatState.Idle);
		evilWaka.Controller.PlayAnimation("Fly");
		
		CombatPath wakaPath = m_currentPage.GetPathByName("_questEnteryWakaba");
		
		// Flies to the last node of its path over 8 seconds; the wait below matches that duration
		// so Land plays on arrival.
		TweenPosition.Begin(evilWaka.gameObject, 8.0f, wakaPath.nodes[wakaPath.nodes.Count - 1].pos);
		
		yield return new WaitForSeconds(8f);
		evilWaka.Controller.PlayAnimation("Land");
		yield return new WaitForSeconds(evilWaka.Controller.GetAnimationDuration("Land"));
		evilWaka.Controller.PlayAnimation("Panting");
		yield return new WaitForSeconds(evilWaka.Controller.GetAnimationDuration("Panting"));
		// It joins the play area only after Land and Panting have each run for their full
		// animation duration.
		evilWaka.EnterPlayArea(true);
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		m_combatController.InputEnabled = true;
		yield return StartCoroutine(DisplayTextFirstHero(StringLocalisation.Localise("STRING_QUEST_INFESTEDWATERS_ONE_HERO")));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST21_PAGE1_INTRO_2"),"Wakaba"));

		StartSurvival01();
	}

	/// <summary>
	/// Started from Update when the timer reaches zero; awaits two dialogue lines in order and then
	/// StartWaypoint.
	/// </summary>
	IEnumerator StartSurvivalEnd()
	{
		m_combatController.StopAllPlayerCharacters();
		m_combatController.InputEnabled = false;
		PlayerHUD.Instance.DisableHUD();
		m_treeCamera.PointTo(new Vector3(0, 0, 1999.865f), false, true, 1f);

		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		m_combatController.InputEnabled = true;

		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST_INFESTEDWATERS_ONE_EVILWAKABA"), "EvilWakabaSmall"));
		yield return StartCoroutine(DisplayTextFirstHero(StringLocalisation.Localise("STRING_QUEST_INFESTEDWATERS_ONE_HERO3")));
		
        yield return StartCoroutine(StartWaypoint());
	}
	
	/// <summary>
	/// Returns to the waypoint objective: the flying character leaves, the volume comes back and
	/// the bomb tower starts its first firing phase.
	/// </summary>
	IEnumerator StartWaypoint()
	{
		PlayerHUD.Instance.EnableHUD();
		survivalStart = false;
		
		// Keeps the current x and y and uses the page's end z limit, so the flight runs straight
		// along z.
		Vector3 levelEnd = new Vector3(evilWaka.transform.position.x, evilWaka.transform.position.y, m_currentPage.LimitZEnd);
		
		evilWaka.Controller.PlayAnimation("Jump");
		yield return new WaitForSeconds(evilWaka.Controller.GetAnimationDuration("Jump"));
		evilWaka.DisableForCombat();
		evilWaka.Controller.PlayAnimation("Fly");
		
		TweenPosition.Begin(evilWaka.gameObject, 5.0f, levelEnd);	
		// Invoked by method name after the same 5 seconds as the tween, so renaming DestroyWaka
		// breaks this call without a compile error.
		Invoke("DestroyWaka", 5);
		
		// GetDistanceLeft is sampled once here, so this text holds the distance at the moment the
		// phase begins.
		m_areaProgress = StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT") + " : " + GetDistanceLeft() + "m";
        m_areaDescription = StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT_DESC");

        PlayerHUD.Instance.ShowMidScreenMessage(m_areaDescription, 3);
        PlayerHUD.Instance.ShowMissionObjectives(m_areaProgress, 1, 1);

        m_collider.gameObject.SetActive(true);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		
		// State 1 arms Update's damage check, which later switches the tower to firePoints2.
		bombTowerState = 1;
		BombTower1.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePoints1));
	}
	
	/// <summary>
	/// Takes the flying character out of combat and queues it for deletion when its exit flight
	/// ends.
	/// </summary>
	protected void DestroyWaka()
	{
		m_combatController.DisableForCombat(evilWaka);
		m_combatController.RegisterForDelete(evilWaka);
	}
	
	
	/// Special trigger mission for objective waypoints
	public override void OnEntityExited(CombatEntity entity, string collider)
	{
		// Leaving also rechecks, so the marker texture returns to normal once nobody is inside.
		if (entity.IsPlayerAlly)
		{
			CheckComplete();
		}
	}
	
	private void CheckComplete()
	{
		// Once the game is no longer in progress, repeated trigger events do nothing here.
		if (!m_combatController.IsGameInProgress())
		{
			return;
		}
		
		List<CombatGroup> playerGroups = m_combatController.GetPlayerGroups();
		bool isPartyOutside = false;
		bool checkAllGrpsInsideForComplete = true;
		bool isSomeoneInside = false;
		
		foreach (CombatGroup group in playerGroups)
		{
			bool groupHasMemberInside = false;
			bool groupHasControlableMemeber = false;
			foreach (CombatEntity member in group.GetMembers())
			{
				if (member.IsControllable)
				{
					groupHasControlableMemeber = true;
					// Overlap is tested with each member's BoxCollider bounds, not its position
					// point.
					if (!m_collider.bounds.Intersects(member.GetComponent<BoxCollider>().bounds))
					{
						isPartyOutside = true;
					}
					else
					{
						isSomeoneInside = true;
						groupHasMemberInside = true;
					}
				}
			}
			
			// A group with no controllable members counts as satisfied; with no groups at all the
			// flag stays true.
			checkAllGrpsInsideForComplete &= (groupHasMemberInside || !groupHasControlableMemeber);
		}
		
		m_renderer.material.mainTexture = isSomeoneInside ? m_waypointDesc.somebodyInsideTexture : m_waypointDesc.normalTexture;
		
		// Example with two groups, both with controllable members: one member of A inside and all
		// of B outside fails the one-per-group rule. One member of each inside passes it, but
		// fails the all-members rule if any other member is still outside.
		if (CompleteWhenOneEnters)
		{
			if (checkAllGrpsInsideForComplete)
			{
				TriggerMissionComplete();
			}
		}
		else
		{
			if (!isPartyOutside)
			{
				TriggerMissionComplete();
			}
		}
	}

    /// Called when the mission is failed
    public override void OnMissionFailed()
    {
        // The tower is popped on both outcomes and the state set to -1 so Update stops driving it.
        base.OnMissionFailed();
		bombTowerState = -1;
		BombTower1.Pop();
    }

    public override void OnMissionSuccess()
    {
        base.OnMissionSuccess();
        SetAllPlayerGroupsVisible(false);
		bombTowerState = -1;
		BombTower1.Pop();
    }
}
