/*
 * Runs the gate page: an ObjectCrank is deployed, and each OnEntityUsed call moves a metal gate
 * 0.5% of the way along z toward 5780, with the objective text tracking the percentage. Three
 * rebels fight three weak enemies. The rebels start with a damage penalty that is lifted when a
 * player unit enters a trigger. When all the rebel enemies are dead, Cutscene2 hides the cart,
 * speeds it up and sends it down its last path. Its final waypoint starts Cutscene3, which warps
 * the groups removed from action next to the cart and completes the page. The cart keeps the
 * health saved by the previous page, and losing the cart or Sara fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Noon gate 2
/// </summary>
public class QuestMissionNoonGate02 : EmptyMission
{
	private enum CartStage
	{
		ToPos1 = 0,
		ToPos2,
		Complete,
	}

	private CombatEntity m_gate;

	/// <summary>
	/// Clamped to 0–100 in OnEntityUsed; GetAreaProgress switches text on reaching 100.
	/// </summary>
	private float percentageComplete = 0.0f;
	/// <summary>
	/// Z distance per percent. If the gate starts at z 5600, gate_inc is (5780 − 5600) / 100 = 1.8,
	/// so at 50% the gate sits at 5690.
	/// </summary>
	private float gate_inc = 0.0f;
	private Vector3 gate_start = new Vector3();
	private Vector3 gate_end = new Vector3();

	private CombatEntity m_cellCart;
	private CombatEntity m_cellHorse;
	private CartStage m_cartStage = CartStage.ToPos1;

	/// <summary>
	/// Entries are removed on death; Cutscene2 checks whether any remaining guard has a target.
	/// </summary>
	List<CombatEntity> GateGuards = new List<CombatEntity>();

	private bool m_enemyAttack;

	List<CombatEntity> Rebels = new List<CombatEntity>();
	/// <summary>
	/// Set once, when the first player-controllable entity enters "_QTrigger".
	/// </summary>
	private bool m_rebelsAttack;

	List<CombatEntity> RebelEnemies = new List<CombatEntity>();

	private TreeCamera m_camera;

	private CombatEntity sara;

	private Material m_gateMaterial;
	private Transform m_gateGraphic;

	public override bool ShouldPanCameraOnTransition()
	{
		return false;
	}

	public override bool ShouldShowObjectivesAtStart()
	{
		return false;
	}

	protected override string GetAreaProgress()
	{
		if (percentageComplete < 100.0f)
		{
			// Math.Floor turns 37.5 into "37%", so the shown value only reaches 100 at exact
			// completion.
			return StringLocalisation.Localise("STRING_QUEST27_PAGE2_OBJECTIVE_01") + "\n" + StringLocalisation.Localise("STRING_MISSIONTYPE_PERCENTAGE_DESC") + " " + Math.Floor(percentageComplete) + "%";
		}
		else
		{
			if (m_cartStage == CartStage.ToPos1)
			{
				// Gate open but cart not yet sent: shows the second objective, otherwise the
				// defend-cart text.
				return StringLocalisation.Localise("STRING_QUEST27_PAGE2_OBJECTIVE_02");
			}
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART"));
		}
	}

	protected override string GetMissionObjectivesDescription()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART"));
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		m_camera = m_combatController.CombatCamera;

		m_gate = DeployEnemy(new EnemyConfig() { CharID = "MetalGate", PathName = "_QGate" });
		m_gate.TapDisabled = true;
		// Copied before the gate moves so every step is computed from the fixed start rather than
		// accumulating.
		gate_start = new Vector3(m_gate.transform.position.x, m_gate.transform.position.y, m_gate.transform.position.z);
		gate_end = new Vector3(m_gate.transform.position.x, m_gate.transform.position.y, 5780.0f);
		gate_inc = (gate_end.z - m_gate.transform.position.z) / 100;

		// Only direct children are searched; the "Graphics" child is lowered by 250 on y and its
		// material is cached for Update.
		foreach (Transform child in m_gate.gameObject.transform)
		{
			if (child.name == "Graphics")
			{
				m_gateGraphic = child.transform;
				m_gateGraphic.position = new Vector3(m_gate.transform.position.x, m_gate.transform.position.y - 250, m_gate.transform.position.z);
				m_gateMaterial = m_gateGraphic.renderer.material;
			}
		}

		DeployEnemy(new EnemyConfig() { CharID = "ObjectCrank", PathName = "ObjectSmall2" });

		// The spawner id is not kept, so this swordsman is never referenced again.
		CreateSpawner(new SpawnConfig() { EnemyGroupName = "SwordsmenBasic1", PathName = "_QSentry1", EnemyNumber = 1 });

		GateGuards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QSentry2" }));
		GateGuards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QSentry3" }));
		GateGuards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QSentry4" }));
		GateGuards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QSentry5" }));
		GateGuards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QSentry6" }));
		GateGuards.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanHard", PathName = "_QSentry7" }));

		Rebels.Add(DeployEnemy(new EnemyConfig() { CharID = "RebelRogueHard", PathName = "_QRebel1" }));
		Rebels.Add(DeployEnemy(new EnemyConfig() { CharID = "RebelRogueHard", PathName = "_QRebel2" }));
		Rebels.Add(DeployEnemy(new EnemyConfig() { CharID = "RebelRogueHard", PathName = "_QRebel3" }));
		foreach (CombatEntity rebel in Rebels)
		{
			// Rebels start with +1 defense and −1 damage; the damage penalty is cancelled by the
			// +1 added in OnEntityEntered.
			rebel.CurrentData.AddStatBonus(StatType.Defense, 1);
			rebel.CurrentData.AddStatBonus(StatType.Damage, -1);
		}

		RebelEnemies.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanEasy", PathName = "_QEnemy1" }));
		RebelEnemies.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanEasy", PathName = "_QEnemy2" }));
		RebelEnemies.Add(DeployEnemy(new EnemyConfig() { CharID = "EnemySwordsmanEasy", PathName = "_QEnemy3" }));

		DeployEnemy(new EnemyConfig() { CharID = "HealthBox", PathName = "Campfire" });

		StartCoroutine(IntroCamera());
	}

	private IEnumerator IntroCamera()
	{
		m_camera.PointTo(new Vector3(0, 0, 5366.0f), false, true, 2.0f);

		yield return new WaitForSeconds(2.0f);
	}

	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();

		sara = m_combatController.GetEntity("Sara", CombatEntityType.Human);

		m_cellCart = DeployEnemy(new EnemyConfig() { CharID = "HayCart", PathName = "_QCart1", Alliance = CombatAlliance.Ally, Behaviour = CombatBehaviour.Basic });
		// The horse is deployed with the Ally alliance, like the cart.
		m_cellHorse = DeployEnemy(new EnemyConfig() { CharID = "AnimalHorse", PathName = "_QCart1", Alliance = CombatAlliance.Ally, Behaviour = CombatBehaviour.Basic });
		AttachEntity(m_cellCart, m_cellHorse, true);

		// Restores the health the previous page stored on completion.
		m_cellCart.CurrentData.CurrentHealth = m_combatController.GetGlobalVar("CartHealth");

		// Same +0.5 movement bonus as on the first page; Cutscene2 adds 1.5 more.
		m_cellCart.CurrentData.AddStatBonus(StatType.Movement, 0.5f);

		StartCoroutine(IntroCutscene());
	}

	public override void OnEntityUsed(CombatEntity entity, float seconds)
	{
		if (percentageComplete < 100.0f)
		{
			// Each use adds 0.5, so 200 uses open the gate fully.
			percentageComplete += 0.5f;

			if (percentageComplete >= 100.0f)
			{
				percentageComplete = 100.0f;

				// The gate is now open, remove it from navmesh
				if (m_cartStage == CartStage.ToPos1 || m_cartStage == CartStage.ToPos2)
				{
					// Both carving and the obstacle component are turned off so units can path
					// through the open gate.
					m_gate.gameObject.GetComponent<NavMeshObstacle>().carving = false;
					m_gate.gameObject.GetComponent<NavMeshObstacle>().enabled = false;
				}
			}

			// After the clamp, 100 × gate_inc lands exactly on gate_end.z.
			m_gate.transform.position = new Vector3(gate_start.x, gate_start.y, gate_start.z + (percentageComplete * gate_inc));
		}
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		base.OnEntityEntered(entity, collider);

		if (entity.IsPlayerControllable && collider == "_QTrigger" && !m_rebelsAttack)
		{
			m_rebelsAttack = true;
			foreach (CombatEntity rebel in Rebels)
			{
				// Gives back the damage removed at setup, once per rebel.
				rebel.CurrentData.AddStatBonus(StatType.Damage, 1);
			}
		}
	}

	public override void OnFinalWaypointReached(CombatEntity entity)
	{
		// Only the cart's arrival at the end of "_QCart3", which Cutscene2 assigned, ends the
		// page.
		if (entity == m_cellCart && m_cartStage == CartStage.ToPos2)
		{
			StartCoroutine(Cutscene3());
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		if (GateGuards.Contains(entity))
		{
			GateGuards.Remove(entity);
		}

		if (RebelEnemies.Contains(entity))
		{
			RebelEnemies.Remove(entity);
		}

		// Checked on every death, so it fires when the last of the three rebel enemies dies; the
		// flag keeps it to once.
		if (RebelEnemies.Count == 0 && !m_enemyAttack)
		{
			m_enemyAttack = true;
			StartCoroutine(Cutscene2());
		}

		// Entity killed, fail level
		if (entity == m_cellCart || entity == sara)
		{
			TriggerMissionFailed();
		}
	}

	private void SetAllEnemysVisible(bool visible)
	{
		// Sets AlwaysVisible on each active enemy-alliance entity.
		List<CombatEntity> sEnemies = m_combatController.GetActiveEntities(CombatAlliance.Enemy);
		foreach (CombatEntity sol in sEnemies)
		{
			sol.AlwaysVisible = visible;
		}
	}

	protected virtual void Update()
	{
		// Assumes setup found a "Graphics" child; otherwise m_gateGraphic is null here every
		// frame.
		m_gateGraphic.renderer.material = m_gateMaterial;
	}

	private IEnumerator IntroCutscene()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);

		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();

		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST27_PAGE2_INTRO_01"), "Sara"));

		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		// Pans to just past the page's far end, then back to just before its start.
		m_camera.PointTo(new Vector3(0, 0, m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()), false, true, 1.0f);
		yield return new WaitForSeconds(1.0f);

		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST27_PAGE2_INTRO_02"), "Sara"));

		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		m_camera.PointTo(new Vector3(0, 0, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true, 2.5f);
		yield return new WaitForSeconds(2.5f);

		PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);

		yield return new WaitForSeconds(2.0f);

		m_combatController.PopStage();
	}

	private IEnumerator Cutscene2()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);

		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();

		yield return new WaitForSeconds(0.5f);

		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST27_PAGE2_CUTSCENE1_01"), StringLocalisation.Localise("STRING_REBEL"), "ui_portrait_rebelA"));

		MonoSingleton<App>.Instance.GameTimer.Pause(false);

		// If any guard already has a target, the rebels keep their current behaviour instead of
		// running off.
		bool guardsIdle = true;
		foreach (CombatEntity sol in GateGuards)
		{
			if (sol.CurrentTarget != null)
			{
				guardsIdle = false;
			}
		}

		if (guardsIdle)
		{
			foreach (CombatEntity rebel in Rebels)
			{
				rebel.Behaviour = CombatBehaviour.Basic;
				// Idle guards let the rebels switch to Basic behaviour and run along
				// "_QVillager3".
				rebel.GoAndFollowPath(Page.GetPathByName("_QVillager3"), false, true);
				rebel.IsRunning = true;
			}
		}

		m_cellCart.GoAndFollowPath(Page.GetPathByName("_QCart3"), false, true);
		m_cartStage = CartStage.ToPos2;

		// The cart is hidden and sped up, on top of the earlier 0.5 bonus, for its last run.
		m_cellCart.IsInvisible = true;
		m_cellCart.CurrentData.AddStatBonus(StatType.Movement, 1.5f);

		m_combatController.PopStage();
	}

	private IEnumerator Cutscene3()
	{
		// Every HUD slot is re-enabled. Only groups still flagged RemovedFromAction are warped, to
		// random points within ±5 on x and z of the cart, and unhidden.
		for (int i = 0; i < CombatController.GetInstance().GetPlayerGroups().Count; ++i)
		{
			PlayerHUD.Instance.EnableHero(i);

			var group = CombatController.GetInstance().GetPlayerGroups()[i];

			if (group.RemovedFromAction)
			{
				group.RemovedFromAction = false;
				for (int j = 0; j < group.GetMembers().Count; ++j)
				{
					var e = group.GetMembers()[j];
					e.MovementController.Warp(new Vector3(m_cellCart.transform.position.x + FGRandom.GetRandomFloat(-5.0f, 5.0f), m_cellCart.transform.position.y, m_cellCart.transform.position.z + FGRandom.GetRandomFloat(-5.0f, 5.0f)));
				}

				group.GetLeader().UnHideGroup();

				// One two-second pause per returned group, so completion waits longer the more
				// groups come back.
				yield return new WaitForSeconds(2.0f);
			}
		}

		TriggerMissionComplete();
    }
}
