/*
 * Runs a market mission that completes when an entity reaches the "Top" collider, and adds
 * scripted events on top of the base waypoint logic. Setup places hidden villagers, three patrol
 * spawners, a hidden stall entity and two hideouts. OnPlayerDeployed then records which heroes
 * exist and starts the intro cutscene. Update polls those heroes each frame: the first hero to
 * engage (for Robin, to attack) sends the villagers fleeing once. Destroying any patrol group
 * brings in a boosted guard and reinforcements, after which Update shows and then removes a
 * hiding-spot marker, while hero deaths clear the references Update reads.
 */
using UnityEngine;
using System.Collections;

public class QuestMissionExmouthMarket01 : ReachWaypointMission
{
    /// <summary>
    /// Spawner ID of the road group created in OnEntityEntered; -1 means it has not been created
    /// yet, which limits that spawn to one.
    /// </summary>
    private int m_enemyRoad = -1;

    /// <summary>
    /// Set by the engage check in Update and cleared at the end of the same Update call, so the
    /// flee block runs for one frame only.
    /// </summary>
    bool m_makeVillagersFlee = false;
    CombatEntity StallMarkerSpawners01;

    /// <summary>
    /// Patrol spawner IDs matched in OnGroupDestroyed. Only equality is tested, so it does not
    /// matter that they are created in the order 01, 03, 02.
    /// </summary>
    private int PatrolSpawner01 = -1;
    private int PatrolSpawner02 = -1;
    private int PatrolSpawner03 = -1;

    CombatEntity playerRobin;
    CombatEntity playerLucius;
    CombatEntity playerTurk;
    CombatEntity playerEmelia;

    CombatEntity VillagerSpawners01;
    CombatEntity VillagerSpawners02;
    CombatEntity VillagerSpawners03;
    CombatEntity VillagerSpawners04;

    CombatEntity GuardID01;
    /// <summary>
    /// Health read before the health bonus is added, so the bonus is based on the unboosted value.
    /// </summary>
    float GuardHP = -1.0f;

    /// <summary>
    /// Engage watch: set when the heroes are deployed and cleared when the villagers are told to
    /// flee.
    /// </summary>
    bool my_check = false;
    /// <summary>
    /// Staged flags for the hiding-spot marker: my_check3 is set when the first patrol group dies,
    /// my_check4 when the marker is added and my_check5 when it is removed; each stage needs the
    /// one before it.
    /// </summary>
    bool my_check3 = false;
    bool my_check4 = false;
    bool my_check5 = false;

    GameObject HayMarker01;

    /// <summary>
    /// Each flag is true exactly while the matching hero reference is non-null, which lets Update
    /// dereference the hero behind a true flag.
    /// </summary>
    bool my_robin  = false;
    bool my_lucius = false;
    bool my_turk   = false;
    bool my_emelia = false;

    /// <summary>
    /// Mark villagers already sent fleeing, so each gets its movement bonus and flee path at most
    /// once.
    /// </summary>
    bool my_villager01 = false;
    bool my_villager02 = false;
    bool my_villager03 = false;
    bool my_villager04 = false;

    protected override bool CompleteWhenOneEnters()
    {
        return true;
    }

    /// <summary>
    /// Collider name handed to the base waypoint mission; the overrides around it return fixed
    /// values: one entrant is enough and there is no completion delay.
    /// </summary>
    protected override string NameOfCollider()
    {
        return "Top";
    }

    protected override float DelayMissionCompleteTime()
    {
        return 0;
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.Custom;
    }

    public override string GetSecondaryObjectiveString()
    {
        return StringLocalisation.Localise("STRING_QUEST26_PAGE1_OBJECTIVE_02");
    }

    public override bool ShouldShowObjectivesAtStart()
    {
        return false;
    }

    /// <summary>
    /// Villagers start on bush paths, hidden and untappable, so they stay scenery until Update
    /// moves them. The stall is an enemy-aligned, level 20 unit that is also hidden and untappable.
    /// </summary>
    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        VillagerSpawners01 = DeployEnemy(new EnemyConfig()
        {
            CharID = "VillagerMale",
            PathName = "_Quest_Bush1",
            Behaviour = CombatBehaviour.Basic,
            Alliance = CombatAlliance.Neutral,
        });
        VillagerSpawners01.TapDisabled = true;
        VillagerSpawners01.IsInvisible = true;

