/*
 * Runs a tower-defence mission in which a defend-object archery tower is held until a survival
 * timer ends while timed waves attack. OnMissionSetup places the tower, the gate, the first
 * attackers and the tribe defenders, keeps Emelia and Guardian out of play, and starts
 * IntroCamera. OnPlayerDeployed starts IntroCutscene, which damages the gate by its full health,
 * schedules every wave, brings both heroes into play and starts the timer. The first
 * TriggerMissionComplete call queues Emelia as a reward and plays OutroCutscene. That outro clears
 * the field, shows dialogue and calls TriggerMissionComplete again to reach base completion.
 * OnGroupDeployed marks the dark knight's group with an indicator.
 */
using System;
using System.Collections;
using UnityEngine;

public class QuestMissionTribeTown04 : DefendObjectMission
{
    /// <summary>
    /// Emelia and Guardian start with sight off and outside the play area; IntroCutscene turns both
    /// back on after sending them along their retreat paths.
    /// </summary>
    private CombatEntity Emelia;
    private CombatEntity Guardian;
    /// <summary>
    /// Object returned by CreateDefendObject; it is made AlwaysVisible when the survival timer
    /// starts.
    /// </summary>
    private CombatEntity targetTower;
    /// <summary>
    /// Spawner ID of the dark knight group; it is -1 until IntroCutscene creates that spawner, and
    /// OnGroupDeployed compares against it.
    /// </summary>
    private int my_knight = -1;
    private TreeCamera m_camera;
    private CombatEntity gate1;
    /// <summary>
    /// True until OutroCutscene finishes its dialogue; while it is true, TriggerMissionComplete
    /// plays the outro instead of completing.
    /// </summary>
    private bool m_overrideEndTrigger = true;

