/*
 * Runs a kill-enemies mission that sets 10 kills for medium difficulty and counts only entities
 * whose IsAggressive is true. Setup places a campfire obstacle, four single-unit sentries and
 * three tents. OnGroupDestroyed counts destroyed sentry groups, and on the second one it sends
 * attack dogs and swordsmen down _QuestRoad1. From then on, each of those two groups is replaced
 * whenever it is destroyed. After deployment a short intro shows one line of dialogue.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Snowbourne_Road01_Quest.
/// Player has to kill enemies at the opening camp, north-east east
/// </summary>
public class QuestMissionSnowbourneRoad01 : KillEnemiesMission
{


    /// <summary>
    /// Road reinforcement spawner ids; -1 until the second sentry falls, then overwritten by each
    /// replacement.
    /// </summary>
    private int m_enemiesIDAttackDogs = -1;
    private int m_enemiesID01 = -1;
    private int m_campSentry01ID = -1;
    private int m_campSentry02ID = -1;
    private int m_campSentry03ID = -1;
    private int m_campSentry04ID = -1;
    /// <summary>
    /// Counts destroyed sentry groups; reinforcements start only when it equals 2.
    /// </summary>
    private int m_campSentriesDefeated = 0;

    #region KillEnemiesMission implementation

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {     
        return 10;
    }

    protected override int GetEnemiesTypeAllowedToKillMask()
    {
        return 3;
    }

    /// <summary>
    /// Entities count toward the kill target only when IsAggressive is true.
    /// </summary>
    protected override bool AllowedToKillCheck(CombatEntity entity)
    {
        return entity.IsAggressive;
    }
    #endregion

    #region Mission overrides

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // The campfire is spawned as a navmesh obstacle, so units path around it.
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire");
        m_campSentry01ID = SpawnUnit("SwordsmenBasic4", 1, "Sentry1");
        m_campSentry02ID = SpawnUnit("SwordsmenBasic4", 1, "Sentry2");
        m_campSentry03ID = SpawnUnit("SwordsmenBasic4", 1, "Sentry3");
        m_campSentry04ID = SpawnUnit("SwordsmenBasic4", 1, "Sentry4");

        DeployEnemy("Tent", "_QuestTent1", false, GetMission().GetEnemyLevel());
        DeployEnemy("Tent", "_QuestTent2", false, GetMission().GetEnemyLevel());
        DeployEnemy("Tent", "_QuestTent3", false, GetMission().GetEnemyLevel());


    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        if (spawnerID == m_campSentry01ID || spawnerID == m_campSentry02ID || spawnerID == m_campSentry03ID || spawnerID == m_campSentry04ID)
        {            
            m_campSentriesDefeated++;

            // The exact match fires once: for example, sentries falling in order 3, 1, 4, 2
            // trigger on the second, and the third and fourth do not trigger again.
            if (m_campSentriesDefeated == 2)
            {
                m_enemiesIDAttackDogs = SpawnUnit("AttackDogsWithHandler3", 3, "_QuestRoad1");
                m_enemiesID01 = SpawnUnit("SwordsmenBasic3", 3, "_QuestRoad1", 5f, 0f, 1, true);

            }
        }
        // These checks also run on the same call as the sentry block. The dogs come back as the
        // same group, while the swordsmen come back as SwordsmenBasic2 instead of SwordsmenBasic3,
        // and neither chain has a limit.
        if (spawnerID == m_enemiesIDAttackDogs) m_enemiesIDAttackDogs = SpawnUnit("AttackDogsWithHandler3", 3, "_QuestRoad1", 5f);
        if (spawnerID == m_enemiesID01) m_enemiesID01 = SpawnUnit("SwordsmenBasic2", 3, "_QuestRoad1", 5f, 0f, 1, true);
        
    }
    #endregion

    #region Coroutines

    protected override void OnPlayerDeployed()
    {
        StartCoroutine(IntroCutscene());
    }

    /// <summary>
    /// Waits one second after deployment before entering the cutscene stage, and pops that stage
    /// after the dialogue and the timer call.
    /// </summary>
    private IEnumerator IntroCutscene()
    {
        yield return new WaitForSeconds(1.0f);
        m_combatController.PushStage(BattleStage.CUTSCENE);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST11_INTRO1_TURK"), "Turk"));
 
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.EnableHUD();
        m_combatController.PopStage();
    }
    #endregion
}
