/*
 * Runs a waypoint mission: the player must push through a guarded camp and reach the "Top"
 * collider, and the first player unit to enter completes it. OnMissionSetup places three towers
 * and a set of single-unit sentries by difficulty. It then adds a common layer: a patrol, three
 * tents, four campfire obstacles and, when TurkInMission() returns false, a health box.
 * OnEntityEntered sends two heavy swordsmen down Road1 the first time a player unit enters
 * "_DM_Lockdown_Upper". OnEntityDestroyed clears the stored tent reference that matches the
 * destroyed entity.
 */
using UnityEngine;

/// <summary>
/// Lockdown on Convoy. 
/// The player must reach the top waypoint through a heavily guarded camp.
/// Towers and sentries are placed by difficulty, tents and campfires fill the camp,
/// and reaching the upper area sends heavy swordsmen down the road.
/// </summary>
public class DynamicMissionLockdown : ReachWaypointMission
{
    /// <summary>
    /// Path for the upper-area reinforcement; it is set to "Road1" again right before use.
    /// </summary>
    private string my_Path = "Road1";
    /// <summary>
    /// Becomes true on the first player entry into "_DM_Lockdown_Upper", so the heavy swordsmen
    /// spawn only once.
    /// </summary>
    private bool my_Collider_Upper = false;
    /// <summary>
    /// The three camp tents from setup; each is set to null when that tent is destroyed.
    /// </summary>
    private CombatEntity my_Tent01;
    private CombatEntity my_Tent02;
    private CombatEntity my_Tent03;
    
