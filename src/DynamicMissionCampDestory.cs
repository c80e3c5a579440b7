/*
 * Two tent-destruction missions share one pattern: setup places guards, tents as destroyable
 * objectives, a campfire obstacle, patrols and passive-animal spawners, and OnGroupDestroyed
 * reacts to deaths. Destroying a tent while more than one is still listed rolls spawndice, which
 * may spawn a group on that tent's path, and then removes the tent from Tents. A tracked patrol is
 * replaced each time it is destroyed, at most ten times, by writing the new spawner ID over the
 * old one. The Hard variant uses five tents with a defense bonus, a wider roll, road replacements,
 * and an extra road group when a player unit enters the "Middle" collider.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionCampDestory : DestroyObjectsMission
{
	/// <summary>
	/// Spawner ID of the patrol that gets replaced when destroyed; overwritten by each replacement.
	/// </summary>
	private int m_AandS01ID = -1;

	private int spawndice;

	/// <summary>
	/// Tent entities returned by CreateDestroyableUnit, compared by reference in OnGroupDestroyed.
	/// </summary>
	private List<CombatEntity> Tents = new List<CombatEntity>();

	/// <summary>
	/// Number of patrol replacements made so far, capped at 10.
	/// </summary>
	private int SpawnNum;

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_TENTS_NAME");
	}

	protected override float DelayMissionCompleteTime()
	{
		return 2f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		SpawnDefaultUnit("ArchersBasic", 1, "Sentry1");
		SpawnDefaultUnit("ArchersBasic", 1, "Sentry4");
		SpawnDefaultUnit("SwordsmenBasic", 1, "Sentry2");
		SpawnDefaultUnit("SwordsmenBasic", 1, "Sentry3");
		Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge1", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
		Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge2", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
		Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge3", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
		Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge4", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
		Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge5", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
		Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge6", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TENT"), ObjectiveType.Tent));
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
		m_AandS01ID = SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, "Patrol2");
		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveEasy,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveHard,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
	}

	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		// Because of the Count > 1 test, the last listed tent gets no roll and stays in the list:
		// of six tents, only the first five destroyed roll.
		if (Tents.Count > 1 && Tents.Contains(lastDeadEntity))
		{
			// A result of 1 to 3 spawns a unit group on the dead tent's path, 4 spawns one
			// passive-animal group there, and any other value spawns nothing; each branch resets
			// spawndice, so it sits at 0 between calls.
			spawndice = FGRandom.GetRandomIntExcludingMax(1, 5);
			if (spawndice == 1)
			{
				SpawnDefaultUnit("ArchersBasic", 1, lastDeadEntity.Path.name);
				spawndice = 0;
			}
			if (spawndice == 2)
			{
				SpawnDefaultUnit("SwordsmenBasic", 1, lastDeadEntity.Path.name);
				spawndice = 0;
			}
			if (spawndice == 3)
			{
				SpawnDefaultUnit("HeavySwordsmenWithLeader", 1, lastDeadEntity.Path.name);
				spawndice = 0;
			}
			if (spawndice == 4)
			{
				CreateSpawner(new SpawnConfig
				{
					GroupType = EnemyGroupType.AnimalPassiveEasy,
					PathName = lastDeadEntity.Path.name,
					EnemyLevel = 1,
					TotalGroupsToSpawn = 1
				});
				spawndice = 0;
			}
			if (spawndice == 5)
			{
				spawndice = 0;
			}
			Tents.Remove(lastDeadEntity);
		}
		// Each time the tracked patrol dies, a new one is spawned on a bush path and its ID
		// becomes the tracked one; SpawnNum running from 0 to 9 allows ten replacements.
		if (spawnerID == m_AandS01ID && SpawnNum < 10)
		{
			m_AandS01ID = SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, ECombatPathType.Bush, 8f);
			SpawnNum++;
		}
	}
}
/// <summary>
/// Unlike the version above, guards and patrols come from CreateSpawner and the replaced patrol
/// respawns on the road.
/// </summary>
public class DynamicMissionCampDestoryHard : DestroyObjectsMission
{
	private int m_AandS02ID = -1;

	private int spawndice;

	private List<CombatEntity> Tents = new List<CombatEntity>();

	private string m_pathdead;

	private int SpawnNum;

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_TENTS_NAME");
	}

	protected override float DelayMissionCompleteTime()
	{
		return 2f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Sentry1",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Sentry4",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry2",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry3",
			EnemyNumber = 1
		});
		Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge1", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TENT")));
		Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge2", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TENT")));
		Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge3", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TENT")));
		Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge4", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TENT")));
		Tents.Add(CreateDestroyableUnit("Tent", "ObjectLarge5", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TENT")));
		// Every tent gets the same 0.3 defense stat bonus right after creation.
		foreach (CombatEntity tent in Tents)
		{
			tent.CurrentData.AddStatBonus(StatType.Defense, 0.3f);
		}
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire");
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasicWithArchers",
			PathName = "Patrol2",
			EnemyNumber = 3
		});
		// Only this alchemist escort patrol's ID is kept, so it is the only setup group that
		// triggers replacements in OnGroupDestroyed.
		m_AandS02ID = CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistsWithEscort",
			PathName = "Patrol3",
			EnemyNumber = 2
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AttackDogsWithHandler",
			PathName = "Patrol4",
			EnemyNumber = 3
		});
		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveEasy,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
		CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveHard,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);
		// Acts only for player-controllable entities entering the collider named "Middle", and
		// only while m_AandS02ID is -1; the new group's ID is then stored in that field.
		if (entity.IsPlayerControllable && collider == "Middle" && m_AandS02ID == -1)
		{
			m_AandS02ID = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasicWithArchers",
				PathType = ECombatPathType.Road,
				EnemyNumber = 3
			});
		}
	}

	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		// Checked before the tent roll; each destroyed tracked group brings a new road group with
		// EnemyNumber 2 and a 5-second initial delay, up to ten times.
		if (spawnerID == m_AandS02ID && SpawnNum < 10)
		{
			m_AandS02ID = CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasicWithArchers",
				PathType = ECombatPathType.Road,
				EnemyNumber = 2,
				InitialDelay = 5f
			});
			SpawnNum++;
		}
		// With five tents listed, only the first four destroyed get a roll.
		if (Tents.Count > 1 && Tents.Contains(lastDeadEntity))
		{
			// Results 1 and 2 spawn archers or swordsmen with 2 as the count argument, 3 and 4
			// both spawn the heavy swordsmen with leader group, 5 spawns one passive-animal group,
			// and any other value spawns nothing.
			spawndice = FGRandom.GetRandomIntExcludingMax(1, 7);
			if (spawndice == 1)
			{
				SpawnDefaultUnit("ArchersBasic", 2, lastDeadEntity.Path.name);
				spawndice = 0;
			}
			if (spawndice == 2)
			{
				SpawnDefaultUnit("SwordsmenBasic", 2, lastDeadEntity.Path.name);
				spawndice = 0;
			}
			if (spawndice == 3)
			{
				SpawnDefaultUnit("HeavySwordsmenWithLeader", 1, lastDeadEntity.Path.name);
				spawndice = 0;
			}
			if (spawndice == 4)
			{
				SpawnDefaultUnit("HeavySwordsmenWithLeader", 1, lastDeadEntity.Path.name);
				spawndice = 0;
			}
			if (spawndice == 5)
			{
				CreateSpawner(new SpawnConfig
				{
					GroupType = EnemyGroupType.AnimalPassiveEasy,
					PathName = lastDeadEntity.Path.name,
					EnemyLevel = 1,
					TotalGroupsToSpawn = 1
				});
				spawndice = 0;
			}
			if (spawndice == 6)
			{
				spawndice = 0;
			}
			Tents.Remove(lastDeadEntity);
		}
	}
}
