/*
 * Runs a kill-count mission in which only the kinds selected by the mask from
 * GetEnemiesTypeAllowedToKillMask count toward NumberOfEnemiesToKill. The base class turns the
 * medium figure of 30 into that target and tracks NumberOfEnemiesKilled, which the two text
 * methods display. OnMissionSetup deploys two fleeing villagers and adds rebel groups on lower
 * difficulties. It then schedules animal spawners on delays from 0 to 130 seconds, and
 * OnPlayerDeployed makes player groups visible at once.
 */
using UnityEngine;

public class DynamicMissionColosseumAnimals : KillEnemiesMission
{
	public DynamicMissionColosseumAnimals()
	{
	}
	
	/// <summary>
	/// The base class derives NumberOfEnemiesToKill from this medium-difficulty value.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 30;
	}

	protected override string GetMissionObjectivesDescription()
	{		
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLANIMALS_DESC"),NumberOfEnemiesToKill);
	}
	
	protected override string GetAreaProgress ()
	{
		// Shows progress as killed/target, e.g. "12/30".
		return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLANIMALS")+": "+string.Format("{0}/{1}",NumberOfEnemiesKilled,NumberOfEnemiesToKill);
	}
	
	protected override int GetEnemiesTypeAllowedToKillMask ()
	{
		// The mask value is passed to the base class unchanged.
		return 2;	
	}	
	
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		
		// The two villagers take refuge paths in opposite directions, with Basic behaviour and
		// always visible.
		CombatEntity refugee1 = DeployEnemy(new EnemyConfig(){CharID = "VillagerMaleTough", PathType = ECombatPathType.Refuge, Behaviour = CombatBehaviour.Basic});
        CombatEntity refugee2 = DeployEnemy(new EnemyConfig(){CharID = "VillagerFemaleTough", PathType = ECombatPathType.Refuge, PathReversed = true, Behaviour = CombatBehaviour.Basic});

        refugee1.AlwaysVisible = true;
        refugee2.AlwaysVisible = true;
        // Running with a forced fleeing animation.
        refugee1.IsRunning = true;
        refugee2.IsRunning = true;
        refugee1.ForceFleeingAni = true;
        refugee2.ForceFleeingAni = true;
		
        // Difficulty 1 gets both rebel groups, difficulty 2 only the swordsmen, and 3 or higher
        // neither.
        if(GetMissionDifficulty() <= 2)
        	CreateSpawner(new SpawnConfig(){EnemyGroupName = "RebelSwordsmen2", PathName = "Patrol2", EnemyNumber = 2});

        if(GetMissionDifficulty() <= 1)
        	CreateSpawner(new SpawnConfig(){EnemyGroupName = "RebelArchers2", 	PathName = "Patrol4", EnemyNumber = 2});

		CreateSpawner(new SpawnConfig(){EnemyGroupName = "DarkWolves", 	PathName = "Road1", EnemyNumber = 5});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "Bears", 		PathName = "Bush4", EnemyNumber = 3, InitialDelay = 2.0f});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "DarkWolves", 	PathName = "Bush2", PathReversed = true, EnemyNumber = 4, InitialDelay = 8.0f});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "Lions", 		PathName = "Road1", PathReversed = true, EnemyNumber = 1, InitialDelay = 20.0f});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "DarkWolves", 	PathName = "Bush3", PathReversed = true, EnemyNumber = 5, InitialDelay = 36.0f});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "Bears", 		PathName = "Road2", PathReversed = true, EnemyNumber = 4, InitialDelay = 45.0f});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "DarkWolves", 	PathName = "Road1", EnemyNumber = 4, InitialDelay = 50.0f});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "Lions", 		PathName = "Road1", PathReversed = true, EnemyNumber = 1, InitialDelay = 64.0f});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "Bears", 		PathName = "Bush4", EnemyNumber = 4, InitialDelay = 82.0f});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "Wolves", 		PathName = "Road3", PathReversed = true, EnemyNumber = 4, InitialDelay = 86.0f});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "Bears", 		PathName = "Road2", EnemyNumber = 3, InitialDelay = 90.0f});
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "Lions", 		PathName = "Bush2", EnemyNumber = 1, InitialDelay = 100.0f});
        // The last wave has no fixed path name; it takes a bush path, starts at 130 seconds and
        // uses a 10-second SpawnDelay.
        CreateSpawner(new SpawnConfig(){EnemyGroupName = "Wolves", 		PathType = ECombatPathType.Bush, EnemyNumber = 4, InitialDelay = 130.0f, SpawnDelay = 10.0f});
	}
	
	/// <summary>
	/// Player groups are made visible as soon as they are deployed; the base OnPlayerDeployed is
	/// not called here.
	/// </summary>
	protected override void OnPlayerDeployed ()
	{
		SetAllPlayerGroupsVisible(true);
	}
}
