/*
 * Builds a mission where the player must destroy a heavily reinforced barricade, guarded by two
 * tribe swordsmen who start frozen in place and by several sentry and patrol spawners. Update
 * checks the barricade and the two swordsmen every frame, and does not change the mission itself.
 * The first damage to the barricade starts one timed wave of reinforcements, reveals the player
 * groups and sends the swordsmen off. Either swordsman becoming Aware also sends both swordsmen
 * along their retreat paths. Bool flags make each of these actions happen once. OnMissionSetup
 * must run before Update, because Update reads the barricade and both swordsmen without null
 * checks.
 */
using System.Collections.Generic;

public class QuestMissionFenBridge01 : DestroyObjectsMission
{	
	/// <summary>
	/// These hold the entities that DeployEnemy returns, not numeric IDs. GoToPath and Update read
	/// them after setup.
	/// </summary>
	CombatEntity m_TribeBasicSwordsmen01ID;
	CombatEntity m_TribeBasicSwordsmen02ID;
	
	/// <summary>
	/// Set to true on the first RetreatTribesmen call, so later calls from Update do nothing.
	/// </summary>
	bool tribemenRetreated = false;
	
	CombatEntity barricade;
	
	protected override string GetObjectName()
	{
		return StringLocalisation.Localise( "STRING_DESTRUCTIBLE_OBJECT_BARRICADE_NAME" );
	}

	protected override float DelayMissionCompleteTime()
	{
		return 2.0f;
	}
	
	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.HeroSurvive;
	}
	
	protected override List<string> GetSecondaryObjectiveCharList()
	{
		return null;
	}
	
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
				
		// The barricade is three levels above the mission's enemy level, which makes it tougher
		// than the regular enemies on this page.
		barricade = CreateDestroyableUnit( "ObstacleBarricade", "Barricade", GetMission().GetEnemyLevel() + 3, StringLocalisation.Localise( "STRING_DESTROY_BARRICADE"), ObjectiveType.DestroyObject );
		
		// The bonus is twice MaxHealth as read before the bonus is applied. For example, a
		// MaxHealth of 100 adds a 200 health bonus.
		barricade.CurrentData.AddStatBonus( StatType.Health , barricade.CurrentData.MaxHealth * 2 );
	
		m_TribeBasicSwordsmen01ID = DeployEnemy( new EnemyConfig(){ CharID = "TribeSwordsmanHard", PathName = "_QuestTribesmen01", Alliance = CombatAlliance.Enemy});
		m_TribeBasicSwordsmen02ID = DeployEnemy( new EnemyConfig(){ CharID = "TribeSwordsmanHard", PathName = "_QuestTribesmen02", Alliance = CombatAlliance.Enemy});
		
		// Both swordsmen stay put until GoToPath turns movement back on during the retreat.
		m_TribeBasicSwordsmen01ID.AllowMovement(false);
		m_TribeBasicSwordsmen02ID.AllowMovement(false);
		
		
		
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "ArchersBasic3", PathName = "Sentry8", EnemyNumber = 1} );
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "ArchersBasic3", PathName = "Sentry9", EnemyNumber = 1} );

		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenBasic3", PathName = "Sentry11", EnemyNumber = 3} );
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenBasic3", PathName = "Sentry2", EnemyNumber = 1} );
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenBasic3", PathName = "Sentry3", EnemyNumber = 1} );
		
		CreateSpawner( new SpawnConfig(){ EnemyGroupName = "AttackDogsWithHandler2", PathName = "_BridgePatrol", EnemyNumber = 3} );
		
		SpawnNavmeshObstacle( MonoSingleton<CombatLoader>.Instance.m_campfirePrefab, "Campfire", 1);
	}
	
	/// <summary>
	/// Looks up the named path on the current page and turns movement back on before following it.
	/// Without that step, an entity frozen during setup would not move along the path.
	/// </summary>
	public void GoToPath( CombatEntity entity, string path )
	{
		var tribesman01Path = Page.GetPathByName( path );
		entity.AllowMovement( true );
		entity.GoAndFollowPath( tribesman01Path, false, true );
	}
	
	/// <summary>
	/// Safe to call every frame: the flag is set before the paths are issued, so each swordsman
	/// gets only one retreat order.
	/// </summary>
	public void RetreatTribesmen()
	{
		if(!tribemenRetreated)
		{
			tribemenRetreated = true;

			GoToPath(m_TribeBasicSwordsmen01ID, "_QuestTribesmenRetreat01");
			GoToPath(m_TribeBasicSwordsmen02ID, "_QuestTribesmenRetreat02");

		}
	}
	
	/// <summary>
	/// Latch for the reinforcement wave, so the spawners below are created only once even though
	/// Update keeps calling this method.
	/// </summary>
	bool spawnersActive = false;
	void StartSpawningReinforcements()
	{
		if(!spawnersActive)
		{
			spawnersActive = true;
			// Player groups are made visible when the wave starts.
			SetAllPlayerGroupsVisible( true );
			RetreatTribesmen();
			
			// Delays add up as the spawners are created. The first spawner has no delay set, the
			// reversed one waits 5 s, the Road1/Road2 pair waits 17 s, and the final alchemist and
			// dog pair waits 32 s.
			float initialDelay = 0.0f;
			
			CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenWithHeavy3", PathName = "_QuestReinforcement", EnemyNumber = 4} );
			initialDelay+=5.0f;
			
			CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenWithHeavy3", PathName = "_QuestReinforcement", EnemyNumber = 4, PathReversed = true, InitialDelay = initialDelay} );
			initialDelay+=12.0f;
			
			CreateSpawner( new SpawnConfig(){ EnemyGroupName = "SwordsmenWithLeader3", PathName = "Road1", EnemyNumber = 3, PathReversed = true, InitialDelay = initialDelay} );
			CreateSpawner( new SpawnConfig(){ EnemyGroupName = "ArchersBasic3", PathName = "Road2", EnemyNumber = 2, PathReversed = true, InitialDelay = initialDelay} );
			
			initialDelay+=15.0f;
			
			CreateSpawner( new SpawnConfig(){ EnemyGroupName = "AlchemistsWithEscort3", PathName = "_QuestReinforcement", EnemyNumber = 3, InitialDelay = initialDelay} );
			CreateSpawner( new SpawnConfig(){ EnemyGroupName = "AttackDogsWithHandler3", PathName = "_QuestReinforcement", EnemyNumber = 4, PathReversed = true, InitialDelay = initialDelay} );
			
		}
		
	}
	
	protected virtual void Update()
	{
		// GetHealthNormalised drops below 1 on any damage, so the first hit on the barricade
		// triggers the reinforcements.
		if( barricade.GetHealthNormalised() < 1.0f )
		{	
			StartSpawningReinforcements();	
		}
		// Either swordsman becoming Aware is enough to make both retreat, even before the
		// barricade is touched.
		if(m_TribeBasicSwordsmen01ID.CurrentState == CombatState.Aware || m_TribeBasicSwordsmen02ID.CurrentState == CombatState.Aware )
		{			
			RetreatTribesmen();
		}
		
		
	}
	

	

}
