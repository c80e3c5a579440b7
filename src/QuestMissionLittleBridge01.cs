/*
 * Runs an enemy-kill stage that counts only aggressive entities, with ten kills on medium
 * difficulty. Setup places a campfire obstacle, tents, loot boxes and several enemy units. An ally
 * first entering the "Lower" collider starts a deer spawner, once. On deploy, a delayed two-line
 * cutscene plays with the HUD disabled.
 */
using UnityEngine;
using System.Collections;

public class QuestMissionLittleBridge01 : KillEnemiesMission
{

    /// <summary>
    /// Stays -1 until the deer spawner exists. The check in OnEntityEntered uses it so the spawner
    /// is created only once.
    /// </summary>
    int m_AnimalsGenericID = -1;

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 10;
    }

    protected override int GetEnemiesTypeAllowedToKillMask()
    {
        return 3;
    }

    protected override bool AllowedToKillCheck(CombatEntity entity)
    {
        // Only aggressive entities count toward the kill goal.
        return entity.IsAggressive;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        //Campfire
        this.SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

        //Chest
        DeployEnemy("Tent", "ObjectLarge3", false, GetMission().GetEnemyLevel());
        DeployEnemy("Tent", "ObjectLarge2", false, GetMission().GetEnemyLevel());
        DeployEnemy("LootBox", "ObjectSmall1", false, GetMission().GetEnemyLevel());
        DeployEnemy("LootBox", "ObjectSmall4", false, GetMission().GetEnemyLevel());

        //Swordsmen basic
        SpawnUnit("SwordsmenBasic1", 1, "Sentry1");
        SpawnUnit("SwordsmenBasic2", 3, "Patrol4r");
        SpawnUnit("SwordsmenBasic1", 1, "Sentry4");

        SpawnUnit("AttackDogsWithHandler2", 3, "Patrol1r");
        SpawnUnit("HeavySwordsmenBasic2", 2, "Quest1", 30); //Reinforcements
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // Any player ally, not only a controllable one, triggers the deer. Their path direction is
        // chosen by a coin flip, the first group appears after five seconds, and two groups are
        // spawned 30 seconds apart.
        if (entity.IsPlayerAlly && collider == "Lower" && m_AnimalsGenericID == -1)
        {
            m_AnimalsGenericID = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "Deer",
                EnemyNumber = 2,
                EnemyLevel = 1,
                PathType = ECombatPathType.Bush,
                PathReversed = FGRandom.GetRandomBool(),
                InitialDelay = 5f,
                SpawnDelay = 30f,
                TotalGroupsToSpawn = 2,
            });
        }
    }

    protected override void OnPlayerDeployed()
    {
        StartCoroutine(IntroCutscene());
    }

    #region Cutscene

    IEnumerator IntroCutscene()
    {
        // The cutscene stage is pushed only after a one-second wait, so play runs briefly before
        // the dialogue.
        yield return new WaitForSeconds(1f);
        m_combatController.PushStage(BattleStage.CUTSCENE);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST6_INTRO1_LUCIUS"),
            "Lucius"));

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST6_INTRO2_ROBIN"),
            "Robin"));

        // After both lines the HUD is re-enabled and the cutscene stage is popped.
        App.Instance.GameTimer.Pause(false);
        PlayerHUD.Instance.EnableHUD();
        m_combatController.PopStage();
    }

    #endregion
}
