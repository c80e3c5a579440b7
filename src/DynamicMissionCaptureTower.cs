/// <summary>
/// Runs a capture-and-hold mission around a broken tower. OnMissionSetup sets 1.5 minutes on the
/// clock, places the tower with a marker and a fire effect, and posts sentries and a dog patrol.
/// Each OnEntityUsed call adds to percentageComplete; the first use reveals the player, removes the
/// marker and starts the attacking spawners. Reaching 100 replaces the used entity with an allied
/// archery tower and sets m_timerStarted. Update then counts down m_timeLeft to complete the
/// mission, while OnEntityDestroyed fails it if that tower falls.
/// </summary>
public class DynamicMissionCaptureTower : EmptyMission
{
	/// <summary>
	/// Runs from 0 to 100 and is clamped at 100. Both progress texts use it to choose capture or
	/// defend wording.
	/// </summary>
	private float percentageComplete;
	private CombatEntity m_tower;
	private CombatEntity m_reapiredTower;
	private bool playerVisible;
	/// <summary>
	/// Added once per OnEntityUsed call, independent of the seconds argument, so 1000 calls take
	/// the tower from 0 to 100.
	/// </summary>
	private float m_repairSpeed = 0.1f;
	protected System.TimeSpan m_timeLeft;
	protected bool m_timerStarted;
	/// <summary>
	/// Set to null once the marker is removed, which keeps RemoveMarker from running twice.
	/// </summary>
	private UnityEngine.GameObject my_MarkerID;


	protected override string GetAreaProgress()
	{
		if (percentageComplete < 100.0f) {
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_CAPTUREOBJECT_DESC"), StringLocalisation.Localise("STRING_MISSION_DYNAMIC_TOWER_DEFENCE_TARGET"));
		}
		else {
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_MISSION_DYNAMIC_TOWER_DEFENCE_TARGET"));
		}
	}

	protected override string GetMissionObjectivesDescription()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_CAPTUREOBJECT_DESC"), StringLocalisation.Localise("STRING_MISSION_DYNAMIC_TOWER_DEFENCE_TARGET"));
	}




	protected override ScriptableMission.SecondaryObjType GetSecondaryObjective()
	{
		return ScriptableMission.SecondaryObjType.Custom;
	}

	public override string GetSecondaryObjectiveString()
	{
		if (percentageComplete < 100.0f) {
			// The value is floored, so 37.9 shows as 37%, and 100 never shows in this branch.
			return StringLocalisation.Localise("STRING_MISSIONTYPE_PERCENTAGE_DESC") + " " + System.Math.Floor(percentageComplete) + "%";
		}
		else {
			// Passes TotalMinutes of m_timeLeft to the formatter, e.g. 1.5 when the defence
			// starts.
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_TIME_REMAINING_DESC"), TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
		}
	}


	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_timeLeft = System.TimeSpan.FromMinutes(1.5);
		m_tower = DeployEnemy(new EnemyConfig { CharID = "BrokenTower", PathName = "ObjectLarge3" });
		my_MarkerID = AddMarker(m_tower, StringLocalisation.Localise("STRING_QUEST_MARKER_TAP_TO_CAPTURE"), UnityEngine.Vector3.zero, ObjectiveType.Tower, true);
		// The fire is attached to the tower's game object, and DestroyEffectsAttachedTo removes it
		// once the tower is repaired.
		m_combatController.CreateEffect("sfx_part_FireSmall", m_tower.Path.GetNode(0).pos, m_tower.gameObject, false, 1f);
	    SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1); // navmesh obstacle object must be on short path
		
