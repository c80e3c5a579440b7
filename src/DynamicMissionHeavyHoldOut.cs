/*
 * Runs a timed survival mission in which the player starts hidden near an enemy camp of sentries,
 * three tents and a campfire. OnPlayerDeployed starts the timer and hides the player groups. They
 * are revealed when a player unit enters the Middle collider, when a tracked sentry's group is
 * destroyed, or once Update sees the mission timer reach 15. At that point Update creates the
 * first two backup spawners. OnGroupDestroyed then chains further backups off each destroyed one,
 * and the stored IDs both match the dead group and, while still -1, let each follow-up spawn only
 * once.
 */
using System;
using JsonFx.Json;
using UnityEngine;

public class DynamicMissionHeavyHoldOut : SurvivalMission
{
	//mission setup:
	// hold out for the survival time, after 15 seconds enemies spawn along the road,
	// enemies have tents and a campfire

	private int BackupID01 = -1;
	private int BackupID02 = -1;
	private int BackupID03 = -1;
	private int BackupID04 = -1;
	private int BackupID05 = -1;
	private int BackupID06 = -1;
	private int BackupID07 = -1;
	
	/// <summary>
	/// Sentry spawner IDs whose destruction reveals the player; the Sentry6 unit on easy and medium
	/// is spawned without being tracked.
	/// </summary>
	private int SentryID01 = -1;
	private int SentryID02 = -1;
	private int SentryID03 = -1;

	/// <summary>
	/// spawnedBottom lets the first backup wave happen once, and playervisible stops the Middle and
	/// sentry reveals from repeating.
	/// </summary>
	private bool spawnedBottom = false;
	private bool playervisible = false;

	
	/// <summary>
	/// 1.3 minutes is 78 seconds of survival on medium.
	/// </summary>
	protected override TimeSpan SetMediumDifficultySurvivalTime ()
	{
		return TimeSpan.FromMinutes (1.3);
	}
		
