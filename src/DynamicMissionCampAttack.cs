/*
 * Sets up a camp assault kill mission with sentries, an archer patrol, tents and passive animals,
 * then sends two reinforcement groups along the road once 30 seconds of mission time pass or
 * Killcount reaches 5. OnGroupDestroyed raises Killcount only for the four group IDs saved during
 * setup, and Update reads it every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionCampAttack : KillEnemiesMission
{
	/// <summary>
	/// Spawner IDs of the setup groups, -1 until OnMissionSetup assigns them.
	/// </summary>
	private int m_Swordsmen01ID = -1;

	private int m_Swordsmen02ID = -1;

	private int m_Swordsmen03ID = -1;

	private int m_Archers01ID = -1;

	private int Killcount;

	private bool ReinforcementSpawn;

	private int Missiondifficulty = -1;

	private List<int> deadGroups = new List<int>();

	/// <summary>
	/// Medium difficulty asks for 9 kills.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 9;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		Missiondifficulty = GetMissionDifficulty();
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
		m_Swordsmen01ID = SpawnDefaultUnit("SwordsmenBasic", 1, "Sentry1", 0f, 0f, 1, false);
		m_Swordsmen02ID = SpawnDefaultUnit("SwordsmenBasic", 1, "Sentry2", 0f, 0f, 1, false);
		m_Swordsmen03ID = SpawnDefaultUnit("SwordsmenBasic", 1, "Sentry4", 0f, 0f, 1, false);
		DeployEnemy("Tent", "ObjectLarge1", false, GetMission().GetEnemyLevel());
		DeployEnemy("Tent", "ObjectLarge2", false, GetMission().GetEnemyLevel());
		DeployEnemy("Tent", "ObjectLarge3", false, GetMission().GetEnemyLevel());
		m_Archers01ID = SpawnDefaultUnit("ArchersBasic", 2, "Patrol4", 0f, 0f, 1, false);
		// The health box is placed only at difficulty 3 or above.
		if (Missiondifficulty >= 3)
		{
			DeployEnemy("HealthBox", ECombatPathType.ObjectSmall, false, GetMission().GetEnemyLevel());
		}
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

	private void Update()
	{
		// Returns early until either condition holds; the ReinforcementSpawn flag then limits the
		// two reinforcement calls to a single run.
		if (!(m_missionTimer >= 30f) && Killcount < 5)
		{
			return;
		}
		if (!ReinforcementSpawn)
		{
			ReinforcementSpawn = true;
			SpawnDefaultUnit("SwordsmenBasicWithArchers", 3, ECombatPathType.Road, 0f, 60f, 0, false);
			SpawnDefaultUnit("SwordsmenBasicWithArchers", 3, ECombatPathType.Road, 5f, 60f, 0, false);
		}
	}

	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		// Every destroyed group ID is recorded, but Killcount rises only for the four tracked
		// ones.
		deadGroups.Add(spawnerID);
		if (spawnerID == m_Swordsmen01ID)
		{
			Killcount++;
		}
		if (spawnerID == m_Swordsmen02ID)
		{
			Killcount++;
		}
		if (spawnerID == m_Swordsmen03ID)
		{
			Killcount++;
		}
		if (spawnerID == m_Archers01ID)
		{
			Killcount++;
		}
	}
}
