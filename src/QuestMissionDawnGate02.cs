/*
 * A reach-the-waypoint mission with a 100-second limit, completed when one entity enters the "Top"
 * collider. OnMissionSetup places a barricade, wolf and frog spawners and an optional health box,
 * then starts IntroCutscene01, in which Shinkin flies along the escape path and the camera
 * follows. OnPlayerDeployed starts IntroCutscene02, which shows dialogue and objectives and then
 * sets m_timerStarted. Update counts m_timeLeft down with the game timer's delta and triggers
 * failure at zero, while OnMissionSuccess clears the flag so the countdown stops.
 */
using UnityEngine;
using System.Collections;
using System;

public class QuestMissionDawnGate02 : ReachWaypointMission
{
    // Timer-------------------------
    protected TimeSpan m_timeLeft;
    /// <summary>
    /// This stays false until IntroCutscene02 finishes, and it is set false again on success.
    /// Update only counts down while it is true.
    /// </summary>
    protected bool m_timerStarted = false;  
    //--------------------------------

    CombatEntity m_Shinkin;
    TreeCamera m_camera;
    
    public QuestMissionDawnGate02()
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

    protected override bool CompleteWhenOneEnters()
    {
        return true;
    }

    protected override string NameOfCollider()
    {
        return "Top";
    }

    protected override string GetMissionObjectivesDescription()
    {
        // The remaining time is passed as TotalMinutes, so a full 100 seconds is sent as about
        // 1.67 minutes.
        return string.Format(StringLocalisation.Localise("STRING_MISSION_OBJECTIVE_QUEST24_PAGE2"), TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.Custom;
    }

    public override string GetSecondaryObjectiveString()
    {
        // The secondary objective line is the localised label, a colon, and the same formatted
        // remaining time.
        return StringLocalisation.Localise("STRING_MISSION_SECONDARY_OBJECTIVE_QUEST24_PAGE2") + ": " + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // This must be set before IntroCutscene02 shows the objective text, which formats this
        // value.
        m_timeLeft = TimeSpan.FromSeconds(100);

        EnemyConfig config = new EnemyConfig();
        
        // Add the barricade
        config.CharID = "ObstacleBarricade";
        config.PathName = "_QuestBarricade01";
        DeployEnemy(config);        

        // Enemies
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "DarkWolves", PathName = "Patrol1r", EnemyNumber = 2, Alliance = CombatAlliance.Enemy});

        SpawnParticle("sfx_part_DeadVillager", "Campfire", 0);

        // Corner Sentries
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "DarkWolves", PathName = "Sentry1", EnemyNumber = 1, Alliance = CombatAlliance.Enemy});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "DarkWolves", PathName = "Sentry2", EnemyNumber = 1, Alliance = CombatAlliance.Enemy});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "DarkWolves", PathName = "Sentry3", EnemyNumber = 1, Alliance = CombatAlliance.Enemy});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "DarkWolves", PathName = "Sentry4", EnemyNumber = 1, Alliance = CombatAlliance.Enemy});

        // Inner Sentries
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "DarkWolves", PathName = "Sentry7", EnemyNumber = 3, Alliance = CombatAlliance.Enemy});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "DarkWolves", PathName = "Sentry10", EnemyNumber = 3, Alliance = CombatAlliance.Enemy});

        // Bombfrog outposts
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "DarkWolves", PathName = "ObjectLarge3", EnemyNumber = 3, Alliance = CombatAlliance.Enemy});
        // Unlike the other wolf spawners, this one repeats: four groups of three wolves, the first
        // after 10 seconds and the rest 20 seconds apart.
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "DarkWolves", PathName = "Bush2", EnemyNumber = 3, SpawnDelay = 20.0f, InitialDelay = 10.0f, TotalGroupsToSpawn = 4, Alliance = CombatAlliance.Enemy});

        // Defenders
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "BombFrogs", PathName = "Sentry8", EnemyNumber = 1, Alliance = CombatAlliance.Enemy });
        
        CreateAutoObjectSpawner("BombFrogCage", "BombFrogs", "_QuestBombFrogCoup", 20.0f);       

        // The health box is deployed only when TurkInMission returns false.
        if(!TurkInMission())
        {
            // Health Box
            config = new EnemyConfig();
            config.CharID = "HealthBox";
            config.PathName = "ObjectSmall1";
            DeployEnemy(config);
        }

        // m_camera must be assigned before the coroutine starts, because IntroCutscene01 calls
        // PointTo before its first yield, during StartCoroutine itself.
        m_camera = m_combatController.CombatCamera;
        StartCoroutine(IntroCutscene01());
    }

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();
        StartCoroutine(IntroCutscene02());
    }

    public override void OnMissionSuccess()
    {
        base.OnMissionSuccess();
        m_timerStarted = false;
    }

    protected virtual void Update()
    {
        // The Ticks check stops the countdown once it reaches zero, so TriggerMissionFailed fires
        // only once. For example, with 0.01 s left and a 0.02 s delta the value goes negative, is
        // clamped to zero, fails the mission, and is skipped on later frames.
        if (m_timeLeft.Ticks != 0 && m_timerStarted)
        {
            m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));

            if (m_timeLeft.TotalSeconds <= 0)
            {
                m_timeLeft = TimeSpan.Zero;
                TriggerMissionFailed();
            }
        }
    }

    IEnumerator IntroCutscene01()
    {
        // Shinkin starts at the beginning of the escape path, which is the path the DawnGate01
        // outro ends on.
        m_Shinkin = DeployEnemy(new EnemyConfig(){CharID = "EvilWakabaSmall", PathName = "_QuestShinkinEscape", Alliance = CombatAlliance.Enemy});        

        CombatPath path = Page.GetPathByName("_QuestShinkinEscape");

        m_Shinkin.DisableNavigation();
        m_Shinkin.ClearStates();
        m_Shinkin.Controller.OverrideDirection(OscarDirection.S);
        m_Shinkin.StartDefaultState(CombatState.Idle);
        m_Shinkin.Controller.PlayAnimation("Fly");
        // Shinkin's tween and the camera pan both target node 1 over 4 seconds, so the camera
        // tracks the flight.
        TweenPosition.Begin(m_Shinkin.gameObject, 4.0f, path.nodes[1].pos);
        m_camera.PointTo(path.nodes[1].pos, false, true, 4.0f);

        yield return new WaitForSeconds(6.0f);
    }

    IEnumerator IntroCutscene02()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);        
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        m_camera.PointTo(new Vector3(0, 0, base.m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true, 2.5f);
        yield return new WaitForSeconds(2.5f);
        // The game timer is paused only while the dialogue shows, and it resumes before the
        // objectives appear.
        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST24_PAGE2_INTRO_01"), GetAliveHeroName()));        
        
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
        yield return new WaitForSeconds(2.0f);
        m_combatController.PopStage();
        // The countdown begins only after the cutscene stage is popped, so the player gets the
        // full 100 seconds of control.
        m_timerStarted = true;
    }
}
