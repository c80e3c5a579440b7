/// <summary>
/// Runs a destroy-objects mission whose targets use the localised wooden chest name, with a
/// 2-second mission-complete delay. Setup creates one chest, bomb barrels and an archery tower at
/// the mission's enemy level, plus a food box, guard units and a campfire obstacle. Entry handling
/// defers to the base class first. Then, on the first player-ally entry into the Middle collider,
/// it starts a rabbit spawner on path Bush4v in a random direction and keeps its ID so it starts
/// only once.
/// </summary>
public class QuestMissionBushRoad03 : DestroyObjectsMission
{
	private int m_AnimalsGenericID = -1;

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
		CreateChest("WoodChest", "ObjectSmall1");
		DeployEnemy("BombBarrel", "_QuestBarrel1", false, GetMission().GetEnemyLevel());
		DeployEnemy("BombBarrel", "_QuestBarrel2", false, GetMission().GetEnemyLevel());
		DeployEnemy("BombBarrel", "_QuestBarrel3", false, GetMission().GetEnemyLevel());
		DeployEnemy("BombBarrel", "Sentry8", false, GetMission().GetEnemyLevel());
		SpawnUnit("SwordsmenBasic3", 2, "Road1", 0f, 50f);
		SpawnUnit("SwordsmenBasic2", 1, "_QuestSentry1");
		SpawnUnit("SwordsmenBasic3", 1, "_QuestSentry2");
		SpawnUnit("ArchersBasic2", 1, "Sentry7");
		SpawnUnit("SwordsmenBasic2", 1, "Sentry5");
		DeployEnemy("FoodBox", "ObjectSmall5");
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire");
		SpawnUnit("SwordsmenBasic3", 1, "Sentry1");
		SpawnUnit("SwordsmenBasic3", 1, "Sentry3");
		SpawnUnit("SwordsmenBasic4", 1, "Sentry4");
		DeployEnemy("ArcheryTowerMedium", "_QuestTower1", false, GetMission().GetEnemyLevel());
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);
		if (entity.IsPlayerAlly && collider == "Middle" && m_AnimalsGenericID == -1)
		{
			SpawnConfig spawnConfig = new SpawnConfig
			{
				EnemyGroupName = "Rabbits",
				EnemyLevel = 1,
				PathName = "Bush4v",
				PathReversed = FGRandom.GetRandomBool(),
				InitialDelay = 5f,
				SpawnDelay = 30f,
				TotalGroupsToSpawn = 0
			};
			m_AnimalsGenericID = CreateSpawner(spawnConfig);
		}
	}
}
