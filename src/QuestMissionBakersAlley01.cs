/*
 * Runs a quest mission to reach the "Top" collider, where one entrant is enough, with Sara
 * surviving as a secondary objective and the objectives hidden until the intro cutscene shows
 * them. An alchemist is deployed unable to move, and sentry archers, swordsmen, a campfire
 * obstacle and an archery tower fill the map. When a player-controllable unit first enters
 * "Lower", the alchemist is pushed into firing at the quest bomb points and a bush spawner starts.
 * Update pops that firing state once the alchemist takes damage. Entering "Middle" or "Upper" each
 * starts one more bush spawner, at most once per collider.
 */
using UnityEngine;
using GameServerEntities;
using System.Collections;
using System;
using System.Collections.Generic;

public class QuestMissionBakersAlley01 : ReachWaypointMission
{
    /// <summary>
    /// Set once the alchemist's firing state has been popped, so Update pops it only a single time.
    /// </summary>
    private bool Alchemisthit = false;
    CombatEntity Alchemist;
    CombatPath firePoints1;
    
    /// <summary>
    /// Each id stays -1 until its collider is first entered, which keeps every bush spawner to a
    /// single creation.
    /// </summary>
    private int m_enemiesBush4 = -1;
    private int m_enemiesBush3 = -1;
    private int m_enemiesBush1 = -1;
    
    /// <summary>
    /// Held in a field so GetSecondaryObjectiveCharList returns the same one-name list on every
    /// call.
    /// </summary>
    private List<string> m_sara = new List<string>() { "Sara" };

    /// <summary>
    /// Objectives stay hidden at first because IntroCutscene shows them itself after the opening
    /// line.
    /// </summary>
    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    protected override bool CompleteWhenOneEnters()
    {
        return true;
    }

    protected override string NameOfCollider()
    {
        return "Top";
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.HeroSurvive;
    }

    protected override List<string> GetSecondaryObjectiveCharList()
    {
        return m_sara;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Get fire points
        firePoints1 = m_currentPage.GetPathByName("_questBombPoints");
        // The alchemist is kept so OnEntityEntered can push its firing state and Update can watch
        // its health and state.
        Alchemist = DeployEnemy(new EnemyConfig
        {
            CharID = "EnemyAlchemistMedium",
            PathName = "_questSentry1"
        }
        );
        // Movement is switched off so the alchemist stays at its sentry point while it fires.
        Alchemist.AllowMovement( false );

        // Archers near the tent
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic2",
            PathName = "Sentry8",
            EnemyNumber = 2,
        }
        );

        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

        // Patrols by the store house
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic1",
            PathName = "Sentry1",
            EnemyNumber = 1
        }
        );

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic1",
            PathName = "Sentry2",
            EnemyNumber = 1
        }
        );

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic1",
            PathName = "Sentry3",
            EnemyNumber = 1
        }
        );

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic1",
            PathName = "Sentry4",
            EnemyNumber = 1
        }
        );

        DeployEnemy(new EnemyConfig
        {
            CharID = "ArcheryTowerMedium",
            PathName = "ObjectLarge2",            
        });       
    }

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();

        // The base implementation runs first, then the cutscene that reveals the objectives.
        StartCoroutine(IntroCutscene());
    }

    public override void OnEntityEntered(CombatEntity entity, String collider)
    {
        base.OnEntityEntered(entity, collider);
        // Only player-controllable entities trigger these spawns; each collider check also
        // requires its spawner id to still be -1.
        if (entity.IsPlayerControllable)
        {
            if (collider == "Lower" && m_enemiesBush4 == -1)
            {
                // The firing state is pushed with the bomb-point path fetched during setup, so
                // setup must run before any entry into "Lower".
                Alchemist.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePoints1));
                // Each group has 2 swordsmen, with a 30 second SpawnDelay, five groups in total
                // and at most 3 active units.
                m_enemiesBush4 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "SwordsmenBasic1",
                    PathName = "Bush5",
                    EnemyNumber = 2,
                    SpawnDelay = 30f,
                    TotalGroupsToSpawn = 5,
                    MaxNumberOfActiveUnits=3
                }
                );
            }

            if (collider == "Middle" && m_enemiesBush3 == -1)
            {
                m_enemiesBush3 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "SwordsmenBasic1",
                    PathName = "Bush3",
                    EnemyNumber = 2,
                    SpawnDelay = 30f,
                    TotalGroupsToSpawn = 5,
                    MaxNumberOfActiveUnits = 3
                });
            }

            if (collider == "Upper" && m_enemiesBush1 == -1)
            {
                m_enemiesBush1 = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "SwordsmenBasic1",
                    PathName = "Bush3",
                    EnemyNumber = 2,
                    SpawnDelay = 30f,
                    TotalGroupsToSpawn = 5,
                    MaxNumberOfActiveUnits = 3
                });
            }

            
        }
    }


    void Update()
    {
        // This acts only while the alchemist is in FireAtPoint, so damage taken before "Lower" is
        // entered does not set the flag; the first hit during firing pops back to the previous
        // state.
        if (!Alchemisthit && Alchemist.GetHealthNormalised() < 1f && Alchemist.CurrentState == CombatState.FireAtPoint)
        {
            Alchemisthit = true;
            Alchemist.Pop();
        }

    }
    /// <summary>
    /// The timer runs unpaused with the HUD hidden for 2 seconds, and is then paused while Sara's
    /// line is shown. It is then resumed and the objectives are displayed, and the cutscene stage
    /// is held for 4 more seconds before it is popped.
    /// </summary>
    IEnumerator IntroCutscene()
    {
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        PlayerHUD.Instance.DisableHUD();
        yield return new WaitForSeconds(2f);

        MonoSingleton<App>.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST28_PAGE1_INTRO_01"), "Sara"));

        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.ShowMissionObjectives( GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages );
        
        yield return new WaitForSeconds(4);

        m_combatController.PopStage();
    }

}
