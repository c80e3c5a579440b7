/*
 * Runs a market page where two dark knights, each deployed at two thirds of its health, must be
 * killed while Sara fights alongside as a heavily buffed ally whose damage bonus is cancelled.
 * Play opens with an intro pan and the objectives, with the archers frozen in place. The first
 * player-controllable entity to enter the "_Quest_Middle" collider sets my_check, opens three
 * patrol spawners and runs a cutscene in which Sara collapses and the knights turn on a living
 * hero. Update watches the knight-death flags set in OnEntityDestroyed and completes the mission
 * once both knights are down. Completion queues Sara as a reward and plays an outro before the
 * result panel is allowed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionExmouthMarket04 : KillEnemiesMission
{
	/// <summary>
	/// False until the middle collider is entered. It switches the objective text and keeps the
	/// patrol spawners and Sara cutscene from starting twice.
	/// </summary>
	private bool my_check = false;
	private bool my_check1;
    /// <summary>
    /// Spawner id of the archer group, used in OnPlayerDeployed to stop its living members from
    /// moving.
    /// </summary>
    private int ArcherID01 = -1;
    /// <summary>
    /// Set by OnEntityDestroyed; Update completes the mission once both are true.
    /// </summary>
    private bool m_darkKnight1Killed;
    private bool m_darkKnight2Killed;

    /// <summary>
    /// Keeps Update from calling TriggerMissionComplete again on every frame after both knights are
    /// dead.
    /// </summary>
    private bool m_hasTriggeredMissionComplete;
    
    private CombatEntity RogueSpawners04;
    private CombatEntity GuardID01;
    private CombatEntity GuardID02;
    /// <summary>
    /// Patrol spawner ids: -1 means not yet created, and OnGroupDestroyed sets -10 once that
    /// spawner's group is destroyed, so the two states stay distinct.
    /// </summary>
    private int m_Patrol1 = -1;
    private int m_Patrol2 = -1;
    private int m_Patrol3 = -1;
    private int m_Patrol4 = -1;
    
    protected bool CompleteWhenOneEnters = true;
    private TreeCamera m_camera;

    /// <summary>
    /// Always start the camera in the middle of the start. Only pan when mission complete
    /// </summary>
    public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }

    /// <summary>
    /// Don't show the objectives panel at start just yet
    /// </summary>
    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    protected override string GetMissionObjectivesDescription()
    {
        if (!my_check)
        {
            return StringLocalisation.Localise("STRING_QUEST26_PAGE4_OBJECTIVE_01");
        }

        return StringLocalisation.Localise("STRING_QUEST26_PAGE4_OBJECTIVE_03");
    }

    protected override bool ShouldMakeAllPlayerGroupsVisible()
    {
        return true;
    }

    protected override string GetAreaProgress()
    {
        if (!my_check)
        {
            return StringLocalisation.Localise("STRING_QUEST26_PAGE4_OBJECTIVE_01");
        }

        return StringLocalisation.Localise("STRING_QUEST26_PAGE4_OBJECTIVE_03");
    }

    /// <summary>
    /// A high kill target; completion on this page is triggered by the knight check in Update.
    /// </summary>
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 1000;
    }
	
    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
		
		SetAllPlayerGroupsVisible(false);
        m_camera = m_combatController.CombatCamera;
		GuardID01 = DeployEnemy(new EnemyConfig {CharID = "DarkKnight", PathName = "_Quest_Sentry6", Behaviour = CombatBehaviour.FocusedAggressive});
        m_combatController.AddIndicator(GuardID01.CombatGroup, ObjectiveType.DarkKnight, null);
        // Each knight deals itself a third of its current health as damage, so it starts wounded;
        // for example, 900 becomes 600.
        GuardID01.InflictDamage(GuardID01.CurrentData.CurrentHealth / 3, GuardID01, false);
        GuardID01.MovementController.Priority =0;
		
		GuardID02 = DeployEnemy(new EnemyConfig {CharID = "DarkKnightBronze", PathName = "_Quest_Sentry7", Behaviour = CombatBehaviour.FocusedAggressive});
        m_combatController.AddIndicator(GuardID02.CombatGroup, ObjectiveType.DarkKnightBronze, null);
        GuardID02.InflictDamage(GuardID02.CurrentData.CurrentHealth / 3, GuardID02, false);
        // The bronze knight walks along _Quest_Sentry5, the same path Sara is deployed on.
        GuardID02.GoAndFollowPath(Page.GetPathByName("_Quest_Sentry5"), false, false);
        GuardID02.MovementController.Priority =0;

  		// Create Sara last so that she's always on top
		RogueSpawners04 = DeployEnemy(new EnemyConfig{ CharID = "Sara", PathName = "_Quest_Sentry5", Behaviour = CombatBehaviour.FocusedAggressive, Alliance = CombatAlliance.Ally});
		// The health bonus is added in two steps: first 20 times the stat read here, then 1.5
		// times the stat read again after that first bonus. Swapping the two lines would change
		// the total.
		float CurrentHealth = RogueSpawners04.CurrentData.GetStat(StatType.Health);
		RogueSpawners04.CurrentData.AddStatBonus(StatType.Health, CurrentHealth * 20f);
        RogueSpawners04.CurrentData.AddStatBonus(StatType.Health, RogueSpawners04.CurrentData.GetStat(StatType.Health) * 1.5f);
		RogueSpawners04.CurrentData.AddStatBonus(StatType.Defense, 1f);
		// Adds the negative of the current damage bonus, so Sara's net damage bonus cancels out.
		float CurrentDamage = RogueSpawners04.CurrentData.GetStatBonus(StatType.Damage);
		RogueSpawners04.CurrentData.AddStatBonus(StatType.Damage, -CurrentDamage);		

		CreateSpawner(new SpawnConfig {
			EnemyGroupName = "SwordsmenWithHeavy2", 
			PathName = "Sentry13", 
			EnemyNumber = 3,
			InitialDelay = 0
		});

        // The id is kept so OnPlayerDeployed can find these archers.
        ArcherID01 = CreateSpawner(new SpawnConfig
				{ EnemyGroupName = "ArchersBasic3", 
					PathName = "Sentry11", 
					EnemyNumber = 3,
					InitialDelay = 0
				});


    }
	
	
	
    protected override void OnPlayerDeployed()
    {	
		// Only the archers still alive are frozen; the rest of the intro runs in IntroCutscene.
		List<CombatEntity> combatEntityFromSpawnerList = GetAllEntitiesFromSpawner(ArcherID01);
		
		foreach(CombatEntity archer in combatEntityFromSpawnerList)
		{
			if(archer.IsAlive)
			{
				archer.AllowMovement(false);
			}
		}
		StartCoroutine(IntroCutscene());
    }

    /// <summary>
    /// Started from TriggerMissionComplete. It brings Sara back into play with a vanishing effect,
    /// walks her and each group leader to closing spots, runs the dialogue and only then allows the
    /// result panel.
    /// </summary>
    private IEnumerator OutroCutscene()
    {
        yield return new WaitForSeconds(2);
        m_camera.PointTo(Page.GetPathByName("Sentry5").transform.position, false, true, 1);
        yield return new WaitForSeconds(1);
        CombatController.GetInstance().CreateEffect("Vanishing_02", RogueSpawners04.gameObject.transform.position, null, false, 1);
        RogueSpawners04.EnterPlayArea(true);
        RogueSpawners04.IsInvisible = false;
        RogueSpawners04.AllowMovement(true);
        RogueSpawners04.GoAndFollowPath(Page.GetPathByName("_Quest_Sentry8"), false, true);
        List<CombatGroup> playerGroups = m_combatController.GetPlayerGroups();

        // One path per group index from 0 to 3; the third and fourth groups share _Quest_Sentry11.
        string[] paths = new string[] { "_Quest_Sentry9", "_Quest_Sentry10", "_Quest_Sentry11", "_Quest_Sentry11" };
        for (int hero = 0; hero < playerGroups.Count; hero++)
        {
            CombatGroup grp = playerGroups[hero];
            // Groups without a leader are skipped.
            if (grp.GetLeader() != null)
            {
                grp.GetLeader().GoAndFollowPath(Page.GetPathByName(paths[hero]), false, true);
            }
        }

        yield return new WaitForSeconds(2.5f);
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST26_PAGE4_OUTRO_01"), "Sara"));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST26_PAGE4_OUTRO_02"), GetAliveHeroName()));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST26_PAGE4_OUTRO_03"), "Sara"));
        // Setting this after the dialogue lets the result panel appear, which
        // TriggerMissionComplete held back.
        m_showResultPanel = true;

    }

    /// <summary>
    /// Started by the first entry into the middle collider. It pauses the game timer inside a
    /// cutscene stage, disables Sara so she plays dazed and then death animations and turns
    /// passive, then unpauses, sends both knights at a living hero and hands control back.
    /// </summary>
    private IEnumerator SaraCutscene()
    {
        m_camera.PointTo(Page.GetPathByName("Sentry5").transform.position, false, true, 1);
        yield return new WaitForSeconds(1);

        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();
        GuardID02.MovementController.Priority = 0;
        RogueSpawners04.IsInvisible = true;
        RogueSpawners04.Controller.HideHealthBar();
        RogueSpawners04.AllowMovement(false);
        RogueSpawners04.DisableNavigation();
        RogueSpawners04.SetDisabledFlag();
        RogueSpawners04.Controller.PlayAnimation("Dazed");
        yield return new WaitForSeconds(2);
        // After ClearStates, invisibility and the hidden health bar are applied again, so Sara
        // stays hidden once her states are cleared.
        RogueSpawners04.ClearStates();
        RogueSpawners04.IsInvisible = true;
        RogueSpawners04.Controller.HideHealthBar();
        RogueSpawners04.Controller.PlayAnimation("Death");
        RogueSpawners04.BecomePassive();
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST26_PAGE4_INTRO_02"), GetAliveHeroName()));
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        CombatEntity relevantHero = GetAliveHero();
        // If no hero is alive, the knights get no new attack order.
        if (relevantHero != null)
        {
            GuardID01.PushOnDefaultOrSwapState(CombatState.Attacking, new CombatEvent(CombatEventType.Params, relevantHero));
            GuardID02.PushOnDefaultOrSwapState(CombatState.Attacking, new CombatEvent(CombatEventType.Params, relevantHero));
        }
        m_camera.PointTo(Page.GetPathByName("ObjectSmall5").transform.position, false, true, 1);
        yield return new WaitForSeconds(1);
        if (relevantHero)
        {
            relevantHero.AlwaysVisible = true;
        }
        PlayerHUD.Instance.EnableHUD();
        // EnableHUD and PopStage close the HUD and stage changes made earlier in this coroutine.
        m_combatController.PopStage();
    }

    private void SetAllEnemysVisible(CombatAlliance alliance, bool visible)
    {
        foreach (CombatEntity entity in m_combatController.GetActiveEntities(alliance))
        {
            entity.AlwaysVisible = visible;
        }
    }
	
	/// <summary>
	/// Marks a patrol id as -10 when its group is destroyed; Update sets my_check1 once all four
	/// ids are -10.
	/// </summary>
	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
    {
        base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);
		if(spawnerID == m_Patrol1)
		{
			m_Patrol1 = -10;
		}
		if(spawnerID == m_Patrol2)
		{
			m_Patrol2 = -10;
		}
		if(spawnerID == m_Patrol3)
		{
			m_Patrol3 = -10;
		}
		if(spawnerID == m_Patrol4)
		{
			m_Patrol4 = -10;
		}
    }

	
    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);
        if (entity == GuardID01)
        {
            m_darkKnight1Killed = true;
        }
        if (entity == GuardID02)
        {
            m_darkKnight2Killed = true;
        }
    }
	
    /// <summary>
    /// Runs the base completion, then clears m_showResultPanel so the panel waits for
    /// OutroCutscene, and queues a level 15 Sara as the pending reward.
    /// </summary>
    protected override void TriggerMissionComplete()
    {
        base.TriggerMissionComplete();
        m_showResultPanel = false;
        Character c = CreateCharacter("Sara", 15);
        MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward(c);
        StartCoroutine(OutroCutscene());
    }

    protected virtual void Update()
    {   
         if (m_Patrol1 == -10 && m_Patrol2 == -10 && m_Patrol3 == -10 && m_Patrol4 == -10 && !my_check1)
		{
			my_check1 = true;
		}   
		//end mission if guards are killed
        if (m_darkKnight1Killed && m_darkKnight2Killed && !m_hasTriggeredMissionComplete)
        {
            m_hasTriggeredMissionComplete = true;
            TriggerMissionComplete();
        }
    }
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);
        // Only the first player-controllable entry into _Quest_Middle counts, since my_check
        // blocks later entries. The three patrols share Bush5 and start after delays of 0, 5 and
        // 10.
        if (entity.IsPlayerControllable && collider == "_Quest_Middle" && !my_check)
        {
     		m_Patrol1 = CreateSpawner(new SpawnConfig {
				EnemyGroupName = "SwordsmenWithHeavy2", 
				PathName = "Bush5", 
				EnemyNumber = 2,
				InitialDelay = 0
			});
            
     		m_Patrol2 = CreateSpawner(new SpawnConfig {
				EnemyGroupName = "SwordsmenBasic2", 
				PathName = "Bush5", 
				EnemyNumber = 2,
				InitialDelay = 5
			});
            
     		m_Patrol3 = CreateSpawner(new SpawnConfig {
				EnemyGroupName = "SwordsmenBasic2", 
				PathName = "Bush5", 
				EnemyNumber = 2,
				InitialDelay = 10
			});
            
            my_check = true;
            StartCoroutine(SaraCutscene());
        }
    }

    /// <summary>
    /// Started from OnPlayerDeployed. It pans to Sentry5, shows the intro line, then chains
    /// IntroCutscene2 without waiting for it.
    /// </summary>
    private IEnumerator IntroCutscene()
    {
        m_camera.PointTo(Page.GetPathByName("Sentry5").transform.position, false, true, 1);
        yield return new WaitForSeconds(1);
        PlayerHUD.Instance.DisableHUD();
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST26_PAGE4_INTRO_01"), GetAliveHeroName()));
        PlayerHUD.Instance.EnableHUD();
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(IntroCutscene2());
    }

    private IEnumerator IntroCutscene2()
    {
        // Unless the middle has already been entered, my_check is still false here, so the
        // objectives show STRING_QUEST26_PAGE4_OBJECTIVE_01.
        m_camera.PointTo(Page.GetPathByName("Sentry13").transform.position, false, true, 2);
        yield return new WaitForSeconds(2);
        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
        yield return new WaitForSeconds(0.5f);
    }
}
