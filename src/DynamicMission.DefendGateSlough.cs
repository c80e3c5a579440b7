/*
 * Configures a gate-defence mission. An allied gate is created as the defended object, the camera
 * is moved to the page start and aimed at the gate, and all enemies are registered in one setup
 * pass. Difficulty is read once into a field and scales the size of archer and alchemist groups.
 * The gate and the sentries use the mission's enemy level minus one. Three sentry groups hold
 * fixed posts, and nineteen timed waves arrive from 0 to 112 seconds along Bush1, Bush3 and Road1.
 */
using System;

public class DynamicMissionDefendGateSlough : DefendObjectMission
{
	private CombatEntity gate;

	private TreeCamera m_camera;

	private int enemyLevel;

	/// <summary>
	/// Holds -1 until OnMissionSetup stores the difficulty. The spawners read this copy rather than
	/// calling GetMissionDifficulty again.
	/// </summary>
	private int Missiondifficulty = -1;

	protected override string GetObjectName()
	{
		return StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_GATE_NAME");
	}

	protected override TimeSpan SetMediumDifficultySurvivalTime()
	{
		// One minute forty seconds, that is 100 seconds.
		return new TimeSpan(0, 1, 40);
	}

	public override bool ShouldPanCameraOnTransition()
	{
		return false;
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		Missiondifficulty = GetMissionDifficulty();
		// This is assigned after the base setup has run, so 75 seconds is the value left in
		// m_timeLeft when this setup returns.
		m_timeLeft = TimeSpan.FromSeconds(75.0);
		enemyLevel = GetMission().GetEnemyLevel();
		SetPlayerDeployPaths(new System.Collections.Generic.List<string>
		{
			"PlayerEntry1Top",
			"PlayerEntry2Top",
			"PlayerEntry3Top"
		});
		// The gate is one level below the mission's enemy level; at mission level 4 it is created
		// at level 3.
		gate = CreateDefendObject(new EnemyConfig
		{
			CharID = "VillageGate",
			EnemyLevel = enemyLevel - 1,
			Alliance = CombatAlliance.Ally,
			PathName = "DM_Gate"
		});
		gate.AlwaysVisible = true;
		m_camera = m_combatController.CombatCamera;
		// Placing the camera at the page's LimitZBegin plus its vertical half size puts its centre
		// half a view above the page start, on x 0, before PointTo turns it toward the gate.
		m_camera.transform.position = new UnityEngine.Vector3(0f, 0f, m_currentPage.LimitZBegin + m_camera.GetVerticalHalfSize());
		m_camera.PointTo(gate.transform.position, false, true, 5f);
		// The sentries use a full EnemyGroupName rather than a base name, sit on QuestSentry paths
		// at the lowered level and set no delay.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "TribeArchersWithLeader1",
			PathName = "QuestSentry6",
			EnemyLevel = enemyLevel - 1,
			EnemyNumber = 3
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "TribeGuardians1",
			PathName = "QuestSentry7",
			EnemyLevel = enemyLevel - 1,
			EnemyNumber = 2
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "TribeGuardians1",
			PathName = "QuestSentry8",
			EnemyLevel = enemyLevel - 1,
			EnemyNumber = 2
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithHeavy",
			Behaviour = CombatBehaviour.FocusedAggressive,
			PathName = "Bush3",
			EnemyNumber = 3,
			InitialDelay = 0f
		});
		// Archer counts are 1 plus difficulty and alchemist counts equal difficulty. Difficulty 1
		// gives 2 archers and 1 alchemist, difficulty 3 gives 4 and 3, and at difficulty 0 the
		// alchemist spawners receive EnemyNumber 0.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Bush3",
			PathReversed = true,
			EnemyNumber = 1 + Missiondifficulty,
			InitialDelay = 6f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistBasic",
			PathName = "Bush3",
			PathReversed = true,
			EnemyNumber = Missiondifficulty,
			InitialDelay = 13f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenWithLeader",
			Behaviour = CombatBehaviour.FocusedAggressive,
			PathName = "Road1",
			PathReversed = true,
			EnemyNumber = 3,
			InitialDelay = 17f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistBasic",
			PathName = "Road1",
			PathReversed = true,
			EnemyNumber = Missiondifficulty,
			InitialDelay = 21f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			Behaviour = CombatBehaviour.FocusedAggressive,
			PathName = "Bush3",
			EnemyNumber = 3,
			InitialDelay = 22f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithHeavy",
			Behaviour = CombatBehaviour.FocusedAggressive,
			PathName = "Bush1",
			EnemyNumber = 3,
			InitialDelay = 47f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithHeavy",
			Behaviour = CombatBehaviour.FocusedAggressive,
			PathName = "Bush1",
			PathReversed = true,
			EnemyNumber = 3,
			InitialDelay = 49f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			Behaviour = CombatBehaviour.FocusedAggressive,
			PathName = "Bush3",
			PathReversed = true,
			EnemyNumber = 3,
			InitialDelay = 53f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Bush3",
			PathReversed = true,
			EnemyNumber = 1 + Missiondifficulty,
			InitialDelay = 55f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenWithLeader",
			Behaviour = CombatBehaviour.FocusedAggressive,
			PathName = "Road1",
			PathReversed = true,
			EnemyNumber = 3,
			InitialDelay = 56f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistBasic",
			PathName = "Bush3",
			PathReversed = true,
			EnemyNumber = Missiondifficulty,
			InitialDelay = 69f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Bush3",
			PathReversed = true,
			EnemyNumber = 1 + Missiondifficulty,
			InitialDelay = 70f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithHeavy",
			Behaviour = CombatBehaviour.FocusedAggressive,
			PathName = "Bush1",
			EnemyNumber = 3,
			InitialDelay = 78f
		});
		// This is the only archer wave that leaves PathReversed at its default; the other three
		// archer waves on Bush3 run the path reversed.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Bush3",
			EnemyNumber = 1 + Missiondifficulty,
			InitialDelay = 79f
		});
		// The last four waves, from 102 to 112 seconds, all use Bush1 with FocusedAggressive and
		// alternate between the default and the reversed direction.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithHeavy",
			Behaviour = CombatBehaviour.FocusedAggressive,
			PathName = "Bush1",
			EnemyNumber = 3,
			InitialDelay = 102f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithHeavy",
			Behaviour = CombatBehaviour.FocusedAggressive,
			PathName = "Bush1",
			PathReversed = true,
			EnemyNumber = 3,
			InitialDelay = 103f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			Behaviour = CombatBehaviour.FocusedAggressive,
			PathName = "Bush1",
			EnemyNumber = 2,
			InitialDelay = 109f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			Behaviour = CombatBehaviour.FocusedAggressive,
			PathName = "Bush1",
			PathReversed = true,
			EnemyNumber = 2,
			InitialDelay = 112f
		});
	}
}
