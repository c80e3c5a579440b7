/*
 * Runs a crate-destroying mission guarded by five lookouts. OnMissionSetup places four destroyable
 * crates and the lookouts. While reinforcements are not yet called, any lookout that enters
 * Attacking or Engaging is marked, slowed and sent fleeing. Any entity destroyed without a
 * player-controlled killer calls reinforcements once, which also ends the flee rule.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DynamicMissionSeekersRoadStealth : DestroyObjectsMission
{
	/// <summary>
	/// Set once reinforcements are called or the mission is won. It gates both the lookout flee
	/// rule in Update and the reinforcement spawn.
	/// </summary>
	bool callReinforcements;
	
	private List<CombatEntity> EnemyLookouts = new List<CombatEntity>();
	
	protected override string GetObjectName()
	{
		return StringLocalisation.Localise( "STRING_DESTRUCTIBLE_OBJECT_WOODEN_CRATES_NAME" );
	}

	protected override float DelayMissionCompleteTime()
	{
		return 2f;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		CreateDestroyableUnit( "WoodChest", "ObjectSmall1", GetMission().GetEnemyLevel(), StringLocalisation.Localise( "STRING_DESTRUCTIBLE_OBJECT_WOODEN_CRATES_NAME" ), ObjectiveType.DestroyObject );
		CreateDestroyableUnit( "WoodChest", "_DM69_ObjectSmall2", GetMission().GetEnemyLevel(), StringLocalisation.Localise( "STRING_DESTRUCTIBLE_OBJECT_WOODEN_CRATES_NAME" ), ObjectiveType.DestroyObject );
		CreateDestroyableUnit( "WoodChest", "ObjectSmall3", GetMission().GetEnemyLevel(), StringLocalisation.Localise( "STRING_DESTRUCTIBLE_OBJECT_WOODEN_CRATES_NAME" ), ObjectiveType.DestroyObject );
		CreateDestroyableUnit( "WoodChest", "ObjectSmall6", GetMission().GetEnemyLevel(), StringLocalisation.Localise( "STRING_DESTRUCTIBLE_OBJECT_WOODEN_CRATES_NAME" ), ObjectiveType.DestroyObject );

		EnemyLookouts.Add(DeployEnemy( new EnemyConfig(){ CharID = "EnemySwordsmanMedium",PathName="_DM69_Sentry3" } ));
		EnemyLookouts.Add(DeployEnemy( new EnemyConfig(){ CharID = "EnemyArcherMedium",PathName="_DM69_Patrol1" } ));
		EnemyLookouts.Add(DeployEnemy( new EnemyConfig(){ CharID = "EnemyArcherMedium",PathName="_DM69_Patrol2" } ));
		EnemyLookouts.Add(DeployEnemy( new EnemyConfig(){ CharID = "EnemySwordsmanMedium",PathName="_DM69_Sentry1" } ));
		EnemyLookouts.Add(DeployEnemy( new EnemyConfig(){ CharID = "EnemySwordsmanMedium",PathName="_DM69_Sentry2" } ));
	}

	protected override void OnPlayerDeployed( )
	{
		StartCoroutine( IntroCutscene( ) );
	}

	IEnumerator IntroCutscene()
	{
		// Pushes the cutscene stage for the dialogue and pops it after DisplayText returns,
		// keeping the stage stack balanced.
		m_combatController.PushStage(BattleStage.CUTSCENE);

		MonoSingleton<App>.Instance.GameTimer.Pause( false );
		
		PlayerHUD.Instance.DisableHUD( );
		PlayerHUD.Instance.OnGamePause( false );

		yield return StartCoroutine(DisplayText( StringLocalisation.Localise("STRING_MISSION_DYNAMIC_STEALTH_DIALOGUE2"),GetAliveHeroName() ));

		m_combatController.PopStage();
	}
	
	protected virtual void Update()
	{
		if (callReinforcements == false)
		{
			foreach (CombatEntity enemy in EnemyLookouts)
			{
				// A lookout that starts fighting gets an alert effect, loses 0.2 movement and is
				// pushed into Fleeing.
				if (enemy.CurrentState == CombatState.Attacking || enemy.CurrentState == CombatState.Engaging)
				{
					enemy.CreateParticleOnCharacterAttach("CombatAlertedMark_2",BodyPart.Face);
					enemy.CurrentData.AddStatBonus(StatType.Movement,-0.2f);
					enemy.PushOnDefaultOrSwapState(CombatState.Fleeing);
				}
			}
		}
	}

	private bool KilledByPlayer(CombatEntity entity)
	{
		// A missing KilledBy counts as not killed by the player, so a destruction with no recorded
		// killer also calls reinforcements.
		if (entity.KilledBy != null && entity.KilledBy.IsPlayerControllable == true)
		{
			return true;
		}
		return false;
	}

	public override void OnEntityDestroyed( CombatEntity entity )
	{
		// The base handler runs first for every destruction, then the reinforcement check.
		base.OnEntityDestroyed( entity );

		if (KilledByPlayer(entity) == false && callReinforcements == false)
		{
			SetAllPlayerGroupsVisible( true );
			callReinforcements = true;

			// Each spawner gets a fresh SpawnConfig, so settings such as PathReversed do not carry
			// over. Difficulty below 2 gets four spawners, 2 gets five, and 3 or more gets six.
			SpawnConfig spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
			spawnConfig.PathName = "Road1";
			spawnConfig.EnemyNumber = 2;
			spawnConfig.MaxNumberOfActiveUnits = 2;
			spawnConfig.SpawnDelay = 20f;
			spawnConfig.TotalGroupsToSpawn = 1;
			CreateSpawner( spawnConfig );

			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
			spawnConfig.PathName = "Road1";
			spawnConfig.PathReversed = true;
			spawnConfig.EnemyNumber = 2;
			spawnConfig.MaxNumberOfActiveUnits = 2;
			spawnConfig.SpawnDelay = 20f;
			spawnConfig.TotalGroupsToSpawn = 1;
			CreateSpawner( spawnConfig );

			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "ArchersBasic";
			spawnConfig.PathName = "Bush1";
			spawnConfig.EnemyNumber = 2;
			spawnConfig.MaxNumberOfActiveUnits = 2;
			spawnConfig.SpawnDelay = 20f;
			spawnConfig.TotalGroupsToSpawn = 2;
			CreateSpawner( spawnConfig );

			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
			spawnConfig.PathName = "Bush1";
			spawnConfig.PathReversed = true;
			spawnConfig.EnemyNumber = 2;
			spawnConfig.MaxNumberOfActiveUnits = 2;
			spawnConfig.SpawnDelay = 20f;
			spawnConfig.TotalGroupsToSpawn = 2;
			CreateSpawner( spawnConfig );
			
			if (GetMissionDifficulty() >= 2)
			{
				spawnConfig = new SpawnConfig();
				spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
				spawnConfig.PathName = "Bush4";
				spawnConfig.EnemyNumber = 2;
				spawnConfig.MaxNumberOfActiveUnits = 2;
				spawnConfig.SpawnDelay = 20f;
				spawnConfig.TotalGroupsToSpawn = 2;
				CreateSpawner( spawnConfig );
			}
			
			if (GetMissionDifficulty() >= 3)
			{
				spawnConfig = new SpawnConfig();
				spawnConfig.EnemyGroupBaseName = "ArchersBasic";
				spawnConfig.PathName = "Bush4";
				spawnConfig.PathReversed = true;
				spawnConfig.EnemyNumber = 2;
				spawnConfig.MaxNumberOfActiveUnits = 2;
				spawnConfig.SpawnDelay = 20f;
				spawnConfig.TotalGroupsToSpawn = 2;
				CreateSpawner( spawnConfig );
			}
		}
	}
	
	public override void OnMissionSuccess()
	{
		// Setting the flag before the base call stops later destructions from calling
		// reinforcements and ends the flee rule.
		callReinforcements = true;

		base.OnMissionSuccess();
	}
}
