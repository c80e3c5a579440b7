/// <summary>
/// Runs a kill-enemies mission built around a caged ally. Setup places a cell obstacle on the
/// ObjectLarge6 path with a map marker, then a campfire obstacle, single-enemy sentry and patrol
/// spawners chosen by difficulty, and two ambient animal spawners. Each Update copies the kill
/// count into m_enemiesKilled for the progress text. As kills reach 2, 4, 7, 10 and 12, it also
/// advances my_Sequence one step at a time to launch reinforcement waves along the Road paths. When
/// the cage is the last dead member of a destroyed group, OnGroupDestroyed deploys an allied croc
/// on the cage's path once, boosts its health by difficulty, sends it along Road1v, makes the
/// player groups visible and removes the marker. If that croc is later destroyed, OnEntityDestroyed
/// hides the player groups again.
/// </summary>
public class DynamicMissionFeedTheCrocs : KillEnemiesMission {
    /// <summary>
    /// Allied croc released from the cage. It stays null until the release, and OnGroupDestroyed
    /// requires it to be null before releasing, so a second croc is never deployed while one is
    /// held here.
    /// </summary>
    CombatEntity my_CrocID01;
    /// <summary>
    /// Cage entity deployed in OnMissionSetup. OnGroupDestroyed compares each group's last dead
    /// entity against it to detect the release.
    /// </summary>
    CombatEntity my_CageID01;
    /// <summary>
    /// Cleared the moment the croc is released, so later group deaths never re-enter the release
    /// block.
    /// </summary>
    bool my_Loot01 = true;
    /// <summary>
    /// Single path name used both to place the cage and to locate its marker at the path's first
    /// node.
    /// </summary>
    string my_cageloc = "ObjectLarge6";
    /// <summary>
    /// Marker handle kept only so OnGroupDestroyed can remove it once the cage is broken.
    /// </summary>
    UnityEngine.GameObject meatMarker01;
    /// <summary>
    /// Wave stage counter: -1 before any wave, then 0 to 4 as each kill threshold in Update is
    /// passed. Each check also requires the previous stage, so the waves launch in order and each
    /// launches only once.
    /// </summary>
    int my_Sequence = -1;

    /// <summary>
    /// Cached copy of NumberOfEnemiesKilled, refreshed at the start of every Update and read by
    /// GetAreaProgress. It holds -1 until the first Update runs.
    /// </summary>
    int m_enemiesKilled = -1;

