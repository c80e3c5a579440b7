/*
 * Runs a defend mission around two allied ObstacleCell cages placed on two different ObjectLarge
 * paths, with extra health that scales with mission difficulty. OnMissionSetup builds both cages
 * and their markers, one food box, and two passive-animal spawners. Update then drives a timed
 * wave script through m_check: it starts the survival timer at the 20 mark and adds enemy spawners
 * at later marks. OnEntityDestroyed fails the mission as soon as either cage dies. Setup must run
 * before Update and OnEntityDestroyed, because both read m_cart and m_cart2.
 */
using System;
using UnityEngine;

public class DynamicMissionDefendObjectCages : DefendObjectMission
{
    /// <summary>
    /// This cage is created as the base class's defend object, and OnEntityDestroyed compares it by
    /// reference.
    /// </summary>
    private CombatEntity 		m_cart;
    /// <summary>
    /// Wave-script step: -1 until the 20 mark, then 0 through 7 as each timed block in Update
    /// fires; each block fires only once because it moves the step on.
    /// </summary>
    private int m_check = -1;
    /// <summary>
    /// Path suffixes: in setup they index ObjectLarge paths, then Update re-rolls them as Road or
    /// Bush indexes for the waves.
    /// </summary>
    private int m_i = 1;
    private int m_y = 1;
    private int m_level = 1;
    /// <summary>
    /// Spawner id stored when the first cage's loss is handled; -1 means that loss hasn't been
    /// handled yet, so it triggers failure at most once.
    /// </summary>
    private int my_AnimalID01 = -1;
    private CombatEntity m_cart2;
    /// <summary>
    /// Same handled-flag role as my_AnimalID01, but for the second cage.
    /// </summary>
    private int my_AnimalID02 = -1;

    public DynamicMissionDefendObjectCages()
    {

    }

