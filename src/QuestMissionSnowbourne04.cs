/*
 * Sets up a mission whose objective is to destroy a village gate. OnMissionSetup places ambient
 * deer, gate archers, three gate guards whose spawner ids are kept, a patrol, towers and supply
 * boxes, then creates the gate objective and turns the camera to it. OnGroupDestroyed counts the
 * three tracked guard groups, and once that count reaches three, Update creates a single backup
 * spawner. Each time the current backup group is destroyed it is recreated, at most ten more
 * times. After deployment an intro coroutine shows the gate and a hero line, pans back and queues
 * the objectives stage, reading the Baricade and m_camera fields that setup fills.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// Snowbourne_Quest04.
/// Player has to destroy the village's gate.
/// </summary>
public class QuestMissionSnowbourne04 : DestroyObjectsMission
{
    /// <summary>
    /// Counts backup groups recreated in OnGroupDestroyed; with the check spawnNum &lt; 10, values
    /// 0 through 9 each allow one more, so there are at most 11 backup groups including the one
    /// Update creates.
    /// </summary>
    private int spawnNum = 0;

    /// <summary>
    /// Spawner ids of the three counted gate guards; -1 until OnMissionSetup assigns them.
    /// </summary>
    private int m_GateGuard1ID = -1;

    private int m_GateGuard2ID = -1;

    private int m_GateGuard3ID = -1;

    /// <summary>
    /// Holds the id of the latest backup spawner only, so only the newest backup group's
    /// destruction can start the next one.
    /// </summary>
    private int m_Backup1ID = -1;

    /// <summary>
    /// Set the first time Update creates the backup spawner, so it is created once even though
    /// killCount stays at 3 or more.
    /// </summary>
    private bool BackupSpawned = false;

    /// <summary>
    /// The gate objective, kept so the setup code and the intro can point the camera at its
    /// position.
    /// </summary>
    private CombatEntity Baricade;
    private TreeCamera m_camera;
    /// <summary>
    /// Incremented once for each destroyed-group call that matches one of the three guard ids; it
    /// is compared with 3 in Update.
    /// </summary>
    private int killCount = 0;
    #region DestroyObjectsMission implementation

    protected override string GetReleaseCharacter()
    {
        return string.Empty;
    }
    
    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_GATE_NAME");
    }

    public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }

    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Cached here for the PointTo calls in this method and in IntroCutscene.
        m_camera = m_combatController.CombatCamera;
        // The four deer spawners differ only in bush path and the sixth argument (2 to 5), and
        // they use a fixed level 1, while the soldiers below use the mission's enemy level.
        CreateSpawner("Deer", "_QuestBush1", false, 1, 1, 2.0f, 1, 0.0f);
        CreateSpawner("Deer", "_QuestBush2", false, 1, 1, 3.0f, 1, 0.0f);
        CreateSpawner("Deer", "_QuestBush3", false, 1, 1, 4.0f, 1, 0.0f);
        CreateSpawner("Deer", "_QuestBush4", false, 1, 1, 5.0f, 1, 0.0f);
        //west archer
        CreateSpawner("ArchersBasic3", "_QuestSentryGateL", false, GetMission().GetEnemyLevel(), 1, 0.0f, 1, 0.0f);
        //east archer
        CreateSpawner("ArchersBasic3", "_QuestSentryGateR", false, GetMission().GetEnemyLevel(), 1, 0.0f, 1, 0.0f);
        //west guard
        m_GateGuard1ID = CreateSpawner("HeavySwordsmenBasic2", "_QuestSentry1", false, GetMission().GetEnemyLevel(), 1, 0.0f, 1, 0.0f);
        //east guard
        m_GateGuard2ID = CreateSpawner("SwordsmenBasic2", "_QuestSentry2", false, GetMission().GetEnemyLevel(), 1, 0.0f, 1, 0.0f);
        //east sword man
        m_GateGuard3ID = CreateSpawner("SwordsmenBasic2", "_QuestSentry3", false, GetMission().GetEnemyLevel(), 1, 0.0f, 1, 0.0f);


        // Only the three guard spawners above store their ids; the two gate archers, this patrol
        // and the deployed objects are not tracked, so losing them never advances killCount.
        CreateSpawner("HeavyWithArchers2", "Patrol1", false, GetMission().GetEnemyLevel(),3, 0.0f, 1, 0.0f);

        DeployEnemy("AlchemistTower", "ObjectLarge1", false, GetMission().GetEnemyLevel());
        DeployEnemy("ArcheryTower", "Sentry1", false, GetMission().GetEnemyLevel());
        DeployEnemy("FoodBox", "ObjectSmall6", false, GetMission().GetEnemyLevel());
        DeployEnemy("HealthBox", "ObjectSmall1", false, GetMission().GetEnemyLevel());



        // The gate is created with the localised destroy text and ObjectiveType.DestroyObject,
        // which makes it the mission objective.
        Baricade = CreateDestroyableUnit("VillageGate", "_QuestGate", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_GATE"), ObjectiveType.DestroyObject);
        m_camera.PointTo(Baricade.transform.position, false, true, 2.0f);



    }

    /// <summary>
    /// Checked every frame: for example, when the third guard group is destroyed killCount becomes
    /// 3, and on the next frame one backup spawner starts at Bush1 and the flag blocks any repeat.
    /// </summary>
    void Update()
    {
        if (killCount >= 3 && !BackupSpawned)
        {
            m_Backup1ID = CreateSpawner("HeavyWithArchers2", "Bush1", false, GetMission().GetEnemyLevel(), 3, 10f, 1, 0.0f);
            BackupSpawned = true;
        }
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        if (entity.IsPlayerAlly)
        {
        }
    }

    /// <summary>
    /// Each guard id is tested separately, so one call adds at most one kill. Before Update runs,
    /// m_Backup1ID is still -1, so the backup branch can only match an id created by Update or by
    /// an earlier pass through this branch.
    /// </summary>
    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        if (spawnerID == m_GateGuard1ID)
        {

            killCount++;
        }
        if (spawnerID == m_GateGuard2ID)
        {

            killCount++;
        }
        if (spawnerID == m_GateGuard3ID)
        {

            killCount++;
        }

        if (spawnerID == m_Backup1ID && spawnNum < 10)
        {
            // Replacing the stored id moves the respawn chain on to the new group, and spawnNum
            // goes up once per pass, which keeps the chain at ten recreations.
            m_Backup1ID = CreateSpawner("HeavyWithArchers2", "Bush1", false, GetMission().GetEnemyLevel(), 3, 8f, 1, 0.0f);
            spawnNum++;
        }
    }
    #endregion

    #region Mission Methods and Coroutines

    /// <summary>
    /// Defers the intro to deployment, after OnMissionSetup has set m_camera and Baricade.
    /// </summary>
    protected override void OnPlayerDeployed()
    {
        StartCoroutine(IntroCutscene());
    }
    #endregion

    #region Coroutines

    /// <summary>
    /// Pushes the cutscene stage first and pops it only at the end, so the cutscene stage covers
    /// the whole sequence.
    /// </summary>
    private IEnumerator IntroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        m_camera.PointTo(Baricade.transform.position, false, true, 0.5f);
        yield return new WaitForSeconds(0.5f);
        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();

        // Waits for the DisplayText coroutine to finish before moving on, with the line attributed
        // to whichever hero is still alive.
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST12_INTRO2_HERO"), GetAliveHeroName()));

        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        // Targets x 0, y 0 and z = LimitZBegin minus the camera's vertical half size; for example,
        // a LimitZBegin of 20 and a half size of 6 give z = 14.
        m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true, 1.8f);
        yield return new WaitForSeconds(2f);

        // The objectives stage is set here, before the cutscene stage is popped, because
        // ShouldShowObjectivesAtStart returns false.
        m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
        PlayerHUD.Instance.EnableHUD();
        m_combatController.PopStage();
    }
    #endregion
}
