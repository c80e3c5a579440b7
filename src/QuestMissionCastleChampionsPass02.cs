/*
 * Stages a fight at a gate. The player group is removed on awake, then setup places three enemy
 * swordsmen, each locked in combat with a tribe swordsman, plus a tribe archer and an allied gate
 * whose position follows a 0–100 percentage. After the intro dialogue, the duel bonuses are reset
 * and the archer joins the fight. OnEntityDestroyed counts enemy deaths: the third death sends the
 * surviving tribe units on patrol and starts four spawners, and reaching killTarget hides all
 * units and sets gateOpen. Update then raises the percentage, slides the gate toward its end point
 * and completes the mission at 100.
 */
using System;
using System.Collections;
using com.ootii.Messages;
using com.ootii.Tween.Tweens;
using com.ootii.Tween;

public class QuestMissionCastleChampionsPass02 : EmptyMission
{
    private CombatEntity m_swordsmen1;
    private CombatEntity m_swordsmen2;
    private CombatEntity m_swordsmen3;
    private CombatEntity m_tribe1;
    private CombatEntity m_tribe2;
    private CombatEntity m_tribe3;
    /// <summary>
    /// OnEntityDestroyed sets these to null when the tribe units die, so the patrol step at the
    /// third kill only moves survivors.
    /// </summary>
    private CombatEntity m_tribe_messenger;

    /// <summary>
    /// Makes the patrol orders and spawners start only once, at the third enemy death.
    /// </summary>
    private bool SpawnerStarted = false;
    private int killCount = 0;
    /// <summary>
    /// Kills needed to open the gate; also shown in the objective and progress strings.
    /// </summary>
    private int killTarget = 13;

    private CombatEntity m_gate;
    private UnityEngine.Vector3 gate_start;
    /// <summary>
    /// World Z distance for each 1% of gate travel, set in OnMissionSetup.
    /// </summary>
    private float gate_inc;

    private UnityEngine.Material m_gateMaterial;
    private UnityEngine.Transform m_gateGraphic;


    private bool gateOpen;
    /// <summary>
    /// Gate travel from 0 to 100; Update advances it while gateOpen is set and uses it to place the
    /// gate.
    /// </summary>
    private float percentageComplete;
    /// <summary>
    /// Percent per second of game-timer delta; at 20, a full opening takes 5 seconds of game time.
    /// </summary>
    private float crankSpeed;

    protected override void OnAwake()
    {
        base.OnAwake();
        // Removes player group 0 before setup, so the opening plays without it.
        CombatController.GetInstance().DestroyPlayerGroup(0);
    }

    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    protected override string GetMissionObjectivesDescription()
    {
        return String.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE3"), killTarget);
    }

