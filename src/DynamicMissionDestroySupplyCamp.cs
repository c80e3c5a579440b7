/// <summary>
/// Sets up a supply-camp raid. Five crates are destructible objectives, two tents and a
/// difficulty-dependent archery tower are deployed as enemies, and several one-group spawners guard
/// the camp. The int spawner-ID fields start at -1 and drive chains of follow-up waves.
/// OnGroupDestroyed matches the destroyed spawner's ID and, if the follow-up's field is still -1,
/// creates that follow-up and stores its ID. The chains are: Sentry10 group → five-unit Road1 group
/// → Road2 alchemists; Road1 group → Road2 swordsmen; player entering the "Upper" collider → Road2
/// swordsmen → Road2 alchemists. Two passive animal spawners run alongside.
/// </summary>
public class DynamicMissionDestroySupplyCamp : DestroyObjectsMission
{
    int Swordsmen01ID = -1;
    int Swordsmen02ID = -1;
    int Swordsmen03ID = -1;
    int Swordsmen04ID = -1;
    /// <summary>
    /// Swordsmen05ID and Alchemist02ID hold the IDs of a sword and an alchemist wave; they serve
    /// only as once-only flags.
    /// </summary>
    int Swordsmen05ID = -1;
    int Alchemist02ID = -1;
    int Alchemist01ID = -1;

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // The ID is kept so that OnGroupDestroyed can start the five-unit Road1 wave
        // (Swordsmen03ID) when this group is destroyed.
        Swordsmen01ID = CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenWithHeavy",
            PathName = "Sentry10",
            EnemyNumber = 4,
            TotalGroupsToSpawn = 1,
        });

        // Arrives after 20 s; its destruction starts the Road2 group stored in Swordsmen05ID.
        Swordsmen02ID = CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasicWithArchers",
            PathName = "Road1",
            EnemyNumber = 2,
            TotalGroupsToSpawn = 1,
            InitialDelay = 20f,
        });

        // This ID is not stored, and neither is the dog group's below, so destroying either starts
        // no follow-up.
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "ArchersWithEscort",
            PathName = "Patrol4",
            EnemyNumber = 2,
            TotalGroupsToSpawn = 1
        });

        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "AttackDogsWithHandler",
            PathName = "Bush2",
            EnemyNumber = 2,
            TotalGroupsToSpawn = 1,
            InitialDelay = 40f,
        });
        
        // The five crates are objective units at the mission's enemy level. The tents below go
        // through DeployEnemy instead of CreateDestroyableUnit.
        CreateDestroyableUnit("LootBox", "ObjectSmall1", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_CRATE"), ObjectiveType.Crate);
        CreateDestroyableUnit("LootBox", "ObjectSmall2", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_CRATE"), ObjectiveType.Crate);
        CreateDestroyableUnit("LootBox", "ObjectSmall3", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_CRATE"), ObjectiveType.Crate);
        CreateDestroyableUnit("LootBox", "ObjectSmall4", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_CRATE"), ObjectiveType.Crate);
        CreateDestroyableUnit("LootBox", "Sentry11", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_CRATE"), ObjectiveType.Crate);
        DeployEnemy("Tent", "ObjectLarge1", false, GetMission().GetEnemyLevel());
        DeployEnemy("Tent", "ObjectLarge3", false, GetMission().GetEnemyLevel());

        // The checks are exact matches. Easy gets one Sentry12 group with the easy tower, Medium
        // gets two with the medium tower, and Hard gets three with the medium tower. A difficulty
        // matching none of the three gets neither the extra group nor a tower.
        if (GetMissionDifficulty() == (int)MatchDifficultyLevel.Easy)
        {
            CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasicWithArchers",
                PathName = "Sentry12",
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1
            });

            DeployEnemy("ArcheryTowerEasy", "ObjectLarge2", false, GetMission().GetEnemyLevel());
        }

        if (GetMissionDifficulty() == (int)MatchDifficultyLevel.Medium)
        {
            CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasicWithArchers",
                PathName = "Sentry12",
                EnemyNumber = 2,
                TotalGroupsToSpawn = 1
            });

            DeployEnemy("ArcheryTowerMedium", "ObjectLarge2", false, GetMission().GetEnemyLevel());

        }

        if (GetMissionDifficulty() == (int)MatchDifficultyLevel.Hard)
        {
            CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasicWithArchers",
                PathName = "Sentry12",
                EnemyNumber = 3,
                TotalGroupsToSpawn = 1
            });
            DeployEnemy("ArcheryTowerMedium", "ObjectLarge2", false, GetMission().GetEnemyLevel());

        }

        // The random values are drawn once, while the config is built. Each animal spawner
        // therefore keeps one initial delay (15–45 s) and one SpawnDelay (30–60 s) for the whole
        // mission.
        CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
            SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1,
        });

        CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveHard,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
            SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1,
        });
    }

    /// <summary>
    /// Called for any entity and collider. Only a player-controllable entity in "Upper" spawns the
    /// Road2 group, and the -1 check on Swordsmen04ID keeps later entries from spawning it again.
    /// </summary>
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        if (entity.IsPlayerControllable && (collider == "Upper") && (Swordsmen04ID == -1))
        {
            Swordsmen04ID = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenWithHeavy",
                PathName = "Road2",
                EnemyNumber = 3,
                TotalGroupsToSpawn = 1,
            });
        }
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        // Each branch needs both a matching destroyed spawner and an unset follow-up ID, so each
        // chain step happens at most once, even if the same ID is reported again.
        if (Swordsmen01ID == spawnerID && Swordsmen03ID == -1)
        {
            Swordsmen03ID = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenWithHeavy",
                PathName = "Road1",
                EnemyNumber = 5,
                TotalGroupsToSpawn = 1,
            });
        }
        // Swordsmen04ID stays -1 until the Upper trigger fires, so this step can only happen after
        // the player has entered that area.
        if (Swordsmen04ID == spawnerID && Alchemist01ID == -1)
        {
            Alchemist01ID = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "AlchemistsWithEscort",
                PathName = "Road2",
                EnemyNumber = 3,
                TotalGroupsToSpawn = 1
            });
        }
        if (Swordsmen02ID == spawnerID && Swordsmen05ID == -1)
        {
            Swordsmen05ID = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenWithHeavy",
                PathName = "Road2",
                EnemyNumber = 3,
                TotalGroupsToSpawn = 1
            });
        }
        // Second step of the Sentry10 chain: the Road1 wave created above must itself be destroyed
        // before these alchemists appear.
        if (Swordsmen03ID == spawnerID && Alchemist02ID == -1)
        {
            Alchemist02ID = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "AlchemistsWithEscort",
                PathName = "Road2",
                EnemyNumber = 3,
                TotalGroupsToSpawn = 1
            });
        }
    }
    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CRATES_NAME");
    }

}
