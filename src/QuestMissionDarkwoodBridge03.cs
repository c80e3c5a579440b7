/// <summary>
/// Sets up a destroy-objects stage whose target is named as a wooden chest, with a 2 second delay
/// before completion. Setup places five bomb barrels, two alchemist towers, sentries, passive deer,
/// a wooden chest at QuestReward1, a health crate and a campfire obstacle.
/// </summary>
public class QuestMissionDarkwoodBridge03 : DestroyObjectsMission
{
	private int enemyLevel = -1;

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CHEST_NAME");
	}

	protected override float DelayMissionCompleteTime()
	{
		return 2f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		enemyLevel = GetMission().GetEnemyLevel();
		// Barrels go on paths QuestBarrel1 to QuestBarrel5 at the mission enemy level.
		for (int i = 1; i <= 5; i++)
		{
			DeployEnemy("BombBarrel", "QuestBarrel" + i, pathReversed: false, enemyLevel);
		}
		DeployEnemy("AlchemistTowerMedium", "QuestTower1", pathReversed: false, enemyLevel);
		DeployEnemy("AlchemistTowerMedium", "QuestTower2", pathReversed: false, enemyLevel);
		SpawnUnit("ArchersBasic2", 1, "Sentry1");
		SpawnUnit("SwordsmenBasic2", 1, "Sentry2");
		SpawnUnit("SwordsmenBasic2", 1, "Sentry3");
		SpawnUnit("ArchersBasic2", 1, "Sentry4");
		SpawnUnit("SwordsmenBasic2", 2, "QuestSentry1");
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "Deer",
			EnemyNumber = 2,
			EnemyLevel = 1,
			Behaviour = CombatBehaviour.Passive,
			PathType = ECombatPathType.Bush,
			InitialDelay = 10f
		});
		CreateChest("WoodChest", "QuestReward1");
		DeployEnemy("HealthBox", "QuestCrate1", pathReversed: false, enemyLevel);
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
	}
}
