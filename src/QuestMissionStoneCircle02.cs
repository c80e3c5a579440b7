/*
 * Runs a reach-waypoint mission that completes when an entity enters the "Top" collider, with hero
 * survival as the secondary objective. Setup places a food box, a campfire obstacle, tribe
 * sentries, road groups, a bog spawner and fungi bombs. The first time the tracked bog group is
 * destroyed, a longer bog patrol spawner takes its place. The first time a player ally enters
 * "Upper", a single aggressive animal spawner is created.
 */
using System.Collections.Generic;

public class QuestMissionStoneCircle02 : ReachWaypointMission
{
    #region Initialisation

    /// <summary>
    /// One-shot latch for the bog patrol: once true, OnGroupDestroyed never creates another patrol
    /// spawner.
    /// </summary>
    public bool spawnBogPatrol = false;
    /// <summary>
    /// Spawner ID that triggers the bog patrol, -1 until setup assigns it. After the patrol is
    /// created it holds the patrol's ID instead, but the latch keeps that group's destruction from
    /// doing anything more.
    /// </summary>
    public int m_bogEnemies = -1;
    /// <summary>
    /// Stays -1 until the animal spawner exists, so OnEntityEntered creates that spawner only once.
    /// </summary>
    public int m_AnimalsGenericID = -1;

    /// <summary>
    /// Returning true means a single entity entering the collider is enough.
    /// </summary>
    protected override bool CompleteWhenOneEnters()
    {
        return true;
    }

    protected override string NameOfCollider()
    {
        return "Top";
    }

    protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
    {
        return ScriptableMission.SecondaryObjType.HeroSurvive;
    }

    protected override List<string> GetSecondaryObjectiveCharList()
    {
        // No character list is supplied for the HeroSurvive objective.
        return null;
    }

    protected override void OnMissionSetup()
    {
        // Base setup runs before any of this mission's objects and spawners are placed.
        base.OnMissionSetup();

 
        DeployEnemy(new EnemyConfig() { CharID = "FoodBox", PathName = "ObjectLarge6" });
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

        //tribe sentrineos
        CreateSpawner( new SpawnConfig() { EnemyGroupName = "TribeAlchemists2", PathName = "Sentry1" , EnemyNumber = 1, 
										   TotalGroupsToSpawn = 1, Alliance = CombatAlliance.Enemy });
		CreateSpawner( new SpawnConfig() { EnemyGroupName = "TribeSwordsmen3", PathName = "Sentry2", EnemyNumber = 1, 
										   TotalGroupsToSpawn = 1, Alliance = CombatAlliance.Enemy });
		CreateSpawner( new SpawnConfig() { EnemyGroupName = "TribeSwordsmen3", PathName = "Sentry3" , EnemyNumber = 1, 
										   TotalGroupsToSpawn = 1, Alliance = CombatAlliance.Enemy });
		CreateSpawner( new SpawnConfig() { EnemyGroupName = "TribeAlchemists2", PathName = "Sentry4" , EnemyNumber = 1, 
										   TotalGroupsToSpawn = 1, Alliance = CombatAlliance.Enemy });
		
		//spawn groups
		CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeAlchemistsWithLeader1", PathName = "_SentryRoad1" , EnemyNumber = 3, 
											TotalGroupsToSpawn = 1 , Alliance = CombatAlliance.Enemy});
		CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeSwordsmen3", PathName = "_SentryRoad2", EnemyNumber = 3, 
											TotalGroupsToSpawn = 1 , Alliance = CombatAlliance.Enemy});
		CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeArchers3", PathName = "_SentryRoadLookout" , EnemyNumber = 1, 
											TotalGroupsToSpawn = 1 , Alliance = CombatAlliance.Enemy});
		CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeSwordsmen3", PathName = "_SentryRoad3" , EnemyNumber = 4, 
											TotalGroupsToSpawn = 1 , Alliance = CombatAlliance.Enemy});
		CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeAlchemists2", PathName = "Sentry12" , EnemyNumber = 1, 
											TotalGroupsToSpawn = 1 , Alliance = CombatAlliance.Enemy });
		//bog spawner
        CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeSwordsmen3", PathName = "Sentry5" , EnemyNumber = 1, 
											TotalGroupsToSpawn = 1 , Alliance = CombatAlliance.Enemy});
        // Only this spawner's ID is kept. The Sentry5 spawner's ID is discarded, so that group's
        // destruction triggers nothing here.
        m_bogEnemies = CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeArchers3", PathName = "Patrol4" , EnemyNumber = 2, 
											TotalGroupsToSpawn = 1 , Alliance = CombatAlliance.Enemy});
        
        //mushroom bombs
         DeployEnemy( new EnemyConfig() { CharID = "FungiBomb", PathName = "_BombFunghi02" } );
        DeployEnemy(new EnemyConfig() { CharID = "FungiBomb", PathName = "_BombFunghi04" });
        DeployEnemy(new EnemyConfig() { CharID = "FungiBomb", PathName = "_BombFunghi05" });
        DeployEnemy(new EnemyConfig() { CharID = "FungiBomb", PathName = "_BombFunghi06" });
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
        //spawn bogpatrol
        if (spawnerID == m_bogEnemies && spawnBogPatrol == false)
        {
            spawnBogPatrol = true;
            // Patrol of up to 10 groups of 2, with an initial delay of 30 and 40 between groups;
            // the returned ID overwrites the bog trigger.
            m_bogEnemies = CreateSpawner(new SpawnConfig() { EnemyGroupName = "TribeSwordsmen3", PathName = "_BogRoad" , EnemyNumber = 2, 
													TotalGroupsToSpawn = 10 , Alliance = CombatAlliance.Enemy , InitialDelay = 30, SpawnDelay = 40});
        }
		

    }

    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        base.OnEntityEntered(entity, collider);

        // The -1 check makes this fire only on the first ally entry into "Upper".
        if (entity.IsPlayerAlly && collider == "Upper" && m_AnimalsGenericID == -1)
        {
            // A random PathReversed lets the animal run the Bush1 path in either direction; it
            // appears after an initial delay of 15.
            m_AnimalsGenericID = CreateSpawner(new SpawnConfig() { GroupType = EnemyGroupType.AnimalAggressiveHard, PathName = "Bush1", PathReversed = FGRandom.GetRandomBool(), EnemyNumber = 1, InitialDelay = 15 });
        }

    }

    #endregion
}
