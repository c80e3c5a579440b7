/*
 * Runs a harder kill-count mission as a chain of paired waves. Setup spawns the first wave
 * according to mission difficulty plus two passive animal spawners, OnGroupDestroyed only turns
 * destroyed spawner IDs into per-group death flags, and Update reads those flags to start the next
 * wave once both tracked groups of the current wave are gone. Waves two to four each draw a random
 * path number and direction that both of their groups share, so the pair comes from matching Bush
 * and Road paths. The flags are the only link between the methods, so each wave's IDs must be
 * stored when it spawns for its deaths to be noticed.
 */
using UnityEngine;

public class DynamicMissionBackupHard : KillEnemiesMission
{
    /// <summary>
    /// Spawner IDs of the tracked groups in each wave; each stays -1 until its wave spawns, and the
    /// Road1 archers of wave one have none.
    /// </summary>
    private int m_Swordsman1ID = -1;
    private int m_Swordsman2ID = -1;
    private int m_Swordsman3ID = -1;
    private int m_Swordsman4ID = -1;
    private int m_Archer2ID = -1;
    private int m_Archer4ID = -1;
    private int m_Alchemist1ID = -1;
    private int m_Alchemist3ID = -1;

    
    /// <summary>
    /// Per-group death flags set by OnGroupDestroyed, plus one spawned flag per wave that keeps
    /// Update from starting the same wave again on later calls.
    /// </summary>
    private bool m_Swordsman1Dead = false;
    private bool m_Alchemist1Dead = false;
    private bool secondWaveSpawned = false;
    private bool m_Swordsman2Dead = false;
    private bool m_Archers2Dead = false;
    private bool thirdWaveSpawned = false;
    private bool m_Swordsman3Dead = false;
    private bool m_Alchemist3Dead = false;
    private bool forthWaveSpawned = false;
    private bool m_Swordsman4Dead = false;
    private bool m_Alchemist4Dead = false;
    private bool fithWaveSpawned = false;
    
    /// <summary>
    /// Path suffix and direction drawn afresh for each wave and shared by both of its groups.
    /// </summary>
    private int bushnumber =-1;
    private bool bushDirection = false;
    /// <summary>
    /// Cached difficulty, read again by every wave switch in Update; it is 1 until OnMissionSetup
    /// runs.
    /// </summary>
    private int Missiondifficulty = 1;
    
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 20;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        
        Missiondifficulty = GetMissionDifficulty();
        
        // Values other than 1, 2 or 3 match no case, so no first wave is spawned here.
        switch (Missiondifficulty)
        {
        // Only the second argument changes with difficulty: 3, 1 and 2 at level 1, then 3, 1 and 3
        // at level 2, and 4, 2 and 3 at level 3.
        case 1:
        m_Swordsman1ID = SpawnDefaultUnit("SwordsmenWithHeavy", 3, "Patrol5");
        m_Alchemist1ID = SpawnDefaultUnit("AlchemistBasic", 1, "Patrol1");
        // The ID of the Road1 archer group is discarded, so that group plays no part in starting
        // wave two.
        SpawnDefaultUnit("ArchersBasic", 2, "Road1", 10,35, 1, false);
        break;
        
        case 2:
        m_Swordsman1ID = SpawnDefaultUnit("SwordsmenWithHeavy", 3, "Patrol5");
        m_Alchemist1ID = SpawnDefaultUnit("AlchemistBasic", 1, "Patrol1");
        SpawnDefaultUnit("ArchersBasic", 3, "Road1", 10,35, 1, false);
        break;
        
        case 3:
        m_Swordsman1ID = SpawnDefaultUnit("SwordsmenWithHeavy", 4, "Patrol5");
        m_Alchemist1ID = SpawnDefaultUnit("AlchemistBasic", 2, "Patrol1");
        SpawnDefaultUnit("ArchersBasic", 3, "Road1", 10,35, 1, false);
        break;
        
        }
        
        
        
        CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15, 45),
            SpawnDelay = FGRandom.GetRandomFloat(30, 60),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1
        });
        
        CreateSpawner(new SpawnConfig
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
    /// Only records which tracked group died and leaves spawning to Update; an ID that matches none
    /// of the stored ones, such as an animal group's, changes nothing.
    /// </summary>
    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {

        if (spawnerID == m_Swordsman1ID)
            m_Swordsman1Dead = true;

        if (spawnerID == m_Alchemist1ID)
            m_Alchemist1Dead = true;

        if (spawnerID == m_Swordsman2ID)
            m_Swordsman2Dead = true;

        if (spawnerID == m_Archer2ID)
            m_Archers2Dead = true;
        
        if (spawnerID == m_Swordsman3ID)
            m_Swordsman3Dead = true;

        if (spawnerID == m_Alchemist3ID)
            m_Alchemist3Dead = true;

        if (spawnerID == m_Swordsman4ID)
            m_Swordsman4Dead = true;

        if (spawnerID == m_Archer4ID)
            m_Alchemist4Dead = true;
        
    }


    /// <summary>
    /// Checks the waves in order. Each block sets its spawned flag before spawning, so it runs only
    /// once until that flag is cleared.
    /// </summary>
    public void Update()
    {

        if (m_Swordsman1Dead && m_Alchemist1Dead && !secondWaveSpawned)
        {
        secondWaveSpawned = true;
        // Random.Range with int arguments excludes the upper bound, giving 1 to 4; for example, 3
        // yields the paths Bush3 and Road3.
        bushnumber = UnityEngine.Random.Range(1, 5);
        bushDirection = FGRandom.GetRandomBool();
            
       switch (Missiondifficulty)
       {
        case 1:
            // Wave two puts swordsmen on the Bush path and archers on the matching Road path, both
            // moving in the same drawn direction.
            m_Swordsman2ID = SpawnDefaultUnit("SwordsmenBasic", 3, "Bush"+bushnumber, 0, 0, 1, bushDirection);
            m_Archer2ID = SpawnDefaultUnit("ArchersBasic", 3, "Road"+bushnumber, 1, 0, 1, bushDirection);
            break;
        
        case 2:
            m_Swordsman2ID = SpawnDefaultUnit("SwordsmenBasic", 4, "Bush"+bushnumber, 0, 0, 1, bushDirection);
            m_Archer2ID = SpawnDefaultUnit("ArchersBasic", 3, "Road"+bushnumber, 1, 0, 1, bushDirection);
            break;
        
        case 3:
            m_Swordsman2ID = SpawnDefaultUnit("SwordsmenBasic", 4, "Bush"+bushnumber, 0, 0, 1, bushDirection);
            m_Archer2ID = SpawnDefaultUnit("ArchersBasic", 4, "Road"+bushnumber, 1, 0, 1, bushDirection);
            break;
       }
            
            // Starting wave two also clears the wave-four death flags and the last block's spawned
            // flag.
            m_Swordsman4Dead = false;
            m_Alchemist4Dead = false;
            fithWaveSpawned = false;
        
    }

        // Wave three reverses the pairing: heavy swordsmen on the Road path and alchemists on the
        // Bush path.
        if (m_Swordsman2Dead && m_Archers2Dead && !thirdWaveSpawned)
        {
        thirdWaveSpawned = true;
        bushnumber = UnityEngine.Random.Range(1, 5);
        bushDirection = FGRandom.GetRandomBool();
        
       switch (Missiondifficulty)
       {
        case 1:
            m_Swordsman3ID = SpawnDefaultUnit("HeavySwordsmenBasic", 3, "Road"+bushnumber, 0, 0, 1, bushDirection);
            m_Alchemist3ID = SpawnDefaultUnit("AlchemistBasic", 1, "Bush"+bushnumber, 1, 0, 1, bushDirection);
            break;
        
        case 2:
            m_Swordsman3ID = SpawnDefaultUnit("HeavySwordsmenBasic", 3, "Road"+bushnumber, 0, 0, 1, bushDirection);
            m_Alchemist3ID = SpawnDefaultUnit("AlchemistBasic", 2, "Bush"+bushnumber, 1, 0, 1, bushDirection);
            break;
        
        case 3:
            m_Swordsman3ID = SpawnDefaultUnit("HeavySwordsmenBasic", 4, "Road"+bushnumber, 0, 0, 1, bushDirection);
            m_Alchemist3ID = SpawnDefaultUnit("AlchemistBasic", 2, "Bush"+bushnumber, 1, 0, 1, bushDirection);
            break;
       }
 
        
        }

        // Wave four puts heavy swordsmen on Bush and archers on Road, with sizes again set by
        // difficulty.
        if (m_Swordsman3Dead && m_Alchemist3Dead && !forthWaveSpawned)
        {
        forthWaveSpawned = true;
        bushnumber = UnityEngine.Random.Range(1, 5);
        bushDirection = FGRandom.GetRandomBool();
    
       switch (Missiondifficulty)
       {
        case 1:
            m_Swordsman4ID = SpawnDefaultUnit("HeavySwordsmenBasic", 2, "Bush"+bushnumber, 0, 0, 1, bushDirection);
            m_Archer4ID = SpawnDefaultUnit("ArchersBasic", 3, "Road"+bushnumber, 1, 0, 1, bushDirection);
            break;
        
        case 2:
            m_Swordsman4ID = SpawnDefaultUnit("HeavySwordsmenBasic", 3, "Bush"+bushnumber, 0, 0, 1, bushDirection);
            m_Archer4ID = SpawnDefaultUnit("ArchersBasic", 3, "Road"+bushnumber, 1, 0, 1, bushDirection);
            break;
        
        case 3:
            m_Swordsman4ID = SpawnDefaultUnit("HeavySwordsmenBasic", 4, "Bush"+bushnumber, 0, 0, 1, bushDirection);
            m_Archer4ID = SpawnDefaultUnit("ArchersBasic", 3, "Road"+bushnumber, 1, 0, 1, bushDirection);
            break;
       }
            
        }
        
        // Clears the wave-two and wave-three death and spawned flags. Because m_Swordsman1Dead and
        // m_Alchemist1Dead stay true, the next Update call starts wave two again with a new path
        // number.
        if (m_Swordsman4Dead && m_Alchemist4Dead && !fithWaveSpawned)
        {
        forthWaveSpawned = true;
        secondWaveSpawned = false;
        m_Swordsman2Dead = false;
        m_Archers2Dead = false;
        thirdWaveSpawned = false;
        m_Swordsman3Dead = false;
        m_Alchemist3Dead = false;
        forthWaveSpawned = false;
        
    }       
        
        
    }
}
