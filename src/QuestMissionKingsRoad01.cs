/*
 * Runs a timed reach-the-waypoint stage. Setup spawns hidden villagers, a tower, several spawners
 * and chickens, and points the camera past the far edge of the page. When the player deploys, a
 * cutscene runs: the first villager runs off and the objectives are shown. Only after that does
 * Update start counting down five minutes. Collider events add the road spawner once and make
 * every villager flee once. The overrides ask the base waypoint mission to finish when a single
 * entity enters the "Top" collider. On success the whole seconds left are stored in the "TimeLeft"
 * global, which the next KingsRoad missions read as their starting time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestMissionKingsRoad01 : ReachWaypointMission
{
    /// <summary>
    /// Remaining quest time. Update counts it down, and the objective strings format it through
    /// TotalMinutes, so 300 seconds shows as 5.0 minutes.
    /// </summary>
    System.TimeSpan m_timeLeft;
    bool m_timerStarted = false;
    /// <summary>
    /// Holds -1 until the road spawner is created and then holds that spawner's ID, so the "Middle"
    /// collider can add only one road spawner.
    /// </summary>
    int m_roadEnemies = -1;

    List<CombatEntity> Villagers = new List<CombatEntity>();
    TreeCamera m_camera;
    /// <summary>
    /// Set the first time a player-controllable entity reaches "_QMiddle", so the villagers are
    /// told to flee only once.
    /// </summary>
    bool villagerSight = false;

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
        return
            StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT_DESC")
            + "\n"
            + string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_COMPLETE_QUEST_TIMED_DESC"), TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.Custom;
    }

    public override string GetSecondaryObjectiveString()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_COMPLETE_QUEST_TIMED") + ": " + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Fixed five-minute budget. Unlike the later KingsRoad stages, this one reads no
        // "TimeLeft" global.
        m_timeLeft = System.TimeSpan.FromSeconds(300);

        m_camera = m_combatController.CombatCamera;
        // Aims at a point half a screen height beyond LimitZEnd, so the view lines up with the far
        // end of the page, using a 2.5 second move.
        m_camera.PointTo(new Vector3(0, 0, m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()), false, true, 2.5f);

        //Villagers
        AddVillager("_QVillager01");
        AddVillager("_QVillagerStalls01");
        AddVillager("_QVillagerStalls02");
        AddVillager("_QVillagerStalls03");

        //Enemies
        CombatEntity enemy = DeployEnemy(
            new EnemyConfig
            {
                CharID = "AlchemistTowerMedium",
                PathName = "ObjectLarge3",
            });
        (enemy).AllowSeeThroughObstacles(true);

        CreateSpawner(
            new SpawnConfig
            {
                EnemyGroupName = "ArchersBasic2",
                PathName = "Bush3",
                EnemyNumber = 2,
                InitialDelay = 4f,
                SpawnDelay = 30f,
                TotalGroupsToSpawn = 0,
            }
        );

        CreateSpawner(
            new SpawnConfig
            {
                EnemyGroupName = "DarkSoldiers2",
                PathName = "Sentry12",
                EnemyNumber = 1,
            }
        );

        CreateSpawner(
            new SpawnConfig
            {
                EnemyGroupName = "BannermanDefenceWithSwordsmen2",
                PathName = "Sentry11",
                EnemyNumber = 3,
            }
        );

        DeployEnemy(
            new EnemyConfig
            {
                CharID = "AnimalChicken",
                PathName = "ObjectLarge4",
            }
        );

        DeployEnemy(
           new EnemyConfig
            {
                CharID = "AnimalChicken",
                PathName = "ObjectSmall6",
            }
        );

        DeployEnemy(
           new EnemyConfig
           {
               CharID = "AnimalChicken",
               PathName = "_QChicken01",
           }
        );
    }

    private IEnumerator IntroCamera()
    {
        m_camera.PointTo(new Vector3(0, 0, m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()), false, true, 2.5f);

        yield return new WaitForSeconds(2.5f);
    }

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();
        StartCoroutine(IntroCutscene02());
    }

    protected virtual void Update()
    {
        // The timer runs only after the intro cutscene sets m_timerStarted. Once the time is
        // clamped to zero, Ticks is 0 and the block never runs again, so the failure fires only
        // once.
        if (m_timeLeft.Ticks != 0 && m_timerStarted)
        {
            // Game delta time is turned into a TimeSpan and subtracted each frame.
            m_timeLeft = m_timeLeft.Subtract(System.TimeSpan.FromSeconds(App.Instance.GameTimer.GetDeltaTime()));

            // In the last ten seconds the HUD shows the Seconds component. For example, 10.01 s
            // minus a 0.02 s frame leaves 9.99 s, which displays as 9.
            if (m_timeLeft.TotalSeconds <= 10)
            {
                PlayerHUD.Instance.DisplayTimer(m_timeLeft.Seconds);
            }

            // The subtraction can overshoot below zero, so the value is clamped to exactly zero
            // before the timer is removed and the mission fails.
            if (m_timeLeft.TotalSeconds <= 0)
            {
                m_timeLeft = System.TimeSpan.Zero;
                PlayerHUD.Instance.RemoveTimer();
                TriggerMissionFailed();
            }
        }
    }

    private IEnumerator IntroCutscene02()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        App.Instance.GameTimer.Pause(false);

        // Marks the first villager with an alert particle on the face before the dialogue that
        // introduces her.
        Villagers[0].CreateParticleOnCharacterAttach("CombatAlertedMark_2", BodyPart.Face);

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST32_PAGE1_INTRO_01"), StringLocalisation.Localise("STRING_REWARD_VILLAGER"), "ui_portrait_Female"));

        // Sends the same villager along the "_QVillagerRetreat" path, running.
        Villagers[0].GoAndFollowPath(Page.GetPathByName("_QVillagerRetreat"), false, false);
        Villagers[0].IsRunning = true;

        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST32_PAGE1_INTRO_02"), GetAliveHeroName()));

        // The objectives appear only at this point, which is why ShouldShowObjectivesAtStart
        // returns false.
        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);

        yield return new WaitForSeconds(2f);

        m_combatController.PopStage();

        // The countdown starts after PopStage, so time spent in the cutscene is not deducted.
        m_timerStarted = true;
    }

    void AddVillager(string pathName)
    {
        // A coin flip picks the male or female villager character for each spawn point.
        bool male = FGRandom.GetRandomBool();
        string charID;

        if (male)
            charID = "VillagerMaleWeak";
        else
            charID = "VillagerFemaleWeak";

        CombatEntity vill = DeployEnemy(
            new EnemyConfig
            {
                CharID = charID,
                PathName = pathName,
            });

        // Villagers are deployed through the enemy path but are made invisible and have their
        // sight turned off.
        vill.IsInvisible = true;
        vill.ActivateSight(false);


        Villagers.Add(vill);
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        // Only a player-controllable entity triggers this, and only while no road spawner exists
        // yet. The returned ID replaces the -1 sentinel.
        if (entity.IsPlayerControllable && collider == "Middle" && m_roadEnemies == -1)
        {
            m_roadEnemies = CreateSpawner(
                new SpawnConfig
                {
                    EnemyGroupName = "BannermanDefenceWithSwordsmen2",
                    PathType = ECombatPathType.Road,
                    EnemyNumber = 3,
                    SpawnDelay = 30f,
                    TotalGroupsToSpawn = 0,
                }
            );
        }

        //Villager fleeing temple
        if (collider == "_QMiddle" && entity.IsPlayerControllable && !villagerSight)
        {
            // The flag is set before the loop, so a later entry into "_QMiddle" does nothing.
            villagerSight = true;

            foreach (CombatEntity villager in Villagers)
            {
                villager.PushOnDefaultOrSwapState(CombatState.Fleeing);
            }
        }
    }

    public override void OnMissionSuccess()
    {
        base.OnMissionSuccess();
        // The int cast drops the fraction, so 187.6 s left is stored as 187. KingsRoad02 and
        // KingsRoad03 read this value at setup.
        m_combatController.SetGlobalVar("TimeLeft", (int)m_timeLeft.TotalSeconds);
    }
}
