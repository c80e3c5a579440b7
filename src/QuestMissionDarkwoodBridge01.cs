/*
 * Runs a bridge mission that completes when one unit enters the Top collider. Setup places an
 * immobile alchemist hero, four bomb barrels, sentries, crates and a campfire obstacle.
 * OnEntityEntered advances alchemistState from 1 to 3. The first trigger makes the alchemist fire
 * at the grenade target; the second lets him retreat and brings three running reinforcements.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionDarkwoodBridge01 : ReachWaypointMission
{
	private CombatEntity alchemistHero;

	/// <summary>
	/// 1 means waiting, 2 means after the bomb trigger and 3 means after the retreat; only player
	/// allies advance it, and it only moves forward.
	/// </summary>
	private int alchemistState = 1;

	private List<CombatEntity> barrel = new List<CombatEntity>();

	private int barrelsDestroyed;

	private int enemyLevel = -1;

	private CombatPath firePoints;

	private TreeCamera m_camera;

	protected override void OnDestroy()
	{
		alchemistHero = null;
		firePoints = null;
		// References are released and the barrel list is cleared before the base teardown.
		barrel.Clear();
		base.OnDestroy();
	}

	protected override bool CompleteWhenOneEnters()
	{
		return true;
	}

	protected override string NameOfCollider()
	{
		return "Top";
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		// Every enemy deployed below uses this mission enemy level.
		enemyLevel = GetMission().GetEnemyLevel();
		m_camera = m_combatController.CombatCamera;
		firePoints = m_currentPage.GetPathByName("QuestGrenadeTarget1");
		alchemistHero = DeployEnemy("EnemyAlchemistHero", "QuestAlchemist1", pathReversed: false, enemyLevel);
		alchemistHero.AllowMovement(allowMovement: false);
		// Barrels go on paths QuestBarrel1 to QuestBarrel4 and are kept in barrel, so
		// OnEntityDestroyed can count them.
		for (int i = 1; i <= 4; i++)
		{
			barrel.Add(DeployEnemy("BombBarrel", "QuestBarrel" + i, pathReversed: false, enemyLevel));
		}
		SpawnUnit("ArchersBasic3", 1, "Sentry1");
		SpawnUnit("SwordsmenBasic3", 1, "Sentry2");
		SpawnUnit("SwordsmenBasic3", 1, "Sentry3");
		SpawnUnit("ArchersBasic3", 1, "Sentry4");
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "Deer",
			EnemyLevel = 1,
			PathType = ECombatPathType.Bush,
			InitialDelay = 10f
		});
		DeployEnemy("LootBox", "QuestCrate1", pathReversed: false, enemyLevel);
		DeployEnemy("HealthBox", "QuestCrate2", pathReversed: false, enemyLevel);
		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		if (barrel.Contains(entity))
		{
			barrelsDestroyed++;
		}
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);
		if (!entity.IsPlayerAlly)
		{
			return;
		}
		if (alchemistState == 1)
		{
			if (collider == "QuestBombTrigger1")
			{
				// The alchemist fires at the QuestGrenadeTarget1 path; the state then moves to 2,
				// so this trigger fires once.
				alchemistHero.Push(CombatState.FireAtPoint, new CombatStateFireAtPointParams(firePoints));
				alchemistState = 2;
			}
		}
		else if (alchemistState == 2 && collider == "QuestAlchemistFlee")
		{
			alchemistState = 3;
			alchemistHero.AllowMovement(allowMovement: true);
			// Movement is re-enabled before the forced retreat along QuestAlchemistRetreat1.
			alchemistHero.GoAndFollowPath(Page.GetPathByName("QuestAlchemistRetreat1"), reversed: false, forced: true);
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupName = "SwordsmenWithHeavy4",
				PathName = "QuestReinforcements1",
				IsRunning = true,
				EnemyNumber = 3
			});
		}
	}

	protected override void OnPlayerDeployed()
	{
		StartCoroutine(IntroCutscene());
	}

	private IEnumerator IntroCutscene()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		// The timer runs during the 1.5 second pan to the alchemist and is paused only while
		// Turk's line shows.
		MonoSingleton<App>.Instance.GameTimer.Pause(pause: false);
		yield return new WaitForSeconds(1.5f);
		m_camera.PointTo(alchemistHero.transform.position, lockToTarget: false, limit: true, 1.5f);
		yield return new WaitForSeconds(1.5f);
		MonoSingleton<App>.Instance.GameTimer.Pause(pause: true);
		PlayerHUD.Instance.OnGamePause(pause: false);
		PlayerHUD.Instance.DisableHUD();
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST8_INTRO1_TURK"), "Turk"));
		MonoSingleton<App>.Instance.GameTimer.Pause(pause: false);
		// The camera aims at z equal to LimitZBegin minus half its vertical size: for example, 40
		// - 8 gives 32.
		m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), lockToTarget: false, limit: true, 1.5f);
		yield return new WaitForSeconds(1.5f);
		PlayerHUD.Instance.EnableHUD();
		m_combatController.PopStage();
	}
}
