/*
 * Runs a boss mission in which an enemy leader hides in a haystack three times before it can be
 * killed. Setup deploys the leader with a large health bonus and killing disabled, along with
 * three untappable hideouts, a tower and several guard groups. At 75%, 50% and 25% health, Update
 * starts a cutscene coroutine that sends the leader into the next hideout, waits until it is
 * invisible, and then spawns a reinforcement wave; the last threshold also makes the leader
 * killable. OnEntityDestroyed brings the leader back out when ActiveAllianceEnemy equals 2 after a
 * death, and completes the mission when the leader is destroyed.
 */
using System.Collections;
using UnityEngine;

public class DynamicMissionCoward : EmptyMission
{
	/// <summary>
	/// Leader health phases. Each phase advances once when its threshold is crossed, and Finish
	/// ends the health checks.
	/// </summary>
	private enum Stage
	{
		Stage1,
		Stage2,
		Stage3,
		Finish
	}

	private CombatEntity m_leader;

	private Stage m_stage;

	private CombatEntity m_hay01;

	private CombatEntity m_hay02;

	private CombatEntity m_hay03;

	private TreeCamera m_camera;

	private GameObject m_marker;

	private float m_timer = -1f;

	/// <summary>
	/// False from the start of a hiding cutscene until AllowOutOfHaystack runs, 3 seconds after the
	/// cutscene ends. While it is false, enemy deaths cannot bring the leader out.
	/// </summary>
	private bool leaderActive = true;

	/// <summary>
	/// Selects the progress text: the kill-the-leader text while true, and the defeat-all-enemies
	/// text while the leader is hidden.
	/// </summary>
	private bool m_LeaderOut = true;

	protected override string GetAreaProgress()
	{
		if (m_LeaderOut)
		{
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMY_DESC"), StringLocalisation.Localise("STRING_MISSION_TARGET_ENEMY_LEADER"));
		}
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFEAT_ALL_ENEMIES"));
	}

