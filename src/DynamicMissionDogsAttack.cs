/*
 * Sets up a kill-count mission around attack dogs. The target count depends on difficulty, and
 * only entities reporting IsAggressive pass the kill check. Two dog groups are tracked by spawner
 * ID and replaced when destroyed. Whenever any group is destroyed, the active enemy count is read,
 * and a further handler group spawns if three or fewer remain.
 */
using System.Collections.Generic;

public class DynamicMissionDogsAttack : KillEnemiesMission
{
    bool spawnedatMiddle = false;
    int m_AttackDogID01 = -1;
    int m_AttackDogID02 = -1;
    int my_enemy = -1;
    List<int> deadGroups = new List<int>();

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        // Despite the method name, every difficulty is handled here: Easy 28, Medium 21, and any
        // other value 17.
        if (GetMissionDifficulty() == (int)MatchDifficultyLevel.Easy)
        {
            return 28;
        }
        else if (GetMissionDifficulty() == (int)MatchDifficultyLevel.Medium)
        {
            return 21;
        }
        else
        {
            return 17;
        }
    }

    protected override int GetEnemiesTypeAllowedToKillMask()
    {
        return 3;
    }

    protected override bool AllowedToKillCheck(CombatEntity entity)
    {
        return entity.IsAggressive;
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Only these two IDs are stored; the Patrol3 swordsmen are not tracked, so they are never
        // replaced.
        m_AttackDogID01 = SpawnDefaultUnit("AttackDogsWithHandler", 3, "Patrol1");
        m_AttackDogID02 = SpawnDefaultUnit("AttackDogsWithHandler", 3, "Patrol4r");
        SpawnDefaultUnit("SwordsmenBasic", 2, "Patrol3");
        
        CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveEasy,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 35f),
            SpawnDelay = FGRandom.GetRandomFloat(30f, 40f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1,
        });

        CreateSpawner(new SpawnConfig
        {
            GroupType = EnemyGroupType.AnimalPassiveHard,
            PathType = ECombatPathType.Bush,
            PathReversed = FGRandom.GetRandomBool(),
            InitialDelay = FGRandom.GetRandomFloat(15f, 35f),
            SpawnDelay = FGRandom.GetRandomFloat(30f, 40f),
            TotalGroupsToSpawn = 0,
            EnemyLevel = 1,
        });
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        deadGroups.Add(spawnerID);
        // The count is read before the replacement spawns below, so those new groups do not affect
        // this check.
        my_enemy = this.m_combatController.GetActiveEntities(CombatAlliance.Enemy).Count;

        if (spawnerID == m_AttackDogID01)
        {
           // Patrol1's group is replaced on Road by plain AttackDogs, not by handlers, with a
           // random direction.
           m_AttackDogID01 = SpawnDefaultUnit("AttackDogs", 3, ECombatPathType.Road,15f,1f,1,FGRandom.GetRandomBool());
        }
        if (spawnerID == m_AttackDogID02)
        {
            m_AttackDogID02 = SpawnDefaultUnit("AttackDogsWithHandler", 3, ECombatPathType.Bush, 25f,1f, 1, FGRandom.GetRandomBool());
        }
        // For example, with 3 active enemies an extra handler group spawns; with 4, none does. The
        // count is then read again into my_enemy.
        if (my_enemy <=3)
        {
            SpawnDefaultUnit("AttackDogsWithHandler", 3, ECombatPathType.Road,1f,1f,1,FGRandom.GetRandomBool());
            my_enemy = this.m_combatController.GetActiveEntities(CombatAlliance.Enemy).Count;
        }
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        if (entity.IsPlayerControllable && (collider == "Middle") && (!this.spawnedatMiddle))
        {
            this.spawnedatMiddle = true;

        }
    }
}
