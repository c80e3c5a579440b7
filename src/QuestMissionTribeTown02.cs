/*
 * Runs a kill mission that ends by opening a pair of allied gates. OnMissionSetup places the
 * sentry and attacker spawners, the two gate entities, a campfire obstacle and a food box, then
 * unpauses the game timer. OnEntityDestroyed keeps its own kill count in m_enemiesKilled, which
 * GetAreaProgress also displays. When that count equals NumberOfEnemiesToKill, it starts
 * OutroCutscene, which slides the gates apart, clears their obstruction and navigation, and
 * requests mission completion. GatesOpened is scheduled from the cutscene; it stops the gate
 * animations and requests completion again. OnEntityEntered adds two dog-handler spawners the
 * first time a player ally reaches the reinforcement trigger.
 */
using System.Collections;
using UnityEngine;

public class QuestMissionTribeTown02 : KillEnemiesMission
{
    /// <summary>
    /// Left and right gates, deployed as allies in OnMissionSetup; OutroCutscene and GatesOpened
    /// dereference both, so setup has to run before any kill can reach the target.
    /// </summary>
    private CombatEntity gate1;
    private CombatEntity gate2;
    private TreeCamera m_camera;

    /// <summary>
    /// Set once the reinforcement spawners exist, so the trigger collider adds them only once.
    /// </summary>
    private bool reinforcements = false;

    /// <summary>
    /// Counted here because OnEntityDestroyed is overridden without calling base; it feeds both the
    /// progress text and the outro check.
    /// </summary>
    private int m_enemiesKilled = 0;

    public QuestMissionTribeTown02()
    {

    }

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 20;
    }

    protected override float DelayMissionCompleteTime()
    {
        return 2.0f;
    }

    protected override string GetAreaProgress()
    {
        // Example: with 7 counted kills and a target of 20, the counter part reads "7/20".
        return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", m_enemiesKilled, NumberOfEnemiesToKill);
    }

    protected override int GetEnemiesTypeAllowedToKillMask()
    {
        // Bit mask over EntityType values: 3 sets bits 0 and 1, so only entity types whose enum
        // value is 0 or 1 count as kills.
        return 3;
    }

    private IEnumerator OutroCutscene()
    {
        m_combatController.InputEnabled = false;
        m_camera = m_combatController.CombatCamera;
        m_camera.PointTo(gate1.transform.position, false, true, 1.0f);
        yield return new WaitForSeconds(0.5f);
        gate1.Controller.PlayAnimation("Open");
        gate2.Controller.PlayAnimation("Open");
        float timeToOpen = 5.0f;
        // Each gate slides out by one and a half times its sprite width; for example, a width of
        // 40 moves gate1 60 units left and gate2 60 units right over five seconds.
        float gateWidth = gate1.GetComponentInChildren<exSprite>().width * 1.5f;
        TweenPosition.Begin(gate1.gameObject, timeToOpen, new Vector3(gate1.transform.position.x - gateWidth, gate1.transform.position.y, gate1.transform.position.z));
        TweenPosition.Begin(gate2.gameObject, timeToOpen, new Vector3(gate2.transform.position.x + gateWidth, gate2.transform.position.y, gate2.transform.position.z));
        // GatesOpened fires when the five-second tweens end, independently of this coroutine,
        // which carries on after one more second.
        Invoke("GatesOpened", timeToOpen);
        yield return new WaitForSeconds(1.0f);
        // Obstruction and navigation are turned off about 1.5 seconds into the cutscene, before
        // the gates finish sliding, and completion is requested right after.
        gate1.EnableObstruction(false);
        gate2.EnableObstruction(false);
        gate1.DisableNavigation();
        gate2.DisableNavigation();
        TriggerMissionComplete();
    }

    /// <summary>
    /// Runs through Invoke from OutroCutscene once the slide ends; it stops the Open animations and
    /// calls TriggerMissionComplete a second time.
    /// </summary>
    private void GatesOpened()
    {
        gate1.Controller.StopAnimation();
        gate2.Controller.StopAnimation();
        TriggerMissionComplete();
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic3",
            EnemyNumber = 2,
            PathName = "QuestSentry1"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic3",
            EnemyNumber = 2,
            PathName = "QuestSentry2"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenBasic2",
            PathName = "QuestSentry3"
        });
        gate1 = DeployEnemy(new EnemyConfig
        {
            CharID = "SwampGateLeft",
            EnemyLevel = 20,
            PathName = "QuestGate1",
            Alliance = CombatAlliance.Ally
        });
        gate2 = DeployEnemy(new EnemyConfig
        {
            CharID = "SwampGateRight",
            EnemyLevel = 20,
            PathName = "QuestGate1",
            Alliance = CombatAlliance.Ally
        });
        gate1.Controller.alwaysShowHealthUnder = 1.1f;
        gate2.Controller.alwaysShowHealthUnder = 1.1f;
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "HeavySwordsmenBasic4",
            EnemyNumber = 2,
            PathName = "QuestGateAttackers1"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AlchemistBasic3",
            EnemyNumber = 2,
            PathName = "QuestGateAttackers2"
        });
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic4",
            PathName = "Sentry1"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic4",
            PathName = "Sentry2"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AlchemistBasic4",
            PathName = "Sentry3"
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic4",
            PathName = "Sentry4"
        });
        DeployEnemy(new EnemyConfig
        {
            CharID = "FoodBox",
            PathName = "QuestBox1"
        });
        MonoSingleton<App>.Instance.GameTimer.Pause(false);
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        int num = GetEnemiesTypeAllowedToKillMask();

        if (AllowedToKillCheck(entity))
        {
            if (entity.Alliance != CombatAlliance.Ally)
            {
                // Worked example: an entity of type 1 gives 1 << 1 = 2, and 2 & 3 is nonzero, so
                // it counts if it spawned on the current mission page; type 2 gives 4 & 3 = 0 and
                // is ignored.
                if ((num & (1 << (int)entity.EntityType)) != 0 && entity.SpawnedCombatPageIndex == m_combatController.CurrentMissionPageIndex)
                {
                    // A fleeing enemy counts only when CountFleeingEnemies() returns true; a
                    // living enemy that is not fleeing never counts.
                    if (!entity.IsAlive || (entity.IsFleeing && CountFleeingEnemies()))
                    {
                        m_enemiesKilled++;

                        // Uses == so only the kill that reaches the target starts the outro; kills
                        // past the target do not.
                        if (m_enemiesKilled == NumberOfEnemiesToKill)
                        {
                            StartCoroutine(OutroCutscene());
                        }
                    }
                }
            }
        }
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // Only the first qualifying entry spawns reinforcements; the flag blocks every later one.
        if (!reinforcements)
        {
            if (entity.IsPlayerAlly)
            {
                if (collider == "QuestReinforceTrigger")
                {
                    // The dog groups arrive 5 and 10 seconds after the trigger.
                    CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupName = "AttackDogsWithHandler2",
                        EnemyNumber = 3,
                        InitialDelay = 5.0f,
                        PathName = "QuestReinforce1"
                    });
                    CreateSpawner(new SpawnConfig
                    {
                        EnemyGroupName = "AttackDogsWithHandler2",
                        EnemyNumber = 4,
                        InitialDelay = 10.0f,
                        PathName = "QuestReinforce2"
                    });
                    reinforcements = true;
                }
            }
        }
    }
}
