/*
 * Runs a kill-count mission in which bandit groups are replaced as they fall: setup spawns one
 * swordsman group and one archer group on patrol paths plus two passive animal spawners, and
 * OnGroupDestroyed compares each destroyed spawner's ID with the stored IDs to spawn the next
 * group on a bush path in a random direction. Swordsman groups chain from first to second to
 * third, and the third stores its own replacement's ID, so it keeps coming back. The archer chain
 * ends after one more group whose ID isn't kept.
 */
using UnityEngine;

public class DynamicMissionBackupBandits : KillEnemiesMission
{
    /// <summary>
    /// Each ID starts at -1 and is replaced by the value SpawnDefaultUnit returns, so
    /// OnGroupDestroyed can match a destroyed group to its slot.
    /// </summary>
    private int m_Swordsman1ID = -1;
    private int m_Swordsman2ID = -1;
    private int m_Swordsman3ID = -1;
    private int m_Archer1ID = -1;
    private int m_Archer2ID = -1;
    
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 10;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_Swordsman1ID = SpawnDefaultUnit("BanditSwordsmen", 1, "Patrol1");
        m_Archer1ID = SpawnDefaultUnit("BanditArchers", 1, "Patrol1r");
        
        // Each animal spawner draws its own random direction, a start delay between 15 and 45 and
        // a gap between 30 and 60.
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
    
    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        if (spawnerID == m_Swordsman1ID)
        {
            this.m_Swordsman2ID = SpawnDefaultUnit("BanditSwordsmen", 1, ECombatPathType.Bush,0, 0,1, FGRandom.GetRandomBool());
        }
        
        if (spawnerID == m_Archer1ID)
        {
            this.m_Archer2ID = SpawnDefaultUnit("BanditArchers", 1, ECombatPathType.Bush, 0, 0, 1, FGRandom.GetRandomBool());
        }
        
        if (spawnerID == m_Swordsman2ID)
        {
            // Only the second argument differs from the earlier swordsman spawns, rising from 1 to
            // 2.
            this.m_Swordsman3ID = SpawnDefaultUnit("BanditSwordsmen", 2, ECombatPathType.Bush, 0, 0, 1, FGRandom.GetRandomBool());
        }
        
        if (spawnerID == m_Archer2ID)
        {
            // This spawn's ID is discarded, so its destruction matches no branch and nothing
            // follows it.
            SpawnDefaultUnit("BanditArchers", 1, ECombatPathType.Bush, 0, 0, 1, FGRandom.GetRandomBool());

        }
        
        if (spawnerID == m_Swordsman3ID)
        {
            this.m_Swordsman3ID = SpawnDefaultUnit("BanditSwordsmen", 2, ECombatPathType.Bush, 0, 0, 1, FGRandom.GetRandomBool());
        }
        

    }
}
