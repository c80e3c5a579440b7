/*
 * Runs a defend-the-statue quest. Setup places an allied statue one level above the mission's
 * enemy level, six rabbits on patrol paths, and food and health boxes. When player-controllable
 * entities enter trigger colliders, the rabbits run into the bushes, and reaching "_questMiddle"
 * starts the intro coroutine. That coroutine points the camera at the statue and pauses the game
 * timer for dialogue. It then starts the survival timer, adds the statue marker, sets my_Intro and
 * calls LaunchAttack. LaunchAttack creates eight spawners whose IDs OnGroupDestroyed matches to
 * keep replacing destroyed groups.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SelvoTra;
using PQSclient;

/// <summary>
/// GvC MISSION 3 - Summary
/// =========================
/// Hero Quest misiones lost forest 3 "protect the statue"
/// Location: Forest
///
/// The player must protect the rosethorn statue.
/// There will be groups of soldiers coming from the 2 sides of the road.
///
/// </summary>

public class QuestMissionLostForest03 : DefendObjectMission
{
    #region Vars

    /// <summary>
    /// Level given to the statue; OnMissionSetup overwrites it, so the initial 1 only holds before
    /// setup.
    /// </summary>
    int my_level     = 1;

    /// <summary>
    /// Spawner IDs for the eight enemy lanes. They stay -1 until LaunchAttack assigns them, and
    /// OnGroupDestroyed overwrites each with its replacement's ID so a lane can respawn again and
    /// again.
    /// </summary>
    int SoldierID01  = -1;
    int SoldierID02  = -1;
    int SoldierID03  = -1;
    int SoldierID04  = -1;
    int SoldierID05  = -1;
    int SoldierID06  = -1;
    int SoldierID07  = -1;
    int SoldierID08  = -1;

    /// <summary>
    /// Set only at the end of the intro coroutine. It switches GetAreaProgress to the countdown
    /// text and stops the intro from running a second time.
    /// </summary>
    bool my_Intro;
    /// <summary>
    /// Latched the first time "_questMiddle" is entered, so the intro coroutine is started only
    /// once.
    /// </summary>
    bool my_Timer;


    /// <summary>
    /// One-shot latches for the two rabbit-flee triggers, so each group of rabbits is sent running
    /// only once.
    /// </summary>
    bool my_Flee01;
    bool my_Flee02;


    /// <summary>
    /// Created in setup; the protect marker is attached to it only after the intro.
    /// </summary>
    CombatEntity my_statue;
    /// <summary>
    /// Filled in OnPlayerDeployed; any of the three can be null, which the cutscene checks before
    /// each line.
    /// </summary>
    CombatEntity playerEmelia;
    CombatEntity playerRobin;
    CombatEntity playerTurk;
    /// <summary>
    /// Rabbits 01–03 are neutral and flee from "_questBottom"; 04–06 are allied and flee from
    /// "_questMiddle2".
    /// </summary>
    CombatEntity my_AnimalID01;
    /// <summary>
    /// Single-name list handed to the HeroSurvive secondary objective, so Emelia is the hero who
    /// must survive.
    /// </summary>
    List<string> m_emelia = new List<string>() { "Emelia" };

    CombatEntity my_AnimalID02;

    CombatEntity my_AnimalID03;

    CombatEntity my_AnimalID04;

    CombatEntity my_AnimalID05;

    CombatEntity my_AnimalID06;

    TreeCamera m_camera;
    #endregion


    /// <summary>
    /// The automatic marker is turned off because the intro adds the statue marker itself, so it
    /// only appears once defending begins.
    /// </summary>
    protected override bool DoesAddMarker() { return false; }
    protected override string GetObjectName() { return StringLocalisation.Localise("STRING_MISSION_OBJECTIVE_QUEST23_STATUE"); }
    protected override float DelayMissionCompleteTime() { return 2.0f; }
    protected override string GetMissionObjectivesDescription() { return StringLocalisation.Localise("STRING_MISSION_OBJECTIVE_QUEST23"); }
    /// <summary>
    /// One minute to survive on medium difficulty; the countdown only begins when the intro calls
    /// StartSurvivalTimer.
    /// </summary>
    protected override TimeSpan SetMediumDifficultySurvivalTime() { return new TimeSpan(0, 1, 0); }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective() { return SecondaryObjType.HeroSurvive; }
    protected override List<string> GetSecondaryObjectiveCharList() { return m_emelia; }

    /// <summary>
    /// Before the intro this shows the objective description; afterwards it shows the protect
    /// label, the statue name and the remaining time from m_timeLeft.
    /// </summary>
    protected override string GetAreaProgress()
    {
        if (!my_Intro)
        {
            return StringLocalisation.Localise("STRING_MISSION_OBJECTIVE_QUEST23");
        }
        else
        {
            return StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER") + " " + StringLocalisation.Localise("STRING_MISSION_OBJECTIVE_QUEST23_STATUE") + " "
    + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);
        }
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        //// CAMERA
        m_camera = m_combatController.CombatCamera;
        //// CAMERA

        my_level = GetMission().GetEnemyLevel();
        // Example: a mission enemy level of 4 gives the statue level 5.
        my_level += 1;

        // The statue stands on the "Campfire" path, the same point the intro camera turns to.
        my_statue = CreateDefendObject(new EnemyConfig()
        {
            CharID = "RosethornStatue",
            EnemyLevel = my_level,
            Alliance = CombatAlliance.Ally,
            PathName = "Campfire",
        });
        // Robin's animals
        my_AnimalID01 = DeployEnemy(new EnemyConfig()
        {
            CharID = "AnimalRabbit",
            PathName = "_questPatrol01",
            Alliance = CombatAlliance.Neutral,
        });
        my_AnimalID02 = DeployEnemy(new EnemyConfig()
        {
            CharID = "AnimalRabbit",
            PathName = "_questPatrol02",
            Alliance = CombatAlliance.Neutral,
        });
        my_AnimalID03 = DeployEnemy(new EnemyConfig()
        {
            CharID = "AnimalRabbit",
            PathName = "_questPatrol03",
            Alliance = CombatAlliance.Neutral,
        });
        // Turk's animals
        my_AnimalID04 = DeployEnemy(new EnemyConfig()
        {
            CharID = "AnimalRabbit",
            PathName = "_questPatrol04",
            Alliance = CombatAlliance.Ally,
        });
        my_AnimalID05 = DeployEnemy(new EnemyConfig()
        {
            CharID = "AnimalRabbit",
            PathName = "_questPatrol05",
            Alliance = CombatAlliance.Ally,
        });
        my_AnimalID06 = DeployEnemy(new EnemyConfig()
        {
            CharID = "AnimalRabbit",
            PathName = "_questPatrol06",
            Alliance = CombatAlliance.Ally,
        });

        // Spawn the boxes (food / health)
        DeployEnemy("FoodBox", "ObjectSmall5", false, GetMission().GetEnemyLevel());
        DeployEnemy("HealthBox", "ObjectSmall6", false, GetMission().GetEnemyLevel());
    }

    /// <summary>
    /// All three triggers require a player-controllable entity and a specific collider name, and
    /// each is latched by its own flag.
    /// </summary>
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        /////////// MAKE RABBITS RUN
        if(entity == entity.IsPlayerControllable && collider == "_questBottom" && !my_Flee01)
        {
            // The latch is set before the orders, so later entries into "_questBottom" do nothing.
            my_Flee01 = true;

            // Each rabbit leaves its patrol for a bush path and switches to running.
            my_AnimalID01.GoAndFollowPath(Page.GetPathByName("_questBush01"), false, true);
            my_AnimalID01.IsRunning = true;

            my_AnimalID02.GoAndFollowPath(Page.GetPathByName("_questBush02"), false, true);
            my_AnimalID02.IsRunning = true;

            my_AnimalID03.GoAndFollowPath(Page.GetPathByName("_questBush03"), false, true);
            my_AnimalID03.IsRunning = true;
        }

        if (entity == entity.IsPlayerControllable && collider == "_questMiddle2" && !my_Flee02)
        {
            my_Flee02 = true;

            // Rabbit 04 uses "_questBush03", the same bush path already given to rabbit 03.
            my_AnimalID04.GoAndFollowPath(Page.GetPathByName("_questBush03"), false, true);
            my_AnimalID04.IsRunning = true;

            my_AnimalID05.GoAndFollowPath(Page.GetPathByName("_questBush04"), false, true);
            my_AnimalID05.IsRunning = true;

            my_AnimalID06.GoAndFollowPath(Page.GetPathByName("_questBush05"), false, true);
            my_AnimalID06.IsRunning = true;
        }
        /////////// MAKE RABBITS RUN


        /////////// SPAWN ENEMIES
        if (entity == entity.IsPlayerControllable && collider == "_questMiddle" && !my_Timer)
        {
            my_Timer = true;

            // The coroutine, not this handler, starts the timer and the attack, so enemies appear
            // only after the dialogue ends.
            StartCoroutine(IntroCutscene());
        }
        /////////// SPAWN ENEMIES
    }

    #region SPAWN COMBAT/PATROL
    /// <summary>
    /// Called from the intro. Four spawners start after 1–3 seconds and four more after 9–18
    /// seconds. The Road2 lanes walk their path reversed, so enemies come from both ends of the
    /// road.
    /// </summary>
    public void LaunchAttack()
    {
        SoldierID01 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "SwordsmenBasic2",
            PathName = "Bush1",
            EnemyNumber = 2,
            InitialDelay = 1.0f,
        });
        SoldierID02 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "SwordsmenBasic2",
            PathName = "_questBush1Inverted",
            EnemyNumber = 2,
            InitialDelay = 3.0f,
        });
        SoldierID03 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "SwordsmenBasic2",
            PathName = "Road1",
            EnemyNumber = 2,
            InitialDelay = 1.0f,
        });
        SoldierID04 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "ArchersBasic2",
            PathName = "Road2",
            EnemyNumber = 2,
            InitialDelay = 1.0f,
            PathReversed = true,
        });
        // NEXT SET
        SoldierID05 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "SwordsmenBasic2",
            PathName = "Bush1",
            EnemyNumber = 2,
            InitialDelay = 12.0f,
        });
        SoldierID06 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "ArchersBasic2",
            PathName = "_questBush1Inverted",
            EnemyNumber = 2,
            InitialDelay = 9.0f,
        });
        SoldierID07 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "SwordsmenBasic3",
            PathName = "Road1",
            EnemyNumber = 2,
            InitialDelay = 15.0f,
        });
        SoldierID08 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "SwordsmenBasic2",
            PathName = "Road2",
            EnemyNumber = 2,
            InitialDelay = 18.0f,
            PathReversed = true,
        });
    }
    #endregion

    protected override void OnPlayerDeployed()
    {
        // These lookups are made once here and reused by the intro to decide who speaks each line.
        playerEmelia = m_combatController.GetEntity("Emelia", CombatEntityType.Human);
        playerRobin = m_combatController.GetEntity("Robin", CombatEntityType.Human);
        playerTurk = m_combatController.GetEntity("Turk", CombatEntityType.Human);
    }

    /////////////// KEEP SPAWNING NPCS!
    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        // Each branch compares against the stored ID and then stores the new spawner's ID, so the
        // next time that lane's group dies it matches again. Example: lane 02 starts as two
        // SwordsmenBasic2 on "_questBush1Inverted" after 3 seconds. When they die they are
        // replaced by two ArchersBasic2 after 14 seconds, and that archer setup then repeats for
        // every later replacement.
        base.OnGroupDestroyed(spawnerID, fledMembers);
        if (spawnerID == SoldierID01)
        {
            SoldierID01 = CreateSpawner(new SpawnConfig()
            {
                EnemyGroupName = "SwordsmenBasic3",
                PathName = "Bush1",
                EnemyNumber = 2,
                InitialDelay = 12.0f,
            });
        }
        if (spawnerID == SoldierID02)
        {
            SoldierID02 = CreateSpawner(new SpawnConfig()
            {
                EnemyGroupName = "ArchersBasic2",
                PathName = "_questBush1Inverted",
                EnemyNumber = 2,
                InitialDelay = 14.0f,
            });
        }
        if (spawnerID == SoldierID03)
        {
            SoldierID03 = CreateSpawner(new SpawnConfig()
            {
                EnemyGroupName = "SwordsmenBasic2",
                PathName = "Road1",
                EnemyNumber = 2,
                InitialDelay = 16.0f,
            });
        }
        if (spawnerID == SoldierID04)
        {
            // Lane 04 keeps the reversed Road2 path but upgrades to ArchersBasic3 for every
            // replacement.
            SoldierID04 = CreateSpawner(new SpawnConfig()
            {
                EnemyGroupName = "ArchersBasic3",
                PathName = "Road2",
                EnemyNumber = 2,
                InitialDelay = 12.0f,
                PathReversed = true,
            });
        }

        if (spawnerID == SoldierID05)
        {
            SoldierID05 = CreateSpawner(new SpawnConfig()
            {
                EnemyGroupName = "SwordsmenBasic2",
                PathName = "Bush1",
                EnemyNumber = 2,
                InitialDelay = 14.0f,
            });
        }
        // Lane 06 swaps the other way: archers in the first wave, swordsmen in every replacement.
        if (spawnerID == SoldierID06)
        {
            SoldierID06 = CreateSpawner(new SpawnConfig()
            {
                EnemyGroupName = "SwordsmenBasic2",
                PathName = "_questBush1Inverted",
                EnemyNumber = 2,
                InitialDelay = 16.0f,
            });
        }
        if (spawnerID == SoldierID07)
        {
            SoldierID07 = CreateSpawner(new SpawnConfig()
            {
                EnemyGroupName = "SwordsmenBasic3",
                PathName = "Road1",
                EnemyNumber = 2,
                InitialDelay = 12.0f,
            });
        }
        if (spawnerID == SoldierID08)
        {
            SoldierID08 = CreateSpawner(new SpawnConfig()
            {
                EnemyGroupName = "SwordsmenBasic2",
                PathName = "Road2",
                EnemyNumber = 2,
                InitialDelay = 14.0f,
                PathReversed = true,
            });
        }
    }
    /////////////// KEEP SPAWNING NPCS!

    #region CUTSCENE
        IEnumerator IntroCutscene()
    {
        // Guards against running a second time; my_Intro only becomes true at the end of this
        // block.
        if (!my_Intro)
        {
            m_camera.PointTo(Page.GetPathByName("Campfire").transform.position, false, true, 1.0f);

            // The half-second wait gives the camera time to turn before the game timer is paused.
            yield return new WaitForSeconds(0.5f);

            // The game timer stays paused for the whole dialogue and is resumed before the
            // survival countdown starts.
            MonoSingleton<App>.Instance.GameTimer.Pause(true);

            PlayerHUD.Instance.OnGamePause(false);
            // The HUD stays hidden until all dialogue lines have finished.
            PlayerHUD.Instance.DisableHUD();
            ////// DIALOGUE TEXT

            if (playerRobin != null && playerRobin.IsAlive)
            {
                // Robin speaks the hero lines if alive, otherwise Turk does; if neither is alive,
                // those lines are skipped.
                yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST23_PAGE3_HERO_INTRO_01"), "Robin"));
            }
            else if (playerTurk != null && playerTurk.IsAlive)
            {
                yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST23_PAGE3_HERO_INTRO_01"), "Turk"));
            }

            // Each of Emelia's lines checks her separately, so her dialogue is dropped line by
            // line if she is missing or dead.
            if (playerEmelia != null && playerEmelia.IsAlive)
            {
                yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST23_PAGE3_EMELIA_INTRO_01"), "Emelia"));
            }

            if (playerRobin != null && playerRobin.IsAlive)
            {
                yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST23_PAGE3_HERO_INTRO_02"), "Robin"));
            }
            else if (playerTurk != null && playerTurk.IsAlive)
            {
                yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST23_PAGE3_HERO_INTRO_02"), "Turk"));
            }

            if (playerEmelia != null && playerEmelia.IsAlive)
            {
                yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST23_PAGE3_EMELIA_INTRO_02"), "Emelia"));
            }
            if (playerEmelia != null && playerEmelia.IsAlive)
            {
                yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST23_PAGE3_EMELIA_INTRO_03"), "Emelia"));
            }
            if (playerEmelia != null && playerEmelia.IsAlive)
            {
                yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST23_PAGE3_EMELIA_INTRO_04"), "Emelia"));
            }
            ////// DIALOGUE TEXT

            PlayerHUD.Instance.EnableHUD();


            MonoSingleton<App>.Instance.GameTimer.Pause(false);

            // The survival countdown starts only here, after the dialogue, and the statue marker
            // is added straight after it.
            StartSurvivalTimer();
            AddMarker(my_statue, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"),
            Vector3.zero, ObjectiveType.None, true);

            // From this point GetAreaProgress shows the countdown text, and the guard at the top
            // blocks any rerun.
            my_Intro = true;

            // Spawn the first batch of enemies
            LaunchAttack();
        }
    }
    #endregion
}