// ENEMIES
CreateSpawner(new SpawnConfig {EnemyGroupBaseName = "SwordsmenBasic", 	PathName = "Sentry1", 	EnemyNumber = 1 }); 
CreateSpawner(new SpawnConfig {EnemyGroupBaseName = "SwordsmenBasic", 	PathName = "Sentry2", 	EnemyNumber = 1 }); 
CreateSpawner(new SpawnConfig {EnemyGroupBaseName = "ArchersBasic", 	PathName = "Sentry3", 	EnemyNumber = 1 }); 
// Sentry4 is manned on every difficulty other than 1.
if (GetMissionDifficulty() != 1) {
CreateSpawner(new SpawnConfig {EnemyGroupBaseName = "SwordsmenBasic", 	PathName = "Sentry4", 	EnemyNumber = 1 }); 
}
CreateSpawner(new SpawnConfig {EnemyGroupBaseName = "AttackDogsWithHeavy", PathName = "Patrol2", 	EnemyNumber = 3 }); 
CreateSpawner(new SpawnConfig {EnemyGroupBaseName = "SwordsmenBasic", 	PathName = "Sentry8",	EnemyNumber = 1 }); 

        
	}

	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();
	}


	public override void OnEntityUsed(CombatEntity entity, float seconds)
	{
		if (percentageComplete < 100.0f) {
			percentageComplete += m_repairSpeed;
			// The player is revealed and the attackers launched on the first use, not on
			// deployment, so attackers arrive only after capture begins.
			if (!playerVisible) {
			    playerVisible = true;
				SpawnEnemies();
				SetAllPlayerGroupsVisible(true);
				if (my_MarkerID != null) {
					RemoveMarker(my_MarkerID);
					my_MarkerID = null;
				}
			}
			// Clamping to 100 makes the outer check fail, so later calls add no more progress.
			if (percentageComplete >= 100.0f) {
				percentageComplete = 100.0f;
				// Only allied entities are cleared and set back to Idle.
				System.Collections.Generic.List<CombatEntity> activeEntities = m_combatController.GetActiveEntities(CombatAlliance.Ally);
				foreach (CombatEntity activeEntity in activeEntities) {
					activeEntity.ClearStates();
					activeEntity.StartOrRestartDefault(CombatState.Idle);
				}
				// The path is read before the used entity is disabled and queued for deletion, so
				// the new tower can be deployed on the same path.
				CombatPath path = entity.Path;
				m_combatController.DisableForCombat(entity);
				m_combatController.RegisterForDelete(entity);
				m_combatController.DestroyEffectsAttachedTo(entity.gameObject);
				m_reapiredTower = DeployEnemy(new EnemyConfig { CharID = "ArcheryTowerMedium", PathName = path.name, Alliance = CombatAlliance.Ally });
				m_reapiredTower.CurrentData.AddStatBonus(StatType.Defense, 0.5f);
				// The health bonus is 1.2 times current health, e.g. 500 health gives 600 more.
				m_reapiredTower.CurrentData.AddStatBonus(StatType.Health, m_reapiredTower.CurrentData.CurrentHealth * 1.2f);
				CombatController.GetInstance().CreateEffect("Vanishing_02", path.GetNode(0).pos, null, false, 1f);
				m_reapiredTower.AlwaysVisible = true;
				m_reapiredTower.Controller.ShowHealthBar(true, false);
				// Reverses the visibility set on first use, now that the defence phase has begun.
				SetAllPlayerGroupsVisible(false);
				m_timerStarted = true;
			}
		}
	}


	public override void OnEntityDestroyed(CombatEntity entity)
	{
		if (entity == m_reapiredTower)
		{
			TriggerMissionFailed();
		}
	}


	protected virtual void Update()
	{
		// The Ticks check stops the countdown, and any second TriggerMissionComplete, once
		// m_timeLeft has been clamped to zero.
		if (m_timeLeft.Ticks != 0 && m_timerStarted)
		{
			m_timeLeft = m_timeLeft.Subtract(System.TimeSpan.FromSeconds(MonoSingleton<App>.Instance.GameTimer.GetDeltaTime()));
			// One frame's delta can push the value below zero, so it is clamped before completing.
			if (m_timeLeft.TotalSeconds <= 0.0)
			{
				m_timeLeft = System.TimeSpan.Zero;
				TriggerMissionComplete();
			}
		}
	}

	private void SpawnEnemies()
	{
		// Every attacker spawner uses SpawnDelay 32, and initial delays of 0, 8, 16, 20 and 24
		// stagger their first groups.
		CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenBasic", PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), Behaviour = CombatBehaviour.FocusedAggressive, IsRunning = true, TotalGroupsToSpawn = 0, EnemyNumber = 3, SpawnDelay = 32.0f, InitialDelay = 0 });
		int HeavySwordsCount = 3;
		// Difficulty 1 gets 3 in the heavy swordsmen group and 5 dogs, other difficulties 1 and 4.
		// Only the other difficulties add the alchemist spawner.
		if (GetMissionDifficulty() != 1) {
		HeavySwordsCount = 1; 
		}
		CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "SwordsmenWithHeavy", PathType = ECombatPathType.Road, PathReversed = FGRandom.GetRandomBool(), Behaviour = CombatBehaviour.FocusedAggressive, IsRunning = true, TotalGroupsToSpawn = 0, EnemyNumber = HeavySwordsCount, SpawnDelay = 32.0f, InitialDelay = 8.0f });
		CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "ArchersBasic", PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), IsRunning = true, TotalGroupsToSpawn = 0, EnemyNumber = 1, SpawnDelay = 32.0f, InitialDelay = 16.0f });
		if (GetMissionDifficulty() != 1) {
			CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AlchemistBasic", PathType = ECombatPathType.Bush, PathReversed = FGRandom.GetRandomBool(), IsRunning = true, TotalGroupsToSpawn = 0, EnemyNumber = 1, SpawnDelay = 32.0f, InitialDelay = 20.0f });
		}
		int DogsCount = 5;
		if (GetMissionDifficulty() != 1) {
		DogsCount = 4; 
		}
		CreateSpawner(new SpawnConfig { EnemyGroupBaseName = "AttackDogsWithHeavy", PathType = ECombatPathType.Road, PathReversed = FGRandom.GetRandomBool(), Behaviour = CombatBehaviour.FocusedAggressive, IsRunning = true, TotalGroupsToSpawn = 0, EnemyNumber = DogsCount, SpawnDelay = 32.0f, InitialDelay = 24.0f });
}
}
