/*
 * Runs a defend mission around an allied tent on ObjectLarge5, while a refugee runs from one of
 * three sentry paths to that tent. OnMissionSetup builds the tent with a large health bonus, its
 * marker and a health box. It then spawns the refugee, picking its start path and the opening
 * enemy groups from m_i and the difficulty, sends it toward the tent, and adds two passive-animal
 * spawners. Update hides the refugee once it nears the tent and, at the 20 mark, queues every
 * later enemy wave at once. Losing the tent fails the mission; success restores the refugee and
 * hands it to the rewards manager as a pending reward.
 */
using System;
using UnityEngine;

public class DynamicMissionDefendObjectRefugeeCamp : DefendObjectMission
{
    /// <summary>
    /// The defended tent, created as the base class's defend object and compared by reference in
    /// OnEntityDestroyed.
    /// </summary>
    private CombatEntity 		m_cart;
    /// <summary>
    /// Stays -1 until the wave batch is queued at the 20 mark, then becomes 0, so that batch runs
    /// once.
    /// </summary>
    private int m_check = -1;
    /// <summary>
    /// Rolled in setup; m_i chooses the refugee's sentry path and the opening spawner set.
    /// </summary>
    private int m_i = 1;
    private int m_y = 1;
    /// <summary>
    /// Road indexes rolled when the wave batch is queued.
    /// </summary>
    private int m_a = 1;
    private int m_b = 1;
    private int m_level = 1;
    private int my_AnimalID01 = -1;
    /// <summary>
    /// Cached GetMissionDifficulty() result, used to choose branches and to compute counts such as
    /// 1 + Missiondifficulty.
    /// </summary>
    private int Missiondifficulty = 1;
	/// <summary>
	/// The refugee spawned in setup; one of the m_i branches must assign it, because later code
	/// reads it with no null check.
	/// </summary>
	private CombatEntity m_hostage;
    /// <summary>
    /// Set once the refugee has arrived, by the range check in Update or by OnFinalWaypointReached,
    /// whichever comes first, so the vanish step runs only once.
    /// </summary>
    private bool my_Destination = false;
    /// <summary>
    /// Marker object returned by AddMarker, kept so OnMissionSuccess can remove it.
    /// </summary>
    private GameObject my_marker;
	
    public DynamicMissionDefendObjectRefugeeCamp()
    {
            
    }
    
    protected override string GetObjectName()
    {
        return StringLocalisation.Localise("STRING_DYNAMIC_MISSION_DEFEND_REFUGEE_CAMP");
    }
	
    /// <summary>
    /// Zero delay handed to the base class before mission completion.
    /// </summary>
    protected override float DelayMissionCompleteTime()
    {
        return 0f;
    }
    
    /// <summary>
    /// Survival length of 1 min 30 s given to the base class.
    /// </summary>
    protected override System.TimeSpan SetMediumDifficultySurvivalTime()
    {
        return new TimeSpan(0, 1, 30); //0 hours, 1 min, 30 secs.
    }
    
	/// <summary>
	/// No base marker; setup adds the tent marker itself and keeps it in my_marker.
	/// </summary>
	protected override bool DoesAddMarker()
	{
		return false;
	}
    
