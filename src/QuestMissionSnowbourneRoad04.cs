/*
 * Runs a reach-waypoint mission that completes as soon as one player unit enters the collider
 * named "Top". Setup places a tent auto spawner, two medium alchemist towers, a dog patrol and
 * twelve bomb barrels. The first time a player ally enters _QuestTrigger1, a swordsman group and
 * an archer group are spawned once.
 */
using UnityEngine;

/// <summary>
/// Snowbourne_Road02_Quest
/// Player has to finish the quest reaching specific point of the level with his hero(es).
/// </summary>
public class QuestMissionSnowbourneRoad04 : ReachWaypointMission
{
    private int m_EnemyGroup01ID = -1;
    #region ReachWaypointMission implementation

    /// <summary>
    /// Returning true means a single unit entering is enough, rather than needing more of the
    /// party.
    /// </summary>
    protected override bool CompleteWhenOneEnters()
    {
        return true;
    }

    protected override string NameOfCollider()
    {
        return "Top";
    }


    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();
        CreateAutoObjectSpawner("Tent", "SwordsmenBasic2", "_QuestTentSpawner1", 15);
        DeployEnemy("AlchemistTowerMedium", "_QuestTower1", false, GetMission().GetEnemyLevel());        
        DeployEnemy("AlchemistTowerMedium", "_QuestTower2", false, GetMission().GetEnemyLevel());
        SpawnUnit("AttackDogsWithHandler2",3,"_QuestPatrol1");
        // Runs i from 1 to 12 inclusive, building names _QuestBombBarrel1 through
        // _QuestBombBarrel12.
        for(int i = 1; i <= 12; i++)
        {
            DeployEnemy("BombBarrel", "_QuestBombBarrel"+i, false, GetMission().GetEnemyLevel());
        }
    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);
        if(entity.IsPlayerAlly)
        {
            // Only the swordsman id is stored, and its -1 check keeps both groups from spawning
            // more than once.
            if(collider == "_QuestTrigger1")
                if(m_EnemyGroup01ID == -1)
                {
                    m_EnemyGroup01ID = SpawnUnit("SwordsmenBasic3",3,"_QuestRoad1");
                    SpawnUnit("ArchersBasic3", 2, "_QuestBridge1", 10f);
                }
        }
    }
    #endregion
}