    /// <summary>
    /// Returning false stops the base from adding its own marker; setup adds one marker per cage
    /// instead.
    /// </summary>
    protected override bool DoesAddMarker()
    {
        return false;
    }

    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CAGES_NAME");
    }

    /// <summary>
    /// Delay of 2 handed to the base class before mission completion.
    /// </summary>
    protected override float DelayMissionCompleteTime()
    {
        return 2f;
    }
    
    /// <summary>
    /// Survival length of 1 min 45 s given to the base class; Update calls StartSurvivalTimer at
    /// the 20 mark.
    /// </summary>
    protected override System.TimeSpan SetMediumDifficultySurvivalTime()
    {
        return new TimeSpan(0, 1, 45); //0 hours, 1 min, 45 secs.
    }

    protected override void OnMissionSetup()
    {
        //Call default OnMissionSetup for defend method
        base.OnMissionSetup();
        
        // Picks the two cages' ObjectLarge indexes; on a match they fall back to 3 and 5 so the
        // cages never share a path, e.g. rolls of 4 and 4 become 3 and 5.
        m_i = FGRandom.GetRandomInt(3, 5);
        m_y = FGRandom.GetRandomInt(3, 5);
        
        
        if (m_i == m_y)
        {
            m_i = 3;
            m_y = 5;
        }
        
        m_level = GetMission().GetEnemyLevel();
        
        m_cart = CreateDefendObject(new EnemyConfig
        {
            CharID = "ObstacleCell",
            EnemyLevel = m_level,
            Alliance = CombatAlliance.Ally,
            PathName = "ObjectLarge" + m_i
        });
        
        // The second cage comes from DeployEnemy, not CreateDefendObject, so only m_cart is the
        // defend object; the loss of either cage is caught in OnEntityDestroyed.
        m_cart2 = DeployEnemy(new EnemyConfig
           {
            CharID = "ObstacleCell",
            EnemyLevel = m_level,
            Alliance = CombatAlliance.Ally,
            PathName = "ObjectLarge" + m_y
        });
        
        AddMarker(m_cart, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.Cell, true);
        AddMarker(m_cart2, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.Cell, true);
        
        m_cart.AlwaysVisible = true;
        m_cart2.AlwaysVisible = true;
        
        //Stats
        if (GetMissionDifficulty() == 1)
        {
            // Difficulties 1, 2 and 3 add a health bonus of 4, 5 or 6 times the health read just
            // before; e.g. 300 health at difficulty 2 gets a 1500 bonus. Any other difficulty
            // value adds none.
            float cart = m_cart.CurrentData.GetStat(StatType.Health);
			m_cart.CurrentData.AddStatBonus (StatType.Health, cart * 4);
            float cart2 = m_cart2.CurrentData.GetStat(StatType.Health);
			m_cart2.CurrentData.AddStatBonus (StatType.Health, cart2 * 4);
        }
        if (GetMissionDifficulty() == 2)
        {
            float cart = m_cart.CurrentData.GetStat(StatType.Health);
			m_cart.CurrentData.AddStatBonus (StatType.Health, cart * 5);
            float cart2 = m_cart2.CurrentData.GetStat(StatType.Health);
			m_cart2.CurrentData.AddStatBonus (StatType.Health, cart2 * 5);
        }
        if (GetMissionDifficulty() == 3)
        {
            float cart = m_cart.CurrentData.GetStat(StatType.Health);
			m_cart.CurrentData.AddStatBonus (StatType.Health, cart * 6);
            float cart2 = m_cart2.CurrentData.GetStat(StatType.Health);
			m_cart2.CurrentData.AddStatBonus (StatType.Health, cart2 * 6);
        }
        //Stats
        
        DeployEnemy ("FoodBox", "ObjectSmall" + FGRandom.GetRandomInt(1, 5), false, GetMission().GetEnemyLevel());
        
        // Two passive animal spawners, one easy and one hard, on Bush paths with random direction
        // and random initial and repeat delays.
        CreateSpawner(new SpawnConfig
            {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
            SpawnDelay = FGRandom.GetRandomFloat (30f, 60f),
            TotalGroupsToSpawn = 0,
            EnemyLevel  = 1

        });
        
        CreateSpawner(new SpawnConfig
            {
            GroupType = EnemyGroupType.AnimalPassiveHard,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
            SpawnDelay = FGRandom.GetRandomFloat (30f, 60f),
            TotalGroupsToSpawn = 0,
            EnemyLevel  = 1

        });
    }
    
    //Our own kind of Update method, called every frame
    protected override void Update()
    {
        //Call the default Update method
        base.Update();
        // First step at the 20 mark: it starts the survival timer and queues three single groups
        // whose InitialDelay values stagger them after this call.
        if(m_missionTimer >= 20f && m_check == -1)
        {
            m_check = 0;
            StartSurvivalTimer();
            
            // Re-rolls both suffixes as Road/Bush indexes; there is no equality check here, so
            // both groups may use the same path.
            m_i = FGRandom.GetRandomInt(1, 3);
            m_y = FGRandom.GetRandomInt(1, 3);
            
            if(GetMissionDifficulty () == 1)
            {
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Road" + m_i,
                PathReversed = false,
                InitialDelay = 0f,
                EnemyNumber  = 2,
                TotalGroupsToSpawn = 1
            });
            
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Road" + m_y,
                PathReversed = true,
                InitialDelay = 12f,
                EnemyNumber  = 4,
                TotalGroupsToSpawn = 1
            });
            
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Road" + m_y,
                PathReversed = false,
                InitialDelay = 27f,
                EnemyNumber  = 2,
                TotalGroupsToSpawn = 1
            });
            }
            
            if(GetMissionDifficulty () == 2)
            {
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Road" + m_i,
                PathReversed = false,
                InitialDelay = 0f,
                EnemyNumber  = 3,
                TotalGroupsToSpawn = 1
            });
            
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Road" + m_y,
                PathReversed = true,
                InitialDelay = 13f,
                EnemyNumber  = 4,
                TotalGroupsToSpawn = 1
            });
            
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Road" + m_y,
                PathReversed = false,
                InitialDelay = 28f,
                EnemyNumber  = 3,
                TotalGroupsToSpawn = 1
            });
            }
            
            // At difficulty 3 the third group takes a Bush path instead of a Road.
            if(GetMissionDifficulty () == 3)
            {
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Road" + m_i,
                PathReversed = false,
                InitialDelay = 0f,
                EnemyNumber  = 3,
                TotalGroupsToSpawn = 1
            });
            
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Road" + m_y,
                PathReversed = true,
                InitialDelay = 14f,
                EnemyNumber  = 3,
                TotalGroupsToSpawn = 1
            });
            
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Bush" + m_y,
                PathReversed = false,
                InitialDelay = 29f,
                EnemyNumber  = 3,
                TotalGroupsToSpawn = 1
            });
            }
        }

        // The blocks below run in order within one call, so if the timer is already past several
        // marks, each block moves m_check on and the next one fires in the same frame.
        if(m_missionTimer >= 42f && m_check == 0)
        {
            m_check = 1;

            // Difficulties 1 and 2 send four enemies, difficulty 3 sends three; any other value
            // sends none but still advances the step.
            if(GetMissionDifficulty () == 1)
            {
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "SwordsmenWithLeader",
                PathName = "Road" + m_y,
                PathReversed = false,
                InitialDelay = 0f,
                EnemyNumber  = 4,
                TotalGroupsToSpawn = 1
            });
            }
            
            if(GetMissionDifficulty () == 2)
            {
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "SwordsmenWithLeader",
                PathName = "Road" + m_y,
                PathReversed = false,
                InitialDelay = 0f,
                EnemyNumber  = 4,
                TotalGroupsToSpawn = 1
            });
            }
            
            if(GetMissionDifficulty () == 3)
            {
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "SwordsmenWithLeader",
                PathName = "Road" + m_y,
                PathReversed = false,
                InitialDelay = 0f,
                EnemyNumber  = 3,
                TotalGroupsToSpawn = 1
            });
            }
        }
        
        // From this step on the groups no longer depend on difficulty.
        if(m_missionTimer >= 47f && m_check == 1)
        {
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Road" + m_i,
                PathReversed = true,
                InitialDelay = 0f,
                EnemyNumber  = 3,
                TotalGroupsToSpawn = 1
            });

            m_check = 2;
        }
        
        if(m_missionTimer >= 62f && m_check == 2)
        {
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Road" + m_i,
                PathReversed = false,
                InitialDelay = 0f,
                EnemyNumber  = 3,
                TotalGroupsToSpawn = 1
            });

            m_check = 3;
        }
        
        if(m_missionTimer >= 77f && m_check == 3)
        {
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Bush" + m_y,
                PathReversed = true,
                InitialDelay = 0f,
                EnemyNumber  = 3,
                TotalGroupsToSpawn = 1
            });

            m_check = 4;
        }

        // Steps 4, 5 and 6 share the 92 mark, so all three spawners are created in one call; no
        // block checks step 7, which ends the script.
        if(m_missionTimer >= 92f && m_check == 4)
        {
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Bush" + m_y,
                PathReversed = true,
                InitialDelay = 0f,
                EnemyNumber  = 3,
                TotalGroupsToSpawn = 1
            });

            m_check = 5;
        }
        
        if(m_missionTimer >= 92f && m_check == 5)
        {
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Road" + m_y,
                PathReversed = true,
                InitialDelay = 0f,
                EnemyNumber  = 3,
                TotalGroupsToSpawn = 1
            });

            m_check = 6;
        }
        
        if(m_missionTimer >= 92f && m_check == 6)
        {
            CreateSpawner(new SpawnConfig
                {
                EnemyGroupBaseName = "ArchersBasic",
                PathName = "Road" + m_y,
                PathReversed = true,
                InitialDelay = 0f,
                EnemyNumber  = 3,
                TotalGroupsToSpawn = 1
            });

            m_check = 7;
        }
    }
    
    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // && binds tighter than ||, so this reads: the destroyed entity is one of the two cages
        // and it is dead.
        if (m_cart == entity && entity.IsDead || m_cart2 == entity && entity.IsDead)
        {
            if(m_cart == entity && my_AnimalID01 == -1)
            {
                // Starts one more hard-animal spawner and stores its id as the handled flag, then
                // fails the mission.
                my_AnimalID01 = CreateSpawner(new SpawnConfig
                {
                    GroupType = EnemyGroupType.AnimalPassiveHard,
                    PathType = ECombatPathType.Bush,
                    PathReversed = FGRandom.GetRandomBool(),
                    InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
                    SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
                    TotalGroupsToSpawn = 0,
                    EnemyLevel = 1

                });
				TriggerMissionFailed ();
            }
            
            // Checked on its own, so each cage triggers its own spawner and failure call at most
            // once.
            if(m_cart2 == entity && my_AnimalID02 == -1)
            {
                my_AnimalID02 = CreateSpawner(new SpawnConfig
                {
                    GroupType = EnemyGroupType.AnimalPassiveHard,
                    PathType = ECombatPathType.Bush,
                    PathReversed = FGRandom.GetRandomBool(),
                    InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
                    SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
                    TotalGroupsToSpawn = 0,
                    EnemyLevel = 1

                });
				TriggerMissionFailed ();
            }
        }
    }
    
}
