/*
 * Runs a two-phase boss mission: setup places seven elite swordsmen and Sheriff Blackthorne at
 * their stands, and the first time a player ally enters "_QuestTrigger", SherifIntro runs once.
 * That coroutine shows the sheriff, plays two lines, sends the swordsmen and the sheriff along
 * their move paths, deploys the Dark Knight with reduced health, starts three archer spawners and
 * then gives control back. Setting DarkKnightSpawned switches the objective text from the sheriff
 * to the Dark Knight. Each destroyed archer group is replaced with a new spawner, and the mission
 * completes only when the Dark Knight entity is destroyed.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Player has to defeat the Dark Knight that arrives after the Sheriff flees.
/// </summary>
public class QuestMissionSnowbourne05 : EmptyMission
{
    /// <summary>
    /// Archer spawner ids; -1 until SherifIntro creates them, then overwritten with each
    /// replacement spawner.
    /// </summary>
    private int m_Archers1ID = -1;
    private int m_Archers2ID = -1;
    private int m_Archers3ID = -1;

    /// <summary>
    /// CombatEntity references returned by DeployEnemy; SherifIntro sends each one along the move
    /// path that matches its stand suffix (B, BL, BR, L, ML, MR, R).
    /// </summary>
    private CombatEntity m_Swordsman1ID;
    private CombatEntity m_Swordsman2ID;
    private CombatEntity m_Swordsman3ID;
    private CombatEntity m_Swordsman4ID;
    private CombatEntity m_Swordsman5ID;
    private CombatEntity m_Swordsman6ID;
    private CombatEntity m_Swordsman7ID;

    /// <summary>
    /// Both strings stay empty until the end of SherifIntro fills them for the HUD.
    /// </summary>
    private string m_areaProgress = string.Empty;
    private string m_areaDescription = string.Empty;
    /// <summary>
    /// Set once the Dark Knight is deployed; both text methods below read it.
    /// </summary>
    private bool DarkKnightSpawned = false;
    /// <summary>
    /// Set before SherifIntro starts, so repeated trigger entries cannot restart the intro.
    /// </summary>
    private bool SheriffFlee = false;
    /// <summary>
    /// Holds the Dark Knight entity, stays null until SherifIntro deploys it, and is compared with
    /// the destroyed entity in OnEntityDestroyed.
    /// </summary>
    private CombatEntity mainEnemySpawnerID;
    private CombatEntity m_Sherif;

    private TreeCamera m_treeCamera;
    #region EmptyMission implementation

    protected override float DelayMissionCompleteTime()
    {
        return 1.5f;
    }

    /// <summary>
    /// Returns the sheriff kill text until DarkKnightSpawned is set, then the Dark Knight text;
    /// GetAreaProgress below follows the same rule.
    /// </summary>
    protected override string GetMissionObjectivesDescription()
    {
        string na = StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_SHERIFF");
        if (DarkKnightSpawned)
        {
            na = StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_DARKKNIGHT");
        }
        return na;
    }

    protected override string GetAreaProgress()
    {
        string na = StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_SHERIFF");
        if (DarkKnightSpawned)
        {
            na = StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_DARKKNIGHT");
        }
        return na;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        // Hidden during setup and shown again only at the end of SherifIntro.
        PlayerHUD.Instance.ShowAreaProgressBar(false);
        m_Swordsman1ID = DeployEnemy("EnemySwordsmanElite", "_SoldierStandB", false, GetMission().GetEnemyLevel());
        m_Swordsman2ID = DeployEnemy("EnemySwordsmanElite", "_SoldierStandBL", false, GetMission().GetEnemyLevel());
        m_Swordsman3ID = DeployEnemy("EnemySwordsmanElite", "_SoldierStandBR", false, GetMission().GetEnemyLevel());
        m_Swordsman4ID = DeployEnemy("EnemySwordsmanElite", "_SoldierStandL", false, GetMission().GetEnemyLevel());
        m_Swordsman5ID = DeployEnemy("EnemySwordsmanElite", "_SoldierStandML", false, GetMission().GetEnemyLevel());
        m_Swordsman6ID = DeployEnemy("EnemySwordsmanElite", "_SoldierStandMR", false, GetMission().GetEnemyLevel());
        m_Swordsman7ID = DeployEnemy("EnemySwordsmanElite", "_SoldierStandR", false, GetMission().GetEnemyLevel());
        m_Sherif = DeployEnemy("SheriffBlackthorne", "_SherifStand", false, GetMission().GetEnemyLevel());
        // Found once by type search; SherifIntro uses it for both camera moves.
        m_treeCamera = FindObjectOfType(typeof(TreeCamera)) as TreeCamera;
    }

    protected override void OnMissionStart()
    {

    }
    #endregion

    #region Coroutines

    /// <summary>
    /// Runs once from OnEntityEntered, and the order is camera, then freeze, then dialogue, then
    /// movement and spawns, then handing control back.
    /// </summary>
    private IEnumerator SherifIntro()
    {
        m_treeCamera.PointTo(m_Sherif.transform.position,false,true,1.0f);
        yield return new WaitForSeconds(1.0f);
        // Players are stopped, the timer paused, input disabled and the HUD hidden before any
        // dialogue is shown.
        m_combatController.StopAllPlayerCharacters();
        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        
        m_combatController.InputEnabled = false;
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();
        PlayerHUD.Instance.ShowAreaProgressBar(false);

        // Each line is awaited, so the second line appears only after the first has finished.
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_SHERIFF_END_OF_SNOWBOURNE1"), "SheriffBlackthorne"));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_SHERIFF_END_OF_SNOWBOURNE2"), "SheriffBlackthorne"));

        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        // Each swordsman follows the move path named like its stand, and the sheriff takes
        // _SherifMove.
        m_Swordsman1ID.GoAndFollowPath(Page.GetPathByName("_SoldierMoveB"), false, true);
        m_Swordsman2ID.GoAndFollowPath(Page.GetPathByName("_SoldierMoveBL"), false, true);
        m_Swordsman3ID.GoAndFollowPath(Page.GetPathByName("_SoldierMoveBR"), false, true);
        m_Swordsman4ID.GoAndFollowPath(Page.GetPathByName("_SoldierMoveL"), false, true);
        m_Swordsman5ID.GoAndFollowPath(Page.GetPathByName("_SoldierMoveML"), false, true);
        m_Swordsman6ID.GoAndFollowPath(Page.GetPathByName("_SoldierMoveMR"), false, true);
        m_Swordsman7ID.GoAndFollowPath(Page.GetPathByName("_SoldierMoveR"), false, true);
        m_Sherif.GoAndFollowPath(Page.GetPathByName("_SherifMove"), false, true);
        // The Dark Knight is deployed on the north entry path, given a DarkKnight indicator and
        // set running.
        mainEnemySpawnerID = DeployEnemy(new EnemyConfig{CharID = "DarkKnight", PathName = "_DarkKnightEntryNorth"});
        m_combatController.AddIndicator(mainEnemySpawnerID.CombatGroup, ObjectiveType.DarkKnight);
        mainEnemySpawnerID.IsRunning = true;
        //Decrease the HP by 15%
        mainEnemySpawnerID.CurrentData.AddStatBonus(StatType.Health, -mainEnemySpawnerID.CurrentData.MaxHealth + (mainEnemySpawnerID.CurrentData.MaxHealth - ((mainEnemySpawnerID.CurrentData.MaxHealth / 100)*(15)))); 
        // From here on both objective text methods return the Dark Knight string.
        DarkKnightSpawned = true;
        

        // Three archer spawners with sixth arguments of 20, 25 and 30 and a random boolean third
        // argument, so this choice can differ between runs.
        m_Archers1ID = CreateSpawner("ArchersBasic2", ECombatPathType.Bush, FGRandom.GetRandomBool(), GetMission().GetEnemyLevel(), 1, 20, 1, 0.0f);
        m_Archers2ID = CreateSpawner("ArchersBasic2", ECombatPathType.Bush, FGRandom.GetRandomBool(), GetMission().GetEnemyLevel(), 1, 25, 1, 0.0f);
        m_Archers3ID = CreateSpawner("ArchersBasic2", ECombatPathType.Bush, FGRandom.GetRandomBool(), GetMission().GetEnemyLevel(), 1, 30, 1, 0.0f);

        yield return new WaitForEndOfFrame();
        m_combatController.OverrideMusic(mainEnemySpawnerID);

        // After seven seconds the camera returns to _CameraResetPoint, and players are stopped
        // again before input is re-enabled.
        yield return new WaitForSeconds(7.0f);
        m_treeCamera.PointTo(Page.GetPathByName("_CameraResetPoint").transform.position, false, true, 1.0f);
        m_combatController.StopAllPlayerCharacters();

        m_combatController.InputEnabled = true;        
        PlayerHUD.Instance.ShowAreaProgressBar(true);
        PlayerHUD.Instance.EnableHUD();
        // Both fields use the same localised Dark Knight string, shown once as a mid-screen
        // message and once as the objective.
        m_areaProgress = StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_DARKKNIGHT");
        m_areaDescription = StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_DARKKNIGHT");
        PlayerHUD.Instance.ShowMidScreenMessage(m_areaDescription, 3f);
        PlayerHUD.Instance.ShowMissionObjectives(m_areaProgress, 1, 1);
    }
    #endregion
    
    #region ISurvivalEvents implemetation

    /// <summary>
    /// Runs the base handling first. A destroyed archer group gets a new spawner with sixth
    /// argument 10 instead of 20/25/30, and the stored id moves on to it, so each of the three
    /// chains repeats with no count limit.
    /// </summary>
    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        base.OnGroupDestroyed(spawnerID, fledMembers);
        if(spawnerID == m_Archers1ID)
        {
            m_Archers1ID = CreateSpawner("ArchersBasic2", ECombatPathType.Bush, FGRandom.GetRandomBool(), GetMission().GetEnemyLevel(), 1, 10, 1, 0.0f);        
        }
        if(spawnerID == m_Archers2ID)
        {
            m_Archers2ID = CreateSpawner("ArchersBasic2", ECombatPathType.Bush, FGRandom.GetRandomBool(), GetMission().GetEnemyLevel(), 1, 10, 1, 0.0f);                    
        }
        if (spawnerID == m_Archers3ID)
        {
            m_Archers3ID = CreateSpawner("ArchersBasic2", ECombatPathType.Bush, FGRandom.GetRandomBool(), GetMission().GetEnemyLevel(), 1, 10, 1, 0.0f);                                
        }
    }
    #endregion
        /// <summary>
        /// Only the Dark Knight's destruction triggers completion; the soldiers, the sheriff and
        /// the archers have no effect here.
        /// </summary>
        public override void OnEntityDestroyed(CombatEntity entity)
    {   
        if(entity == mainEnemySpawnerID)
        {
            TriggerMissionComplete();
        }
    }
    /// <summary>
    /// Calls the base first, then reacts only to player allies entering "_QuestTrigger" while
    /// SheriffFlee is still false.
    /// </summary>
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);
        if (entity.IsPlayerAlly)
        {
            if(collider == "_QuestTrigger")
                if(!SheriffFlee)
                {
                    SheriffFlee = true;
                    StartCoroutine(SherifIntro());
                }
        }
    }
}
