/*
 * Sets up a tower-destruction mission with fixed sentry and patrol spawners, a set of destroyable
 * towers that depends on difficulty, a campfire obstacle and two repeating passive-animal
 * spawners. On difficulty 3 or higher, one alchemist tower starts out firing at points along a
 * named path. A player entering the "Lower" collider pops that state, using the tower reference
 * stored during setup.
 */
using UnityEngine;

public class DynamicMissionLostForestTowers : DestroyObjectsMission
{
	/// <summary>
	/// Assigned only on difficulty 3 or higher and null otherwise, which is why OnEntityEntered
	/// checks the difficulty before using it.
	/// </summary>
	private CombatEntity	BombTower;
	private CombatPath		firePoints;


	public DynamicMissionLostForestTowers()
	{
		
	}


	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_TOWERS");
	}


	protected override void	OnMissionSetup()
	{
		base.OnMissionSetup();
		
		CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersWithEscort", PathName = "Patrol1", EnemyNumber = 3, TotalGroupsToSpawn = 1 });
		CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry2", EnemyNumber = 1, TotalGroupsToSpawn = 1 });
		CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Sentry3", EnemyNumber = 1, TotalGroupsToSpawn = 1 });
		CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry4", EnemyNumber = 1, TotalGroupsToSpawn = 1 });

		// Difficulty 1 gives three easy archery towers, 2 gives one easy alchemist tower and three
		// medium archery towers, and 3 or more gives seven towers in total. A difficulty of 0 or
		// below matches no branch and creates no towers.
		if (GetMissionDifficulty() == 1)
		{
			CreateDestroyableUnit("ArcheryTowerEasy", "ObjectLarge1", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TOWER"), ObjectiveType.Tower);
			CreateDestroyableUnit("ArcheryTowerEasy", "ObjectLarge4", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TOWER"), ObjectiveType.Tower);
			CreateDestroyableUnit("ArcheryTowerEasy", "ObjectLarge3", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TOWER"), ObjectiveType.Tower);
		}
		else if (GetMissionDifficulty() == 2)
		{
			CreateDestroyableUnit("AlchemistTowerEasy", "ObjectLarge2", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TOWER"), ObjectiveType.Tower);

			CreateDestroyableUnit("ArcheryTowerMedium", "ObjectLarge1", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TOWER"), ObjectiveType.Tower);
			CreateDestroyableUnit("ArcheryTowerMedium", "ObjectLarge4", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TOWER"), ObjectiveType.Tower);
			CreateDestroyableUnit("ArcheryTowerMedium", "ObjectLarge3", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TOWER"), ObjectiveType.Tower);
		}
		else if (GetMissionDifficulty() >= 3)
		{
			// Must be read before the push below, because the fire-at-point parameters are built
			// from this path.
			firePoints = m_currentPage.GetPathByName("_DBBombPoints1");

			BombTower = CreateDestroyableUnit("AlchemistTowerMedium", "ObjectLarge5", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TOWER"), ObjectiveType.Tower);
			// Paired with the Pop in OnEntityEntered, which removes it only while it is still the
			// tower's current state.
			BombTower.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePoints));

			CreateDestroyableUnit("AlchemistTowerEasy", "ObjectLarge2", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TOWER"), ObjectiveType.Tower);

			CreateDestroyableUnit("ArcheryTowerMedium", "ObjectLarge6", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TOWER"), ObjectiveType.Tower);
			CreateDestroyableUnit("ArcheryTowerMedium", "ObjectLarge1", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TOWER"), ObjectiveType.Tower);
			CreateDestroyableUnit("ArcheryTowerMedium", "ObjectLarge4", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TOWER"), ObjectiveType.Tower);
			CreateDestroyableUnit("ArcheryTowerMedium", "ObjectLarge3", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_TOWER"), ObjectiveType.Tower);
		}


		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

		// Each animal spawner rolls its own direction, an initial delay of 15–45 and a spawn delay
		// of 30–60 once at setup, so the two usually differ. Their level is fixed at 1 rather than
		// the mission's enemy level.
		CreateSpawner(new SpawnConfig {GroupType = EnemyGroupType.AnimalPassiveEasy, PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), InitialDelay = FGRandom.GetRandomFloat(15f, 45f), SpawnDelay = FGRandom.GetRandomFloat(30f, 60f), TotalGroupsToSpawn = 0, EnemyLevel = 1});
		CreateSpawner(new SpawnConfig {GroupType = EnemyGroupType.AnimalPassiveHard, PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), InitialDelay = FGRandom.GetRandomFloat(15f, 45f), SpawnDelay = FGRandom.GetRandomFloat(30f, 60f), TotalGroupsToSpawn = 0, EnemyLevel = 1});
	}

	public override void	OnEntityEntered(CombatEntity entity, string collider)
	{
		// Ignores non-player entities and every collider other than "Lower".
		if (entity.IsPlayerControllable && collider == "Lower")
		{
			if (GetMissionDifficulty() >= 3)
			{
				// After the pop the tower is no longer in FireAtPoint, so later entries leave it
				// alone.
				if (BombTower.CurrentState == CombatState.FireAtPoint)
				{
					BombTower.Pop();
				}
			}
		}
	}

	/// <summary>
	/// Adds no behaviour when a spawned group is destroyed.
	/// </summary>
	public override void 	OnGroupDestroyed(int spawnerID, int fledMembers)
	{
	}
}
