/*
 * Runs a defend-the-villagers stage in three phases. Setup places nine villagers, four starting
 * swordsmen, and a hidden sheriff party with a cart. An intro cutscene then reveals the villagers
 * and sends the sheriff party and cart down a path. OnEntityDestroyed counts villager deaths
 * toward failure and, once the four starting swordsmen are gone, starts Cutscene1. Cutscene1
 * queues timed spawner waves and starts the countdown that Update drains each frame; at zero,
 * OutroCutscene stops spawns, forces a retreat and completes the mission. The entity lists and
 * counters are the state these methods share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionTollBridge02 : EmptyMission
{
    /// <summary>
    /// Cached in OnMissionSetup before IntroCamera starts, because the coroutine uses it on its
    /// first step.
    /// </summary>
    protected TreeCamera m_camera;
    /// <summary>
    /// Counts villagers killed; GetAreaProgress shows m_villagersToDie minus this, and reaching
    /// m_villagersToDie fails the mission.
    /// </summary>
    protected int m_deadVillagers;
    /// <summary>
    /// Fixed at the initial villager count, which is nine, at the end of setup, so losing every
    /// villager is the failure condition.
    /// </summary>
    protected int m_villagersToDie;
    /// <summary>
    /// Stays false until Cutscene1 has queued its spawners, so the countdown does not run during
    /// the opening fight or the cutscenes before it.
    /// </summary>
    protected bool m_timerStarted;
    /// <summary>
    /// Snapshot of Enemies.Count after the starting swordsmen are deployed; the kill counter is
    /// this minus the remaining list size.
    /// </summary>
    protected int m_startingEnemies;
    /// <summary>
    /// Countdown of two and a half minutes, drained by Update with the game timer's delta and
    /// clamped to zero when it runs out.
    /// </summary>
    protected System.TimeSpan m_timeLeft = System.TimeSpan.FromMinutes(2.5);

    /// <summary>
    /// Living villagers; entries are removed on death, so the loops in Cutscene1 and OutroCutscene
    /// only touch survivors.
    /// </summary>
    List<CombatEntity> Villagers = new List<CombatEntity>();
    /// <summary>
    /// Holds only the four starting swordsmen; units from Cutscene1's spawners are not added here,
    /// so emptying this list is what starts Cutscene1.
    /// </summary>
    List<CombatEntity> Enemies = new List<CombatEntity>();
    /// <summary>
    /// Sheriff plus four guards, hidden at setup and sent along the _QSheriff02 path during the
    /// intro cutscene.
    /// </summary>
    List<CombatEntity> SheriffGuards = new List<CombatEntity>();

    /// <summary>
    /// Cart hidden at setup and moved in the intro; the horse deployed on the same path is attached
    /// to it.
    /// </summary>
    CombatEntity m_cellCart;
    CombatEntity m_cellHorse;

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
        return StringLocalisation.Localise("STRING_MISSIONTYPE_DEFEND_VILLAGERS") + ": " + (m_villagersToDie - m_deadVillagers);
    }

    protected override string GetMissionObjectivesDescription()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_DEFEND_VILLAGERS");
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.Custom;
    }

    /// <summary>
    /// While any starting swordsman lives this shows kills, e.g. with one of four killed it reads
    /// 1/4; afterwards it shows the remaining countdown, passed to TimeString as total minutes.
    /// </summary>
    public override string GetSecondaryObjectiveString()
    {
        if (Enemies.Count > 0)
        {
            return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + (m_startingEnemies - Enemies.Count) + "/" + m_startingEnemies;
        }

        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_TIME_REMAINING_DESC"), TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_camera = m_combatController.CombatCamera;

        // Three dead-villager effects placed at fixed page markers before any units are deployed.
        SpawnParticle("sfx_part_DeadVillager", "ObjectSmall2");
        SpawnParticle("sfx_part_DeadVillager", "Sentry10");
        SpawnParticle("sfx_part_DeadVillager", "ObjectSmall5");

        Villagers.Add(DeployEnemy(new EnemyConfig() { CharID = "VillagerMaleTough", PathName = "_QVillager01_03" }));
        Villagers.Add(DeployEnemy(new EnemyConfig() { CharID = "VillagerMaleWeak", PathName = "_QVillager01_01" }));
        Villagers.Add(DeployEnemy(new EnemyConfig() { CharID = "VillagerFemaleTough", PathName = "_QVillager01_04" }));

        Villagers.Add(DeployEnemy(new EnemyConfig() { CharID = "VillagerFemaleTough", PathName = "_QVillager02_02" }));
        Villagers.Add(DeployEnemy(new EnemyConfig() { CharID = "VillagerMaleTough", PathName = "_QVillager02_03" }));
        Villagers.Add(DeployEnemy(new EnemyConfig() { CharID = "VillagerFemaleWeak", PathName = "_QVillager02_01" }));

        Villagers.Add(DeployEnemy(new EnemyConfig() { CharID = "VillagerFemaleTough", PathName = "_QVillager03_02" }));
        Villagers.Add(DeployEnemy(new EnemyConfig() { CharID = "VillagerFemaleWeak", PathName = "_QVillager03_01" }));
        Villagers.Add(DeployEnemy(new EnemyConfig() { CharID = "VillagerMaleTough", PathName = "_QVillager03_04" }));

        // Villagers get bonuses of +0.8 defense and -0.5 damage, start hidden until the intro
        // reveals them, and have their health bars turned on.
        foreach (var villager in Villagers)
        {
            villager.CurrentData.AddStatBonus(StatType.Defense, 0.8f);
            villager.CurrentData.AddStatBonus(StatType.Damage, -0.5f);
            villager.IsInvisible = true;
            villager.Controller.ShowHealthBar(true, false);
        }

        Enemies.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanMedium", PathName = "_QStartingEnemy01" }));
        Enemies.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanMedium", PathName = "_QStartingEnemy02" }));
        Enemies.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanMedium", PathName = "_QStartingEnemy03" }));
        Enemies.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanMedium", PathName = "_QStartingEnemy04" }));
        // Read right after the four deploys and before any kill, so the secondary objective's
        // total is 4.
        m_startingEnemies = Enemies.Count;

        SheriffGuards.Add(DeployEnemy(new EnemyConfig() { CharID = "SheriffBlackthorne", PathName = "_QSheriff01", Behaviour = CombatBehaviour.Basic }));
        SheriffGuards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QSheriffGuard01", Behaviour = CombatBehaviour.Basic }));
        SheriffGuards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QSheriffGuard02", Behaviour = CombatBehaviour.Basic }));
        SheriffGuards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QSheriffGuard03", Behaviour = CombatBehaviour.Basic }));
        SheriffGuards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QSheriffGuard04", Behaviour = CombatBehaviour.Basic }));

        // The sheriff party starts hidden like the cart, so the opening view shows neither.
        foreach (CombatEntity sheriff in SheriffGuards)
        {
            sheriff.IsInvisible = true;
        }

        m_cellCart = DeployEnemy(new EnemyConfig() { CharID = "SilverCart", PathName = "_QCart01" });
        m_cellCart.IsInvisible = true;
        // The horse shares the cart's path name and is attached to the cart, so both start at the
        // same spot and move as one.
        m_cellHorse = DeployEnemy(new EnemyConfig() { CharID = "AnimalHorse", PathName = "_QCart01", Behaviour = CombatBehaviour.Basic });
        AttachEntity(m_cellCart, m_cellHorse, true);

        // Set after all nine villager deploys, so it equals 9 and only a full wipe fails the
        // mission.
        m_villagersToDie = Villagers.Count;

        StartCoroutine(IntroCamera());
    }

    //when the mission starts, we pan the camera to the right
    IEnumerator IntroCamera()
    {
        // Target Z is the page's far end plus half the camera's vertical extent; the 2.5 passed
        // here matches the 2.5 second wait below.
        m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()), false, true, 2.5f);

        yield return new WaitForSeconds(2.5f);
    }

    //when the mission has started to add a cutscene
    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();

        StartCoroutine(IntroCutscene());
    }

    IEnumerator IntroCutscene()
    {
        // Pushes the cutscene stage, calls Pause on the game timer and hides the HUD; the PopStage
        // at the end is what hands control back.
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.DisableHUD();

        // Waits for the sheriff's line to finish before anything moves.
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST29_PAGE2_INTRO_01"), "SheriffBlackthorne"));

        // The cart and every sheriff unit follow the same path; the horse is attached to the cart
        // and is not sent separately.
        m_cellCart.GoAndFollowPath(Page.GetPathByName("_QSheriff02"), false, true);
        foreach (CombatEntity sheriff in SheriffGuards)
        {
            sheriff.GoAndFollowPath(Page.GetPathByName("_QSheriff02"), false, true);
        }

        // Villagers become visible here and stay AlwaysVisible until OutroCutscene clears the
        // flag.
        foreach (CombatEntity villager in Villagers)
        {
            villager.AlwaysVisible = true;
            villager.IsInvisible = false;
        }

        yield return new WaitForSeconds(1f);

        //change view to rear
        m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true, 2.5f);

        yield return new WaitForSeconds(2.5f);

        // Objectives appear only after the rear pan, since ShouldShowObjectivesAtStart returns
        // false.
        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
        yield return new WaitForSeconds(2f);

        m_combatController.PopStage();
    }

    protected virtual void Update()
    {
        // The Ticks check stops the countdown once it is clamped to zero below, so OutroCutscene
        // is started once; m_timerStarted keeps it idle until Cutscene1 ends.
        if (m_timeLeft.Ticks != 0 && m_timerStarted)
        {
            // Drained with the game timer's delta read as seconds, e.g. a delta of 0.02 takes 20
            // ms off the span.
            m_timeLeft = m_timeLeft.Subtract(System.TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));

            if (m_timeLeft.TotalSeconds <= 0)
            {
                // Clamping makes Ticks zero, which is what blocks this branch on the next frame.
                m_timeLeft = System.TimeSpan.Zero;

                StartCoroutine(OutroCutscene());
            }
        }
    }

    //keep track of enemies and villagers destroyed
    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);
        // Only villagers still in the list count, and they are removed, so the same entity is not
        // counted twice.
        if (Villagers.Contains(entity))
        {
            m_deadVillagers++;
            Villagers.Remove(entity);
        }

        // Checked on every destroyed entity; with nine villagers the ninth death reaches the
        // threshold.
        if (m_deadVillagers >= m_villagersToDie)
        {
            TriggerMissionFailed();
        }

        // Removing the last starting swordsman empties the list and starts Cutscene1; spawned
        // enemies are not in this list, so they do not retrigger it.
        if (Enemies.Contains(entity))
        {
            Enemies.Remove(entity);
            if (Enemies.Count == 0)
            {
                // transition to next cutscene
                StartCoroutine(Cutscene1());
            }
        }
    }

    // cutscene after the starting enemies have been destroyed
    IEnumerator Cutscene1()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.DisableHUD();

        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST29_PAGE2_CUTSCENE1_01"), GetAliveHeroName()));

        // make the villagers tougher
        foreach (CombatEntity villager in Villagers)
        {
            // ResetBonus is called before the +0.5 defense is added, so the new bonus is not
            // simply stacked on the setup bonuses.
            villager.CurrentData.ResetBonus();
            villager.CurrentData.AddStatBonus(StatType.Defense, .5f);
        }

        // spawn enemies
        int delay = 0;
        // Waves start at delay values 0, 23, 46, 69, 92, 115 and 135, with offsets inside each
        // wave; the latest InitialDelay queued is 135 + 8 = 143.
        CreateSpawner(new SpawnConfig { EnemyGroupName = "ArchersBasic2", PathName = "_QEnemy03_01", EnemyNumber = 1, InitialDelay = delay, IsRunning = true });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic2", PathName = "_QEnemy03_02", EnemyNumber = 2, InitialDelay = delay + 8, IsRunning = true });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic1", PathName = "_QEnemy03_01", EnemyNumber = 3, InitialDelay = delay + 9, IsRunning = true });
        delay += 23;

        CreateSpawner(new SpawnConfig { EnemyGroupName = "AttackDogsWithHandler1", PathName = "_QEnemy01_02", EnemyNumber = 3, InitialDelay = delay, IsRunning = true });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic2", PathName = "_QEnemy01_01", EnemyNumber = 2, InitialDelay = delay + 8, IsRunning = true });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "ArchersBasic2", PathName = "_QEnemy01_02", EnemyNumber = 1, InitialDelay = delay + 8, IsRunning = true });
        delay += 23;

        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic1", PathName = "_QEnemy02_01", EnemyNumber = 1, InitialDelay = delay, IsRunning = true });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic1", PathName = "_QEnemy02_01", EnemyNumber = 2, InitialDelay = delay + 8, IsRunning = true });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "ArchersBasic2", PathName = "_QEnemy02_02", EnemyNumber = 2, InitialDelay = delay + 8, IsRunning = true });
        delay += 23;

        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic2", PathName = "_QEnemy03_01", EnemyNumber = 3, InitialDelay = delay, IsRunning = true });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "ArchersBasic1", PathName = "_QEnemy03_02", EnemyNumber = 2, InitialDelay = delay + 11, IsRunning = true });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "AttackDogsWithHandler1", PathName = "_QEnemy03_03", EnemyNumber = 3, InitialDelay = delay + 14, IsRunning = true });
        delay += 23;

        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic1", PathName = "_QEnemy02_01", EnemyNumber = 3, InitialDelay = delay, IsRunning = true });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic2", PathName = "_QEnemy02_01", EnemyNumber = 2, InitialDelay = delay + 4, IsRunning = true });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "ArchersBasic1", PathName = "_QEnemy02_02", EnemyNumber = 1, InitialDelay = delay, IsRunning = true });
        delay += 23;

        CreateSpawner(new SpawnConfig { EnemyGroupName = "AttackDogsWithHandler1", PathName = "_QEnemy03_02", EnemyNumber = 3, InitialDelay = delay, IsRunning = true });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic2", PathName = "_QEnemy03_01", EnemyNumber = 1, InitialDelay = delay + 4, IsRunning = true });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic2", PathName = "_QEnemy03_03", EnemyNumber = 2, InitialDelay = delay + 8, IsRunning = true });
        // This last step is 20 rather than 23, so the final wave begins at 135 instead of 138.
        delay += 20;

        CreateSpawner(new SpawnConfig { EnemyGroupName = "AttackDogsWithHandler1", PathName = "_QEnemy01_02", EnemyNumber = 2, InitialDelay = delay, IsRunning = true });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic2", PathName = "_QEnemy01_01", EnemyNumber = 2, InitialDelay = delay + 4, IsRunning = true });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "ArchersBasic1", PathName = "_QEnemy01_02", EnemyNumber = 1, InitialDelay = delay + 8, IsRunning = true });

        // The countdown starts only after every spawner is queued, and the stage is popped last,
        // so play resumes with both in place.
        m_timerStarted = true;
        m_combatController.PopStage();
    }

    // final cutscene once the time limit has run out
    IEnumerator OutroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.DisableHUD();

        // Spawners stop and remaining enemies retreat before the dialogue, so no new attackers
        // arrive during the outro.
        StopAllSpawners();
        m_combatController.ForceAllPlayerEnemiesToRetreat();

        yield return new WaitForSeconds(2f);
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST29_PAGE2_OUTRO_01"), "VillagerMale"));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST29_PAGE2_OUTRO_02"), GetAliveHeroName()));

        m_combatController.PopStage();
        // Clears the flag set in the intro for the surviving villagers before completing.
        foreach (CombatEntity villager in Villagers)
        {
            villager.AlwaysVisible = false;
        }

        TriggerMissionComplete();
    }
}
