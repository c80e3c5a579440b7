/*
 * Sets up a destroy-objects mission with loot boxes as targets and swordsman sentries, their
 * counts set by difficulty and capped by the number of ObjectSmall paths. The first destroyed
 * destroyable object adds a road group and the first destroyed group adds a bush group; each is
 * created once, gated by its ID field staying -1.
 */
using UnityEngine;

public class DynamicMissionGetWood : DestroyObjectsMission
{

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		int pathsOfTypeCount = Page.GetPathsOfTypeCount(ECombatPathType.Sentry);
		// The Sentry count is overwritten at once, so both loops below are bounded by the
		// ObjectSmall path count.
		pathsOfTypeCount = Page.GetPathsOfTypeCount(ECombatPathType.ObjectSmall);
		if (base.GetMissionDifficulty() == 1)
		{
			int num = 0;
			// Creates the smaller of the path count and 3 boxes, e.g. 2 paths gives 2 boxes and 6
			// paths gives 3.
			while (num < pathsOfTypeCount && num < 3)
			{
				this.CreateDestroyableUnit("LootBox", ECombatPathType.ObjectSmall, this.GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_WOODBOX"), ObjectiveType.Crate);
				num++;
			}
			// Spawns the smaller of the path count and 2 sentries; with no ObjectSmall paths none
			// spawn.
			for (int i = 0; i < pathsOfTypeCount; i++)
			{
				if (i < 2)
				{
					this.SpawnDefaultUnit("SwordsmenBasic", 1, ECombatPathType.Sentry);
				}
			}
		}
		else if (base.GetMissionDifficulty() == 2)
		{
			int num2 = 0;
			// Difficulty 2 raises the box cap to 4 and keeps the sentry cap at 2.
			while (num2 < pathsOfTypeCount && num2 < 4)
			{
				this.CreateDestroyableUnit("LootBox", ECombatPathType.ObjectSmall, this.GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_WOODBOX"), ObjectiveType.Crate);
				num2++;
			}
			for (int j = 0; j < pathsOfTypeCount; j++)
			{
				if (j < 2)
				{
					this.SpawnDefaultUnit("SwordsmenBasic", 1, ECombatPathType.Sentry);
				}
			}
		}
		else
		{
			// Any difficulty other than 1 or 2 lands here, with caps of 5 boxes and 3 sentries.
			int num3 = 0;
			while (num3 < pathsOfTypeCount && num3 < 5)
			{
				this.CreateDestroyableUnit("LootBox", ECombatPathType.ObjectSmall, this.GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_DESTROY_WOODBOX"), ObjectiveType.Crate);
				num3++;
			}
			for (int k = 0; k < pathsOfTypeCount; k++)
			{
				if (k < 3)
				{
					this.SpawnDefaultUnit("SwordsmenBasic", 1, ECombatPathType.Sentry);
				}
			}
		}
		base.SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
		this.CreateSpawner(new SpawnConfig
		{
			GroupType = EnemyGroupType.AnimalPassiveEasy,
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			InitialDelay = FGRandom.GetRandomFloat(15f, 45f),
			SpawnDelay = FGRandom.GetRandomFloat(30f, 60f),
			TotalGroupsToSpawn = 0,
			EnemyLevel = 1
		});
		this.CreateSpawner(new SpawnConfig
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

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// Only the first destroyed object of type DestroyableObject creates the road group: 3
		// members on difficulty 3, otherwise 2.
		if (this.m_roadGroupID == -1 && entity.EntityType == CombatEntityType.DestroyableObject)
		{
			if (base.GetMissionDifficulty() == 3)
			{
				this.m_roadGroupID = this.SpawnDefaultUnit("SwordsmenBasicWithArchers", 3, ECombatPathType.Road, 10f);
			}
			else
			{
				this.m_roadGroupID = this.SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, ECombatPathType.Road, 10f);
			}
		}
	}

	/// <summary>
	/// The first destroyed group of any spawner, animal groups included, creates the bush group;
	/// later group deaths add nothing.
	/// </summary>
	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		base.OnGroupDestroyed(spawnerID, fledMembers);
		if (this.m_bushGroupID == -1)
		{
			if (base.GetMissionDifficulty() == 3)
			{
				this.m_bushGroupID = this.SpawnDefaultUnit("SwordsmenBasicWithArchers", 3, ECombatPathType.Bush, 10f);
			}
			else
			{
				this.m_bushGroupID = this.SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, ECombatPathType.Bush, 10f);
			}
		}
	}

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CRATES_NAME");
	}

	/// <summary>
	/// -1 until the road group exists; holds its spawner ID afterwards.
	/// </summary>
	private int m_roadGroupID = -1;

	private int m_bushGroupID = -1;
}
