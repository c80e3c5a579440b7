/*
 * Runs a kill-quota mission page. OnEntityDestroyed counts each enemy that dies or flees until 25
 * is reached, then stops all spawners, forces enemies to retreat and plays the final cutscene.
 * That cutscene deploys an allied stonemason and waits until OnFinalWaypointReached reports his
 * arrival before showing dialogue and completing the mission. Destroying the archery tower sends a
 * reinforcement group along a reversed road path. The intro cutscene adds a dog spawner and shows
 * the objectives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionDuskGate01 : EmptyMission
{
	private int m_enemiesToKill = 25;

	private int m_enemiesKilled;

	private TreeCamera m_camera;

	private CombatEntity m_stonemason;

	private bool m_stonemasonInPlace;

	private CombatEntity m_tower;

	/// <summary>
	/// Set when the quota is met, before the cutscene starts, so later deaths are neither counted
	/// nor able to restart the ending.
	/// </summary>
	private bool pageEnd;

	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}

	public override bool OverridePanPosition()
	{
		return true;
	}

	public override Vector3 PanCameraToPositionOnTransition()
	{
		// A fixed camera position along Z is used for the page transition.
		return new Vector3(0f, 0f, 1778.733f);
	}

	protected override string GetAreaProgress()
	{
		return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", m_enemiesKilled, m_enemiesToKill);
	}

	protected override string GetMissionObjectivesDescription()
	{
		// Inserts the kill quota into the localised objective text.
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES_DESC"), m_enemiesToKill);
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_camera = m_combatController.CombatCamera;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "BannermanDefenceWithSwordsmen2",
			PathName = "_QPatrol1",
			EnemyNumber = 3
		});
		// Swordsmen and archers repeat every 35 s, with the archers offset by 3 s.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenWithHeavy2",
			PathName = "Bush1v",
			PathReversed = true,
			EnemyNumber = 4,
			InitialDelay = 0f,
			SpawnDelay = 35f,
			TotalGroupsToSpawn = 0
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "ArchersBasic2",
			PathName = "Bush2",
			EnemyNumber = 2,
			InitialDelay = 3f,
			SpawnDelay = 35f,
			TotalGroupsToSpawn = 0
		});
		// Places a campfire as a navmesh obstacle.
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Sentry1",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "ArchersBasic2",
			PathName = "Sentry2",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Sentry3",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic3",
			PathName = "Sentry4",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "AlchemistBasic2",
			PathName = "Sentry9",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic4",
			PathName = "_QSentry1",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic4",
			PathName = "_QSentry2",
			EnemyNumber = 1
		});
		// The tower is stored so that its destruction can trigger reinforcements.
		m_tower = DeployEnemy(new EnemyConfig
		{
			CharID = "ArcheryTowerMedium",
			PathName = "ObjectLarge3"
		});
		DeployEnemy(new EnemyConfig
		{
			CharID = "BombBarrel",
			PathName = "ObjectSmall5"
		});
		DeployEnemy(new EnemyConfig
		{
			CharID = "BombBarrel",
			PathName = "ObjectLarge6"
		});
		DeployEnemy(new EnemyConfig
		{
			CharID = "BombBarrel",
			PathName = "ObjectSmall3"
		});
		DeployEnemy(new EnemyConfig
		{
			CharID = "BombBarrel",
			PathName = "ObjectSmall4"
		});
		DeployEnemy(new EnemyConfig
		{
			CharID = "LootBox",
			PathName = "ObjectSmall6"
		});
	}

	protected override void OnPlayerDeployed()
	{
		StartCoroutine(IntroCutscene());
	}

	private IEnumerator IntroCutscene()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST31_PAGE1_INTRO_01"), GetAliveHeroName()));
		// The dog spawner is only created after the intro line, set to two groups with a 40 s
		// spawn delay.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "AttackDogsWithHandler3",
			PathName = "Bush4",
			EnemyNumber = 4,
			SpawnDelay = 40f,
			TotalGroupsToSpawn = 2
		});
		// The camera pans for 1.5 s to half a screen before the page start, and the wait holds 2 s
		// before showing objectives.
		m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true, 1.5f);
		yield return new WaitForSeconds(2f);
		PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
		yield return new WaitForSeconds(2f);
		m_combatController.PopStage();
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// Fleeing enemies count too, so an enemy that flees counts the same as one killed.
		if (!pageEnd && entity.Alliance == CombatAlliance.Enemy && (!entity.IsAlive || entity.IsFleeing))
		{
			m_enemiesKilled++;
			if (m_enemiesKilled >= m_enemiesToKill)
			{
				pageEnd = true;
				StopAllSpawners();
				m_combatController.ForceAllPlayerEnemiesToRetreat();
				StartCoroutine(FinalCutscene());
			}
		}
		// Brings three reinforcements along a road-type path, reversed, when the tower is
		// destroyed.
		if (entity == m_tower)
		{
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "BannermanDefenceWithSwordsmen2",
				PathType = ECombatPathType.Road,
				PathReversed = true,
				EnemyNumber = 3
			});
		}
	}

	private IEnumerator FinalCutscene()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();
		m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()), false, true, 1.5f);
		yield return new WaitForSeconds(1.5f);
		// The stonemason is deployed only after the camera reaches the page end.
		m_stonemason = DeployEnemy(new EnemyConfig
		{
			CharID = "StonemasonCombat",
			PathName = "_QStonemason",
			Alliance = CombatAlliance.Ally,
			Behaviour = CombatBehaviour.Basic
		});
		m_stonemason.IsRunning = true;
		// The cutscene does not go on, and the stage stays pushed, until the stonemason reaches
		// his final waypoint.
		yield return StartCoroutine(StonemasonInPlace());
		yield return new WaitForSeconds(0.2f);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST31_PAGE1_FINALCUTSCENE_01"), StringLocalisation.Localise("STRING_NAME_STONEMASON"), "ui_portrait_stonemason"));
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST31_PAGE1_FINALCUTSCENE_02"), StringLocalisation.Localise("STRING_NAME_STONEMASON"), "ui_portrait_stonemason"));
		m_combatController.PopStage();
		TriggerMissionComplete();
	}

	private IEnumerator StonemasonInPlace()
	{
		// Polls the arrival flag once per frame.
		while (!m_stonemasonInPlace)
		{
			yield return null;
		}
	}

	public override void OnFinalWaypointReached(CombatEntity entity)
	{
		// Only the stonemason's arrival sets the flag; other entities reaching their final
		// waypoint are ignored.
		if (entity == m_stonemason && !m_stonemasonInPlace)
		{
			m_stonemasonInPlace = true;
		}
	}
}
