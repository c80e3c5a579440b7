/*
 * Runs a reach-waypoint page that completes when one unit enters the "Top" collider, with Emelia's
 * survival as the secondary objective. Setup places campfires, a food box, sentries, tents,
 * patrols and an alchemist bomb tower, and caches the tower's fire-point path. The first time a
 * player ally enters "Upper", the tower is pushed into FireAtPoint along those points. Update then
 * watches the tower's health and pops that state as soon as the tower has taken any damage. Two
 * flags make each of these transitions happen at most once.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestMissionLostForest01 : ReachWaypointMission
{
    private const string CampfireObject1 = "Campfire";
    private const string CampfireObject2 = "_QuestCampfire2";

    CombatEntity BombTower1;
    CombatPath firePoints1;

    bool towerFiring = false;
    bool towerAttacked = false;

	/// <summary>
	/// Built once and returned on each GetSecondaryObjectiveCharList call.
	/// </summary>
	List<string> m_emelia = new List<string>{ "Emelia" };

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
		return m_emelia;
	}

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Get our firePoints
        firePoints1 = m_currentPage.GetPathByName("_QuestFirePoints1");

        // Spawn in food box/ camp fire
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), CampfireObject1, 1);
        DeployEnemy("FoodBox", "ObjectSmall1", false, GetMission().GetEnemyLevel());

        // Sentry
        CreateSpawner( new SpawnConfig{EnemyGroupName="ArchersBasic3", PathName="Sentry1", EnemyNumber=1} );
        CreateSpawner( new SpawnConfig{EnemyGroupName="SwordsmenBasic3", PathName="Sentry2", EnemyNumber=1} );
        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic3", PathName = "Sentry3", EnemyNumber = 1 });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic3", PathName = "Sentry4", EnemyNumber = 1 });

        // Campfire A Sentries
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), CampfireObject2, 1);
        CreateSpawner( new SpawnConfig{EnemyGroupName="SwordsmenBasic3", PathName="_QuestCampfire2_U", EnemyNumber=1} ); 
        CreateSpawner( new SpawnConfig{EnemyGroupName="ArchersBasic3", PathName="_QuestCampfire2_D", EnemyNumber=1} ); 
        CreateSpawner( new SpawnConfig{EnemyGroupName="ArchersBasic3", PathName="_QuestCampfire2_L", EnemyNumber=1} ); 
        CreateSpawner( new SpawnConfig{EnemyGroupName="SwordsmenBasic3", PathName="_QuestCampfire2_R", EnemyNumber=1} ); 
        
        // Campfire B Sentries
        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "_QuestCampfire3", 1);
        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic3", PathName = "_QuestCampfire3_U", EnemyNumber = 1 }); 
        CreateSpawner(new SpawnConfig { EnemyGroupName = "ArchersBasic3", PathName = "_QuestCampfire3_D", EnemyNumber = 1 });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic3", PathName = "_QuestCampfire3_L", EnemyNumber = 1 });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic3", PathName = "_QuestCampfire3_R", EnemyNumber = 1 }); 
    
        // Tents
        DeployEnemy( new EnemyConfig { CharID = "Tent", PathName="ObjectLarge3"} );
        DeployEnemy( new EnemyConfig { CharID = "Tent", PathName="ObjectLarge6"});
        
        // Bomb Tower
        BombTower1 = DeployEnemy( new EnemyConfig { CharID = "AlchemistTowerMedium", PathName = "_questObjectLarge" });

        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic3", PathName = "_QuestPatrol1", EnemyNumber = 1 });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "SwordsmenBasic3", PathName = "_QuestPatrol2", EnemyNumber = 1 });
        CreateSpawner(new SpawnConfig { EnemyGroupName = "ArchersBasic4", PathName = "_QuestPatrol3", EnemyNumber = 2 });
    }

    protected void Update()
    {
        // Stop our tower firing once the player has attacked it
        if (towerFiring)
        {
            // Health below 1.0 means any damage at all, so a tower at 0.99 stops firing; a tower
            // hit before it started firing pops on the first Update after the push, because its
            // health is already below 1.
            if (BombTower1.GetHealthNormalised() < 1.0f && !towerAttacked)
            {
                // Attacked it, inform once
                towerAttacked = true;
                // Undoes the Push made in OnEntityEntered; towerAttacked keeps later frames from
                // popping again.
                BombTower1.Pop();
            }
        }
    }

    /// <summary>
    /// Raised when an entity enters a trigger
    /// </summary>
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
		// The base handler runs first, so the waypoint mission's own trigger handling is kept
		// alongside the tower logic.
		base.OnEntityEntered(entity, collider);
        if (entity.IsPlayerAlly)
        {
            if (collider == "Upper")
            {				
                if (!towerFiring)
                {
                    // Push the tower off
                    towerFiring = true;
                    // towerFiring is set before the push, and it also enables the health check in
                    // Update.
                    BombTower1.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePoints1));
                }
            }
        }
    }
}
