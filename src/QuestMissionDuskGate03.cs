/*
 * Runs one page of a quest mission in two phases, and the `explodeCart` flag switches between
 * them. In the first phase, the player escorts an allied bomb cart along `_QCart1` while timed
 * enemy waves attack. When the cart reaches its final waypoint, or the down key is pressed,
 * `ExplodeCutscene` makes the wave enemies flee, pulls the player groups back, runs a countdown
 * and then destroys the cart and both walls. It then wakes the enemies deployed at setup and
 * starts the final waves. Destroying the chest completes the mission, and losing the cart during
 * the escort fails it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMissionDuskGate03 : EmptyMission
{
	private TreeCamera m_camera;

	private CombatEntity m_wall01;

	private CombatEntity m_wall02;

	private CombatEntity m_cart;

	private CombatEntity m_chest;

	/// <summary>
	/// False during the escort phase and set to true exactly once, when the explosion starts. It
	/// keeps `ExplodeCutscene` from starting twice, switches the objective texts to the chest, and
	/// stops the cart's own destruction from failing the mission.
	/// </summary>
	private bool explodeCart;

	/// <summary>
	/// Read by `Update`, which shows and decrements the timer only while this is true.
	/// `ExplodeCutscene` sets it, and `Update` clears it when the timer reaches zero.
	/// </summary>
	public bool m_EnableCountDown;

	/// <summary>
	/// Chosen again for each player group in `ExplodeCutscene`. A group whose leader is none of
	/// heroes 0 to 2 reuses whatever path was last assigned.
	/// </summary>
	private CombatPath m_retreatPath;

	/// <summary>
	/// There are no yields between enabling the countdown and the `WaitForSeconds` call in
	/// `ExplodeCutscene`, so that wait still reads the initial 5 seconds.
	/// </summary>
	private float m_countdownTimer = 5f;

	private CombatPath m_cartPath;

	private CombatEntity m_rebel01;

	/// <summary>
	/// These entities are deployed at setup with sight switched off and only reactivated after the
	/// walls fall. `ForceWaveEnemiesToRetreat` also skips them.
	/// </summary>
	private List<CombatEntity> TopEnemies = new List<CombatEntity>();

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
		// Depends on `OnMissionSetup` having already assigned `m_wall01`.
		return m_wall01.transform.position;
	}

	protected override string GetAreaProgress()
	{
		if (!explodeCart)
		{
			// Example of the distance shown: the cart 500 units from the end of `_QCart1` displays
			// 42m, as traced in `GetDistanceLeft`.
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART")) + "\n" + StringLocalisation.Localise("STRING_MISSIONTYPE_DISTANCE_REMAINING") + " : " + GetDistanceLeft(m_cartPath, m_cart) + "m";
		}
		return StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROY") + " " + StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CHEST_NAME");
	}

	protected override string GetMissionObjectivesDescription()
	{
		if (!explodeCart)
		{
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART"));
		}
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROYOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_WOODEN_CHEST_NAME"));
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_camera = m_combatController.CombatCamera;
		m_wall01 = DeployEnemy(new EnemyConfig
		{
			CharID = "ObstacleWall",
			PathName = "_QWall01",
			Alliance = CombatAlliance.Ally,
			Behaviour = CombatBehaviour.Basic
		});
		m_wall01.IsInvisible = true;
		m_wall02 = DeployEnemy(new EnemyConfig
		{
			CharID = "ObstacleWall",
			PathName = "_QWall02",
			Alliance = CombatAlliance.Ally,
			Behaviour = CombatBehaviour.Basic
		});
		m_wall02.IsInvisible = true;
		// Moves each child named Graphics 250 units down on y and keeps its x and z. The wall
		// entity itself stays where its path placed it.
		foreach (Transform item in m_wall01.gameObject.transform)
		{
			if (item.name == "Graphics")
			{
				item.position = new Vector3(item.transform.position.x, item.transform.position.y - 250f, item.transform.position.z);
			}
		}
		foreach (Transform item2 in m_wall02.gameObject.transform)
		{
			if (item2.name == "Graphics")
			{
				item2.position = new Vector3(item2.transform.position.x, item2.transform.position.y - 250f, item2.transform.position.z);
			}
		}
		m_chest = DeployEnemy(new EnemyConfig
		{
			CharID = "WoodChest3",
			PathName = "ObjectSmall1"
		});
		// Kept so the progress text can measure the cart's remaining distance to the second node
		// of this path.
		m_cartPath = m_currentPage.GetPathByName("_QCart1");
		CombatPath pathByName = m_currentPage.GetPathByName("PlayerEntry1");
		// Overwrites the first two nodes of each of the three entry paths with fixed coordinates.
		pathByName.nodes[0].pos = new Vector3(-195.9288f, 0f, 6844.419f);
		pathByName.nodes[1].pos = new Vector3(-211.895f, 0f, 7237.11f);
		CombatPath pathByName2 = m_currentPage.GetPathByName("PlayerEntry2");
		pathByName2.nodes[0].pos = new Vector3(160.0983f, 0f, 6842.921f);
		pathByName2.nodes[1].pos = new Vector3(179.1106f, 0f, 7248.635f);
		CombatPath pathByName3 = m_currentPage.GetPathByName("PlayerEntry3");
		pathByName3.nodes[0].pos = new Vector3(261.8134f, 0f, 6847.49f);
		pathByName3.nodes[1].pos = new Vector3(336.8481f, 0f, 7245.657f);
		TopEnemies.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "EnemySwordsmanMedium",
			PathName = "Sentry6"
		}));
		TopEnemies.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "HeavySwordsmanMedium",
			PathName = "Sentry5"
		}));
		TopEnemies.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "EnemySwordsmanMedium",
			PathName = "Sentry7"
		}));
		TopEnemies.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "ArcheryTowerEasy",
			PathName = "ObjectLarge1"
		}));
		TopEnemies.Add(DeployEnemy(new EnemyConfig
		{
			CharID = "LootBox",
			PathName = "ObjectSmall2"
		}));
		// Blinded here so these enemies do not engage the players during the escort phase.
		foreach (CombatEntity topEnemy in TopEnemies)
		{
			topEnemy.ActivateSight(false);
		}
		// The health box is deployed only when `TurkInMission` returns false.
		if (!TurkInMission())
		{
			DeployEnemy(new EnemyConfig
			{
				CharID = "HealthBox",
				PathName = "ObjectSmall5"
			});
		}
		StartCoroutine(IntroCamera());
	}

	private IEnumerator IntroCamera()
	{
		// Moves the camera over 2.5 seconds to a point offset by half the camera's vertical size
		// beyond the page's end limit.
		m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZEnd + m_camera.GetVerticalHalfSize()), false, true, 2.5f);
		yield return new WaitForSeconds(2.5f);
	}

	protected override void OnPlayerDeployed()
	{
		m_cart = DeployEnemy(new EnemyConfig
		{
			CharID = "BombCart",
			PathName = "_QCart1",
			Alliance = CombatAlliance.Ally,
			Behaviour = CombatBehaviour.Basic
		});
		m_rebel01 = DeployEnemy(new EnemyConfig
		{
			CharID = "RebelSwordsmanMedium",
			PathName = "_QCart1",
			Alliance = CombatAlliance.Ally,
			Behaviour = CombatBehaviour.Basic
		});
		// The rebel stays attached to the cart until the cart is destroyed or the explosion
		// begins, and both paths call `DetachEntity`.
		AttachEntity(m_cart, m_rebel01, false);
		m_cart.AlwaysVisible = true;
		StartCoroutine(IntroCutscene());
	}

	private IEnumerator IntroCutscene()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();
		// The game timer stays paused while the intro text is displayed and is resumed once the
		// text coroutine finishes.
		MonoSingleton<App>.Instance.GameTimer.Pause(true);
		PlayerHUD.Instance.OnGamePause(false);
		yield return StartCoroutine(DisplayText(StringLocalisation.Localise("STRING_QUEST31_PAGE3_INTRO_01"), GetAliveHeroName()));
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		// Pans toward the opposite end from `IntroCamera`: the begin limit minus half the vertical
		// size.
		m_camera.PointTo(new Vector3(0f, 0f, m_currentPage.LimitZBegin - m_camera.GetVerticalHalfSize()), false, true, 1.5f);
		yield return new WaitForSeconds(2f);
		PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
		yield return new WaitForSeconds(2f);
		// The cutscene stage is popped before the waves start, and the cart is slowed by 0.4
		// movement only after that.
		m_combatController.PopStage();
		SpawnEnemyWaves();
		m_cart.CurrentData.AddStatBonus(StatType.Movement, -0.4f);
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		// The chest is checked in both phases, so destroying it at any time completes the mission.
		if (entity == m_chest)
		{
			TriggerMissionComplete();
		}
		// Losing the cart counts as failure only before `explodeCart` is set. This keeps the
		// deliberate destruction in `ExplodeCutscene` from failing the mission.
		if (entity == m_cart && !explodeCart)
		{
			m_cart.DetachEntity();
			m_rebel01.PushOnDefaultOrSwapState(CombatState.Fleeing);
			TriggerMissionFailed();
		}
	}

	public override void OnFinalWaypointReached(CombatEntity entity)
	{
		// Setting the flag before starting the coroutine means a second call, or the key check in
		// `Update`, cannot start another explosion.
		if (entity == m_cart && !explodeCart)
		{
			explodeCart = true;
			StartCoroutine(ExplodeCutscene());
		}
	}

	private IEnumerator ExplodeCutscene()
	{
		m_combatController.PushStage(BattleStage.CUTSCENE);
		MonoSingleton<App>.Instance.GameTimer.Pause(false);
		PlayerHUD.Instance.DisableHUD();
		// Spawners are stopped first, so no new wave enemies appear while the existing ones are
		// sent fleeing.
		StopAllSpawners();
		ForceWaveEnemiesToRetreat();
		m_camera.PointTo(m_wall01.transform.position, false, true, 1f);
		yield return new WaitForSeconds(1.5f);
		m_EnableCountDown = true;
		m_cart.DetachEntity();
		m_rebel01.GoAndFollowPath(Page.GetPathByName("_QPlayerRetreat02"), false, true);
		m_rebel01.IsRunning = true;
		List<CombatGroup> list = CombatController.GetInstance().GetPlayerGroups();
		for (int i = 0; i < list.Count; i++)
		{
			CombatGroup combatGroup = list[i];
			// Heroes 0, 1 and 2 map to retreat paths 01, 02 and 03 respectively.
			if (combatGroup.GetLeader() == CombatController.GetInstance().GetHero(0))
			{
				m_retreatPath = Page.GetPathByName("_QPlayerRetreat01");
			}
			else if (combatGroup.GetLeader() == CombatController.GetInstance().GetHero(1))
			{
				m_retreatPath = Page.GetPathByName("_QPlayerRetreat02");
			}
			else if (combatGroup.GetLeader() == CombatController.GetInstance().GetHero(2))
			{
				m_retreatPath = Page.GetPathByName("_QPlayerRetreat03");
			}
			List<CombatEntity> members = combatGroup.GetMembers();
			for (int j = 0; j < members.Count; j++)
			{
				CombatEntity combatEntity = members[j];
				// Only members whose z lies beyond the z of the path's second node are sent back
				// along it.
				if (combatEntity.transform.position.z > m_retreatPath.nodes[1].pos.z)
				{
					combatEntity.GoAndFollowPath(m_retreatPath, false, false);
				}
			}
		}
		yield return new WaitForSeconds(m_countdownTimer);
		m_wall01.Controller.ShowHealthBar(false, false);
		m_cart.Controller.ShowHealthBar(false, false);
		// Damage of twice the maximum health is enough to destroy the cart from full health.
		// Because `explodeCart` is already true, this does not trigger the failure branch.
		m_cart.InflictDamage(m_cart.CurrentData.MaxHealth * 2, m_cart, false);
		m_cart = null;
		yield return new WaitForSeconds(0.1f);
		// Three explosion effects go off 0.1 seconds apart, each at the first node of its own
		// marker path.
		Vector3 pos = Page.GetPathByName("_QExplosion01").nodes[0].pos;
		CombatController.GetInstance().CreateEffect("sfx_part_explode", pos, null, false, 1f);
		yield return new WaitForSeconds(0.1f);
		pos = Page.GetPathByName("_QExplosion02").nodes[0].pos;
		CombatController.GetInstance().CreateEffect("sfx_part_explode", pos, null, false, 1f);
		yield return new WaitForSeconds(0.1f);
		pos = Page.GetPathByName("_QExplosion03").nodes[0].pos;
		CombatController.GetInstance().CreateEffect("sfx_part_explode", pos, null, false, 1f);
		// The walls are given the same double-maximum-health damage once the last effect has been
		// created.
		m_wall01.InflictDamage(m_wall01.CurrentData.MaxHealth * 2, m_cart, false);
		m_wall01.Controller.ShowHealthBar(false, false);
		m_wall02.InflictDamage(m_wall02.CurrentData.MaxHealth * 2, m_cart, false);
		m_wall02.Controller.ShowHealthBar(false, false);
		yield return new WaitForSeconds(1f);
		foreach (CombatEntity topEnemy in TopEnemies)
		{
			topEnemy.ActivateSight(true);
		}
		// Called both here and after the final waves start.
		SetAllPlayerGroupsVisible(true);
		PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
		yield return new WaitForSeconds(2f);
		m_combatController.PopStage();
		SpawnFinalEnemyWaves();
		SetAllPlayerGroupsVisible(true);
	}

	protected virtual void Update()
	{
		if (m_EnableCountDown && m_countdownTimer > 0f)
		{
			// Subtracting `Min(timer, delta)` never takes the timer below zero. For example, a
			// timer of 0.01 with a delta of 0.016 lands exactly on 0 and ends the countdown.
			m_countdownTimer -= Mathf.Min(m_countdownTimer, MonoSingleton<App>.Instance.GameTimer.GetDeltaTime());
			PlayerHUD.Instance.DisplayTimer(m_countdownTimer);
			if (m_countdownTimer <= 0f)
			{
				PlayerHUD.Instance.RemoveTimer();
				m_EnableCountDown = false;
			}
		}
		// Pressing the down key starts the same explosion sequence as the cart reaching its final
		// waypoint, guarded by the same flag.
		if (!explodeCart && Input.GetKeyUp("down"))
		{
			explodeCart = true;
			StartCoroutine(ExplodeCutscene());
		}
	}

	/// <summary>
	/// Returns whole tens of units to the second node of the path, minus 8, clamped at 0, and
	/// returns 0 for a null entity. For example, 500 units gives 50 - 8 = 42, while 85 units gives
	/// 8 (truncated) - 8 = 0.
	/// </summary>
	private int GetDistanceLeft(CombatPath path, CombatEntity entity)
	{
		if (entity != null)
		{
			Vector3 to = new Vector3(path.nodes[1].pos.x, path.nodes[1].pos.y, path.nodes[1].pos.z);
			float sqrDistanceBetween = CombatEntity.GetSqrDistanceBetween(entity.transform.position, to);
			int num = (int)(Mathf.Sqrt(sqrDistanceBetween) / 10f) - 8;
			return (num <= 0) ? 0 : num;
		}
		return 0;
	}

	/// <summary>
	/// Every living enemy-alliance entity not listed in `TopEnemies` is pushed into the fleeing
	/// state.
	/// </summary>
	public void ForceWaveEnemiesToRetreat()
	{
		List<CombatEntity> activeEntities = m_combatController.GetActiveEntities(CombatAlliance.Enemy);
		foreach (CombatEntity item in activeEntities)
		{
			if (!TopEnemies.Contains(item) && item.IsAlive)
			{
				item.PushOnDefaultOrSwapState(CombatState.Fleeing);
			}
		}
	}

	/// <summary>
	/// `num` accumulates the initial delays, so each spawner starts relative to the beginning of
	/// the first wave. The twelve spawners start at 0 (two on Bush3), 11, 19, 25, 31, 37, 43, 49,
	/// 57 (two on Bush4) and 63 seconds.
	/// </summary>
	private void SpawnEnemyWaves()
	{
		float num = 0f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Bush3",
			PathReversed = false,
			EnemyNumber = 2,
			Behaviour = CombatBehaviour.FocusedAggressive,
			InitialDelay = num
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Bush3",
			PathReversed = true,
			EnemyNumber = 2,
			Behaviour = CombatBehaviour.FocusedAggressive,
			InitialDelay = num
		});
		num += 11f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "BannermanDefenceWithSwordsmen2",
			PathName = "Bush4",
			PathReversed = true,
			EnemyNumber = 2,
			Behaviour = CombatBehaviour.FocusedAggressive,
			InitialDelay = num
		});
		num += 8f;
		// This spawner and the Road3 one do not set `Behaviour` and keep the default from
		// `SpawnConfig`.
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "AttackDogsWithHandler2",
			PathName = "Bush5",
			PathReversed = false,
			EnemyNumber = 3,
			InitialDelay = num
		});
		num += 6f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Bush5",
			PathReversed = true,
			EnemyNumber = 2,
			Behaviour = CombatBehaviour.FocusedAggressive,
			InitialDelay = num
		});
		num += 6f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenWithHeavy2",
			PathName = "Bush3",
			PathReversed = true,
			EnemyNumber = 3,
			Behaviour = CombatBehaviour.FocusedAggressive,
			InitialDelay = num
		});
		num += 6f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "BannermanDefenceWithSwordsmen2",
			PathName = "Bush3",
			PathReversed = false,
			EnemyNumber = 3,
			Behaviour = CombatBehaviour.FocusedAggressive,
			InitialDelay = num
		});
		num += 6f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenWithLeader2",
			PathName = "Road3",
			PathReversed = true,
			EnemyNumber = 3,
			InitialDelay = num
		});
		num += 6f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "HeavySwordsmenBasic2",
			PathName = "Bush5",
			PathReversed = true,
			EnemyNumber = 2,
			Behaviour = CombatBehaviour.FocusedAggressive,
			InitialDelay = num
		});
		num += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Bush4",
			PathReversed = false,
			EnemyNumber = 2,
			Behaviour = CombatBehaviour.FocusedAggressive,
			InitialDelay = num
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Bush4",
			PathReversed = true,
			EnemyNumber = 2,
			Behaviour = CombatBehaviour.FocusedAggressive,
			InitialDelay = num
		});
		num += 6f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "BannermanDefenceWithSwordsmen2",
			PathName = "Road2",
			PathReversed = true,
			EnemyNumber = 3,
			Behaviour = CombatBehaviour.FocusedAggressive,
			InitialDelay = num
		});
	}

	/// <summary>
	/// These six spawners start after the walls fall, at 0, 8 (Bush1 and Bush2), 16, 24 and 30
	/// seconds. None of them sets `Behaviour`.
	/// </summary>
	private void SpawnFinalEnemyWaves()
	{
		float num = 0f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Road1",
			PathReversed = false,
			EnemyNumber = 2,
			InitialDelay = num
		});
		num += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "SwordsmenBasic2",
			PathName = "Bush1",
			PathReversed = false,
			EnemyNumber = 2,
			InitialDelay = num
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "BannermanDefenceWithSwordsmen2",
			PathName = "Bush2",
			PathReversed = true,
			EnemyNumber = 2,
			InitialDelay = num
		});
		num += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "AlchemistBasic2",
			PathName = "Road3",
			PathReversed = false,
			EnemyNumber = 1,
			InitialDelay = num
		});
		num += 8f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "ArchersBasic2",
			PathName = "Bush1",
			PathReversed = true,
			EnemyNumber = 2,
			InitialDelay = num
		});
		num += 6f;
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupName = "HeavySwordsmenBasic2",
			PathName = "Bush2",
			PathReversed = false,
			EnemyNumber = 2,
			InitialDelay = num
		});
	}
}
