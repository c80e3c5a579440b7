/*
 * Runs a mission with three destroyable tower objectives on a map holding a sentry camp, bomb
 * barrels, loot boxes and a cage. Player groups are hidden on deployment, stay hidden through the
 * intro text, become visible once the barrel at ObjectQuest2 is dead, and are hidden again on
 * success. OnEntityDestroyed and OnEntityEntered each release one extra group a single time: an
 * aggressive animal once the cage is dead, and three heavy swordsmen when a player ally reaches
 * "Middle".
 */
using UnityEngine;
using System.Collections;

public class QuestMissionNewBridge01 : DestroyObjectsMission
{
    private CombatEntity m_Enemy02ID;
    private CombatEntity m_barrel;
    private CombatEntity m_Cage;
    private CombatEntity playerEmelia;
    private CombatEntity playerRobin;
    private CombatEntity playerTurk;
    private int m_animal01ID = -1;
    private int m_animal02ID = -1;

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
        m_Cage = DeployEnemy("ObstacleCell", "ObjectSmall4", false, GetMission().GetEnemyLevel());
        // Only this barrel is kept. OnEntityDestroyed reveals player groups once this one is dead,
        // not when any of the other four barrels are destroyed.
        m_barrel = DeployEnemy("BombBarrel", "ObjectQuest2", false, GetMission().GetEnemyLevel());
        DeployEnemy("BombBarrel", "ObjectQuest3", false, GetMission().GetEnemyLevel());
        DeployEnemy("BombBarrel", "ObjectQuest4", false, GetMission().GetEnemyLevel());
        DeployEnemy("BombBarrel", "ObjectQuest5", false, GetMission().GetEnemyLevel());
        DeployEnemy("BombBarrel", "ObjectQuest6", false, GetMission().GetEnemyLevel());

        DeployEnemy("LootBox", "ObjectSmall5", false, GetMission().GetEnemyLevel());
        DeployEnemy("LootBox", "ObjectSmall6", false, GetMission().GetEnemyLevel());

