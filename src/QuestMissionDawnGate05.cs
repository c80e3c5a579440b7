/*
 * Runs a scripted boss page. Setup places an unkillable sheriff and four guard spawners, rewrites
 * the player entry paths and starts the intro camera on the sheriff. Once players deploy, a
 * cutscene sends the guards running to a target path, lands Shinkin with a temporary radius-damage
 * hook, sends the sheriff away, and hands Shinkin to combat with a quarter of its health removed.
 * Update watches Shinkin's health and, below 5%, plays a retreat cutscene that completes the
 * mission. Each cutscene brackets its work with PushStage(CUTSCENE) and PopStage, and Shinkin must
 * already be deployed by the intro before the hook or the retreat check can use it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionDawnGate05 : EmptyMission
{
    private TreeCamera m_camera;    
    private CombatEntity m_sheriff;
    private CombatEntity m_shinkin;

    /// <summary>
    /// Raised as soon as the retreat cutscene starts, so Update launches it only one time.
    /// </summary>
    private bool m_shinkinRetreat = false;

    /// <summary>
    /// Spawner IDs returned by CreateSpawner during setup; the intro cutscene turns each ID back
    /// into its live entities.
    /// </summary>
    private List<int> SheriffsGuardsSpawner = new List<int>();
    private List<CombatEntity> SheriffsGuards = new List<CombatEntity>();


    public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }

    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    protected override string GetAreaProgress()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL") + " " +
                    StringLocalisation.Localise("STRING_MISSION_TARGET_SHINKIN");
    }

    protected override string GetMissionObjectivesDescription()
    {
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMY_DESC"),
            StringLocalisation.Localise("STRING_MISSION_TARGET_SHINKIN"));
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_sheriff = DeployEnemy(new EnemyConfig
        {
            CharID = "SheriffBlackthorne",
            PathName = "_QuestSheriff"
        });
        // The sheriff cannot die on this page; during the intro cutscene it runs off along
        // _QuestSheriffRetreat instead.
        m_sheriff.CanBeKilled = false;

        // Setup the enemy army that surround sheriff
        SheriffsGuardsSpawner.Add(CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenWithLeader3",
            PathName = "_QuestSheriffGuard1",
            EnemyNumber = 6
        }));

        SheriffsGuardsSpawner.Add(CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenWithLeader3",
            PathName = "_QuestSheriffGuard2",
            EnemyNumber = 6
        }));

        SheriffsGuardsSpawner.Add(CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenBasic4",
            PathName = "_QuestSheriffGuard3",
            EnemyNumber = 2
        }));

        SheriffsGuardsSpawner.Add(CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenBasic4",
            PathName = "_QuestSheriffGuard4",
            EnemyNumber = 2
        }));

        CombatPath path1 = m_currentPage.GetPathByName("PlayerEntry1");
        // Overrides the z of the first two nodes on each of the three PlayerEntry paths, so each
        // of those paths needs at least two nodes.
        path1.nodes[0].pos.z = 14230f;
        path1.nodes[1].pos.z = 14924f;

        CombatPath path2 = m_currentPage.GetPathByName("PlayerEntry2");
        path2.nodes[0].pos.z = 14230f;
        path2.nodes[1].pos.z = 14924f;

        CombatPath path3 = m_currentPage.GetPathByName("PlayerEntry3");
        path3.nodes[0].pos.z = 14230f;
        path3.nodes[1].pos.z = 14924f;

        m_camera = m_combatController.CombatCamera;

        StartCoroutine(IntroCamera());
    }

    protected override void OnPlayerDeployed()
    {
        StartCoroutine(IntroCutscene());
    }

    private IEnumerator IntroCamera()
    {
        // focus on the boss before unpausing
        m_camera.PointTo(m_currentPage.GetPathByName("_QuestSheriff").transform.position, false, true, 2.5f);
        yield return new WaitForSeconds(2.5f);
    }

    private void SetupShinkinForwardEventHook()
    {
        // Attached just after Shinkin is deployed in the intro and detached before it enters the
        // play area, so the blast only fires during the landing sequence.
        m_shinkin.OnSpecialDamage += DoSpecialDamage;
    }

    private void RemoveShinkinEventHook()
    {
        m_shinkin.OnSpecialDamage -= DoSpecialDamage;
    }

    private void DoSpecialDamage()
    {
        // Deals radius damage centred on Shinkin's current position, using Shinkin's alliance and
        // Shinkin itself as the source.
        CombatController.GetInstance().TriggerRadiusDamage(9999, 600, 360, m_shinkin.transform.position, m_shinkin.Alliance, m_shinkin, string.Empty, true);
    }

    private IEnumerator IntroCutscene()
    {
        // Pause the combat.
        m_combatController.PushStage(BattleStage.CUTSCENE);

        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        PlayerHUD.Instance.DisableHUD();

        // Pause
        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);

        PlayerHUD.Instance.DisableHUD();

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise(
            "STRING_QUEST24_PAGE5_CUTSCENE1_01"), "SheriffBlackthorne"));

        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        // Setup the guard to march on the sheriff
        CombatPath path = m_currentPage.GetPathByName("_QuestSheriffGuardTarget");
        foreach (int spawnIndex in SheriffsGuardsSpawner)
        {
            // Members are read from the spawners here rather than in setup, so only the entities
            // that exist at this point are sent to march.
            List<CombatEntity> spawnedEnemies = GetAllEntitiesFromSpawner(spawnIndex);
            foreach (CombatEntity en in spawnedEnemies)
            {                
                SheriffsGuards.Add(en);
                en.GoAndFollowPath(path, false, true);
                en.IsRunning = true;
                en.CanDropLoot = false;
                en.CurrentData.AddStatBonus(StatType.Movement, 0.5f); //50%
            }            
        }

        CombatPath CameraPath = m_currentPage.GetPathByName("_QuestCameraShinkin");
        m_camera.PointTo(CameraPath.transform.position, false, true, 3f);
        yield return new WaitForSeconds(3f);

        m_shinkin = DeployEnemy(new EnemyConfig
            {
                CharID = "EvilWakabaLarge",
                PathName = "_QuestCameraShinkin"
            });

        m_combatController.AddIndicator(m_shinkin.CombatGroup, ObjectiveType.Shinkin);
        // Shinkin starts disabled and unkillable, so damage cannot finish it; the page ends
        // through the health check in Update instead.
        m_shinkin.SetDisabledFlag();
        m_shinkin.CanBeKilled = false;

        m_shinkin.Controller.OverrideDirection(OscarDirection.S);
        m_shinkin.ClearStates();
        SetupShinkinForwardEventHook();

        // States were cleared above, so Idle is set as the default before the Landing animation is
        // pushed on top of it.
        m_shinkin.StartDefaultState(CombatState.Idle);

        m_shinkin.Push(CombatState.Animation, new CombatEvent(CombatEventType.Params, "Landing"));
        m_sheriff.Controller.ShowHealthBar(false, false);

        // Waits for the full length of the Landing clip before the second dialogue line.
        yield return new WaitForSeconds(m_shinkin.Controller.GetAnimationDuration("Landing"));

        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise(
            "STRING_QUEST24_PAGE5_CUTSCENE1_02"), "SheriffBlackthorne"));

        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        m_sheriff.GoAndFollowPath(Page.GetPathByName("_QuestSheriffRetreat"), false, true);
        m_sheriff.IsRunning = true;

        yield return new WaitForSeconds(1.5f);

        m_camera.PointTo(new Vector3(0f, 0f, 15224f), false, true, 2.5f);
        yield return new WaitForSeconds(2.5f);

        m_shinkin.SpecialParticles = true;
        RemoveShinkinEventHook();
        // The hook is removed before Shinkin enters play, so from here on its special damage no
        // longer triggers the radius blast.
        m_shinkin.EnterPlayArea(true);

        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);

        yield return new WaitForSeconds(2f);

        // remove pause
        m_combatController.PopStage();

        // remove 25 % from shinkin health
        m_shinkin.CurrentData.CurrentHealth = m_shinkin.CurrentData.CurrentHealth - m_shinkin.CurrentData.CurrentHealth / 4;

        SetAllPlayerGroupsVisible(true);
    }

    private void Update()
    {
        // Polls every frame and needs Shinkin below 5% normalised health, e.g. 0.04 starts the
        // retreat while 0.05 does not; m_shinkin stays null until the intro deploys it.
        if (m_shinkin != null && !m_shinkinRetreat && m_shinkin.GetHealthNormalised() < 0.05f)
        {
            StartCoroutine(ShinkinRetreatCutscene());
            m_shinkinRetreat = true;
        }
    }

    private IEnumerator ShinkinRetreatCutscene()
    {
        // Pause the combat.
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        // Disabling Shinkin and clearing its states keeps it from acting while the Death and Fly
        // animations are played by hand.
        m_shinkin.SetDisabledFlag();
        m_shinkin.ClearStates();

        // shade the hud
        PlayerHUD.Instance.DisableHUD();

        // cutscene starts here:
        
        m_camera.PointTo(m_shinkin.transform.position, false, true, 0.5F);
        yield return new WaitForSeconds(0.5F);

        // Shinkin dies
        m_shinkin.Controller.PlayAnimation("Death");
        // Waits for the Death clip plus one extra second before Shinkin turns north and flies off.
        yield return new WaitForSeconds(m_shinkin.Controller.GetAnimationDuration("Death") + 1F);

        // Shinking retreat:-
        CombatPath path = Page.GetPathByName("_QuestShinkinRetreat");
        m_shinkin.Controller.OverrideDirection(OscarDirection.N);
        m_shinkin.Controller.PlayAnimation("Fly");

        // Tweens Shinkin to the second node of _QuestShinkinRetreat over 2 seconds while the
        // camera follows it, so that path needs at least two nodes.
        TweenPosition.Begin(m_shinkin.gameObject, 2.0F, path.nodes[1].pos);
        m_camera.PointTo(path.nodes[1].pos, false, true, 2.0F);
        yield return new WaitForSeconds(2.0F);

        // Pan camera to hero.
        m_camera.PointTo(GetAliveHero().transform.position, false, true, 1.0F);
        yield return new WaitForSeconds(1.0F);

        // unpause combat
        m_combatController.PopStage();

        SetAllPlayerGroupsVisible(false);
        // Player groups are hidden and the mission completed only after the cutscene stage has
        // been popped.
        TriggerMissionComplete();
    }
}
