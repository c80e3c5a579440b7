/// <summary>
/// Runs a kill-count mission against tribe enemies, with reinforcement groups that are replaced as
/// they are wiped out. Setup derives an enemy level from the mission difficulty and starts two
/// patrol groups at that level. For difficulty 1, 2 or 3 it also starts three bush-path groups with
/// staggered start delays and keeps their spawner IDs in the three swordsman fields. When
/// OnGroupDestroyed sees one of those IDs, it creates a replacement spawner and writes the new ID
/// back into the same field, so each slot keeps refilling for the rest of the mission. The patrol
/// groups' IDs are not kept, so they are not replaced.
/// </summary>
public class DynamicMissionCommonEnemy : KillEnemiesMission
{
	/// <summary>
	/// Spawner IDs of the three reinforcement slots. Each starts at -1 and is set only when setup
	/// creates bush groups for difficulty 1, 2 or 3. After that it is overwritten with the
	/// replacement spawner's ID each time its group is destroyed, so it names the slot's newest
	/// group.
	/// </summary>
	private int swordsmanID01 = -1;
	private int swordsmanID02 = -1;
	private int swordsmanID03 = -1;
	/// <summary>
	/// Level given to the two patrol groups; OnMissionSetup derives it from the difficulty.
	/// </summary>
	private int tribelevel;
	/// <summary>
	/// Difficulty as read at setup; it is only used there to pick tribelevel.
	/// </summary>
	private float difficulty;

