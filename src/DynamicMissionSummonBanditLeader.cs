/*
 * Runs a summon-the-leader fight. Setup places a neutral archery tower at one of three random
 * spots, plus bandit sentries and a patrol. On deployment an intro cutscene pans to the tower and
 * then shows the objective. The first time the tower is damaged, the player groups are revealed
 * and three bush and road spawners start. Destroying the tower stops all spawners, sends two
 * swordsmen along Road1 and starts a short countdown in Update; the countdown deploys a marked
 * elite leader, whose death completes the mission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMissionSummonBanditLeader : KillEnemiesMission
{
	public DynamicMissionSummonBanditLeader()
		: base()
	{
	}

	/// <summary>
	/// The objectives are shown by IntroCutscene instead, after the tower has been pointed out.
	/// </summary>
	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}

	protected override int SetMediumDifficultyNumEnemiesToKill()
	{
		return 100;
	}

	protected override string GetAreaProgress()
	{
		// m_leader stays null until the countdown deploys it, so until then the text asks for the
		// tower.
		if(m_leader != null)
		{
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMY_DESC"), StringLocalisation.Localise("STRING_MISSION_TARGET_ENEMY_LEADER"));
		}
		else
		{
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROYOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_TOWER"));
		}
	}
	
	protected override string GetMissionObjectivesDescription()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMY_DESC"), StringLocalisation.Localise("STRING_MISSION_TARGET_ENEMY_LEADER"));
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		m_camera = m_combatController.CombatCamera;

		// Integer Range excludes 4, so the tower lands on ObjectLarge1, 2 or 3.
		m_towerPathNumber = UnityEngine.Random.Range(1, 4);
		m_tower = DeployEnemy(new EnemyConfig
		            {
			CharID = "ArcheryTower",
			PathName = "ObjectLarge" + m_towerPathNumber,
			Alliance = CombatAlliance.Neutral
		});
		m_tower.CurrentData.AddStatBonus(StatType.Defense, 0.5f);

		m_towerMarker = AddMarker(m_tower, StringLocalisation.Localise("STRING_TARGET_TOWER"), Vector3.zero, ObjectiveType.Tower);

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "BanditSwordsmen",
			PathName = "Patrol1",
			EnemyNumber = 3
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "BanditSwordsmen",
			PathName = "Sentry4",
			EnemyNumber = 2
		});
		
		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "BanditArchers",
			PathName = "Sentry6",
			EnemyNumber = 2
		});
		
		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "BanditSwordsmen",
			PathName = "Sentry8",
			EnemyNumber = 1
		});
		
		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "BanditArchers",
			PathName = "Sentry11",
			EnemyNumber = 2
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "BanditSwordsmen",
			PathName = "Sentry10",
			EnemyNumber = 1
		});
	}
	
	public override void OnEntityDestroyed(CombatEntity entity)
	{
		if(entity == m_tower)
		{
			StopAllSpawners();

			CreateSpawner(new SpawnConfig {
				EnemyGroupName = "BanditSwordsmen2",
				PathName = "Road1",
				EnemyNumber = 2,
				InitialDelay = 4f
			});
			
			// The leader arrives 6 seconds after the tower falls, or 10 on Hard; Update runs the
			// countdown.
			m_timeLeft = TimeSpan.FromSeconds(6);
			if(GetMissionDifficulty() == (int)Difficulty.Hard)
				m_timeLeft = TimeSpan.FromSeconds(10);

			// m_timerStarted is 0 before the tower falls, 1 while counting down and -1 once the
			// leader is deployed, so the leader is deployed only once.
			m_timerStarted = 1;
		}

		if(entity == m_leader)
		{
			TriggerMissionComplete();
		}
	}

	protected virtual void Update()
	{
		// This needs m_tower from OnMissionSetup. The first hit on the tower runs this block once,
		// with 3 enemies per group on Hard and 2 otherwise, and each spawner gives 3 groups with a
		// spawn delay of 15.
		if(m_tower.GetHealthNormalised() < 1f && !m_playerVisible)
		{
			SetAllPlayerGroupsVisible(true);
			m_playerVisible = true;

			int num = 2;
			if(GetMissionDifficulty() == (int)Difficulty.Hard)
				num = 3;

			CreateSpawner(new SpawnConfig {
				EnemyGroupBaseName = "BanditSwordsmenWithArchers",
				PathType = ECombatPathType.Bush,
				EnemyNumber = num,
				InitialDelay = 0,
				SpawnDelay = 15,
				TotalGroupsToSpawn = 3
			});

			CreateSpawner(new SpawnConfig {
				EnemyGroupBaseName = "BanditSwordsmen",
				PathType = ECombatPathType.Bush,
				PathReversed = true,
				EnemyNumber = num,
				InitialDelay = 4,
				SpawnDelay = 15,
				TotalGroupsToSpawn = 3
			});

			CreateSpawner(new SpawnConfig {
				EnemyGroupBaseName = "BanditSwordsmen",
				PathType = ECombatPathType.Road,
				PathReversed = true,
				EnemyNumber = num,
				InitialDelay = 0,
				SpawnDelay = 15,
				TotalGroupsToSpawn = 3
			});
		}

		if(m_timerStarted == 1)
		{
			m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(App.Instance.GameTimer.GetDeltaTime()));
			if(m_timeLeft.TotalSeconds <= 0)
			{
				m_timeLeft = TimeSpan.Zero;
				m_timerStarted = -1;

				m_leader = DeployEnemy(new EnemyConfig {
					CharID = "BanditSwordsmanElite",
					PathName = "Road1"
				});
				m_leader.CurrentData.AddStatBonus(StatType.Defense, 0.5f);
				AddMarker(m_leader, StringLocalisation.Localise("STRING_MISSION_TARGET_MARKER"));
			}
		}
	}

	protected override void OnPlayerDeployed()
	{
		StartCoroutine(IntroCutscene());
	}

	private IEnumerator IntroCutscene()
	{
		// The steps run in order across frames: a wait, a pan to the tower, dialogue naming a
		// living hero, a pan back, the objective, then the HUD is restored and the cutscene stage
		// pushed here is popped.
		m_combatController.PushStage(BattleStage.CUTSCENE);

		App.Instance.GameTimer.Pause(false);
		
		yield return new WaitForSeconds(1.5f);

		m_camera.PointTo(m_tower.transform.position, false, true, 1.5f);

		yield return new WaitForSeconds(1.5f);

		App.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		PlayerHUD.Instance.DisableHUD();

		// Waits for the DisplayText coroutine to finish before the game timer call and the pan
		// back.
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_MISSION_DYNAMIC_SUMMON_BANDIT_LEADER_DIALOGUE"), GetAliveHeroName()));

		App.Instance.GameTimer.Pause(false);

		RemoveMarker(m_towerMarker);

		// The target z is the page's starting limit minus half the camera's vertical size.
		m_camera.PointTo(new Vector3(0, 0, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true, 1.5f);
		
		yield return new WaitForSeconds(1.5f);

		PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription());

		yield return new WaitForSeconds(2f);
		
		PlayerHUD.Instance.EnableHUD();

		m_combatController.PopStage();
	}

	private CombatEntity m_leader;
	private CombatEntity m_tower;
	private bool m_playerVisible = false;
	private int m_towerPathNumber = -1;
	private TreeCamera m_camera;
	private GameObject m_towerMarker;
	protected TimeSpan m_timeLeft;
	protected int m_timerStarted = 0;
}
