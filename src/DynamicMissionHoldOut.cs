/*
 * Runs a timed survival mission. Setup schedules a fixed list of enemy units on patrol, road and
 * bush paths, places two archery towers and starts the ambient animal spawners. OnPlayerDeployed
 * starts the survival timer. On hard, destroying the first of the towers drops one health box on
 * that tower's path.
 */
using System;
using JsonFx.Json;
using UnityEngine;

public class DynamicMissionHoldOut : SurvivalMission
{
	//hold out for time
	// enemy waves come along roads and bushes, two archery towers are placed

	private CombatEntity my_towerID01 = null;
	private CombatEntity my_towerID02 = null;
	
	/// <summary>
	/// Slot numbers appended to ObjectLarge; they are fixed at 1 and 3, so the towers go on
	/// ObjectLarge1 and ObjectLarge3.
	/// </summary>
	private int my_Rand1 = -1;
	private int my_Rand2 = -1;
	
	/// <summary>
	/// Set once the single health box has been deployed.
	/// </summary>
	private bool my_health = false;
	
	/// <summary>
	/// Two minutes of survival on medium.
	/// </summary>
	protected override TimeSpan SetMediumDifficultySurvivalTime ()
	{
		return TimeSpan.FromMinutes (2);
	}
	
	
	protected override void OnMissionSetup ()
	{
		base.OnMissionSetup ();
			
		//non archer units first
		SpawnDefaultUnit ("SwordsmenBasic", 3, "Patrol4", 0.0f, 1f);
		SpawnDefaultUnit ("SwordsmenBasicWithArchers", 3, ECombatPathType.Road, 5.0f, 1f);
		
		SpawnDefaultUnit ("HeavySwordsmenBasic", 2, ECombatPathType.Road, 25.0F, 1f);
		SpawnDefaultUnit ("SwordsmenBasic", 2, ECombatPathType.Road, 40.0f, 1f);
		
		SpawnDefaultUnit ("SwordsmenBasic", 2, ECombatPathType.Bush, 55.0f, 1f);
		SpawnDefaultUnit ("SwordsmenBasic", 3, ECombatPathType.Bush, 65.0f, 1f);
	
		SpawnDefaultUnit ("SwordsmenBasicWithArchers", 2, ECombatPathType.Road, 75.0f, 1f);
		
		SpawnDefaultUnit ("SwordsmenBasic", 2, ECombatPathType.Bush, 90.0f, 1f);
		SpawnDefaultUnit ("SwordsmenBasic", 2, ECombatPathType.Road, 95.0f, 1f);
		SpawnDefaultUnit ("HeavySwordsmenBasic", 2, ECombatPathType.Road, 99.0f, 1f);
		SpawnDefaultUnit ("SwordsmenBasic", 2, ECombatPathType.Road, 105.0f, 1f);

		SpawnDefaultUnit ("SwordsmenBasic", 2, ECombatPathType.Bush, 115.0f, 1f);
		
		SpawnDefaultUnit ("SwordsmenBasicWithArchers", 3, ECombatPathType.Road, 125.0f, 1f);
		
		
		SpawnDefaultUnit ("SwordsmenBasic", 3, ECombatPathType.Road, 132.0f, 1f);
		
		//archers
		
		SpawnDefaultUnit ("ArchersBasic", 2, ECombatPathType.Bush, 138.0f, 1f);
		
		//normal units again final
		
		SpawnDefaultUnit ("SwordsmenBasic", 2, ECombatPathType.Road, 148.0f, 1f);
		SpawnDefaultUnit ("SwordsmenBasic", 2, ECombatPathType.Bush, 155.0f, 1f);
		
		my_Rand1 = 1;
		my_Rand2 = 3;
		
		//should be towers, do not change this
		my_towerID01 = DeployEnemy ("ArcheryTowerEasy","ObjectLarge" + my_Rand1,false,GetMission().GetEnemyLevel());
		my_towerID02 = DeployEnemy ("ArcheryTowerEasy","ObjectLarge" + my_Rand2,false,GetMission().GetEnemyLevel());
		
		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveEasy,

			PathType = ECombatPathType.Bush,

			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15.0f,45.0f),
			SpawnDelay = FGRandom.GetRandomFloat(30.0f,60.0f),
			TotalGroupsToSpawn = 0,//spawn forever
			EnemyLevel = 1
		});
		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveHard,

			PathType = ECombatPathType.Bush,

			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15.0f,45.0f),
			SpawnDelay = FGRandom.GetRandomFloat(30.0f,60.0f),
			TotalGroupsToSpawn = 0,//spawn forever
			EnemyLevel = 1
		});
	}
	
	public override void OnEntityDestroyed (CombatEntity entity)
	{
		base.OnEntityDestroyed (entity);
		
		if(entity == my_towerID01 || entity == my_towerID02)//if its a tower
		{
			if(!my_health && GetMissionDifficulty () == 3)//if its difficulty is hard
			{
				my_health = true;
				// The box is deployed on the destroyed tower's path name, and my_health keeps it
				// to one box even if both towers fall.
				DeployEnemy ("HealthBox",entity.Path.name,false,GetMission().GetEnemyLevel());
			}
		}
	}
	
	protected override void OnPlayerDeployed ()
	{
		StartSurvivalTimer ();
	}
}
