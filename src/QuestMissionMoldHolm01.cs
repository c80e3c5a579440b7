using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SelvoTra;
using PQSclient;



/// <summary>
/// GvC MISSION 2 - Summary
/// =========================
/// Hero Quest mission mold holm 1 "storming the fortress"
/// Location: Castle
///
/// 1: Reach location near the north wall
///
/// GvC MISSION 2 - Detail
/// ======================
/// A barricade is deployed and 3 groups of burrowers are spawned at the start.
/// When the player reaches the middle, another group of burrowers will attack.
///
/// After that, when one of the first groups died, a group of burrower reinforcements
/// will spawn, and when they die a 2nd group of reinforcements will spawn.
/// </summary>

public class QuestMissionMoldHolm01 : ReachWaypointMission
{
    /// <summary>
    /// Static event: subscribers stay attached across mission instances until they unsubscribe.
    /// </summary>
    public static Action<CombatEntity, string> OnColliderEnteredByPlayer;

    #region Vars
    int m_burrowersID01 = -1;
    int m_burrowersID02 = -1;
    int m_burrowersID03 = -1;
    int m_burrowersID05 = -1;
    bool burrowersSpawn;
    bool burrowersReinforcement;
    bool burrowersReinforcementHard;

    CombatEntity m_barricade1;

    #endregion


    void FireOnColliderEnteredByPlayer(CombatEntity entity, string collider)
    {
        if (OnColliderEnteredByPlayer != null)
        {
            OnColliderEnteredByPlayer(entity, collider);
        }
    }

    protected override bool CompleteWhenOneEnters() { return true; }
    protected override string NameOfCollider() { return "Top"; }
    protected override float DelayMissionCompleteTime() { return 0; }

    /// <summary>
    /// The first three burrower groups spawn once each at setup, with 3, 3 and 2 members.
    /// </summary>
    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_barricade1 = DeployEnemy(new EnemyConfig()
        {
            CharID = "ObstacleBarricade",
            PathName = "_questBlockade1",
        });

        // Deploy the barricade
        m_barricade1.CurrentData.AddStatBonus(StatType.Health, -0.25f);

        // Delay the first burrowers spawning
        m_burrowersID01 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Burrowers1",
            PathName = "Patrol3",
            EnemyNumber = 3,
            TotalGroupsToSpawn = 1,
        });
        m_burrowersID02 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Burrowers1",
            PathName = "Patrol4",
            EnemyNumber = 3,
            TotalGroupsToSpawn = 1,
        });
        m_burrowersID03 = CreateSpawner(new SpawnConfig()
        {
            EnemyGroupName = "Burrowers1",
            PathName = "Patrol5",
            EnemyNumber = 2,
            TotalGroupsToSpawn = 1,
        });
    }

    /// <summary>
    /// Reinforcements come only after the player has reached "Middle". Only the first of the three
    /// opening groups to die calls in the 4-strong group, since burrowersReinforcement blocks the
    /// rest.
    /// </summary>
    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        #region QUEST 18
        // When you kill the first (m_burrowersID01) batch of burrowers
        if (m_burrowersID01 == spawnerID && !burrowersReinforcement && burrowersSpawn == true)
        {
            m_burrowersID05 = CreateSpawner(new SpawnConfig()
            {
                EnemyGroupName = "Burrowers1",
                PathName = "_questBurrowersPatrol",
                EnemyNumber = 4,
                TotalGroupsToSpawn = 1,
            });
            burrowersReinforcement = true;
        }
        // When you kill the second (m_burrowersID02) batch of burrowers
        if (m_burrowersID02 == spawnerID && !burrowersReinforcement && burrowersSpawn == true)
        {
            m_burrowersID05 = CreateSpawner(new SpawnConfig()
            {
                EnemyGroupName = "Burrowers1",
                PathName = "_questBurrowersPatrol",
                EnemyNumber = 4,
                TotalGroupsToSpawn = 1,
            });
            burrowersReinforcement = true;
        }
        // When you kill the third (m_burrowersID03) batch of burrowers
        if (m_burrowersID03 == spawnerID && !burrowersReinforcement && burrowersSpawn == true)
        {
            m_burrowersID05 = CreateSpawner(new SpawnConfig()
            {
                EnemyGroupName = "Burrowers1",
                PathName = "_questBurrowersPatrol",
                EnemyNumber = 4,
                TotalGroupsToSpawn = 1,
            });
            burrowersReinforcement = true;
        }


        // Spawn the second set of burrower reinforcements
        // When you kill the reinforcements
        if (m_burrowersID05 == spawnerID && !burrowersReinforcementHard && burrowersSpawn == true && burrowersReinforcement == true)
        {
            CreateSpawner(new SpawnConfig()
            {
                EnemyGroupName = "Burrowers1",
                PathName = "_questBurrowersPatrol2",
                EnemyNumber = 3,
                TotalGroupsToSpawn = 1,
            });
            burrowersReinforcementHard = true;
        }
        #endregion
    }

    #region AREA
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        // Every player-allied unit fires the static event, not only the one that completes the
        // mission.
        if (entity.IsPlayerAlly)
        {
            FireOnColliderEnteredByPlayer(entity, collider);

            if (collider == "Middle" && !burrowersSpawn)
            {
                burrowersSpawn = true;
                
                // Shows all player groups once the fight in the middle starts; OnMissionSuccess
                // turns this back off before the base success handling.
                SetAllPlayerGroupsVisible(true);

                // Spawn the enemies
                CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupName = "Burrowers2",
                    PathName = "_questBurrowersPatrol",
                    EnemyNumber = 4,
                    TotalGroupsToSpawn = 1,
                });
            }
        }
    }
    #endregion


    public override void OnMissionSuccess()
    {
        SetAllPlayerGroupsVisible(false);

        base.OnMissionSuccess();
    }

    protected override void OnPlayerDeployed()
    {
        StartCoroutine(IntroCutscene());
    }

    IEnumerator IntroCutscene()
    {
        // One second wait so the player's units are on the field before the cutscene stage is
        // pushed.
        yield return new WaitForSeconds(1.0f);
        m_combatController.PushStage(BattleStage.CUTSCENE);
        PlayerHUD.Instance.OnGamePause(false);

        PlayerHUD.Instance.DisableHUD();

        //////// DIALOGUE TEXT
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST18_INTRO1_EMELIA"), "Emelia"));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST18_INTRO2_EMELIA"), "Emelia"));
        //////// DIALOGUE TEXT

        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        PlayerHUD.Instance.EnableHUD();
        m_combatController.PopStage();
    }
}
