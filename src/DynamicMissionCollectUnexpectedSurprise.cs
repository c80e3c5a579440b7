/*
 * Runs a mission with a food-collection stage followed by a cart stage. Setup picks the food
 * target and cart stat bonuses from difficulty and places seven single-boar patrols; two of their
 * spawner IDs are kept so that OnGroupDestroyed can send replacement boar packs. OnLootsPicked
 * counts Food loot, and once six are counted Update starts the cart stage. That stage queues
 * escort spawners, spawns the cart and horse five seconds later through SpawnCart, and registers
 * the Bottom2 trigger volume. Destroying the cart completes the mission and the cart entering
 * Bottom2 fails it, while the first damage to the cart sets off an ambush.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DynamicMissionCollectUnexpectedSurprise : KillEnemiesMission 
{
	private int m_foodCollected;
	/// <summary>
	/// Stays -1 until OnMissionSetup sets 16, 18 or 20 by difficulty.
	/// </summary>
	private int m_foodToCollect = -1;
	private CombatEntity 		m_cart;
	private CombatEntity 		m_horse;
	private bool		 		m_startCart;
	private bool		 		m_startCart2;
	private bool		 		m_stopCart;
	/// <summary>
	/// Hold the IDs returned by CreateSpawner for the first and fourth patrols, the only groups
	/// whose destruction triggers replacements.
	/// </summary>
	private int					m_BoarPack01 = -1;
	private int					m_BoarPack02 = -1;
	
	public UnityEngine.Collider m_collider;
	

	
	/// <summary>
	/// Cart stat bonuses applied in SpawnCart; every difficulty branch of OnMissionSetup overwrites
	/// them.
	/// </summary>
	private float my_speed = 1.0f;
	private float my_health = 0.95f;
	private float my_defense = 0.45f;
	
	protected override string GetMissionObjectivesDescription()
	{
		if(!m_startCart)
		{
			return string.Format(StringLocalisation.Localise("STRING_MISSION_DYNAMIC_THE_HUNT_OBJECTIVE"), m_foodToCollect);
		}
		return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_COLLECT_UNEXPECTED_SURPRISE_OBJECTIF");
	}
	protected override string GetAreaProgress()
	{
		if(!m_startCart2)
		{
			return StringLocalisation.Localise("STRING_QUEST22_PAGE4_OBJECTIVE_01") + ": "+ m_foodCollected +"/"+ m_foodToCollect;
		}
		return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_DESTROY_MOVING_CART_DESCRIPTION");
	}
	
    /// <summary>
    /// A kill target of 1000 is handed to the base kill-count logic.
    /// </summary>
    protected override int SetMediumDifficultyNumEnemiesToKill()
    {
        return 1000;
    }
	protected override void OnMissionSetup()
	{		
		base.OnMissionSetup();
		
		m_collider = Page.GetTriggerVolume("Bottom2");
		
		// Difficulty 1 gives 16 food and a -0.2 speed bonus; 2 gives 18 and -0.15; any other value
		// gives 20 and -0.1.
		if(GetMissionDifficulty() == 1)
		{
			m_foodToCollect = 16;
			
			my_speed = -0.2f; 
			my_health = 1.75f;
			my_defense = 0.75f;
			
		}
		else if(GetMissionDifficulty() == 2)
		{
			m_foodToCollect = 18;
			
			my_speed = -0.15f; 
			my_health = 1.65f;
			my_defense = 0.80f;
		}
		else
		{
			m_foodToCollect = 20;
			
			my_speed = -0.1f; 
			my_health = 1.55f;
			my_defense = 0.85f;
		}



		
		m_BoarPack01 = CreateSpawner(new SpawnConfig(){EnemyGroupName = "Boars", PathName = "_DM69_Patrol1", 	PathReversed = FGRandom.GetRandomBool(), EnemyNumber = 1});		
		CreateSpawner(new SpawnConfig(){EnemyGroupName = "Boars", PathName = "_DM69_Patrol2", PathReversed = FGRandom.GetRandomBool(), EnemyNumber = 1});		
		CreateSpawner(new SpawnConfig(){EnemyGroupName = "Boars", PathName = "_DM69_Patrol3", PathReversed = FGRandom.GetRandomBool(), EnemyNumber = 1});
		
		m_BoarPack02 = CreateSpawner(new SpawnConfig(){EnemyGroupName = "Boars", PathName = "_DM69_Patrol4", PathReversed = FGRandom.GetRandomBool(), EnemyNumber = 1});		
		CreateSpawner(new SpawnConfig(){EnemyGroupName = "Boars", PathName = "_DM69_Patrol5", PathReversed = FGRandom.GetRandomBool(), EnemyNumber = 1});
		CreateSpawner(new SpawnConfig(){EnemyGroupName = "Boars", PathName = "_DM69_Patrol6", PathReversed = FGRandom.GetRandomBool(), EnemyNumber = 1});
		
		CreateSpawner(new SpawnConfig(){EnemyGroupName = "Boars", PathName = "_DM69_Patrol7", PathReversed = FGRandom.GetRandomBool(), EnemyNumber = 1});
	}
	
	////////////////////Random path type////////////////////
    /// <summary>
    /// Returns a 50/50 chance of the the path being road or bush
    /// </summary>
    /// <returns>
    /// A <see cref="ECombatPathType"/>
    /// </returns>
    private ECombatPathType RandomPathType()
    {
    	if (FGRandom.GetRandomBool())
        	return ECombatPathType.Bush;
        return ECombatPathType.Road;
    }

	public override void OnGroupDestroyed(int spawnerID, int fledMembers) 
	{
		base.OnGroupDestroyed(spawnerID, fledMembers);
		
		// Losing the first tracked patrol sends 2 boars along a bush path after 6 seconds, and on
		// difficulty 1 a second such group.
		if(spawnerID == m_BoarPack01)
		{
			SpawnConfig newSpawn = new SpawnConfig();
			
			newSpawn.EnemyGroupName = "Boars"; 
			newSpawn.PathType = ECombatPathType.Bush;
			newSpawn.PathReversed = FGRandom.GetRandomBool();
			newSpawn.EnemyNumber = 2;
			newSpawn.InitialDelay = 6.0f;
			
			CreateSpawner(newSpawn);
			
			if(GetMissionDifficulty() == 1  )
			{
				newSpawn = new SpawnConfig();
			
				newSpawn.EnemyGroupName = "Boars"; 
				newSpawn.PathType = ECombatPathType.Bush;
				newSpawn.PathReversed = FGRandom.GetRandomBool();
				newSpawn.EnemyNumber = 2;
				newSpawn.InitialDelay = 6.0f;
				
				CreateSpawner(newSpawn);
			}
		}
		// Losing the second tracked patrol sends a single extra group of 2 boars.
		if(spawnerID == m_BoarPack02)
		{
			SpawnConfig newSpawn = new SpawnConfig();
			
			newSpawn.EnemyGroupName = "Boars"; 
			newSpawn.PathType = ECombatPathType.Bush;
			newSpawn.PathReversed = FGRandom.GetRandomBool();
			newSpawn.EnemyNumber = 2;
			newSpawn.InitialDelay = 6.0f;
			
			CreateSpawner(newSpawn);

		}
	}
	
	public override void OnEntityDestroyed (CombatEntity entity)
	{
		base.OnEntityDestroyed ( entity );
		
		if(entity == m_cart )
		{
			TriggerMissionComplete();
		}
	}
	
	public override void OnLootsPicked (List<LootObject> objects)
	{
		// Food is counted only before the cart stage starts and until the target is reached.
		if(!m_startCart && m_foodCollected < m_foodToCollect)
		{
			foreach(LootObject loot in objects)
			{
				// Each picked loot object of type Food adds one, whatever else is in the batch.
				if( loot.rewardType == RewardType.Food)
				{
					m_foodCollected ++;
					if(m_foodCollected >= m_foodToCollect)
					{
						TriggerMissionComplete();
						// The break stops counting the rest of the batch once the target is met.
						break;
					}
				}
			}
		}
	}
	
	public override void OnEntityEntered (CombatEntity entity, string collider)
	{
		base.OnEntityEntered (entity, collider);
		// m_stopCart makes sure the cart reaching Bottom2 fails the mission only once.
		if(entity == m_cart  && collider == "Bottom2" && !m_stopCart)
		{
			m_stopCart = true;
			TriggerMissionFailed();
		}
	}
	
	/// <summary>
	/// Set once, the first time the cart is found damaged, so the ambush is spawned a single time.
	/// </summary>
	private bool playerVisible;
	protected virtual void Update()
	{		
		
		// m_cart is null until SpawnCart runs, and GetHealthNormalised below 1.0 means the cart
		// has taken damage.
		if(m_cart && !playerVisible && m_cart.GetHealthNormalised() < 1.0f )
		{
			playerVisible = true;
			
			SetAllPlayerGroupsVisible(true);
				
			CreateSpawner(new SpawnConfig(){EnemyGroupBaseName = "SwordsmenWithLeader", 	PathName = "Bush3", 		EnemyNumber = 3, InitialDelay= 0});
				
			CreateSpawner(new SpawnConfig(){EnemyGroupBaseName = "ArchersWithLeader", 	PathName = "Bush3v",		EnemyNumber = 3, InitialDelay= 8, PathReversed= true});					
		}
		
		// Collecting 6 or more food starts the cart stage; the test holds even when several
		// pickups land between Updates.
		if(m_foodCollected >= 6 && !m_startCart)
		{
			
			m_startCart = true;

			// Invoke calls SpawnCart by name after 5 seconds, so the method name must match this
			// string.
			Invoke("SpawnCart",5);

			CreateSpawner(new SpawnConfig(){EnemyGroupBaseName = "SwordsmenWithLeader", 	PathName = "_DM69_CartEscort", EnemyNumber = 6, InitialDelay= 0});
			CreateSpawner(new SpawnConfig(){EnemyGroupBaseName = "ArchersWithLeader", 	PathName = "_DM69_CartEscort2",  EnemyNumber = 4, InitialDelay= 22});			
			CreateSpawner(new SpawnConfig(){EnemyGroupBaseName = "ArchersWithEscort", 	PathName = "Bush3", 		PathReversed= true,  EnemyNumber = 3,InitialDelay= 60});			
			CreateSpawner(new SpawnConfig(){EnemyGroupBaseName = "SwordsmenWithLeader", 	PathName = "Bush3v",  		EnemyNumber = 3, InitialDelay= 60});				

			// Registers the Bottom2 volume fetched in setup; OnEntityEntered fails the mission
			// when the cart enters a collider with that name.
			AddCollider(m_collider);
			PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(),1,1);
			// Switches GetAreaProgress to the cart text.
			m_startCart2 = true;
		}

	}
	
	private void SpawnCart()
	{
		
		m_cart = DeployEnemy(new EnemyConfig(){CharID = "ObstacleCellCart", Alliance = CombatAlliance.Enemy, PathName= "_DM69_CartMove"});
		
		m_horse = DeployEnemy(new EnemyConfig(){CharID = "AnimalHorse", Alliance = CombatAlliance.Enemy, Behaviour = CombatBehaviour.Basic, PathName= "_DM69_CartMove"});

		// The cart is attached to the horse, and both were deployed on the same _DM69_CartMove
		// path.
		AttachEntity(m_cart, m_horse, true);
		
		// The speed bonus is negative on every difficulty.
		m_cart.CurrentData.AddStatBonus(StatType.Movement, my_speed);
		
		// The health bonus scales with current health, e.g. 200 health × 1.75 gives +350.
		m_cart.CurrentData.AddStatBonus(StatType.Health, m_cart.CurrentData.CurrentHealth * my_health);
		
		m_cart.CurrentData.AddStatBonus(StatType.Defense, my_defense);
		
		m_horse.CurrentData.AddStatBonus(StatType.Defense, 1.0f);
	}
}
