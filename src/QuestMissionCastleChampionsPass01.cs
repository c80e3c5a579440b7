/*
 * Runs a short survival scene: Emelia and the sheriff are placed during setup, an intro dialogue
 * plays, the sheriff runs off, and three wolf spawners start alongside a 30-second countdown.
 * Update starts OutroScene when either Emelia's health falls to a tenth of her maximum or the
 * countdown reaches zero. Until then, OnGroupDestroyed replaces each destroyed wolf group, using
 * the stored spawner IDs to match each callback to its slot. The outro stops the spawners, freezes
 * Emelia and brings in a lion. It waits for OnFinalWaypointReached to report the lion's arrival,
 * then plays the last line and completes the mission.
 */
using System.Collections;
using System.Collections.Generic;
using com.ootii.Messages;
using com.ootii.Tween.Tweens;
using com.ootii.Tween;
using System;

public class QuestMissionCastleChampionsPass01 : EmptyMission
{
    private TreeCamera m_camera;
    /// <summary>
    /// Health threshold set in DeployPlayer; when Emelia's health reaches or drops below it, Update
    /// ends the fight.
    /// </summary>
    private float m_Emelia_TargetHP;

    /// <summary>
    /// Spawner IDs returned by CreateSpawner, one per wolf slot, and -1 until SpawnEnemies runs.
    /// OnGroupDestroyed compares the destroyed spawner against these to pick the slot to refill,
    /// then overwrites the slot with the replacement's ID.
    /// </summary>
    private int m_wolves1 = -1;
    private int m_wolves2 = -1;
    private int m_wolves3 = -1;


    //TIMER VARIABLES
    protected TimeSpan m_timeLeft;
    /// <summary>
    /// Set at the end of IntroScene and cleared by OutroScene; the countdown in Update only ticks
    /// while it is true.
    /// </summary>
    private bool timerStarted = false;

    private CombatEntity m_sheriff;
    /// <summary>
    /// Latch set when the outro begins; after that, Update stops checking the end conditions and
    /// OnGroupDestroyed stops respawning wolves.
    /// </summary>
    private bool m_OutroSeen = false;

    /// <summary>
    /// Set by OnFinalWaypointReached when the lion finishes its entry path; LionMoved polls it each
    /// frame.
    /// </summary>
    private bool m_LionhasMoved = false;