    /// <summary>
    /// Kill target returned for medium difficulty.
    /// </summary>
    protected override int SetMediumDifficultyNumEnemiesToKill ()
    {
        return 20;
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective ()
    {
        // Custom secondary objective; its text comes from the localised string returned by
        // GetSecondaryObjectiveString.
        return ScriptableMission.SecondaryObjType.Custom;
    }

    public override string GetSecondaryObjectiveString ()
    {
        return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_FEED_THE_CROCS_OBJECTIVE");
    }
	// Use this for initialization
	protected override void OnMissionSetup () {
        // Base setup runs before this mission deploys or marks anything of its own.
        base.OnMissionSetup();
        
        // The cage is deployed on my_cageloc at the mission's enemy level, and the entity is kept
        // so its death can be recognised later.
        my_CageID01 = DeployEnemy("ObstacleCell", my_cageloc, false, GetMission().GetEnemyLevel());
        // The marker is placed at node 0 of the same path the cage uses, so it shows where the
        // cage stands.
        meatMarker01 = AddMarker(null, StringLocalisation.Localise("STRING_MISSION_DYNAMIC_FEED_THE_CROCS_MARKER"), m_currentPage.GetPathByName(my_cageloc).GetNode(0).pos, ObjectiveType.Cell, true);

        // Campfire obstacle added to the navmesh, independent of difficulty.
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

        // Each difficulty branch creates posts of one enemy and one group at the mission enemy
        // level. In every branch, the Sentry5 swordsman is the only post without IsRunning set.
        if (GetMissionDifficulty() == 1)
        {

            // Difficulty 1 has seven posts: swordsmen at Sentry5, Patrol1 and Sentry10, archers at
            // Sentry6, Sentry7 and Patrol1r, and an alchemist at Sentry8.
            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Sentry5",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel()
            });

            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Sentry6",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Sentry7",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Patrol1",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });
            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "AlchemistBasic",
                PathName = "Sentry8",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Patrol1r",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });
            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Sentry10",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });


        }else if (GetMissionDifficulty() == 2)
        {

            // Difficulty 2 also has seven posts, but the alchemist moves to Sentry7 and a
            // swordsman takes Sentry8, giving one archer fewer and one swordsman more than
            // difficulty 1.
            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Sentry5",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel()
            });

            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Sentry6",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "AlchemistBasic",
                PathName = "Sentry7",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Patrol1",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });
            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Sentry8",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Patrol1r",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });
            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Sentry10",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });



        }
        else
        {


            // Any other difficulty uses the difficulty-1 layout plus a swordsman at Sentry9, for
            // eight posts in all.
            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Sentry5",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel()
            });

            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Sentry6",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Sentry7",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Patrol1",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });
            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "AlchemistBasic",
                PathName = "Sentry8",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });

            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Patrol1r",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });
            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Sentry9",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });
            CreateSpawner(new SpawnConfig {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Sentry10",
                InitialDelay = 0,
                EnemyNumber = 1,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel(),
                IsRunning = true
            });
        }

        // Ambient passive animals on Bush paths, with direction picked at random. The first group
        // comes after 15 to 45 seconds and later groups after 30 to 60 seconds; both delays are
        // drawn once here, and the level is fixed at 1 regardless of the mission's enemy level.
        CreateSpawner(new SpawnConfig {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15.0f, 45.0f),
            SpawnDelay = FGRandom.GetRandomFloat(30.0f, 60.0f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });

        // Hard passive animals use the same pattern, with their delays and direction drawn
        // independently of the spawner above.
        CreateSpawner(new SpawnConfig {
            GroupType = EnemyGroupType.AnimalPassiveHard,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15.0f, 45.0f),
            SpawnDelay = FGRandom.GetRandomFloat(30.0f, 60.0f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });
    }


    protected override string GetAreaProgress ()
    {
        // The label is followed by cached kills over target; for example, 5 kills of 20 yields the
        // label then ": 5/20".
        return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", m_enemiesKilled, NumberOfEnemiesToKill);
    }

    /// <summary>
    /// Refreshes the kill cache and checks the wave thresholds. Because each threshold check only
    /// needs the stage set by the one before it, one call can launch several waves: with
    /// my_Sequence at -1 and 7 kills, stages 0, 1 and 2 all fire in the same call.
    /// </summary>
    public void Update()
    {
        m_enemiesKilled = NumberOfEnemiesKilled;
        // Difficulty 1 waves are 3 swordsmen on Road1, 2 archers on Road2, 2 swordsmen on Road3,
        // then 4 swordsmen on Road1, each as a single group.
        if (GetMissionDifficulty() == 1)
        {
            if (NumberOfEnemiesKilled >= 2 && my_Sequence == -1)
            {
                my_Sequence = 0;
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    InitialDelay = 0,
                    EnemyNumber = 3,
                    TotalGroupsToSpawn = 1,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    IsRunning = true
                });
            }
            if (NumberOfEnemiesKilled >= 4 && my_Sequence == 0)
            {
                my_Sequence = 1;
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersBasic",
                    PathName = "Road2",
                    InitialDelay = 0,
                    EnemyNumber = 2,
                    TotalGroupsToSpawn = 1,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    IsRunning = true
                });
            }
            if (NumberOfEnemiesKilled >= 7 && my_Sequence == 1)
            {
                my_Sequence = 2;
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road3",
                    InitialDelay = 0,
                    EnemyNumber = 2,
                    TotalGroupsToSpawn = 1,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    IsRunning = true
                });
            }
            if (NumberOfEnemiesKilled >= 10 && my_Sequence == 2)
            {
                my_Sequence = 3;
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    InitialDelay = 0,
                    EnemyNumber = 4,
                    TotalGroupsToSpawn = 1,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    IsRunning = true
                });
            }
            // The last stage switches to two spawners with TotalGroupsToSpawn 0 and spawn delays
            // of 25 and 15 seconds, and sets no EnemyLevel, unlike the earlier waves.
            if (NumberOfEnemiesKilled >= 12 && my_Sequence == 3)
            {
                my_Sequence = 4;

                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersWithLeader",
                    PathName = "Road1",
                    PathReversed = false,
                    EnemyNumber = 3,
                    InitialDelay = 0,
                    TotalGroupsToSpawn = 0,
                    SpawnDelay = 25.0f
                });
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road2",
                    PathReversed = false,
                    EnemyNumber = 4,
                    InitialDelay = 0,
                    TotalGroupsToSpawn = 0,
                    SpawnDelay = 15.0f
                });

            }
        }

        // Difficulty 2 waves are 3 swordsmen on Road1, 2 archers on Road2, a lone alchemist on
        // Road3, then 3 archers with a leader on Road1.
        if (GetMissionDifficulty() == 2)
        {

            if (NumberOfEnemiesKilled >= 2 && my_Sequence == -1)
            {
                my_Sequence = 0;
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    InitialDelay = 0,
                    EnemyNumber = 3,
                    TotalGroupsToSpawn = 1,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    IsRunning = true
                });
            }
            if (NumberOfEnemiesKilled >= 4 && my_Sequence == 0)
            {
                my_Sequence = 1;
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersBasic",
                    PathName = "Road2",
                    InitialDelay = 0,
                    EnemyNumber = 2,
                    TotalGroupsToSpawn = 1,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    IsRunning = true
                });
            }
            if (NumberOfEnemiesKilled >= 7 && my_Sequence == 1)
            {
                my_Sequence = 2;
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "AlchemistBasic",
                    PathName = "Road3",
                    InitialDelay = 0,
                    EnemyNumber = 1,
                    TotalGroupsToSpawn = 1,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    IsRunning = true
                });

            }
            if (NumberOfEnemiesKilled >= 10 && my_Sequence == 2)
            {
                my_Sequence = 3;
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersWithLeader",
                    PathName = "Road1",
                    InitialDelay = 0,
                    EnemyNumber = 3,
                    TotalGroupsToSpawn = 1,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    IsRunning = true
                });
            }
            // At 12 kills, both final spawners here send swordsmen in fours, on Road1 every 25
            // seconds and on Road2 every 15 seconds.
            if (NumberOfEnemiesKilled >= 12 && my_Sequence == 3)
            {
                my_Sequence = 4;

                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    PathReversed = false,
                    EnemyNumber = 4,
                    InitialDelay = 0,
                    TotalGroupsToSpawn = 0,
                    SpawnDelay = 25.0f
                });
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road2",
                    PathReversed = false,
                    EnemyNumber = 4,
                    InitialDelay = 0,
                    TotalGroupsToSpawn = 0,
                    SpawnDelay = 15.0f
                });

            }

        }
        else
        {
            // These waves are 3 swordsmen on Road1, 3 on Road2, 2 alchemists on Road3, then 3
            // swordsmen on Road1, reusing my_Sequence for stage tracking.
            if (NumberOfEnemiesKilled >= 2 && my_Sequence == -1)
            {
                my_Sequence = 0;
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    InitialDelay = 0,
                    EnemyNumber = 3,
                    TotalGroupsToSpawn = 1,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    IsRunning = true
                });
            }
            if (NumberOfEnemiesKilled >= 4 && my_Sequence == 0)
            {
                my_Sequence = 1;
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road2",
                    InitialDelay = 0,
                    EnemyNumber = 3,
                    TotalGroupsToSpawn = 1,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    IsRunning = true
                });
            }
            if (NumberOfEnemiesKilled >= 7 && my_Sequence == 1)
            {
                my_Sequence = 2;
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "AlchemistBasic",
                    PathName = "Road3",
                    InitialDelay = 0,
                    EnemyNumber = 2,
                    TotalGroupsToSpawn = 1,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    IsRunning = true
                });

            }
            if (NumberOfEnemiesKilled >= 10 && my_Sequence == 2)
            {
                my_Sequence = 3;
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    InitialDelay = 0,
                    EnemyNumber = 3,
                    TotalGroupsToSpawn = 1,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    IsRunning = true
                });
            }
            // The final stage pairs 2 archers with a leader on Road1 at a 25-second delay with 3
            // swordsmen on Road2 at a 15-second delay.
            if (NumberOfEnemiesKilled >= 12 && my_Sequence == 3)
            {
                my_Sequence = 4;

                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersWithLeader",
                    PathName = "Road1",
                    PathReversed = false,
                    EnemyNumber = 2,
                    InitialDelay = 0,
                    TotalGroupsToSpawn = 0,
                    SpawnDelay = 25.0f
                });
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road2",
                    PathReversed = false,
                    EnemyNumber = 3,
                    InitialDelay = 0,
                    TotalGroupsToSpawn = 0,
                    SpawnDelay = 15.0f
                });

            }
        }
    }


    /// <summary>
    /// Base handling runs first. Then, if the released croc is the entity destroyed, the visibility
    /// granted on release is withdrawn.
    /// </summary>
    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);
        if (entity == my_CrocID01)
        {
            SetAllPlayerGroupsVisible(false);
        }
    }

    /// <summary>
    /// Overrides without calling the base, so only the cage-release logic below reacts to a
    /// destroyed group.
    /// </summary>
    public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
    {
        // All three guards must hold: the cage was the group's last casualty, no croc exists yet,
        // and the release flag is still set.
        if (lastDeadEntity == my_CageID01 && my_CrocID01 == null && my_Loot01)
        {
            // The flag is cleared before deploying, so the block is never entered twice.
            my_Loot01 = false;
            // The croc spawns on the path the cage occupied, so it appears where the cage stood.
            string PathName = lastDeadEntity.Path.name;

            // Deployed as an ally, so it joins the player's side rather than the enemies.
            my_CrocID01 = DeployEnemy(new EnemyConfig
            {
                CharID = "AnimalCroc",
                PathName = PathName,
                Alliance = CombatAlliance.Ally

            });
            // The health bonus is a fraction of the croc's current health, read before the bonus
            // is added. At 100 health, difficulty 1 adds 50, difficulty 2 adds 100 and any other
            // difficulty adds 200.
            if (GetMissionDifficulty() == 1)
            {
                my_CrocID01.CurrentData.AddStatBonus(StatType.Health, my_CrocID01.CurrentData.GetStat(StatType.Health) * 0.5f);

            }
            else if (GetMissionDifficulty() == 2)
            {
                my_CrocID01.CurrentData.AddStatBonus(StatType.Health, my_CrocID01.CurrentData.GetStat(StatType.Health) * 1.0f);

            }
            else
            {
                my_CrocID01.CurrentData.AddStatBonus(StatType.Health, my_CrocID01.CurrentData.GetStat(StatType.Health) * 2.0f);
            }
            // Movement is enabled before the path order is given, then the croc is sent along
            // Road1v.
            my_CrocID01.AllowMovement(true);
            my_CrocID01.GoAndFollowPath(Page.GetPathByName("Road1v"), true, false);
            // The player groups are revealed together with the release; OnEntityDestroyed hides
            // them again if the croc dies.
            SetAllPlayerGroupsVisible(true);
            // The cell marker is removed because the cage it pointed to is gone.
            RemoveMarker(meatMarker01);
        }

    }

}