    protected override string GetMissionObjectivesDescription()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT_DESC");
    }
    
    protected override bool CompleteWhenOneEnters()
    {
        // Returning true means one player unit reaching the collider is enough; the whole squad
        // need not arrive.
        return true;
    }
    
    protected override string NameOfCollider()
    {
        // Name of the collider the base class watches as the waypoint.
        return "Top";
    }
    
    protected override string GetAreaProgress()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_REACHWAYPOINT_DESC");
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // Difficulty 1 uses two alchemist towers and one archery tower, plus nine single-unit
        // sentries, all on "_DM_Lockdown_" paths.
        if (GetMissionDifficulty() == 1)
        {
			DeployEnemy("AlchemistTowerEasy", "_DM_Lockdown_ObjectLarge2", false, GetMission().GetEnemyLevel());
			DeployEnemy("AlchemistTowerEasy", "_DM_Lockdown_ObjectLarge4", false, GetMission().GetEnemyLevel());
			DeployEnemy("ArcheryTowerEasy", "_DM_Lockdown_ObjectLarge6", false, GetMission().GetEnemyLevel());
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "HeavySwordsmenBasic", PathName = "_DM_Lockdown_Sentry11", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "HeavySwordsmenBasic", PathName = "_DM_Lockdown_Sentry31", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry41", EnemyNumber = 1 }); 
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry12", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "ArchersBasic", PathName = "_DM_Lockdown_Sentry32", EnemyNumber = 1 }); 
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry42", EnemyNumber = 1 });   
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry23", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "ArchersBasic", PathName = "_DM_Lockdown_Sentry33", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry43", EnemyNumber = 1 });  
        }
        
        // Difficulty 2 swaps the ObjectLarge4 tower for an archery tower. It uses thirteen
        // sentries, three of them on the shared Sentry1, Sentry2 and Sentry4 paths.
        if (GetMissionDifficulty() == 2)
        {
			DeployEnemy("AlchemistTowerEasy", "_DM_Lockdown_ObjectLarge2", false, GetMission().GetEnemyLevel());
			DeployEnemy("ArcheryTowerEasy", "_DM_Lockdown_ObjectLarge4", false, GetMission().GetEnemyLevel());
			DeployEnemy("ArcheryTowerEasy", "_DM_Lockdown_ObjectLarge6", false, GetMission().GetEnemyLevel());
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry1", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "AlchemistBasic", PathName = "Sentry2", EnemyNumber = 1 }); 
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry4", EnemyNumber = 1 });             
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "HeavySwordsmenBasic", PathName = "_DM_Lockdown_Sentry11", EnemyNumber = 1 }); 
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "AlchemistBasic", PathName = "_DM_Lockdown_Sentry21", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry31", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "HeavySwordsmenBasic", PathName = "_DM_Lockdown_Sentry41", EnemyNumber = 1 });              
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry12", EnemyNumber = 1 });            
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry32", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "ArchersBasic", PathName = "_DM_Lockdown_Sentry42", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry23", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry33", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry43", EnemyNumber = 1 });  
        }
        
        // Difficulty 3 keeps the difficulty 2 towers and uses fifteen sentries, again including
        // Sentry1, Sentry2 and Sentry4. A difficulty outside 1 to 3 gets no towers or sentries,
        // only the common setup below.
        if (GetMissionDifficulty() == 3)
        {
			DeployEnemy("AlchemistTowerEasy", "_DM_Lockdown_ObjectLarge2", false, GetMission().GetEnemyLevel());
			DeployEnemy("ArcheryTowerEasy", "_DM_Lockdown_ObjectLarge4", false, GetMission().GetEnemyLevel());
			DeployEnemy("ArcheryTowerEasy", "_DM_Lockdown_ObjectLarge6", false, GetMission().GetEnemyLevel());
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "ArchersBasic", PathName = "Sentry1", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry2", EnemyNumber = 1 }); 
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "Sentry4", EnemyNumber = 1 });             
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry11", EnemyNumber = 1 }); 
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "HeavySwordsmenBasic", PathName = "_DM_Lockdown_Sentry21", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "AlchemistBasic", PathName = "_DM_Lockdown_Sentry31", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "HeavySwordsmenBasic", PathName = "_DM_Lockdown_Sentry41", EnemyNumber = 1 });              
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "ArchersBasic", PathName = "_DM_Lockdown_Sentry12", EnemyNumber = 1 });            
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry22", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry32", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "ArchersBasic", PathName = "_DM_Lockdown_Sentry42", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry13", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "ArchersBasic", PathName = "_DM_Lockdown_Sentry23", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry33", EnemyNumber = 1 });  
            CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasic", PathName = "_DM_Lockdown_Sentry43", EnemyNumber = 1 });  
        }

        // A two-unit mixed swordsman and archer patrol, spawned at once (InitialDelay 0.0) with
        // IsRunning false, present at every difficulty.
        CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "SwordsmenBasicWithArchers", PathName = "_DM_Lockdown_Patrol5r", EnemyNumber = 2, InitialDelay = 0.0f, IsRunning = false });
		// The tents go on the "B" variants of the object paths, separate from the tower slots used
		// above.
		my_Tent01 = DeployEnemy("Tent", "_DM_Lockdown_ObjectLarge2B", false, GetMission().GetEnemyLevel());
		my_Tent02 = DeployEnemy("Tent", "_DM_Lockdown_ObjectLarge4B", false, GetMission().GetEnemyLevel());
		my_Tent03 = DeployEnemy("Tent", "_DM_Lockdown_ObjectLarge5B", false, GetMission().GetEnemyLevel());		
		// Four campfires are placed as navmesh obstacles, so units route around them rather than
		// through them.
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);        
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "_DM_Lockdown_Campfire1", 1);        
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "_DM_Lockdown_Campfire2", 1);        
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "_DM_Lockdown_Campfire3", 1);    
        // The health box is deployed only when TurkInMission() returns false.
        if (!TurkInMission())    
			DeployEnemy(new EnemyConfig() { CharID = "HealthBox", PathName = "ObjectSmall3" });        
    }
        
    public override void OnEntityEntered(CombatEntity entity, string collider)
    {
        // Base handling runs before the upper-area check.
        base.OnEntityEntered(entity, collider);
        
        if (entity.IsPlayerControllable)
        {            
            // The flag keeps the spawn to one, even if player units enter the collider again.
            if (collider == "_DM_Lockdown_Upper" && !my_Collider_Upper)
            {
                my_Path = "Road1";                
                // Two heavy swordsmen start on Road1 after a 3.0 initial delay, walking since
                // IsRunning is false.
                CreateSpawner(new SpawnConfig() { EnemyGroupBaseName = "HeavySwordsmenBasic", PathName = my_Path, EnemyNumber = 2, InitialDelay = 3.0f, IsRunning = false });
                my_Collider_Upper = true;
            }

		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		// Base handling runs first; each tent field is then compared by reference with the
		// destroyed entity.
		base.OnEntityDestroyed(entity);

		if (entity == my_Tent01)
		{
			// Clearing the field means it no longer refers to a destroyed entity; the other two
			// tents keep their references.
			my_Tent01 = null;
		}

		if (entity == my_Tent02)
		{
			my_Tent02 = null;
		}

		if (entity == my_Tent03)
		{
			my_Tent03 = null;
		}
	}
}
