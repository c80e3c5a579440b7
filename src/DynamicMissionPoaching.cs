/// <summary>
/// Defines a kill-count mission whose objective and progress text count animals. It targets 13
/// kills at medium difficulty, does not count fleeing enemies and limits counted kills with mask 2.
/// Setup places an archery tower, two patrol groups, three repeating road spawners of soldiers and
/// five deer spawners.
/// </summary>
public class DynamicMissionPoaching : KillEnemiesMission
{
	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 13;
	}

	protected override bool CountFleeingEnemies()
	{
		return false;
	}

	protected override string GetMissionObjectivesDescription()
	{
		// NumberOfEnemiesToKill is passed as the localised string's format argument.
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLANIMALS_DESC"), NumberOfEnemiesToKill);
	}

	protected override string GetAreaProgress()
	{
		// Progress reads as the localised label followed by killed/target, e.g. 5/13.
		return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLANIMALS") + ": " + string.Format("{0}/{1}", NumberOfEnemiesKilled, NumberOfEnemiesToKill);
	}

	protected override int GetEnemiesTypeAllowedToKillMask()
	{
		return 2;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		DeployEnemy(new EnemyConfig
		{
			CharID = "ArcheryTowerEasy",
			PathName = "ObjectLarge2"
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersWithLeader",
			PathName = "Patrol3",
			EnemyNumber = 3
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			PathName = "Patrol1",
			EnemyNumber = 4
		});
		// The road reinforcements start at 18, 25 and 50 seconds and repeat every 60, 50 and 55
		// seconds.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathType = ECombatPathType.Road,
			EnemyNumber = 2,
			InitialDelay = 18f,
			SpawnDelay = 60f,
			TotalGroupsToSpawn = 0
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathType = ECombatPathType.Road,
			EnemyNumber = 2,
			InitialDelay = 25f,
			SpawnDelay = 50f,
			TotalGroupsToSpawn = 0
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathType = ECombatPathType.Road,
			EnemyNumber = 4,
			InitialDelay = 50f,
			SpawnDelay = 55f,
			TotalGroupsToSpawn = 0
		});
		// The five deer spawners are all enemy-aligned at level 1 and share a 40-second repeat.
		// Initial delays of 3, 16, 24, 30 and 35 seconds stagger them across Bush1, Bush2 and
		// Bush3, with some paths reversed.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "Deer",
			EnemyNumber = 3,
			EnemyLevel = 1,
			PathName = "Bush3",
			PathReversed = true,
			InitialDelay = 3f,
			SpawnDelay = 40f,
			TotalGroupsToSpawn = 0,
			Alliance = CombatAlliance.Enemy
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "Deer",
			EnemyNumber = 3,
			EnemyLevel = 1,
			PathName = "Bush1",
			InitialDelay = 16f,
			SpawnDelay = 40f,
			TotalGroupsToSpawn = 0,
			Alliance = CombatAlliance.Enemy
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "Deer",
			EnemyNumber = 3,
			EnemyLevel = 1,
			PathName = "Bush2",
			PathReversed = true,
			InitialDelay = 24f,
			SpawnDelay = 40f,
			TotalGroupsToSpawn = 0,
			Alliance = CombatAlliance.Enemy
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "Deer",
			EnemyNumber = 3,
			EnemyLevel = 1,
			PathName = "Bush1",
			InitialDelay = 30f,
			SpawnDelay = 40f,
			TotalGroupsToSpawn = 0,
			Alliance = CombatAlliance.Enemy
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "Deer",
			EnemyNumber = 3,
			EnemyLevel = 1,
			PathName = "Bush2",
			PathReversed = true,
			InitialDelay = 35f,
			SpawnDelay = 40f,
			TotalGroupsToSpawn = 0,
			Alliance = CombatAlliance.Enemy
		});
	}
}
