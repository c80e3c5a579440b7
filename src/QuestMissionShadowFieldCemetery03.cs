/*
 * Runs a scripted cemetery mission in which Lucius is shut in the family tomb and the party must
 * destroy it. Entering the trigger starts a chain of coroutines and string-named Invoke calls that
 * run in a fixed order; each step is gated by m_deathStage and schedules the next, and a waypoint
 * callback links the first step to the second. The last step turns on the HUD and starts six
 * tracked spawners. OnGroupDestroyed counts their wiped groups, and Update starts a fresh wave
 * after six. Destroying the tomb runs an outro under a paused timer and then completes the
 * mission; success or failure then sets Lucius's health on his tree character.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestMissionShadowFieldCemetery03 : DestroyObjectsMission
{
	CombatEntity		playerLucius		= null;
	CombatEntity		playerEmelia		= null;
	CombatEntity		playerRobin		    = null;
	CombatEntity		playerTurk 			= null;
	CombatEntity		blackthorneCider	= null;
	CombatEntity		blackthorneGuard1	= null;
	CombatEntity		blackthorneGuard3	= null;
	CombatEntity		grave				= null;
	Character       	luciusTree 			= null;
	
	/// <summary>
	/// Gates the cutscene chain. It only moves forward, so a second trigger or waypoint event
	/// cannot restart a step that has already run.
	/// </summary>
	DeathStage          m_deathStage        = DeathStage.Start;
	
	enum DeathStage
	{
		Start,
		ChitChat,
		GetInPos,
		SprintAtTomb,
		ShutTomb,
	}
	
	/// <summary>
	/// Set only in luciusCutscenePart6. It switches GetAreaProgress from the kill-sheriff text to
	/// the base destroy-object progress.
	/// </summary>
	bool				luciusCaptured 		= false;
	TreeCamera			m_camera			= null;
	int					killCount		    = 0;
	/// <summary>
	/// Set in luciusCutscenePart5 before his health is zeroed. OnMissionFailed uses it to decide
	/// whether to restore m_luciusCachedHealth.
	/// </summary>
	bool				m_luciusHasBeenCaptured = false;
	int					m_luciusCachedHealth	= 0;
	string				m_areaProgress			= string.Empty;
	float				graveHealth             = -1.0f;
	/// <summary>
	/// Spawner IDs of the current six-group wave. Their value is -1 until luciusCutscenePart6
	/// assigns them, and Update overwrites them with each new wave.
	/// </summary>
	int					m_Enemy1ID				= -1;
	int					m_Enemy2ID				= -1;
	int					m_Enemy3ID				= -1;
	int					m_Enemy4ID				= -1;
	int					m_Enemy5ID				= -1;
	int					m_Enemy6ID				= -1;
	List<string>		m_emelia				= new List<string>() { "Emelia" };
	
	protected override string GetObjectName()
	{
		return StringLocalisation.Localise(@"STRING_DESTRUCTIBLE_OBJECT_TOMB_NAME");
	}
	
	protected override string GetMissionObjectivesDescription()
	{
		return StringLocalisation.Localise(@"STRING_MISSIONTYPE_KILL") + @" " + StringLocalisation.Localise(@"STRING_SHERIFF_BLACKTHORNE");
	}
	
	/// <summary>
	/// Until Lucius is captured this returns the same kill-sheriff text as the objectives
	/// description; afterwards it returns the base tomb progress.
	/// </summary>
	protected override string GetAreaProgress()
	{
		string areaProgress = StringLocalisation.Localise(@"STRING_MISSIONTYPE_KILL") + @" " + StringLocalisation.Localise(@"STRING_SHERIFF_BLACKTHORNE");
		if( luciusCaptured)
		{
			areaProgress = base.GetAreaProgress();
		}
		return areaProgress;
	}
	
	protected override float DelayMissionCompleteTime()
	{
		return 2.0f;
	}
	
	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.HeroSurvive;
	}
	
	protected override List<string> GetSecondaryObjectiveCharList()
	{
		// Returns null before the trigger fires, so the Emelia-must-survive objective only gets a
		// character list once the cutscene has begun.
		if(DeathStage.Start == m_deathStage)
		{
			return null;
		}
		return m_emelia;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		
		// The tomb is created with level 20.
		grave = CreateDestroyableUnit( @"GraveStone", @"_questFamilyGrave", 20, StringLocalisation.Localise(@"STRING_DESTRUCTIBLE_OBJECT_TOMB_NAME"), ObjectiveType.DestroyObject);
		// move sprite up a bit on z so it dont overlap with luciusCutscene
		// (do it that way so when it dies it puts right sprite back on)
		CombatSceneObject combatSceneObject = grave.GetComponentInChildren<CombatSceneObject>();
		combatSceneObject.offsetZOnRender = 150.0f;
		
		// The bonus is twice the tomb's original health. For an original of 100, it adds a Health
		// bonus of 200.
		graveHealth = grave.GetOriginalHealth() * 2;
		grave.CurrentData.AddStatBonus( StatType.Health, graveHealth);
		
		// Initial guards. These spawner IDs are not kept, so their groups do not add to killCount.
		CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasicWithArchers3", PathName = @"_questPatrol", EnemyNumber = 3 });
		CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasic1", PathName = @"_questPatrol", EnemyNumber = 3 });
		CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasic1", PathName = @"_questSentry1", EnemyNumber = 1 });
		CreateSpawner(new SpawnConfig { EnemyGroupName = @"HeavySwordsmenBasic1", PathName = @"_questSentry2", EnemyNumber = 1 });
		CreateSpawner(new SpawnConfig { EnemyGroupName = @"ArchersBasic1", PathName = @"_questSentry3", EnemyNumber = 1 });
		
		blackthorneCider	= DeployEnemy( new EnemyConfig {CharID = @"SheriffBlackthorne", PathName = @"_questBlackthrone"});
		blackthorneGuard1	= DeployEnemy( new EnemyConfig {CharID = @"DarkKnightBronze", PathName = @"Sentry8"});
		blackthorneGuard3	= DeployEnemy( new EnemyConfig {CharID = @"DarkKnightBronze", PathName = @"Sentry10"});
		DeployEnemy(new EnemyConfig {CharID = @"HealthBox", PathName = @"ObjectSmall5"});
		DeployEnemy(new EnemyConfig {CharID = @"HealthBox", PathName = @"ObjectSmall4"});
		
		// Cached for luciusCutscene, which points it at the sheriff.
		m_camera				= m_combatController.CombatCamera;
	}
	
	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();

		playerLucius	= m_combatController.GetEntity(@"Lucius", CombatEntityType.Human);
		playerEmelia	= m_combatController.GetEntity(@"Emelia", CombatEntityType.Human);
		playerRobin		= m_combatController.GetEntity(@"Robin", CombatEntityType.Human);
		playerTurk      = m_combatController.GetEntity(@"Turk", CombatEntityType.Human);
		// luciusTree is the persistent character behind the combat entity. OnMissionSuccess and
		// OnMissionFailed write its health after the combat entity has been deleted.
		luciusTree		= playerLucius.TreeCharacter;
	}
	
	public override void OnEntityEntered( CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);

		// Only the first player-controllable entity in _questTrigger while still at Start begins
		// the cutscene. Setting ChitChat straight away blocks re-entry.
		if( entity.IsPlayerControllable && collider == @"_questTrigger" && m_deathStage == DeathStage.Start)
		{
			m_deathStage = DeathStage.ChitChat;
			StartCoroutine( luciusCutscene());
		}
	}
	
	public override void OnEntityDestroyed(CombatEntity entity)
	{
		// Base handling is skipped for the tomb. Completion comes instead from MissionEnd's call
		// to TriggerMissionComplete, one second later.
		if( entity == grave)
		{
			Invoke("TriggerEnd", 1.0f);
		}else{
			base.OnEntityDestroyed(entity);
		}
	}
	
	void TriggerEnd()
	{
		StartCoroutine(MissionEnd());
	}

	/// <summary>
	/// First step: points the camera at the sheriff, freezes input and all units, and shows his
	/// line. It then teleports Lucius to the first node of _questLuciusStart and orders him to the
	/// first node of _questLuciusEnd. Reaching that node fires OnFinalWaypointReached, which
	/// continues the chain only in GetInPos.
	/// </summary>
	IEnumerator luciusCutscene()
	{
		// move camera to sheriff
		m_camera.PointTo( blackthorneCider.transform.position, false, true, 1.0f);
		playerLucius.IsRunning = true;
		PlayerHUD.Instance.DisableHUD();
		List<CombatEntity> exceptions = new List<CombatEntity>();
		m_combatController.InputEnabled = false;		
		// The exceptions list is empty, so every entity is forced idle.
		m_combatController.ForceAllToIdle(exceptions);
		yield return StartCoroutine(DisplayText( StringLocalisation.Localise(@"STRING_QUEST19_PAGE3_INTRO_01"), @"SheriffBlackthorne"));
		// do lucius cutscene step 1
		// setup luciu
		playerLucius.Controller.gameObject.transform.position = m_currentPage.GetPathByName(@"_questLuciusStart").nodes[0].pos;
		CombatPath luciusPath = m_currentPage.GetPathByName(@"_questLuciusEnd");
		
		playerLucius.MovementController.Priority = 0;
		playerLucius.ProcessEvent( new CombatEvent(CombatEventType.MovementOrderReceived, luciusPath.nodes[0].pos));
		playerLucius.Controller.HideHealthBar();
		m_deathStage = DeathStage.GetInPos;
	}
	/// <summary>
	/// Moving to SprintAtTomb at once stops a repeat waypoint event from running this twice.
	/// Lucius's tween to the sheriff lasts 1.5s. JumpSherif fires at 1.2s, so the sheriff leaps
	/// aside 0.3s before Lucius arrives, and StartPart3 fires at 1.5s as the run ends. Invoke
	/// resolves methods by name, so renaming JumpSherif or any StartPartN silently breaks the
	/// chain.
	/// </summary>
	IEnumerator luciusCutscenePart2()
	{
		m_deathStage = DeathStage.SprintAtTomb;
		// lucius look away from sheriff
		playerLucius.Controller.PlayAnimation(@"Greeting");
		yield return StartCoroutine(DisplayText( StringLocalisation.Localise(@"STRING_QUEST19_PAGE3_INTRO_02"), @"Lucius"));
		// Movement and navigation are turned off so the tween alone drives his position, with no
		// path orders interfering.
		playerLucius.AllowMovement(false);
		playerLucius.DisableNavigation();
		playerLucius.Controller.OverrideDirection( OscarDirection.N);
		playerLucius.Controller.PlayAnimation(@"Run");
		TweenPosition.Begin( playerLucius.gameObject, 1.5f, blackthorneCider.transform.position);
		Invoke("JumpSherif", 1.2f);
		Invoke("StartPart3", 1.5f);
	}
	public void JumpSherif()
	{
		blackthorneCider.DisableNavigation();
		blackthorneCider.Controller.PlayAnimation("Jump");
		// Shifts the sheriff 70 units along x over 0.4s while keeping y and z unchanged.
		TweenPosition.Begin( blackthorneCider.gameObject, 0.4f, new Vector3(blackthorneCider.transform.position.x + 70.0f, blackthorneCider.transform.position.y, blackthorneCider.transform.position.z));
	}
	public void StartPart3()
	{
		StartCoroutine( luciusCutscenePart3());
	}
	IEnumerator luciusCutscenePart3()
	{
		// fall backwards
		playerLucius.Controller.PlayAnimation(@"FallingDown");
		CombatPath gravePath = m_currentPage.GetPathByName(@"_questFamilyGrave");
		Vector3 dest = gravePath.nodes[0].pos;
		// The fall tween and the StartPart4 delay both use this animation length, so the dazed
		// step starts exactly as he lands on the first node of _questFamilyGrave.
		float time = playerLucius.Controller.GetAnimationDuration(@"FallingDown");
		TweenPosition.Begin(playerLucius.gameObject, time, dest);
		Invoke("StartPart4", time);
		yield break;
	}
	public void StartPart4()
	{
		StartCoroutine( luciusCutscenePart4());
	}
	IEnumerator luciusCutscenePart4()
	{
		playerLucius.Controller.PlayAnimation(@"Dazed");
		Invoke("StartPart5", 1.0f);
		yield break;
	}
	public void StartPart5()
	{
		StartCoroutine( luciusCutscenePart5());
	}
	IEnumerator luciusCutscenePart5()
	{
		// Takes Lucius out of combat. He is marked dead and his health is cached before it is set
		// to 0, then he is disabled and queued for deletion. The cached value is what
		// OnMissionFailed restores.
		m_deathStage = DeathStage.ShutTomb;
		m_luciusHasBeenCaptured = true;
		grave.Controller.PlayAnimation( "Close" );
		// remove lucius from combat!!!!
		playerLucius.IsAlive = false;
		m_luciusCachedHealth = playerLucius.CurrentData.CurrentHealth;
		m_combatController.UnselectAndMakeGroupFlee(playerLucius);
		m_combatController.DisableForCombat( playerLucius);
		playerLucius.CurrentData.CurrentHealth = 0;
		m_combatController.RegisterForDelete( playerLucius);
		blackthorneCider.Controller.PlayAnimation( "Idle");
		yield return StartCoroutine(DisplayText( StringLocalisation.Localise(@"STRING_QUEST19_PAGE3_INTRO_03"), @"SheriffBlackthorne"));
		yield return StartCoroutine(DisplayText( StringLocalisation.Localise(@"STRING_QUEST19_PAGE3_INTRO_04"), @"Emelia"));
		yield return StartCoroutine(DisplayText( StringLocalisation.Localise(@"STRING_QUEST19_PAGE3_INTRO_05"), @"SheriffBlackthorne"));
		// The sheriff's nav agent was turned off by JumpSherif and must be switched back on before
		// he can follow _questBlackthroneMove.
		blackthorneCider.MovementController.EnableNavMeshAgent(true);
		blackthorneCider.AllowMovement(true);
		blackthorneCider.IsRunning = true;
		blackthorneGuard1.IsRunning = true;
		blackthorneGuard3.IsRunning = true;
		blackthorneCider.GoAndFollowPath( Page.GetPathByName(@"_questBlackthroneMove"), false, true);
		blackthorneGuard1.GoAndFollowPath( Page.GetPathByName(@"_questBlackthroneGuardMove8"), false, true);
		blackthorneGuard3.GoAndFollowPath( Page.GetPathByName(@"_questBlackthroneGuardMove10"), false, true);
		// Gives the sheriff and guards three seconds to move off before the final line and the
		// return of input.
		yield return new WaitForSeconds( 3.0f);
		yield return StartCoroutine(DisplayText( StringLocalisation.Localise(@"STRING_QUEST19_PAGE3_INTRO_06"), GetAliveHeroName()));
		m_combatController.InputEnabled = true;
		Invoke( "StartPart6", 1.0f);
	}
	public void StartPart6()
	{
		StartCoroutine( luciusCutscenePart6());
	}
	IEnumerator luciusCutscenePart6()
	{
		// Restarts every idle unit except the tomb. It then shows the destroy objective and starts
		// the first tracked wave, whose groups arrive 5, 15, 30, 40, 50 and 60 seconds later on
		// alternating directions of the bush paths.
		PlayerHUD.Instance.EnableHUD();
		
		List<CombatEntity> exception = new List<CombatEntity>();
		exception.Add(grave);
		m_combatController.ForceAllIdleToRestart(exception);
		luciusCaptured	= true;
		
		PlayerHUD.Instance.ShowAreaProgressBar(true);
		m_areaProgress = string.Format( StringLocalisation.Localise(@"STRING_MISSIONTYPE_DESTROY") + @" " + GetObjectName());
		PlayerHUD.Instance.ShowMidScreenMessage(m_areaProgress, 1.5f);
		PlayerHUD.Instance.ShowMissionObjectives(m_areaProgress, 1, 1);
			
		m_Enemy1ID = CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasicWithArchers2", PathName = "Bush3", EnemyNumber = 2, InitialDelay = 5f, Behaviour = CombatBehaviour.FocusedAggressive });
        m_Enemy2ID = CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasicWithArchers2", PathName = "Bush3", EnemyNumber = 2, PathReversed = true, InitialDelay = 15f, Behaviour = CombatBehaviour.FocusedAggressive });
        m_Enemy3ID = CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasicWithArchers2", PathName = "Bush2", EnemyNumber = 2, InitialDelay = 30f, Behaviour = CombatBehaviour.FocusedAggressive });
        m_Enemy4ID = CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasicWithArchers3", PathName = "Bush2", EnemyNumber = 2, PathReversed = true, InitialDelay = 40f, Behaviour = CombatBehaviour.FocusedAggressive });
        m_Enemy5ID = CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasicWithArchers3", PathName = "Bush1", EnemyNumber = 2, InitialDelay = 50f, Behaviour = CombatBehaviour.FocusedAggressive });
        m_Enemy6ID = CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasicWithArchers3", PathName = "Bush1", EnemyNumber = 2, PathReversed = true, InitialDelay = 60f, Behaviour = CombatBehaviour.FocusedAggressive });
        SetAllPlayerGroupsVisible( true);
		yield break;
	}

	public override void OnFinalWaypointReached(CombatEntity entity)
	{
		// Only Lucius's arrival while in GetInPos continues the cutscene. Other entities finishing
		// paths are ignored here.
		if(entity == playerLucius && m_deathStage == DeathStage.GetInPos)
		{
			StartCoroutine( luciusCutscenePart2());
		}
	}
	
	/// <summary>
	/// The spawners are stopped before completion, so Update's respawn and the timed wave groups no
	/// longer feed enemies into the end screen. Because luciusCaptured is true by now, the HUD
	/// receives the base tomb progress.
	/// </summary>
	protected override void TriggerMissionComplete()
	{
		StopAllSpawners();
		SetAllPlayerGroupsVisible(false);
		ActuallyTriggerMissionComplete();
		PlayerHUD.Instance.UpdateMissionAreaProgress(GetAreaProgress());
		PlayerHUD.Instance.ShowAreaProgressBar(false);
		StopListeningToEvents();
	}
	/// <summary>
	/// Pauses the game timer while the outro plays. The first line goes to the first of Emelia,
	/// Robin and Turk who is alive, and the second to the first living one of Robin, Turk and
	/// Emelia. If none are alive, no line is shown, but completion still follows.
	/// </summary>
	IEnumerator MissionEnd()
	{
		App.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		if(playerEmelia != null && playerEmelia.IsAlive)
		{
			yield return StartCoroutine( DisplayText( StringLocalisation.Localise(@"STRING_QUEST19_PAGE3_OUTRO_01"), @"Emelia"));
		}else if(playerRobin != null && playerRobin.IsAlive)
		{
			yield return StartCoroutine( DisplayText( StringLocalisation.Localise(@"STRING_QUEST19_PAGE3_OUTRO_01"), @"Robin"));
		}else if(playerTurk != null && playerTurk.IsAlive)
		{
			yield return StartCoroutine( DisplayText( StringLocalisation.Localise(@"STRING_QUEST19_PAGE3_OUTRO_01"), @"Turk"));
		}
		
		if( playerRobin != null && playerRobin.IsAlive)
		{
			yield return StartCoroutine( DisplayText( StringLocalisation.Localise(@"STRING_QUEST19_PAGE3_OUTRO_02"), @"Robin"));
		}else if(playerTurk != null && playerTurk.IsAlive)
		{
			yield return StartCoroutine( DisplayText( StringLocalisation.Localise(@"STRING_QUEST19_PAGE3_OUTRO_02"), @"Turk"));
		}else if( playerEmelia != null && playerEmelia.IsAlive)
		{
			yield return StartCoroutine( DisplayText( StringLocalisation.Localise(@"STRING_QUEST19_PAGE3_OUTRO_01"), @"Emelia"));
		}
		App.Instance.GameTimer.Pause(false);
		
		// updateAreaProgress is cleared before TriggerMissionComplete so the final HUD update
		// comes only from that method.
		updateAreaProgress = false;
		TriggerMissionComplete();
	}
	// called if objective completed
	public override void OnMissionSuccess()
	{
		base.OnMissionSuccess();
		// Lucius stays captured after a win and has full health on his tree character.
		luciusTree.IsCaptured = true;
		luciusTree.CharacterData.CurrentHealth = luciusTree.CharacterData.MaxHealth;
		SetAllPlayerGroupsVisible( false);
	}
	// called if objective not completed
	public override void OnMissionFailed()
	{
		base.OnMissionFailed();
		if( m_luciusHasBeenCaptured)
		{
			// A failed run gives back the health he had at capture. If he was never captured, his
			// tree health is left as the mission left it.
			luciusTree.CharacterData.CurrentHealth = m_luciusCachedHealth;
		}
	}
	
	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
    {
        // Each destroyed group from the current tracked wave adds one. Six matches mean the whole
        // wave is gone; for example, groups from spawners 1 to 6 dying in any order bring
        // killCount to 6.
        if (spawnerID == m_Enemy1ID)
        {
            killCount++;
        }
        if (spawnerID == m_Enemy2ID)
        {
            killCount++;
        }
        if (spawnerID == m_Enemy3ID)
        {
            killCount++;
        }
        if (spawnerID == m_Enemy4ID)
        {
            killCount++;
        }
        if (spawnerID == m_Enemy5ID)
        {
            killCount++;
        }
        if (spawnerID == m_Enemy6ID)
        {
            killCount++;
        }
    }
    protected void Update()
    {
        // The count is reset before respawning so the wave is created only once. The new wave uses
        // longer delays, from 35 to 80 seconds, and its IDs replace the old ones, so only the new
        // groups count next.
        if (killCount >= 6)
        {
            killCount = 0;
			m_Enemy1ID = CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasicWithArchers2", PathName = "Bush3", EnemyNumber = 2, InitialDelay = 35f, Behaviour = CombatBehaviour.FocusedAggressive });
            m_Enemy2ID = CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasicWithArchers2", PathName = "Bush3", EnemyNumber = 2, PathReversed = true, InitialDelay = 45f, Behaviour = CombatBehaviour.FocusedAggressive });
            m_Enemy3ID = CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasicWithArchers2", PathName = "Bush2", EnemyNumber = 2, InitialDelay = 60f, Behaviour = CombatBehaviour.FocusedAggressive });
            m_Enemy4ID = CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasicWithArchers3", PathName = "Bush2", EnemyNumber = 2, PathReversed = true, InitialDelay = 70f, Behaviour = CombatBehaviour.FocusedAggressive });
            m_Enemy5ID = CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasicWithArchers3", PathName = "Bush1", EnemyNumber = 2, InitialDelay = 70f, Behaviour = CombatBehaviour.FocusedAggressive });
            m_Enemy6ID = CreateSpawner(new SpawnConfig { EnemyGroupName = @"SwordsmenBasicWithArchers3", PathName = "Bush1", EnemyNumber = 2, PathReversed = true, InitialDelay = 80f, Behaviour = CombatBehaviour.FocusedAggressive });
        }
    }
}