        // The ObjectLarge4 tower is created five levels below the mission enemy level; the other
        // two are created at that level.
        CreateDestroyableUnit("ArcheryTowerMedium", "ObjectLarge4", GetMission().GetEnemyLevel() - 5, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), ObjectiveType.Tower);
        CreateDestroyableUnit("AlchemistTowerMedium", "ObjectLarge2", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), ObjectiveType.Tower);
        CreateDestroyableUnit("ArcheryTowerMedium", "ObjectBigQuest1", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), ObjectiveType.Tower);

        // The sentry heavy swordsmen are spawned five levels above the mission enemy level.
        CreateSpawner(new SpawnConfig { EnemyGroupName = "HeavySwordsmenBasic1", PathName = "Sentry1", PathReversed = false, InitialDelay = 0, EnemyNumber = 1, TotalGroupsToSpawn = 1, EnemyLevel = GetMission().GetEnemyLevel() + 5 });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "HeavySwordsmenBasic2", PathName = "Sentry2", PathReversed = false, InitialDelay = 0, EnemyNumber = 1, TotalGroupsToSpawn = 1, EnemyLevel = GetMission().GetEnemyLevel() + 5 });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "HeavySwordsmenBasic1", PathName = "Sentry4", PathReversed = false, InitialDelay = 0, EnemyNumber = 1, TotalGroupsToSpawn = 1, EnemyLevel = GetMission().GetEnemyLevel() + 5 });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "HeavySwordsmenBasic2", PathName = "Sentry8", PathReversed = false, InitialDelay = 0, EnemyNumber = 2, TotalGroupsToSpawn = 1, EnemyLevel = GetMission().GetEnemyLevel() + 5 });

        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic2", PathName = "Sentry12", PathReversed = false, InitialDelay = 0, EnemyNumber = 2, TotalGroupsToSpawn = 1, EnemyLevel = GetMission().GetEnemyLevel() });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "AlchemistBasic2", PathName = "Sentry11", PathReversed = false, InitialDelay = 0, EnemyNumber = 2, TotalGroupsToSpawn = 1, EnemyLevel = GetMission().GetEnemyLevel() });

        CreateSpawner(new SpawnConfig { EnemyGroupName = "ArchersBasic1", PathName = "Patrol4", PathReversed = false, InitialDelay = 0, EnemyNumber = 2, TotalGroupsToSpawn = 1, EnemyLevel = GetMission().GetEnemyLevel() });

        // A single archer is deployed at SentryQuest1 and held in place.
        m_Enemy02ID = DeployEnemy("EnemyArcherMedium", "SentryQuest1", false, GetMission().GetEnemyLevel());
        m_Enemy02ID.AllowMovement(false);
    }


    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);
        // Checked on every destruction, so once the barrel is dead each later destruction sets
        // visibility to true again.
        if (m_barrel.IsDead)
        {
            SetAllPlayerGroupsVisible(true);
        }

        // The animal spawner ID doubles as a once-only guard. The path comes from the entity
        // passed in, not from m_Cage.
        if (m_Cage.IsDead && m_animal01ID == -1)
        {
            m_animal01ID = CreateSpawner(new SpawnConfig { GroupType = EnemyGroupType.AnimalAggressiveHard, PathName = entity.Path.name, EnemyLevel = GetMission().GetEnemyLevel() + 5, TotalGroupsToSpawn = 1 });
        }
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        if (entity.IsPlayerAlly && collider == "Middle" && m_animal02ID == -1)
        {
            // Set to 1 only as a flag so this spawn happens once; the spawner ID is not kept.
            m_animal02ID = 1;
            CreateSpawner(new SpawnConfig { EnemyGroupName = "HeavySwordsmenBasic2", PathName = "Bush3", PathReversed = false, InitialDelay = 0f, EnemyNumber = 3, TotalGroupsToSpawn = 1, EnemyLevel = GetMission().GetEnemyLevel() });
        }
    }

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();
        playerEmelia = m_combatController.GetEntity("Emelia", CombatEntityType.Human);
        playerRobin = m_combatController.GetEntity("Robin", CombatEntityType.Human);
        playerTurk = m_combatController.GetEntity("Turk", CombatEntityType.Human);
        // Player groups stay hidden until OnEntityDestroyed finds the tracked barrel dead.
        SetAllPlayerGroupsVisible(false);
        StartCoroutine(IntroCutscene());
    }

    IEnumerator IntroCutscene()
    {
        // Before any text, the cutscene stage is pushed and the timer paused. One line, always the
        // same string key, is shown by the first living hero in the order Robin, Emelia, Turk. If
        // all three are missing or dead, no line is shown.
        m_combatController.PushStage(BattleStage.CUTSCENE);
        App.Instance.GameTimer.Pause(true);
        PlayerHUD.Instance.OnGamePause(false);
        PlayerHUD.Instance.DisableHUD();

        if (playerRobin != null && playerRobin.IsAlive)
        {
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST20_PAGE1_ROBIN_INTRO"), "Robin"));
        }
        else if (playerEmelia != null && playerEmelia.IsAlive)
        {
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST20_PAGE1_ROBIN_INTRO"), "Emelia"));
        }
        else if (playerTurk != null && playerTurk.IsAlive)
        {
            yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST20_PAGE1_ROBIN_INTRO"), "Turk"));
        }

        App.Instance.GameTimer.Pause(false);
        // The next stage is set to SHOWOBJECTIVES before the cutscene stage is popped.
        m_combatController.SetNextStage(BattleStage.SHOWOBJECTIVES);
        PlayerHUD.Instance.EnableHUD();
        m_combatController.PopStage();
    }

    public override void OnMissionSuccess()
    {
        // Player groups are hidden before the base success handling runs.
        SetAllPlayerGroupsVisible(false);
        base.OnMissionSuccess();
    }

    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_TOWERS");
    }
}