    protected override void OnMissionSetup()
    {
        //Call default OnMissionSetup for defend method
        base.OnMissionSetup();

        Missiondifficulty = GetMissionDifficulty ();
        
        // On a match m_i is forced to 3, which picks the Sentry6 branch below; e.g. rolls of 5 and
        // 5 give m_i 3.
        m_i = FGRandom.GetRandomInt(3, 5);
        m_y = FGRandom.GetRandomInt(3, 5);
        
        
        if (m_i == m_y)
        {
            m_i = 3;
            m_y = 5;
        }
        
        m_level = GetMission().GetEnemyLevel();

        Missiondifficulty = GetMissionDifficulty ();
        
        // The tent is placed on ObjectLarge5 at the mission's enemy level as an ally.
        m_cart = CreateDefendObject(new EnemyConfig
        {
            CharID = "Tent",
            EnemyLevel = m_level,
            Alliance = CombatAlliance.Ally,
            PathName = "ObjectLarge5"
        });
        
        // Adds a bonus of six times the tent's current health at every difficulty; e.g. 400 health
        // gets a 2400 bonus.
        float cart = m_cart.CurrentData.GetStat(StatType.Health);
        m_cart.CurrentData.AddStatBonus (StatType.Health, cart * 6);
		my_marker = AddMarker(m_cart, StringLocalisation.Localise("STRING_MISSION_PROTECT_MARKER"), Vector3.zero, ObjectiveType.Tent, true);
        // One health box on a randomly numbered ObjectSmall path.
        DeployEnemy ("HealthBox", "ObjectSmall" + FGRandom.GetRandomInt(1, 5), false, GetMission().GetEnemyLevel());

        m_cart.AlwaysVisible = true;
        // Rescue mission spec, read only for HardDifficultyFactor when the refugee's health is
        // boosted.
        MissionsSpec missionsSpec = MonoSingleton<App>.Instance.GameDB.GetMissionSpecFor(MissionType.Rescue);
        // Each handled m_i value picks the refugee's start path plus two opening groups on Road1
        // and Road2 with a 12 delay. Difficulties 1 and 2 use the same counts; difficulty 3 raises
        // the archers to 4.
        if(m_i == 3)
        {
            // SpawnRefugee receives the enemy level, null and the Sentry6 path; in this branch the
            // Road1 swordsmen also come reversed.
            m_hostage = SpawnRefugee(GetMission().GetEnemyLevel(), null, m_currentPage.GetPathByName("Sentry6"));
            if(Missiondifficulty == 1)
            {
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    PathReversed = true,
                    InitialDelay = 12f,
                    EnemyNumber  = 2,
                    TotalGroupsToSpawn = 1
                });
            
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersWithLeader",
                    PathName = "Road2",
                    PathReversed = false,
                    InitialDelay = 12f,
                    EnemyNumber  = 2,
                    TotalGroupsToSpawn = 1
                });
            }
            else if(Missiondifficulty == 2)
            {
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    PathReversed = true,
                    InitialDelay = 12f,
                    EnemyNumber  = 2,
                    TotalGroupsToSpawn = 1
                });
            
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersWithLeader",
                    PathName = "Road2",
                    PathReversed = false,
                    InitialDelay = 12f,
                    EnemyNumber  = 2,
                    TotalGroupsToSpawn = 1
                });
            }
            else if(Missiondifficulty == 3)
            {
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    PathReversed = true,
                    InitialDelay = 12f,
                    EnemyNumber  = 2,
                    TotalGroupsToSpawn = 1
                });
            
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersWithLeader",
                    PathName = "Road2",
                    PathReversed = false,
                    InitialDelay = 12f,
                    EnemyNumber  = 4,
                    TotalGroupsToSpawn = 1
                });
            }
        }
        // Same opening groups as above, but not reversed; the refugee starts on Sentry7.
        if(m_i == 4)
        {
            m_hostage = SpawnRefugee(GetMission().GetEnemyLevel(), null, m_currentPage.GetPathByName("Sentry7"));
            if(Missiondifficulty == 1)
            {
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    PathReversed = false,
                    InitialDelay = 12f,
                    EnemyNumber  = 2,
                    TotalGroupsToSpawn = 1
                });
            
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersWithLeader",
                    PathName = "Road2",
                    PathReversed = false,
                    InitialDelay = 12f,
                    EnemyNumber  = 2,
                    TotalGroupsToSpawn = 1
                });
            }
            else if(Missiondifficulty == 2)
            {
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    PathReversed = false,
                    InitialDelay = 12f,
                    EnemyNumber  = 2,
                    TotalGroupsToSpawn = 1
                });
            
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersWithLeader",
                    PathName = "Road2",
                    PathReversed = false,
                    InitialDelay = 12f,
                    EnemyNumber  = 2,
                    TotalGroupsToSpawn = 1
                });
            }
            else if(Missiondifficulty == 3)
            {
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    PathReversed = false,
                    InitialDelay = 12f,
                    EnemyNumber  = 2,
                    TotalGroupsToSpawn = 1
                });
            
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersWithLeader",
                    PathName = "Road2",
                    PathReversed = false,
                    InitialDelay = 12f,
                    EnemyNumber  = 4,
                    TotalGroupsToSpawn = 1
                });
            }
        }
        // Same opening groups as the m_i 4 branch; the refugee starts on Sentry8.
        if(m_i == 5)
        {
            m_hostage = SpawnRefugee(GetMission().GetEnemyLevel(), null, m_currentPage.GetPathByName("Sentry8"));
            if(Missiondifficulty == 1)
            {
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    PathReversed = false,
                    InitialDelay = 12f,
                    EnemyNumber  = 2,
                    TotalGroupsToSpawn = 1
                });
            
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersWithLeader",
                    PathName = "Road2",
                    PathReversed = false,
                    InitialDelay = 12f,
                    EnemyNumber  = 2,
                    TotalGroupsToSpawn = 1
                });
            }
            else if(Missiondifficulty == 2)
            {
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    PathReversed = false,
                    InitialDelay = 12f,
                    EnemyNumber  = 2,
                    TotalGroupsToSpawn = 1
                });
            
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersWithLeader",
                    PathName = "Road2",
                    PathReversed = false,
                    InitialDelay = 12f,
                    EnemyNumber  = 2,
                    TotalGroupsToSpawn = 1
                });
            }
            else if(Missiondifficulty == 3)
            {
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    PathReversed = false,
                    InitialDelay = 12f,
                    EnemyNumber  = 2,
                    TotalGroupsToSpawn = 1
                });
            
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "ArchersWithLeader",
                    PathName = "Road2",
                    PathReversed = false,
                    InitialDelay = 12f,
                    EnemyNumber  = 4,
                    TotalGroupsToSpawn = 1
                });
            }
        }
        
        // The health bonus is current health times (1 + HardDifficultyFactor); e.g. 100 health
        // with a factor of 0.5 gives a 150 bonus. Movement gets a flat +1.
        float b = m_hostage.CurrentData.GetStat(StatType.Health);
	    m_hostage.CurrentData.AddStatBonus (StatType.Health, b * (1 + missionsSpec.HardDifficultyFactor));
	    m_hostage.CurrentData.AddStatBonus (StatType.Movement, 1f);
        // Movement is enabled and running is set before the path order, and the path is
        // ObjectLarge5, the same name the tent was placed on, so the refugee heads for the tent.
        m_hostage.AllowMovement(true);
        m_hostage.IsRunning = true;
        m_hostage.GoAndFollowPath(Page.GetPathByName("ObjectLarge5"), false, true);
        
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

        // Runs every frame: once the refugee is within 45 of the tent (radii excluded), it
        // vanishes with an effect, is deactivated, can't be tapped, turns invisible and gets +1
        // Defense.
        if(m_hostage.IsWithinRangeExcludingRadiuses(m_cart, 45f) && my_Destination == false)
        {
			my_Destination = true;
            // The effect position is read from the refugee before its object is deactivated.
            CombatController.GetInstance().CreateEffect("Vanishing_02", m_hostage.gameObject.transform.position, null, false);
            m_hostage.gameObject.SetActive(false);
            m_hostage.TapDisabled = true;
			m_hostage.CurrentData.AddStatBonus (StatType.Defense, 1f);
			m_hostage.IsInvisible = true;
        }

        // The only timed step: at the 20 mark every remaining wave is queued, and InitialDelay
        // values from 7 to 97 stagger them after this call.
        if(m_missionTimer >= 20f && m_check == -1)
        {
            m_check = 0;
            // Unity's int Range excludes the upper bound, so each is 1 or 2, choosing Road1 or
            // Road2; the two may match.
            m_a = UnityEngine.Random.Range(1, 3);
            m_b = UnityEngine.Random.Range(1, 3);
            
            SpawnConfig mySpawnConfig = new SpawnConfig();
                    mySpawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
                    mySpawnConfig.PathName = "Road" + m_a;
                    mySpawnConfig.PathReversed = false;
                    mySpawnConfig.InitialDelay = 7f;
                    // 1 + Missiondifficulty gives 2, 3 or 4 swordsmen for difficulties 1 to 3.
                    mySpawnConfig.EnemyNumber  = 1 + Missiondifficulty;
                    mySpawnConfig.TotalGroupsToSpawn = 1;
            CreateSpawner(mySpawnConfig);
            
            // The variable is reused, but each spawner gets a new SpawnConfig before its fields
            // are set, so earlier configs keep their values.
            mySpawnConfig = new SpawnConfig();
                    mySpawnConfig.EnemyGroupBaseName = "ArchersWithLeader";
                    mySpawnConfig.PathName = "Road" + m_b;
                    mySpawnConfig.PathReversed = true;
                    mySpawnConfig.InitialDelay = 27f;
                    // Fixed group of 3, the same at every difficulty.
                    mySpawnConfig.EnemyNumber  = 3;
                    mySpawnConfig.TotalGroupsToSpawn = 1;
            CreateSpawner(mySpawnConfig);
            
            mySpawnConfig = new SpawnConfig();
                    mySpawnConfig.EnemyGroupBaseName = "SwordsmenWithLeader";
                    mySpawnConfig.PathName = "Road" + m_a;
                    mySpawnConfig.PathReversed = false;
                    mySpawnConfig.InitialDelay = 37f;
                    // 0 + Missiondifficulty gives 1 to 3 enemies.
                    mySpawnConfig.EnemyNumber  = 0 + Missiondifficulty;
                    mySpawnConfig.TotalGroupsToSpawn = 1;
            CreateSpawner(mySpawnConfig);
            
            // Each of the three difficulty branches queues the same six groups at delays 47 to 97;
            // only counts derived from Missiondifficulty differ, e.g. the 57 group holds 2, 3 or 4
            // swordsmen.
            if(Missiondifficulty == 1)
            {
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "ArchersWithLeader";
                        mySpawnConfig.PathName = "Road" + m_b;
                        mySpawnConfig.PathReversed = false;
                        mySpawnConfig.EnemyNumber  = 0 + Missiondifficulty;
                        mySpawnConfig.InitialDelay = 47f;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                        // SpawnDelay is set to 0 explicitly only on the 47 and 57 groups.
                        mySpawnConfig.SpawnDelay = 0;
                CreateSpawner(mySpawnConfig);
            
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
                        mySpawnConfig.PathName = "Road" + m_a;
                        mySpawnConfig.PathReversed = true;
                        mySpawnConfig.EnemyNumber  = 1 + Missiondifficulty;
                        mySpawnConfig.InitialDelay = 57f;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                        mySpawnConfig.SpawnDelay = 0;
                CreateSpawner(mySpawnConfig);
            
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "SwordsmenWithLeader";
                        mySpawnConfig.PathName = "Road" + m_b;
                        mySpawnConfig.PathReversed = false;
                        mySpawnConfig.InitialDelay = 67f;
                        mySpawnConfig.EnemyNumber  = 1 + Missiondifficulty;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                CreateSpawner(mySpawnConfig);
            
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
                        mySpawnConfig.PathName = "Road" + m_a;
                        mySpawnConfig.PathReversed = false;
                        mySpawnConfig.InitialDelay = 77f;
                        mySpawnConfig.EnemyNumber  = 1 + Missiondifficulty;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                CreateSpawner(mySpawnConfig);
            
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "SwordsmenWithLeader";
                        mySpawnConfig.PathName = "Road" + m_b;
                        mySpawnConfig.PathReversed = false;
                        mySpawnConfig.InitialDelay = 87f;
                        mySpawnConfig.EnemyNumber  = 1 + Missiondifficulty;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                CreateSpawner(mySpawnConfig);
            
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "ArchersWithLeader";
                        mySpawnConfig.PathName = "Road" + m_a;
                        mySpawnConfig.PathReversed = false;
                        mySpawnConfig.InitialDelay = 97f;
                        mySpawnConfig.EnemyNumber  = 2;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                // The last group at 97 has a fixed count of 2.
                CreateSpawner(mySpawnConfig);
            }
            
            // Same layout as the difficulty 1 branch; with Missiondifficulty 2 the derived counts
            // become 2 or 3.
            if(Missiondifficulty == 2)
            {
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "ArchersWithLeader";
                        mySpawnConfig.PathName = "Road" + m_b;
                        mySpawnConfig.PathReversed = false;
                        mySpawnConfig.EnemyNumber  = 0 + Missiondifficulty;
                        mySpawnConfig.InitialDelay = 47f;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                        mySpawnConfig.SpawnDelay = 0;
                CreateSpawner(mySpawnConfig);
            
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
                        mySpawnConfig.PathName = "Road" + m_a;
                        mySpawnConfig.PathReversed = true;
                        mySpawnConfig.EnemyNumber  = 1 + Missiondifficulty;
                        mySpawnConfig.InitialDelay = 57f;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                        mySpawnConfig.SpawnDelay = 0;
                CreateSpawner(mySpawnConfig);
            
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "SwordsmenWithLeader";
                        mySpawnConfig.PathName = "Road" + m_b;
                        mySpawnConfig.PathReversed = false;
                        mySpawnConfig.InitialDelay = 67f;
                        mySpawnConfig.EnemyNumber  = 1 + Missiondifficulty;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                CreateSpawner(mySpawnConfig);
            
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
                        mySpawnConfig.PathName = "Road" + m_a;
                        mySpawnConfig.PathReversed = false;
                        mySpawnConfig.InitialDelay = 77f;
                        mySpawnConfig.EnemyNumber  = 1 + Missiondifficulty;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                CreateSpawner(mySpawnConfig);
            
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "SwordsmenWithLeader";
                        mySpawnConfig.PathName = "Road" + m_b;
                        mySpawnConfig.PathReversed = false;
                        mySpawnConfig.InitialDelay = 87f;
                        mySpawnConfig.EnemyNumber  = 1 + Missiondifficulty;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                CreateSpawner(mySpawnConfig);
            
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "ArchersWithLeader";
                        mySpawnConfig.PathName = "Road" + m_a;
                        mySpawnConfig.PathReversed = false;
                        mySpawnConfig.InitialDelay = 97f;
                        mySpawnConfig.EnemyNumber  = 2;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                CreateSpawner(mySpawnConfig);
            }
            
            // Same layout again; with Missiondifficulty 3 the derived counts become 3 or 4.
            if(Missiondifficulty == 3)
            {
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "ArchersWithLeader";
                        mySpawnConfig.PathName = "Road" + m_b;
                        mySpawnConfig.PathReversed = false;
                        mySpawnConfig.EnemyNumber  = 0 + Missiondifficulty;
                        mySpawnConfig.InitialDelay = 47f;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                        mySpawnConfig.SpawnDelay = 0;
                CreateSpawner(mySpawnConfig);
            
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
                        mySpawnConfig.PathName = "Road" + m_a;
                        mySpawnConfig.PathReversed = true;
                        mySpawnConfig.EnemyNumber  = 1 + Missiondifficulty;
                        mySpawnConfig.InitialDelay = 57f;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                        mySpawnConfig.SpawnDelay = 0;
                CreateSpawner(mySpawnConfig);
            
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "SwordsmenWithLeader";
                        mySpawnConfig.PathName = "Road" + m_b;
                        mySpawnConfig.PathReversed = false;
                        mySpawnConfig.InitialDelay = 67f;
                        mySpawnConfig.EnemyNumber  = 1 + Missiondifficulty;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                CreateSpawner(mySpawnConfig);
            
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
                        mySpawnConfig.PathName = "Road" + m_a;
                        mySpawnConfig.PathReversed = false;
                        mySpawnConfig.InitialDelay = 77f;
                        mySpawnConfig.EnemyNumber  = 1 + Missiondifficulty;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                CreateSpawner(mySpawnConfig);
            
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "SwordsmenWithLeader";
                        mySpawnConfig.PathName = "Road" + m_b;
                        mySpawnConfig.PathReversed = false;
                        mySpawnConfig.InitialDelay = 87f;
                        mySpawnConfig.EnemyNumber  = 1 + Missiondifficulty;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                CreateSpawner(mySpawnConfig);
            
                mySpawnConfig = new SpawnConfig();
                        mySpawnConfig.EnemyGroupBaseName = "ArchersWithLeader";
                        mySpawnConfig.PathName = "Road" + m_a;
                        mySpawnConfig.PathReversed = false;
                        mySpawnConfig.InitialDelay = 97f;
                        mySpawnConfig.EnemyNumber  = 2;
                        mySpawnConfig.TotalGroupsToSpawn = 1;
                CreateSpawner(mySpawnConfig);
            }
        }
    }
    
    /// <summary>
    /// Second way to arrive: if the refugee finishes its path before the range check fires, it
    /// vanishes the same way. The base handler runs first for every entity.
    /// </summary>
    public override void OnFinalWaypointReached(CombatEntity entity)
    {
      base.OnFinalWaypointReached(entity);
      if(entity == m_hostage && my_Destination == false)
      {
			my_Destination = true;
            CombatController.GetInstance().CreateEffect("Vanishing_02", m_hostage.gameObject.transform.position, null, false);
            m_hostage.gameObject.SetActive(false);
            m_hostage.TapDisabled = true;
			m_hostage.CurrentData.AddStatBonus (StatType.Defense, 1f);
			m_hostage.IsInvisible = true;
        }
    }
	
    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // Reacts only when the dead entity is the tent.
        if (m_cart == entity && entity.IsDead && m_cart == entity && my_AnimalID01 == -1)
        {
			//If the camp has been destroyed the mission is failed
			m_hostage.gameObject.SetActive(true);
			TriggerMissionFailed ();
        }
    }

    public override void OnMissionSuccess()
    {
        // After the base success logic, the tent marker stored in setup is removed and the refugee
        // reappears with the vanish effect at its position.
        base.OnMissionSuccess();
        RemoveMarker(my_marker);
        CombatController.GetInstance().CreateEffect("Vanishing_02", m_hostage.gameObject.transform.position, null, false);
        m_hostage.gameObject.SetActive(true);
        // Clears the Movement and Health bonuses added in setup, then sets current health to
        // MaxHealth on the TreeCharacter data.
        m_hostage.CurrentData.ResetStatBonus(StatType.Movement);
        m_hostage.CurrentData.ResetStatBonus(StatType.Health);
        m_hostage.TreeCharacter.CharacterData.CurrentHealth = m_hostage.TreeCharacter.CharacterData.MaxHealth;
        
        // Queued after the refill, so the character passed on has full current health at this
        // point.
        MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward(m_hostage.TreeCharacter);
    }
}
