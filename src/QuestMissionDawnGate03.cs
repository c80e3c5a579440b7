/*
 * A scripted encounter at a village gate. OnMissionSetup deploys the gate, an unkillable Shinkin
 * facing it, and three guards looping an attack animation, and moves the player entry paths along
 * z. A player ally entering the "_Quest" collider triggers the form-change cutscene once: players
 * freeze, Shinkin transforms, the guards retreat, and the progress text changes to a kill
 * objective. Update keeps the guard animation looping and, once Shinkin's health falls below 75%,
 * starts the retreat cutscene, where Shinkin breaks the gate, jumps over it, and the mission
 * completes. Two flags, m_shinkinFormChange and m_shinkinRetreat, make each cutscene run only
 * once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestMissionDawnGate03 : EmptyMission
{        
    CombatEntity m_shinkin;
    /// <summary>
    /// This flag is set in Update after the retreat cutscene starts, so the health check below 75%
    /// fires only once.
    /// </summary>
    bool m_shinkinRetreat;
    TreeCamera m_camera;
    /// <summary>
    /// GetAreaProgress returns this string. It starts as the defend text with Shinkin's name and is
    /// replaced with the kill text at the end of the form-change cutscene.
    /// </summary>
    string m_areaProgress = string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_NAME_SHINKIN"));
    /// <summary>
    /// The guards are iterated every frame by Update and removed in OnEntityDestroyed, so destroyed
    /// guards drop out of the animation loop.
    /// </summary>
    List<CombatEntity> Guards = new List<CombatEntity>();
    /// <summary>
    /// This is true until the form-change cutscene clears it, which stops Update from restarting
    /// the guards' attack animation.
    /// </summary>
    bool guardAttackAnim = true;
    /// <summary>
    /// This is set in OnEntityEntered once the form-change cutscene starts, so re-entering the
    /// collider does nothing.
    /// </summary>
    bool m_shinkinFormChange;
    CombatEntity m_gate;
    
    public QuestMissionDawnGate03()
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

    protected override string GetAreaProgress()
    {
        return m_areaProgress;
    }

    protected override string GetMissionObjectivesDescription()
    {
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_MISSION_TARGET_SHINKIN"));
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_camera = m_combatController.CombatCamera;

        m_gate = DeployEnemy(new EnemyConfig(){CharID = "VillageGate", PathName = "_QuestGate"});
        // The gate's Defense bonus is undone in the retreat cutscene, just before the gate takes
        // damage.
        m_gate.CurrentData.AddStatBonus(StatType.Defense, 1.0f);
        m_gate.TapDisabled = true;

        // add Shinkin
        m_shinkin = DeployEnemy(new EnemyConfig(){CharID = "EvilWakabaLargeEasy", PathName = "_QuestShinkin"});                 
        m_combatController.AddIndicator(m_shinkin.CombatGroup, ObjectiveType.Shinkin, null);                
        // Shinkin cannot be killed here, so the fight ends through the retreat that Update starts
        // below 75% health.
        m_shinkin.CanBeKilled = false;
        m_shinkin.Controller.OverrideDirection(OscarDirection.N);
        m_shinkin.Controller.PlayAnimation("IdleLookGate");
        m_shinkin.TapDisabled = true;

        Guards.Add(DeployEnemy(new EnemyConfig(){CharID = "EnemySwordsmanEasy", PathName = "Sentry2", Behaviour = CombatBehaviour.Basic, Alliance = CombatAlliance.AggressiveAnimals}));
        Guards.Add(DeployEnemy(new EnemyConfig(){CharID = "EnemySwordsmanEasy", PathName = "Sentry3", Behaviour = CombatBehaviour.Basic, Alliance = CombatAlliance.AggressiveAnimals}));
        Guards.Add(DeployEnemy(new EnemyConfig(){CharID = "EnemySwordsmanEasy", PathName = "Sentry4", Behaviour = CombatBehaviour.Basic, Alliance = CombatAlliance.AggressiveAnimals}));

        foreach(CombatEntity guard in Guards)
        {
            // Only a random subset of guards starts attacking during setup. Update then starts the
            // animation on every guard that is not playing it.
            bool isTrue = FGRandom.GetRandomBool();
            if(isTrue)
            {
                guard.Controller.PlayAnimation("SwordAttack");
            }
        }

        // change player entrance paths along z        
        CombatPath path = m_currentPage.GetPathByName("PlayerEntry1");
        // For all three entry paths, only the z of the first two nodes is moved, to 7026 and 7635,
        // while x and y are kept.
        path.nodes[0].pos.z = 7026;
        path.nodes[1].pos.z = 7635;
        
        CombatPath path2 = m_currentPage.GetPathByName("PlayerEntry2");
        path2.nodes[0].pos.z = 7026;
        path2.nodes[1].pos.z = 7635;
        
        CombatPath path3 = m_currentPage.GetPathByName("PlayerEntry3");
        path3.nodes[0].pos.z = 7026;
        path3.nodes[1].pos.z = 7635;        

        StartCoroutine(IntroCamera());
    }

    IEnumerator IntroCamera()
    {
        // The camera pans past the far end of the page, then to Shinkin's path, which is where
        // this intro ends.
        m_camera.PointTo(new Vector3(0, 0, base.m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()), false, true, 2.5f);
        yield return new WaitForSeconds(2.5f);        
        m_camera.PointTo(m_currentPage.GetPathByName("_QuestShinkin").transform.position, false, true, 2.0f);
    }

    protected override void OnPlayerDeployed()
    {
        StartCoroutine(IntroCutscene());
    }

    IEnumerator IntroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.DisableHUD();

        yield return new WaitForSeconds(1.5f);


        // The camera moves to a fixed z of 7850 before the objectives are shown.
        m_camera.PointTo(new Vector3(0, 0, 7850), false, true, 2.0f);
        yield return new WaitForSeconds(2f);

        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
        yield return new WaitForSeconds(2.0f);

        m_combatController.PopStage();        
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {        
        base.OnEntityEntered(entity, collider);

        // Only a player ally entering the "_Quest" collider counts, and only the first time. The
        // flag can be set after StartCoroutine because the frozen state holds until the cutscene
        // calls PlayerCanMove(true).
        if(entity.IsPlayerAlly && collider == "_Quest" && !m_shinkinFormChange)
        {
            PlayerCanMove(false);
            StartCoroutine(ShinkinFormChangeCutscene());
            m_shinkinFormChange = true;
        }
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // Every destroyed entity is passed to Remove; for anything that is not a guard,
        // List.Remove just returns false.
        Guards.Remove(entity);
    }
    

    protected virtual void Update()
    {
        if(guardAttackAnim)
        {
            foreach(CombatEntity guard in Guards)
            {
                // Restarting the animation whenever it is not playing makes it loop for as long as
                // guardAttackAnim stays true.
                if(!guard.Controller.IsPlaying("SwordAttack"))
                {
                    guard.Controller.PlayAnimation("SwordAttack");
                }
            }
        }
        // Any health below three quarters qualifies; for example, 0.74 starts the retreat and sets
        // the flag so it happens only once.
        if(m_shinkin.GetHealthNormalised() < 0.75f && !m_shinkinRetreat)
        {   
            PlayerCanMove(false);
            // Prevent Backdoor Death
            m_shinkin.CurrentData.AddStatBonus(StatType.Defense, 1.0f);
            StartCoroutine(ShinkinRetreatCutscene());           
            m_shinkinRetreat = true;
        }        

        
    }

    void PlayerCanMove(bool move)
    {        
        // With false, every active ally loses sight and movement, and Shinkin and the gate are
        // forced to idle. With true, both are restored and the two are restarted from idle. Both
        // cutscenes call this with false at their start and true at their end.
        List<CombatEntity> Active = CombatController.GetInstance().GetActiveEntities(CombatAlliance.Ally);

        foreach(CombatEntity item in Active)
        {
            item.ActivateSight(move);
            item.AllowMovement(move);
        }

        List<CombatEntity> entities = new List<CombatEntity>();

        entities.Add(m_shinkin);
        entities.Add(m_gate);
        

        if(!move)
        {
            base.m_combatController.ForceAllToIdle(entities);
        }
        else
        {
            base.m_combatController.ForceAllIdleToRestart(entities);
        }
    }

    IEnumerator ShinkinFormChangeCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.DisableHUD();
        

        m_camera.PointTo(new Vector3(0, 0, 8258), false, true, 2.0f);
        yield return new WaitForSeconds(2f);

        // The guards stop looping their attack animation before Shinkin turns and transforms.
        guardAttackAnim = false;
        m_shinkin.CreateParticleOnCharacterAttach("CombatAlertedMark_2", BodyPart.Face);
        m_shinkin.Controller.OverrideDirection(OscarDirection.S);
        yield return new WaitForSeconds(2f);

        m_shinkin.Controller.PlayAnimation("Transform");
        // The wait lasts exactly as long as the Transform animation, so Idle is played only after
        // it finishes.
        yield return new WaitForSeconds(m_shinkin.Controller.GetAnimationDuration("Transform"));
        // The guards are sent to retreat as soon as the transform ends.
        m_combatController.ForceAllToRetreat(Guards, false);
        m_shinkin.Controller.PlayAnimation("Idle");
        m_shinkin.SpecialParticles = true;
        yield return new WaitForSeconds(1f);

        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST24_PAGE3_CUTSCENE1_01"), GetAliveHeroName()));
        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        // The progress text switches from defending Shinkin to killing Shinkin.
        m_areaProgress = StringLocalisation.Localise("STRING_MISSIONTYPE_KILL") + " " + StringLocalisation.Localise("STRING_MISSION_TARGET_SHINKIN");

        m_combatController.PopStage();
        PlayerCanMove(true);
        // Shinkin becomes tappable only now, after the form change.
        m_shinkin.TapDisabled = false;
        SetAllPlayerGroupsVisible(true);
    }       

    IEnumerator ShinkinRetreatCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        // Shinkin is disabled and its states are cleared so the roll and tweens below are not
        // overridden by its own behaviour.
        m_shinkin.SetDisabledFlag();
        m_shinkin.ClearStates();
        PlayerHUD.Instance.DisableHUD();
        

        m_camera.PointTo(m_shinkin.transform.position, false, true, 0.5f);
        yield return new WaitForSeconds(0.5f);
        CombatPath path1 = Page.GetPathByName("_QuestShinkinRetreat1");        
        m_shinkin.Controller.OverrideDirection(OscarDirection.N);
        m_shinkin.Controller.PlayAnimation("Roll");
        // Shinkin rolls to node 1 of the first retreat path over 2 seconds while the camera pans
        // to the gate over the same time.
        TweenPosition.Begin(m_shinkin.gameObject, 2f, path1.nodes[1].pos);
        m_camera.PointTo(m_gate.transform.position, false, true, 2f);
        yield return new WaitForSeconds(2f);

        // Shinkin breaches the gate which causes him to jump over it
        m_gate.CurrentData.AddStatBonus(StatType.Defense, -m_gate.CurrentData.GetStat(StatType.Defense));
        m_gate.InflictDamage(10000, m_gate, false);
        CombatPath path2 = Page.GetPathByName("_QuestShinkinRetreat2");
        // Shinkin tweens to node 1 of the second retreat path over 2 seconds, and the 3-second
        // wait lets the tween finish.
        TweenPosition.Begin(m_shinkin.gameObject, 2f, path2.nodes[1].pos);

        yield return new WaitForSeconds(3f);

        m_camera.PointTo(GetAliveHero().transform.position, false, true, 2f);
        yield return new WaitForSeconds(2f);

        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST24_PAGE3_CUTSCENE2_01"), GetAliveHeroName()));
        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        m_combatController.PopStage();
        PlayerCanMove(true);
        // All player groups are made invisible before TriggerMissionComplete.
        SetAllPlayerGroupsVisible(false);
        TriggerMissionComplete();
    }
}
