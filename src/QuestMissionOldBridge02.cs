/*
 * Sets up a reach-the-exit mission guarded by tribe patrols, sentries, an archery tower and a
 * level-10 barricade. Two one-shot triggers bring in more enemies. A player ally entering the
 * Middle collider sends two swordsmen groups along QuestReinforce1, the second after an initial
 * delay. Destroying the barricade sends a leader-led patrol along QuestPatrol2. Each trigger has
 * its own flag so it fires at most once. After the player deploys, a short intro cutscene plays
 * two dialogue lines, restores the HUD and pops back to the previous stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestMissionOldBridge02 : ReachWaypointMission
{
    /// <summary>
    /// Kept so that OnEntityDestroyed can recognise the barricade by reference.
    /// </summary>
    private CombatEntity barricade;
    /// <summary>
    /// Each flag is set when its wave is created. While it is false, the matching trigger is still
    /// armed.
    /// </summary>
    private bool bReinforcements1;
    private bool bReinforcements2;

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

        CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeSwordsmenWithLeader3", PathName = "QuestPatrol1", EnemyNumber = 3, Alliance = CombatAlliance.Enemy });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeSwordsmen2", PathName = "QuestPatrol3", EnemyNumber = 2, Alliance = CombatAlliance.Enemy });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeArchers2", PathName = "QuestSentry1", EnemyNumber = 3, Alliance = CombatAlliance.Enemy });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeAlchemists2", PathName = "QuestSentry3", Alliance = CombatAlliance.Enemy });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeArchers2", PathName = "QuestSentry4", EnemyNumber = 2, Alliance = CombatAlliance.Enemy });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeArchers2", PathName = "QuestSentry5", EnemyNumber = 2, Alliance = CombatAlliance.Enemy });
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeAlchemists2", PathName = "QuestSentry6", Alliance = CombatAlliance.Enemy });

        // EnemyLevel is set to 10 here, whereas the tower below passes no level.
        barricade = DeployEnemy(new EnemyConfig() { CharID = "SwampBarricade", PathName = "QuestBarrier1", Alliance = CombatAlliance.Enemy, EnemyLevel = 10 });
        DeployEnemy(new EnemyConfig() { CharID = "TribeArcheryTowerMedium", PathName = "QuestTower2", Alliance = CombatAlliance.Enemy});
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        // The flag is what keeps each later ally crossing Middle from spawning yet another pair of
        // groups.
        if (entity.IsPlayerAlly && !bReinforcements1 && collider == "Middle")
        {
            CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeSwordsmen1", PathName = "QuestReinforce1", EnemyNumber = 3, Alliance = CombatAlliance.Enemy });
            // Shares the path with the group above, but InitialDelay 10 brings it in after the
            // first.
            CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeSwordsmen2", PathName = "QuestReinforce1", EnemyNumber = 2, InitialDelay = 10, Alliance = CombatAlliance.Enemy });
            bReinforcements1 = true;
        }
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // Only the stored barricade entity starts the QuestPatrol2 patrol, and the flag stops a
        // second one.
        if (entity == barricade && !bReinforcements2)
        {
            CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeSwordsmenWithLeader3", PathName = "QuestPatrol2", EnemyNumber = 3, Alliance = CombatAlliance.Enemy });
            bReinforcements2 = true;
        }
    }

    protected override void OnPlayerDeployed()
    {
        StartCoroutine(IntroCutscene());
    }

    private IEnumerator IntroCutscene()
    {
        yield return new WaitForSeconds(1.0f);
        // The CUTSCENE stage is pushed after a one-second wait and stays until the PopStage at the
        // end.
        m_combatController.PushStage(BattleStage.CUTSCENE);

        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();
    
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST16_PAGE2_INTRO1_TURK"), "Turk"));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST16_PAGE2_INTRO2_ROBIN"), "Robin"));
        // The timer is unpaused and the HUD comes back only after both dialogue coroutines have
        // finished.
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.EnableHUD();
        // Pops the CUTSCENE stage pushed above, returning to whichever stage was beneath it.
        m_combatController.PopStage();
    }
}
