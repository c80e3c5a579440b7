/*
 * Sets up a mission to destroy a wooden chest given ten times its normal health bonus, guarded by
 * patrol and sentry spawners, with player groups hidden at the start. Update watches the chest:
 * its first damage adds a running reinforcement spawner and reveals the player groups. The first
 * time a player ally enters the "Middle" collider, a delayed two-group road spawner starts. When
 * the player is deployed, a short dialogue runs, but only if Lucius is present and alive. The
 * dialogue pauses the game timer and turns off the HUD, then restores both. Each trigger is
 * guarded by its own bool so it fires once.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class QuestMissionFenBridge02 : DestroyObjectsMission
{
	/// <summary>
	/// Set once the chest-damage reinforcements have been created.
	/// </summary>
	bool m_Reinforcements;
	/// <summary>
	/// Set once the road reinforcements from the "Middle" collider have been created.
	/// </summary>
	bool m_RoadReinforcements;
	
	protected override string GetObjectName()
	{
		return StringLocalisation.Localise( "STRING_DESTRUCTIBLE_OBJECT_WOODEN_CHEST_NAME" );
	}

	protected override float DelayMissionCompleteTime()
	{
		return 2.0f;
	}

	CombatEntity m_chest;

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		
		// The player groups stay hidden until Update sees the chest take damage.
		SetAllPlayerGroupsVisible( false );
		
		m_chest = CreateChest( "WoodChest", "ObjectSmall2" );
		// The bonus is ten times the chest's starting MaxHealth, so the chest takes far longer to
		// destroy.
		m_chest.CurrentData.AddStatBonus( StatType.Health , m_chest.CurrentData.MaxHealth * 10 );
	
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenBasic3", PathName = "_QuestBogPatrol", EnemyNumber = 4} );
		
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "ArchersBasic3", PathName = "Sentry10", EnemyNumber = 4} );
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenBasic3", PathName = "_QuestSentry2", EnemyNumber = 4} );
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenWithHeavy3", PathName = "_QuestSentry1", EnemyNumber = 4} );
		
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenBasicWithArchers3", PathName = "Patrol3r", EnemyNumber = 5} );
		
	}
	
	

	public override void OnEntityEntered( CombatEntity entity, string collider )
	{
		base.OnEntityEntered( entity, collider );

		// Only a player ally entering "Middle" counts, and only the first time.
		if(entity.IsPlayerAlly && collider == "Middle" && !m_RoadReinforcements)
		{
			m_RoadReinforcements = true;
			// Two groups of three, with an 80-second spawn delay.
			CreateSpawner( new SpawnConfig(){ EnemyGroupName = "AttackDogsWithHandler3", PathName = "Road1v", EnemyNumber = 3, SpawnDelay = 80f, TotalGroupsToSpawn = 2} );
		}
	}
	
	protected virtual void Update()
	{
		// The first point of damage to the chest both spawns the reinforcements and reveals the
		// player groups. The flag stops this from repeating every frame.
		if( m_chest.GetHealthNormalised() < 1 && !m_Reinforcements )
		{
			CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenWithHeavy2", PathName = "Bush1v", EnemyNumber = 4, SpawnDelay = 20, TotalGroupsToSpawn = 3, IsRunning = true} );
			m_Reinforcements = true;
			SetAllPlayerGroupsVisible( true );
		}
	}
		
	CombatEntity playerLucius;
	
	protected override void OnPlayerDeployed()
	{
		
		// Lucius may not be in the party, so this can be null. IntroCutscene checks for that
		// before doing anything.
		playerLucius = m_combatController.GetEntity( "Lucius",  CombatEntityType.Human);
		StartCoroutine( IntroCutscene( ));
	}
	
	IEnumerator IntroCutscene()
	{
		// If Lucius is missing or dead, the coroutine ends without pausing the game or touching
		// the HUD.
		if( playerLucius != null && playerLucius.IsAlive)
		{
			yield return new WaitForSeconds( 1.0f );
			
			// The game timer is paused and the HUD is turned off before the dialogue. Both are
			// restored only after both lines have finished.
			MonoSingleton<App>.Instance.GameTimer.Pause( true );
			PlayerHUD.Instance.OnGamePause( false );
			PlayerHUD.Instance.DisableHUD();	
			
			yield return StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_QUEST13_PAGE2_LUCIUS" ), "Lucius" ) );
			yield return StartCoroutine( DisplayText( StringLocalisation.Localise( "STRING_QUEST13_PAGE2_ROBIN" ), "Robin" ) );	
			
			PlayerHUD.Instance.EnableHUD();
			MonoSingleton<App>.Instance.GameTimer.Pause( false );
		}
	}
}
