/*
 * Runs a wolf-hunting kill mission. The quota depends on difficulty, and only aggressive entities
 * count toward it. OnMissionSetup creates two fixed wolf patrols and three repeating bush spawners
 * per difficulty. Their first groups come at 12, 17 and 22 s, and each spawner then sends a group
 * every 20 s. Harder difficulties raise group sizes, and the first bush spawner's level goes up by
 * one. A difficulty outside 1–3 matches no branch and creates no spawners. After deployment, all
 * player groups are made visible.
 */
using UnityEngine;

public class DynamicMissionWolfPack : KillEnemiesMission
{
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		// Difficulty 3 needs 13 kills; every other value, including 1 and 2, needs 10.
		if (base.GetMissionDifficulty() == 3)
		{
			return 13;
		}
		return 10;
	}

	protected override int GetEnemiesTypeAllowedToKillMask()
	{
		return 2;
	}

	protected override bool AllowedToKillCheck(CombatEntity entity)
	{
		// Only aggressive entities pass this check.
		return entity.IsAggressive;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		// The bush group sizes are 1, 2, 1 at difficulty 1, all at the mission level.
		if (base.GetMissionDifficulty() == 1)
		{
			CreateSpawner(new SpawnConfig {EnemyGroupName = "Wolves", PathName = "Patrol1", EnemyNumber = 2, EnemyLevel = GetMission().GetEnemyLevel()});
			CreateSpawner(new SpawnConfig {EnemyGroupName = "Wolves", PathName = "Patrol1r", EnemyNumber = 3, EnemyLevel = GetMission().GetEnemyLevel()});

			// The initial delays of 12, 17 and 22 s bring the three bush groups in 5 s apart.
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Wolves",
				PathType = ECombatPathType.Bush,
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = 1,
				EnemyLevel = GetMission().GetEnemyLevel(),
				InitialDelay = 12f,
				SpawnDelay = 20f,
				TotalGroupsToSpawn = 0
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Wolves",
				PathType = ECombatPathType.Bush,
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = 2,
				EnemyLevel = GetMission().GetEnemyLevel(),
				InitialDelay = 17f,
				SpawnDelay = 20f,
				TotalGroupsToSpawn = 0
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Wolves",
				PathType = ECombatPathType.Bush,
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = 1,
				EnemyLevel = GetMission().GetEnemyLevel(),
				InitialDelay = 22f,
				SpawnDelay = 20f,
				TotalGroupsToSpawn = 0
			});
		}
		// At difficulty 2 the sizes are 2, 2, 2, and the first bush group is one level above the
		// mission level.
		if (base.GetMissionDifficulty() == 2)
		{
			CreateSpawner(new SpawnConfig {EnemyGroupName = "Wolves", PathName = "Patrol1", EnemyNumber = 2, EnemyLevel = GetMission().GetEnemyLevel()});
			CreateSpawner(new SpawnConfig {EnemyGroupName = "Wolves", PathName = "Patrol1r", EnemyNumber = 3, EnemyLevel = GetMission().GetEnemyLevel()});

			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Wolves",
				PathType = ECombatPathType.Bush,
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = 2,
				EnemyLevel = GetMission().GetEnemyLevel() + 1,
				InitialDelay = 12f,
				SpawnDelay = 20f,
				TotalGroupsToSpawn = 0
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Wolves",
				PathType = ECombatPathType.Bush,
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = 2,
				EnemyLevel = GetMission().GetEnemyLevel(),
				InitialDelay = 17f,
				SpawnDelay = 20f,
				TotalGroupsToSpawn = 0
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Wolves",
				PathType = ECombatPathType.Bush,
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = 2,
				EnemyLevel = GetMission().GetEnemyLevel(),
				InitialDelay = 22f,
				SpawnDelay = 20f,
				TotalGroupsToSpawn = 0
			});
		}
		// At difficulty 3 the sizes are 3, 2, 2, again with the first bush group one level higher.
		if (base.GetMissionDifficulty() == 3)
		{
			CreateSpawner(new SpawnConfig {EnemyGroupName = "Wolves", PathName = "Patrol1", EnemyNumber = 2, EnemyLevel = GetMission().GetEnemyLevel()});
			CreateSpawner(new SpawnConfig {EnemyGroupName = "Wolves", PathName = "Patrol1r", EnemyNumber = 3, EnemyLevel = GetMission().GetEnemyLevel()});

			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Wolves",
				PathType = ECombatPathType.Bush,
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = 3,
				EnemyLevel = GetMission().GetEnemyLevel() + 1,
				InitialDelay = 12f,
				SpawnDelay = 20f,
				TotalGroupsToSpawn = 0
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Wolves",
				PathType = ECombatPathType.Bush,
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = 2,
				EnemyLevel = GetMission().GetEnemyLevel(),
				InitialDelay = 17f,
				SpawnDelay = 20f,
				TotalGroupsToSpawn = 0
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "Wolves",
				PathType = ECombatPathType.Bush,
				PathReversed = FGRandom.GetRandomBool(),
				EnemyNumber = 2,
				EnemyLevel = GetMission().GetEnemyLevel(),
				InitialDelay = 22f,
				SpawnDelay = 20f,
				TotalGroupsToSpawn = 0
			});
		}
	}

	protected override void OnPlayerDeployed()
	{
		// The base handling runs first, and the player groups are revealed afterwards.
		base.OnPlayerDeployed();
		SetAllPlayerGroupsVisible(true);
	}
}
