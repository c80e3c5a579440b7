/*
 * Defines two waypoint missions that each override CompleteWhenOneEnters to return true and use
 * the collider named "Top". levelTourAllObjects additionally, after base setup, adds a campfire
 * navmesh obstacle and deploys six ObstacleCell and six WoodBox entities at the mission's enemy
 * level. It also creates one Deer spawner at each of Bush1 to Bush5, each with its own random
 * boolean and the same numeric settings.
 */
using UnityEngine;
using System.Timers;


public class levelTour : ReachWaypointMission
{
	public levelTour()
	{
	}
	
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
		// Adds nothing beyond base setup.
		base.OnMissionSetup();
	}
}

public class levelTourAllObjects : ReachWaypointMission
{
	public levelTourAllObjects()
	{
	}
	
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
		// Base setup runs before any of the extra objects are placed.
		base.OnMissionSetup();

        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
        // Each call deploys one entity, so these six lines place six ObstacleCell objects with
        // ObjectLarge paths.
        DeployEnemy("ObstacleCell", ECombatPathType.ObjectLarge, false, GetMission().GetEnemyLevel());
        DeployEnemy("ObstacleCell", ECombatPathType.ObjectLarge, false, GetMission().GetEnemyLevel());
        DeployEnemy("ObstacleCell", ECombatPathType.ObjectLarge, false, GetMission().GetEnemyLevel());
        DeployEnemy("ObstacleCell", ECombatPathType.ObjectLarge, false, GetMission().GetEnemyLevel());
        DeployEnemy("ObstacleCell", ECombatPathType.ObjectLarge, false, GetMission().GetEnemyLevel());
        DeployEnemy("ObstacleCell", ECombatPathType.ObjectLarge, false, GetMission().GetEnemyLevel());
        // Six WoodBox objects follow, using ObjectSmall paths.
        DeployEnemy("WoodBox", ECombatPathType.ObjectSmall, false, GetMission().GetEnemyLevel());
        DeployEnemy("WoodBox", ECombatPathType.ObjectSmall, false, GetMission().GetEnemyLevel());
        DeployEnemy("WoodBox", ECombatPathType.ObjectSmall, false, GetMission().GetEnemyLevel());
        DeployEnemy("WoodBox", ECombatPathType.ObjectSmall, false, GetMission().GetEnemyLevel());
        DeployEnemy("WoodBox", ECombatPathType.ObjectSmall, false, GetMission().GetEnemyLevel());
        DeployEnemy("WoodBox", ECombatPathType.ObjectSmall, false, GetMission().GetEnemyLevel());
        // GetRandomBool is called separately for each spawner, so the five bushes can get
        // different values on each run.
        CreateSpawner("Deer", "Bush1", FGRandom.GetRandomBool(), GetMission().GetEnemyLevel(), 2, 10.0f, 0, 40.0f);
        CreateSpawner("Deer", "Bush2", FGRandom.GetRandomBool(), GetMission().GetEnemyLevel(), 2, 10.0f, 0, 40.0f);
        CreateSpawner("Deer", "Bush3", FGRandom.GetRandomBool(), GetMission().GetEnemyLevel(), 2, 10.0f, 0, 40.0f);
        CreateSpawner("Deer", "Bush4", FGRandom.GetRandomBool(), GetMission().GetEnemyLevel(), 2, 10.0f, 0, 40.0f);
        CreateSpawner("Deer", "Bush5", FGRandom.GetRandomBool(), GetMission().GetEnemyLevel(), 2, 10.0f, 0, 40.0f);
	}
}
