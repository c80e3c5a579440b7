/*
 * Runs a timed assassination mission. Four marked targets, an elite heavy swordsman with boosted
 * level and health plus three elite sentries, must all be destroyed before a 95-second countdown
 * ends. Setup also places a barricade, whose defense bonus and extra archery tower depend on
 * difficulty, and two ambush spawners on Bush4. While the barricade stands, each destroyed ambush
 * group is replaced by a new one whose spawner ID overwrites the stored one. Destroying the
 * barricade ends that cycle and, on difficulties 2 and 3, sends a backup group along Road1.
 */
using System;
using UnityEngine;


public class DynamicMissionInterruptMeeting : KillEnemiesMission
{
    /// <summary>
    /// Remaining time, shown in the area progress text and decremented in Update.
    /// </summary>
    protected TimeSpan m_timeLeft;

    protected bool m_timerStarted;
    private float StartTime = 95f;

    protected bool BarricadeDestroyed;

    private CombatEntity m_Mainman1;
    private CombatEntity m_Mainman2;
    private CombatEntity m_Mainman3;
    private CombatEntity m_HeavyLeader;
    /// <summary>
    /// Number of marked targets destroyed so far, compared against 4.
    /// </summary>
    int m_maincount;

    /// <summary>
    /// Spawner IDs of the current ambush groups. OnGroupDestroyed matches against these, so each
    /// replacement group stores its new ID here.
    /// </summary>
    private int m_swordsmen1 = -1;
    private int m_swordsmen2 = -1;

    private CombatEntity m_baricade;

