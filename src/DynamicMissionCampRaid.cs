/// <summary>
/// Builds a camp raid whose objective object is a wooden chest. OnMissionSetup places sentries,
/// archery towers and a patrol chosen by difficulty, then tents, the chest, a campfire navmesh
/// obstacle and two animal spawners. The first time a player-controllable entity enters the
/// "Middle" collider, a reinforcement group is spawned on a Road path and its id is kept in
/// m_AandS02ID. OnGroupDestroyed matches that id and spawns a replacement with 5f as its delay
/// argument, so the two handlers are linked only through that field and SpawnNum.
/// </summary>
public class DynamicMissionCampRaid : DestroyObjectsMission
{
    /// <summary>
    /// Counts replacement groups. The check SpawnNum &lt; 10 runs before the increment, so SpawnNum
    /// goes from 0 to 10 and at most 10 replacements follow the first group.
    /// </summary>
    private int SpawnNum;


	/// <summary>
	/// A value of -1 means the Middle trigger has not fired yet. After that it holds the id of the
	/// latest road reinforcement, so its destruction can be recognised.
	/// </summary>
	private int m_AandS02ID = -1;



	/// <summary>
	/// The base mission shows this localised wooden chest name as the objective object.
	/// </summary>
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
 //     ENEMIES
if (GetMissionDifficulty() == 1) {
SpawnDefaultUnit("ArchersBasic", 	1,  "Sentry1",  0f, 0f, 1, false);
SpawnDefaultUnit("ArchersBasic", 	1, 	"Sentry4", 	0f, 0f, 1, false);
SpawnDefaultUnit("SwordsmenBasic", 	1, 	"Sentry2", 	0f, 0f, 1, false);
SpawnDefaultUnit("SwordsmenBasic", 	1, 	"Sentry3", 	0f, 0f, 1, false);
DeployEnemy("ArcheryTower", "ObjectLarge3", false, GetMission().GetEnemyLevel());
DeployEnemy("ArcheryTower", "ObjectLarge4", false, GetMission().GetEnemyLevel());	
SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, 	"Patrol2", 	0f, 0f, 1, false);
                                                }
// Difficulty 2 places exactly the same units as difficulty 1.
if (GetMissionDifficulty() == 2) {
SpawnDefaultUnit("ArchersBasic", 	1,  "Sentry1", 	0f, 0f, 1, false);
SpawnDefaultUnit("ArchersBasic", 	1, 	"Sentry4", 	0f, 0f, 1, false);
SpawnDefaultUnit("SwordsmenBasic", 	1, 	"Sentry2", 	0f, 0f, 1, false);
SpawnDefaultUnit("SwordsmenBasic", 	1, 	"Sentry3", 	0f, 0f, 1, false);
DeployEnemy("ArcheryTower", "ObjectLarge3", false, GetMission().GetEnemyLevel());
DeployEnemy("ArcheryTower", "ObjectLarge4", false, GetMission().GetEnemyLevel());
SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, 	"Patrol2", 	0f, 0f, 1, false);
                                                }
// Difficulty 3 swaps the ObjectLarge3 tower for ArcheryTowerMedium and raises the Patrol2 group
// argument from 2 to 3. Any difficulty outside 1 to 3 gets none of these units but still gets the
// tents and chest below.
if (GetMissionDifficulty() == 3) {
SpawnDefaultUnit("ArchersBasic", 	1,  "Sentry1", 																									0f, 0f, 1, false);
SpawnDefaultUnit("ArchersBasic", 	1, 	"Sentry4", 																									0f, 0f, 1, false);
SpawnDefaultUnit("SwordsmenBasic", 	1, 	"Sentry2", 																									0f, 0f, 1, false);
SpawnDefaultUnit("SwordsmenBasic", 	1, 	"Sentry3", 																									0f, 0f, 1, false);
DeployEnemy("ArcheryTowerMedium", 		"ObjectLarge3", false, GetMission().GetEnemyLevel());
DeployEnemy("ArcheryTower", 		"ObjectLarge4", false, GetMission().GetEnemyLevel());
SpawnDefaultUnit("SwordsmenBasicWithArchers", 3, 	"Patrol2", 													0f, 0f, 1, false);
                                                }

// The tents are placed at every difficulty, at the mission's enemy level.
DeployEnemy("Tent", "ObjectLarge2", false, GetMission().GetEnemyLevel());
DeployEnemy("Tent", "ObjectLarge5", false, GetMission().GetEnemyLevel());
DeployEnemy("Tent", "ObjectLarge6", false, GetMission().GetEnemyLevel());



CreateChest("WoodChest", "ObjectLarge1");  //object must be on hidden path
SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1); // navmesh obstacle object must be on short path

// Both animal spawners draw their direction, first delay (15 to 45) and repeat delay (30 to 60)
// once, here at setup. They use level 1 whatever the mission's enemy level is.
CreateSpawner(new SpawnConfig { GroupType = EnemyGroupType.AnimalPassiveEasy, PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), InitialDelay = FGRandom.GetRandomFloat(15f, 45f), SpawnDelay = FGRandom.GetRandomFloat(30f, 60f), TotalGroupsToSpawn = 0, EnemyLevel = 1, });
CreateSpawner(new SpawnConfig { GroupType = EnemyGroupType.AnimalPassiveHard, PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), InitialDelay = FGRandom.GetRandomFloat(15f, 45f), SpawnDelay = FGRandom.GetRandomFloat(30f, 60f), TotalGroupsToSpawn = 0, EnemyLevel = 1, });
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);
		// The -1 check makes this fire only once, because nothing sets the field back to -1.
		if (entity.IsPlayerControllable && collider == "Middle" && m_AandS02ID == -1)
		{
			m_AandS02ID = SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, ECombatPathType.Road, 0f, 0f, 1, false);
		}
	}


	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		if (spawnerID == m_AandS02ID && SpawnNum < 10)
		{
			m_AandS02ID = SpawnDefaultUnit("SwordsmenBasicWithArchers", 2, ECombatPathType.Road, 5f, 0f, 1, false);
            SpawnNum = SpawnNum + 1;
		}
	}
}
