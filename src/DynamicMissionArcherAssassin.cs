/*
 * Runs a kill-target mission in which a group of two archers on Sentry7 is the marked main target.
 * Difficulty adds extras: Medium adds an archery tower, while Hard and Elite each add two
 * defending groups and a tower at different places. Every difficulty gets four swordsmen sentries,
 * a tent and two spawners of passive animals. The first time a player-controlled unit enters the
 * "Lower" collider, an ambush is spawned on Road1 and Road2.
 */
using UnityEngine;

public class DynamicMissionArcherAssassin : KillEnemyMission
{
    /// <summary>
    /// Ambush spawner IDs, -1 until the ambush has spawned. They act as a one-time guard in
    /// OnEntityEntered.
    /// </summary>
    int m_ambushID01=-1;
    int m_ambushID02 = -1;

    //Message mission specific
    protected override string GetEnemyNameID()
    {
        return StringLocalisation.Localise("STRING_MISSION_TARGET_ARCHER_ELITES");
    }

    protected override int GetEnemyNumber()
    {
        return 2;
    }

    protected override string GetProgressStringID()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_ARCHER_ELITES");
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        int spawnerID;

        SpawnConfig spawnerConfig = new SpawnConfig();
        spawnerConfig.EnemyGroupName = "ArchersBasic4";
        spawnerConfig.EnemyNumber = 2;
        spawnerConfig.PathName = "Sentry7";
        spawnerID = CreateSpawner(spawnerConfig);


        {
            // Registers the Sentry7 group as the mission's main target, with the target marker
            // text.
            SetMainEnemySpawnerID(spawnerID, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), false);
        }

        // Easy adds none of the difficulty-specific enemies below.
        if (GetMissionDifficulty() == (int)EnemyDifficulty.Medium)
        {
            //enemy towers
            DeployEnemy("ArcheryTowerEasy", "ObjectLarge1", false, GetMission().GetEnemyLevel());
        }

        if (GetMissionDifficulty() == (int)EnemyDifficulty.Hard)
        {
            spawnerConfig = new SpawnConfig();
            spawnerConfig.EnemyGroupName = "SwordsmenBasic2";
            spawnerConfig.PathName = "Sentry2";
            CreateSpawner(spawnerConfig);

            //defenders
            spawnerConfig = new SpawnConfig();
            spawnerConfig.EnemyGroupBaseName = "ArchersBasic";
            spawnerConfig.EnemyNumber = 2;
            spawnerConfig.PathName = "Road1";
            CreateSpawner(spawnerConfig);

            DeployEnemy("ArcheryTowerEasy", "ObjectLarge2", false, GetMission().GetEnemyLevel());
        }

        if (GetMissionDifficulty() == (int)EnemyDifficulty.Elite)
        {
            spawnerConfig = new SpawnConfig();
            spawnerConfig.EnemyGroupBaseName = "ArchersBasic";
            spawnerConfig.EnemyNumber = 2;
            spawnerConfig.PathName = "Sentry1";
            CreateSpawner(spawnerConfig);

            //defenders
            spawnerConfig = new SpawnConfig();
            spawnerConfig.EnemyGroupName = "SwordsmenBasic2";
            spawnerConfig.PathName = "Road1";
            CreateSpawner(spawnerConfig);

            DeployEnemy("ArcheryTowerEasy", "ObjectLarge3", false, GetMission().GetEnemyLevel());
        }
        //sentries
         spawnerConfig = new SpawnConfig();
         spawnerConfig.EnemyGroupBaseName = "SwordsmenBasic";
         spawnerConfig.PathName = "Patrol4";
         CreateSpawner(spawnerConfig);

        spawnerConfig = new SpawnConfig();
        spawnerConfig.EnemyGroupBaseName = "SwordsmenBasic";
        spawnerConfig.PathName = "Patrol1r";
        CreateSpawner(spawnerConfig);

        spawnerConfig = new SpawnConfig();
        spawnerConfig.EnemyGroupBaseName = "SwordsmenBasic";
        spawnerConfig.PathName = "Sentry8";
        CreateSpawner(spawnerConfig);

        spawnerConfig = new SpawnConfig();
        spawnerConfig.EnemyGroupBaseName = "SwordsmenBasic";
        spawnerConfig.PathName = "Sentry10";
        CreateSpawner(spawnerConfig);

        DeployEnemy(new EnemyConfig() {CharID = "Tent", PathName = "ObjectLarge4" });
        // Passive animal groups on Bush paths, with a random first delay of 15 to 45 s and a
        // random repeat delay of 30 to 60 s.
        SpawnConfig neutralsConfig = new SpawnConfig();
        neutralsConfig.GroupType = EnemyGroupType.AnimalPassiveEasy;
        neutralsConfig.PathType = ECombatPathType.Bush;
        neutralsConfig.PathReversed = FGRandom.GetRandomBool();
        neutralsConfig.InitialDelay = FGRandom.GetRandomFloat(15, 45);
        neutralsConfig.SpawnDelay = FGRandom.GetRandomFloat(30, 60);
        neutralsConfig.TotalGroupsToSpawn = 0;
        neutralsConfig.EnemyLevel = 1;
        CreateSpawner(neutralsConfig);

        neutralsConfig = new SpawnConfig();
        neutralsConfig.GroupType = EnemyGroupType.AnimalPassiveHard;
        neutralsConfig.PathType = ECombatPathType.Bush;
        neutralsConfig.PathReversed = FGRandom.GetRandomBool();
        neutralsConfig.InitialDelay = FGRandom.GetRandomFloat(15, 45);
        neutralsConfig.SpawnDelay = FGRandom.GetRandomFloat(30, 60);
        neutralsConfig.TotalGroupsToSpawn = 0;
        neutralsConfig.EnemyLevel = 1;
        CreateSpawner(neutralsConfig);
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {

        // Only player-controllable units entering the "Lower" collider set off the ambush.
        if (entity.IsPlayerControllable && collider == "Lower")
        {
            // The ambush fires once: 10 waves of 2 swordsmen on Road1, one every 40 s; one group
            // of 2 archers on Road1; and swordsmen on reversed Road2 after 5 s.
            if (m_ambushID01 == -1 &&
                m_ambushID02==-1)
            {
                //spawn ambush on road 1
                m_ambushID01 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    EnemyNumber = 2,
                    SpawnDelay = 40.0f,
                    TotalGroupsToSpawn = 10,
                });

                m_ambushID02 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "ArchersBasic",
                    PathName = "Road1",
                    EnemyNumber = 2,
                    TotalGroupsToSpawn = 1
                });

                //spawn ambush on road 2
                CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road2",
                    InitialDelay = 5f,
                    PathReversed = true
                });
            }
        }
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        base.OnGroupDestroyed(spawnerID, fledMembers);
       
    }
}