    //SECTION VARS
    private CombatEntity m_lion1;
    private CombatEntity m_emilia;

    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }

    public override bool ForceEnemiesToRetreatOnVictory()
    {
        return false;
    }


    protected override string GetMissionObjectivesDescription()
    {
        return (StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVE"));
    }

    protected override string GetAreaProgress()
    {
        return (StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVE"));
    }

    protected override void DeployPlayer()
    {
        m_emilia = m_combatController.CreateHero("Emelia", 0, true);
        m_combatController.PlacePlayerGroupOnPath(0, m_currentPage.GetPathByName("_QEmiliaStart"));
        m_emilia.PushOnDefaultOrSwapState(CombatState.Idle);

        // Ten percent of maximum health; for example, a maximum of 250 gives a threshold of 25.
        m_Emelia_TargetHP = (m_emilia.CurrentData.MaxHealth * 0.1f);

    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_camera = m_combatController.CombatCamera;

        // Countdown length; it only starts ticking once IntroScene sets timerStarted.
        m_timeLeft = TimeSpan.FromSeconds(30);

        PlayerHUD.Instance.DisableHUD();

        EnemyConfig enemyConfig = new EnemyConfig();
        enemyConfig.CharID = "SheriffBlackthorne";
        enemyConfig.PathName = "_QSheriffStart";
        enemyConfig.Behaviour = CombatBehaviour.Basic;
        m_sheriff = DeployEnemy(enemyConfig);

        StartCoroutine(IntroCamera());
    }

    IEnumerator IntroCamera()
    {
        m_camera.PointTo(new UnityEngine.Vector3(0f, 0f, 8672f), false, true, 2.50f);
        yield return new UnityEngine.WaitForSeconds(2.50f);
    }

    protected override void OnPlayerDeployed()
    {
        m_combatController.SelectFirstAvailableHero();
        StartCoroutine(IntroScene());
    }

    void Update()
    {
        if (!m_OutroSeen)
        {
            // Looks Emelia up by name on every frame instead of using m_emilia.
            if (CombatController.GetInstance().GetHero("Emelia").CurrentData.CurrentHealth <= m_Emelia_TargetHP)
            {
                m_OutroSeen = true;
                StartCoroutine(OutroScene());
            }

            // The Ticks check stops further subtraction once the countdown has been clamped to
            // zero.
            if (timerStarted && m_timeLeft.Ticks != 0)
            {
                // Subtracts this frame's game-timer delta; for example, 30 seconds at 0.02 seconds
                // per frame reaches zero after 1500 frames.
                m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));

                if (m_timeLeft.TotalSeconds <= 0.00f)
                {
                    m_OutroSeen = true;
                    // Clamped because the last subtraction usually goes below zero.
                    m_timeLeft = TimeSpan.Zero;

                    StartCoroutine(OutroScene());
                }
            }
        }
    }

    private void SpawnEnemies()
    {
        SetAllPlayerGroupsVisible(true);
        // First wave: two spawners use Bush3, the second delayed 5 seconds and with no EnemyNumber
        // set. The third uses Bush4 reversed after 10 seconds. All three spawn one level below the
        // mission's enemy level.
        m_wolves1 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "Wolves",
            IsRunning = true,
            Behaviour = CombatBehaviour.Aggressive,
            PathName = "Bush3",
            EnemyNumber = 3,
            EnemyLevel = GetMission().GetEnemyLevel() - 1
        });

        m_wolves2 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "Wolves",
            IsRunning = true,
            Behaviour = CombatBehaviour.Aggressive,
            PathName = "Bush3",
            EnemyLevel = GetMission().GetEnemyLevel() - 1,
            InitialDelay = 5.0f
        });

        m_wolves3 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "Wolves",
            IsRunning = true,
            Behaviour = CombatBehaviour.Aggressive,
            PathName = "Bush4",
            EnemyNumber = 3,
            PathReversed = true,
            InitialDelay = 10.0f,
            EnemyLevel = GetMission().GetEnemyLevel() - 1
        });
    }

    public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
    {
        base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);

        // Refills a destroyed wolf slot while the fight is running; once the outro has started,
        // destroyed groups are not replaced.
        if (m_OutroSeen == false)
        {
            if (spawnerID == m_wolves1)
            {
                m_wolves1 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "Wolves",
                    IsRunning = true,
                    Behaviour = CombatBehaviour.Aggressive,
                    PathName = "Bush3",
                    EnemyNumber = 3,
                    EnemyLevel = GetMission().GetEnemyLevel() - 1
                });
            }

            if (spawnerID == m_wolves2)
            {
                // The replacement for slot 2 uses Bush4 and the one for slot 3 uses Bush3, the
                // opposite of their first-wave paths, and each picks a random direction.
                m_wolves2 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "Wolves",
                    IsRunning = true,
                    Behaviour = CombatBehaviour.Aggressive,
                    PathName = "Bush4",
                    EnemyNumber = 3,
                    EnemyLevel = GetMission().GetEnemyLevel() - 1,
                    PathReversed = FGRandom.GetRandomBool()
                });
            }

            if (spawnerID == m_wolves3)
            {
                m_wolves3 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "Wolves",
                    IsRunning = true, Behaviour = CombatBehaviour.Aggressive,
                    PathName = "Bush3",
                    EnemyNumber = 3,
                    EnemyLevel = GetMission().GetEnemyLevel() - 1,
                    PathReversed = FGRandom.GetRandomBool()
                });
            }
        }
    }


    IEnumerator IntroScene()
    {
        // The cutscene stage stays pushed through the dialogue, the sheriff's exit and the
        // objective message, and is popped only after the wolves start.
        m_combatController.PushStage(BattleStage.CUTSCENE);

        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        MonoSingleton<App>.Instance.GameTimer.Pause(true);

        PlayerHUD.Instance.OnGamePause(false);

        // Each line waits for DisplayText to finish before the next one is shown.
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST33_PAGE1_INTRO_01"), "Emelia"));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST33_PAGE1_INTRO_02"), "SheriffBlackthorne"));

        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        //Go Sheriff GO!!! run away
        m_sheriff.GoAndFollowPath(Page.GetPathByName("_QSheriffExit"), false, true);
        m_sheriff.IsRunning = true;

        PlayerHUD.Instance.ShowMidScreenMessage("STRING_MISSIONOBJECTIVE_TITLE", GetMissionObjectivesDescription(), 3);
        yield return new UnityEngine.WaitForSeconds(2.0f);

        timerStarted = true;
        SpawnEnemies();

        m_combatController.PopStage();
    }


    IEnumerator OutroScene()
    {
        // The countdown is stopped first so Update no longer ticks it during the outro.
        timerStarted = false;
        PlayerHUD.Instance.DisableHUD();
        StopAllSpawners();

        //make the aggressive entities flee
        List<CombatEntity> ActiveEnemies = m_combatController.GetActiveEntities(CombatAlliance.AggressiveAnimals);

        foreach (CombatEntity Entity in ActiveEnemies)
        {
            if (Entity != m_lion1)
            {
                Entity.PushOnDefaultOrSwapState(CombatState.Fleeing);
            }
        }

        // Emelia is held in place facing north with an alert mark, and player input is turned off,
        // so nothing moves during the lion's entry.
        m_emilia.ForceIdle();
        m_emilia.ActivateSight(false);
        m_emilia.Controller.OverrideDirection(OscarDirection.N);
        m_emilia.CreateParticleOnCharacterAttach("CombatAlertedMark_2", BodyPart.Face);

        m_combatController.StopAllPlayerCharacters();
        m_emilia.AllowMovement(false);
        m_combatController.InputEnabled = false;
        // Centres the camera half a view height below the page's far Z limit; for example, a
        // LimitZEnd of 9000 and a half-size of 400 point the camera at Z 8600.
        m_camera.PointTo(new UnityEngine.Vector3(0f, 0f, (m_currentPage.LimitZEnd - m_camera.GetVerticalHalfSize())), false, true, 0.50f);
        yield return new UnityEngine.WaitForSeconds(0.50f);

        //create the Lion
        {
            EnemyConfig lion1 = new EnemyConfig();
            lion1.CharID = "Lion";
            lion1.PathName = "_quest_LionEntry";
            lion1.Behaviour = CombatBehaviour.Basic;
            m_lion1 = DeployEnemy(lion1);
            m_lion1.IsRunning = true;
        }
        // Blocks until OnFinalWaypointReached flags the lion's arrival; if the lion never arrives,
        // the outro does not continue.
        yield return StartCoroutine(LionMoved());

        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.ShowAreaProgressBar(false);

        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST33_PAGE1_OUTRO_01"), "Lion"));

        SetAllPlayerGroupsVisible(false);
        // Player groups are hidden before completion is triggered.
        TriggerMissionComplete();
    }

    IEnumerator LionMoved()
    {
        while (!m_LionhasMoved)
        {
            yield return null;
        }
    }

    public override void OnFinalWaypointReached(CombatEntity entity)
    {
        // Only the lion's first arrival at its final waypoint is recorded; every other entity is
        // ignored.
        if (entity == m_lion1 && !m_LionhasMoved)
        {
            m_LionhasMoved = true;
        }
    }
}
