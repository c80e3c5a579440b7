/*
 * A destroy-object mission whose single target is a cell cart deployed on the "_QuestShinkinCage"
 * path with a Defense bonus and a target marker. OnMissionSetup places the cart, the spawners and
 * the objects, then starts a camera sweep; OnPlayerDeployed plays a dialogue cutscene that ends by
 * showing the objectives. Update watches the cart's health and, the first time it drops below
 * full, swaps the road spawner for a reinforcement spawner. When the cart is destroyed,
 * OnEntityDestroyed starts the outro: a Shinkin character appears at the cage and flies to the end
 * of the escape path before TriggerMissionComplete is called.
 */
using UnityEngine;
using System.Collections;

public class QuestMissionDawnGate01 : DestroyObjectsMission
{        
    /// <summary>
    /// m_CellCart is the mission target, and Update and OnEntityDestroyed both compare against it.
    /// Update reads its health every frame, so OnMissionSetup has to assign it first.
    /// </summary>
    CombatEntity m_CellCart,m_Shinkin;
    TreeCamera m_camera;
    /// <summary>
    /// These hold spawner handles returned by CreateSpawner, with -1 meaning none has been created
    /// yet. m_reinforcments doubles as the one-shot guard in Update: once it holds a handle, the
    /// spawner swap is never repeated.
    /// </summary>
    int m_reinforcments = -1, m_roadSoldiers = -1;
    
    public QuestMissionDawnGate01()
    {

    }

