/*
 * Runs a defend-area mission whose hold time depends on difficulty. Setup places a default unit, a
 * health box, three single-group enemy spawners on the reversed road path and two animal spawners
 * on bush paths with random timing. The three enemy spawner IDs are kept in fields.
 * OnGroupDestroyed compares each destroyed group's spawner ID against them and replaces a matched
 * spawner with a new one, whose ID takes its place, so each of the three enemy kinds keeps
 * returning after its previous group is destroyed.
 */
using UnityEngine;

public class DynamicMissionRallyUpTheRoad : DefendAreaMission
{
    /// <summary>
    /// Spawner IDs of the three road groups. They start at -1 until OnMissionSetup stores the IDs
    /// returned by CreateSpawner, and OnGroupDestroyed overwrites each with the ID of its
    /// replacement spawner.
    /// </summary>
    int m_enemyID01 = -1;
    int m_enemyID02 = -1;
    int m_enemyID05 = -1;

    protected override string NameOfCollider()
    {
        return "Top";
    }

    /// <summary>
    /// Difficulty 1 gives 133 seconds and 2 gives 100; any other value, including 3, falls through
    /// to 80.
    /// </summary>
    protected override float DefendForSeconds()
    {
        if (GetMissionDifficulty() == 1)
        {
            return 133f;
        }
        else if (GetMissionDifficulty() == 2)
        {
            return 100f;
        }

        return 80f;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        SpawnDefaultUnit("SwordsmenBasic", 3, "Patrol5");

        // The three road spawners share a reversed road path and one group each, with staggered
        // first delays of 20, 30 and 60 seconds; only the swordsmen use the focused aggressive
        // behaviour.
        m_enemyID01 = CreateSpawner( new SpawnConfig ()
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            EnemyNumber = 3,
            PathType = ECombatPathType.Road,
            PathReversed = true,
            InitialDelay = 20f,
            IsRunning = false,
            TotalGroupsToSpawn = 1,
            IgnorePathActions = true,
            Behaviour = CombatBehaviour.FocusedAggressive
        });

        m_enemyID02 = CreateSpawner( new SpawnConfig ()
        {
            EnemyGroupBaseName = "ArchersBasic",
            EnemyNumber = 2,
            PathType = ECombatPathType.Road,
            PathReversed = true,
            InitialDelay = 30f,
            IsRunning = false,
            TotalGroupsToSpawn = 1,
            IgnorePathActions = true
        });

        m_enemyID05 = CreateSpawner( new SpawnConfig ()
        {
            EnemyGroupBaseName = "ArchersWithLeader",
            EnemyNumber = 2,
            PathType = ECombatPathType.Road,
            PathReversed = true,
            InitialDelay = 60f,
            IsRunning = false,
            TotalGroupsToSpawn = 1,
            IgnorePathActions = true
        });

        DeployEnemy( "HealthBox", "ObjectSmall2", false, GetMission().GetEnemyLevel() );

        // Direction and both delays are drawn at random once, when the config is built here, so
        // they differ between runs, e.g. a first delay anywhere from 15 to 45 seconds.
        CreateSpawner( new SpawnConfig ()
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
            SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });

        CreateSpawner( new SpawnConfig ()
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

    /// <summary>
    /// Base handling runs first; then the destroyed group's spawner ID is matched against the
    /// stored IDs. On a match a new one-group spawner with a 5 second delay replaces it and its ID
    /// is stored, so the next destruction of that kind is matched again. Swordsmen come back two
    /// strong instead of three; both archer kinds keep two.
    /// </summary>
    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        base.OnGroupDestroyed(spawnerID, fledMembers);

        if (spawnerID == m_enemyID01)
        {
            m_enemyID01 = CreateSpawner( new SpawnConfig ()
            {
                EnemyGroupBaseName = "SwordsmenBasic",
                EnemyNumber = 2,
                PathType = ECombatPathType.Road,
                PathReversed = true,
                IsRunning = false,
                TotalGroupsToSpawn = 1,
                IgnorePathActions = true,
                InitialDelay = 5f,
                Behaviour = CombatBehaviour.FocusedAggressive
            });
        }

        if (spawnerID == m_enemyID02)
        {
            m_enemyID02 = CreateSpawner( new SpawnConfig ()
            {
                EnemyGroupBaseName = "ArchersBasic",
                EnemyNumber = 2,
                PathType = ECombatPathType.Road,
                PathReversed = true,
                IsRunning = false,
                TotalGroupsToSpawn = 1,
                InitialDelay = 5f,
                IgnorePathActions = true
            });
        }

        if (spawnerID == m_enemyID05)
        {
            m_enemyID05 = CreateSpawner( new SpawnConfig ()
            {
                EnemyGroupBaseName = "ArchersWithLeader",
                EnemyNumber = 2,
                PathType = ECombatPathType.Road,
                PathReversed = true,
                IsRunning = false,
                TotalGroupsToSpawn = 1,
                InitialDelay = 5f,
                IgnorePathActions = true
            });
        }
    }


}
