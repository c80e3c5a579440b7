/*
 * Sets up a waypoint page whose collider is Top, with hero survival as the secondary objective.
 * Setup places sentries, patrols, objects and a campfire obstacle, and a short dialogue plays once
 * players deploy. Two stored spawner IDs let OnGroupDestroyed add follow-up spawners when the
 * first patrol or the first sentry group is wiped out, and a player unit crossing the Middle
 * collider opens a bush ambush one time.
 */
using System.Collections;
using System.Collections.Generic;

public class QuestMissionDrawBridge01 : ReachWaypointMission
{
    /// <summary>
    /// Spawner IDs kept for comparison in the callbacks; -1 means not yet assigned, and for
    /// m_bush03 that value is what stops the ambush from being created twice.
    /// </summary>
    private int m_patrol01 = -1;
    private int m_sentry01 = -1;
    private int m_bush03 = -1;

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
        return null;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_patrol01 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "BannermanDefenceWithSwordsmen2",
            PathName = "_QPatrol1",
            EnemyNumber = 3
        });

        // Among the setup spawners, only this sentry and the Sentry1 bandits set an explicit Enemy
        // alliance; the rest keep the SpawnConfig default.
        m_sentry01 = CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "BanditSwordsmenWithLeader2",
            PathName = "_QSentry1",
            EnemyNumber = 3,
            Alliance = CombatAlliance.Enemy
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenWithHeavy2",
            PathName = "Sentry5",
            EnemyNumber = 3
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic4",
            PathName = "Sentry12",
            EnemyNumber = 1
        });

        // Places the campfire prefab as a navmesh obstacle on the Campfire path.
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "BanditSwordsmen2",
            PathName = "Sentry1",
            EnemyNumber = 1,
            Alliance = CombatAlliance.Enemy
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "AlchemistBasic2",
            PathName = "Sentry2",
            EnemyNumber = 1
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "SwordsmenBasic2",
            PathName = "Sentry3",
            EnemyNumber = 1
        });

        DeployEnemy(new EnemyConfig
        {
            CharID = "FoodBox",
            PathName = "ObjectSmall6",
        });

        DeployEnemy(new EnemyConfig
        {
            CharID = "ArcheryTowerEasy",
            PathName = "ObjectLarge2"
        });

        DeployEnemy(new EnemyConfig
        {
            CharID = "AlchemistTowerMedium",
            PathName = "ObjectLarge3"
        });

        DeployEnemy(new EnemyConfig
        {
            CharID = "BombBarrel",
            PathName = "_QObject1",
        });
    }
    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();
        StartCoroutine(IntroCutscene());
    }

    private IEnumerator IntroCutscene()
    {
        // The cutscene stage and disabled HUD hold while the intro line is shown under the living
        // hero's name; PopStage then hands control back to combat.
        m_combatController.PushStage(BattleStage.CUTSCENE);
        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        PlayerHUD.Instance.DisableHUD();

        PlayerHUD.Instance.OnGamePause(false);

        yield return StartCoroutine(DisplayText(StringLocalisation.Localise(
            "STRING_QUEST34_PAGE1_INTRO_01"), GetAliveHeroName()));

        MonoSingleton<App>.Instance.GameTimer.Pause(false);

        m_combatController.PopStage();
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        // Bottom left trap: spawn once a player unit walks over the "Middle" collider
        if (entity.IsPlayerControllable && collider == "Middle" && m_bush03 == -1)
        {
            // Storing the new ID makes m_bush03 no longer -1, so later Middle crossings skip this
            // block. The group walks Bush3 in reverse with a 40 second spawn delay.
            m_bush03 = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "SwordsmenWithLeader2",
                PathName = "Bush3",
                PathReversed = true,
                EnemyNumber = 3,
                InitialDelay = 0f,
                SpawnDelay = 40f,
                TotalGroupsToSpawn = 0
            });
        }


    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        base.OnGroupDestroyed(spawnerID, fledMembers);

        // Wiping out the first patrol adds attack dogs on Road4 with a 6 second initial delay and
        // a 40 second spawn delay.
        if (spawnerID == m_patrol01)
        {
            CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "AttackDogsWithHandler2",
                PathName = "Road4",
                EnemyNumber = 6,
                InitialDelay = 6f,
                SpawnDelay = 40f,
                TotalGroupsToSpawn = 0
            });
        }

        // Wiping out the first sentry group adds enemy bandit archers walking Bush4v in reverse.
        if (spawnerID == m_sentry01)
        {
            CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "BanditArchers2",
                PathName = "Bush4v",
                PathReversed = true,
                EnemyNumber = 2,
                InitialDelay = 0f,
                SpawnDelay = 40f,
                TotalGroupsToSpawn = 0,
                Alliance = CombatAlliance.Enemy
            });
        }
    }



}
