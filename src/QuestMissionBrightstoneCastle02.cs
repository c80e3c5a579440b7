/*
 * Runs a rescue stage in which only Rogue-led player groups stay in play and five targets must be
 * broken: three stocks that each hold a visible prisoner and two cells whose prisoner appears only
 * once the cell is destroyed. OnMissionSetup builds the targets and tracks them in the Stocks,
 * Cells and StockVillagers collections. OnEntityDestroyed counts each broken target in
 * DestroyedCells and uses Unity's delayed Invoke to chain the freed prisoner through spawn, cheer
 * and flee. When the count reaches the total, OutroCutscene stops spawning and completes the
 * mission.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionBrightstoneCastle02 : EmptyMission
{

    /// <summary>
    /// Path name of the most recently destroyed cell, written by OnEntityDestroyed and read 0.1 s
    /// later by SpawnCellPrisoner.
    /// </summary>
    private string cellPath;
    /// <summary>
    /// One slot shared by the delayed cheer and flee calls, so it holds whichever prisoner was set
    /// last before those calls run.
    /// </summary>
    private CombatEntity rescuedVillager;
    /// <summary>
    /// Stock obstacles, not the prisoners; their count plus Cells.Count gives the objective total
    /// (3 + 2 = 5).
    /// </summary>
    List<CombatEntity> Stocks = new List<CombatEntity>();
    List<CombatEntity> Cells = new List<CombatEntity>();
    /// <summary>
    /// Both destroyed cells and destroyed stocks go here, so DestroyedCells.Count is the progress
    /// numerator.
    /// </summary>
    List<CombatEntity> DestroyedCells = new List<CombatEntity>();
    /// <summary>
    /// Maps each stock obstacle to the prisoner captured on it, so destroying the obstacle finds
    /// the prisoner to release.
    /// </summary>
    Dictionary<CombatEntity, CombatEntity> StockVillagers = new Dictionary<CombatEntity, CombatEntity>();

    public override bool SetCameraPositionToTopAtStart()
    {
        return true;
    }


    public override bool FadeTransition()
    {
        return true;
    }

    public override bool ShouldShowObjectivesAtStart()
    {
        // The objectives are shown by IntroCutscene after the opening dialogue instead.
        return false;
    }

    protected override string GetMissionObjectivesDescription()
    {
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_RELEASE_HOSTAGES_DESC"), Stocks.Count + Cells.Count);
    }

    protected override string GetAreaProgress()
    {
        // Shows progress as destroyed over total, e.g. "…: 2/5" after two targets break.
        return string.Format("{0}: {1}/{2}", StringLocalisation.Localise("STRING_MISSIONTYPE_RELEASE_HOSTAGES"), DestroyedCells.Count, Stocks.Count + Cells.Count);
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.HeroSurvive;
    }

    protected override List<string> GetSecondaryObjectiveCharList()
    {
        // Returns null, so no named character list accompanies the HeroSurvive objective.
        return null;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        List<CombatGroup> playerGrps = CombatController.GetInstance().GetPlayerGroups();
        if (playerGrps.Count > 0)
        {
            CombatGroup usableGroup = null;
            for (int i = 0; i < playerGrps.Count; ++i)
            {
                CombatGroup player = playerGrps[i];
                // Groups whose leader is not a Rogue are hidden on the HUD and removed from
                // action; usableGroup ends as the last Rogue-led group in list order.
                if (player.GetLeader().CurrentData.GetClass() != ECharacterClass.Rogue)
                {
                    PlayerHUD.Instance.DisableHero(i);
                    player.RemovedFromAction = true;
                    continue;
                }
                usableGroup = player;
            }
            // Gives control exclusively to the chosen Rogue leader.
            m_combatController.SelectCharacterExclusive(usableGroup.GetLeader());

            CombatPath path1 = m_currentPage.GetPathByName("PlayerEntry1");
            CombatPath path2 = m_currentPage.GetPathByName("PlayerEntry2");
            // Copies only x and z of the first two nodes of PlayerEntry1 onto PlayerEntry2 and
            // PlayerEntry3, leaving each y as it was, so every entry path starts from the same
            // ground positions.
            path2.nodes[0].pos.x = path1.nodes[0].pos.x;
            path2.nodes[0].pos.z = path1.nodes[0].pos.z;
            path2.nodes[1].pos.x = path1.nodes[1].pos.x;
            path2.nodes[1].pos.z = path1.nodes[1].pos.z;

            CombatPath path3 = m_currentPage.GetPathByName("PlayerEntry3");
            path3.nodes[0].pos.x = path1.nodes[0].pos.x;
            path3.nodes[0].pos.z = path1.nodes[0].pos.z;
            path3.nodes[1].pos.x = path1.nodes[1].pos.x;
            path3.nodes[1].pos.z = path1.nodes[1].pos.z;
        }

        // Each stock deploys a prisoner and an obstacle on the same path, so the prisoner stands
        // at the obstacle.
        CreateStocksPrisoner("ObjectLarge1");
        CreateStocksPrisoner("ObjectLarge2");
        CreateStocksPrisoner("ObjectLarge5");

        // Cells deploy only the obstacle; the prisoner is created when the cell is destroyed.
        CreateCell("ObjectLarge4");
        CreateCell("ObjectLarge6");


        // Enemy 1    
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic2",
            PathName = "_QSentry1",
            EnemyNumber = 2,
        });

        // Enemy 2 
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic2",
            PathName = "_QPatrol1",
            EnemyNumber = 2,
        });

        // Enemy 3
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic2",
            PathName = "_QPatrol2",
            EnemyNumber = 2,
        });

        // Enemy 4
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenBasic1",
            PathName = "_QSentry2",
            EnemyNumber = 1,
        });
        // Enemy 5
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic2",
            PathName = "_QSentry3",
            EnemyNumber = 2,
        });

        // Enemy 6
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic2",
            PathName = "_QSentry4",
            EnemyNumber = 1,
        });
        // Enemy 7
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic2",
            PathName = "_QSentry5",
            EnemyNumber = 1,
        });

        // Enemy 8
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic1",
            PathName = "Sentry2",
            EnemyNumber = 1,
        });
        // Enemy 9
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic1",
            PathName = "Sentry4",
            EnemyNumber = 1,
        });

        // Enemy 10
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic3",
            PathName = "Patrol3",
            EnemyNumber = 2,
        });

        // Hideouts and health boxes are deployed through DeployEnemy like any other entity, each
        // on its own named path.
        DeployEnemy(new EnemyConfig
        {
            CharID = "Hideout",
            PathName = "HidingSpot1",
        });

        DeployEnemy(new EnemyConfig
        {
            CharID = "Hideout",
            PathName = "HidingSpot2",
        });

        DeployEnemy(new EnemyConfig
        {
            CharID = "HealthBox",
            PathName = "ObjectLarge3",
        });
        DeployEnemy(new EnemyConfig
        {
            CharID = "HealthBox",
            PathName = "ObjectSmall3",
        });
    }

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();
        // The intro coroutine starts after deployment so the player's units exist when the
        // cutscene stage is pushed.
        StartCoroutine(IntroCutscene());
    }

    private void CreateStocksPrisoner(string path)
    {
        CombatEntity StocksPrisoner = DeployEnemy(new EnemyConfig
        {
            CharID = "RebelSwordsmanElite",
            PathName = path,

        });
        // Adds nine times MaxHealth as a bonus, e.g. a MaxHealth of 100 gains 900.
        StocksPrisoner.CurrentData.AddStatBonus(StatType.Health, StocksPrisoner.CurrentData.MaxHealth * 9);

        CombatEntity StocksPrisonerObstacle = DeployEnemy(new EnemyConfig
        {
            CharID = "ObstacleStock",
            PathName = path,
        });
        // The marker goes on the obstacle, since the obstacle is what the player must destroy.
        AddMarker(StocksPrisonerObstacle, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), Vector3.zero, ObjectiveType.Cell, true);

        // Binds the prisoner to the obstacle in the Captured state, passing the listed body parts
        // along with it.
        StocksPrisoner.Push(CombatState.Captured, new CombatStateCapturedParams(StocksPrisonerObstacle, BodyPart.Armour, BodyPart.Body, BodyPart.Clothes, BodyPart.Limbs, BodyPart.Pouch, BodyPart.PrimaryWeapon, BodyPart.SecondaryWeapon));
        StocksPrisoner.IsInvisible = true;
        Stocks.Add(StocksPrisonerObstacle);
        StockVillagers.Add(StocksPrisonerObstacle, StocksPrisoner);
    }

    private void CreateCell(string path)
    {
        CombatEntity CellPrisoner = DeployEnemy(new EnemyConfig
        {
            CharID = "ObstacleCell",
            PathName = path,
        });
        AddMarker(CellPrisoner, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), Vector3.zero, ObjectiveType.Cell, true);
        Cells.Add(CellPrisoner);
    }


    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);

        if (m_combatController != null && m_combatController.GetBattleStage() != BattleStage.STAGEVICTORY)
        {
            if (Cells.Contains(entity))
            {
                cellPath = entity.Path.name;
                // The prisoner is deployed after a 0.1 s delay; the path name is stored first
                // because the delayed call takes no arguments.
                Invoke("SpawnCellPrisoner", 0.1f);
                DestroyedCells.Add(entity);
            }
            if (Stocks.Contains(entity))
            {
                DestroyedCells.Add(entity);
            }
            // The membership check limits the outro to the destruction of a tracked target, so
            // other deaths do not start it once the total is reached.
            if (DestroyedCells.Count >= Stocks.Count + Cells.Count && (Cells.Contains(entity) || Stocks.Contains(entity)))
            {
                StartCoroutine(OutroCutscene());
            }
            if (StockVillagers.ContainsKey(entity))
            {
                CombatEntity villager = StockVillagers[entity];
                rescuedVillager = villager;
                // The stock's prisoner already exists, so it goes straight to the delayed cheer.
                Invoke("RescuedVillagerCheer", 0.1f);
            }
        }
    }

    private void SpawnCellPrisoner()
    {
        // Spawns the freed prisoner on the destroyed cell's path, invisible like the stock
        // prisoners, then starts the same cheer and flee chain.
        CombatEntity Villager = DeployEnemy(new EnemyConfig
        {
            CharID = "RebelSwordsmanElite",
            PathName = cellPath,
        });
        Villager.IsInvisible = true;
        rescuedVillager = Villager;
        Invoke("RescuedVillagerCheer", 0.1f);
    }

    private void RescuedVillagerCheer()
    {
        rescuedVillager.PushOnDefaultOrSwapState(CombatState.Animation, new CombatEvent(CombatEventType.Params, "Victory"));
        // Schedules the flee for when the Victory animation ends, using its duration as the Invoke
        // delay.
        Invoke("RescuedVillagerFlee", rescuedVillager.Controller.GetAnimationDuration("Victory"));
    }
    private void RescuedVillagerFlee()
    {
        rescuedVillager.PushOnDefaultOrSwapState(CombatState.Fleeing);
    }

    IEnumerator IntroCutscene()
    {
        // Pushes the cutscene stage, pauses the game timer and disables the HUD before the
        // dialogue plays.
        m_combatController.PushStage(BattleStage.CUTSCENE);
        App.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.DisableHUD();
        PlayerHUD.Instance.OnGamePause(false);

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST35_PAGE2_INTRO_01"), "Sara"));

        // Objectives appear only after the dialogue finishes, then PopStage returns to the
        // previous stage.
        PlayerHUD.Instance.ShowMissionObjectives(this.GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
        m_combatController.PopStage();
    }

    IEnumerator OutroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        App.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.DisableHUD();
        PlayerHUD.Instance.OnGamePause(false);

        // Stops all spawners and makes the enemies retreat, then waits one second and pauses the
        // timer again before completing.
        StopAllSpawners();
        m_combatController.ForceAllPlayerEnemiesToRetreat();

        yield return new WaitForSeconds(1);
        App.Instance.GameTimer.Pause(false);

        m_combatController.PopStage();
        TriggerMissionComplete();
    }

    public override void OnMissionSuccess()
    {
        base.OnMissionSuccess();

        List<CombatGroup> playerGrps = CombatController.GetInstance().GetPlayerGroups();
        for (int i = 0; i < playerGrps.Count; ++i)
        {
            CombatGroup player = playerGrps[i];
            // Every player group is removed from action once the mission succeeds.
            player.RemovedFromAction = true;
        }
    }
}
