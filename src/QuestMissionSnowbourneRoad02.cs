/*
 * Runs a kill-enemies mission that sets 11 kills for medium difficulty. Setup places a
 * bomb-chicken auto spawner, two archery towers and two archer sentries. The first time a player
 * ally enters _QuestTriggerVolume1, a swordsman group and a reversed archer patrol are spawned and
 * their ids stored. OnGroupDestroyed sets a flag for each of those groups, and when both flags are
 * set, Update clears them and starts a repeating archer spawner every 40 units of SpawnDelay with
 * TotalGroupsToSpawn 0.
 */
using UnityEngine;

/// <summary>
/// Player has to kill enemies along the road.
/// </summary>
public class QuestMissionSnowbourneRoad02 : KillEnemiesMission
{
    /// <summary>
    /// -1 means the trigger has not fired yet, and the check on it keeps the ambush to one spawn.
    /// </summary>
    private int m_chickenDefenceTeam01ID = -1;
    private int m_ArcherPatrol = -1;
    /// <summary>
    /// Both flags must be true together before Update acts.
    /// </summary>
    bool chickenDefenceTeam01IDead = false;
    bool ArcherPatrolDead = false;

    #region KillEnemiesMission implementation

    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 11;
    }

    protected override int GetEnemiesTypeAllowedToKillMask()
    {
        return 21;
    }
    #endregion

    #region Mission overrides

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        CreateAutoObjectSpawner("BombChickenCage", "BombChickens", "_QuestBombChickens1", 15f);
        DeployEnemy("ArcheryTower", "_QuestArcheryTower1", false, GetMission().GetEnemyLevel());
        DeployEnemy("ArcheryTower", "ObjectLarge6", false, GetMission().GetEnemyLevel());        
        SpawnUnit("ArchersBasic3", 1, "Sentry12");
        SpawnUnit("ArchersBasic3", 1, "Sentry13");

    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);
        if (entity.IsPlayerAlly)
        {
            // The collider name must match and the stored id must still be -1; once the spawn sets
            // the id, later entries do nothing.
            if(collider == "_QuestTriggerVolume1") 
            if(m_chickenDefenceTeam01ID == -1)
            {
                m_chickenDefenceTeam01ID = SpawnUnit("SwordsmenBasic2", 5, "Road2", 6f);
                // Two archers walk Bush1 in reverse, and the id is kept so their destruction can
                // be detected.
                m_ArcherPatrol = CreateSpawner(new SpawnConfig
                {
                    EnemyGroupName = "ArchersBasic2",
                    EnemyNumber = 2,
                    PathName = "Bush1",
                    PathReversed = true
                });

            }
        }
    }

    /// <summary>
    /// Uses the overload that also passes the last dead entity, and calls the base first.
    /// </summary>
    public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
    {
        base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);

        if (spawnerID == m_chickenDefenceTeam01ID)
        {
            chickenDefenceTeam01IDead = true;            
        }
        if (spawnerID == m_ArcherPatrol)
        {
            ArcherPatrolDead = true;
        }
        
    }


    void Update()
    {
        if (chickenDefenceTeam01IDead && ArcherPatrolDead)
        {
            // Clearing the flags stops Update from creating another spawner; the repeating
            // spawner created here keeps spawning on its own.
            ArcherPatrolDead = false; 
            chickenDefenceTeam01IDead = false;
            // The new id replaces m_ArcherPatrol. Because the swordsman group is never recreated,
            // its flag stays false, so this branch cannot fire again even if the new archers are
            // destroyed.
            m_ArcherPatrol = CreateSpawner(new SpawnConfig
            {
                EnemyGroupName = "ArchersBasic2",
                EnemyNumber = 2,
                PathName = "Bush1",
                InitialDelay = 5.0f,
                PathReversed = true,
                SpawnDelay = 40.0f,
                TotalGroupsToSpawn = 0
            });
        }
    }
    #endregion
}
