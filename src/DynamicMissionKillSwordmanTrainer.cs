/// <summary>
/// Kill Heavy Swordsmen Trainer.cs
/// 
/// The player must kill a guarded group of heavy swordsmen led by a trainer.
/// Towers and extra sentries are added with difficulty. Entering the middle area triggers
/// an ambush from the bushes, and destroyed groups are followed by reinforcements along the road and bushes.
/// </summary>
using UnityEngine;

/// <summary>
/// Targets the three-man HeavySwordsmenWithLeader group on Sentry5, which is registered as the main
/// spawner and buffed on deploy. Other spawns act as guards, an ambush, or follow-ups when groups
/// die.
/// </summary>
public class DynamicMissionKillSwordmanTrainer : KillEnemyMission
{
    /// <summary>
    /// Follow-up spawner IDs, with -1 meaning not yet created. Each follow-up also checks that its
    /// own field is still -1, so each fires at most once.
    /// </summary>
    private int m_ambushID01 = -1;
    private int m_ambushID02 = -1;
    private int m_ambushID04 = -1;
    private int m_ambushID05 = -1;
    /// <summary>
    /// Main target spawner, also read by OnPlayerDeployed to buff its entities.
    /// </summary>
    private int m_swordsmenHeavy01ID = -1;    
    private int m_Archery01ID = -1;
    private int m_Archery02ID = -1;
    private int m_Archery03ID = -1;

    protected override string GetEnemyNameID()
    {
        return StringLocalisation.Localise("STRING_MISSION_TARGET_HEAVY_SWORDSMEN");
    }

    protected override int GetEnemyNumber()
    {
        // Matches EnemyNumber 3 of the Sentry5 main spawner.
        return 3;
    }
    
    protected override string GetProgressStringID()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_KILL_HEAVY_SWORDSMEN");
    }   
    
    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        m_swordsmenHeavy01ID = CreateSpawner(new SpawnConfig() {EnemyGroupBaseName = "HeavySwordsmenWithLeader", PathName = "Sentry5", EnemyNumber = 3, TotalGroupsToSpawn = 1 });
        // Registers the heavy group as the mission's main enemy with a target marker.
        SetMainEnemySpawnerID(m_swordsmenHeavy01ID, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), false);
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

		// Difficulty 1 gets an easy tower only. Difficulty 2 gets a medium tower and a Sentry2
		// swordsman. Difficulty 3 or more also adds two Sentry6 archers. A value below 1 adds none
		// of these.
		if (GetMissionDifficulty() == 1)
		{
			DeployEnemy("AlchemistTowerEasy", "ObjectLarge3", false, GetMission().GetEnemyLevel());
		}

		if (GetMissionDifficulty() == 2)
		{
			DeployEnemy("AlchemistTowerMedium", "ObjectLarge3", false, GetMission().GetEnemyLevel());
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry2", EnemyNumber = 1, TotalGroupsToSpawn = 1 });
		}

		if (GetMissionDifficulty() >= 3)
		{
			DeployEnemy("AlchemistTowerMedium", "ObjectLarge3", false, GetMission().GetEnemyLevel());
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry2", EnemyNumber = 1, TotalGroupsToSpawn = 1 });
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "ArchersBasic", PathName = "Sentry6", EnemyNumber = 2, TotalGroupsToSpawn = 1 });
		}

        // Start of the road chain: killing these archers spawns swordsmen on Road4, and killing
        // those spawns archers on Bush2.
        m_Archery01ID = CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "ArchersBasic", PathName = "Road1", EnemyNumber = 2, TotalGroupsToSpawn = 1 });
        CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry1", EnemyNumber = 1, TotalGroupsToSpawn = 1 });
        CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry4", EnemyNumber = 1, TotalGroupsToSpawn = 1 });
        DeployEnemy("Tent", "ObjectLarge4", false, GetMission().GetEnemyLevel());
        DeployEnemy("Tent", "ObjectLarge5", false, GetMission().GetEnemyLevel());
        // Ambient animal spawners with direction and delays drawn once at setup: first delay 15 to
        // 45, gap 30 to 60.
        CreateSpawner(new SpawnConfig() { GroupType = EnemyGroupType.AnimalPassiveEasy, PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), InitialDelay = FGRandom.GetRandomFloat(15, 45), SpawnDelay = FGRandom.GetRandomFloat(30, 60), TotalGroupsToSpawn = 0, EnemyLevel = 1 });
        CreateSpawner(new SpawnConfig() { GroupType = EnemyGroupType.AnimalPassiveHard, PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), InitialDelay = FGRandom.GetRandomFloat(15, 45), SpawnDelay = FGRandom.GetRandomFloat(30, 60), TotalGroupsToSpawn = 0, EnemyLevel = 1 });
    }
    
    protected override void OnPlayerDeployed()
    {
        // Reads the entities of m_swordsmenHeavy01ID, so it relies on OnMissionSetup having
        // created that spawner's group.
        System.Collections.Generic.List<CombatEntity> entities = GetAllEntitiesFromSpawner(m_swordsmenHeavy01ID);
        
        foreach (CombatEntity entity in entities)
        {
            // Each member of the target group gets +0.4 Defense and +0.2 Damage stat bonuses.
            entity.CurrentData.AddStatBonus(StatType.Defense, 0.4f);
            entity.CurrentData.AddStatBonus(StatType.Damage, 0.2f);
        }
    }
    
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {        
        if (entity.IsPlayerControllable)
        {            
            // Only the first player entry into "Middle" spawns the Bush2 ambush, because
            // m_ambushID02 is no longer -1 afterwards.
            if (collider == "Middle" && m_ambushID02 == -1)
            {
                // Three swordsmen come down Bush2 in reverse after a 5.0 initial delay.
                m_ambushID02 = CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Bush2", PathReversed = true, EnemyNumber = 3, TotalGroupsToSpawn = 1, InitialDelay =5.0f });                
            }
        }
    }        
    
    public override void OnGroupDestroyed(int spawnerID, int fledMembers)
    {        
        // Base handling runs before the follow-up checks.
        base.OnGroupDestroyed(spawnerID, fledMembers);
        
        // The first archer group on Road1 leads to a pair of swordsmen on Road4, spawned once.
        if (m_Archery01ID == spawnerID && m_Archery02ID == -1)
        {
            m_Archery02ID = CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Road4", EnemyNumber = 2, TotalGroupsToSpawn = 1, InitialDelay = 5.0f });                        
        }
        
        // Fires when the Road4 swordsmen from the previous step are destroyed, sending two archers
        // along Bush2.
        if (m_Archery02ID == spawnerID && m_Archery03ID == -1)
        {
            m_Archery03ID = CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "ArchersBasic", PathName = "Bush2", EnemyNumber = 2, TotalGroupsToSpawn = 1, InitialDelay = 5.0f });                        
        }
        
        if (m_ambushID01 == spawnerID && m_ambushID04 == -1)
        {
            m_ambushID04 = CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Road4", EnemyNumber = 2, TotalGroupsToSpawn = 1, InitialDelay =5.0f });                        
        }
        
        // When the "Middle" ambush group dies, two archers follow on Bush2 after 5.0.
        if (m_ambushID02 == spawnerID && m_ambushID05 == -1)
        {
            m_ambushID05 = CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "ArchersBasic", PathName = "Bush2", EnemyNumber = 2, TotalGroupsToSpawn = 1, InitialDelay =5.0f });                        
        }
    }
}