    protected TimeSpan m_timerVisable;


    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        // Kill target returned for medium difficulty. The mission completes through the
        // four-target count in OnEntityDestroyed.
        return 1000;
    }

    protected override string GetMissionObjectivesDescription()
    {
        return string.Format( StringLocalisation.Localise( "STRING_MISSIONTYPE_KILLENEMY_TIMED_OBJ" ) );
    }

    protected override string GetAreaProgress()
    {
        // The remaining time is passed to the formatter as total minutes.
        return string.Format( StringLocalisation.Localise( "STRING_MISSIONTYPE_KILLENEMIES_TIMED" ), TimeString.GetFormatedTimeString( this.m_timeLeft.TotalMinutes ) );
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.Custom;
    }

    public override string GetSecondaryObjectiveString()
    {
        // Progress is shown against a fixed total of 4, for example "2/4" after two targets fall.
        return StringLocalisation.Localise( "STRING_MISSIONTYPE_KILL_GENERALS" ) + ": " + string.Format( "{0}/{1}", this.m_maincount, 4 );
    }

    protected override void OnMissionSetup()
    {
        // Generals
        base.OnMissionSetup();
        // The countdown is set to 95 seconds here, but Update only decrements it after
        // OnPlayerDeployed sets m_timerStarted.
        m_timeLeft = TimeSpan.FromSeconds( this.StartTime );
        m_HeavyLeader = DeployEnemy( new EnemyConfig()
        {
            CharID = "HeavySwordsmanElite",
            PathName = "_DMPatrol1",
            EnemyLevel = m_mission.GetEnemyLevel()+5
        } );
        // Health is read before the bonus is added, and the bonus equals twice that value: a
        // leader with 300 health receives a 600 bonus.
        float regularhealth = m_HeavyLeader.CurrentData.GetStat( StatType.Health );
        m_HeavyLeader.CurrentData.AddStatBonus( StatType.Health, regularhealth * 2 );
        SpawnNavmeshObstacle( MonoSingleton<CombatLoader>.Instance.GetPrefab( ECombatAsset.Campfire ), "_DMCampfire", 1 ); 
        m_Mainman1 = DeployEnemy( new EnemyConfig()
        {
            CharID = "EnemyArcherElite",
            PathName = "_DMSentry2"
        } );
        m_Mainman2 = DeployEnemy( new EnemyConfig()
        {
            CharID = "EnemySwordsmanElite",
            PathName = "_DMSentry3"
        } );
        m_Mainman3 = DeployEnemy( new EnemyConfig()
        {
            CharID = "EnemySwordsmanElite",
            PathName = "_DMSentry4"
        } );
        m_baricade = DeployEnemy( "ObstacleBarricade", "_DMBlockade", false, GetMission().GetEnemyLevel() );

        // The barricade's defense bonus is 0.10, 0.15 or 0.22 for difficulties 1, 2 and 3.
        // Difficulties 2 and 3 also add an archery tower at ObjectLarge3, and any other value adds
        // neither.
        if ( GetMissionDifficulty() == 1 )
        {
            m_baricade.CurrentData.AddStatBonus( StatType.Defense, 0.10f );
        }
        if ( GetMissionDifficulty() == 2 )
        {
            m_baricade.CurrentData.AddStatBonus( StatType.Defense, 0.15f );
            DeployEnemy( "ArcheryTower", "ObjectLarge3", false, GetMission().GetEnemyLevel() );
        }
        if ( GetMissionDifficulty() == 3 )
        {
            m_baricade.CurrentData.AddStatBonus( StatType.Defense, 0.22f );
            DeployEnemy( "ArcheryTower", "ObjectLarge3", false, GetMission().GetEnemyLevel() );
        }

        //swordsmen ambush
        m_swordsmen1 = CreateSpawner( new SpawnConfig() //swordsmen ambush
        {
            EnemyGroupBaseName = "SwordsmenBasicWithArchers",
            PathName = "Bush4",
            EnemyNumber = 2,
            InitialDelay = 8,
        } );
        // The second ambush uses the same path in reverse, starting at 15 seconds instead of 8.
        m_swordsmen2 = CreateSpawner( new SpawnConfig()
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathName = "Bush4",
            PathReversed = true,
            EnemyNumber = 2,
            InitialDelay = 15,
        } );

        // All four targets get a marker, matching the four entities counted in OnEntityDestroyed.
        AddMarker( m_Mainman1 ,StringLocalisation.Localise( "STRING_MISSION_TARGET_MARKER" ), Vector3.zero, ObjectiveType.None, true );
        AddMarker( m_Mainman2, StringLocalisation.Localise( "STRING_MISSION_TARGET_MARKER" ), Vector3.zero, ObjectiveType.None, true );
        AddMarker( m_Mainman3, StringLocalisation.Localise( "STRING_MISSION_TARGET_MARKER" ), Vector3.zero, ObjectiveType.None, true );
        AddMarker( m_HeavyLeader, StringLocalisation.Localise( "STRING_MISSION_TARGET_MARKER" ), Vector3.zero, ObjectiveType.None, true );
    }

    protected override void OnPlayerDeployed()
    {
        m_timerStarted = true;
    }

    public override void OnEntityDestroyed( CombatEntity entity )
    {
        if ( entity == m_baricade )
        {
            BarricadeDestroyed = true;
            // Backup after the barricade falls: difficulty 3 walks Road1 forwards, difficulty 2
            // walks it reversed, and difficulty 1 gets none.
            if ( GetMissionDifficulty() == 3 )
            {
                CreateSpawner( new SpawnConfig() //forward backup
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    PathReversed = false,
                    EnemyNumber = 3,
                    InitialDelay = 5,
                } );
            }
            if ( GetMissionDifficulty() == 2 )
            {
                CreateSpawner( new SpawnConfig() //forward backup
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Road1",
                    PathReversed = true,
                    EnemyNumber = 3,
                    InitialDelay = 5,
                } );
            }
        }
        // Each destruction of a target adds one to the count, and the mission completes when the
        // count reaches exactly 4.
        if ( entity == m_Mainman1 || entity == m_Mainman2 || entity == m_Mainman3 || entity == m_HeavyLeader )
        {
            ++this.m_maincount;
            if ( m_maincount == 4 )
            {
                this.TriggerMissionComplete();
            }
        }
    }

    public override void OnGroupDestroyed( int spawnerID, int fledMembers )
    {
        // Ambush groups are replaced only while the barricade stands. Difficulty 1 waits 12
        // seconds, difficulties 2 and 3 wait 10, and difficulty 3 raises the group to 3 enemies.
        // Any other difficulty creates nothing, so the chain stops.
        if ( spawnerID == m_swordsmen1 && !BarricadeDestroyed )
        {
            if ( GetMissionDifficulty() == 1 )
            {
                m_swordsmen1 = CreateSpawner( new SpawnConfig() //swordsmen ambush
                {
                    EnemyGroupBaseName = "SwordsmenBasicWithArchers",
                    PathName = "Bush4",
                    EnemyNumber = 2,
                    InitialDelay = 12,
                } );
            }
            if ( GetMissionDifficulty() == 2 )
            {
                m_swordsmen1 = CreateSpawner( new SpawnConfig() //swordsmen ambush
                {
                    EnemyGroupBaseName = "SwordsmenBasicWithArchers",
                    PathName = "Bush4",
                    EnemyNumber = 2,
                    InitialDelay = 10,
                } );
            }
            if ( GetMissionDifficulty() == 3 )
            {
                m_swordsmen1 = CreateSpawner( new SpawnConfig() //swordsmen ambush
                {
                    EnemyGroupBaseName = "SwordsmenBasicWithArchers",
                    PathName = "Bush4",
                    EnemyNumber = 3,
                    InitialDelay = 10,
                } );
            }
        }
        if ( spawnerID == m_swordsmen2 && !BarricadeDestroyed )
        {
            if ( GetMissionDifficulty() == 1 )
            {
                m_swordsmen2 = CreateSpawner( new SpawnConfig() //swordsmen ambush
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Bush4",
                    PathReversed = true,
                    EnemyNumber = 2,
                    InitialDelay = 12,
                } );
            }
            if ( GetMissionDifficulty() == 2 )
            {
                m_swordsmen2 = CreateSpawner( new SpawnConfig() //swordsmen ambush
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Bush4",
                    PathReversed = true,
                    EnemyNumber = 2,
                    InitialDelay = 10,
                } );
            }
            if ( GetMissionDifficulty() == 3 )
            {
                m_swordsmen2 = CreateSpawner( new SpawnConfig() //swordsmen ambush
                {
                    EnemyGroupBaseName = "SwordsmenBasic",
                    PathName = "Bush4",
                    PathReversed = true,
                    EnemyNumber = 3,
                    InitialDelay = 10,
                } );
            }
        }
    }

    protected virtual void Update()
    {
        // Once the time is clamped to zero its Ticks are 0 and this block is skipped, so
        // TriggerMissionFailed is called only once.
        if ( m_timeLeft.Ticks != 0L && m_timerStarted )
        {
            // Each frame removes the game-timer delta, so a 0.02-second frame takes 0.02 seconds
            // off. A frame that overshoots below zero is clamped to zero.
            this.m_timeLeft = this.m_timeLeft.Subtract( TimeSpan.FromSeconds( (double)App.Instance.GameTimer.GetDeltaTime() ) );
            if ( this.m_timeLeft.TotalSeconds <= 0.0 )
            {
                this.m_timeLeft = TimeSpan.Zero;
                TriggerMissionFailed();
            }
        }
        
    }
}
