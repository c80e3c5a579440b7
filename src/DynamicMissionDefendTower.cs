/*
 * Sets up a tower defence mission. The tower to defend is created with extra health, and every
 * enemy spawner, supply box and ambient animal spawner is created at once during setup with
 * staggered start delays. The mission supplies a two-minute medium survival time and a two-second
 * completion delay.
 */
using UnityEngine;

public class DynamicMissionDefendTower : DefendObjectMission
{
	private CombatEntity targetTower;

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_TOWER_DEFENCE_TARGET");
	}

	protected override float DelayMissionCompleteTime()
	{
		return 2f;
	}

	protected override System.TimeSpan SetMediumDifficultySurvivalTime()
	{
		return new System.TimeSpan(0, 2, 0);
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		targetTower = CreateDefendObject(new EnemyConfig
		{
			CharID = "TribeArcheryTowerElite",
			EnemyLevel = GetMission().GetEnemyLevel(),
			PathName = "ObjectLarge4"
		});
		targetTower.AlwaysVisible = true;
		// Adds half again the tower's health stat as a bonus, so a tower with 200 health gains
		// 300.
		targetTower.CurrentData.AddStatBonus(StatType.Health, targetTower.CurrentData.GetStat(StatType.Health) * 1.5f);
		// Two opening leader groups arrive on Road1 and Road2 at 8 and 10 seconds; these spawners
		// leave TotalGroupsToSpawn unset.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			EnemyNumber = 3,
			PathName = "Road1",
			InitialDelay = 8f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			EnemyNumber = 3,
			PathName = "Road2",
			InitialDelay = 10f
		});
		// The later spawners set TotalGroupsToSpawn to 0, start between 25 and 60 seconds, and use
		// spawn delays of 60 or 65 seconds. Reversed paths send some groups along Bush2, Road1 and
		// Road2 the other way.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistBasic",
			EnemyNumber = 2,
			TotalGroupsToSpawn = 0,
			PathName = "Bush3",
			InitialDelay = 25f,
			SpawnDelay = 60f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			EnemyNumber = 2,
			TotalGroupsToSpawn = 0,
			PathName = "Bush2",
			PathReversed = true,
			InitialDelay = 30f,
			SpawnDelay = 60f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistBasic",
			EnemyNumber = 2,
			TotalGroupsToSpawn = 0,
			PathName = "Road1",
			PathReversed = true,
			InitialDelay = 45f,
			SpawnDelay = 60f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			EnemyNumber = 4,
			TotalGroupsToSpawn = 0,
			PathName = "Road2",
			PathReversed = true,
			InitialDelay = 45f,
			SpawnDelay = 60f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenWithLeader",
			EnemyNumber = 3,
			TotalGroupsToSpawn = 0,
			PathName = "Road1",
			InitialDelay = 60f,
			SpawnDelay = 65f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			EnemyNumber = 3,
			TotalGroupsToSpawn = 0,
			PathName = "Road2",
			InitialDelay = 60f,
			SpawnDelay = 65f
		});
		// Supply boxes on fixed ObjectSmall paths, at the mission enemy level.
		DeployEnemy("FoodBox", "ObjectSmall1", false, GetMission().GetEnemyLevel());
		DeployEnemy("HealthBox", "ObjectSmall3", false, GetMission().GetEnemyLevel());
		// Ambient passive animals at level 1, with random start and spawn delays.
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
}
