/*
 * Runs a camp-assault mission in two phases. OnMissionSetup places towers, barricades, six tents
 * and sentry or patrol spawners whose strength depends on difficulty, and it puts the key tent
 * (my_Tent05) on one of three spots chosen by difficulty. OnEntityDestroyed drives the rest of the
 * mission. Destroying the key tent sets my_check4, deploys a chest on that same spot, starts
 * reinforcement spawners and refreshes the HUD objective, and destroying the chest afterwards
 * completes the mission. Each other tent releases one group at its own position the first time it
 * falls, guarded by the m_Patrol fields, which OnGroupDestroyed later moves from a spawner ID to
 * -10.
 */
using UnityEngine;

public class DynamicMissionBreachTheCamp : KillEnemiesMission
{
    /// <summary>
    /// Tent fields hold the CombatEntity returned by DeployEnemy. Tents 01 to 04 and 06 are set
    /// back to null when they are destroyed, so their handlers in OnEntityDestroyed cannot match a
    /// second time.
    /// </summary>
    CombatEntity my_Tent01;
    CombatEntity my_Tent02;
    CombatEntity my_Tent03;
    CombatEntity my_Tent04;
    CombatEntity my_Tent05;
    /// <summary>
    /// The key tent is the only tent whose destruction advances the mission. It is never set to
    /// null, so my_check4 is what keeps its handler from running twice.
    /// </summary>
    CombatEntity my_Tent06;
    /// <summary>
    /// Assigned only in the key-tent handler, so it stays null for the whole first phase.
    /// </summary>
    CombatEntity my_Chest;
    /// <summary>
    /// Phase flag: false while the key tent stands and true once it is destroyed. It selects the
    /// objective text and gates the chest check.
    /// </summary>
    bool my_check4 = false;
    /// <summary>
    /// Three candidate spots for the key tent and, later, the chest. Easy uses my_Loc01, Medium
    /// uses my_Loc02, and any other difficulty uses my_Loc03, in both setup and the chest
    /// deployment.
    /// </summary>
    string my_Loc03 = "_DM87_ObjectLarge5";
    string my_Loc02 = "_DM87_ObjectLarge13";
    string my_Loc01 = "_DM87_ObjectLarge11";
    /// <summary>
    /// Each tent location name is used twice: as the deploy spot for its tent and as the PathName
    /// of the group spawned when that tent is destroyed. There is no my_TentLoc05 because tent 05
    /// uses the my_Loc fields instead.
    /// </summary>
    string my_TentLoc01 = "_DM87_ObjectLarge7";
    string my_TentLoc02 = "_DM87_ObjectLarge8";
    string my_TentLoc03 = "_DM87_ObjectLarge9";
    string my_TentLoc04 = "_DM87_ObjectLarge12";
    string my_TentLoc06 = "_DM87_ObjectLarge14";

    /// <summary>
    /// Per-tent spawn state. -1 means the tent's group has not spawned, a spawner ID means it is
    /// out, and -10 means OnGroupDestroyed saw that group destroyed. Only -1 lets a tent handler
    /// spawn. m_Patrol4 pairs with my_Tent04 and m_Patrol5 with my_Tent06, and the others pair by
    /// number.
    /// </summary>
    private int m_Patrol1 = -1;
    private int m_Patrol2 = -1;
    private int m_Patrol3 = -1;
    private int m_Patrol4 = -1;
    private int m_Patrol5 = -1;

    /// <summary>
    /// Picks the text from my_check4: the breach objective before the key tent falls and the
    /// destroy-chest objective after it. OnEntityDestroyed sets the flag before calling this
    /// method, so the HUD receives the new text.
    /// </summary>
    protected override string GetMissionObjectivesDescription()
    {
        if (my_check4 == false)
        {
            return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_BREACH_THE_CAMP_OBJECTIVE");
        }
        return StringLocalisation.Localise("STRING_DESTROY_CHEST");

    }

