/*
 * Runs a siege stage in which only Archer-led player groups play and the goal is to destroy a
 * catapult. OnMissionSetup deploys a hidden dark knight, two half-health barricades, two towers
 * firing at fixed points and a set of spawners. Update watches the barricades' and catapult's
 * health and, the first time each is damaged past its threshold, adds a wave of reinforcements,
 * with the m_enemySpawner fields as once-only flags. OnEntityDestroyed reveals the knight when the
 * first barricade falls and completes the mission when the catapult is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionBrightstoneCastle03 : EmptyMission
{
    /// <summary>
    /// Set during OnMissionSetup and read by the camera pan, Update and OnEntityDestroyed, so it
    /// must be deployed before any of them runs.
    /// </summary>
    private CombatEntity catapult;
    private CombatEntity barricade1;
    private CombatEntity barricade2;

    private CombatEntity tower1;
    private CombatEntity tower2;
    private CombatEntity darkKnight;

    /// <summary>
    /// Hold -1 until Update creates the matching wave, after which the stored spawner id stops that
    /// wave from being created again.
    /// </summary>
    private int m_enemySpawner01 = -1;
    private int m_enemySpawner02 = -1;
    private int m_enemySpawner03 = -1;

    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    public override bool SetCameraPositionToTopAtStart()
    {
        return true;
    }

    public override bool FadeTransition()
    {
        return true;
    }

    public override Vector3 PanCameraToPositionOnTransition()
    {
        // The transition camera pans to the catapult, the mission target.
        return this.catapult.transform.position;
    }

    protected override string GetMissionObjectivesDescription()
    {
        return StringLocalisation.Localise("STRING_QUEST35_PAGE3_OBJECTIVE_01");
    }

    protected override string GetAreaProgress()
    {
        // Progress uses the same objective text, since there is no count to show.
        return StringLocalisation.Localise("STRING_QUEST35_PAGE3_OBJECTIVE_01");
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.HeroSurvive;
    }

    protected override List<string> GetSecondaryObjectiveCharList()
    {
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
                // Non-Archer groups are hidden and removed from action; Archer groups are
                // explicitly re-enabled, so a group left removed from action is brought back.
                if (player.GetLeader().CurrentData.GetClass() != ECharacterClass.Archer)
                {
                    PlayerHUD.Instance.DisableHero(i);
                    player.RemovedFromAction = true;
                    continue;
                }
                usableGroup = player;
                PlayerHUD.Instance.EnableHero(i);
                player.RemovedFromAction = false;
            }
            m_combatController.SelectCharacterExclusive(usableGroup.GetLeader());

            // PlayerEntry2 is the source here: the x and z of its first two nodes are copied onto
            // PlayerEntry1 and PlayerEntry3, with each y left as it was.
            CombatPath path2 = m_currentPage.GetPathByName("PlayerEntry2");
            CombatPath path1 = m_currentPage.GetPathByName("PlayerEntry1");
            path1.nodes[0].pos.x = path2.nodes[0].pos.x;
            path1.nodes[0].pos.z = path2.nodes[0].pos.z;
            path1.nodes[1].pos.x = path2.nodes[1].pos.x;
            path1.nodes[1].pos.z = path2.nodes[1].pos.z;

            CombatPath path3 = m_currentPage.GetPathByName("PlayerEntry3");
            path3.nodes[0].pos.x = path2.nodes[0].pos.x;
            path3.nodes[0].pos.z = path2.nodes[0].pos.z;
            path3.nodes[1].pos.x = path2.nodes[1].pos.x;
            path3.nodes[1].pos.z = path2.nodes[1].pos.z;
        }

        darkKnight = DeployEnemy(new EnemyConfig
        {
            CharID = "DarkKnight",
            PathName = "_QSentry1"
        });
        // The knight starts without sight and invisible, and is revealed when barricade1 is
        // destroyed.
        darkKnight.ActivateSight(false);
        darkKnight.IsInvisible = true;
        // Subtracts half of MaxHealth, e.g. a MaxHealth of 200 gets -100; the barricades get the
        // same cut.
        darkKnight.CurrentData.AddStatBonus(StatType.Health, -darkKnight.CurrentData.MaxHealth / 2);

        barricade1 = DeployEnemy(new EnemyConfig
        {
            CharID = "ObstacleBarricade",
            PathName = "_QBarricade1",
            Alliance = CombatAlliance.Enemy
        });

        // Widens the navigation obstacle's radius to 300 so movement routes around the barricade.
        barricade1.gameObject.GetComponent<NavMeshObstacle>().radius = 300;
        barricade1.CurrentData.AddStatBonus(StatType.Health, -barricade1.CurrentData.MaxHealth / 2);

        barricade2 = DeployEnemy(new EnemyConfig
        {
            CharID = "ObstacleBarricade",
            PathName = "_QBarricade2",
            Alliance = CombatAlliance.Enemy
        });

        barricade2.gameObject.GetComponent<NavMeshObstacle>().radius = 300;
        barricade2.CurrentData.AddStatBonus(StatType.Health, -barricade2.CurrentData.MaxHealth / 2);


        this.catapult = DeployEnemy(new EnemyConfig
        {
            CharID = "ObstacleCatapult",
            PathName = "_QTower1"
        });

        // Marks the catapult as the mission target, with ObjectiveType.None.
        this.AddMarker(this.catapult, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), Vector3.zero, ObjectiveType.None, true);



        tower1 = DeployEnemy(new EnemyConfig
        {
            CharID = "AlchemistTowerEasy",
            PathName = "_QTower2"
        });

        CombatPath firePath1 = m_currentPage.GetPathByName("_QFirePoint1");
        // Each tower is placed in the FireAtPoint state aimed at its own named path.
        tower1.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePath1));

        tower2 = DeployEnemy(new EnemyConfig
        {
            CharID = "AlchemistTowerEasy",
            PathName = "_QTower3"
        });

        CombatPath firePath2 = m_currentPage.GetPathByName("_QFirePoint2");
        tower2.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePath2));

        // Enemy 1    
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic2",
            PathName = "_QSentry2",
            EnemyNumber = 1,
        });

        // Enemy 2 
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic2",
            PathName = "_QSentry3",
            EnemyNumber = 1,
        });

        // Enemy 3 
        this.CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic1",
            PathName = "_QSentry4",
            EnemyNumber = 4,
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
        StartCoroutine(IntroCutscene());
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);

        if (m_combatController != null && m_combatController.GetBattleStage() != BattleStage.STAGEVICTORY)
        {
            if (entity == barricade1)
            {
                // Destroying barricade1 reveals the dark knight and turns its sight on.
                darkKnight.ActivateSight(true);
                darkKnight.IsInvisible = false;
            }

            if (entity == catapult)
            {
                // Destroying the catapult completes the mission at once, with no outro.
                TriggerMissionComplete();
            }
        }
    }

    public override void OnMissionSuccess()
    {
        base.OnMissionSuccess();

        List<CombatGroup> playerGrps = CombatController.GetInstance().GetPlayerGroups();
        for (int i = 0; i < playerGrps.Count; ++i)
        {
            CombatGroup player = playerGrps[i];
            player.RemovedFromAction = true;
        }
    }

    void Update()
    {
        // Runs every frame, and the -1 check makes each wave fire only once: damage to barricade2
        // below full health triggers two bandits from Bush5 plus a reversed-path support group 12
        // s later.
        if (barricade2.CurrentData.NormalisedHealth < 1 && m_enemySpawner02 == -1)
        {
            m_enemySpawner02 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "BanditSwordsmen2",
                PathName = "Bush5",
                EnemyNumber = 2,
                Alliance = CombatAlliance.Enemy
            });

            // Supporting swordsmen
            CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "SwordsmenWithHeavy1",
                PathName = "Bush5",
                Alliance = CombatAlliance.Enemy,
                PathReversed = true,
                EnemyNumber = 2,
                InitialDelay = 12.0f,
            });
        }

        // Barricade1 works the same way from Bush4, with a three-unit support group 12 s later.
        if (barricade1.CurrentData.NormalisedHealth < 1 && m_enemySpawner01 == -1)
        {
            m_enemySpawner01 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "BanditSwordsmen2",
                PathName = "Bush4",
                EnemyNumber = 2,
                Alliance = CombatAlliance.Enemy
            });

            // Supporting swordsmen
            CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "BannermanDefenceWithSwordsmen1",
                PathName = "Bush4",
                Alliance = CombatAlliance.Enemy,
                PathReversed = true,
                EnemyNumber = 3,
                InitialDelay = 12.0f,
            });
        }

        // The catapult's wave starts only once its health drops below 80%, e.g. 79 of 100, and
        // brings an archer plus an alchemist with no delay.
        if (catapult.CurrentData.NormalisedHealth < 0.8f && m_enemySpawner03 == -1)
        {
            m_enemySpawner03 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "ArchersBasic1",
                PathName = "Bush1",
                EnemyNumber = 1,
                Alliance = CombatAlliance.Enemy
            });

            // Supporting alchemist
            CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "AlchemistBasic1",
                PathName = "Bush1",
                PathReversed = true,
                EnemyNumber = 1,
                InitialDelay = 0.0f,
            });
        }

    }

    private IEnumerator IntroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        App.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.DisableHUD();
        PlayerHUD.Instance.OnGamePause(false);

        // After the dialogue the objectives are shown, then a 2 s wait keeps the cutscene stage
        // before PopStage hands control back.
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST35_PAGE3_INTRO_01"), "Robin"));
        PlayerHUD.Instance.ShowMissionObjectives(this.GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);

        // Pause gameplay for a bit
        yield return new WaitForSeconds(2.0f);

        m_combatController.PopStage();
    }

    private IEnumerator OutroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        App.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.DisableHUD();
        PlayerHUD.Instance.OnGamePause(false);

        // Stops all spawners and makes the enemies retreat, then waits 2 s before popping the
        // stage and completing the mission.
        StopAllSpawners();
        m_combatController.ForceAllPlayerEnemiesToRetreat();

        yield return new WaitForSeconds(2.0f);

        m_combatController.PopStage();
        TriggerMissionComplete();
    }

}