    public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }

    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CAGE_NAME");
    }

    protected override float DelayMissionCompleteTime()
    {
        return 0.0f;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // The camera is cached here because the intro, cutscene and outro coroutines all move it.
        m_camera = m_combatController.CombatCamera;

        m_CellCart = DeployEnemy(new EnemyConfig(){CharID = "ObstacleCell", PathName = "_QuestShinkinCage", Alliance = CombatAlliance.Enemy});                
        // The cart is deployed on the same path that the outro later uses to place Shinkin, so the
        // escape appears to start from the cage.
        m_CellCart.CurrentData.AddStatBonus(StatType.Defense, 0.8f);
        AddMarker(m_CellCart, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), Vector3.zero, ObjectiveType.Cell, true);

        // Add the road spawners
        m_roadSoldiers = CreateSpawner(new SpawnConfig(){EnemyGroupName = "SwordsmenWithLeader2", PathName = "Road2", EnemyNumber = 4, TotalGroupsToSpawn = 4, SpawnDelay = 60.0f, InitialDelay = 6.0f});

        // Add the camfire
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

        // Sentry Spawners
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "SwordsmenBasic1", PathName = "Sentry1", EnemyNumber = 1});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "ArchersBasic1", PathName = "Sentry2", EnemyNumber = 1});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "SwordsmenBasic1", PathName = "Sentry3", EnemyNumber = 1});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "ArchersBasic1", PathName = "Sentry4", EnemyNumber = 1});

        // Objects
        DeployEnemy(new EnemyConfig(){CharID = "ArcheryTowerMedium", PathName = "ObjectLarge5"});
        DeployEnemy(new EnemyConfig(){CharID = "FoodBox", PathName = "ObjectSmall3"});

        // Defenders
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "AlchemistBasic3", PathName = "Sentry11", EnemyNumber = 1});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "SwordsmenBasic2", PathName = "Sentry13", EnemyNumber = 2});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "HeavySwordsmenBasic1", PathName = "Sentry6", EnemyNumber = 2});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "ArchersBasic3", PathName = "Sentry10", EnemyNumber = 2});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "ArchersBasic2", PathName = "ObjectSmall2", EnemyNumber = 1});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "SwordsmenBasic2", PathName = "Sentry7", EnemyNumber = 1});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "HeavySwordsmenBasic1", PathName = "Sentry8", EnemyNumber = 1});               

        // This sweep runs during setup, separately from the dialogue cutscene that
        // OnPlayerDeployed starts later.
        StartCoroutine(IntroCamera());
    }

    IEnumerator IntroCamera()
    {        
        // The zero-duration PointTo snaps the camera half a view height before LimitZBegin, and
        // the zero wait yields a frame. The second call then pans past LimitZEnd by the same half
        // height over 2.5 seconds.
        m_camera.PointTo(new Vector3(0, 0, base.m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true, 0.0f);
        yield return new WaitForSeconds(0.0f);
        m_camera.PointTo(new Vector3(0, 0, base.m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()), false, true, 2.5f);
        yield return new WaitForSeconds(2.5f);
    }

    protected override void OnPlayerDeployed()
    {
        StartCoroutine(IntroCutscene());
    }

    IEnumerator IntroCutscene()
    {                
        // Pushing the CUTSCENE stage is paired with the PopStage at the end of this coroutine. The
        // pause and HUD calls below leave the timer paused while the text is shown.
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();
        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();

        // The coroutine waits for DisplayText to finish, so the camera pan below only starts after
        // the dialogue closes.
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST24_PAGE1_INTRO_ALT"), "Wakaba"));        
        
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        m_camera.PointTo(new Vector3(0, 0, base.m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true, 2.5f);
        yield return new WaitForSeconds(2.5f);

        // Objectives are shown here because ShouldShowObjectivesAtStart returns false.
        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
        yield return new WaitForSeconds(2.0f);
        m_combatController.PopStage();
    }

    protected virtual void Update()
    {        
        // Any damage counts, because a health of 0.99 already passes the test. On that frame the
        // road spawner is removed and replaced by two groups of four that spawn 30 seconds apart
        // on the reversed Bush1 path.
        if(m_CellCart.GetHealthNormalised() < 1.0f && m_reinforcments == -1)
        {
            DestroySpawner(m_roadSoldiers);
            m_reinforcments = CreateSpawner(new SpawnConfig(){EnemyGroupName = "SwordsmenWithLeader2", PathName = "Bush1", PathReversed = true, EnemyNumber = 4, TotalGroupsToSpawn = 2, SpawnDelay = 30.0f});
        }
    }        

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        if(entity == m_CellCart)
        {
            // Only the cart's destruction starts the outro; other destroyed entities are ignored
            // here.
            StartCoroutine(OutroCutscene());
        }
    }

    IEnumerator OutroCutscene()
    {
        // Spawners are stopped and the player's enemies are sent into retreat before the
        // 0.2-second wait and the cutscene stage.
        StopAllSpawners();
        m_combatController.ForceAllPlayerEnemiesToRetreat();
        yield return new WaitForSeconds(0.2f);
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();

        m_combatController.InputEnabled = false;
        m_camera.PointTo(base.m_currentPage.GetPathByName("_QuestShinkinCage").transform.position, false, true, 0.5f);

        m_Shinkin = DeployEnemy(new EnemyConfig(){CharID = "EvilWakabaSmall", PathName = "_QuestShinkinCage"});
        m_Shinkin.IsRunning = true;
        m_Shinkin.AlwaysVisible = true;
        m_Shinkin.name = "EvilWaka";
        // Navigation and states are cleared so the scripted facing, idle state and tween below
        // control Shinkin instead of AI.
        m_Shinkin.DisableNavigation();
        m_Shinkin.ClearStates();
        m_Shinkin.Controller.OverrideDirection(OscarDirection.S);
        m_Shinkin.StartDefaultState(CombatState.Idle);
        m_Shinkin.CreateParticleOnCharacterAttach("CombatAlertedMark_2", BodyPart.Face);
        yield return new WaitForSeconds(2f);

        m_Shinkin.Controller.PlayAnimation("Fly");

        CombatPath wakaPath = m_currentPage.GetPathByName("_QuestShinkinEscape");

        // The position is tweened over 2 seconds to the last node of the escape path, found at
        // index Count - 1.
        TweenPosition.Begin(m_Shinkin.gameObject, 2, wakaPath.nodes[wakaPath.nodes.Count - 1].pos);

        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST24_PAGE1_OUTRO_01"), GetAliveHeroName()));

        // Shinkin is deactivated after the dialogue, then the stage is popped and the mission is
        // completed with no delay.
        m_Shinkin.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);        
        m_combatController.PopStage();
        TriggerMissionComplete();
    }        
}
