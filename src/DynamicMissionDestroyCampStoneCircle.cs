/*
 * Runs a camp mission with two targets that must both be met: destroy four tents and kill a number
 * of enemies set by difficulty. OnMissionSetup places tents, towers and sentries and hides the
 * area progress bar. OnPlayerDeployed then starts IntroCutscene, which deploys an allied dark
 * bear, shows the intro text, restores the camera and objectives, schedules waves and, 75 seconds
 * later, calls SpawnDarkKnight. OnEntityDestroyed counts tents and enemy kills, may call
 * SpawnDarkKnight earlier, and completes the mission once both counts reach their targets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionDestroyCampStoneCircle : EmptyMission
{
    List<CombatEntity> m_Tents = new List<CombatEntity>();
    CombatEntity m_darkBear;
    int m_numDestroyed = 0;
    int m_numKilled = 0;
    /// <summary>
    /// Kill target set in OnMissionSetup: 25 at difficulty 1, 30 at 2 and 36 for every other value.
    /// </summary>
    int m_numberToKill;
    /// <summary>
    /// Guards SpawnDarkKnight so the knight and its escort appear once, whether the intro timer or
    /// the kill count gets there first.
    /// </summary>
    bool m_darkKnightSpawned = false;

    TreeCamera m_camera = null;

    /// <summary>
    /// Camera panning and the opening objectives are turned off here; IntroCutscene points the
    /// camera itself and sets SHOWOBJECTIVES as the next stage after its text.
    /// </summary>
    public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }

    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    protected override string GetMissionObjectivesDescription()
    {
        return StringLocalisation.Localise("STRING_DESTROY_TENTS") + "\n" + string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES_DESC"), m_numberToKill);
    }

    protected override string GetAreaProgress()
    {
        string tentsString = StringLocalisation.Localise("STRING_DESTROY_TENTS") + ": " + m_numDestroyed + "/" + m_Tents.Count;
        string enemiesString = StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", m_numKilled, m_numberToKill);
        // Each line is wrapped in the same markup tags once its target is reached. For example,
        // 4/4 tents with 10/25 kills marks only the tent line.
        if (m_numDestroyed >= m_Tents.Count)
            tentsString = "[00be07]" + tentsString + "[-]";
        if (m_numKilled >= m_numberToKill)
            enemiesString = "[00be07]" + enemiesString + "[-]";

        return tentsString + "\n" + enemiesString;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        PlayerHUD.Instance.ShowAreaProgressBar(false);

        if (GetMissionDifficulty() == 1)
            m_numberToKill = 25;
        else if (GetMissionDifficulty() == 2)
            m_numberToKill = 30;
        else
            m_numberToKill = 36;

        m_camera = m_combatController.CombatCamera;
        m_camera.PointTo(Page.GetPathByName("DMDestroyCampTower1").transform.position, false, true, 3.0f);

        m_Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "DMDestroyCampTent1", Alliance = CombatAlliance.Enemy }));
        m_Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "DMDestroyCampTent2", Alliance = CombatAlliance.Enemy }));
        m_Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "DMDestroyCampTent3", Alliance = CombatAlliance.Enemy }));
        m_Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "DMDestroyCampTent4", Alliance = CombatAlliance.Enemy }));

        DeployEnemy(new EnemyConfig() { CharID = "ArcheryTowerElite", PathName = "DMDestroyCampTower1" });

        if (GetMissionDifficulty() == 1)
        {
            DeployEnemy(new EnemyConfig() { CharID = "ArcheryTowerMedium", PathName = "DMDestroyCampTower2" });
        }
        else
        {
            DeployEnemy(new EnemyConfig() { CharID = "AlchemistTowerMedium", PathName = "DMDestroyCampTower2" });
        }

        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "HeavySwordsmenBasic", PathName = "Sentry2", EnemyNumber = 2 });
        // The archer group size equals the difficulty. The alchemist escort at Sentry8 gets
        // difficulty − 1 members: 1 at difficulty 2 and 2 at difficulty 3.
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersWithLeader", PathName = "DMDestroyCampSentry1", EnemyNumber = GetMissionDifficulty() });

        if (GetMissionDifficulty() == 1)
        {
            CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Sentry8" });
        }
        else
        {
            CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistsWithEscort", PathName = "Sentry8", EnemyNumber = GetMissionDifficulty() - 1 });
        }

        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry9", EnemyNumber = 2 });
    }

    IEnumerator IntroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        App.Instance.GameTimer.Pause(false);
        // The bear is an ally that runs and sees through obstacles in a full circle up to range
        // 1000. It gets a defense bonus of 0.05 per difficulty level, for example 0.15 at
        // difficulty 3.
        m_darkBear = DeployEnemy(new EnemyConfig() { CharID = "AnimalDarkBear", PathName = "DMDestroyCampBear", Alliance = CombatAlliance.Ally });
        m_darkBear.CurrentData.AddStatBonus(StatType.Defense, 0.05f * GetMissionDifficulty());
        m_darkBear.Controller.alwaysShowHealthUnder = 1.1f;
        m_darkBear.IsRunning = true;
        m_darkBear.AllowSeeThroughObstacles(true);
        m_darkBear.CurrentData.Data.FOVAngle = 360;
        m_darkBear.CurrentData.Data.visionRange = 1000;
        yield return new WaitForSeconds(2);

        App.Instance.GameTimer.Pause(true);
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_MISSION_DYNAMIC_DESTROY_CAMP_STONECIRCLE_INTRO"), GetAliveHeroName()));

        m_darkBear.AlwaysVisible = true;
        m_camera.PointTo(GetAliveHero().transform.position, false, true, 2.0f);
        // The next stage is set before the cutscene stage is popped, so leaving the cutscene leads
        // to SHOWOBJECTIVES.
        m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
        m_combatController.PopStage();

        PlayerHUD.Instance.ShowAreaProgressBar(true);

        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersWithLeader", PathName = "Bush2", PathReversed = true, IsRunning = true, EnemyNumber = GetMissionDifficulty(), InitialDelay = 20 });
        if (GetMissionDifficulty() == 1)
        {
            CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Road2", IsRunning = true, EnemyNumber = 1, InitialDelay = 25 });
        }
        else
        {
            CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistsWithEscort", PathName = "Road2", IsRunning = true, EnemyNumber = 2, InitialDelay = 25 });
        }
        // Wave delays grow with difficulty: at difficulty 2 these three arrive after 45, 49 and 55
        // seconds. The heavy swordsmen come after 56 seconds, in a group of 1 + (d + 1) / 2 with
        // integer division: 2 at difficulty 1 or 2 and 3 at difficulty 3.
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Bush1", PathReversed = true, IsRunning = true, EnemyNumber = GetMissionDifficulty(), InitialDelay = 35 + (GetMissionDifficulty() * 5) });
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenWithLeader", PathName = "Road1", PathReversed = true, IsRunning = true, EnemyNumber = GetMissionDifficulty(), InitialDelay = 39 + (GetMissionDifficulty() * 5) });
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AttackDogsWithHandler", PathName = "Bush2", IsRunning = true, EnemyNumber = 6, InitialDelay = 45 + (GetMissionDifficulty() * 5) });
        CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "HeavySwordsmenBasic", PathName = "Bush1", PathReversed = true, IsRunning = true, EnemyNumber = 1 + ((GetMissionDifficulty() + 1) / 2), InitialDelay = 48 + (GetMissionDifficulty() * 4) });

        yield return new WaitForSeconds(2);
        SetAllPlayerGroupsVisible(true);

        // After the 2-second wait above, another 75 seconds pass before the knight is forced in.
        // If the kill count already spawned it, SpawnDarkKnight does nothing.
        yield return new WaitForSeconds(75);
        SpawnDarkKnight();
    }

    void SpawnDarkKnight()
    {
        if (!m_darkKnightSpawned)
        {
            m_darkKnightSpawned = true;
            CombatEntity DarkKnight = DeployEnemy(new EnemyConfig() { CharID = "DarkKnight", PathName = "Road2" });
            DarkKnight.IsRunning = true;
            if (GetMissionDifficulty() == 1)
            {
                // Negative bonuses weaken the knight: damage −0.5 at difficulty 1 and −0.4
                // otherwise, with health −0.3 in both cases.
                DarkKnight.CurrentData.AddStatBonus(StatType.Damage, -0.5f);
                DarkKnight.CurrentData.AddStatBonus(StatType.Health, -0.3f);
            }
            else
            {
                DarkKnight.CurrentData.AddStatBonus(StatType.Damage, -0.4f);
                DarkKnight.CurrentData.AddStatBonus(StatType.Health, -0.3f);
            }

            CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Bush1", PathReversed = true, IsRunning = true, EnemyNumber = 2, InitialDelay = 12 });
            CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Bush2", IsRunning = true, EnemyNumber = 2, InitialDelay = 20 });
        }
    }

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();
        StartCoroutine(IntroCutscene());
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // Tent deaths count only toward tents. Any other destroyed entity counts as a kill only
        // when its alliance is Enemy, so the allied bear's death adds nothing.
        if (m_Tents.Contains(entity))
            ++m_numDestroyed;
        else if (entity.Alliance == CombatAlliance.Enemy)
        {
            ++m_numKilled;
        }

        // The knight arrives early once kills are within 7 of the target, for example at 18 kills
        // on difficulty 1 with a target of 25.
        if (!m_darkKnightSpawned && m_numKilled >= m_numberToKill - 7)
            SpawnDarkKnight();

        // Both targets are checked after every destruction, so whichever is met last finishes the
        // mission.
        if (m_numDestroyed >= m_Tents.Count && m_numKilled >= m_numberToKill)
            TriggerMissionComplete();
    }
}
