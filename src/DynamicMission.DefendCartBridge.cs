/*
 * Runs a cart-escort mission in three phases. Setup places a dog patrol and three archery towers
 * whose type follows difficulty, and sets a 30-second countdown. OnPlayerDeployed starts the
 * countdown, and Update lowers it by game delta time. At zero, an allied cart and horse are
 * spawned, joined, given stat bonuses and followed by four enemy waves. The cart reaching its
 * final waypoint completes the mission, and its destruction fails it.
 */
using System;
using UnityEngine;

public class DynamicMissionDefendCartBridge : EmptyMission
{
	private CombatEntity m_cart;

	private CombatEntity m_horse;

	/// <summary>
	/// Stays false until the countdown ends, then switches both objective texts from the countdown
	/// to the defend message.
	/// </summary>
	private bool m_startCart;

	protected TimeSpan m_timer;

	private bool m_timerStarted;

	protected override string GetMissionObjectivesDescription()
	{
		if (!m_startCart)
		{
			// The countdown is passed as TotalMinutes, so 30 seconds left is passed as 0.5.
			return StringLocalisation.Localise("Cart arrives in: ") + TimeString.GetFormatedTimeString(m_timer.TotalMinutes);
		}
		return StringLocalisation.Localise("Defend the Cart");
	}

	protected override string GetAreaProgress()
	{
		if (!m_startCart)
		{
			return StringLocalisation.Localise("Cart arrives in: ") + TimeString.GetFormatedTimeString(m_timer.TotalMinutes);
		}
		return StringLocalisation.Localise("Defend the Cart");
	}

	private string m_enemyDifficulty()
	{
		// Difficulty 1 maps to Easy and 2 to Medium. Any other value, including 0, gives Hard, so
		// difficulty 2 deploys "ArcheryTowerMedium".
		if (GetMissionDifficulty() == 1)
		{
			return "Easy";
		}
		if (GetMissionDifficulty() == 2)
		{
			return "Medium";
		}
		return "Hard";
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AttackDogsWithHandler",
			PathName = "_DM_CartDefenceBridge_Patrol1",
			EnemyNumber = 3
		});
		DeployEnemy(new EnemyConfig
		{
			CharID = "ArcheryTower" + m_enemyDifficulty(),
			PathName = "_DM_CartDefenceBridge_ObjectLarge1"
		});
		DeployEnemy(new EnemyConfig
		{
			CharID = "ArcheryTower" + m_enemyDifficulty(),
			PathName = "_DM_CartDefenceBridge_ObjectLarge2"
		});
		DeployEnemy(new EnemyConfig
		{
			CharID = "ArcheryTower" + m_enemyDifficulty(),
			PathName = "ObjectLarge3"
		});
		m_timer = TimeSpan.FromSeconds(30.0);
	}

	protected override void OnPlayerDeployed()
	{
		base.OnPlayerDeployed();
		m_timerStarted = true;
	}

	private void Update()
	{
		// Nothing happens until OnPlayerDeployed sets m_timerStarted. Once Ticks reaches 0 the
		// countdown stops for good, so SpawnCart runs only once.
		if (m_timerStarted && m_timer.Ticks != 0L)
		{
			m_timer = m_timer.Subtract(TimeSpan.FromSeconds(App.Instance.GameTimer.GetDeltaTime()));
			if (m_timer.TotalSeconds <= 0.0)
			{
				// One frame's delta can overshoot; for example, 0.02 s left minus 0.03 s gives
				// -0.01 s. The timer is therefore clamped to exactly zero, which the Ticks check
				// above relies on.
				m_timer = TimeSpan.Zero;
				m_startCart = true;
				SpawnCart();
			}
		}
	}

	private void SpawnCart()
	{
		// This runs after m_startCart is set, so the HUD receives "Defend the Cart" rather than
		// the countdown.
		PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), m_combatController.CurrentMissionPageIndex, m_combatController.MissionPages);
		m_cart = DeployEnemy(new EnemyConfig
		{
			CharID = "ObstacleCellCart",
			PathName = "_DM_CartDefenceBridge_Cart1",
			PathReversed = true,
			Behaviour = CombatBehaviour.Basic,
			Alliance = CombatAlliance.Ally
		});
		m_horse = DeployEnemy(new EnemyConfig
		{
			CharID = "AnimalHorse",
			PathName = "_DM_CartDefenceBridge_Cart1",
			Behaviour = CombatBehaviour.Basic,
			Alliance = CombatAlliance.Ally,
			PathReversed = true
		});
		AttachEntity(m_cart, m_horse, true);
		m_cart.CurrentData.AddStatBonus(StatType.Defense, 0.5f);
		m_cart.CurrentData.AddStatBonus(StatType.Movement, 1f);
		m_horse.CurrentData.AddStatBonus(StatType.Defense, 1f);
		m_horse.CurrentData.AddStatBonus(StatType.Movement, 1f);
		SetAllPlayerGroupsVisible(true);
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasicWithArchers",
			EnemyNumber = 2,
			PathName = "Bush3v",
			InitialDelay = 10f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			EnemyNumber = 2,
			PathName = "Bush3",
			InitialDelay = 15f,
			PathReversed = true
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavyWithArchers",
			EnemyNumber = 3,
			PathName = "Bush3v",
			InitialDelay = 25f,
			PathReversed = true
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			EnemyNumber = 3,
			PathName = "Bush3",
			InitialDelay = 30f
		});
	}

	public override void OnFinalWaypointReached(CombatEntity entity)
	{
		base.OnFinalWaypointReached(entity);
		// Casting to UnityEngine.Object makes the comparison use Unity's equality. Only the cart
		// finishing its path completes the mission.
		if ((UnityEngine.Object)entity == (UnityEngine.Object)m_cart)
		{
			TriggerMissionComplete();
		}
	}

	public override void OnMissionSuccess()
	{
		base.OnMissionSuccess();
		AttachEntity(m_cart, m_horse, true);
	}

	public override void OnMissionFailed()
	{
		base.OnMissionFailed();
		// Unity's implicit bool is false while m_cart is null or destroyed, which covers a failure
		// that happens before the cart has been spawned.
		if ((bool)m_cart)
		{
			AttachEntity(m_cart, m_horse, true);
		}
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		base.OnEntityDestroyed(entity);
		if ((UnityEngine.Object)entity == (UnityEngine.Object)m_cart)
		{
			TriggerMissionFailed();
		}
	}
}
