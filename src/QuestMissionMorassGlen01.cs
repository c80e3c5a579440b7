using UnityEngine;
using System.Collections;
using SelvoTra;


/// <summary>
/// GvC MISSION 5 - Summary
/// =======================
/// A mission where you reach a place (the triager near the outpost)
///
///
/// GvC MISSION 5 - Details
/// =======================
/// The player's group will spawn on the middle, with a array of spawners
/// in the middle and on the right sides.
/// the goal of this mission is to reach the outpost ("Top")
///
/// </summary>
public class QuestMissionMorassGlen01 : ReachWaypointMission
{
    int m_AnimalsGenericID = -1;

    protected override bool CompleteWhenOneEnters() { return true; }
    protected override string NameOfCollider() { return "Top"; }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Deploy the buildings
        DeployEnemy("AlchemistTower", "ObjectLarge1", false, GetMission().GetEnemyLevel());
        DeployEnemy("AlchemistTower", "ObjectLarge4", false, GetMission().GetEnemyLevel());

        // Patrol the area
        CreateSpawner("SwordsmenBasicWithArchers2", "Patrol1", false, GetMission().GetEnemyLevel(), 2);
        CreateSpawner("AlchemistBasic3", "Patrol4", false, GetMission().GetEnemyLevel(), 2);


        // Spawn groups that patrols the inner place
        CreateSpawner("SwordsmenBasic3", "Patrol3", false, GetMission().GetEnemyLevel(), 2);

        // Deploy some sentries
        CreateSpawner("HeavySwordsmenBasic3", "Sentry9", false, GetMission().GetEnemyLevel());
        CreateSpawner("ArchersWithEscort3", "Sentry8", false, GetMission().GetEnemyLevel(), 2);

        // Create new automatic spawner
        CreateAutoObjectSpawner("BombChickenCage", "BombChickens", "_ChickenPath01", 15);
    }

    // When the player enters the lower area, start spawning animals
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        // -1 marks "not yet spawned"; once the spawner id is stored this trigger never fires
        // again.
        if (entity.IsPlayerAlly && collider == "Lower" && m_AnimalsGenericID == -1)
        {
            // Spawn passive animals in the bushes
            m_AnimalsGenericID = CreateSpawner(new SpawnConfig()
            {
                GroupType = EnemyGroupType.AnimalPassiveEasy,
                EnemyLevel = 1,
                PathType = ECombatPathType.Bush,
                PathReversed = FGRandom.GetRandomBool(),
                EnemyNumber = 1,
                InitialDelay = 15f,
                TotalGroupsToSpawn = 0,
                SpawnDelay = 30f,
            });
        }
    }
    

    ////// INTRO CUTSCENE
    protected override void OnPlayerDeployed()
    {
        StartCoroutine(IntroCutscene());
    }

    IEnumerator IntroCutscene()
    {
        // The HUD is hidden before the one second wait, unlike the other intros, so it never shows
        // while the cutscene starts.
        PlayerHUD.Instance.DisableHUD();

        yield return new WaitForSeconds(1.0f);
        m_combatController.PushStage(BattleStage.CUTSCENE);
        PlayerHUD.Instance.OnGamePause(false);

        //////// DIALOGUE TEXT
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST14_INTRO1_TURK"), "Turk"));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST14_INTRO2_LUCIUS"), "Lucius"));
        //////// DIALOGUE TEXT

        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        
        PlayerHUD.Instance.EnableHUD();
        m_combatController.PopStage();
    }
}
