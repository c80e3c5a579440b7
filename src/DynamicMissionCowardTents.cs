/*
 * Runs a boss mission in which an enemy leader flees to a randomly chosen tent at 75%, 50% and 25%
 * health and hides there until something draws it out. Setup deploys the leader with a health
 * bonus and a difficulty-based damage penalty, three untappable tents kept in Tents, and guard
 * groups. Update starts each flight, Cutscene sends the leader along the tent's path, and
 * OnFinalWaypointReached hides it on arrival. ResetLeader brings the leader back when its tent is
 * destroyed, when ActiveAllianceEnemy equals 2 after a death, or when bugTimer runs out.
 * Destroying the leader stops all spawners and completes the mission.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionCowardTents : EmptyMission
{
	private CombatEntity m_leader;
	/// <summary>
	/// Index into Tents of the tent being fled to, or -1 when none. It is shifted down when an
	/// earlier tent is removed, because removal shifts later indices.
	/// </summary>
	private int m_currentTent = -1;
	/// <summary>
	/// Flight state: 0 is normal, 1 is running to the tent, and 2 is hidden inside it. Cutscene
	/// sets 1, OnFinalWaypointReached sets 2, and ResetLeader returns it to 0.
	/// </summary>
	private int atTent;
	private GameObject m_marker;

	/// <summary>
	/// Tents still standing, in setup order: HidingSpot3, HidingSpot2, HidingSpot4. Entries are
	/// removed as tents are destroyed.
	/// </summary>
	private List<CombatEntity> Tents = new List<CombatEntity>();
	/// <summary>
	/// One flag per health threshold, so each flight starts only once.
	/// </summary>
	private bool goToTent01;
	private bool goToTent02;
	private bool goToTent03;

	/// <summary>
	/// Counts calls to SpawnEnemies01 and selects which wave it spawns.
	/// </summary>
	private int tentsVisited;

	/// <summary>
	/// Fallback countdown, set to 3 when a flight starts. Update lowers it only while the leader is
	/// hidden and ActiveAllianceEnemy is 1, and brings the leader out when it reaches zero.
	/// </summary>
	private float bugTimer;

	protected override string GetAreaProgress()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMY_DESC"), StringLocalisation.Localise("STRING_MISSION_TARGET_ENEMY_LEADER"));
	}

	protected override string GetMissionObjectivesDescription()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMY_DESC"), StringLocalisation.Localise("STRING_MISSION_TARGET_ENEMY_LEADER"));
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		string text = null;
		// Difficulty 1 gives the Easy variant, 2 gives Medium, and any other value gives Hard.
		text = ((GetMissionDifficulty() != 1) ? ((GetMissionDifficulty() != 2) ? "Hard" : "Medium") : "Easy");
		EnemyConfig enemyConfig = new EnemyConfig();
		enemyConfig.CharID = "HeavySwordsman" + text;
		enemyConfig.PathName = "Sentry6";
		enemyConfig.Alliance = CombatAlliance.Enemy;
		EnemyConfig enemyConfig2 = enemyConfig;
		m_leader = DeployEnemy(enemyConfig2);
		// The bonus is fourteen times the current MaxHealth, for example 1400 extra for a leader
		// with MaxHealth 100.
		m_leader.CurrentData.AddStatBonus(StatType.Health, m_leader.CurrentData.MaxHealth * 14f);
		m_marker = AddMarker(m_leader, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), Vector3.zero, ObjectiveType.None, scaleDown: true);
		// Damage penalty of -0.5 on difficulty 1 and -0.2 on difficulty 2; other difficulties get
		// none.
		if (GetMissionDifficulty() == 1)
		{
			m_leader.CurrentData.AddStatBonus(StatType.Damage, -0.5f);
		}
		else if (GetMissionDifficulty() == 2)
		{
			m_leader.CurrentData.AddStatBonus(StatType.Damage, -0.2f);
		}
		enemyConfig = new EnemyConfig();
		enemyConfig.CharID = "Tent";
		enemyConfig.PathName = "HidingSpot3";
		enemyConfig2 = enemyConfig;
		Tents.Add(DeployEnemy(enemyConfig2));
		enemyConfig = new EnemyConfig();
		enemyConfig.CharID = "Tent";
		enemyConfig.PathName = "HidingSpot2";
		enemyConfig2 = enemyConfig;
		Tents.Add(DeployEnemy(enemyConfig2));
		enemyConfig = new EnemyConfig();
		enemyConfig.CharID = "Tent";
		enemyConfig.PathName = "HidingSpot4";
		enemyConfig2 = enemyConfig;
		Tents.Add(DeployEnemy(enemyConfig2));
		// Every tent gets a defense bonus and cannot be tapped.
		foreach (CombatEntity tent in Tents)
		{
			tent.CurrentData.AddStatBonus(StatType.Defense, 1f);
			tent.TapDisabled = true;
		}
		// Starting guard groups; their spawner IDs are not kept.
		SpawnConfig spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
		spawnConfig.PathName = "Sentry8";
		spawnConfig.EnemyNumber = 2;
		SpawnConfig spawnConfig2 = spawnConfig;
		CreateSpawner(spawnConfig2);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
		spawnConfig.PathName = "Sentry6";
		spawnConfig.EnemyNumber = 2;
		SpawnConfig spawnConfig3 = spawnConfig;
		CreateSpawner(spawnConfig3);
		spawnConfig = new SpawnConfig();
		spawnConfig.EnemyGroupBaseName = "AttackDogsWithHandler";
		spawnConfig.PathName = "Patrol4r";
		spawnConfig.EnemyNumber = 3;
		SpawnConfig spawnConfig4 = spawnConfig;
		CreateSpawner(spawnConfig4);
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// StopAllSpawners halts further waves once the leader is dead.
		if (entity == m_leader)
		{
			m_leader = null;
			StopAllSpawners();
			TriggerMissionComplete();
		}
		// A hidden leader (atTent 2) is brought out when ActiveAllianceEnemy equals 2 after this
		// death. The null check skips this branch once the leader is dead.
		if (ActiveAllianceEnemy == 2 && m_leader != null && atTent == 2)
		{
			ResetLeader();
		}
		// Destroying the tent the leader is using brings the leader out. Destroying any other tent
		// while no flight is in progress spawns three SwordsmenBasicWithArchers on that tent's
		// path. A tent destroyed during a flight to a different tent triggers neither.
		if (Tents.Contains(entity))
		{
			int num = Tents.IndexOf(entity);
			if (m_currentTent == num)
			{
				ResetLeader();
			}
			else if (m_currentTent == -1)
			{
				SpawnConfig spawnConfig = new SpawnConfig();
				spawnConfig.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
				spawnConfig.PathName = entity.Path.name;
				spawnConfig.EnemyNumber = 3;
				SpawnConfig spawnConfig2 = spawnConfig;
				CreateSpawner(spawnConfig2);
			}
			Tents.Remove(entity);
			// Example: with m_currentTent 2 and tent 0 destroyed, m_currentTent becomes 1 and
			// still names the same tent. If the current tent itself was destroyed, ResetLeader has
			// already set it to -1.
			if (m_currentTent > num)
			{
				m_currentTent--;
			}
		}
	}

	protected virtual void Update()
	{
		// Thresholds are only checked while at least one tent remains. Each threshold picks a
		// random index among the remaining tents (Random.Range with ints excludes the upper bound,
		// so 0 to Count-1), starts a flight and spawns the next wave. The checks are independent,
		// so one large hit can start more than one flight in a frame.
		if (Tents.Count > 0)
		{
			if (!goToTent01 && m_leader.GetHealthNormalised() <= 0.75f)
			{
				goToTent01 = true;
				m_currentTent = Random.Range(0, Tents.Count);
				StartCoroutine(Cutscene());
				SpawnEnemies01();
			}
			if (!goToTent02 && m_leader.GetHealthNormalised() <= 0.5f)
			{
				goToTent02 = true;
				m_currentTent = Random.Range(0, Tents.Count);
				StartCoroutine(Cutscene());
				SpawnEnemies01();
			}
			if (!goToTent03 && m_leader.GetHealthNormalised() <= 0.25f)
			{
				goToTent03 = true;
				m_currentTent = Random.Range(0, Tents.Count);
				StartCoroutine(Cutscene());
				SpawnEnemies01();
			}
		}
		// (bool)m_leader uses Unity's object test, which is false for null or destroyed. The
		// countdown only moves while the leader is hidden and ActiveAllianceEnemy is 1.
		if (bugTimer > 0f && ActiveAllianceEnemy == 1 && (bool)m_leader && atTent == 2)
		{
			bugTimer -= App.Instance.GameTimer.GetDeltaTime();
			if (bugTimer <= 0f)
			{
				ResetLeader();
			}
		}
	}

	/// <summary>
	/// Reads Tents[m_currentTent], so m_currentTent must be a valid index when this starts; Update
	/// sets it just before. The tent cannot be killed until the leader arrives. Allies forget the
	/// leader and its own awareness is cleared. atTent 1 lets OnFinalWaypointReached recognise the
	/// arrival.
	/// </summary>
	private IEnumerator Cutscene()
	{
		CombatEntity tent = Tents[m_currentTent];
		tent.CanBeKilled = false;
		m_leader.IsInvisible = true;
		// Restarts the fallback countdown that Update uses.
		bugTimer = 3f;
		List<CombatEntity> enemies = new List<CombatEntity>();
		enemies.Add(m_leader);
		List<CombatEntity> Ally = CombatController.GetInstance().GetActiveEntities(CombatAlliance.Ally);
		foreach (CombatEntity item in Ally)
		{
			item.ForgetEnemies(enemies);
		}
		m_leader.ClearKnownAndPeopleWhoKnowMe(true);
		atTent = 1;
		m_leader.GoAndFollowPath(Tents[m_currentTent].Path, reversed: false, forced: true);
		m_leader.IsRunning = true;
		m_leader.TapDisabled = true;
		// Flight bonuses; ResetLeader clears all three.
		m_leader.CurrentData.AddStatBonus(StatType.Movement, 1.6f);
		m_leader.CurrentData.AddStatBonus(StatType.Damage, 0f);
		m_leader.CurrentData.AddStatBonus(StatType.Defense, 1f);
		m_leader.CreateParticleOnCharacterAttach("CombatAlertedMark_2", BodyPart.Face);
		SetAllPlayerGroupsVisible(visible: true);
		// Waits for OnFinalWaypointReached to set atTent to 2. If ResetLeader sets it back to 0
		// first, this keeps polling until a later arrival sets 2.
		yield return StartCoroutine(WaitUntilAtTent());
		// Uses the tent captured before waiting, so changes to Tents meanwhile do not matter.
		tent.CanBeKilled = true;
	}

	private IEnumerator WaitUntilAtTent()
	{
		while (atTent != 2)
		{
			yield return null;
		}
	}

	public override void OnFinalWaypointReached(CombatEntity entity)
	{
		base.OnFinalWaypointReached(entity);
		// Only the leader's arrival during a flight counts. On arrival the leader loses sight and
		// movement, fades out, and has its health bar hidden and its marker removed.
		if (entity == m_leader && atTent == 1)
		{
			atTent = 2;
			CombatController.GetInstance().CreateEffect("Vanishing_02", m_leader.transform.position, null, false, 1f);
			m_leader.ActivateSight(active: false);
			m_leader.AllowMovement(allowMovement: false);
			m_leader.Controller.FadeOut(0f, true);
			m_leader.Controller.ShowHealthBar(false, false);
			RemoveMarker(m_marker);
		}
	}

	/// <summary>
	/// Requires a living m_leader. It undoes the hiding and sends the leader at a living hero: the
	/// leader becomes visible and tappable, walks Sentry1, gets its marker back and pushes an
	/// Attacking state on that hero. The three flight bonuses are reset, then damage gets -0.5 on
	/// every difficulty, unlike the per-difficulty value from setup. Clearing atTent and
	/// m_currentTent ends the flight.
	/// </summary>
	private void ResetLeader()
	{
		CombatController.GetInstance().CreateEffect("Vanishing_02", m_leader.transform.position, null, false, 1f);
		m_leader.Controller.ShowHealthBar(true, false);
		m_leader.Controller.FadeOut(1f, true);
		m_leader.ActivateSight(active: true);
		m_leader.AllowMovement(allowMovement: true);
		m_leader.TapDisabled = false;
		m_leader.IsInvisible = false;
		m_leader.GoAndFollowPath(Page.GetPathByName("Sentry1"), reversed: false, forced: false);
		m_leader.CurrentData.ResetStatBonus(StatType.Movement);
		m_leader.CurrentData.ResetStatBonus(StatType.Damage);
		m_leader.CurrentData.ResetStatBonus(StatType.Defense);
		m_leader.CurrentData.AddStatBonus(StatType.Damage, -0.5f);
		m_marker = AddMarker(m_leader, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"), Vector3.zero, ObjectiveType.None, scaleDown: true);
		CombatEntity aliveHero = GetAliveHero();
		m_leader.ChangeTarget(aliveHero, forceNewTarget: true);
		m_leader.Push(CombatState.Attacking, new CombatEvent(CombatEventType.Params, aliveHero));
		atTent = 0;
		m_currentTent = -1;
	}

	/// <summary>
	/// Spawns the wave for the nth call. Update makes at most three calls, one per threshold flag,
	/// so cases 1 to 3 cover every call; a higher count would spawn nothing.
	/// </summary>
	private void SpawnEnemies01()
	{
		tentsVisited++;
		switch (tentsVisited)
		{
		// First wave: five swordsmen on a road, three archers on the reversed road and six attack
		// dogs with a handler on a bush path; the last two groups start after 3 seconds.
		case 1:
		{
			SpawnConfig spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
			spawnConfig.PathType = ECombatPathType.Road;
			spawnConfig.PathReversed = false;
			spawnConfig.EnemyNumber = 5;
			spawnConfig.InitialDelay = 0f;
			SpawnConfig spawnConfig2 = spawnConfig;
			CreateSpawner(spawnConfig2);
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "ArchersBasic";
			spawnConfig.PathType = ECombatPathType.Road;
			spawnConfig.PathReversed = true;
			spawnConfig.EnemyNumber = 3;
			spawnConfig.InitialDelay = 3f;
			SpawnConfig spawnConfig3 = spawnConfig;
			CreateSpawner(spawnConfig3);
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "AttackDogsWithHandler";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.PathReversed = false;
			spawnConfig.EnemyNumber = 6;
			spawnConfig.InitialDelay = 3f;
			SpawnConfig spawnConfig4 = spawnConfig;
			CreateSpawner(spawnConfig4);
			break;
		}
		// Second wave: two three-swordsman groups on a bush path, one in each direction, plus two
		// road archers after 3 seconds.
		case 2:
		{
			SpawnConfig spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.PathReversed = false;
			spawnConfig.EnemyNumber = 3;
			spawnConfig.InitialDelay = 0f;
			SpawnConfig spawnConfig5 = spawnConfig;
			CreateSpawner(spawnConfig5);
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "ArchersBasic";
			spawnConfig.PathType = ECombatPathType.Road;
			spawnConfig.PathReversed = false;
			spawnConfig.EnemyNumber = 2;
			spawnConfig.InitialDelay = 3f;
			SpawnConfig spawnConfig6 = spawnConfig;
			CreateSpawner(spawnConfig6);
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.PathReversed = true;
			spawnConfig.EnemyNumber = 3;
			spawnConfig.InitialDelay = 0f;
			SpawnConfig spawnConfig7 = spawnConfig;
			CreateSpawner(spawnConfig7);
			break;
		}
		// Third wave: three-archer groups on the road in both directions after 3 seconds, and
		// three-swordsman groups in both directions on a bush path at once.
		case 3:
		{
			SpawnConfig spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "ArchersBasic";
			spawnConfig.PathType = ECombatPathType.Road;
			spawnConfig.PathReversed = true;
			spawnConfig.EnemyNumber = 3;
			spawnConfig.InitialDelay = 3f;
			SpawnConfig spawnConfig8 = spawnConfig;
			CreateSpawner(spawnConfig8);
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.PathReversed = false;
			spawnConfig.EnemyNumber = 3;
			spawnConfig.InitialDelay = 0f;
			SpawnConfig spawnConfig9 = spawnConfig;
			CreateSpawner(spawnConfig9);
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "SwordsmenBasic";
			spawnConfig.PathType = ECombatPathType.Bush;
			spawnConfig.PathReversed = true;
			spawnConfig.EnemyNumber = 3;
			spawnConfig.InitialDelay = 0f;
			SpawnConfig spawnConfig10 = spawnConfig;
			CreateSpawner(spawnConfig10);
			spawnConfig = new SpawnConfig();
			spawnConfig.EnemyGroupBaseName = "ArchersBasic";
			spawnConfig.PathType = ECombatPathType.Road;
			spawnConfig.PathReversed = false;
			spawnConfig.EnemyNumber = 3;
			spawnConfig.InitialDelay = 3f;
			SpawnConfig spawnConfig11 = spawnConfig;
			CreateSpawner(spawnConfig11);
			break;
		}
		}
	}
}
