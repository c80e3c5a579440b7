/// <summary>
/// Builds a rescue mission whose objective is a prison cell. It uses the same sentries, tents,
/// campfire and animal spawners as the raid, with no difficulty branches, plus a destroyable cell
/// with extra health and one archery tower. A player-controllable entity entering "Middle" starts a
/// Road reinforcement group. OnGroupDestroyed replaces that group each time it is wiped out, with
/// no count limit.
/// </summary>
public class DynamicMissionCampRescue : DestroyObjectsMission
{
	/// <summary>
	/// Used only to boost the cell's health right after it is created.
	/// </summary>
	private CombatEntity m_Cage;


	private int m_AandS02ID = -1;



	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_PRISON_CELL_NAME");
	}

	protected override float DelayMissionCompleteTime()
	{
		return 2f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
 //     ENEMIES
SpawnDefaultUnit("ArchersBasic", 	1,  "Sentry1", 																									0f, 0f, 1, false);
SpawnDefaultUnit("ArchersBasic", 	1, 	"Sentry4", 																									0f, 0f, 1, false);
SpawnDefaultUnit("SwordsmenBasic", 	1, 	"Sentry2", 																									0f, 0f, 1, false);
SpawnDefaultUnit("SwordsmenBasic", 	1, 	"Sentry3", 																									0f, 0f, 1, false);
DeployEnemy("Tent", "ObjectLarge3", false, GetMission().GetEnemyLevel());
DeployEnemy("Tent", "ObjectLarge5", false, GetMission().GetEnemyLevel());
DeployEnemy("Tent", "ObjectLarge6", false, GetMission().GetEnemyLevel());
m_Cage = CreateDestroyableUnit("ObstacleCell", "ObjectLarge1", GetMission().GetEnemyLevel(), StringLocalisation.Localise("STRING_RELEASE_CAPTIVE"), ObjectiveType.Cell);
// The bonus is 1.5 times the cell's Health stat at creation, so a cell with 200 health gets a 300
// bonus.
m_Cage.CurrentData.AddStatBonus(StatType.Health, m_Cage.CurrentData.GetStat(StatType.Health) * 1.5f);
SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1); // navmesh obstacle object must be on short path
DeployEnemy("ArcheryTower", "ObjectLarge2", false, GetMission().GetEnemyLevel());
SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, 	"Patrol2", 													0f, 0f, 1, false);

CreateSpawner(new SpawnConfig { GroupType = EnemyGroupType.AnimalPassiveEasy, PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), InitialDelay = FGRandom.GetRandomFloat(15f, 45f), SpawnDelay = FGRandom.GetRandomFloat(30f, 60f), TotalGroupsToSpawn = 0, EnemyLevel = 1, });
CreateSpawner(new SpawnConfig { GroupType = EnemyGroupType.AnimalPassiveHard, PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), InitialDelay = FGRandom.GetRandomFloat(15f, 45f), SpawnDelay = FGRandom.GetRandomFloat(30f, 60f), TotalGroupsToSpawn = 0, EnemyLevel = 1, });

	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);
		if (entity.IsPlayerControllable && collider == "Middle" && m_AandS02ID == -1)
		{
			m_AandS02ID = SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, ECombatPathType.Road, 0f, 0f, 1, false);
		}
	}


	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		// There is no counter here, so each destruction of the tracked group spawns another.
		if (spawnerID == m_AandS02ID)
		{
			m_AandS02ID = SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, ECombatPathType.Road, 5f, 0f, 1, false);
		}
	}
}
