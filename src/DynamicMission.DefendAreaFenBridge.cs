/// <summary>
/// Configures an area-defence mission in which the collider named "Bottom" must be held, with a
/// 90-second defend time and a defend-time override that depends on difficulty. Setup runs the base
/// setup and then registers three patrol groups with no InitialDelay, eleven timed road waves
/// between 12 and 80 seconds (twelve at difficulty 1), and two animal groups on Bush4. Difficulty
/// decides two things: the override handed to the base class and one extra archer wave at 40
/// seconds.
/// </summary>
public class DynamicMissionDefendAreaFenBridge : DefendAreaMission
{
	protected override string NameOfCollider()
	{
		return "Bottom";
	}

	protected override float OverwriteDefendTime()
	{
		// Difficulty 1 yields 90, the same as DefendForSeconds. Every other difficulty yields 0.
		if (GetMissionDifficulty() == 1)
		{
			return 90f;
		}
		return 0f;
	}

	protected override float DefendForSeconds()
	{
		return 90f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// Each block builds a new SpawnConfig before setting fields, so later assignments through
		// the reused variable never touch an object already passed to CreateSpawner.
		SpawnConfig spawnConfig = new SpawnConfig();
		// This first patrol is the only infantry spawner that leaves IgnorePathActions and
		// IsRunning at their defaults. Every later infantry group sets both to true.
		spawnConfig.EnemyGroupBaseName = "ArchersBasic";
		spawnConfig.PathName = "Patrol5";
		spawnConfig.EnemyNumber = 2;
		CreateSpawner(spawnConfig);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "SwordsmenWithLeader";
		spawnConfig.IgnorePathActions = true;
		spawnConfig.IsRunning = true;
		spawnConfig.PathName = "Patrol1";
		spawnConfig.EnemyNumber = 4;
		CreateSpawner(spawnConfig);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "HeavySwordsmenBasic";
		spawnConfig.IgnorePathActions = true;
		spawnConfig.IsRunning = true;
		spawnConfig.PathName = "Patrol2";
		spawnConfig.EnemyNumber = 3;
		CreateSpawner(spawnConfig);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "ArchersWithEscort";
		spawnConfig.IgnorePathActions = true;
		spawnConfig.IsRunning = true;
		spawnConfig.PathName = "Road4";
		spawnConfig.EnemyNumber = 3;
		spawnConfig.InitialDelay = 12f;
		CreateSpawner(spawnConfig);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "HeavySwordsmenBasic";
		spawnConfig.IgnorePathActions = true;
		spawnConfig.IsRunning = true;
		spawnConfig.PathName = "Road2";
		spawnConfig.EnemyNumber = 2;
		spawnConfig.InitialDelay = 15f;
		CreateSpawner(spawnConfig);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "AlchemistsWithEscort";
		spawnConfig.IgnorePathActions = true;
		spawnConfig.IsRunning = true;
		spawnConfig.PathName = "Road4";
		spawnConfig.EnemyNumber = 2;
		spawnConfig.InitialDelay = 30f;
		CreateSpawner(spawnConfig);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "SwordsmenWithLeader";
		spawnConfig.IgnorePathActions = true;
		spawnConfig.IsRunning = true;
		spawnConfig.PathName = "Road1";
		spawnConfig.EnemyNumber = 3;
		spawnConfig.InitialDelay = 32f;
		CreateSpawner(spawnConfig);
		// Only difficulty 1 adds this pair of archers on Road2 at 40 seconds, which falls between
		// the 32- and 45-second waves.
		if (GetMissionDifficulty() == 1)
		{
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "ArchersBasic";
			spawnConfig.IgnorePathActions = true;
			spawnConfig.IsRunning = true;
			spawnConfig.PathName = "Road2";
			spawnConfig.EnemyNumber = 2;
			spawnConfig.InitialDelay = 40f;
			CreateSpawner(spawnConfig);
		}
		// The remaining road waves follow in delay order up to 80 seconds. At every difficulty,
		// Road2 receives groups at 15, 55 and 80 seconds, and Road4 receives groups at 12, 30, 48
		// and 64 seconds.
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "AttackDogs";
		spawnConfig.IgnorePathActions = true;
		spawnConfig.IsRunning = true;
		spawnConfig.PathName = "Road3";
		spawnConfig.EnemyNumber = 3;
		spawnConfig.InitialDelay = 45f;
		CreateSpawner(spawnConfig);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
		spawnConfig.IgnorePathActions = true;
		spawnConfig.IsRunning = true;
		spawnConfig.PathName = "Road4";
		spawnConfig.EnemyNumber = 3;
		spawnConfig.InitialDelay = 48f;
		CreateSpawner(spawnConfig);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "ArchersBasic";
		spawnConfig.IgnorePathActions = true;
		spawnConfig.IsRunning = true;
		spawnConfig.PathName = "Road2";
		spawnConfig.EnemyNumber = 2;
		spawnConfig.InitialDelay = 55f;
		CreateSpawner(spawnConfig);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
		spawnConfig.IgnorePathActions = true;
		spawnConfig.IsRunning = true;
		spawnConfig.PathName = "Road1";
		spawnConfig.EnemyNumber = 3;
		spawnConfig.InitialDelay = 60f;
		CreateSpawner(spawnConfig);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "AlchemistsWithEscort";
		spawnConfig.IgnorePathActions = true;
		spawnConfig.IsRunning = true;
		spawnConfig.PathName = "Road4";
		spawnConfig.EnemyNumber = 2;
		spawnConfig.InitialDelay = 64f;
		CreateSpawner(spawnConfig);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "ArchersBasic";
		spawnConfig.IgnorePathActions = true;
		spawnConfig.IsRunning = true;
		spawnConfig.PathName = "Road3";
		spawnConfig.EnemyNumber = 3;
		spawnConfig.InitialDelay = 78f;
		CreateSpawner(spawnConfig);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
		spawnConfig.IgnorePathActions = true;
		spawnConfig.IsRunning = true;
		spawnConfig.PathName = "Road2";
		spawnConfig.EnemyNumber = 4;
		spawnConfig.InitialDelay = 80f;
		CreateSpawner(spawnConfig);
		// Both animal spawners use Bush4 but differ in direction and level. The easy group runs
		// the path reversed at level 2 after 35 seconds. The hard group leaves PathReversed at its
		// default and runs at level 1 after 56 seconds.
		spawnConfig = new SpawnConfig();
		spawnConfig.GroupType = EnemyGroupType.AnimalPassiveEasy;
		spawnConfig.PathName = "Bush4";
		spawnConfig.PathReversed = true;
		spawnConfig.InitialDelay = 35f;
		spawnConfig.EnemyLevel = 2;
		CreateSpawner(spawnConfig);
		spawnConfig = new SpawnConfig();
		spawnConfig.GroupType = EnemyGroupType.AnimalPassiveHard;
		spawnConfig.PathName = "Bush4";
		spawnConfig.InitialDelay = 56f;
		spawnConfig.EnemyLevel = 1;
		CreateSpawner(spawnConfig);
	}
}
