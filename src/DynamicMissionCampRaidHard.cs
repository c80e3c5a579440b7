/// <summary>
/// Builds a harder camp raid with the same chest objective. Every unit is placed through
/// SpawnConfig spawners, and dog and alchemist groups are added by difficulty. Unlike the plain
/// raid, OnMissionSetup already stores the Patrol2 spawner id in m_AandS02ID for difficulties 1 to
/// 3. As a result the Middle trigger in OnEntityEntered is skipped, and destroying that patrol is
/// what starts the Road reinforcements in OnGroupDestroyed. Each replacement overwrites the field,
/// so only the newest group's destruction spawns the next one, up to SPAWN_MAX times.
/// </summary>
public class DynamicMissionCampRaidHard : DestroyObjectsMission
{
    /// <summary>
    /// Sets the upper bound on replacement groups. SpawnNum is compared before it is incremented,
    /// so it runs from 0 to 10 and at most 10 replacements follow.
    /// </summary>
    private const int SPAWN_MAX = 10;
    private int SpawnNum;


	/// <summary>
	/// Stays -1 until a tracked group exists. After that it holds the spawner id whose destruction
	/// triggers the next Road group.
	/// </summary>
	private int m_AandS02ID = -1;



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
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Sentry1", EnemyNumber = 1 }); 
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Sentry4", EnemyNumber = 1 }); 
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry2", EnemyNumber = 1 }); 
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry3", EnemyNumber = 1 }); 
DeployEnemy("ArcheryTowerEasy", "ObjectLarge3", false, GetMission().GetEnemyLevel());
DeployEnemy("AlchemistTowerEasy", "ObjectLarge4", false, GetMission().GetEnemyLevel());	
// Storing this id makes the Patrol2 group the first link of the reinforcement chain and also
// blocks the Middle trigger.
m_AandS02ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasicWithArchers", PathName = "Patrol2", EnemyNumber = 3 }); 
// On difficulty 1, Patrol2 has EnemyNumber 3 and the dog group uses Road2 with a 10 InitialDelay.
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AttackDogsWithHandler", PathName = "Road2", InitialDelay = 10f, EnemyNumber = 4 }); 
                                                }
// Difficulty 2 raises Patrol2 to 4, adds an escorted alchemist group on Road1 after 15, and moves
// the dogs to Patrol4.
if (GetMissionDifficulty() == 2) {
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Sentry1", EnemyNumber = 1 }); 
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Sentry4", EnemyNumber = 1 }); 
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry2", EnemyNumber = 1 }); 
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry3", EnemyNumber = 1 }); 
DeployEnemy("ArcheryTowerEasy", "ObjectLarge3", false, GetMission().GetEnemyLevel());
DeployEnemy("AlchemistTowerEasy", "ObjectLarge4", false, GetMission().GetEnemyLevel());	
m_AandS02ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasicWithArchers", PathName = "Patrol2", EnemyNumber = 4 }); 
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistsWithEscort", PathName = "Road1", InitialDelay = 15f, EnemyNumber = 1 }); 
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AttackDogsWithHandler", PathName = "Patrol4", InitialDelay = 10f, EnemyNumber = 4 }); 
                                                }
// Difficulty 3 matches difficulty 2, except that the alchemists use Road2 with EnemyNumber 2 and
// the dogs use Road1 with EnemyNumber 5.
if (GetMissionDifficulty() == 3) {
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Sentry1", EnemyNumber = 1 }); 
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathName = "Sentry4", EnemyNumber = 1 }); 
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry2", EnemyNumber = 1 }); 
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry3", EnemyNumber = 1 }); 
DeployEnemy("ArcheryTowerEasy", "ObjectLarge3", false, GetMission().GetEnemyLevel());
DeployEnemy("AlchemistTowerEasy", "ObjectLarge4", false, GetMission().GetEnemyLevel());	
m_AandS02ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasicWithArchers", PathName = "Patrol2", EnemyNumber = 4 }); 
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistsWithEscort", PathName = "Road2", InitialDelay = 15f, EnemyNumber = 2 }); 
CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AttackDogsWithHandler", PathName = "Road1", InitialDelay = 10f, EnemyNumber = 5 }); 
                                                }
// The tents pass only CharID and PathName, with no explicit enemy level, unlike the towers above.
DeployEnemy(new EnemyConfig {CharID = "Tent", PathName = "ObjectLarge2"});
DeployEnemy(new EnemyConfig {CharID = "Tent", PathName = "ObjectLarge5"});
DeployEnemy(new EnemyConfig {CharID = "Tent", PathName = "ObjectLarge6"});
CreateChest("WoodChest", "ObjectLarge1");  //object must be on hidden path
SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1); // navmesh obstacle object must be on short path
CreateSpawner(new SpawnConfig { GroupType = EnemyGroupType.AnimalPassiveEasy, PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), InitialDelay = FGRandom.GetRandomFloat(15f, 45f), SpawnDelay = FGRandom.GetRandomFloat(30f, 60f), TotalGroupsToSpawn = 0, EnemyLevel = 1, });
CreateSpawner(new SpawnConfig { GroupType = EnemyGroupType.AnimalPassiveHard, PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), InitialDelay = FGRandom.GetRandomFloat(15f, 45f), SpawnDelay = FGRandom.GetRandomFloat(30f, 60f), TotalGroupsToSpawn = 0, EnemyLevel = 1, });
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);
		// m_AandS02ID is still -1 here only when the difficulty was outside 1 to 3, because each
		// of those branches assigns it.
		if (entity.IsPlayerControllable && collider == "Middle" && m_AandS02ID == -1)
		{
			m_AandS02ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasicWithArchers", PathType = ECombatPathType.Road, EnemyNumber = 4 });
		}
	}


	public override void OnGroupDestroyed(int spawnerID, int fledMembers)
	{
		if (spawnerID == m_AandS02ID && SpawnNum < SPAWN_MAX)
		{
			// Replacements are smaller (EnemyNumber 2) than the Middle group (4) and start after a
			// 5 InitialDelay.
			m_AandS02ID = CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasicWithArchers", PathType = ECombatPathType.Road, EnemyNumber = 2, InitialDelay = 5f });
            SpawnNum = SpawnNum + 1;
		}
	}
}
