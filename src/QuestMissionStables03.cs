/*
 * Runs a scripted quest mission in two phases. Setup deploys three campfire sentries, three
 * scripted companions (m_Sara, m_Rogue1, m_Rogue2) and two hideouts. When the player deploys,
 * Intro fires the companions' powers, and OnFinalWaypointReached starts AtDestination once three
 * arrivals are counted: the companions attack the sentries and leave, a patrol spawns, and the
 * "Top" waypoint collider opens. After all three companions are destroyed, a player ally entering
 * "Upper" starts survival. OnGroupDestroyed and Update share spawner IDs and death counters:
 * before survival they respawn patrols on a 20-second timer, and during survival they cycle enemy
 * waves until OnEntityDestroyed counts 20 qualifying kills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mission state lives in instance fields. SurvivalStarted is the switch that the text, spawn and
/// counting methods read to choose between the waypoint phase and the survival phase.
/// </summary>
public class QuestMissionStables03 : EmptyMission
{
    public QuestMissionStables03()
    {
    }

    /// <summary>
    /// Opts out of the transition camera pan. Camera moves in this mission come from IntroCamera
    /// and AtDestination calling PointTo.
    /// </summary>
    public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }

    /// <summary>
    /// Objectives stay hidden at start because AtDestination and SurvivalStart each show them with
    /// ShowMissionObjectives when their phase begins.
    /// </summary>
    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    /// <summary>
    /// Before survival the objective is the generic reach-waypoint text. After SurvivalStart sets
    /// the flag, it becomes the quest objective formatted with targetNumber, which is 20.
    /// </summary>
    protected override string GetMissionObjectivesDescription()
    {
        if (SurvivalStarted)
        {
            return string.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE3"), this.targetNumber);
        }
        return StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT_DESC");
    }

    /// <summary>
    /// During survival the string is formatted with enemyCount and targetNumber, for example 7 and
    /// 20. Before that, the waypoint label is followed by GetDistanceLeft's value and an "m"
    /// suffix, recomputed on every call.
    /// </summary>
    protected override string GetAreaProgress()
    {
        if (SurvivalStarted)
        {
            return string.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE4"), this.enemyCount, this.targetNumber);
        }
        return StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT") + " : " + GetDistanceLeft() + "m";
    }

    /// <summary>
    /// Intro and AtDestination use the camera, collider and six entities stored here, so these must
    /// be set before those coroutines run.
    /// </summary>
    protected override void OnMissionSetup()
    {
        this.m_camera = this.m_combatController.CombatCamera;
        // Both respawn timers start at 20 seconds. Update counts them down only once a patrol pair
        // is flagged dead.
        this.SpawnTime1 = TimeSpan.FromSeconds(20.0);
        this.SpawnTime2 = TimeSpan.FromSeconds(20.0);
        this.m_myCollider = Page.GetTriggerVolume("Top");
        // The "Top" volume is registered as a waypoint objective and then deactivated, so it
        // cannot be reached until AtDestination reactivates it at the end of the intro.
        base.AddCollider(this.m_myCollider, ObjectiveType.Waypoint);
        // The ground marker's renderer and waypoint description are kept so CheckComplete can
        // switch the marker between its normal and occupied textures.
        GameObject gameObject = this.m_myCollider.transform.FindChild("WaypointGroundMarker").gameObject;
        this.m_myRenderer = gameObject.GetComponent<MeshRenderer>();
        this.m_myWaypointDesc = gameObject.GetComponent<CombatWaypointDesc>();
        this.m_myCollider.gameObject.SetActive(value: false);
        // The three sentries are kept in fields because AtDestination hands each one to a
        // companion as its attack target.
        this.m_CampFireSoldier1 = DeployEnemy(new EnemyConfig
        {
            CharID = "EnemySwordsmanHard",
            PathName = "Sentry1",
            EnemyLevel = 1,
            Behaviour = CombatBehaviour.Basic
        });
        this.m_CampFireSoldier2 = DeployEnemy(new EnemyConfig
        {
            CharID = "EnemySwordsmanHard",
            PathName = "Sentry2",
            EnemyLevel = 1,
            Behaviour = CombatBehaviour.Basic
        });
        this.m_CampFireSoldier3 = DeployEnemy(new EnemyConfig
        {
            CharID = "EnemySwordsmanHard",
            PathName = "Sentry4",
            EnemyLevel = 1,
            Behaviour = CombatBehaviour.Basic
        });
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
        // These three are deployed through DeployEnemy but act as scripted companions: Intro fires
        // their powers, OnFinalWaypointReached counts their arrivals and OnEntityDestroyed counts
        // their removal.
        this.m_Sara = DeployEnemy(new EnemyConfig
        {
            CharID = "SaraSpecial",
            PathName = "_questRouge1",
            Behaviour = CombatBehaviour.Basic
        });
        this.m_Rogue1 = DeployEnemy(new EnemyConfig
        {
            CharID = "RebelRogueSpecial",
            PathName = "_questRouge2",
            Behaviour = CombatBehaviour.Basic
        });
        this.m_Rogue2 = DeployEnemy(new EnemyConfig
        {
            CharID = "RebelRogueSpecial",
            PathName = "_questRouge4",
            Behaviour = CombatBehaviour.Basic
        });
        // The movement bonuses (-0.53 and -0.54 for the two rogues, +0.4 for m_Sara) change when
        // each reaches its final waypoint, and so when the third arrival triggers AtDestination.
        this.m_Rogue1.CurrentData.AddStatBonus(StatType.Movement, -0.53f);
        this.m_Rogue2.CurrentData.AddStatBonus(StatType.Movement, -0.54f);
        this.m_Sara.CurrentData.AddStatBonus(StatType.Movement, 0.4f);
        // The hideouts use the mission's enemy level, unlike the sentries, which are fixed at
        // level 1.
        DeployEnemy("Hideout", "HidingSpot4", pathReversed: false, GetMission().GetEnemyLevel());
        DeployEnemy("Hideout", "HidingSpot5", pathReversed: false, GetMission().GetEnemyLevel());
        // IntroCamera only points the camera and waits; the scripted sequence itself starts from
        // OnPlayerDeployed.
        StartCoroutine(IntroCamera());
    }

    /// <summary>
    /// Matches the destroyed group's spawnerID against the stored IDs. Patrol pairs are counted
    /// only before survival. The three wave blocks are checked in order A, B, C, and each spawns
    /// the next wave after four of its groups fall, so this method cycles A, B, C, A with no upper
    /// limit.
    /// </summary>
    public override void OnGroupDestroyed(int spawnerID, int fledMemebers)
    {
        if (!SurvivalStarted)
        {
            if (spawnerID == this.m_Patrol1 || spawnerID == this.m_Patrol2)
            {
                // Each pair has two spawners, so the second destroyed group sets the dead flag and
                // Update begins the 20-second respawn countdown. The counter goes back to 0 for
                // the next pair.
                this.patrolDeathCount1++;
                if (this.patrolDeathCount1 >= 2)
                {
                    this.patrolDeathCount1 = 0;
                    this.patrol1Dead = true;
                }
            }
            if (spawnerID == this.m_Patrol3 || spawnerID == this.m_Patrol4)
            {
                this.patrolDeathCount2++;
                if (this.patrolDeathCount2 >= 2)
                {
                    this.patrolDeathCount2 = 0;
                    this.patrol2Dead = true;
                }
            }
        }
        // survivalDeathCount is shared by all three blocks and reset to 0 when a wave completes.
        // Four destroyed groups from any of a wave's IDs (for example A3, A1, A4, A2) move the
        // fight to the next wave.
        if (spawnerID == this.m_SurvivalArmyA1 || spawnerID == this.m_SurvivalArmyA2 || spawnerID == this.m_SurvivalArmyA3 || spawnerID == this.m_SurvivalArmyA4)
        {
            this.survivalDeathCount++;
            if (this.survivalDeathCount >= 4)
            {
                this.survivalDeathCount = 0;
                // Wave B has 2 + 3 + 3 + 3 enemies across four spawners, three of them delayed 6
                // seconds. SetAllPlayerGroupsVisible follows each wave spawn.
                this.m_SurvivalArmyB1 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "AlchemistBasic3",
                    EnemyNumber = 2,
                    PathName = "Road1",
                    InitialDelay = 6f,
                    EnemyLevel = GetMission().GetEnemyLevel()
                });
                this.m_SurvivalArmyB2 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "SwordsmenBasic3",
                    EnemyNumber = 3,
                    PathName = "Bush2",
                    EnemyLevel = GetMission().GetEnemyLevel()
                });
                this.m_SurvivalArmyB3 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "HeavySwordsmenWithLeader2",
                    EnemyNumber = 3,
                    PathName = "Bush2",
                    InitialDelay = 6f,
                    EnemyLevel = GetMission().GetEnemyLevel()
                });
                this.m_SurvivalArmyB4 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "ArchersBasic1",
                    EnemyNumber = 3,
                    PathName = "Road1",
                    InitialDelay = 6f,
                    EnemyLevel = GetMission().GetEnemyLevel()
                });
                SetAllPlayerGroupsVisible(visible: true);
            }
        }
        if (spawnerID == this.m_SurvivalArmyB1 || spawnerID == this.m_SurvivalArmyB2 || spawnerID == this.m_SurvivalArmyB3 || spawnerID == this.m_SurvivalArmyB4)
        {
            this.survivalDeathCount++;
            if (this.survivalDeathCount >= 4)
            {
                this.survivalDeathCount = 0;
                // Wave C has 2 + 3 + 3 + 1 enemies on Road1 and Bush2, the last two spawners
                // delayed 6 seconds.
                this.m_SurvivalArmyC1 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "HeavySwordsmenWithLeader2",
                    EnemyNumber = 2,
                    PathName = "Road1",
                    EnemyLevel = GetMission().GetEnemyLevel()
                });
                this.m_SurvivalArmyC2 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "ArchersBasic1",
                    EnemyNumber = 3,
                    PathName = "Bush2",
                    EnemyLevel = GetMission().GetEnemyLevel()
                });
                this.m_SurvivalArmyC3 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "HeavySwordsmenWithLeader2",
                    EnemyNumber = 3,
                    PathName = "Bush2",
                    InitialDelay = 6f,
                    EnemyLevel = GetMission().GetEnemyLevel()
                });
                this.m_SurvivalArmyC4 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "AlchemistBasic3",
                    EnemyNumber = 1,
                    PathName = "Road1",
                    InitialDelay = 6f,
                    EnemyLevel = GetMission().GetEnemyLevel()
                });
                SetAllPlayerGroupsVisible(visible: true);
            }
        }
        if (spawnerID == this.m_SurvivalArmyC1 || spawnerID == this.m_SurvivalArmyC2 || spawnerID == this.m_SurvivalArmyC3 || spawnerID == this.m_SurvivalArmyC4)
        {
            this.survivalDeathCount++;
            // Returning early below four ends the method. Since this is the last check, nothing
            // else is skipped.
            if (this.survivalDeathCount < 4)
            {
                return;
            }
            this.survivalDeathCount = 0;
            // Wave A is rebuilt here with the same groups, counts, paths and delays as wave C, not
            // the layout SurvivalStart first used. After the first cycle, the "A" wave is
            // therefore a second copy of C.
            this.m_SurvivalArmyA1 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "HeavySwordsmenWithLeader2",
                EnemyNumber = 2,
                PathName = "Road1",
                EnemyLevel = GetMission().GetEnemyLevel()
            });
            this.m_SurvivalArmyA2 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "ArchersBasic1",
                EnemyNumber = 3,
                PathName = "Bush2",
                EnemyLevel = GetMission().GetEnemyLevel()
            });
            this.m_SurvivalArmyA3 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "HeavySwordsmenWithLeader2",
                EnemyNumber = 3,
                PathName = "Bush2",
                InitialDelay = 6f,
                EnemyLevel = GetMission().GetEnemyLevel()
            });
            this.m_SurvivalArmyA4 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "AlchemistBasic3",
                EnemyNumber = 1,
                PathName = "Road1",
                InitialDelay = 6f,
                EnemyLevel = GetMission().GetEnemyLevel()
            });
            SetAllPlayerGroupsVisible(visible: true);
        }
    }

    /// <summary>
    /// Runs every frame. For each dead patrol pair, the timer shrinks by the game timer's delta and
    /// is clamped at zero, and on reaching zero the pair respawns. For example, at 0.02 seconds per
    /// frame, 20 seconds takes 1000 frames.
    /// </summary>
    protected void Update()
    {
        if (this.patrol1Dead)
        {
            if (this.SpawnTime1.Ticks != 0)
            {
                // Overshoot below zero is clamped to TimeSpan.Zero, so the Ticks checks see
                // exactly 0 and the subtraction stops.
                this.SpawnTime1 = this.SpawnTime1.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
                if (this.SpawnTime1.TotalSeconds <= 0.0)
                {
                    this.SpawnTime1 = TimeSpan.Zero;
                }
            }
            // This is checked in the same frame as the clamp, so the respawn is not held back an
            // extra frame.
            if (this.SpawnTime1.Ticks <= 0)
            {
                // Before survival, the pair respawns on Bush3 with its second group 2 seconds
                // later. The timer resets to 20 seconds for the next time both die.
                if (!SurvivalStarted)
                {
                    this.patrol1Dead = false;
                    this.SpawnTime1 = TimeSpan.FromSeconds(20.0);
                    this.m_Patrol1 = CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupName = "HeavySwordsmenWithLeader3",
                        EnemyNumber = 2,
                        PathName = "Bush3",
                        EnemyLevel = GetMission().GetEnemyLevel()
                    });
                    this.m_Patrol2 = CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupName = "AlchemistBasic3",
                        EnemyNumber = 1,
                        PathName = "Bush3",
                        InitialDelay = 2f,
                        EnemyLevel = GetMission().GetEnemyLevel()
                    });
                }
                else
                {
                    // During survival no patrol respawns; the flag and timer are only reset, which
                    // stops the countdown.
                    this.patrol1Dead = false;
                    this.SpawnTime1 = TimeSpan.FromSeconds(20.0);
                }
            }
        }
        if (this.patrol2Dead)
        {
            if (this.SpawnTime2.Ticks != 0)
            {
                this.SpawnTime2 = this.SpawnTime2.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
                if (this.SpawnTime2.TotalSeconds <= 0.0)
                {
                    this.SpawnTime2 = TimeSpan.Zero;
                }
            }
            if (this.SpawnTime2.Ticks <= 0)
            {
                if (!SurvivalStarted)
                {
                    // Pair two respawns the same way as pair one, but on Bush4 walked in reverse.
                    this.patrol2Dead = false;
                    this.SpawnTime2 = TimeSpan.FromSeconds(20.0);
                    this.m_Patrol3 = CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupName = "HeavySwordsmenWithLeader3",
                        EnemyNumber = 2,
                        PathName = "Bush4",
                        PathReversed = true,
                        EnemyLevel = GetMission().GetEnemyLevel()
                    });
                    this.m_Patrol4 = CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupName = "AlchemistBasic3",
                        EnemyNumber = 1,
                        PathName = "Bush4",
                        InitialDelay = 2f,
                        PathReversed = true,
                        EnemyLevel = GetMission().GetEnemyLevel()
                    });
                }
                else
                {
                    this.patrol2Dead = false;
                    this.SpawnTime2 = TimeSpan.FromSeconds(20.0);
                }
            }
        }
    }

    /// <summary>
    /// Points the camera at the Sentry1 path's position with a 2-second argument, then waits 2.5
    /// seconds. Nothing follows the wait.
    /// </summary>
    private IEnumerator IntroCamera()
    {
        this.m_camera.PointTo(Page.GetPathByName("Sentry1").transform.position, false, true, 2f);
        yield return new WaitForSeconds(2.5f);
    }

    /// <summary>
    /// Started by OnPlayerDeployed. After a 0.1-second wait, it turns off input and the HUD, keeps
    /// the waypoint collider inactive, and forces power 0 ready and triggers it on each companion.
    /// Setting intro_killTargets then opens arrival counting.
    /// </summary>
    private IEnumerator Intro()
    {
        yield return new WaitForSeconds(0.1f);
        this.m_combatController.InputEnabled = false;
        PlayerHUD.Instance.DisableHUD();
        this.m_myCollider.gameObject.SetActive(value: false);
        this.m_Sara.ForcePowerReady(0);
        this.m_Rogue1.ForcePowerReady(0);
        this.m_Rogue2.ForcePowerReady(0);
        this.m_Sara.TryActivatePower(0);
        this.m_Rogue1.TryActivatePower(0);
        this.m_Rogue2.TryActivatePower(0);
        this.intro_killTargets = true;
    }

    public override void OnFinalWaypointReached(CombatEntity entity)
    {
        // Only the three companions count, and only while intro_killTargets is set. Each call for
        // one of them adds one, and the == 3 test starts AtDestination on the third arrival only.
        if (this.intro_killTargets && ((entity == this.m_Sara) || (entity == this.m_Rogue1) || (entity == this.m_Rogue2)))
        {
            this.numberInPlace++;
            if (this.numberInPlace == 3)
            {
                StartCoroutine(AtDestination());
            }
        }
    }

    /// <summary>
    /// Sends each companion against its sentry, walks all three out along _questRougeExit, plays
    /// two dialogue lines, spawns the first patrol pair, pans the camera and finally opens the
    /// waypoint objective with input restored.
    /// </summary>
    private IEnumerator AtDestination()
    {
        // Cleared before the first yield so that later arrivals add nothing and cannot start a
        // second run.
        this.intro_killTargets = false;
        yield return new WaitForSeconds(0.3f);
        // Each companion gets one sentry as both target and attack parameter: m_Sara takes sentry
        // 1, m_Rogue1 sentry 2 and m_Rogue2 sentry 3.
        this.m_Sara.ChangeTarget(this.m_CampFireSoldier1, true);
        this.m_Rogue1.ChangeTarget(this.m_CampFireSoldier2, true);
        this.m_Rogue2.ChangeTarget(this.m_CampFireSoldier3, true);
        this.m_Sara.Push(CombatState.Attacking, new CombatEvent(CombatEventType.Params, this.m_CampFireSoldier1));
        this.m_Rogue1.Push(CombatState.Attacking, new CombatEvent(CombatEventType.Params, this.m_CampFireSoldier2));
        this.m_Rogue2.Push(CombatState.Attacking, new CombatEvent(CombatEventType.Params, this.m_CampFireSoldier3));
        yield return new WaitForSeconds(0.5f);
        // The rogues start their exit 0.5 seconds after attacking, and m_Sara leaves 0.6 seconds
        // after them.
        this.m_Rogue1.GoAndFollowPath(Page.GetPathByName("_questRougeExit"), false, true);
        this.m_Rogue2.GoAndFollowPath(Page.GetPathByName("_questRougeExit"), false, true);
        yield return new WaitForSeconds(0.6f);
        this.m_Sara.GoAndFollowPath(Page.GetPathByName("_questRougeExit"), false, true);
        // Input is on only while the two dialogue lines run. It is switched off again until the
        // camera pan and HUD setup below finish.
        this.m_combatController.InputEnabled = true;
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST25_P3_SARA_INTRO1"), base.GetAliveHeroName()));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST25_P3_SARA_INTRO2"), base.GetAliveHeroName()));
        this.m_combatController.InputEnabled = false;
        // The first patrol pair has three and two enemies on _questBush1. Storing the IDs lets
        // OnGroupDestroyed start the respawn cycle once both groups are destroyed.
        this.m_Patrol1 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenWithLeader3",
            EnemyNumber = 3,
            PathName = "_questBush1",
            InitialDelay = 0f,
            EnemyLevel = GetMission().GetEnemyLevel()
        });
        this.m_Patrol2 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AlchemistBasic4",
            EnemyNumber = 2,
            PathName = "_questBush1",
            InitialDelay = 2f,
            EnemyLevel = GetMission().GetEnemyLevel()
        });
        this.m_camera.PointTo(Page.GetPathByName("_questCamera1").transform.position, false, true, 2f);
        yield return new WaitForSeconds(2f);
        // GetDistanceLeft is read once here, so the mid-screen message shows a fixed value;
        // GetAreaProgress recomputes it on each call.
        this.m_areaProgress = StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT_DESC");
        this.m_areaDescription = StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT") + " : " + GetDistanceLeft() + "m";
        PlayerHUD.Instance.ShowMidScreenMessage(this.m_areaDescription, 3f);
        PlayerHUD.Instance.ShowMissionObjectives(this.m_areaProgress, 1, 1);
        // Activating the collider only now makes the waypoint reachable only after the whole intro
        // sequence.
        this.m_myCollider.gameObject.SetActive(value: true);
        PlayerHUD.Instance.EnableHUD();
        this.m_combatController.InputEnabled = true;
    }

    private IEnumerator SurvivalStart()
    {
        // Set before the first yield, so another "Upper" entry during the dialogue fails
        // OnEntityEntered's check and cannot start survival twice.
        this.SurvivalStarted = true;
        this.m_myCollider.gameObject.SetActive(value: false);
        // The game timer is paused for the dialogue line and resumed right after it, along with
        // the HUD.
        MonoSingleton<App>.Instance.GameTimer.Pause(pause: true);
        PlayerHUD.Instance.OnGamePause(pause: false);
        PlayerHUD.Instance.DisableHUD();
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST25_P3_HERO_INTRO2"), base.GetAliveHeroName()));
        MonoSingleton<App>.Instance.GameTimer.Pause(pause: false);
        PlayerHUD.Instance.EnableHUD();
        this.m_areaProgress = string.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE3"), this.targetNumber);
        this.m_areaDescription = string.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE3"), this.targetNumber);
        PlayerHUD.Instance.ShowMidScreenMessage(this.m_areaDescription, 3f);
        PlayerHUD.Instance.ShowMissionObjectives(this.m_areaProgress, 1, 1);
        // The opening wave A has 2 + 3 + 3 + 1 enemies; the last spawner is delayed 6 seconds and
        // walks Bush2 reversed. It differs from the A layout OnGroupDestroyed rebuilds after wave
        // C.
        this.m_SurvivalArmyA1 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic3",
            EnemyNumber = 2,
            PathName = "Bush2",
            EnemyLevel = GetMission().GetEnemyLevel()
        });
        this.m_SurvivalArmyA2 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic3",
            EnemyNumber = 3,
            PathName = "Road1",
            EnemyLevel = GetMission().GetEnemyLevel()
        });
        this.m_SurvivalArmyA3 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenWithLeader2",
            EnemyNumber = 3,
            PathName = "Road1",
            InitialDelay = 6f,
            EnemyLevel = GetMission().GetEnemyLevel()
        });
        this.m_SurvivalArmyA4 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AlchemistBasic3",
            EnemyNumber = 1,
            PathName = "Bush2",
            InitialDelay = 6f,
            PathReversed = true,
            EnemyLevel = GetMission().GetEnemyLevel()
        });
        SetAllPlayerGroupsVisible(visible: true);
    }

    /// <summary>
    /// This is an overridable filter for OnEntityDestroyed's survival count; here every entity
    /// passes.
    /// </summary>
    protected virtual bool AllowedToKillCheck(CombatEntity entity)
    {
        return true;
    }

    /// <summary>
    /// The mask is indexed by (int)EntityType. A value of 1 sets only bit 0, so only entities whose
    /// type value is 0 count. For example, type value 2 gives 1 &lt;&lt; 2 = 4, and 4 &amp; 1 = 0,
    /// so it is skipped.
    /// </summary>
    protected virtual int GetEnemiesTypeAllowedToKillMask()
    {
        return 1;
    }

    /// <summary>
    /// When true, a fleeing enemy counts toward the kill target even though it is still alive.
    /// </summary>
    protected virtual bool CountFleeingEnemies()
    {
        return true;
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // Each destroyed companion adds one to allycount. At 3, allyGone allows OnEntityEntered to
        // start survival.
        if (entity == this.m_Sara || entity == this.m_Rogue1 || entity == this.m_Rogue2)
        {
            this.allycount++;
            if (this.allycount >= 3)
            {
                this.allyGone = true;
            }
        }
        if (SurvivalStarted)
        {
            int enemiesTypeAllowedToKillMask = GetEnemiesTypeAllowedToKillMask();
            // A kill counts only if all of these hold: the hook allows it, it is not an ally, its
            // type bit is in the mask, it spawned on the current mission page, and it is dead or
            // fleeing while fleeing counts.
            if (AllowedToKillCheck(entity) && entity.Alliance != CombatAlliance.Ally && (enemiesTypeAllowedToKillMask & (1 << (int)entity.EntityType)) != 0 && entity.SpawnedCombatPageIndex == this.m_combatController.CurrentMissionPageIndex && (!entity.IsAlive || (entity.IsFleeing && CountFleeingEnemies())))
            {
                this.enemyCount++;
                // With targetNumber 20, the twentieth counted kill calls TriggerMissionComplete.
                if (this.enemyCount >= this.targetNumber)
                {
                    TriggerMissionComplete();
                }
            }
        }
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // Survival starts from the "Upper" collider, not the "Top" waypoint volume. It needs a
        // player-ally entity and allyGone, and the SurvivalStarted check limits it to one start.
        if (!SurvivalStarted && entity.IsPlayerAlly && this.allyGone && collider == "Upper")
        {
            StartCoroutine(SurvivalStart());
        }
    }

    /// <summary>
    /// Works only outside survival and while the game is in progress. It leaves the texture
    /// unchanged if any player member has not entered the play area and is still following a path.
    /// Otherwise, any controllable member in the player groups selects somebodyInsideTexture, and
    /// normalTexture is used when none exists.
    /// </summary>
    private void CheckComplete()
    {
        if (SurvivalStarted)
        {
            return;
        }
        if (!this.m_combatController.IsGameInProgress())
        {
            return;
        }
        List<CombatGroup> playerGroups = this.m_combatController.GetPlayerGroups();
        bool flag = true;
        bool flag2 = false;
        foreach (CombatGroup item in playerGroups)
        {
            bool flag3 = false;
            bool flag4 = false;
            foreach (CombatEntity member in item.GetMembers())
            {
                if (!member.EnteredPlayArea && member.CurrentState == CombatState.FollowPath)
                {
                    return;
                }
                if (member.IsControllable)
                {
                    flag4 = true;
                    flag2 = (flag3 = true);
                }
            }
            flag &= (flag3 || !flag4);
        }
        this.m_myRenderer.material.mainTexture = (flag2 ? this.m_myWaypointDesc.somebodyInsideTexture : this.m_myWaypointDesc.normalTexture);
    }

    /// <summary>
    /// Measures player distance to the waypoint collider. Squared distances are compared and the
    /// root is taken once at the end. With CompleteWhenOneEnters false it uses the nearest
    /// controllable member outside the bounds; with true (the default) it uses the farthest one,
    /// where a member inside contributes 0. The result is the root divided by 10 and truncated, so
    /// a squared distance of 2500 gives 50 and then 5.
    /// </summary>
    private int GetDistanceLeft()
    {
        float num = 0f;
        List<CombatGroup> playerGroups = this.m_combatController.GetPlayerGroups();
        if (!this.CompleteWhenOneEnters)
        {
            // float.MaxValue is a sentinel. If no controllable member is outside the bounds it
            // survives to the end and is returned as 0.
            num = 3.40282347E+38f;
            foreach (CombatGroup item in playerGroups)
            {
                foreach (CombatEntity member in item.GetMembers())
                {
                    if (!member.IsControllable)
                    {
                        continue;
                    }
                    if (!this.m_myCollider.bounds.Contains(member.transform.position))
                    {
                        Vector3 position = this.m_myCollider.ClosestPointOnBounds(member.transform.position);
                        float sqrDistanceBetween = CombatEntity.GetSqrDistanceBetween(member.transform.position, position);
                        if (sqrDistanceBetween < num)
                        {
                            num = sqrDistanceBetween;
                        }
                    }
                }
            }
        }
        else
        {
            // Starting at 0 gives a result of 0 when there is no controllable member or every one
            // is inside the bounds.
            num = 0f;
            foreach (CombatGroup item2 in playerGroups)
            {
                foreach (CombatEntity member2 in item2.GetMembers())
                {
                    if (member2.IsControllable)
                    {
                        Vector3 position2 = this.m_myCollider.ClosestPointOnBounds(member2.transform.position);
                        float sqrDistanceBetween2 = CombatEntity.GetSqrDistanceBetween(member2.transform.position, position2);
                        if (sqrDistanceBetween2 > num)
                        {
                            num = sqrDistanceBetween2;
                        }
                    }
                }
            }
        }
        if (num == 3.40282347E+38f)
        {
            return 0;
        }
        return (int)(Mathf.Sqrt(num) / 10f);
    }

    protected override void OnPlayerDeployed()
    {
        // Each call starts a new run of Intro.
        StartCoroutine(Intro());
    }

    private TreeCamera m_camera;

    private Collider m_myCollider;

    private MeshRenderer m_myRenderer;

    private CombatWaypointDesc m_myWaypointDesc;

    /// <summary>
    /// These are set by AtDestination and SurvivalStart and shown through the HUD calls there.
    /// </summary>
    private string m_areaProgress = string.Empty;

    private string m_areaDescription = string.Empty;

    /// <summary>
    /// These count destroyed groups for patrol pairs 1/2 and 3/4 and reset to 0 when they reach 2.
    /// </summary>
    private int patrolDeathCount1;

    private int patrolDeathCount2;

    /// <summary>
    /// Spawner IDs hold -1 until CreateSpawner stores one; OnGroupDestroyed compares destroyed
    /// groups against them.
    /// </summary>
    private int m_Patrol1 = -1;

    private int m_Patrol2 = -1;

    private int m_Patrol3 = -1;

    private int m_Patrol4 = -1;

    /// <summary>
    /// Set only in SurvivalStart and never cleared in this class.
    /// </summary>
    private bool SurvivalStarted;

    /// <summary>
    /// Countdowns for respawning patrol pairs, reset to 20 seconds on each respawn.
    /// </summary>
    protected TimeSpan SpawnTime1;

    protected TimeSpan SpawnTime2;

    private bool patrol1Dead;

    private bool patrol2Dead;

    /// <summary>
    /// Chooses how GetDistanceLeft combines members: true uses the farthest controllable member,
    /// false the nearest one outside the bounds.
    /// </summary>
    protected bool CompleteWhenOneEnters = true;

    /// <summary>
    /// Three waves of four spawner IDs. OnGroupDestroyed overwrites a wave's IDs each time that
    /// wave spawns again.
    /// </summary>
    private int m_SurvivalArmyA1 = -1;
    private int m_SurvivalArmyA2 = -1;
    private int m_SurvivalArmyA3 = -1;
    private int m_SurvivalArmyA4 = -1;
    private int m_SurvivalArmyB1 = -1;
    private int m_SurvivalArmyB2 = -1;
    private int m_SurvivalArmyB3 = -1;
    private int m_SurvivalArmyB4 = -1;
    private int m_SurvivalArmyC1 = -1;
    private int m_SurvivalArmyC2 = -1;
    private int m_SurvivalArmyC3 = -1;
    private int m_SurvivalArmyC4 = -1;
    /// <summary>
    /// The three companions, compared by reference in OnFinalWaypointReached and OnEntityDestroyed.
    /// </summary>
    private CombatEntity m_Sara;
    private CombatEntity m_Rogue1;
    private CombatEntity m_Rogue2;
    private CombatEntity m_CampFireSoldier1;
    private CombatEntity m_CampFireSoldier2;
    private CombatEntity m_CampFireSoldier3;
    /// <summary>
    /// Shared by all survival waves; it resets when a wave reaches four destroyed groups.
    /// </summary>
    private int survivalDeathCount;
    private int enemyCount;
    private int allycount;
    /// <summary>
    /// The survival kill target, also formatted into the objective and progress texts.
    /// </summary>
    private int targetNumber = 20;
    private bool allyGone;
    /// <summary>
    /// True only from the end of Intro until AtDestination starts, which limits when arrivals
    /// count.
    /// </summary>
    private bool intro_killTargets;
    private int numberInPlace;
}
