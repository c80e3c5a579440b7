/*
 * Runs a bandit kill-count mission in two stages. Setup places three bandit groups whose paths,
 * sizes and levels depend on mission difficulty. The first destruction of either of the two
 * tracked groups then starts three repeating reinforcement spawners, tuned the same way.
 * EnemySpawned is the only state OnGroupDestroyed keeps between calls, so later destructions of
 * tracked groups add nothing. Two passive animal spawners with random timing run alongside on bush
 * paths.
 */
using UnityEngine;

public class DynamicMissionBanditAttack : KillEnemiesMission
{
    /// <summary>
    /// Set once the reinforcement spawners exist; it prevents them from being created a second
    /// time.
    /// </summary>
    private bool EnemySpawned = false;
    /// <summary>
    /// IDs of the two groups that can trigger reinforcements; each is -1 until setup assigns it.
    /// </summary>
    private int m_sanda01ID = -1;
    private int m_sanda02ID = -1;
    
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 14;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Each difficulty is a separate if block rather than a switch, and a value outside 1 to 3
        // creates no bandit spawners, leaving both IDs at -1.
        if (GetMissionDifficulty() == 1)
        {
            // Difficulty 1 places four mixed bandits on the Road2 path, two led swordsmen on
            // Patrol4, and a third group that arrives after an InitialDelay of 20.
            m_sanda01ID = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "BanditSwordsmenWithArchers",
                PathName = "Road2",
                EnemyNumber = 4,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel()
            });
            
            m_sanda02ID = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "BanditSwordsmenWithLeader",
                PathName = "Patrol4",
                EnemyNumber = 2,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel()
            });
            
            // This group picks a road path by type rather than by name, and its ID isn't kept, so
            // OnGroupDestroyed never compares against it.
            this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "BanditSwordsmenWithLeader",
                PathType = ECombatPathType.Road,
                EnemyNumber = 3,
                InitialDelay = 20f,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel()
            });
        }
        
        // Difficulty 2 moves the first group to Patrol2 and gives the Patrol4 group one more
        // swordsman and one more level (a level-5 mission spawns it at level 6). The road group
        // comes in at 18 with four bandits.
        if (GetMissionDifficulty() == 2)
        {
            m_sanda01ID = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "BanditSwordsmenWithArchers",
                PathName = "Patrol2",
                EnemyNumber = 4,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel()
            });
            
            m_sanda02ID = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "BanditSwordsmenWithLeader",
                PathName = "Patrol4",
                EnemyNumber = 3,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel()+1
            });
            
            this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "BanditSwordsmenWithLeader",
                PathType = ECombatPathType.Road,
                EnemyNumber = 4,
                InitialDelay = 18f,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel()
            });
        }
        
        // Difficulty 3 grows the Patrol4 group to four. The road group arrives at 16, one level
        // higher, with a SpawnDelay of 6.
        if (GetMissionDifficulty() == 3)
        {
            m_sanda01ID = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "BanditSwordsmenWithArchers",
                PathName = "Patrol2",
                EnemyNumber = 4,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel()
            });
            
            m_sanda02ID = CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "BanditSwordsmenWithLeader",
                PathName = "Patrol4",
                EnemyNumber = 4,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel()+1
            });
            
            this.CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "BanditSwordsmenWithLeader",
                PathType = ECombatPathType.Road,
                EnemyNumber = 4,
                InitialDelay = 16f,
                TotalGroupsToSpawn = 1,
                EnemyLevel = GetMission().GetEnemyLevel()+1,
                SpawnDelay = 6f
            });
        }
        
        // Passive animal spawners, each drawing its own random direction, a start delay of 15 to
        // 45 and a gap of 30 to 60.
        this.CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15, 45),
            SpawnDelay = FGRandom.GetRandomFloat(30, 60),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });
        
        this.CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveHard,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15, 45),
            SpawnDelay = FGRandom.GetRandomFloat(30, 60),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });
        
    }
    
    /// <summary>
    /// Receives the spawner ID of every destroyed group; only the two tracked IDs matter, and only
    /// the first matching call does anything.
    /// </summary>
    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        if ((m_sanda01ID == spawnerID || m_sanda02ID == spawnerID) && EnemySpawned ==false)
        {
            // The flag is set before any spawner is created, so the reinforcement block runs at
            // most once per mission instance.
            EnemySpawned = true;
            
            // Each difficulty creates three repeating reinforcement spawners: one bush group a
            // level above the mission, a road group on the forward path, and a second bush group
            // at mission level.
            if (GetMissionDifficulty() == 1)
            {
                // At difficulty 1 the higher-level bush group is archers and the other two are
                // swordsmen, three per group, with InitialDelay values of 8, 20 and 12.
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditArchers",
                    PathType = ECombatPathType.Bush,
                    EnemyNumber = 3,
                    InitialDelay = 8f,
                    PathReversed = FGRandom.GetRandomBool(),
                    TotalGroupsToSpawn = 0,
                    EnemyLevel = GetMission().GetEnemyLevel()+1,
                    SpawnDelay = 28f
                });
                
                // The road group always uses the forward path, while both bush groups pick a
                // random direction.
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    PathType = ECombatPathType.Road,
                    EnemyNumber = 3,
                    InitialDelay = 20f,
                    PathReversed = false,
                    TotalGroupsToSpawn = 0,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    SpawnDelay = 30f
                });
                
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    PathType = ECombatPathType.Bush,
                    EnemyNumber = 3,
                    InitialDelay = 12f,
                    PathReversed = FGRandom.GetRandomBool(),
                    TotalGroupsToSpawn = 0,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    SpawnDelay = 22f
                });
            }
            
            // Difficulty 2 swaps the roles: the higher-level bush group is swordsmen and the
            // mission-level bush group is archers, four per group. Each InitialDelay is one or two
            // seconds shorter than at difficulty 1.
            if (GetMissionDifficulty() == 2)
            {
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    PathType = ECombatPathType.Bush,
                    EnemyNumber = 4,
                    InitialDelay = 7f,
                    PathReversed = FGRandom.GetRandomBool(),
                    TotalGroupsToSpawn = 0,
                    EnemyLevel = GetMission().GetEnemyLevel()+1,
                    SpawnDelay = 28f
                });
                
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    PathType = ECombatPathType.Road,
                    EnemyNumber = 4,
                    InitialDelay = 18f,
                    PathReversed = false,
                    TotalGroupsToSpawn = 0,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    SpawnDelay = 30f
                });
                
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditArchers",
                    PathType = ECombatPathType.Bush,
                    EnemyNumber = 4,
                    InitialDelay = 11f,
                    PathReversed = FGRandom.GetRandomBool(),
                    TotalGroupsToSpawn = 0,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    SpawnDelay = 22f
                });
            }
            
            // Difficulty 3 keeps the difficulty 2 makeup and shortens the InitialDelay values
            // again, to 6, 16 and 10; SpawnDelay stays 28, 30 and 22 at every difficulty.
            if (GetMissionDifficulty() == 3)
            {
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    PathType = ECombatPathType.Bush,
                    EnemyNumber = 4,
                    InitialDelay = 6f,
                    PathReversed = FGRandom.GetRandomBool(),
                    TotalGroupsToSpawn = 0,
                    EnemyLevel = GetMission().GetEnemyLevel()+1,
                    SpawnDelay = 28f
                });
                
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditSwordsmen",
                    PathType = ECombatPathType.Road,
                    EnemyNumber = 4,
                    InitialDelay = 16f,
                    PathReversed = false,
                    TotalGroupsToSpawn = 0,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    SpawnDelay = 30f
                });
                
                CreateSpawner(new SpawnConfig
                {
                    EnemyGroupBaseName = "BanditArchers",
                    PathType = ECombatPathType.Bush,
                    EnemyNumber = 4,
                    InitialDelay = 10f,
                    PathReversed = FGRandom.GetRandomBool(),
                    TotalGroupsToSpawn = 0,
                    EnemyLevel = GetMission().GetEnemyLevel(),
                    SpawnDelay = 22f
                });
            }
        }
    }
}
