/*
 * Runs a two-stage mission. In stage one the player must kill three patrolling guards, and guards
 * entering search colliders show an alerted mark. The third guard kill starts RebelCutscene, which
 * deploys three rebels at the hideouts, plays dialogue, turns stage2 on and creates a set of enemy
 * spawners. In stage two each enemy-alliance death counts toward a difficulty-scaled kill target
 * that completes the mission, while the death of all three rebels fails it. The HUD texts switch
 * on the same stage2 flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DynamicMissionRebelHide : EmptyMission
{
    /// <summary>
    /// Three guards whose deaths advance stage one.
    /// </summary>
    private CombatEntity m_guard1;
    private CombatEntity m_guard2;
    private CombatEntity m_guard3;

    /// <summary>
    /// Each flag records whether that guard is currently inside one of the three search colliders.
    /// </summary>
    private bool m_guardSeaching1,m_guardSeaching2,m_guardSeaching3;

    /// <summary>
    /// Rebels deployed in RebelCutscene; they stay null during stage one.
    /// </summary>
    private CombatEntity m_rogue1;
    private CombatEntity m_rogue2;
    private CombatEntity m_rogue3;

    /// <summary>
    /// False during stage one; set true in RebelCutscene after its dialogue, which switches the HUD
    /// texts and the kill counting to stage two.
    /// </summary>
    private bool stage2 = false;

    /// <summary>
    /// initialKillCount counts guard deaths; finalKillCount counts enemy deaths after stage2 is
    /// set.
    /// </summary>
    int initialKillCount = 0;
    int finalKillCount = 0;
    /// <summary>
    /// Float target derived from mediumKillsReq in OnMissionSetup.
    /// </summary>
    float RequiredKills;
    int mediumKillsReq = 20;

	/// <summary>
	/// Rebels still alive; shown as RebelCount/3, and the mission fails when it reaches zero.
	/// </summary>
	int RebelCount = 3;

    /// <summary>
    /// Objectives are held back at start; IntroCutscene shows them when its dialogue ends.
    /// </summary>
    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    /// <summary>
    /// Stage one shows guard kills out of 3; stage two shows enemy kills out of RequiredKills, e.g.
    /// 7/15 on difficulty 1.
    /// </summary>
    protected override string GetAreaProgress()
    {
        if (!stage2)
        {
            return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", initialKillCount, 3);
        }
        else
        {
            return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", finalKillCount, RequiredKills);
        }
    }

    protected override string GetMissionObjectivesDescription()
    {
        if (!stage2)
        {
            return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES_DESC"), 3);
        }
        else
        {
            return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES_DESC"), RequiredKills);
        }
    }

    protected override SecondaryObjType GetSecondaryObjective()
    {
        return SecondaryObjType.Custom;
    }

    /// <summary>
    /// Custom secondary objective: remaining rebels during stage two, empty text in stage one.
    /// </summary>
    public override string GetSecondaryObjectiveString()
    {
        if (stage2)
        {
            return StringLocalisation.Localise("STRING_REBELHIDE_OBJECTIVE") + ": " + string.Format("{0}/{1}", RebelCount, 3);
        }
        else
        {
            return string.Empty;
        }
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Scales the 20-kill base: difficulty 1 gives 15, 2 gives 20, 3 gives 25. Any other
        // difficulty leaves RequiredKills at 0, so the first counted stage-two kill would complete
        // the mission.
        if (GetMissionDifficulty() == 1)
        {
            RequiredKills = mediumKillsReq * 0.75f;
        }
        if (GetMissionDifficulty() == 2)
        {
            RequiredKills = mediumKillsReq * 1f;
        }
        if (GetMissionDifficulty() == 3)
        {
            RequiredKills = mediumKillsReq * 1.25f;
        }

        // Three hideouts at HidingSpot2 to HidingSpot4; RebelCutscene later deploys the rebels at
        // the same path names.
        DeployEnemy( "Hideout", "HidingSpot2", false, GetMission().GetEnemyLevel() );
        DeployEnemy( "Hideout", "HidingSpot3", false, GetMission().GetEnemyLevel() );
        DeployEnemy( "Hideout", "HidingSpot4", false, GetMission().GetEnemyLevel() );

        m_guard1 = DeployEnemy( new EnemyConfig () { CharID = "HeavySwordsmanMedium", PathName = "_DM_RebelHide_Patrol1" });
        m_guard2 = DeployEnemy( new EnemyConfig () { CharID = "HeavySwordsmanMedium", PathName = "_DM_RebelHide_Patrol2" });
        m_guard3 = DeployEnemy( new EnemyConfig () { CharID = "HeavySwordsmanMedium", PathName = "_DM_RebelHide_Patrol3" });
    }

    /// <summary>
    /// Guard deaths are counted first. The third guard dies while stage2 is still false, so it does
    /// not count toward the stage-two kills. stage2 becomes true only after the cutscene, so
    /// enemies dying during its two-second wait and dialogue are not counted either.
    /// </summary>
    public override void OnEntityDestroyed(CombatEntity entity)
    {
        if (entity == m_guard1 || entity == m_guard2 || entity == m_guard3)
        {
            initialKillCount++;

            if (initialKillCount >= 3)
            {
                StartCoroutine(RebelCutscene());
            }
        }

        if (stage2)
        {
            // Counts each enemy-alliance death; the check runs on every death and completes the
            // mission once the count reaches RequiredKills, e.g. on the 15th kill at difficulty 1.
            if (entity.Alliance == CombatAlliance.Enemy || (entity.Alliance == CombatAlliance.Enemy && entity.IsFleeing))
            {
                finalKillCount++;

                if (finalKillCount >= RequiredKills)
                {
                    TriggerMissionComplete();
                }
            }

            // Each rebel death lowers RebelCount; once all three have died the mission fails.
            if (entity == m_rogue1 || entity == m_rogue2 || entity == m_rogue3)
            {
                RebelCount--;
                
                if (RebelCount <= 0)
                {
                    TriggerMissionFailed();                
                }            
            }
        }
    }

    /// <summary>
    /// A guard entering any of the three search colliders gets its flag set and an alerted mark on
    /// the face. While the flag is set, a repeat entry adds nothing.
    /// </summary>
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        if (entity == m_guard1)
        {
            if (collider == "_DM_RebelHide_Search1" || collider == "_DM_RebelHide_Search2" || collider == "_DM_RebelHide_Search3")
            {
                if (!m_guardSeaching1)
                {
                    m_guardSeaching1 = true;
                    m_guard1.CreateParticleOnCharacterAttach("CombatAlertedMark_0", BodyPart.Face);
                }
            }
        }

        if (entity == m_guard2)
        {
            if (collider == "_DM_RebelHide_Search1" || collider == "_DM_RebelHide_Search2" || collider == "_DM_RebelHide_Search3")
            {
                if (!m_guardSeaching2)
                {
                    m_guardSeaching2 = true;
                    m_guard2.CreateParticleOnCharacterAttach("CombatAlertedMark_0", BodyPart.Face);
                }
            }
        }

        if (entity == m_guard3)
        {
            if (collider == "_DM_RebelHide_Search1" || collider == "_DM_RebelHide_Search2" || collider == "_DM_RebelHide_Search3")
            {
                if (!m_guardSeaching3)
                {
                    m_guardSeaching3 = true;
                    m_guard3.CreateParticleOnCharacterAttach("CombatAlertedMark_0", BodyPart.Face);
                }
            }
        }

    }

    /// <summary>
    /// Leaving a search collider clears the guard's flag, so its next entry shows the alerted mark
    /// again.
    /// </summary>
    public override void OnEntityExited(CombatEntity entity, string collider)
    {
        if (entity == m_guard1)
        {
            if (collider == "_DM_RebelHide_Search1" || collider == "_DM_RebelHide_Search2" || collider == "_DM_RebelHide_Search3")
            {
                if (m_guardSeaching1)
                {
                    m_guardSeaching1 = false;
                }
            }
        }

        if (entity == m_guard2)
        {
            if (collider == "_DM_RebelHide_Search1" || collider == "_DM_RebelHide_Search2" || collider == "_DM_RebelHide_Search3")
            {
                if (m_guardSeaching2)
                {
                    m_guardSeaching2 = false;
                }
            }
        }

        if (entity == m_guard3)
        {
            if (collider == "_DM_RebelHide_Search1" || collider == "_DM_RebelHide_Search2" || collider == "_DM_RebelHide_Search3")
            {
                if (m_guardSeaching3)
                {
                    m_guardSeaching3 = false;
                }
            }
        }

    }

    /// <summary>
    /// The intro dialogue starts as soon as the player is deployed.
    /// </summary>
    protected override void OnPlayerDeployed()
    {
        StartCoroutine(IntroCutscene());
    }

    /// <summary>
    /// Pushes the cutscene stage, calls the game timer's Pause with false and then true around
    /// disabling the HUD, and plays two hero lines in turn. It then pops the stage and shows the
    /// objectives that were held back at start.
    /// </summary>
    IEnumerator IntroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);

        App.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.DisableHUD();
        App.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_REBELHIDE_HERO1"), GetAliveHeroName()));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_REBELHIDE_HERO2"), GetAliveHeroName()));

        m_combatController.PopStage();
        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
    }

    /// <summary>
    /// Starts stage two. The three rebels are deployed first so their markers exist before the
    /// dialogue; each gets a hay particle, a patrol path and a 0.35 defense bonus. Spots pair with
    /// paths as HidingSpot2 to RebelPatrol2, HidingSpot3 to RebelPatrol3 and HidingSpot4 to
    /// RebelPatrol1.
    /// </summary>
    IEnumerator RebelCutscene()
    {
        m_rogue1 = DeployEnemy( new EnemyConfig () { CharID = "RebelSwordsmanElite", PathName = "HidingSpot2"});
        m_rogue1.CreateParticleOnCharacterAttach("HideHay_0", BodyPart.Face);
        m_rogue1.GoAndFollowPath(Page.GetPathByName("_DM_RebelHide_RebelPatrol2"), false, false );
        m_rogue1.CurrentData.AddStatBonus(StatType.Defense, 0.35f);

        AddMarker(m_rogue1, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.None, true);

        m_rogue2 = DeployEnemy( new EnemyConfig () { CharID = "RebelSwordsmanElite", PathName = "HidingSpot3" });
        m_rogue2.CreateParticleOnCharacterAttach("HideHay_0", BodyPart.Face);
        m_rogue2.GoAndFollowPath(Page.GetPathByName("_DM_RebelHide_RebelPatrol3"), false, false);
        m_rogue2.CurrentData.AddStatBonus(StatType.Defense, 0.35f);

        AddMarker(m_rogue2, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.None, true);

        m_rogue3 = DeployEnemy( new EnemyConfig () { CharID = "RebelSwordsmanElite", PathName = "HidingSpot4" });
        m_rogue3.CreateParticleOnCharacterAttach("HideHay_0", BodyPart.Face);
        m_rogue3.GoAndFollowPath(Page.GetPathByName("_DM_RebelHide_RebelPatrol1"), false, false);
        m_rogue3.CurrentData.AddStatBonus(StatType.Defense, 0.35f);

            AddMarker(m_rogue3, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.None, true);

        // Two seconds of play pass before the cutscene stage is pushed.
        yield return new WaitForSeconds(2f);
        m_combatController.PushStage(BattleStage.CUTSCENE);

        App.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.DisableHUD();
        App.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_REBELHIDE_REBEL1"), StringLocalisation.Localise("STRING_REBEL"), "ui_portrait_rebel"));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_REBELHIDE_REBEL2"), StringLocalisation.Localise("STRING_REBEL"), "ui_portrait_rebel"));

        // stage2 must be set before ShowMissionObjectives so the shown description uses
        // RequiredKills instead of 3.
        stage2 = true;
        App.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
        m_combatController.PopStage();

        // Nine stage-two enemy spawners across Bush1 to Bush4 and Road1, with first delays from 1
        // to 33 seconds.
        CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "SwordsmenBasicWithArchers", EnemyNumber = 3, PathName = "Bush1", InitialDelay = 1f });
        CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "AlchemistsWithEscort", EnemyNumber = 2, PathName = "Bush3", InitialDelay = 1f });

        CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "SwordsmenBasicWithArchers", EnemyNumber = 3, PathName = "Bush4", PathReversed = true, InitialDelay = 7f });
        CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "AlchemistsWithEscort", EnemyNumber = 3, PathName = "Bush1", PathReversed = true, InitialDelay = 15f });
        CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "AlchemistsWithEscort", EnemyNumber = 2, PathName = "Bush4", PathReversed = true, InitialDelay = 20f });
        CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "HeavySwordsmenBasic", EnemyNumber = 3, PathName = "Bush2", InitialDelay = 23f });
        CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "AlchemistsWithEscort", EnemyNumber = 2, PathName = "Road1", PathReversed = true, InitialDelay = 25f });
        CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "SwordsmenBasic", EnemyNumber = 4, PathName = "Bush1", PathReversed = true, InitialDelay = 28f });
        CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "HeavySwordsmenBasic", EnemyNumber = 5, PathName = "Road1", InitialDelay = 33f });

        // Player groups are revealed only after all stage-two spawners exist.
        SetAllPlayerGroupsVisible(true);
    }
}