	protected override string GetMissionObjectivesDescription()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMY_DESC"), StringLocalisation.Localise("STRING_MISSION_TARGET_ENEMY_LEADER"));
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_camera = m_combatController.CombatCamera;
		string text = null;
		// Chooses the leader's character variant suffix: difficulty 1 gives Easy, 2 gives Medium,
		// and any other value gives Hard.
		text = ((GetMissionDifficulty() != 1) ? ((GetMissionDifficulty() != 2) ? "Hard" : "Medium") : "Easy");
		EnemyConfig enemyConfig = new EnemyConfig();
		enemyConfig.CharID = "HeavySwordsman" + text;
		enemyConfig.PathName = "Sentry6";
		enemyConfig.Alliance = CombatAlliance.Enemy;
		EnemyConfig enemyConfig2 = enemyConfig;
		m_leader = DeployEnemy(enemyConfig2);
		// The bonus is nineteen times the current MaxHealth, for example 1900 extra on a leader
		// with MaxHealth 100. Death stays blocked until Update reaches the last phase.
		m_leader.CurrentData.AddStatBonus(StatType.Health, m_leader.CurrentData.MaxHealth * 19f);
		m_leader.CanBeKilled = false;
		// The marker reference is kept so that the cutscenes can remove it and OnEntityDestroyed
		// can re-add it.
		m_marker = AddMarker(m_leader, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), Vector3.zero, ObjectiveType.None, scaleDown: true);
		enemyConfig = new EnemyConfig();
		// m_hay01, m_hay02 and m_hay03 are the hiding targets of the first, second and third
		// cutscene, and none of them can be tapped.
		enemyConfig.CharID = "Hideout";
		enemyConfig.PathName = "HidingSpot3";
		enemyConfig2 = enemyConfig;
		m_hay01 = DeployEnemy(enemyConfig2);
		m_hay01.TapDisabled = true;
		enemyConfig = new EnemyConfig();
		enemyConfig.CharID = "Hideout";
		enemyConfig.PathName = "HidingSpot2";
		enemyConfig2 = enemyConfig;
		m_hay02 = DeployEnemy(enemyConfig2);
		m_hay02.TapDisabled = true;
		enemyConfig = new EnemyConfig();
		enemyConfig.CharID = "Hideout";
		enemyConfig.PathName = "HidingSpot4";
		enemyConfig2 = enemyConfig;
		m_hay03 = DeployEnemy(enemyConfig2);
		m_hay03.TapDisabled = true;
		enemyConfig = new EnemyConfig();
		enemyConfig.CharID = "AlchemistTowerEasy";
		enemyConfig.PathName = "ObjectLarge4";
		enemyConfig2 = enemyConfig;
		DeployEnemy(enemyConfig2);
		// Starting guard groups; their spawner IDs are not kept.
		SpawnConfig spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
		spawnConfig.PathName = "Sentry8";
		spawnConfig.EnemyNumber = 1;
		SpawnConfig spawnConfig2 = spawnConfig;
		CreateSpawner(spawnConfig2);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
		spawnConfig.PathName = "Sentry7";
		spawnConfig.EnemyNumber = 1;
		SpawnConfig spawnConfig3 = spawnConfig;
		CreateSpawner(spawnConfig3);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
		spawnConfig.PathName = "Sentry6";
		spawnConfig.EnemyNumber = 2;
		SpawnConfig spawnConfig4 = spawnConfig;
		CreateSpawner(spawnConfig4);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "AttackDogsWithHandler";
		spawnConfig.PathName = "Patrol4r";
		spawnConfig.EnemyNumber = 3;
		SpawnConfig spawnConfig5 = spawnConfig;
		CreateSpawner(spawnConfig5);
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// The leader is checked first so that a killing blow completes the mission. Once m_leader
		// is null, the re-emergence branch below is skipped.
		if (entity == m_leader)
		{
			m_leader = null;
			TriggerMissionComplete();
		}
		// When ActiveAllianceEnemy is 2, a living leader outside a cutscene window comes out of
		// hiding. Its taps are re-enabled, and its marker is recreated if missing or destroyed
		// (Unity's object bool test). It then walks the Sentry1 path and loses the movement,
		// damage and defense bonuses from the cutscenes. The health bonus is a different stat
		// type, so it stays.
		if (ActiveAllianceEnemy == 2 && m_leader != null && leaderActive)
		{
			m_leader.TapDisabled = false;
			if (!m_marker)
			{
				m_marker = AddMarker(m_leader, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), Vector3.zero, ObjectiveType.None, scaleDown: true);
			}
			m_LeaderOut = true;
			m_leader.GoAndFollowPath(Page.GetPathByName("Sentry1"), reversed: false, forced: false);
			m_leader.CurrentData.ResetStatBonus(StatType.Movement);
			m_leader.CurrentData.ResetStatBonus(StatType.Damage);
			m_leader.CurrentData.ResetStatBonus(StatType.Defense);
			SetAllPlayerGroupsVisible(visible: true);
		}
	}

	protected virtual void Update()
	{
		// The checks run in order within one frame, so a single large hit can start more than one
		// cutscene. Setting the next stage right after StartCoroutine makes each cutscene start
		// only once. Once the stage is Finish, no check reads m_leader, so the null set on death
		// is never dereferenced here.
		if (m_stage == Stage.Stage1 && m_leader.GetHealthNormalised() <= 0.75f)
		{
			StartCoroutine(Cutscene01());
			m_stage = Stage.Stage2;
		}
		if (m_stage == Stage.Stage2 && m_leader.GetHealthNormalised() <= 0.5f)
		{
			StartCoroutine(Cutscene02());
			m_stage = Stage.Stage3;
		}
		if (m_stage == Stage.Stage3 && m_leader.GetHealthNormalised() <= 0.25f)
		{
			StartCoroutine(Cutscene03());
			m_stage = Stage.Finish;
			m_leader.CanBeKilled = true;
		}
		if (m_timer > 0f)
		{
			m_timer -= App.Instance.GameTimer.GetDeltaTime();
		}
	}

	private IEnumerator Cutscene01()
	{
		// The CUTSCENE stage is pushed first and popped only after the leader is confirmed
		// invisible, so the pop waits as long as WaitUntilHidden keeps looping. leaderActive stays
		// false from here until three seconds after the pop.
		m_combatController.PushStage(BattleStage.CUTSCENE);
		// Passes false, so this call unpauses the game timer.
		App.Instance.GameTimer.Pause(pause: false);
		PlayerHUD.Instance.DisableHUD();
		leaderActive = false;
		RemoveMarker(m_marker);
		m_leader.ClearStates();
		m_leader.PushOnDefaultOrSwapState(CombatState.Hiding, new CombatStateHideParams(m_hay01, true));
		m_leader.IsRunning = true;
		// Cutscene bonuses: faster movement, a damage bonus of 0 and a defense bonus of 1.
		// OnEntityDestroyed resets all three when the leader comes back out.
		m_leader.CurrentData.AddStatBonus(StatType.Movement, 1.6f);
		m_leader.CurrentData.AddStatBonus(StatType.Damage, 0f);
		m_leader.CurrentData.AddStatBonus(StatType.Defense, 1f);
		m_leader.CreateParticleOnCharacterAttach("CombatAlertedMark_2", BodyPart.Face);
		// The camera moves to the hideout over 2 seconds, matching the 2-second wait that follows.
		m_camera.PointTo(m_hay01.transform.position, false, true, 2f);
		yield return new WaitForSeconds(2f);
		yield return StartCoroutine(WaitUntilHidden());
		yield return new WaitForSeconds(1f);
		// From here on, the progress text asks the player to defeat all enemies until the leader
		// is out again.
		m_LeaderOut = false;
		SetAllPlayerGroupsVisible(visible: true);
		SpawnEnemies01();
		m_combatController.PopStage();
		// Invoke calls the method by its name, so renaming AllowOutOfHaystack would stop
		// leaderActive from ever turning true again.
		Invoke("AllowOutOfHaystack", 3f);
	}

	/// <summary>
	/// Second hiding cutscene: the same sequence, aimed at m_hay02 and followed by the second wave.
	/// </summary>
	private IEnumerator Cutscene02()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		App.Instance.GameTimer.Pause(pause: false);
		PlayerHUD.Instance.DisableHUD();
		leaderActive = false;
		m_leader.CurrentData.AddStatBonus(StatType.Defense, 1f);
		RemoveMarker(m_marker);
		m_leader.ClearStates();
		m_leader.PushOnDefaultOrSwapState(CombatState.Hiding, new CombatStateHideParams(m_hay02, true));
		m_leader.IsRunning = true;
		m_leader.CurrentData.AddStatBonus(StatType.Movement, 1.6f);
		m_leader.CurrentData.AddStatBonus(StatType.Damage, 0f);
		m_leader.CurrentData.AddStatBonus(StatType.Defense, 1f);
		m_leader.CreateParticleOnCharacterAttach("CombatAlertedMark_2", BodyPart.Face);
		m_camera.PointTo(m_hay02.transform.position, false, true, 2f);
		yield return new WaitForSeconds(2f);
		yield return StartCoroutine(WaitUntilHidden());
		yield return new WaitForSeconds(1f);
		m_LeaderOut = false;
		SpawnEnemies02();
		m_combatController.PopStage();
		Invoke("AllowOutOfHaystack", 3f);
	}

	/// <summary>
	/// Third hiding cutscene, aimed at m_hay03; Update starts it in the same step that makes the
	/// leader killable.
	/// </summary>
	private IEnumerator Cutscene03()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		App.Instance.GameTimer.Pause(pause: false);
		PlayerHUD.Instance.DisableHUD();
		leaderActive = false;
		RemoveMarker(m_marker);
		m_leader.ClearStates();
		m_leader.PushOnDefaultOrSwapState(CombatState.Hiding, new CombatStateHideParams(m_hay03, true));
		m_leader.IsRunning = true;
		m_leader.CurrentData.AddStatBonus(StatType.Movement, 1.6f);
		m_leader.CurrentData.AddStatBonus(StatType.Damage, 0f);
		m_leader.CurrentData.AddStatBonus(StatType.Defense, 1f);
		m_leader.CreateParticleOnCharacterAttach("CombatAlertedMark_2", BodyPart.Face);
		m_camera.PointTo(m_hay03.transform.position, false, true, 2f);
		yield return new WaitForSeconds(2f);
		yield return StartCoroutine(WaitUntilHidden());
		yield return new WaitForSeconds(1f);
		m_LeaderOut = false;
		SpawnEnemies03();
		m_combatController.PopStage();
		Invoke("AllowOutOfHaystack", 3f);
	}

	/// <summary>
	/// Polls once per frame until the leader reports IsInvisible; there is no timeout.
	/// </summary>
	private IEnumerator WaitUntilHidden()
	{
		while (!m_leader.IsInvisible)
		{
			yield return null;
		}
	}

	private void AllowOutOfHaystack()
	{
		leaderActive = true;
	}

	/// <summary>
	/// Wave after the first hiding: three swordsmen at once on a road path, then two archers on the
	/// reversed road four seconds later.
	/// </summary>
	private void SpawnEnemies01()
	{
		SpawnConfig spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
		spawnConfig.PathType = ECombatPathType.Road;
		spawnConfig.PathReversed = false;
		spawnConfig.EnemyNumber = 3;
		spawnConfig.InitialDelay = 0f;
		SpawnConfig spawnConfig2 = spawnConfig;
		CreateSpawner(spawnConfig2);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "ArchersBasic";
		spawnConfig.PathType = ECombatPathType.Road;
		spawnConfig.PathReversed = true;
		spawnConfig.EnemyNumber = 2;
		spawnConfig.InitialDelay = 4f;
		SpawnConfig spawnConfig3 = spawnConfig;
		CreateSpawner(spawnConfig3);
	}

	/// <summary>
	/// Wave after the second hiding: four attack dogs with a handler on a bush path, then two
	/// swordsmen on the reversed bush path four seconds later.
	/// </summary>
	private void SpawnEnemies02()
	{
		SpawnConfig spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "AttackDogsWithHandler";
		spawnConfig.PathType = ECombatPathType.Bush;
		spawnConfig.PathReversed = false;
		spawnConfig.EnemyNumber = 4;
		spawnConfig.InitialDelay = 0f;
		SpawnConfig spawnConfig2 = spawnConfig;
		CreateSpawner(spawnConfig2);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
		spawnConfig.PathType = ECombatPathType.Bush;
		spawnConfig.PathReversed = true;
		spawnConfig.EnemyNumber = 2;
		spawnConfig.InitialDelay = 4f;
		SpawnConfig spawnConfig3 = spawnConfig;
		CreateSpawner(spawnConfig3);
	}

	/// <summary>
	/// Wave after the third hiding, staggered at 0, 4 and 8 seconds across road and bush paths.
	/// </summary>
	private void SpawnEnemies03()
	{
		SpawnConfig spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "SwordsmenWithLeader";
		spawnConfig.PathType = ECombatPathType.Road;
		spawnConfig.PathReversed = true;
		spawnConfig.EnemyNumber = 3;
		spawnConfig.InitialDelay = 0f;
		SpawnConfig spawnConfig2 = spawnConfig;
		CreateSpawner(spawnConfig2);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "ArchersBasic";
		spawnConfig.PathType = ECombatPathType.Bush;
		spawnConfig.PathReversed = false;
		spawnConfig.EnemyNumber = 2;
		spawnConfig.InitialDelay = 4f;
		SpawnConfig spawnConfig3 = spawnConfig;
		CreateSpawner(spawnConfig3);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "AlchemistBasic";
		spawnConfig.PathType = ECombatPathType.Bush;
		spawnConfig.PathReversed = true;
		spawnConfig.EnemyNumber = 1;
		spawnConfig.InitialDelay = 8f;
		SpawnConfig spawnConfig4 = spawnConfig;
		CreateSpawner(spawnConfig4);
	}
}