    protected override string GetAreaProgress()
    {
        return String.Format(StringLocalisation.Localise("STRING_QUEST25_P2_OBJECTIVE4"), killCount, killTarget);
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        EnemyConfig swordsman1 = new EnemyConfig();
        swordsman1.CharID = "EnemySwordsmanMedium";
        swordsman1.PathName = "_quest_Sentry1";
        m_swordsmen1 = DeployEnemy(swordsman1);

        EnemyConfig swordsman2 = new EnemyConfig();
        swordsman2.CharID = "EnemySwordsmanMedium";
        swordsman2.PathName = "_quest_Sentry2";
        m_swordsmen2 = DeployEnemy(swordsman2);

        EnemyConfig swordsman3 = new EnemyConfig();
        swordsman3.CharID = "EnemySwordsmanMedium";
        swordsman3.PathName = "_quest_Sentry3";
        m_swordsmen3 = DeployEnemy(swordsman3);

        EnemyConfig tribe1 = new EnemyConfig();
        tribe1.CharID = "TribeSwordsmanMedium";
        tribe1.PathName = "_quest_Sentry4";
        m_tribe1 = DeployEnemy(tribe1);

        EnemyConfig tribe2 = new EnemyConfig();
        tribe2.CharID = "TribeSwordsmanMedium";
        tribe2.PathName = "_quest_Sentry5";
        m_tribe2 = DeployEnemy(tribe2);

        EnemyConfig tribe3 = new EnemyConfig();
        tribe3.CharID = "TribeSwordsmanMedium";
        tribe3.PathName = "_quest_Sentry6";
        m_tribe3 = DeployEnemy(tribe3);


        // Each enemy swordsman is pushed into engaging its tribe counterpart and the reverse, with
        // a Defense bonus of 1 on both sides. IntroScene later calls ResetBonus on all six.
        m_swordsmen1.Push(CombatState.Engaging, new CombatStateEngagingParams(m_tribe1, true, true));
        m_swordsmen1.CurrentData.AddStatBonus(StatType.Defense, 1f);
        m_swordsmen2.Push(CombatState.Engaging, new CombatStateEngagingParams(m_tribe2, true, true));
        m_swordsmen2.CurrentData.AddStatBonus(StatType.Defense, 1f);
        m_swordsmen3.Push(CombatState.Engaging, new CombatStateEngagingParams(m_tribe3, true, true));
        m_swordsmen3.CurrentData.AddStatBonus(StatType.Defense, 1f);
        m_tribe1.Push(CombatState.Engaging, new CombatStateEngagingParams(m_swordsmen1, true, true));
        m_tribe1.CurrentData.AddStatBonus(StatType.Defense, 1f);
        m_tribe2.Push(CombatState.Engaging, new CombatStateEngagingParams(m_swordsmen2, true, true));
        m_tribe2.CurrentData.AddStatBonus(StatType.Defense, 1f);
        m_tribe3.Push(CombatState.Engaging, new CombatStateEngagingParams(m_swordsmen3, true, true));
        m_tribe3.CurrentData.AddStatBonus(StatType.Defense, 1f);


        //Tribe messenger
        EnemyConfig tribe_messenger = new EnemyConfig();
        tribe_messenger.CharID = "TribeArcherMedium";
        tribe_messenger.PathName = "_quest_Sentry7";
        tribe_messenger.Behaviour = CombatBehaviour.Basic;
        m_tribe_messenger = DeployEnemy(tribe_messenger);

        m_tribe_messenger.Controller.PlayAnimation("Jump");

        //gate
        EnemyConfig gate = new EnemyConfig();
        gate.CharID = "MetalGate";
        gate.EnemyLevel = 20;
        gate.PathName = "_quest_Gate";
        gate.Alliance = CombatAlliance.Ally;
        gate.Behaviour = CombatBehaviour.Passive;
        m_gate = DeployEnemy(gate);



        crankSpeed = 20;
        // The start is captured once; Update always offsets from it, so the gate's position is
        // recomputed each frame rather than added to.
        gate_start = new UnityEngine.Vector3(m_gate.transform.position.x, m_gate.transform.position.y, m_gate.transform.position.z);
        UnityEngine.Vector3 gate_end = new UnityEngine.Vector3(m_gate.transform.position.x, m_gate.transform.position.y, m_currentPage.GetPathByName("_quest_GateEnd").transform.position.z);


        // The distance to the end Z is split into 100 steps, and only Z changes. For example,
        // start Z 1000 and end Z 1500 give 5 units per percent, so 40% places the gate at Z 1200.
        gate_inc = (gate_end.z - m_gate.transform.position.z) / 100f;

        // Looks for a child named Graphics; if there are several, the last one wins. It is lowered
        // 250 units and its material is cached for Update.
        foreach (UnityEngine.Transform child in m_gate.gameObject.transform)
        {
            if (child.name == "Graphics")
            {
                m_gateGraphic = child.transform;
                m_gateGraphic.position = new UnityEngine.Vector3(child.transform.position.x, child.transform.position.y - 250f, child.transform.position.z);
                m_gateMaterial = m_gateGraphic.renderer.material;
            }
        }
    }

    void Update()
    {
        // Increments stop once the percentage reaches 100, so TriggerMissionComplete is reached
        // once. The last step can overshoot 100, moving the gate slightly past its end point.
        if (gateOpen && percentageComplete < 100)
        {
            percentageComplete += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime() * crankSpeed;

            if (percentageComplete >= 100)
            {
                TriggerMissionComplete();
            }
        }
        // Runs every frame, even before the gate opens, which holds the gate at gate_start while
        // the percentage is 0.
        m_gate.transform.position = new UnityEngine.Vector3(gate_start.x, gate_start.y, gate_start.z + (percentageComplete * gate_inc));
        m_gateGraphic.renderer.material = m_gateMaterial;

    }