	protected override void OnMissionSetup ()
	{
		base.OnMissionSetup ();
		
		// Easy and medium place the same four sentries; hard places only the three tracked ones.
		if(GetMissionDifficulty () == 1)//easy
		{
			SentryID01 = SpawnDefaultUnit ("HeavySwordsmenBasic", 1, "Sentry1");
			SentryID02 = SpawnDefaultUnit ("HeavySwordsmenBasic", 1, "Sentry2");
			SentryID03 = SpawnDefaultUnit ("HeavySwordsmenBasic", 1, "Sentry3");
			SpawnDefaultUnit ("HeavySwordsmenBasic", 1, "Sentry6");
		}
		
		if(GetMissionDifficulty () == 2)//medium
		{
			SentryID01 = SpawnDefaultUnit ("HeavySwordsmenBasic", 1, "Sentry1");
			SentryID02 = SpawnDefaultUnit ("HeavySwordsmenBasic", 1, "Sentry2");
			SentryID03 = SpawnDefaultUnit ("HeavySwordsmenBasic", 1, "Sentry3");
			SpawnDefaultUnit ("HeavySwordsmenBasic", 1, "Sentry6");
		}
		
		if(GetMissionDifficulty () == 3)//hard
		{
			SentryID01 = SpawnDefaultUnit ("HeavySwordsmenBasic", 1, "Sentry1");
			SentryID02 = SpawnDefaultUnit ("HeavySwordsmenBasic", 1, "Sentry2");
			SentryID03 = SpawnDefaultUnit ("HeavySwordsmenBasic", 1, "Sentry3");
		}
		
		// Three tents on the large object slots, at the mission's enemy level.
		DeployEnemy ("Tent","ObjectLarge1",false,GetMission().GetEnemyLevel());
		DeployEnemy ("Tent","ObjectLarge2",false,GetMission().GetEnemyLevel());
		DeployEnemy ("Tent","ObjectLarge3",false,GetMission().GetEnemyLevel());
		
		// The campfire is placed as a navmesh obstacle on the Campfire path, using the prefab from
		// the combat loader.
		SpawnNavmeshObstacle( MonoSingleton<CombatLoader>.Instance.GetPrefab( ECombatAsset.Campfire ),"Campfire",1);
		
		// Ambient animal spawners with random direction, a first delay of 15 to 45 and a gap of 30
		// to 60; TotalGroupsToSpawn of 0 keeps them spawning.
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
	
	/// <summary>
	/// Starts the survival clock and hides the player groups until one of the reveal conditions
	/// fires.
	/// </summary>
	protected override void OnPlayerDeployed ()
	{
		StartSurvivalTimer ();
		SetAllPlayerGroupsVisible(false);
	}
	
	/// <summary>
	/// Only a player-controllable entity entering the collider named Middle reveals the player, and
	/// only on the first such entry.
	/// </summary>
	public override void OnEntityEntered (CombatEntity entity, string collider)
	{
		if (entity.IsPlayerControllable && collider=="Middle")
		{
			if(!playervisible)
			{
				SetAllPlayerGroupsVisible(true);
				
				playervisible = true;
			}
		}
	}
	
	/// <summary>
	/// The base update runs first, then the first backup wave is created once the mission timer
	/// reaches 15.
	/// </summary>
	protected override void Update ()
	{
		base.Update ();
		
		// Example on hard: 3 archers on the reversed road with a first delay of 5, and 2 heavies
		// in a random direction with no delay. Easy and medium send 3 heavies instead, and every
		// spawner here makes one group.
		if(!spawnedBottom && m_missionTimer >= 15.0f)
		{
			//bottom
			if(GetMissionDifficulty () == 1)//easy
			{
				BackupID01 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathType = ECombatPathType.Road,  EnemyNumber = 3, InitialDelay = 5,  TotalGroupsToSpawn = 1 , PathReversed = true});
				BackupID02 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "HeavySwordsmenBasic", PathType = ECombatPathType.Road, EnemyNumber = 3, InitialDelay = 0,  TotalGroupsToSpawn = 1 , PathReversed = FGRandom.GetRandomBool()});
			}
		
			if(GetMissionDifficulty () == 2)//medium
			{
				BackupID01 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathType = ECombatPathType.Road,  EnemyNumber = 3, InitialDelay = 5,  TotalGroupsToSpawn = 1 , PathReversed = true});
				BackupID02 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "HeavySwordsmenBasic", PathType = ECombatPathType.Road, EnemyNumber = 3, InitialDelay = 0,  TotalGroupsToSpawn = 1 , PathReversed = FGRandom.GetRandomBool()});
			}
		
			if(GetMissionDifficulty () == 3)//hard
			{
				BackupID01 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathType = ECombatPathType.Road,  EnemyNumber = 3, InitialDelay = 5,  TotalGroupsToSpawn = 1 , PathReversed = true});
				BackupID02 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "HeavySwordsmenBasic", PathType = ECombatPathType.Road, EnemyNumber = 2, InitialDelay = 0,  TotalGroupsToSpawn = 1 , PathReversed = FGRandom.GetRandomBool()});
			}
		
			// The flag stops the wave from repeating on later frames; this reveal does not set
			// playervisible.
			spawnedBottom = true;
			SetAllPlayerGroupsVisible(true);
		}	
	}
	
	/// <summary>
	/// Base handling runs first, then the sentry reveals, then the backup chain.
	/// </summary>
	public override void OnGroupDestroyed (int spawnerID, int fledMembers)
	{
		base.OnGroupDestroyed (spawnerID, fledMembers);
		
		//if the sentry dies the player is found
		if (SentryID01 == spawnerID && playervisible == false)
		{
			SetAllPlayerGroupsVisible(true);
			
			playervisible = true;
		}
		
		//if the sentry dies the player is found
		if (SentryID02 == spawnerID && playervisible == false)
		{
			SetAllPlayerGroupsVisible(true);
			
			playervisible = true;
		}
		
		//if the sentry dies the player is found
		if (SentryID03 == spawnerID && playervisible == false)
		{
			SetAllPlayerGroupsVisible(true);
			
			playervisible = true;
		}
		
		// The chain runs as follows: 01 dying creates 03 (heavies), 02 creates 04 (archers), 03
		// creates 05 (heavies), 04 creates 06 (alchemists), and the first of 05 or 06 to die
		// creates 07. For example, when the archer group from 01 dies and BackupID03 is still -1,
		// hard spawns 2 heavies and stores their ID.
		if(BackupID01 == spawnerID)
		{		
			if(BackupID03 == -1)
			{
				if(GetMissionDifficulty () == 1)//easy
				{
					BackupID03 = CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "HeavySwordsmenBasic", PathType = ECombatPathType.Road,  EnemyNumber = 3, TotalGroupsToSpawn = 1  , PathReversed = FGRandom.GetRandomBool()});
				}
			
				if(GetMissionDifficulty () == 2)//medium
				{
					BackupID03 = CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "HeavySwordsmenBasic", PathType = ECombatPathType.Road,  EnemyNumber = 3, TotalGroupsToSpawn = 1  , PathReversed = FGRandom.GetRandomBool()});
				}
			
				if(GetMissionDifficulty () == 3)//hard
				{
					BackupID03 = CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "HeavySwordsmenBasic", PathType = ECombatPathType.Road,  EnemyNumber = 2, TotalGroupsToSpawn = 1  , PathReversed = FGRandom.GetRandomBool()});
				}
			}
		}
		
		// The archer follow-up keeps a first delay of 5 on every difficulty.
		if(BackupID02 == spawnerID)
		{		
			if(BackupID04 == -1)
			{
				if(GetMissionDifficulty () == 1)//easy
				{
					BackupID04 = CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathType = ECombatPathType.Road,  EnemyNumber = 3,InitialDelay = 5,  TotalGroupsToSpawn = 1, PathReversed = FGRandom.GetRandomBool()});
				}
			
				if(GetMissionDifficulty () == 2)//medium
				{
					BackupID04 = CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathType = ECombatPathType.Road,  EnemyNumber = 3,InitialDelay = 5,  TotalGroupsToSpawn = 1, PathReversed = FGRandom.GetRandomBool()});
				}
			
				if(GetMissionDifficulty () == 3)//hard
				{
					BackupID04 = CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathType = ECombatPathType.Road,  EnemyNumber = 3,InitialDelay = 5,  TotalGroupsToSpawn = 1, PathReversed = FGRandom.GetRandomBool()});
				}
			}
		}
		
		// Second heavy step, with the same sizes as the first: 3, or 2 on hard.
		if(BackupID03 == spawnerID)
		{		
			if(BackupID05 == -1)
			{
				if(GetMissionDifficulty () == 1)//easy
				{
					BackupID05 = CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "HeavySwordsmenBasic", PathType = ECombatPathType.Road,  EnemyNumber = 3, TotalGroupsToSpawn = 1, PathReversed = FGRandom.GetRandomBool()});
				}
			
				if(GetMissionDifficulty () == 2)//medium
				{
					BackupID05 = CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "HeavySwordsmenBasic", PathType = ECombatPathType.Road,  EnemyNumber = 3, TotalGroupsToSpawn = 1, PathReversed = FGRandom.GetRandomBool()});
				}
			
				if(GetMissionDifficulty () == 3)//hard
				{
					BackupID05 = CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "HeavySwordsmenBasic", PathType = ECombatPathType.Road,  EnemyNumber = 2, TotalGroupsToSpawn = 1, PathReversed = FGRandom.GetRandomBool()});
				}
			}
		}
		
		// Alchemists, 2 per group with a delay of 5, the same on every difficulty.
		if(BackupID04 == spawnerID)
		{		
			if(BackupID06 == -1)
			{
				if(GetMissionDifficulty () == 1)//easy
				{
					BackupID06 = CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic",PathType = ECombatPathType.Road,  EnemyNumber = 2, InitialDelay = 5, TotalGroupsToSpawn = 1, PathReversed = FGRandom.GetRandomBool()});
				}
			
				if(GetMissionDifficulty () == 2)//medium
				{
					BackupID06 = CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic",PathType = ECombatPathType.Road,  EnemyNumber = 2, InitialDelay = 5, TotalGroupsToSpawn = 1, PathReversed = FGRandom.GetRandomBool()});
				}
			
				if(GetMissionDifficulty () == 3)//hard
				{
					BackupID06 = CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic",PathType = ECombatPathType.Road,  EnemyNumber = 2, InitialDelay = 5, TotalGroupsToSpawn = 1, PathReversed = FGRandom.GetRandomBool()});
				}
			}
		}
		
		// Both branches meet here, and the -1 check on BackupID07 means the later of 05 and 06 to
		// die spawns nothing more. The extra alchemist group's ID is not stored, so its death
		// starts no further step.
		if((BackupID05 == spawnerID) || (BackupID06 == spawnerID))
		{		
			if(BackupID07 == -1)
			{
				if(GetMissionDifficulty () == 1)//easy
				{
					BackupID07 = CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathType = ECombatPathType.Road,  EnemyNumber = 3, TotalGroupsToSpawn = 1, PathReversed = FGRandom.GetRandomBool()});
					CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic",PathType = ECombatPathType.Road,  EnemyNumber = 2, InitialDelay = 5, TotalGroupsToSpawn = 1, PathReversed = FGRandom.GetRandomBool()});
				}
			
				if(GetMissionDifficulty () == 2)//medium
				{
					BackupID07 = CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathType = ECombatPathType.Road,  EnemyNumber = 3, TotalGroupsToSpawn = 1, PathReversed = FGRandom.GetRandomBool()});
					CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic",PathType = ECombatPathType.Road,  EnemyNumber = 2, InitialDelay = 5, TotalGroupsToSpawn = 1, PathReversed = FGRandom.GetRandomBool()});
				}
			
				if(GetMissionDifficulty () == 3)//hard
				{
					BackupID07 = CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathType = ECombatPathType.Road,  EnemyNumber = 3, TotalGroupsToSpawn = 1, PathReversed = FGRandom.GetRandomBool()});
					CreateSpawner (new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic",PathType = ECombatPathType.Road,  EnemyNumber = 2, InitialDelay = 5, TotalGroupsToSpawn = 1, PathReversed = FGRandom.GetRandomBool()});
				}
			}
		}
	}
}
