/*
 * Sets up a destroy-objects mission whose target is a single tower with raised level and health,
 * guarded by FungiBomb entities, sentries, a patrol, repeating bush spawners and animal spawners.
 * Update watches the tower: on the first frame it is below full health it reveals all player
 * groups and starts an extra road spawner, and playerVisible keeps this to one time.
 */
using UnityEngine;

public class DynamicMissionFungiDefeat : DestroyObjectsMission
{

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_TOWER");
	}

	/// <summary>
	/// The base class receives 2 as its mission-complete delay.
	/// </summary>
	protected override float DelayMissionCompleteTime()
	{
		return 2f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// The tower's level is the mission enemy level plus 3, e.g. level 4 gives 7.
		this.My_Tower = this.CreateDestroyableUnit("ArcheryTowerHard", "ObjectLarge1", this.GetMission().GetEnemyLevel() + 3, StringLocalisation.Localise("STRING_DESTROY_THIS"), ObjectiveType.Tower);
		float stat = this.My_Tower.CurrentData.GetStat(StatType.Health);
		// Adds a bonus of three times current health, e.g. 500 health gets +1500.
		this.My_Tower.CurrentData.AddStatBonus(StatType.Health, stat * 3f);
		// Five FungiBomb entities go on ObjectSmall paths 2 to 6; ObjectSmall1 is not used here.
		this.DeployEnemy("FungiBomb", "ObjectSmall2", false, this.GetMission().GetEnemyLevel());
		this.DeployEnemy("FungiBomb", "ObjectSmall4", false, this.GetMission().GetEnemyLevel());
		this.DeployEnemy("FungiBomb", "ObjectSmall3", false, this.GetMission().GetEnemyLevel());
		this.DeployEnemy("FungiBomb", "ObjectSmall5", false, this.GetMission().GetEnemyLevel());
		this.DeployEnemy("FungiBomb", "ObjectSmall6", false, this.GetMission().GetEnemyLevel());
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
		base.SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
		// Sentry spawners give only a group and a path and leave the other settings to
		// SpawnConfig's defaults.
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Sentry1"
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry2"
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry3"
		});
		// These two bush spawners start after 30 and 10 seconds and each repeats every 30 seconds.
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AttackDogsWithHandler",
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			EnemyNumber = 3,
			InitialDelay = 30f,
			SpawnDelay = 30f,
			TotalGroupsToSpawn = 0
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathType = ECombatPathType.Bush,
			PathReversed = FGRandom.GetRandomBool(),
			EnemyNumber = 3,
			InitialDelay = 10f,
			SpawnDelay = 30f,
			TotalGroupsToSpawn = 0
		});
		this.CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistsWithSwordsmen",
			PathName = "Patrol2r",
			EnemyNumber = 3
		});
	}

	/// <summary>
	/// Reads My_Tower, which is only assigned in OnMissionSetup.
	/// </summary>
	protected virtual void Update()
	{
		// A normalised health under 1 means the tower has taken any damage at all.
		if (this.My_Tower.GetHealthNormalised() < 1f && !this.playerVisible)
		{
			this.playerVisible = true;
			base.SetAllPlayerGroupsVisible(true);
			// This road spawner starts with no initial delay and uses a 40 second spawn delay.
			this.CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "AlchemistsWithSwordsmen",
				PathType = ECombatPathType.Road,
				PathReversed = false,
				EnemyNumber = 3,
				InitialDelay = 0f,
				SpawnDelay = 40f,
				TotalGroupsToSpawn = 0
			});
		}
	}

	private CombatEntity My_Tower;

	/// <summary>
	/// Latches true after the first damage so the reveal and spawner are done only once.
	/// </summary>
	private bool playerVisible;
}