    protected override void OnPlayerDeployed()
    {
        StartCoroutine(IntroScene());
    }

    IEnumerator IntroScene()
    {
        PlayerHUD.Instance.DisableHUD();

        // Lets the opening skirmish run for 4 seconds before the cutscene.
        yield return new UnityEngine.WaitForSeconds(4f);

        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);


        // Speaker name and portrait are passed explicitly here instead of a character ID.
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST33_PAGE2_INTRO_01"), StringLocalisation.Localise("STRING_NAME_TRIBE_SWORDSMAN"), "ui_portrait_tribesA"));

        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), 1, 3);
        yield return new UnityEngine.WaitForSeconds(2.0f);

        m_combatController.PopStage();

        // Pairs with the AddStatBonus calls in setup and runs only after the cutscene stage is
        // popped.
        m_swordsmen1.CurrentData.ResetBonus();
        m_swordsmen2.CurrentData.ResetBonus();
        m_swordsmen3.CurrentData.ResetBonus();
        m_tribe1.CurrentData.ResetBonus();
        m_tribe2.CurrentData.ResetBonus();
        m_tribe3.CurrentData.ResetBonus();
        
        // The archer targets the third enemy swordsman and switches to Aggressive.
        m_tribe_messenger.ChangeTarget(m_swordsmen3, true);
        m_tribe_messenger.Push(CombatState.Attacking, new CombatEvent(CombatEventType.Params, m_swordsmen3));
        m_tribe_messenger.Behaviour = CombatBehaviour.Aggressive;

    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);

        // Only Enemy-alliance deaths count, so the allied gate is never counted.
        if (entity.Alliance == CombatAlliance.Enemy)
        {
            killCount++;
            // On the third enemy kill, the surviving tribe units leave for patrol paths and the
            // spawners begin; SpawnerStarted prevents a repeat.
            if (killCount >= 3 && !SpawnerStarted)
            {
                SpawnerStarted = true;

                if (m_tribe1 != null)
                {
                    m_tribe1.GoAndFollowPath(Page.GetPathByName("_questPatrol1"), false, false);
                }
                if (m_tribe2 != null)
                    m_tribe2.GoAndFollowPath(Page.GetPathByName("_questPatrol2"), false, false);
                if (m_tribe3 != null)
                    m_tribe3.GoAndFollowPath(Page.GetPathByName("_questPatrol3"), false, false);
                if (m_tribe_messenger != null)
                    m_tribe_messenger.GoAndFollowPath(Page.GetPathByName("_questPatrol4"), false, false);




                StartSpawners();
            }

            // Because the check is >=, every kill after the target runs this block again, which
            // only sets the same values again.
            if (killCount >= killTarget)
            {
                SetAllEnemysVisible(false);
                SetAllPlayerGroupsVisible(false);
                gateOpen = true;
            }

        }

        // Clears references to dead tribe units so the null checks above skip them.
        if (entity == m_tribe1)
        {
            m_tribe1 = null;
        }
        if (entity == m_tribe2)
        {
            m_tribe2 = null;
        }
        if (entity == m_tribe3)
        {
            m_tribe3 = null;
        }
        if (entity == m_tribe_messenger)
        {
            m_tribe_messenger = null;
        }

    }

    /// <summary>
    /// Four spawners staggered at 0, 8, 13 and 18 seconds along Bush2 and Bush3; their EnemyNumber
    /// values total 10.
    /// </summary>
    private void StartSpawners()
    {
        SetAllPlayerGroupsVisible(true);
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic2",
            EnemyNumber = 3,
            PathName = "Bush2",
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic2",
            EnemyNumber = 2,
            PathName = "Bush3",
            PathReversed = true,
            InitialDelay = 8.0f,
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "BannermanDefenceWithSwordsmen2",
            EnemyNumber = 3,
            PathName = "Bush3",
            InitialDelay = 13.0f,
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AlchemistsWithSwordsmen2",
            EnemyNumber = 2,
            PathName = "Bush2",
            InitialDelay = 18.0f,
        });

        // Applies only to enemies active at this moment.
        SetAllEnemysVisible(true);

    }

    private void SetAllEnemysVisible(bool visible)
    {
        foreach (var enemy in m_combatController.GetActiveEntities(CombatAlliance.Enemy))
        {
            enemy.AlwaysVisible = visible;
        }
    }
}
