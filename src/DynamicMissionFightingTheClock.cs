/*
 * Runs a timed kill-enemies mission. OnMissionSetup sets a 1.25-minute (75-second) clock and adds
 * four staggered Bush-path spawners, a campfire obstacle and three one-enemy sentry posts.
 * OnPlayerDeployed starts the countdown, and each Update subtracts the game timer's delta time
 * until the clock reaches zero, then clamps it and calls TriggerMissionFailed. Once the remaining
 * time drops to 0.25 minutes below the start, the player groups are made visible a single time.
 * Only aggressive entities pass the kill check, and fleeing enemies are not counted.
 */
using System;

public class DynamicMissionFightingTheClock : KillEnemiesMission {
    /// <summary>
    /// Remaining time, decreased in Update once the timer has started and clamped at zero.
    /// </summary>
    protected TimeSpan m_timeLeft;
    /// <summary>
    /// Stays false until the player deploys, so the clock does not run during setup.
    /// </summary>
    protected bool m_timerStarted = false;
    /// <summary>
    /// Ensures SetAllPlayerGroupsVisible(true) is called only once.
    /// </summary>
    bool playerVisable = false;
    protected TimeSpan m_timerVisable = new TimeSpan();
    /// <summary>
    /// Starting time in minutes; 1.25 gives 75 seconds, and the visibility threshold is measured
    /// from it.
    /// </summary>
    float StartTime = 1.25f;

    protected override bool CountFleeingEnemies()
    {
        return false;
    }

    protected override int GetEnemiesTypeAllowedToKillMask()
    {
        return 3;
    }

    protected override bool AllowedToKillCheck(CombatEntity entity)
    {
        // Entities count toward the kill target only when their IsAggressive flag is set.
        return entity.IsAggressive;
    }

    protected override int SetMediumDifficultyNumEnemiesToKill ()
    {
        return 12;
    }

    protected override string GetMissionObjectivesDescription ()
    {
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES_TIMED_DESC"), NumberOfEnemiesToKill, TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
    }

    protected override string GetAreaProgress ()
    {
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES_TIMED"), TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective ()
    {
        return ScriptableMission.SecondaryObjType.Custom;
    }

    public override string GetSecondaryObjectiveString ()
    {
        // Kills over target, for example "3/12" at medium difficulty.
        return string.Format("{0}/{1}", NumberOfEnemiesKilled, NumberOfEnemiesToKill);
    }

    // Use this for initialization
    protected override void OnMissionSetup () {


        base.OnMissionSetup();
        // The clock is set after base setup and before any spawner is created.
        m_timeLeft = TimeSpan.FromMinutes(StartTime);

        // Four Bush-path spawners start at 15, 20, 30 and 35 seconds, each with a 25-second spawn
        // delay and a random direction.
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic1",
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            EnemyNumber = 1,
            InitialDelay = 15.0f,
            SpawnDelay = 25.0f,
            TotalGroupsToSpawn = 0

        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            EnemyNumber = 2,
            InitialDelay = 20.0f,
            SpawnDelay = 25.0f,
            TotalGroupsToSpawn = 0

        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupName = "ArchersBasic1",
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            EnemyNumber = 1,
            InitialDelay = 30.0f,
            SpawnDelay = 25.0f,
            TotalGroupsToSpawn = 0

        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "AttackDogs",
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            EnemyNumber = 2,
            InitialDelay = 35.0f,
            SpawnDelay = 25.0f,
            TotalGroupsToSpawn = 0

        });

        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
        // Three fixed one-enemy posts at Sentry1, Sentry2 and Sentry4.
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "ArchersBasic",
            PathName = "Sentry1",
            EnemyNumber = 1
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathName = "Sentry2",
            EnemyNumber = 1
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathName = "Sentry4",
            EnemyNumber = 1
        });
        
    }

    protected override void OnPlayerDeployed()
    {
        m_timerStarted = true;
    }
    

    protected virtual void Update ()
    {
        // After the clamp to zero, Ticks is 0, so this block stops running and
        // TriggerMissionFailed is called only once.
        if (m_timeLeft.Ticks != 0 && m_timerStarted)
        {
            m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));

            if (m_timeLeft.TotalSeconds <= 0)
            {
                m_timeLeft = TimeSpan.Zero;
                // timed-out
                TriggerMissionFailed();
            }
        }

        // With StartTime 1.25, the threshold is 1.0 minute of remaining time, reached after 15
        // seconds of countdown.
        if (m_timeLeft.TotalMinutes <= StartTime - 0.25f && !playerVisable)
        {
            playerVisable = true;
            SetAllPlayerGroupsVisible(true);
        }


    }

    /// <summary>
    /// The empty body replaces the base handling for destroyed groups in this mission.
    /// </summary>
    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
    }


    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);
    }
}
