/*
 * Sets up a reach-waypoint mission whose collider name is "Top", with CompleteWhenOneEnters
 * returning true. Setup places a health box and a campfire navmesh obstacle. It adds four single
 * sentries, three easy archery towers and five fungi bombs. A road spawner sends two groups of
 * four, 32 seconds apart. No per-frame or event logic is added beyond setup.
 */
using UnityEngine;

public class QuestMissionForgottenPath02 : ReachWaypointMission
{	

	/// <summary>
	/// Returns true for the base class's CompleteWhenOneEnters option.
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
		
		DeployEnemy( new EnemyConfig(){ CharID = "HealthBox", PathName = "ObjectSmall2" } );
		// The campfire prefab comes from the combat loader's asset lookup and is used as a navmesh
		// obstacle.
		SpawnNavmeshObstacle( MonoSingleton<CombatLoader>.Instance.GetPrefab( ECombatAsset.Campfire ), "Campfire", 1);
		
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenBasic3", PathName = "Sentry1", EnemyNumber = 1} );
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenBasic3", PathName = "Sentry2", EnemyNumber = 1} );
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenBasic3", PathName = "Sentry3", EnemyNumber = 1} );	
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenBasic3", PathName = "Sentry4", EnemyNumber = 1} );	
		
		DeployEnemy( new EnemyConfig(){ CharID = "ArcheryTowerEasy", PathName = "_QuestTower" } );
		DeployEnemy( new EnemyConfig(){ CharID = "ArcheryTowerEasy", PathName = "ObjectLarge4" } );
		DeployEnemy( new EnemyConfig(){ CharID = "ArcheryTowerEasy", PathName = "ObjectLarge5" } );
		DeployEnemy( new EnemyConfig(){ CharID = "FungiBomb", PathName = "ObjectSmall6" } );
		DeployEnemy( new EnemyConfig(){ CharID = "FungiBomb", PathName = "ObjectLarge3" } );
		DeployEnemy( new EnemyConfig(){ CharID = "FungiBomb", PathName = "HidingSpot5" } );
		DeployEnemy( new EnemyConfig(){ CharID = "FungiBomb", PathName = "ObjectSmall5" } );
		DeployEnemy( new EnemyConfig(){ CharID = "FungiBomb", PathName = "ObjectSmall4" } );	
		
		// Two groups of four on the Road3v path, 32 seconds apart.
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenBasic2", PathName = "Road3v", EnemyNumber = 4, SpawnDelay = 32, TotalGroupsToSpawn = 2} );
				
	}


}