    /// <summary>
    /// Fixed kill target of 1000 for the medium setting. Completion in this class comes instead
    /// from TriggerMissionComplete when the chest is destroyed.
    /// </summary>
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 1000;
    }

    /// <summary>
    /// Returns the same phase-dependent strings as GetMissionObjectivesDescription, so both
    /// displays switch together when my_check4 changes.
    /// </summary>
    protected override string GetAreaProgress()
    {
        if (my_check4 == false)
        {
            return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_BREACH_THE_CAMP_OBJECTIVE");
        }
        return StringLocalisation.Localise("STRING_DESTROY_CHEST");
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Difficulty chooses the key tent spot, the tower grades and the sentry and patrol
        // spawners. Everything after this if/else chain is deployed on every difficulty.
        if (GetMissionDifficulty() == (int)MissionDifficulty.Easy)
        {
            // Storing the returned entity is what lets OnEntityDestroyed recognise the key tent.
            // The three tower deploys that follow are not stored and play no part in the phase
            // logic.
            my_Tent05 = DeployEnemy("Tent", my_Loc01, false, GetMission().GetEnemyLevel());
            DeployEnemy("ArcheryTowerEasy", "_DM87_ObjectLarge6", false, GetMission().GetEnemyLevel());
            DeployEnemy("ArcheryTowerEasy", "_DM87_ObjectLarge2", false, GetMission().GetEnemyLevel());
            DeployEnemy("ArcheryTowerEasy", "_DM87_ObjectLarge3B", false, GetMission().GetEnemyLevel());

            // Easy runs four spawners with EnemyNumber 1 each, on Sentry7, Patrol1, Sentry12 and
            // Sentry10.
            CreateSpawner(new SpawnConfig()
            {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "_DM87_Sentry7",
                EnemyNumber = 1,
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig()
            {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "_DM87_Patrol1",
                EnemyNumber = 1,
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig()
            {
                EnemyGroupBaseName = "SwordsmenWithLeader",
                PathName = "_DM87_Sentry12",
                EnemyNumber = 1,
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig()
            {
                EnemyGroupBaseName = "SwordsmenWithLeader",
                PathName = "_DM87_Sentry10",
                EnemyNumber = 1,
                IsRunning = true
            });

        }
        else if (GetMissionDifficulty() == (int)MissionDifficulty.Medium)
        {
            // The Medium key tent goes to my_Loc02. One tower is easy grade and two are medium
            // grade.
            my_Tent05 = DeployEnemy("Tent", my_Loc02, false, GetMission().GetEnemyLevel());
            DeployEnemy("ArcheryTowerEasy", "_DM87_ObjectLarge6", false, GetMission().GetEnemyLevel());
            DeployEnemy("ArcheryTowerMedium", "_DM87_ObjectLarge2", false, GetMission().GetEnemyLevel());
            DeployEnemy("ArcheryTowerMedium", "_DM87_ObjectLarge3B", false, GetMission().GetEnemyLevel());

            // Medium drops the Sentry10 spawner, adds Sentry11 and Sentry9, and raises Sentry7 and
            // Sentry12 to EnemyNumber 2.
            CreateSpawner(new SpawnConfig()
            {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "_DM87_Sentry7",
                EnemyNumber = 2,
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig()
            {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "_DM87_Patrol1",
                EnemyNumber = 1,
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig()
            {
                EnemyGroupBaseName = "SwordsmenWithLeader",
                PathName = "_DM87_Sentry12",
                EnemyNumber = 2,
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig()
            {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "_DM87_Sentry11",
                EnemyNumber = 1,
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig()
            {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "_DM87_Sentry9",
                EnemyNumber = 1,
                IsRunning = true
            });
        }
        else
        {
            // Any difficulty other than Easy or Medium lands here. The key tent goes to my_Loc03
            // and all three towers are medium grade.
            my_Tent05 = DeployEnemy("Tent", my_Loc03, false, GetMission().GetEnemyLevel());
            DeployEnemy("ArcheryTowerMedium", "_DM87_ObjectLarge6", false, GetMission().GetEnemyLevel());
            DeployEnemy("ArcheryTowerMedium", "_DM87_ObjectLarge2", false, GetMission().GetEnemyLevel());
            DeployEnemy("ArcheryTowerMedium", "_DM87_ObjectLarge3B", false, GetMission().GetEnemyLevel());

            // This branch swaps the Sentry7 archers for HeavyWithArchers at EnemyNumber 2 and runs
            // six spawners. Sentry12 drops back to EnemyNumber 1.
            CreateSpawner(new SpawnConfig()
            {
                EnemyGroupBaseName = "HeavyWithArchers",
                PathName = "_DM87_Sentry7",
                EnemyNumber = 2,
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig()
            {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "_DM87_Patrol1",
                EnemyNumber = 1,
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig()
            {
                EnemyGroupBaseName = "SwordsmenWithLeader",
                PathName = "_DM87_Sentry12",
                EnemyNumber = 1,
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig()
            {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "_DM87_Sentry11",
                EnemyNumber = 1,
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig()
            {
                EnemyGroupBaseName = "SwordsmenWithLeader",
                PathName = "_DM87_Sentry10",
                EnemyNumber = 1,
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig()
            {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "_DM87_Sentry9",
                EnemyNumber = 1,
                IsRunning = true
            });
        }

        // The barricades, the five other tents, the campfire obstacle and the conditional health
        // box below are the same on every difficulty.
        DeployEnemy("ObstacleBarricade", "_DM87_ObjectLarge1", false, GetMission().GetEnemyLevel());
        DeployEnemy("ObstacleBarricade", "_DM87_ObjectLarge4", false, GetMission().GetEnemyLevel());

        // Tents 01 to 04 and 06 are stored so OnEntityDestroyed can match them. Each one releases
        // its own group at its own location when it falls.
        my_Tent01 = DeployEnemy("Tent", my_TentLoc01, false, GetMission().GetEnemyLevel());
        my_Tent02 = DeployEnemy("Tent", my_TentLoc02, false, GetMission().GetEnemyLevel());
        my_Tent03 = DeployEnemy("Tent", my_TentLoc03, false, GetMission().GetEnemyLevel());
        my_Tent04 = DeployEnemy("Tent", my_TentLoc04, false, GetMission().GetEnemyLevel());
        my_Tent06 = DeployEnemy("Tent", my_TentLoc06, false, GetMission().GetEnemyLevel());

        // The campfire goes through SpawnNavmeshObstacle with the combat loader's prefab rather
        // than through DeployEnemy, and no reference to it is kept.
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "_DM87_ObjectLarge10", 1);

        // The health box is deployed only when TurkInMission() returns false.
        if (TurkInMission() == false)
        {
            // Spawning health box.
            DeployEnemy(new EnemyConfig()
            {
                CharID = "HealthBox",
                PathName = "ObjectSmall4"
            });
        }
    }

    /// <summary>
    /// After the base handler runs, sets to -10 any m_Patrol field whose value equals the destroyed
    /// spawner's ID. For example, tent 03 falls and m_Patrol3 becomes the ID returned by
    /// CreateSpawner, say 7. When group 7 is destroyed, m_Patrol3 becomes -10, which still fails
    /// the == -1 guard, so that tent's group is never spawned again.
    /// </summary>
    public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
    {
        base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);

        if (spawnerID == m_Patrol1)
        {
            m_Patrol1 = -10;
        }
        if (spawnerID == m_Patrol2)
        {
            m_Patrol2 = -10;
        }
        if (spawnerID == m_Patrol3)
        {
            m_Patrol3 = -10;
        }
        if (spawnerID == m_Patrol4)
        {
            m_Patrol4 = -10;
        }
        if (spawnerID == m_Patrol5)
        {
            m_Patrol5 = -10;
        }
    }
    /// <summary>
    /// Tests each destroyed entity against the stored references in this order: key tent, chest,
    /// then tents 04, 06, 03, 02 and 01. The tests are separate if statements rather than an else
    /// chain, so each one is evaluated on every call.
    /// </summary>
    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // The my_check4 == false test makes the phase change happen once, because my_Tent05 itself
        // is never cleared.
        if (my_Tent05 == entity && my_check4 == false)
        {
            SetAllPlayerGroupsVisible(true);

            // Each difficulty check deploys the chest on the spot its key tent used (Easy
            // my_Loc01, Medium my_Loc02, Hard my_Loc03). The chest uses a fixed EnemyLevel of 20
            // instead of the mission's enemy level, and its Defense bonus grows with difficulty:
            // 0.34, 0.36, then 0.38.
            if (GetMissionDifficulty() == (int)MissionDifficulty.Easy)
            {
                my_Chest = DeployEnemy(new EnemyConfig() { CharID = "WoodChest", EnemyLevel = 20, PathName = my_Loc01, Alliance = CombatAlliance.Enemy });
                my_Chest.CurrentData.AddStatBonus(StatType.Defense, 0.34f);

                // Easy reinforcements all come along Bush2, staggered by InitialDelay 0, 10, 20
                // and 30. The alchemist spawner sets TotalGroupsToSpawn to 1 and, unlike the other
                // three, does not set IsRunning.
                CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "ArchersWithEscort",
                    PathName = "Bush2",
                    PathReversed = true,
                    EnemyNumber = 3,
                    InitialDelay = 0,
                    IsRunning = true
                });

                CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "SwordsmenWithLeader",
                    PathName = "Bush2",
                    EnemyNumber = 2,
                    InitialDelay = 10,
                    IsRunning = true
                });

                CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "ArchersWithEscort",
                    PathName = "Bush2",
                    PathReversed = true,
                    EnemyNumber = 2,
                    InitialDelay = 20,
                    IsRunning = true
                });

                CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "AlchemistsWithLeader",
                    PathName = "Bush2",
                    PathReversed = true,
                    InitialDelay = 30,
                    EnemyNumber = 1,
                    TotalGroupsToSpawn = 1,
                });
            }

            if (GetMissionDifficulty() == (int)MissionDifficulty.Medium)
            {
                my_Chest = DeployEnemy(new EnemyConfig() { CharID = "WoodChest", EnemyLevel = 20, PathName = my_Loc02, Alliance = CombatAlliance.Enemy });
                my_Chest.CurrentData.AddStatBonus(StatType.Defense, 0.36f);

                // Medium and Hard send reinforcements along Road2 instead of Bush2. Hard uses
                // shorter delays (8, 14, 20 and 25 against Medium's 10, 16, 20 and 30) and five
                // ArchersWithEscort groups on this first spawner instead of four.
                CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "ArchersWithEscort",
                    PathName = "Road2",
                    EnemyNumber = 4,
                    InitialDelay = 20,
                    IsRunning = true
                });

                CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "SwordsmenWithLeader",
                    PathName = "Road2",
                    EnemyNumber = 2,
                    InitialDelay = 10,
                    IsRunning = true
                });

                CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "ArchersWithEscort",
                    PathName = "Road2",
                    PathReversed = true,
                    EnemyNumber = 2,
                    InitialDelay = 16,
                    IsRunning = true
                });

                CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "AlchemistsWithLeader",
                    PathName = "Road2",
                    PathReversed = false,
                    InitialDelay = 30,
                    EnemyNumber = 1,
                    TotalGroupsToSpawn = 1,
                });
            }
            if (GetMissionDifficulty() == (int)MissionDifficulty.Hard)
            {
                my_Chest = DeployEnemy(new EnemyConfig() { CharID = "WoodChest", EnemyLevel = 20, PathName = my_Loc03, Alliance = CombatAlliance.Enemy });
                my_Chest.CurrentData.AddStatBonus(StatType.Defense, 0.38f);

                CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "ArchersWithEscort",
                    PathName = "Road2",
                    EnemyNumber = 5,
                    InitialDelay = 20,
                    IsRunning = true
                });

                CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "SwordsmenWithLeader",
                    PathName = "Road2",
                    EnemyNumber = 2,
                    InitialDelay = 8,
                    IsRunning = true
                });

                CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "ArchersWithEscort",
                    PathName = "Road2",
                    PathReversed = true,
                    EnemyNumber = 2,
                    InitialDelay = 14,
                    IsRunning = true
                });

                CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "AlchemistsWithLeader",
                    PathName = "Road2",
                    PathReversed = false,
                    InitialDelay = 25,
                    EnemyNumber = 1,
                    TotalGroupsToSpawn = 1,
                });
            }

            if (null != my_Tent01)
            {
            }
            if (null != my_Tent02)
            {
            }
            // If tent 03 is still standing when the key tent falls, one AlchemistsWithEscort group
            // spawns on its path. This spawner's ID is not stored in m_Patrol3, so tent 03's own
            // handler can still release its group later.
            if (null != my_Tent03)
            {
                CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "AlchemistsWithEscort",
                    PathName = my_TentLoc03,
                    EnemyNumber = 1,
                    InitialDelay = 0,
                    IsRunning = false
                });
            }
            if (null != my_Tent04)
            {
            }
            if (null != my_Tent06)
            {
            }

            // When the tent dies, spawn the chest.

            my_check4 = true;

            // Called after my_check4 is set, so GetMissionObjectivesDescription already returns
            // the destroy-chest text.
            PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), 1, 1);
        }
        // When the key-tent block runs, the entity is the tent rather than the chest, so
        // completion needs a later call in which the chest itself is the destroyed entity.
        if (my_Chest == entity && my_check4 == true)
        {
            TriggerMissionComplete();
        }
        // Each tent handler checks that the entity is its tent and that its m_Patrol field is
        // still -1. It then clears the tent reference and stores the new spawner ID, so the block
        // cannot run again.
        if (my_Tent04 == entity && m_Patrol4 == -1)
        {
            my_Tent04 = null;

            // Tent 04 releases the same single AlchemistsWithLeader group on every difficulty,
            // with TotalGroupsToSpawn set to 1.
            if (GetMissionDifficulty() == (int)MissionDifficulty.Easy)
            {
                m_Patrol4 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "AlchemistsWithLeader",
                    PathName = my_TentLoc04,
                    PathReversed = false,
                    InitialDelay = 0,
                    EnemyNumber = 1,
                    TotalGroupsToSpawn = 1
                });
            }
            if (GetMissionDifficulty() == (int)MissionDifficulty.Medium)
            {
                m_Patrol4 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "AlchemistsWithLeader",
                    PathName = my_TentLoc04,
                    PathReversed = false,
                    InitialDelay = 0,
                    EnemyNumber = 1,
                    TotalGroupsToSpawn = 1
                });
            }
            if (GetMissionDifficulty() == (int)MissionDifficulty.Hard)
            {
                m_Patrol4 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "AlchemistsWithLeader",
                    PathName = my_TentLoc04,
                    PathReversed = false,
                    InitialDelay = 0,
                    EnemyNumber = 1,
                    TotalGroupsToSpawn = 1
                });
            }
        }

        if (my_Tent06 == entity && m_Patrol5 == -1)
        {
            my_Tent06 = null;

            // Tent 06 releases SwordsmenWithLeader with EnemyNumber 2 on Easy and Medium and 3 on
            // Hard, all created with IsRunning false.
            if (GetMissionDifficulty() == (int)MissionDifficulty.Easy)
            {
                m_Patrol5 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "SwordsmenWithLeader",
                    PathName = my_TentLoc06,
                    EnemyNumber = 2,
                    InitialDelay = 0,
                    IsRunning = false
                });
            }
            if (GetMissionDifficulty() == (int)MissionDifficulty.Medium)
            {
                m_Patrol5 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "SwordsmenWithLeader",
                    PathName = my_TentLoc06,
                    EnemyNumber = 2,
                    InitialDelay = 0,
                    IsRunning = false
                });
            }
            if (GetMissionDifficulty() == (int)MissionDifficulty.Hard)
            {
                m_Patrol5 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "SwordsmenWithLeader",
                    PathName = my_TentLoc06,
                    EnemyNumber = 3,
                    InitialDelay = 0,
                    IsRunning = false
                });
            }
        }

        if (my_Tent03 == entity && m_Patrol3 == -1)
        {
            my_Tent03 = null;

            // Tent 03 releases AlchemistsWithEscort with EnemyNumber 1 on Easy and 2 on Medium and
            // Hard.
            if (GetMissionDifficulty() == (int)MissionDifficulty.Easy)
            {
                m_Patrol3 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "AlchemistsWithEscort",
                    PathName = my_TentLoc03,
                    EnemyNumber = 1,
                    InitialDelay = 0,
                    IsRunning = false
                });
            }
            if (GetMissionDifficulty() == (int)MissionDifficulty.Medium)
            {
                m_Patrol3 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "AlchemistsWithEscort",
                    PathName = my_TentLoc03,
                    EnemyNumber = 2,
                    InitialDelay = 0,
                    IsRunning = false
                });
            }
            if (GetMissionDifficulty() == (int)MissionDifficulty.Hard)
            {
                m_Patrol3 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "AlchemistsWithEscort",
                    PathName = my_TentLoc03,
                    EnemyNumber = 2,
                    InitialDelay = 0,
                    IsRunning = false
                });
            }
        }

        if (my_Tent02 == entity && m_Patrol2 == -1)
        {
            my_Tent02 = null;

            // Tent 02 uses the same group and counts as tent 03: 1, 2, 2.
            if (GetMissionDifficulty() == (int)MissionDifficulty.Easy)
            {
                m_Patrol2 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "AlchemistsWithEscort",
                    PathName = my_TentLoc02,
                    EnemyNumber = 1,
                    InitialDelay = 0,
                    IsRunning = false
                });
            }
            if (GetMissionDifficulty() == (int)MissionDifficulty.Medium)
            {
                m_Patrol2 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "AlchemistsWithEscort",
                    PathName = my_TentLoc02,
                    EnemyNumber = 2,
                    InitialDelay = 0,
                    IsRunning = false
                });
            }
            if (GetMissionDifficulty() == (int)MissionDifficulty.Hard)
            {
                m_Patrol2 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "AlchemistsWithEscort",
                    PathName = my_TentLoc02,
                    EnemyNumber = 2,
                    InitialDelay = 0,
                    IsRunning = false
                });
            }
        }

        if (my_Tent01 == entity && m_Patrol1 == -1)
        {
            my_Tent01 = null;

            // Tent 01 releases HeavySwordsmenWithLeader with EnemyNumber 2 on Easy and Medium and
            // 3 on Hard.
            if (GetMissionDifficulty() == (int)MissionDifficulty.Easy)
            {
                m_Patrol1 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "HeavySwordsmenWithLeader",
                    PathName = my_TentLoc01,
                    EnemyNumber = 2,
                    InitialDelay = 0,
                    IsRunning = false
                });
            }
            if (GetMissionDifficulty() == (int)MissionDifficulty.Medium)
            {
                m_Patrol1 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "HeavySwordsmenWithLeader",
                    PathName = my_TentLoc01,
                    EnemyNumber = 2,
                    InitialDelay = 0,
                    IsRunning = false
                });
            }
            if (GetMissionDifficulty() == (int)MissionDifficulty.Hard)
            {
                m_Patrol1 = CreateSpawner(new SpawnConfig()
                {
                    EnemyGroupBaseName = "HeavySwordsmenWithLeader",
                    PathName = my_TentLoc01,
                    EnemyNumber = 3,
                    InitialDelay = 0,
                    IsRunning = false
                });
            }
        }
    }
}