	/// <summary>
	/// Kill target handed to the base mission for medium difficulty.
	/// </summary>
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 20;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		difficulty = GetMissionDifficulty();
		// Difficulty 3 uses the mission's enemy level, and any other value uses one level lower.
		// For example, an enemy level of 5 gives 5 on difficulty 3 and 4 on difficulties 1 and 2.
		if (difficulty == 3f)
		{
			tribelevel = GetMission().GetEnemyLevel();
		}
		else
		{
			tribelevel = GetMission().GetEnemyLevel() - 1;
		}
		// The two patrol groups are created on every difficulty, with four enemies each at
		// tribelevel. Their spawner IDs are discarded, so OnGroupDestroyed does not match them
		// against any slot.
		SpawnConfig spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "TribeSwordsmen";
		spawnConfig.PathName = "Patrol4";
		spawnConfig.EnemyNumber = 4;
		spawnConfig.EnemyLevel = tribelevel;
		SpawnConfig spawnConfig2 = spawnConfig;
		CreateSpawner(spawnConfig2);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "TribeArchers";
		spawnConfig.PathName = "Patrol5";
		spawnConfig.EnemyNumber = 4;
		spawnConfig.EnemyLevel = tribelevel;
		SpawnConfig spawnConfig3 = spawnConfig;
		CreateSpawner(spawnConfig3);
		// Only one of the three blocks below can run. A difficulty outside 1 to 3 creates no
		// reinforcement groups, and the slot IDs stay -1. Each block starts three
		// SwordsmenBasicWithArchers groups on bush paths, each with a random direction and a
		// growing start delay; here the delays are 3, 13 and 26 seconds. Unlike the patrols, these
		// configs do not set EnemyLevel.
		if (GetMissionDifficulty() == 1)
		{
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.EnemyNumber = 4;
			spawnConfig.InitialDelay = 3f;
			spawnConfig.PathReversed = FGRandom.GetRandomBool();
			SpawnConfig spawnConfig4 = spawnConfig;
			swordsmanID01 = CreateSpawner(spawnConfig4);
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.EnemyNumber = 4;
			spawnConfig.InitialDelay = 13f;
			spawnConfig.PathReversed = FGRandom.GetRandomBool();
			SpawnConfig spawnConfig5 = spawnConfig;
			swordsmanID02 = CreateSpawner(spawnConfig5);
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.EnemyNumber = 4;
			spawnConfig.InitialDelay = 26f;
			spawnConfig.PathReversed = FGRandom.GetRandomBool();
			SpawnConfig spawnConfig6 = spawnConfig;
			swordsmanID03 = CreateSpawner(spawnConfig6);
		}
		// Difficulty 2 differs from difficulty 1 only in a five-strong second group and a
		// 25-second third delay.
		if (GetMissionDifficulty() == 2)
		{
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.EnemyNumber = 4;
			spawnConfig.InitialDelay = 3f;
			spawnConfig.PathReversed = FGRandom.GetRandomBool();
			SpawnConfig spawnConfig7 = spawnConfig;
			swordsmanID01 = CreateSpawner(spawnConfig7);
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.EnemyNumber = 5;
			spawnConfig.InitialDelay = 13f;
			spawnConfig.PathReversed = FGRandom.GetRandomBool();
			SpawnConfig spawnConfig8 = spawnConfig;
			swordsmanID02 = CreateSpawner(spawnConfig8);
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.EnemyNumber = 4;
			spawnConfig.InitialDelay = 25f;
			spawnConfig.PathReversed = FGRandom.GetRandomBool();
			SpawnConfig spawnConfig9 = spawnConfig;
			swordsmanID03 = CreateSpawner(spawnConfig9);
		}
		// Difficulty 3 starts its groups later, at 5, 15 and 30 seconds, with four enemies per
		// group.
		if (GetMissionDifficulty() == 3)
		{
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.EnemyNumber = 4;
			spawnConfig.InitialDelay = 5f;
			spawnConfig.PathReversed = FGRandom.GetRandomBool();
			SpawnConfig spawnConfig10 = spawnConfig;
			swordsmanID01 = CreateSpawner(spawnConfig10);
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.EnemyNumber = 4;
			spawnConfig.InitialDelay = 15f;
			spawnConfig.PathReversed = FGRandom.GetRandomBool();
			SpawnConfig spawnConfig11 = spawnConfig;
			swordsmanID02 = CreateSpawner(spawnConfig11);
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.EnemyNumber = 4;
			spawnConfig.InitialDelay = 30f;
			spawnConfig.PathReversed = FGRandom.GetRandomBool();
			SpawnConfig spawnConfig12 = spawnConfig;
			swordsmanID03 = CreateSpawner(spawnConfig12);
		}
	}

	/// <summary>
	/// Only a spawnerID that matches a swordsman slot is handled; any other ID falls through with
	/// no effect. The replacement's ID goes back into the matched slot, so that slot's next
	/// destruction is caught again, giving each slot an unending chain. Slots 1 and 3 turn into
	/// three-member AlchemistsWithEscort groups, while slot 2 stays SwordsmenBasicWithArchers.
	/// </summary>
	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		if (GetMissionDifficulty() == 1)
		{
			if (spawnerID == swordsmanID01)
			{
				SpawnConfig spawnConfig = new SpawnConfig();
				spawnConfig.EnemyGroupBaseName = "AlchemistsWithEscort";
				spawnConfig.PathType = ECombatPathType.Bush;
				spawnConfig.EnemyNumber = 3;
				spawnConfig.InitialDelay = 13f;
				spawnConfig.PathReversed = FGRandom.GetRandomBool();
				SpawnConfig spawnConfig2 = spawnConfig;
				swordsmanID01 = CreateSpawner(spawnConfig2);
			}
			if (spawnerID == swordsmanID02)
			{
				SpawnConfig spawnConfig = new SpawnConfig();
				spawnConfig.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
				spawnConfig.PathType = ECombatPathType.Bush;
				spawnConfig.EnemyNumber = 4;
				spawnConfig.InitialDelay = 13f;
				spawnConfig.PathReversed = FGRandom.GetRandomBool();
				SpawnConfig spawnConfig3 = spawnConfig;
				swordsmanID02 = CreateSpawner(spawnConfig3);
			}
			if (spawnerID == swordsmanID03)
			{
				SpawnConfig spawnConfig = new SpawnConfig();
				spawnConfig.EnemyGroupBaseName = "AlchemistsWithEscort";
				spawnConfig.PathType = ECombatPathType.Bush;
				spawnConfig.EnemyNumber = 3;
				spawnConfig.InitialDelay = 13f;
				spawnConfig.PathReversed = FGRandom.GetRandomBool();
				SpawnConfig spawnConfig4 = spawnConfig;
				swordsmanID03 = CreateSpawner(spawnConfig4);
			}
		}
		// Difficulty 2 repeats the pattern, except that the slot 2 group has five members and an
		// 11-second delay.
		if (GetMissionDifficulty() == 2)
		{
			if (spawnerID == swordsmanID01)
			{
				SpawnConfig spawnConfig = new SpawnConfig();
				spawnConfig.EnemyGroupBaseName = "AlchemistsWithEscort";
				spawnConfig.PathType = ECombatPathType.Bush;
				spawnConfig.EnemyNumber = 3;
				spawnConfig.InitialDelay = 13f;
				spawnConfig.PathReversed = FGRandom.GetRandomBool();
				SpawnConfig spawnConfig2 = spawnConfig;
				swordsmanID01 = CreateSpawner(spawnConfig2);
			}
			if (spawnerID == swordsmanID02)
			{
				SpawnConfig spawnConfig = new SpawnConfig();
				spawnConfig.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
				spawnConfig.PathType = ECombatPathType.Bush;
				spawnConfig.EnemyNumber = 5;
				spawnConfig.InitialDelay = 11f;
				spawnConfig.PathReversed = FGRandom.GetRandomBool();
				SpawnConfig spawnConfig3 = spawnConfig;
				swordsmanID02 = CreateSpawner(spawnConfig3);
			}
			if (spawnerID == swordsmanID03)
			{
				SpawnConfig spawnConfig = new SpawnConfig();
				spawnConfig.EnemyGroupBaseName = "AlchemistsWithEscort";
				spawnConfig.PathType = ECombatPathType.Bush;
				spawnConfig.EnemyNumber = 3;
				spawnConfig.InitialDelay = 13f;
				spawnConfig.PathReversed = FGRandom.GetRandomBool();
				SpawnConfig spawnConfig4 = spawnConfig;
				swordsmanID03 = CreateSpawner(spawnConfig4);
			}
		}
		// Difficulties 1 and 2 leave here after their own block. On difficulty 3, every
		// replacement waits 15 seconds.
		if (GetMissionDifficulty() != 3)
		{
			return;
		}
		if (spawnerID == swordsmanID01)
		{
			SpawnConfig spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "AlchemistsWithEscort";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.EnemyNumber = 3;
			spawnConfig.InitialDelay = 15f;
			spawnConfig.PathReversed = FGRandom.GetRandomBool();
			SpawnConfig spawnConfig2 = spawnConfig;
			swordsmanID01 = CreateSpawner(spawnConfig2);
		}
		if (spawnerID == swordsmanID02)
		{
			SpawnConfig spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.EnemyNumber = 4;
			spawnConfig.InitialDelay = 15f;
			spawnConfig.PathReversed = FGRandom.GetRandomBool();
			SpawnConfig spawnConfig3 = spawnConfig;
			swordsmanID02 = CreateSpawner(spawnConfig3);
		}
		if (spawnerID == swordsmanID03)
		{
			SpawnConfig spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "AlchemistsWithEscort";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.EnemyNumber = 3;
			spawnConfig.InitialDelay = 15f;
			spawnConfig.PathReversed = FGRandom.GetRandomBool();
			SpawnConfig spawnConfig4 = spawnConfig;
			swordsmanID03 = CreateSpawner(spawnConfig4);
		}
	}
}