        VillagerSpawners02 = DeployEnemy(new EnemyConfig()
        {
            CharID = "VillagerFemale",
            PathName = "_Quest_Bush2",
            Behaviour = CombatBehaviour.Basic,
            Alliance = CombatAlliance.Neutral,
        });
        VillagerSpawners02.TapDisabled = true;
        VillagerSpawners02.IsInvisible = true;

        VillagerSpawners03 = DeployEnemy(new EnemyConfig()
        {
            CharID = "VillagerMale",
            PathName = "_Quest_Bush3",
            Behaviour = CombatBehaviour.Basic,
            Alliance = CombatAlliance.Neutral,
        });
        VillagerSpawners03.TapDisabled = true;
        VillagerSpawners03.IsInvisible = true;

        VillagerSpawners04 = DeployEnemy(new EnemyConfig()
        {
            CharID = "VillagerMale",
            PathName = "_Quest_Bush4",
            Behaviour = CombatBehaviour.Basic,
            Alliance = CombatAlliance.Neutral,
        });
        VillagerSpawners04.TapDisabled = true;
        VillagerSpawners04.IsInvisible = true;

        PatrolSpawner01 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "ArchersWithEscort2",
            PathName = "_Quest_Patrol3r",
            EnemyNumber = 4,
        });

        PatrolSpawner03 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "SwordsmenWithHeavy2",
            PathName = "_Quest_Patrol2r",
            EnemyNumber = 3,
        });

        PatrolSpawner02 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "ArchersWithEscort4",
            PathName = "_Quest_Sentry1",
            EnemyNumber = 4,
        });

        StallMarkerSpawners01 = DeployEnemy(new EnemyConfig()
        {
            CharID = "MarketStallFlowers",
            EnemyLevel = 20,
            PathName = "_Quest_HidingSpot3B",
            Alliance = CombatAlliance.Enemy
        });
        StallMarkerSpawners01.TapDisabled = true;
        StallMarkerSpawners01.IsInvisible = true;

        // _Quest_HidingSpot3 is the same path whose first node Update uses as the position of the
        // hiding-spot marker.
        DeployEnemy("Hideout", "HidingSpot4", false, GetMission().GetEnemyLevel());
        DeployEnemy("Hideout", "_Quest_HidingSpot3", false, GetMission().GetEnemyLevel());
    }

    /// <summary>
    /// Absent heroes keep a false flag, so Update skips them. my_check is set only after the
    /// coroutine starts, which arms the engage watch.
    /// </summary>
    protected override void OnPlayerDeployed()
    {
        playerRobin  = m_combatController.GetEntity("Robin",  CombatEntityType.Human);
        playerLucius = m_combatController.GetEntity("Lucius", CombatEntityType.Human);
        playerTurk   = m_combatController.GetEntity("Turk",   CombatEntityType.Human);
        playerEmelia = m_combatController.GetEntity("Emelia", CombatEntityType.Human);

        if (playerRobin != null)
        {
            my_robin = true;
        }
        if (playerLucius != null)
        {
            my_lucius = true;
        }
        if (playerTurk != null)
        {
            my_turk = true;
        }
        if (playerEmelia != null)
        {
            my_emelia = true;
        }
        StartCoroutine(IntroCutscene());
        my_check = true;
    }

    /// <summary>
    /// Holds combat in the cutscene stage for the whole sequence. The game timer is paused only
    /// while the intro text shows; then the HUD returns, the objectives appear two seconds later,
    /// and PopStage balances the PushStage at the start.
    /// </summary>
    IEnumerator IntroCutscene()
    {
        // pause combat
        m_combatController.PushStage(BattleStage.CUTSCENE);

        // pause game
        App.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST26_PAGE1_INTRO_01"), GetAliveHeroName()));

        // enable gameplay
        App.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.EnableHUD();

        yield return new WaitForSeconds(2);

        PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);

        // continue combat after cutscene
        m_combatController.PopStage();
    }

    protected virtual void Update()
    {
        if(my_check == true)
        {
            // Robin is tested for Attacking while the other heroes are tested for Engaging; any
            // one present hero that matches arms the flee and disarms this watch.
            if((my_robin == true && playerRobin.CurrentState == CombatState.Attacking) || (my_lucius == true && playerLucius.CurrentState == CombatState.Engaging) || (my_turk == true && playerTurk.CurrentState == CombatState.Engaging) || (my_emelia == true && playerEmelia.CurrentState == CombatState.Engaging))
            {
                m_makeVillagersFlee = true;
                my_check = false;
            }
        }
        
        if(my_check3 == true && my_check4 == false)
        {
            // Reached only after a patrol group is destroyed. The marker appears on the first
            // frame that any present hero is out of hiding; if all of them are hiding, no marker
            // appears yet.
            if((my_robin == true && playerRobin.CurrentState != CombatState.Hiding) || (my_lucius == true && playerLucius.CurrentState != CombatState.Hiding) || (my_turk == true && playerTurk.CurrentState != CombatState.Hiding) || (my_emelia == true && playerEmelia.CurrentState != CombatState.Hiding))
            {
                my_check4 = true;
                HayMarker01 = AddMarker(null, StringLocalisation.Localise("STRING_QUEST25_P1_OBJECTIVE1"), m_currentPage.GetPathByName("_Quest_HidingSpot3").GetNode(0).pos, ObjectiveType.HidingSpot, true);
            }
        }

        if(my_check4 == true && my_check5 == false)
        {
            // Removes the marker on the first frame that any present hero is hiding; my_check5
            // stops further checks even when the marker was null.
            if((my_robin == true && playerRobin.CurrentState == CombatState.Hiding) || (my_lucius == true && playerLucius.CurrentState == CombatState.Hiding) || (my_turk == true && playerTurk.CurrentState == CombatState.Hiding) || (my_emelia == true && playerEmelia.CurrentState == CombatState.Hiding))
            {
                my_check5 = true;
                if(HayMarker01 != null)
                {
                    RemoveMarker(HayMarker01);
                }
            }
        }

        // Before the flee trigger, this refills any null villager field with a new hidden,
        // untappable villager on its flee path. Non-null fields are left alone, so no villager is
        // doubled.
        if (!m_makeVillagersFlee && my_check == true)
        {
            if (VillagerSpawners01 == null)
            {
                VillagerSpawners01 = DeployEnemy(new EnemyConfig()
                {
                    CharID = "VillagerMale",
                    PathName = "_Quest_Flee1",
                    Behaviour = CombatBehaviour.Basic,
                    Alliance = CombatAlliance.Neutral,
                });
                VillagerSpawners01.TapDisabled = true;
                VillagerSpawners01.IsInvisible = true;
            }

            if (VillagerSpawners02 == null)
            {
                VillagerSpawners02 = DeployEnemy(new EnemyConfig()
                {
                    CharID = "VillagerFemale",
                    PathName = "_Quest_Flee2",
                    Behaviour = CombatBehaviour.Basic,
                    Alliance = CombatAlliance.Neutral,
                });
                VillagerSpawners02.TapDisabled = true;
                VillagerSpawners02.IsInvisible = true;
            }

            if (VillagerSpawners03 == null)
            {
                VillagerSpawners03 = DeployEnemy(new EnemyConfig()
                {
                    CharID = "VillagerMale",
                    PathName = "_Quest_Flee3",
                    Behaviour = CombatBehaviour.Basic,
                    Alliance = CombatAlliance.Neutral,
                });
                VillagerSpawners03.TapDisabled = true;
                VillagerSpawners03.IsInvisible = true;
            }

            if (VillagerSpawners04 == null)
            {
                VillagerSpawners04 = DeployEnemy(new EnemyConfig()
                {
                    CharID = "VillagerMale",
                    PathName = "_Quest_Flee4",
                    Behaviour = CombatBehaviour.Basic,
                    Alliance = CombatAlliance.Neutral,
                });
                VillagerSpawners04.TapDisabled = true;
                VillagerSpawners04.IsInvisible = true;
            }
        }

        // Runs in the frame the trigger fires, because the refill block above is skipped once the
        // flag is set. A villager that is still null here is never sent, since the flag is cleared
        // below and the trigger is not rearmed.
        if(m_makeVillagersFlee == true)
        {
            if(VillagerSpawners01 != null && my_villager01 == false)
            {
                my_villager01 = true;
                // Adds 0.25 to movement, then sends the villager running along its flee path with
                // the flee animation.
                VillagerSpawners01.CurrentData.AddStatBonus(StatType.Movement, 0.25f);
                VillagerSpawners01.ForceFleeingAni = true;
                VillagerSpawners01.GoAndFollowPath(Page.GetPathByName("_Quest_Flee1"), false, true);
                VillagerSpawners01.IsRunning = true;
            }

            if (VillagerSpawners02 != null && my_villager02 == false)
            {
                my_villager02 = true;
                VillagerSpawners02.CurrentData.AddStatBonus(StatType.Movement, 0.25f);
                VillagerSpawners02.ForceFleeingAni = true;
                VillagerSpawners02.GoAndFollowPath(Page.GetPathByName("_Quest_Flee2"), false, true);
                VillagerSpawners02.IsRunning = true;
            }

            if (VillagerSpawners03 != null && my_villager03 == false)
            {
                my_villager03 = true;
                VillagerSpawners03.CurrentData.AddStatBonus(StatType.Movement, 0.25f);
                VillagerSpawners03.ForceFleeingAni = true;
                VillagerSpawners03.GoAndFollowPath(Page.GetPathByName("_Quest_Flee3"), false, true);
                VillagerSpawners03.IsRunning = true;
            }

            if (VillagerSpawners04 != null && my_villager04 == false)
            {
                my_villager04 = true;
                VillagerSpawners04.CurrentData.AddStatBonus(StatType.Movement, 0.25f);
                VillagerSpawners04.ForceFleeingAni = true;
                VillagerSpawners04.GoAndFollowPath(Page.GetPathByName("_Quest_Flee4"), false, true);
                VillagerSpawners04.IsRunning = true;
            }
            m_makeVillagersFlee = false;
        }
    }

    /// <summary>
    /// Losing any of the three patrol groups runs the guard event once; my_check3 both gates the
    /// event and starts the marker stages in Update.
    /// </summary>
    public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
    {
        base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);

        if (spawnerID == PatrolSpawner01 || spawnerID == PatrolSpawner02 || spawnerID == PatrolSpawner03)
        {
            if(my_check3 == false)
            {
                my_check3 = true;
                GuardID01 = DeployEnemy(new EnemyConfig()
                {
                    CharID = "DarkKnightBronze",
                    PathName = "_Quest_Road1v",
                    Behaviour = CombatBehaviour.Aggressive,
                });
                m_combatController.AddIndicator(GuardID01.CombatGroup, ObjectiveType.DarkKnightBronze, null);
                GuardID01.CurrentData.AddStatBonus(StatType.Defense, 0.25f);
                GuardHP = GuardID01.CurrentData.GetStat(StatType.Health);
                // The bonus is twice the health read above; for example, a guard with 100 health
                // gets a health bonus of 200.
                GuardID01.CurrentData.AddStatBonus(StatType.Health, GuardHP * 2);
                GuardID01.IsRunning = true;

                // A second group follows the guard's path after an initial delay of 5.
                CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupName = "AlchemistsWithEscort4",
                    PathName = "_Quest_Road1v",
                    EnemyNumber = 3,
                    InitialDelay = 5,
                });
            }
        }
    }

    /// <summary>
    /// Only a player-controlled entity entering "Middle" before any patrol group dies spawns the
    /// road group. Storing the returned ID in m_enemyRoad keeps this to one spawn, provided that ID
    /// is not -1.
    /// </summary>
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        if (entity.IsPlayerControllable && collider == "Middle" && m_enemyRoad == -1 && my_check3 == false)
        {
            m_enemyRoad = CreateSpawner(new SpawnConfig()
            {
                EnemyGroupName = "AlchemistsWithEscort4",
                PathName = "Road1",
                EnemyNumber = 4,
                InitialDelay = 10,
            });
            
        }
    }

    /// <summary>
    /// Clears the matching hero reference and its flag together, so Update never reads a destroyed
    /// hero.
    /// </summary>
    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);

        if (playerRobin == entity)
        {
            playerRobin = null;
            my_robin = false;
        }
        if (playerLucius == entity)
        {
            playerLucius = null;
            my_lucius = false;
        }
        if (playerTurk == entity)
        {
            playerTurk = null;
            my_turk = false;
        }
        if(playerEmelia == entity)
        {
            playerEmelia = null;
            my_emelia = false;
        }
    }
}