    public QuestMissionTribeTown04()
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
        return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_TOWER_DEFENCE_TARGET");
    }

    protected override float DelayMissionCompleteTime()
    {
        return 2.0f;
    }

    protected override TimeSpan SetMediumDifficultySurvivalTime()
    {
        // Two minutes on medium difficulty, counted from StartSurvivalTimer in IntroCutscene
        // rather than from setup.
        return (new System.TimeSpan(0, 2, 0));
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        // Tower level is four above the mission's enemy level; for example, enemy level 12 gives
        // 16.
        targetTower = CreateDefendObject(new EnemyConfig
        {
            CharID = "TribeArcheryTowerElite",
            EnemyLevel = GetMission().GetEnemyLevel() + 4,
            PathName = "QuestTower1"
        });
        // Allied gate that IntroCutscene damages at once, with a heavy swordsman placed on
        // QuestGateAttacker1 next to it.
        gate1 = DeployEnemy(new EnemyConfig
        {
            CharID = "VillageGate",
            PathName = "QuestGate1",
            Alliance = CombatAlliance.Ally
        });
        DeployEnemy(new EnemyConfig { CharID = "HeavySwordsmanHard", PathName = "QuestGateAttacker1" });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenWithLeader2",
            EnemyNumber = 3,
            PathName = "QuestAttackerStart1"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersWithLeader2",
            EnemyNumber = 3,
            PathName = "QuestAttackerStart2"
        });
        Emelia = DeployEnemy(new EnemyConfig { CharID = "TribeGuardianHero", PathName = "QuestAlly1" });
        Guardian = DeployEnemy(new EnemyConfig { CharID = "TribeGuardianHard", PathName = "QuestAlly2" });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeAlchemists3",
            PathName = "QuestAlly3"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeAlchemists3",
            PathName = "QuestAlly4"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeArchers3",
            EnemyNumber = 2,
            PathName = "QuestAlly5"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeArchers3",
            EnemyNumber = 2,
            PathName = "QuestAlly6"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeSwordsmenWithLeader3",
            EnemyNumber = 3,
            PathName = "QuestAlly7"
        });

        Emelia.CurrentData.AddStatBonus(StatType.Defense, 1f);
        // Both heroes stay without sight and outside the play area until the end of IntroCutscene.
        Emelia.ActivateSight(false);
        Emelia.EnterPlayArea(false);
        Guardian.ActivateSight(false);
        Guardian.EnterPlayArea(false);
        DeployEnemy(new EnemyConfig
        {
            CharID = "FoodBox",
            PathName = "QuestBox1"
        });
        DeployEnemy(new EnemyConfig
        {
            CharID = "HealthBox",
            PathName = "QuestBox2"
        });
        DeployEnemy(new EnemyConfig
        {
            CharID = "HealthBox",
            PathName = "QuestBox3"
        });
        // Camera work begins during setup, before the player is deployed.
        StartCoroutine(IntroCamera());
    }

    protected override void OnPlayerDeployed()
    {
        StartCoroutine(IntroCutscene());
    }

    /// <summary>
    /// Holds one second at QuestCameraResetPoint, then pans to Emelia over two seconds;
    /// IntroCutscene later pans back to the same reset point.
    /// </summary>
    private IEnumerator IntroCamera()
    {
        m_camera = m_combatController.CombatCamera;
        m_camera.PointTo(Page.GetPathByName("QuestCameraResetPoint").transform.position, false, true, 1.0f);
        yield return new WaitForSeconds(1.0f);
        m_camera.PointTo(Emelia.transform.position, false, true, 2.0f);
    }

    private IEnumerator IntroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        // The damage equals the gate's current health, with the gate itself passed as the source.
        gate1.InflictDamage(gate1.CurrentData.CurrentHealth, gate1, false);
        yield return new WaitForSeconds(0.5f);

        // The retreat orders and all spawners wait until this dialogue line finishes.
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST17_PAGE4_01_EMELIA"), "Emelia"));
        Emelia.GoAndFollowPath(Page.GetPathByName("QuestAlly1Retreat"), false, true);
        Emelia.Behaviour = CombatBehaviour.FocusedAggressive;
        Guardian.GoAndFollowPath(Page.GetPathByName("QuestAlly2Retreat"), false, true);
        Guardian.Behaviour = CombatBehaviour.FocusedAggressive;


        // Spawner delays count from this point: attackers from 0 to 112 seconds, tribe defenders
        // at 30, 70, 75 and 90 seconds.
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenWithLeader2",
            EnemyNumber = 3,
            PathName = "QuestAttacker1",
            IsRunning = true,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersWithLeader2",
            EnemyNumber = 3,
            PathName = "QuestAttacker1",
            IsRunning = true,
            InitialDelay = 1.0f
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeSwordsmenWithLeader2",
            EnemyNumber = 3,
            PathName = "QuestDefender1",
            InitialDelay = 30.0f
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeGuardians3",
            EnemyNumber = 2,
            PathName = "QuestDefender2",
            InitialDelay = 70.0f
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeGuardians3",
            EnemyNumber = 2,
            PathName = "QuestDefender1",
            InitialDelay = 75.0f
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeArchers2",
            EnemyNumber = 2,
            PathName = "QuestDefender1",
            InitialDelay = 90.0f
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeArchers2",
            EnemyNumber = 2,
            PathName = "QuestDefender2",
            InitialDelay = 90.0f
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenWithLeader2",
            EnemyNumber = 2,
            PathName = "QuestAttacker2",
            InitialDelay = 12.0f,
            MaxNumberOfActiveUnits=3,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic2",
            EnemyNumber = 3,
            PathName = "QuestAttacker2",
            InitialDelay = 15.0f,
            MaxNumberOfActiveUnits=6,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenBasic2",
            EnemyNumber = 2,
            PathName = "QuestAttacker3",
            InitialDelay = 20.0f,
            MaxNumberOfActiveUnits=4,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic2",
            EnemyNumber = 2,
            PathName = "QuestAttacker3",
            InitialDelay = 25.0f,
            MaxNumberOfActiveUnits=2,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenWithLeader3",
            EnemyNumber = 2,
            PathName = "QuestAttacker1",
            InitialDelay = 30.0f,
            MaxNumberOfActiveUnits=3,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AlchemistBasic2",
            EnemyNumber = 2,
            PathName = "QuestAttacker1",
            InitialDelay = 35.0f,
            MaxNumberOfActiveUnits=3,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic2",
            EnemyNumber = 3,
            PathName = "QuestAttacker2",
            InitialDelay = 40.0f,
            MaxNumberOfActiveUnits=6,
        });

        // ID kept so OnGroupDeployed can mark this group when it appears at 45 seconds, about 39
        // seconds into the survival timer, which starts six seconds after these spawners are
        // created.
        my_knight = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "DarkKnightBronzeGroup",
            PathName = "QuestAttacker1",
            Behaviour = CombatBehaviour.FocusedAggressive,
            InitialDelay = 45f,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenBasic2",
            EnemyNumber = 2,
            PathName = "QuestAttacker3",
            InitialDelay = 55.0f,
            MaxNumberOfActiveUnits=4,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenWithLeader2",
            EnemyNumber = 3,
            PathName = "QuestAttacker1",
            InitialDelay = 60.0f,
            MaxNumberOfActiveUnits=4,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic2",
            EnemyNumber = 3,
            PathName = "QuestAttacker2",
            InitialDelay = 70.0f,
            MaxNumberOfActiveUnits=6,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AlchemistBasic2",
            EnemyNumber = 1,
            PathName = "QuestAttacker3",
            InitialDelay = 75.0f,
            MaxNumberOfActiveUnits=3,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenBasic2",
            EnemyNumber = 2,
            PathName = "QuestAttacker2",
            InitialDelay = 80.0f,
            MaxNumberOfActiveUnits=4,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenWithLeader2",
            EnemyNumber = 3,
            PathName = "QuestAttacker1",
            InitialDelay = 82.0f,
            MaxNumberOfActiveUnits=4,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersWithLeader2",
            EnemyNumber = 3,
            PathName = "QuestAttacker2",
            InitialDelay = 90.0f,
            MaxNumberOfActiveUnits=6,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenBasic2",
            EnemyNumber = 2,
            PathName = "QuestAttacker3",
            InitialDelay = 95.0f,
            MaxNumberOfActiveUnits = 4,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AlchemistBasic2",
            EnemyNumber = 1,
            PathName = "QuestAttacker1",
            InitialDelay = 100.0f,
            MaxNumberOfActiveUnits=3,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenBasic2",
            EnemyNumber = 2,
            PathName = "QuestAttacker1",
            InitialDelay = 104f,
            MaxNumberOfActiveUnits=4,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenWithLeader2",
            EnemyNumber = 3,
            PathName = "QuestAttacker2",
            InitialDelay = 108.0f,
            MaxNumberOfActiveUnits=4,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic2",
            EnemyNumber = 3,
            PathName = "QuestAttacker3",
            InitialDelay = 110.0f,
            MaxNumberOfActiveUnits=6,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenBasic2",
            EnemyNumber = 2,
            PathName = "QuestAttacker1",
            InitialDelay = 112.0f,
            MaxNumberOfActiveUnits=4,
        });
        // The two three-second waits put six seconds between scheduling the waves and starting the
        // timer; for example, the last wave at 112 seconds lands about 106 seconds into the
        // 120-second timer.
        yield return new WaitForSeconds(3.0f);
        m_camera.PointTo(Page.GetPathByName("QuestCameraResetPoint").transform.position, false, true, 3.0f);
        yield return new WaitForSeconds(3.0f);
        Emelia.ActivateSight(true);
        Emelia.EnterPlayArea(true);
        Guardian.ActivateSight(true);
        Guardian.EnterPlayArea(true);
        // Heroes re-enter play and the tower stays visible, then the timer starts and objectives
        // are requested, since ShouldShowObjectivesAtStart returns false.
        targetTower.AlwaysVisible = true;
        StartSurvivalTimer();
        m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
        m_combatController.PopStage();
    }

    public override void OnGroupDeployed(int spawnerID, CombatGroup group)
    {
        // Adds one indicator per member, each pointing at that member's CombatGroup; groups from
        // other spawners get none.
        if (spawnerID == my_knight)
            foreach (CombatEntity c in group.GetMembers())
                m_combatController.AddIndicator(c.CombatGroup, ObjectiveType.DarkKnightBronze, null);
    }

    protected override void TriggerMissionComplete()
    {
        // First branch: queues the character CreateCharacter builds from "Emelia" and 10 as a
        // pending reward and runs the outro; any call made before the outro clears the flag
        // repeats this branch.
        if (m_overrideEndTrigger)
        {
            Character character = CreateCharacter("Emelia", 10);
            MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward(character);
            StartCoroutine(OutroCutscene());
        }
        else
        {
            // Reached only after OutroCutscene has cleared the flag.
            base.TriggerMissionComplete();
        }
    }

    private IEnumerator OutroCutscene()
    {
        // Spawners stop and the player's enemies are forced to retreat before the HUD, progress
        // bar and input are turned off for the dialogue.
        StopAllSpawners();
        m_combatController.ForceAllPlayerEnemiesToRetreat();
        PlayerHUD.Instance.DisableHUD();
        PlayerHUD.Instance.ShowAreaProgressBar(false);
        m_combatController.InputEnabled = false;
        m_camera.PointTo(Emelia.transform.position, false, true, 2.0f);
        // Both end lines are awaited in turn before completion is requested.
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST17_PAGE4_END_01"), "Emelia"));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST17_PAGE4_END_02"), "Emelia"));
        // Clearing the flag before the call routes it to base.TriggerMissionComplete instead of
        // replaying this outro.
        m_overrideEndTrigger = false;
        TriggerMissionComplete();
    }
}
