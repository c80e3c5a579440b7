/// <summary>
/// Runs a mission where three wooden chests must be destroyed while enemy groups arrive in chains.
/// OnMissionSetup places towers that depend on difficulty, three single-group starting spawners,
/// the chests, a campfire obstacle and two animal spawners. It records the starting spawner IDs in
/// fields. When one of those groups is wiped out, OnGroupDestroyed creates a follow-up spawner and
/// stores its ID, so that ID can trigger the next link and is created only once. OnEntityEntered
/// adds a dog group the first time a player unit reaches the "Upper" collider.
/// </summary>
public class DynamicMissionDestroy3Chest : DestroyObjectsMission
{
    /// <summary>
    /// Every spawner ID field starts at -1, meaning its spawner has not been created yet. The
    /// handlers compare against -1 to create each follow-up at most once, which relies on
    /// CreateSpawner returning IDs other than -1.
    /// </summary>
    int m_swordsmenHeavy01ID = -1;
    int m_swordsmenHeavy03ID = -1;
    int m_swordsmenHeavy04ID = -1;
    int m_DogsHandler = -1;
    int m_Archery01ID = -1;
    int m_Archery02ID = -1;
    int m_Archery03ID = -1;
    int m_Alchemist01ID = -1;

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Difficulty 1 has no tower and difficulty 2 adds one AlchemistTowerEasy at ObjectLarge1.
        // Every other value, including 3, also adds one at ObjectLarge4. All branches create the
        // same three starting spawners, whose IDs OnGroupDestroyed watches.
        if (GetMissionDifficulty() == 1)
        {
            m_swordsmenHeavy01ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic", PathName = "Sentry10", EnemyNumber = 1, TotalGroupsToSpawn = 1 });
            m_Archery03ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic", PathName = "Sentry2", EnemyNumber = 1, TotalGroupsToSpawn = 1 });
            m_Archery01ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic", PathName = "Patrol3", EnemyNumber = 1, TotalGroupsToSpawn = 1 });
        }
        else if (GetMissionDifficulty() == 2)
        {
            DeployEnemy("AlchemistTowerEasy", "ObjectLarge1", false, GetMission().GetEnemyLevel());
            m_swordsmenHeavy01ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic", PathName = "Sentry10", EnemyNumber = 1, TotalGroupsToSpawn = 1 });
            m_Archery03ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic", PathName = "Sentry2", EnemyNumber = 1, TotalGroupsToSpawn = 1 });
            m_Archery01ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic", PathName = "Patrol3", EnemyNumber = 1, TotalGroupsToSpawn = 1 });
        }
        else
        {
            DeployEnemy("AlchemistTowerEasy", "ObjectLarge1", false, GetMission().GetEnemyLevel());
            DeployEnemy("AlchemistTowerEasy", "ObjectLarge4", false, GetMission().GetEnemyLevel());
            m_swordsmenHeavy01ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic", PathName = "Sentry10", EnemyNumber = 1, TotalGroupsToSpawn = 1 });
            m_Archery03ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic", PathName = "Sentry2", EnemyNumber = 1, TotalGroupsToSpawn = 1 });
            m_Archery01ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic", PathName = "Patrol3", EnemyNumber = 1, TotalGroupsToSpawn = 1 });
        }

        CreateDestroyableUnit("WoodChest3", "ObjectSmall3", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_CHEST"), ObjectiveType.Crate);
        CreateDestroyableUnit("WoodChest3", "ObjectSmall1", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_CHEST"), ObjectiveType.Crate);
        CreateDestroyableUnit("WoodChest3", "ObjectSmall2", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_CHEST"), ObjectiveType.Crate);
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

        // Two animal spawners on bush paths, one easy and one hard. Each picks its path direction
        // at random, an initial delay of 15 to 45 seconds and a spawn delay of 30 to 60 seconds,
        // all fixed once at setup.
        CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
            SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });
        CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveHard,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
            SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // Fires only for a player-controllable unit in the collider named "Upper". Storing the new
        // spawner's ID in m_DogsHandler makes the check fail afterwards, so entering again adds no
        // more dogs.
        if (entity.IsPlayerControllable && collider == "Upper" && m_DogsHandler == -1)
        {
            m_DogsHandler = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AttackDogsWithHandler", PathName = "Bush2", EnemyNumber = 2, TotalGroupsToSpawn = 1, InitialDelay = 8 });
        }
    }

    /// <summary>
    /// Each block matches the destroyed spawner against one recorded ID and checks that its
    /// follow-up is still unset. The Sentry10 group leads to SwordsmenWithHeavy on Road1, which
    /// leads to AlchemistsWithEscort on Road2. The Patrol3 group leads to ArchersBasic on Road2,
    /// and the Sentry2 group leads to SwordsmenBasicWithArchers on Road1.
    /// </summary>
    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        if (m_swordsmenHeavy01ID == spawnerID && m_swordsmenHeavy03ID == -1)
        {
            // Higher difficulty brings a larger, later wave: 2 members after 8 s at difficulty 1,
            // 2 after 13 s at difficulty 2, and 3 after 15 s at difficulty 3. No other difficulty
            // value creates this spawner.
            if (GetMissionDifficulty() == 1)
            {
                m_swordsmenHeavy03ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenWithHeavy", PathName = "Road1", EnemyNumber = 2, TotalGroupsToSpawn = 1, InitialDelay = 8f });
            }
            if (GetMissionDifficulty() == 2)
            {
                m_swordsmenHeavy03ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenWithHeavy", PathName = "Road1", EnemyNumber = 2, TotalGroupsToSpawn = 1, InitialDelay = 13f });
            }
            if (GetMissionDifficulty() == 3)
            {
                m_swordsmenHeavy03ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenWithHeavy", PathName = "Road1", EnemyNumber = 3, TotalGroupsToSpawn = 1, InitialDelay = 15f });
            }
        }

        // This is reachable only after the block above has stored m_swordsmenHeavy03ID, so the
        // alchemists are the third link of the Sentry10 chain. Their initial delay grows 5, 10, 15
        // seconds with difficulty.
        if (m_swordsmenHeavy03ID == spawnerID && m_Alchemist01ID == -1)
        {
            if (GetMissionDifficulty() == 1)
            {
                m_Alchemist01ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistsWithEscort", PathName = "Road2", EnemyNumber = 1, TotalGroupsToSpawn = 1, InitialDelay = 5f });
            }
            if (GetMissionDifficulty() == 2)
            {
                m_Alchemist01ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistsWithEscort", PathName = "Road2", EnemyNumber = 1, TotalGroupsToSpawn = 1, InitialDelay = 10f });
            }
            if (GetMissionDifficulty() == 3)
            {
                m_Alchemist01ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistsWithEscort", PathName = "Road2", EnemyNumber = 1, TotalGroupsToSpawn = 1, InitialDelay = 15f });
                // At difficulty 3 a two-archer group on the same road joins the alchemists, with
                // an initial delay of 8 seconds.
                CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Road2", EnemyNumber = 2, TotalGroupsToSpawn = 1, InitialDelay = 8f });
            }
        }

        if (m_Archery01ID == spawnerID && m_Archery02ID == -1)
        {
            m_Archery02ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Road2", EnemyNumber = 1, TotalGroupsToSpawn = 1, InitialDelay = 8f });
        }

        if (m_Archery03ID == spawnerID && m_swordsmenHeavy04ID == -1)
        {
            m_swordsmenHeavy04ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasicWithArchers", PathName = "Road1", EnemyNumber = 2, TotalGroupsToSpawn = 1, InitialDelay = 8f });
        }
    }

    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CHEST_NAME");
    }
}
