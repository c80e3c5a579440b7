/*
 * Runs a treasure mission in which the player must open three passive chest entities by using each
 * one for a total of my_Totaltime seconds. OnEntityUsed adds the seconds of use to m_timeUsed for
 * the chest being used. GetCompletionSinglePercentage turns that time into a percentage, and
 * OnEntityUsed marks a chest done at 100%, removes its marker and plays its Death animation. Every
 * frame, Update completes the mission once all three chests are done, and it fires one-shot
 * reinforcement spawners as each chest passes set thresholds or the tower is damaged. Destroying a
 * tent spawns a final group there and stops later spawns that depend on that tent.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicMissionTreasureChest : KillEnemiesMission
{
	CombatEntity my_Chest01;
	CombatEntity my_Chest02;
	CombatEntity my_Chest03;
	CombatEntity my_Tent01;
	CombatEntity my_Tent02;
	CombatEntity my_Tent03;
	CombatEntity my_Barricade;
	CombatEntity my_Tower;
	
	/// <summary>
	/// Makes sure TriggerMissionComplete runs only once, and blanks the secondary objective text
	/// after that.
	/// </summary>
	bool my_ObjectiveDone = false;
	bool my_ChestCompleted01;
	bool my_ChestCompleted02;
	bool my_ChestCompleted03;
	
	/// <summary>
	/// One-shot flags, one per reinforcement trigger. Each is set true at the moment its spawner is
	/// created, so later frames past the same threshold do nothing.
	/// </summary>
	bool my_SendBackup01 = false;
	bool my_SendBackup02 = false;
	bool my_SendBackup03 = false;
	bool my_SendBackup04 = false;
	
	bool my_SendBackup01B = false;
	bool my_SendBackup02B = false;
	bool my_SendBackup03B = false;
	
	bool my_SendBackup01C = false;
	
	GameObject ChestMarker01;
	GameObject ChestMarker02;
	GameObject ChestMarker03;

	/// <summary>
	/// Holds seconds of use per chest. Only the three chests are added, in setup, and the indexer
	/// in OnEntityUsed reads before it adds, so an entity not registered here throws
	/// KeyNotFoundException.
	/// </summary>
	Dictionary<CombatEntity, float> m_timeUsed = new Dictionary<CombatEntity, float>();
	/// <summary>
	/// The defaults 1 and 1f apply only before the first Update. After that, Update rewrites both
	/// every frame for difficulties 1 to 3.
	/// </summary>
	int my_Number = 1;
	float my_Time = 1f;
	/// <summary>
	/// Seconds of use needed for a chest to reach 100%. Five seconds of use gives 5 / 20 = 25%.
	/// </summary>
	float my_Totaltime = 20f;
	/// <summary>
	/// Spawner IDs: -1 until assigned, and -10 once OnGroupDestroyed reports that group gone.
	/// </summary>
	int my_Soldier01 = -1;
	int my_Soldier02 = -1;
	int my_Soldier03 = -1;
	int my_Soldier04 = -1;
	int my_Soldier05 = -1;
	
	/// <summary>
	/// Used as a format string that is filled with the chest number "1", "2" or "3".
	/// </summary>
	string my_String = string.Empty;
	int my_Percent01;
	int my_Percent02;
	int my_Percent03;
	
	protected override string GetMissionObjectivesDescription()
	{
		return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_TREASURE_CHEST_OBJECTIVE");
	}
	
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		// The kill target is set to 1000, so completion comes from the chests through
		// TriggerMissionComplete rather than from the kill count.
		return 1000;
	}
	
	
	
	protected override string GetAreaProgress()
	{
		return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_TREASURE_CHEST_OBJECTIVE");
	}
	
	
	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.Custom;
	}
	
	/// <summary>
	/// The percentages are recomputed on each call. A chest already marked complete is pinned at
	/// 100, even though its live value could also be read.
	/// </summary>
	public override string GetSecondaryObjectiveString()
	{
		if (my_ObjectiveDone == false)
		{
			my_String = StringLocalisation.Localise("STRING_MISSION_DYNAMIC_TREASURE_CHEST_OBJECTIVE3");
			
			if (my_ChestCompleted01 == false)
			{
				my_Percent01 = GetCompletionSinglePercentage(my_Chest01);
			}
			else
			{
				my_Percent01 = 100;
			}
			if (my_ChestCompleted02 == false)
			{
				my_Percent02 = GetCompletionSinglePercentage(my_Chest02);
			}
			else
			{
				my_Percent02 = 100;
			}
			if (my_ChestCompleted03 == false)
			{
				my_Percent03 = GetCompletionSinglePercentage(my_Chest03);
			}
			else
			{
				my_Percent03 = 100;
			}
			// Produces three lines, each showing a chest label and its percentage, such as "-
			// 35%".
			return string.Format(my_String, "1") + " - "+ my_Percent01 + "%\n" + 
				string.Format(my_String, "2") + " - "+ my_Percent02 + "%\n" +
				string.Format(my_String, "3") + " - "+ my_Percent03 + "%";
			
		}
		else
		{
			return string.Empty;
		}
	}
	
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		
		// Each chest is registered in m_timeUsed right after it is deployed. Without that, using
		// the chest or reading its percentage would throw.
		my_Chest01 = DeployEnemy(new EnemyConfig { CharID = "UseWoodChest", EnemyLevel = 20, PathName = "_DM_TreasureChest_ObjectSmall1", Alliance = CombatAlliance.Enemy,  Behaviour = CombatBehaviour.Passive });
		m_timeUsed.Add(my_Chest01, 0);
		
		// The marker sits at the first node of the same path the chest was deployed on.
		ChestMarker01 = AddMarker(null, StringLocalisation.Localise("STRING_MISSION_DYNAMIC_TREASURE_CHEST_OBJECTIVE2"), m_currentPage.GetPathByName("_DM_TreasureChest_ObjectSmall1").GetNode(0).pos, ObjectiveType.UseObject, true);
		
		
		my_Chest02 = DeployEnemy(new EnemyConfig { CharID = "UseWoodChest", EnemyLevel = 20, PathName = "_DM_TreasureChest_ObjectSmall2", Alliance = CombatAlliance.Enemy,  Behaviour = CombatBehaviour.Passive });
		m_timeUsed.Add(my_Chest02, 0);
		
		ChestMarker02 = AddMarker(null, StringLocalisation.Localise("STRING_MISSION_DYNAMIC_TREASURE_CHEST_OBJECTIVE2"), m_currentPage.GetPathByName("_DM_TreasureChest_ObjectSmall2").GetNode(0).pos, ObjectiveType.UseObject, true);
		
		
		my_Chest03 = DeployEnemy( new EnemyConfig { CharID = "UseWoodChest", EnemyLevel = 20, PathName = "_DM_TreasureChest_ObjectSmall3", Alliance = CombatAlliance.Enemy,  Behaviour = CombatBehaviour.Passive });
		m_timeUsed.Add(my_Chest03, 0);
		
		ChestMarker03 = AddMarker(null, StringLocalisation.Localise("STRING_MISSION_DYNAMIC_TREASURE_CHEST_OBJECTIVE2"), m_currentPage.GetPathByName("_DM_TreasureChest_ObjectSmall3").GetNode(0).pos, ObjectiveType.UseObject, true);
		
		
		// my_Tower is deployed only for difficulties 1 to 3. Update reads it every frame, so those
		// are the only values this setup supports.
		if(GetMissionDifficulty() == 1)
		{
			my_Tower = DeployEnemy("ArcheryTowerEasy", "_DM_TreasureChest_ObjectLarge5", 	false, GetMission().GetEnemyLevel());
		
			my_Soldier01 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "HeavyWithArchers", IsRunning = true, PathName = "Patrol2", EnemyNumber = 1, TotalGroupsToSpawn = 1});
		
			my_Soldier02 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasicWithArchers", IsRunning = true, PathName = "Patrol1", EnemyNumber = 2, TotalGroupsToSpawn = 1});
		
			my_Soldier03 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", IsRunning = true, PathName = "Sentry2", EnemyNumber = 1, TotalGroupsToSpawn = 1});
		}
		
		if(GetMissionDifficulty() == 2)
		{
			my_Tower = DeployEnemy("ArcheryTowerEasy", "_DM_TreasureChest_ObjectLarge5", 	false, GetMission().GetEnemyLevel());
		
			my_Barricade = DeployEnemy("ObstacleBarricade", "_DM_TreasureChest_ObjectLarge1", false, GetMission().GetEnemyLevel());
			// Adds a flat 0.4 to the barricade's Defense stat, unlike the tower-defence mission,
			// which scales its bonus from the current value.
			my_Barricade.CurrentData.AddStatBonus(StatType.Defense,0.4f);
		
			my_Soldier01 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "HeavyWithArchers", IsRunning = true, PathName = "Patrol2", EnemyNumber = 2, TotalGroupsToSpawn = 1});
		
			my_Soldier02 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasicWithArchers", IsRunning = true, PathName = "Patrol1", EnemyNumber = 2, TotalGroupsToSpawn = 1});
		
			my_Soldier03 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", IsRunning = true, PathName = "Sentry2", EnemyNumber = 1, TotalGroupsToSpawn = 1});
			
			CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", IsRunning = true, PathName = "Sentry4", EnemyNumber = 1, TotalGroupsToSpawn = 1});
		}
		
		if(GetMissionDifficulty() == 3)
		{
			my_Tower = DeployEnemy("ArcheryTowerMedium", "_DM_TreasureChest_ObjectLarge5", 	false, GetMission().GetEnemyLevel());
			
			my_Barricade = DeployEnemy("ObstacleBarricade", "_DM_TreasureChest_ObjectLarge1", false, GetMission().GetEnemyLevel());
			my_Barricade.CurrentData.AddStatBonus(StatType.Defense,0.4f);
			
			my_Soldier01 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "HeavyWithArchers", IsRunning = true, PathName = "Patrol2", EnemyNumber = 2, TotalGroupsToSpawn = 1});
			
			// Difficulty 3 has no my_Soldier02 spawner, so that ID stays -1.
			my_Soldier03 = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", IsRunning = true, PathName = "Sentry4", EnemyNumber = 1, TotalGroupsToSpawn = 1});
			
			CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", IsRunning = true, PathName = "Sentry3", EnemyNumber = 1, TotalGroupsToSpawn = 1});
		}
		
		
		// These references are cleared to null when a tent is destroyed. Update and
		// OnEntityDestroyed use that null to decide whether a tent can still produce soldiers.
		my_Tent01 = DeployEnemy("Tent", "_DM_TreasureChest_ObjectLarge3", 	false, GetMission().GetEnemyLevel());
		
		my_Tent02 = DeployEnemy("Tent", "_DM_TreasureChest_ObjectLarge2", 	false, GetMission().GetEnemyLevel());
		
		my_Tent03 = DeployEnemy("Tent", "_DM_TreasureChest_ObjectLarge7", 	false, GetMission().GetEnemyLevel());
		
		// An aggressive animal spawner on a bush path, with a random direction and random delays,
		// limited to two groups.
		SpawnConfig bush1 = new SpawnConfig();
		bush1.GroupType = EnemyGroupType.AnimalAggressiveHard;
		bush1.PathName = "_DM_TreasureChest_Bush1";
		bush1.PathReversed = FGRandom.GetRandomBool();
		bush1.InitialDelay = FGRandom.GetRandomFloat(25f, 65f);
		bush1.SpawnDelay = FGRandom.GetRandomFloat(45f, 60f);
		bush1.TotalGroupsToSpawn = 2;
		CreateSpawner(bush1);
		

		CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", IsRunning = true, PathName = "_DM_TreasureChest_Sentry1", EnemyNumber = 1, TotalGroupsToSpawn = 1});

		CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", IsRunning = true, PathName = "_DM_TreasureChest_Sentry3", EnemyNumber = 1, TotalGroupsToSpawn = 1});
		
		

		// Places two campfires as navmesh obstacles, so units path around them.
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire),
		                     "Campfire", 1);
		
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire),
		                     "_DM_TreasureChest_Campfire", 1);

	
	}
	
	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();
		
	}
	
	protected virtual void Update()
	{
		// Checked before any reinforcement logic. On the frame all three flags are true, the
		// mission completes once and my_ObjectiveDone blocks any repeat.
		if (my_ObjectiveDone == false && my_ChestCompleted01 && my_ChestCompleted02 && my_ChestCompleted03)
		{
			my_ObjectiveDone = true;
			this.TriggerMissionComplete();
		}
		
		// This is reapplied every frame. The reinforcement group size is 3 at every listed
		// difficulty, and only the spawn delay grows: 10, 12 and 14 seconds.
		if (GetMissionDifficulty() == 1)
		{
			my_Time = 10f;
			my_Number = 3;
		}
		if (GetMissionDifficulty() == 2)
		{
			my_Time = 12f;
			my_Number = 3;
		}
		if (GetMissionDifficulty() == 3)
		{
			my_Time = 14f;
			my_Number = 3;
		}
		
		//Tower Attacks
		if (my_Tower.GetHealthNormalised() < 1f && my_SendBackup04 == false)
		{
			my_SendBackup04 = true;
			
			if(my_Tent01 != null)
			{
				CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_TreasureChest_ObjectLarge3",  EnemyNumber = 2});
			}
			
		}
		
		if (my_ChestCompleted01 == false)
		{
			// This block sits inside the chest-1-incomplete check, so opening chest 2 or 3 past 1%
			// raises the alarm only while chest 1 is unfinished. Each surviving tent then sends
			// one swordsman, with start delays of 1 and 2 seconds for tents 1 and 2 and none set
			// for tent 3.
			if (GetCompletionSinglePercentage(my_Chest01) > 1 || GetCompletionSinglePercentage(my_Chest02) > 1 || GetCompletionSinglePercentage(my_Chest03) > 1)
			{
				if (my_SendBackup01C == false)
				{
					my_SendBackup01C = true;
				
					if(my_Tent01 != null)
					{
						CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_TreasureChest_ObjectLarge3",  EnemyNumber = 1, InitialDelay = 1});
					}
					if(my_Tent02 != null)
					{
						CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_TreasureChest_ObjectLarge2",  EnemyNumber = 1, InitialDelay = 2});
					}
					if(my_Tent03 != null)
					{
						CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_TreasureChest_ObjectLarge7",  EnemyNumber = 1});
					}
				}
			}
			
			// The thresholds are staggered per chest: chest 1 triggers at 10% and 50%, chest 2 at
			// 20% and 60%, and chest 3 at 30% and 70%. Each threshold uses its own one-shot flag.
			if (GetCompletionSinglePercentage(my_Chest01) > 10)
			{
				if (my_SendBackup01 == false)
				{
					my_SendBackup01 = true;
				
					CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", IsRunning = true, PathName = "_DM_TreasureChest_Road1",  EnemyNumber = my_Number,  Behaviour = CombatBehaviour.FocusedAggressive, InitialDelay = 0, SpawnDelay = my_Time, TotalGroupsToSpawn = 1});
				}
			}
			
			if (GetCompletionSinglePercentage(my_Chest01) > 50)
			{
				if (my_SendBackup01B == false)
				{
					my_SendBackup01B = true;
					
					// Difficulty 2 gets a smaller bush group of 3 and a road group of 2. Other
					// difficulties get 4 and my_Number. The second group starts 8 seconds later,
					// so the waves arrive one after the other.
					if (GetMissionDifficulty() == 2)
					{
						CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasicWithArchers", IsRunning = true, PathName = "_DM_TreasureChest_Bush2", PathReversed = true, EnemyNumber = 3, InitialDelay = 0, SpawnDelay = my_Time, TotalGroupsToSpawn = 1});
					
						CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", IsRunning = true, PathName = "_DM_TreasureChest_Road1",  EnemyNumber = 2, InitialDelay = 8, SpawnDelay = my_Time, TotalGroupsToSpawn = 1});
					}
					else
					{
						CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasicWithArchers", IsRunning = true, PathName = "_DM_TreasureChest_Bush2", PathReversed = true, EnemyNumber = 4, InitialDelay = 0, SpawnDelay = my_Time, TotalGroupsToSpawn = 1});
					
						CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", IsRunning = true, PathName = "_DM_TreasureChest_Road1",  EnemyNumber = my_Number, InitialDelay = 8, SpawnDelay = my_Time, TotalGroupsToSpawn = 1});
					}
				}
			}
		}
		
		// Reinforcements for each chest stop once that chest is completed, because its completed
		// flag gates the whole block.
		if (my_ChestCompleted02 == false)
		{
			if (GetCompletionSinglePercentage(my_Chest02) > 20)
			{
				if (my_SendBackup02 == false)
				{
					my_SendBackup02 = true;
					
					CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasicWithArchers", IsRunning = true, PathName = "_DM_TreasureChest_Road1", EnemyNumber = 2, InitialDelay = 0, SpawnDelay = my_Time, TotalGroupsToSpawn = 1});
				}
			}
			
			if (GetCompletionSinglePercentage(my_Chest02) > 60)
			{
				if (my_SendBackup02B == false)
				{
					my_SendBackup02B = true;
					
					CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", IsRunning = true, PathName = "_DM_TreasureChest_Road1", EnemyNumber = my_Number, InitialDelay = 0, SpawnDelay = my_Time, TotalGroupsToSpawn = 1});
					
					
					CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", IsRunning = true, PathName = "_DM_TreasureChest_Bush2", PathReversed = true, EnemyNumber = my_Number, InitialDelay = 8, SpawnDelay = my_Time, TotalGroupsToSpawn = 1});
					
				}
			}
		}
		
		if (my_ChestCompleted03 == false)
		{
			if (GetCompletionSinglePercentage(my_Chest03) > 30)
			{
				if (my_SendBackup03 == false)
				{
					my_SendBackup03 = true;
					
					CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasicWithArchers", IsRunning = true, PathName = "_DM_TreasureChest_Road2",PathReversed = false,  EnemyNumber = 3, InitialDelay = 0, SpawnDelay = my_Time, TotalGroupsToSpawn = 1});
				}
			}
			
			if (GetCompletionSinglePercentage(my_Chest03) > 70)
			{
				if (my_SendBackup03B == false)
				{
					my_SendBackup03B = true;
					
					CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", IsRunning = true, PathName = "_DM_TreasureChest_Road3",  EnemyNumber = my_Number, InitialDelay = 0, SpawnDelay = my_Time, TotalGroupsToSpawn = 1});
					
					CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasicWithArchers", IsRunning = true, PathName = "_DM_TreasureChest_Road2",PathReversed = true, EnemyNumber = 3, InitialDelay = 8, SpawnDelay = my_Time, TotalGroupsToSpawn = 1});
				
				}
			}
		}
	}
	
	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		base.OnGroupDestroyed(lastDeadEntity, spawnerID, fledMemebers);

		
		// Each spawner ID created in setup is compared in turn. A match is overwritten with -10,
		// which no spawner ID returned here is expected to equal.
		if (spawnerID == my_Soldier01)
		{
			my_Soldier01 = -10;
		}

		if (spawnerID == my_Soldier02)
		{
			my_Soldier02 = -10;
		}

		if (spawnerID == my_Soldier03)
		{
			my_Soldier03 = -10;
		}

		if (spawnerID == my_Soldier04)
		{
			my_Soldier04 = -10;
		}

		if (spawnerID == my_Soldier05)
		{
			my_Soldier05 = -10;
		}
	}
	
	public override void OnEntityDestroyed(CombatEntity entity)
	{
		// The base handler runs first. Each tent then spawns one last group at its own path, and
		// its field is nulled so that Update's tent-based spawns skip it.
		base.OnEntityDestroyed(entity);
		
		if (entity == my_Tent01)
		{
			my_Tent01 = null;
			CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_TreasureChest_ObjectLarge3",  EnemyNumber = 1});
		}
		if (entity == my_Tent02)
		{
			my_Tent02 = null;
			CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_TreasureChest_ObjectLarge2",  EnemyNumber = 2});
		}
		if (entity == my_Tent03)
		{
			my_Tent03 = null;
			CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_TreasureChest_ObjectLarge7",  EnemyNumber = 1});
		}
	}
	
	public override void OnEntityUsed(CombatEntity entity, float seconds)
	{
		// The time is added before the completion checks, so the use that pushes a chest to 100%
		// completes it in the same call.
		if (entity != null)
		{
			m_timeUsed[entity] += seconds;
		}

		// All three chests are re-checked on every use event, not just the entity that was used.
		// Each completed flag makes its block run once: set the flag, remove the marker if one
		// exists and play the Death animation.
		if (GetCompletionSinglePercentage(my_Chest01) == 100 && my_ChestCompleted01 == false)
		{
			my_ChestCompleted01 = true;

			if (ChestMarker01 != null)
			{
				this.RemoveMarker(ChestMarker01);
			}

			my_Chest01.Controller.PlayAnimation("Death");
		}
		
		if (GetCompletionSinglePercentage(my_Chest02) == 100 && my_ChestCompleted02 == false)
		{
			my_ChestCompleted02 = true;

			if (ChestMarker02 != null)
			{
				RemoveMarker(ChestMarker02);
			}

			my_Chest02.Controller.PlayAnimation("Death");
		}
		
		if (GetCompletionSinglePercentage(my_Chest03) == 100 && my_ChestCompleted03 == false)
		{
			my_ChestCompleted03 = true;

			if (ChestMarker03 != null)
			{
				RemoveMarker(ChestMarker03);
			}

			my_Chest03.Controller.PlayAnimation("Death");
		}
	}
	
	/// <summary>
	/// Converts one chest's seconds of use into a whole percentage. For example, 7 seconds gives 7
	/// / 20 = 0.35, which becomes 35. The cast truncates, so 19.9 seconds gives 99, and 100 needs
	/// the full 20 seconds. A null entity returns 0, and the result is capped at 100.
	/// </summary>
	protected int GetCompletionSinglePercentage(CombatEntity entity)
	{
		float result = 0f;
		float completionTime = 0f;

		if (entity != null)
		{
			completionTime = completionTime + m_timeUsed[entity];
		}

		result = completionTime / my_Totaltime;
		return Mathf.Clamp((int)(result * 100f), 0, 100);
	}
	
	/// <summary>
	/// Sums the time across every entry in m_timeUsed but still divides by one chest's 20 seconds.
	/// For example, 10 seconds on each of two chests already returns 100.
	/// </summary>
	protected int GetCompletionPercentage()
	{
		float result = 0;
		float completionTime  = 0;

		foreach (KeyValuePair<CombatEntity, float> item in m_timeUsed)
		{
			completionTime = completionTime + item.Value;
		}

		result = completionTime / my_Totaltime;
		

		return Mathf.Clamp((int)(result * 100f), 0, 100);
	}
}
