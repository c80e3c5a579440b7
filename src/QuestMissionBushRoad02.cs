/// <summary>
/// Runs a kill mission needing 12 kills on medium difficulty, with extra spawns driven by events.
/// Setup places patrols, sentries, a campfire obstacle and a cell obstacle kept in cage2; when a
/// group's last dead entity is that cell, bears spawn on the cell's path. The first player-ally
/// entry into Middle starts a deer spawner on a bush path, and the first entry into _QuestTrigger1
/// sends heavy swordsmen down Road1. The -1 IDs mark each as not yet started.
/// </summary>
public class QuestMissionBushRoad02 : KillEnemiesMission
{
	private CombatEntity cage2;

	private int m_AnimalsGenericID = -1;

	private int m_RoadPatrol = -1;

	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 12;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		SpawnUnit("SwordsmenBasic3", 2, "_QuestPatrol2", 15f);
		SpawnUnit("SwordsmenBasic3", 3, "_QuestPatrol1");
		SpawnUnit("ArchersBasic3", 2, "_QuestSentry1");
		SpawnUnit("SwordsmenBasic3", 3, "_QuestSentry2");
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire");
		SpawnUnit("ArchersBasic2", 1, "Sentry3");
		SpawnUnit("ArchersBasic2", 1, "Sentry4");
		cage2 = DeployEnemy("ObstacleCell", "_QuestObjectLarge1");
	}

	public override void OnGroupDestroyed(CombatEntity lastDeadEntity, int spawnerID, int fledMemebers)
	{
		if (lastDeadEntity == cage2)
		{
			SpawnUnit("Bears", 1, lastDeadEntity.Path.name);
			lastDeadEntity = null;
		}
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		if (entity.IsPlayerAlly)
		{
			if (collider == "Middle" && m_AnimalsGenericID == -1)
			{
				SpawnConfig spawnConfig = new SpawnConfig
				{
					EnemyGroupName = "Deer",
					EnemyNumber = 2,
					EnemyLevel = 1,
					PathType = ECombatPathType.Bush,
					PathReversed = FGRandom.GetRandomBool(),
					InitialDelay = 5f,
					SpawnDelay = 30f,
					TotalGroupsToSpawn = 0
				};
				m_AnimalsGenericID = CreateSpawner(spawnConfig);
			}
			if (collider == "_QuestTrigger1" && m_RoadPatrol == -1)
			{
				m_RoadPatrol = SpawnUnit("HeavySwordsmenBasic4", 2, "Road1");
			}
		}
	}
}
