/*
 * Runs a kill-enemies mission with a time limit that fails the mission when it runs out. Setup
 * picks the time limit and the tent enemy type by difficulty, deploys three tents and creates the
 * spawners: a repeating road wave, two dog groups, four sentry groups and a campfire obstacle. The
 * clock runs only after the player is deployed. Each standing tent then spawns an enemy at random
 * intervals and sends it along a Bush path. Destroying a tent spawns a final group from its path.
 * Each dog group is recreated when it is destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DynamicMissionAgainstTheClock : KillEnemiesMission
{
	/// <summary>
	/// Spawner IDs of the two dog groups. They are replaced each time a group is recreated, so
	/// OnGroupDestroyed always compares against the current group.
	/// </summary>
	int m_EnemyBushID = -1;
	int m_EnemyBushID02 = -1;
	
	/// <summary>
	/// Parallel lists: TentTimer[i] is the spawn countdown of Tents[i]. Destroyed tents are set to
	/// null rather than removed, so the indices stay aligned.
	/// </summary>
	List<CombatEntity> Tents = new List<CombatEntity>();
	List<float> TentTimer = new List<float>();
	
	/// <summary>
	/// Zero ticks means the clock is not running. It is zero before setup and set back to zero when
	/// the time runs out.
	/// </summary>
	protected TimeSpan m_timeLeft;
	protected bool m_timerStarted = false;
	protected string m_tentCharID;
	
	public DynamicMissionAgainstTheClock(): base(){}
	
	protected override bool CountFleeingEnemies()
	{
	    return false;
	}

	protected override int GetEnemiesTypeAllowedToKillMask()
	{
		return 3;
	}

	protected override bool AllowedToKillCheck(CombatEntity entity)
	{
		// Only aggressive entities are checked as allowed kills.
		return entity.IsAggressive;
	}
	
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 36;
	}
	
    protected override string GetMissionObjectivesDescription()
    {
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES_TIMED_DESC"), NumberOfEnemiesToKill, TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
    }

    protected override string GetAreaProgress()
    {
        return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES_TIMED"), TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
    }

    protected override SecondaryObjType GetSecondaryObjective()
    {
        return SecondaryObjType.Custom;
    }

    public override string GetSecondaryObjectiveString()
    {
        return string.Format("{0}/{1}", NumberOfEnemiesKilled, NumberOfEnemiesToKill);
    }
	
	protected override void OnMissionSetup()
	{
	    base.OnMissionSetup();
	
		// Medium gives 90 s, Hard gives 105 s, and any other difficulty gives 120 s with elite
		// swordsmen.
		if(GetMissionDifficulty() == (int)EnemyDifficulty.Medium)
		{
			m_tentCharID = "EnemySwordsmanMedium";
			m_timeLeft = TimeSpan.FromSeconds(90);
		}
		else if(GetMissionDifficulty() == (int)EnemyDifficulty.Hard)
		{
			m_tentCharID = "EnemySwordsmanHard";
			m_timeLeft = TimeSpan.FromSeconds(105);
		}
		else
		{
			m_tentCharID = "EnemySwordsmanElite";
			m_timeLeft = TimeSpan.FromSeconds(120);
		}
		
		//Replaced Spawners with "Tents"
		Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "ObjectLarge2" }));
		Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "ObjectLarge5" }));
		Tents.Add(DeployEnemy(new EnemyConfig() { CharID = "Tent", PathName = "ObjectLarge6" }));
		
		for(int I = 0; I < Tents.Count; I++)
		{
			// With int arguments, Unity's Random.Range excludes the maximum, so each first spawn
			// comes after 5 to 19 seconds.
			TentTimer.Add(UnityEngine.Random.Range(5,20));
		}
		
		// Ten road waves of 4 swordsmen each, the first after 10 s and then one every 25 s.
		CreateSpawner(new SpawnConfig()
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathType = ECombatPathType.Road,
			EnemyNumber = 4,
			TotalGroupsToSpawn = 10,
			SpawnDelay = 25.0f,
			InitialDelay = 10.0f
		});
		
		m_EnemyBushID = CreateSpawner(new SpawnConfig()
		{
			EnemyGroupBaseName = "AttackDogsWithHandler",
			PathName = "Bush2",
			PathReversed = FGRandom.GetRandomBool(),
			EnemyNumber = 4,
			InitialDelay = 25.0f
		});
		
		m_EnemyBushID02 = CreateSpawner(new SpawnConfig()
		{
			EnemyGroupBaseName = "AttackDogsWithHandler",
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			EnemyNumber = 4,
			InitialDelay = 15.0f
		});

        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
		
		CreateSpawner(new SpawnConfig()
		{
			EnemyGroupBaseName = "ArchersWithLeader",
			PathName = "Sentry1",
			EnemyNumber = 1
		});
		
		CreateSpawner(new SpawnConfig()
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			PathName = "Sentry2",
			EnemyNumber = 1
		});
		
		CreateSpawner(new SpawnConfig()
		{
			EnemyGroupBaseName = "ArchersWithLeader",
			PathName = "Sentry3",
			EnemyNumber = 1
		});
		
		CreateSpawner(new SpawnConfig()
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			PathName = "Sentry4",
			EnemyNumber = 1
		});
	}
	
	protected override void OnPlayerDeployed()
	{
		m_timerStarted = true;
	}
    protected virtual void Update()
    {
		// Once the time has expired and been set to zero, this check skips everything, including
		// tent spawns. This also makes TriggerMissionFailed fire only once.
		if(m_timeLeft.Ticks != 0)
		{
	        if (m_timerStarted)
	        {
	            m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));

	            if (m_timeLeft.TotalSeconds <= 0)
	            {
	                m_timeLeft = TimeSpan.Zero;
	                TriggerMissionFailed();
	            }

				for(int I = 0; I < Tents.Count; I++)
				{
					if (Tents[I] != null)
					{
						// A tent's timer can go slightly negative. The enemy spawns on the next
						// frame and the timer is then reset to another 5 to 19 seconds.
						if (TentTimer[I] > 0)
						{
							TentTimer[I] -= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
						}
						else
						{
							SpawnTentEnemy(Tents[I].Path.name);
							TentTimer[I] = UnityEngine.Random.Range(5,20);
						}
					}
				}
			}
        }
    }

    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {
		// The dog group on Bush2 returns 6 s after its group is destroyed, and the Bush-type group
		// returns after 12 s. Both get a random direction.
		if (spawnerID == m_EnemyBushID)
		{
			m_EnemyBushID = CreateSpawner(new SpawnConfig()
			{
				EnemyGroupBaseName = "AttackDogsWithHandler",
				PathName = "Bush2",
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = 4,
				InitialDelay = 6.0f
			});
		}
		if (spawnerID == m_EnemyBushID02)
		{
			m_EnemyBushID02 = CreateSpawner(new SpawnConfig()
			{
				EnemyGroupBaseName = "AttackDogsWithHandler",
				PathType = ECombatPathType.Bush,
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = 4,
				InitialDelay = 12.0f
			});
		}
    }
    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);
		
		for(int I = 0; I < Tents.Count; I++)
		{
			// A dead tent leaves a group of 3 swordsmen on its path. Setting its slot to null
			// stops its spawn timer.
			if (entity.IsDead && entity == Tents[I])
			{
				CreateSpawner(new SpawnConfig()
				{
					EnemyGroupBaseName = "SwordsmenWithLeader",
					PathName = entity.Path.name,
					EnemyNumber = 3
				});
				
				Tents[I] = null;
			}
		}
    }
	
	private void SpawnTentEnemy(string pathName)
	{
		CombatEntity charSpawned = DeployEnemy(new EnemyConfig() { CharID = m_tentCharID, PathName = pathName });
		
		int pathID = FGRandom.GetRandomInt(1,5);
		// Sends the new enemy along one of the numbered Bush paths, chosen at random, in a random
		// direction.
		charSpawned.GoAndFollowPath(Page.GetPathByName("Bush" + pathID), FGRandom.GetRandomBool(), false);
	}
}
