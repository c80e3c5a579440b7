/*
 * Runs a reach-the-exit mission that opens with a scripted scene. Setup hides the HUD, places
 * burrower spawners and a loot box, and points the camera at an allied capybara left on 1 health.
 * After the player deploys, IntroCutscene enters the cutscene stage and waits in CappyDead until
 * OnEntityDestroyed clears m_Capy. It then pans to the player entry, plays two dialogue lines,
 * restores the HUD and moves on to showing objectives. The first ally to enter the middle collider
 * makes all player groups visible, and success hides them again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestMissionOldBridge01 : ReachWaypointMission
{
    /// <summary>
    /// Latch that lets the QuestMiddle entry change visibility only the first time a player ally
    /// enters it.
    /// </summary>
    private bool allVisible;

    /// <summary>
    /// Set in OnMissionSetup and cleared in OnEntityDestroyed. CappyDead polls it, so the cutscene
    /// cannot continue until it is cleared.
    /// </summary>
    private CombatEntity m_Capy;

    private TreeCamera m_camera;

    public override bool ShouldPanCameraOnTransition()
    {
        return false;
    }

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
        return "QuestExit";
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        PlayerHUD.Instance.DisableHUD();
        m_camera = m_combatController.CombatCamera;

        CreateSpawner(new SpawnConfig() { EnemyGroupName = "Burrowers2", PathName = "QuestBurrowerPatrol1" });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "Burrowers2", PathName = "QuestBurrowerPatrol2" });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "Burrowers2", PathName = "QuestBurrowerPatrol3" });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "Burrowers2", PathName = "QuestBurrowerSentry1" });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "Burrowers2", PathName = "QuestBurrowerSentry2" });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "Burrowers3", PathName = "QuestBurrowerSentry3", EnemyNumber = 2 });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "Burrowers3", PathName = "QuestBurrowerSentry4", EnemyNumber = 2 });
        // The returned entity is kept because the intro cutscene waits for this capybara to be
        // destroyed.
        m_Capy = DeployEnemy(new EnemyConfig() { CharID = "AnimalCapybara", PathName = "QuestBurrowerDeer1", Alliance = CombatAlliance.Ally });
        DeployEnemy(new EnemyConfig() { CharID = "LootBox", PathName = "QuestObjectSmall1" });

        // The camera frames the capybara during setup, so the scene opens on it.
        m_camera.PointTo(m_Capy.transform.position, false, true, 2f);
        m_Capy.Controller.ShowHealthBar(false, false);
        // Leaves the capybara on 1 health with its health bar hidden. The cutscene does not go on
        // until it has been destroyed.
        m_Capy.CurrentData.CurrentHealth = 1;
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        // Needs a player ally, the QuestMiddle collider and the latch still false. Entries into
        // other colliders only get the base handling.
        if (entity.IsPlayerAlly && collider == "QuestMiddle" && !allVisible)
        {
            SetAllPlayerGroupsVisible(true);
            allVisible = true;
        }
    }

    public override void OnMissionSuccess()
    {
        base.OnMissionSuccess();

        // Undoes the visibility change made on entering QuestMiddle.
        SetAllPlayerGroupsVisible(false);
    }

    protected override void OnPlayerDeployed()
    {
        PlayerHUD.Instance.DisableHUD();

        // The cutscene runs as a coroutine, so OnPlayerDeployed returns at once while the scene
        // plays out over later frames.
        StartCoroutine(IntroCutscene());
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);

        if (entity == m_Capy)
        {
            // Clearing the field is what ends the CappyDead loop and lets the cutscene go on.
            m_Capy = null;
        }
    }

    private IEnumerator IntroCutscene()
    {
        yield return new WaitForSeconds(1.5f);
        // This push is matched by the PopStage at the end. SetNextStage just before the pop makes
        // SHOWOBJECTIVES the stage that follows the intro.
        m_combatController.PushStage(BattleStage.CUTSCENE);

        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();

        // Blocks the cutscene until the capybara is gone.
        yield return StartCoroutine(CappyDead());

        // The camera pans to the PlayerEntry1 path, then a one-second wait lets it settle before
        // the dialogue.
        m_camera.PointTo(m_currentPage.GetPathByName("PlayerEntry1").transform.position, false, true, 1f);
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST16_PAGE1_INTRO1_TURK"), "Robin"));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST16_PAGE1_INTRO2_TURK"), "Turk"));

        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.EnableHUD();
        m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
        m_combatController.PopStage();
    }

    private IEnumerator CappyDead()
    {
        // Checks once per frame and ends as soon as m_Capy evaluates false.
        while (m_Capy)
        {
            yield return null;
        }
    }
}
