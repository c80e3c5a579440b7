/*
 * Runs a two-stage camp mission: first the four enemy tents must be destroyed, then a short
 * countdown must be survived. m_missionStage selects which objective and progress text the HUD
 * strings show. Once all four tents are gone, OnEntityDestroyed switches to stage 1, arms the
 * timer and starts PhaseTwo, which plays a text scene and schedules reinforcement waves. Update
 * counts m_timeLeft down only while the timer is armed and calls TriggerMissionComplete when it
 * reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionDestroyCampSeekersRoad : EmptyMission
{
    /// <summary>
    /// Tents in deployment order. Their count is the stage 0 target, and only entities in this list
    /// advance m_numDestroyed.
    /// </summary>
    List<CombatEntity> m_Tents = new List<CombatEntity>();
    int m_numDestroyed = 0;
    /// <summary>
    /// 0 while tents remain, 1 once all are destroyed and the survival countdown runs.
    /// </summary>
    int m_missionStage = 0;
    protected TimeSpan m_timeLeft;
    protected bool m_timerStarted = false;

    protected override string GetMissionObjectivesDescription()
    {
        // The stage 1 text appends the remaining time formatted from TotalMinutes, so it reflects
        // m_timeLeft at the moment of the call.
        if (m_missionStage == 0)
            return StringLocalisation.Localise("STRING_DESTROY_TENTS");
        else
            return StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVAL_DESC") + " " + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);
    }

    protected override string GetAreaProgress()
    {
        if (m_missionStage == 0)
            return StringLocalisation.Localise("STRING_DESTROY_TENTS") + " " + m_numDestroyed + "/" + m_Tents.Count;
        else return StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVE") + " " + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes); ;

    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        // 0.85 minutes is 51 seconds to survive after the last tent falls.
        m_timeLeft = TimeSpan.FromMinutes(0.85f);
        m_Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "ObjectLarge1", Alliance = CombatAlliance.Enemy }));
        m_Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "ObjectLarge2", Alliance = CombatAlliance.Enemy }));
        m_Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "ObjectLarge3", Alliance = CombatAlliance.Enemy }));
        m_Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "ObjectLarge4", Alliance = CombatAlliance.Enemy }));

        if (GetMissionDifficulty() == 1)
        {
            DeployEnemy(new EnemyConfig() { CharID = "ArcheryTowerEasy", PathName = "DMDestroyCampTower" });
        }
        else if (GetMissionDifficulty() == 2)
        {
            DeployEnemy(new EnemyConfig() { CharID = "AlchemistTowerEasy", PathName = "DMDestroyCampTower" });
        }
        else
        {
            DeployEnemy(new EnemyConfig() { CharID = "AlchemistTowerHard", PathName = "DMDestroyCampTower" });
        }

        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry5", EnemyNumber = 2 });
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Sentry7", EnemyNumber = 2 });
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistsWithEscort", PathName = "Sentry10", EnemyNumber = 2 });
        CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
            SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });
        CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveHard,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
            SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });
    }

    IEnumerator PhaseTwo()
    {
        yield return new WaitForSeconds(0.5f);

        // The text runs inside a pushed cutscene stage, popped only after DisplayText finishes
        // because the coroutine yields on it. Waves are created after the pop, with initial delays
        // from 0 to 35 seconds.
        m_combatController.PushStage(BattleStage.CUTSCENE);
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_MISSION_DYNAMIC_DESTROY_CAMP_REINFORCEMENTS"), GetAliveHeroName()));
        m_combatController.PopStage();
        SetAllPlayerGroupsVisible(true);
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Road2", IsRunning = true, EnemyNumber = 2 });
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Bush3", IsRunning = true, EnemyNumber = 2, InitialDelay = 5 });
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "HeavySwordsmenBasic", PathName = "Bush4", PathReversed = true, IsRunning = true, EnemyNumber = 2, InitialDelay = 15 });
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AttackDogsWithHandler", PathName = "Road1", PathReversed = true, IsRunning = true, EnemyNumber = 4, InitialDelay = 20 });
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Road1", IsRunning = true, EnemyNumber = 2, InitialDelay = 25 });
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Bush5", PathReversed = true, IsRunning = true, EnemyNumber = 2, InitialDelay = 32 });
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersWithLeader", PathName = "Bush5", IsRunning = true, EnemyNumber = 3, InitialDelay = 35 });
        // m_missionStage is already 1 here, so the refreshed objectives show the survival text
        // with the current remaining time.
        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), 1, 1);
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // Only tent deaths during stage 0 count. Switching to stage 1 makes the transition and the
        // PhaseTwo start happen once.
        if (m_missionStage == 0 && m_Tents.Contains(entity))
        {
            ++m_numDestroyed;
            if (m_numDestroyed >= m_Tents.Count)
            {
                m_missionStage = 1;
                m_timerStarted = true;
                StartCoroutine(PhaseTwo());
            }
        }
    }

    protected virtual void Update()
    {
        // Ticks != 0 stops the countdown once it is clamped to zero, so TriggerMissionComplete is
        // called once. No time is taken off until OnEntityDestroyed sets m_timerStarted.
        if (m_timeLeft.Ticks != 0 && m_timerStarted)
        {
            // Subtracts the game timer's delta time in seconds; for example, a delta of 0.02 takes
            // 51 s down to 50.98 s.
            m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(App.Instance.GameTimer.GetDeltaTime()));
            if (m_timeLeft.TotalSeconds <= 0)
            {
                // Clamping to zero keeps negative time out of the HUD text and makes the Ticks
                // check above stop the countdown.
                m_timeLeft = TimeSpan.Zero;
                TriggerMissionComplete();
            }
        }
    }
}
