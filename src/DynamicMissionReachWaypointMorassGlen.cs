/*
 * Runs a reach-waypoint mission that returns true from CompleteWhenOneEnters and names TopThin as
 * its collider. Setup places two barricades with extra defense, an alchemist tower and four patrol
 * or sentry groups. Two further enemy waves start in order, driven by WaveNumber: wave one when
 * Barricade1 is damaged or a player-controllable entity enters MiddleSwamp, wave two when
 * Barricade2 is damaged or one enters HigherUpper. Update and OnEntityEntered advance the same
 * state, and each checks only the next wave, so wave two can never start before wave one.
 */
using UnityEngine;

public class DynamicMissionReachWaypointMorassGlen : ReachWaypointMission
{
    /// <summary>
    /// Barricades kept so Update can watch their health; damaging them is one of the two triggers
    /// for the waves.
    /// </summary>
    CombatEntity Barricade1;
    CombatEntity Barricade2;
    /// <summary>
    /// Wave state: 0 before any wave, 1 after wave one started, 2 after wave two; it only moves
    /// forward.
    /// </summary>
    int WaveNumber = 0;

    protected override string GetMissionObjectivesDescription()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT_DESC");
    }

    protected override bool CompleteWhenOneEnters()
    {
        return true;
    }

    protected override string NameOfCollider()
    {
        return "TopThin";
    }

    /// <summary>
    /// Progress shows the same localised objective text as the description.
    /// </summary>
    protected override string GetAreaProgress()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT_DESC");
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        Barricade1 = DeployEnemy( new EnemyConfig () { CharID = "SwampBarricade", PathName = "DMReachWaypointBarricade1" } );
        Barricade2 = DeployEnemy( new EnemyConfig () { CharID = "ObstacleBarricade", PathName = "DMReachWaypointBarricade2" } );

        // Extra defense on each barricade, the second getting the larger bonus, 0.75 against 0.5.
        Barricade1.CurrentData.AddStatBonus(StatType.Defense, 0.5f);
        Barricade2.CurrentData.AddStatBonus(StatType.Defense, 0.75f);

        DeployEnemy( new EnemyConfig () { CharID = "AlchemistTowerHard", PathName = "DMReachWaypointTower" } );

        CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "ArchersBasic", PathName = "DMReachWaypointPatrol1", EnemyNumber = 3 } );
        CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "SwordsmenWithHeavy", PathName = "DMReachWaypointSentry1", EnemyNumber = 3 } );
        CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "ArchersWithLeader", PathName = "DMReachWaypointSentry2", EnemyNumber = 3 } );
        CreateSpawner( new SpawnConfig () { EnemyGroupBaseName = "ArchersBasic", PathName = "DMReachWaypointSentry3", EnemyNumber = 2 } );
    }

    /// <summary>
    /// Reveals all player groups, then sends three groups on Road1 and Bush2 with first delays of
    /// 1, 15 and 20 seconds.
    /// </summary>
    private void StartWave1()
    {
        SetAllPlayerGroupsVisible(true);

        CreateSpawner( new SpawnConfig ()
        { 
            EnemyGroupBaseName = "SwordsmenWithLeader",
            PathName = "Road1",
            PathReversed = true,
            IgnorePathActions = true,
            IsRunning = true,
            EnemyNumber = 3, 
            InitialDelay = 1f } );

        CreateSpawner( new SpawnConfig ()
        { 
            EnemyGroupBaseName = "HeavySwordsmenBasic",
            PathName = "Road1",
            PathReversed = true,
            IgnorePathActions = true,
            IsRunning = true,
            EnemyNumber = 2, 
            InitialDelay = 15f } );

        CreateSpawner( new SpawnConfig ()
        { 
            EnemyGroupBaseName = "ArchersBasic",
            PathName = "Bush2",
            IgnorePathActions = true,
            IsRunning = true,
            EnemyNumber = 2, 
            InitialDelay = 20f } );
    }

    /// <summary>
    /// Seven spawners on Road2 and Bush1 with first delays from 1 to 45 seconds; unlike wave one,
    /// player visibility is not changed here.
    /// </summary>
    private void StartWave2()
    {
        CreateSpawner( new SpawnConfig ()
        { 
            EnemyGroupBaseName = "SwordsmenWithLeader",
            PathName = "Road2",
            PathReversed = true,
            IgnorePathActions = true,
            IsRunning = true,
            EnemyNumber = 3, 
            InitialDelay = 1f } );

        CreateSpawner( new SpawnConfig ()
        { 
            EnemyGroupBaseName = "ArchersBasic",
            PathName = "Bush1",
            IsRunning = true,
            EnemyNumber = 3, 
            InitialDelay = 5f } );

        CreateSpawner( new SpawnConfig ()
        { 
            EnemyGroupBaseName = "HeavySwordsmenWithLeader",
            PathName = "Bush1",
            PathReversed = true,
            IsRunning = true,
            EnemyNumber = 3, 
            InitialDelay = 8f } );

        CreateSpawner( new SpawnConfig ()
        { 
            EnemyGroupBaseName = "AttackDogs",
            PathName = "Road2",
            PathReversed = true,
            IsRunning = true,
            EnemyNumber = 4, 
            InitialDelay = 15f } );

        CreateSpawner( new SpawnConfig ()
        { 
            EnemyGroupBaseName = "AlchemistsWithEscort",
            PathName = "Bush1",
            PathReversed = true,
            IsRunning = true,
            EnemyNumber = 2, 
            InitialDelay = 28f } );

        CreateSpawner( new SpawnConfig ()
        { 
            EnemyGroupBaseName = "SwordsmenWithLeader",
            PathName = "Bush1",
            IsRunning = true,
            EnemyNumber = 3, 
            InitialDelay = 32f } );

        CreateSpawner( new SpawnConfig ()
        { 
            EnemyGroupBaseName = "ArchersWithLeader",
            PathName = "Bush1",
            PathReversed = true,
            IsRunning = true,
            EnemyNumber = 2, 
            InitialDelay = 45f } );
    }

    /// <summary>
    /// Polls barricade health: wave one starts once Barricade1 drops below full health, wave two
    /// once Barricade2 does, but only while the state is 1. If Barricade2 was already damaged
    /// before wave one, wave two starts on the first Update after wave one. The state is set before
    /// the wave call, so neither wave is started twice.
    /// </summary>
    protected virtual void Update()
    {
        if (WaveNumber == 0)
        {
            if (Barricade1.GetHealthNormalised() < 1f)
            {
                WaveNumber = 1;
                StartWave1();
            }
        }
        else if (WaveNumber == 1)
        {
            if (Barricade2.GetHealthNormalised() < 1f)
            {
                WaveNumber = 2;
                StartWave2();
            }
        }
    }

    /// <summary>
    /// Second trigger for the same state: a player-controllable entity entering MiddleSwamp starts
    /// wave one, and then one entering HigherUpper starts wave two. Whichever trigger, health or
    /// area, comes first advances the state, and the other is then ignored for that wave.
    /// </summary>
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        if (WaveNumber == 0)
        {
            if (entity.IsPlayerControllable && collider == "MiddleSwamp")
            {
                WaveNumber = 1;
                StartWave1();
            }
        }
        else if (WaveNumber == 1)
        {
            if (entity.IsPlayerControllable && collider == "HigherUpper")
            {
                WaveNumber = 2;
                StartWave2();
            }
        }
    }
}
