/*
 * Builds a kill-enemies quest mission on KillEnemiesMission. Setup deploys two stationary
 * alchemists with grenade target paths, four spawners and two fungi bombs. Colliders entered by
 * player allies script the alchemists: a start collider makes one fire at its target path, once,
 * and a stop collider frees it to move and attack. The "Upper" collider spawns a passive animal
 * group once, and a short dialogue cutscene runs under a pushed cutscene stage when the player
 * deploys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionStoneCircle01 : KillEnemiesMission
{
    public QuestMissionStoneCircle01()
    {
    }

    /// <summary>
    /// Medium difficulty requires 10 kills.
    /// </summary>
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 10;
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
        // Base setup runs first, then this mission's entities are added on top.
        base.OnMissionSetup();
        this.m_alchemist01 = DeployEnemy(new EnemyConfig
        {
            CharID = "TribeAlchemistHard",
            PathName = "Sentry7",
            Alliance = CombatAlliance.Enemy
        });
        this.firePoints1 = this.m_currentPage.GetPathByName("_QuestGrenadeTarget1");
        // Movement is turned off so each alchemist stays at its sentry point while firing at its
        // target path; the stop colliders turn it back on.
        this.m_alchemist01.AllowMovement(allowMovement: false);
        this.m_alchemist02 = DeployEnemy(new EnemyConfig
        {
            CharID = "TribeAlchemistHard",
            PathName = "Sentry5",
            Alliance = CombatAlliance.Enemy
        });
        this.firePoints2 = this.m_currentPage.GetPathByName("_QuestGrenadeTarget2");
        this.m_alchemist02.AllowMovement(allowMovement: false);
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeSwordsmen3",
            PathName = "Sentry12",
            EnemyNumber = 3,
            TotalGroupsToSpawn = 1,
            Alliance = CombatAlliance.Enemy
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeAlchemists3",
            PathName = "Sentry11",
            EnemyNumber = 1,
            TotalGroupsToSpawn = 1,
            Alliance = CombatAlliance.Enemy
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeAlchemists3",
            PathName = "Sentry10",
            EnemyNumber = 1,
            TotalGroupsToSpawn = 1,
            Alliance = CombatAlliance.Enemy
        });
        // This spawner chooses its path by type, Road, rather than by name.
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "TribeSwordsmen3",
            PathType = ECombatPathType.Road,
            EnemyNumber = 3,
            TotalGroupsToSpawn = 1,
            Alliance = CombatAlliance.Enemy
        });
        DeployEnemy(new EnemyConfig
        {
            CharID = "FungiBomb",
            PathName = "_BombFunghi01"
        });
        DeployEnemy(new EnemyConfig
        {
            CharID = "FungiBomb",
            PathName = "_BombFunghi04"
        });
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);
        if (!entity.IsPlayerAlly)
        {
            return;
        }
        // The start flags make each barrage begin once. The stop colliders have no flag of their
        // own, so each ally entry re-enables movement and pushes Attacking again, but only after
        // the matching start. Stop 1 also requires m_alchemist01.IsEnable.
        if (collider == "_QuestStartGrenades1" && !this.startGrenades1)
        {
            this.m_alchemist01.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(this.firePoints1));
            this.startGrenades1 = true;
        }
        if (collider == "_QuestStopGrenades1" && this.startGrenades1 && this.m_alchemist01.IsEnable)
        {
            this.m_alchemist01.AllowMovement(allowMovement: true);
            this.m_alchemist01.Push(CombatState.Attacking);
        }
        if (collider == "_QuestStartGrenades2" && !this.startGrenades2)
        {
            this.m_alchemist02.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(this.firePoints2));
            this.startGrenades2 = true;
        }
        if (collider == "_QuestStopGrenades2" && this.startGrenades2)
        {
            this.m_alchemist02.AllowMovement(allowMovement: true);
            this.m_alchemist02.Push(CombatState.Attacking);
        }
        // m_AnimalsGenericID stays -1 until the first entry stores a spawner ID, so two passive
        // animals spawn once, 15 seconds later, on Bush4 walked in a random direction.
        if (collider == "Upper" && this.m_AnimalsGenericID == -1)
        {
            this.m_AnimalsGenericID = CreateSpawner(new SpawnConfig
            {
                GroupType = EnemyGroupType.AnimalPassiveEasy,
                EnemyLevel = 1,
                PathName = "Bush4",
                PathReversed = FGRandom.GetRandomBool(),
                EnemyNumber = 2,
                InitialDelay = 15f
            });
        }
    }

    private CombatEntity m_alchemist01;
    private CombatEntity m_alchemist02;
    private bool startGrenades1;
    private bool startGrenades2;
    private CombatPath firePoints1;
    private CombatPath firePoints2;
    private int m_AnimalsGenericID = -1;

    protected override void OnPlayerDeployed()
    {
        StartCoroutine(IntroCutscene());
    }

    /// <summary>
    /// Waits 1 second, pushes the cutscene stage and hides the HUD for two dialogue lines, then
    /// unpauses the game timer, restores the HUD and pops the stage it pushed.
    /// </summary>
    private IEnumerator IntroCutscene()
    {
        yield return new WaitForSeconds(1f);
        this.m_combatController.PushStage(BattleStage.CUTSCENE);
        PlayerHUD.Instance.OnGamePause(pause: false);
        PlayerHUD.Instance.DisableHUD();
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST15_INTRO1_LUCIUS"), "Lucius"));
        yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST15_INTRO2_TURK"), "Turk"));
        MonoSingleton<App>.Instance.GameTimer.Pause(pause: false);
        PlayerHUD.Instance.EnableHUD();
        this.m_combatController.PopStage();
    }
}
