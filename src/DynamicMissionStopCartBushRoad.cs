/*
 * Runs a two-stage cart ambush. While a 45-second clock runs from player deployment, the player
 * kills enemy-alliance units at a guarded camp. Either eight kills or the clock running out spawns
 * an armoured bomb cart with its horse and a timed series of escort spawners. In the second stage,
 * destroying the cart completes the mission, while the cart entering the DMStopCart trigger volume
 * fails it. m_missionStage drives every handler: 1 is the camp fight, 2 the cart and 3 the end,
 * where no event handler acts any more.
 */
using System;
using UnityEngine;

public class DynamicMissionStopCartBushRoad : EmptyMission
{
	public DynamicMissionStopCartBushRoad()
		: base()
	{
	}

	protected override string GetAreaProgress()
	{
		if(m_missionStage == 1)
		{
			// Stage 1 shows kills against the target of 8, and on a second line the time until the
			// cart arrives.
			return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", m_enemiesKilled, m_numberOfEnemiesToKill) + "\n" + string.Format(StringLocalisation.Localise("STRING_DYNAMIC_MISSION_PROGRESS_CART_ARRIVES_IN"), TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes));
		}
		else
		{
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROYOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART"));
		}
	}

	protected override string GetMissionObjectivesDescription()
	{
		if(m_missionStage == 1)
		{
			return StringLocalisation.Localise("STRING_MISSION_OBJECTIVE_KILL_ALL_SOLDIERS");
		}
		else
		{
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROYOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART"));
		}
	}

	protected override void OnMissionSetup()
	{
		// The trigger volume is fetched here so that OnEntityEntered can compare its name with the
		// volume the cart enters.
		m_collider = Page.GetTriggerVolume("DMStopCart");

		// 0.75 minutes is 45 seconds; Update only counts it down after OnPlayerDeployed sets
		// m_timerStarted.
		m_timeLeft = TimeSpan.FromMinutes(0.75f);

		base.OnMissionSetup();

		SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire");

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry1",
			EnemyNumber = 1
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Sentry2",
			EnemyNumber = 1
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Sentry3",
			EnemyNumber = 1
		});
		
		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry4",
			EnemyNumber = 1
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "_QuestBarrel1",
			EnemyNumber = 1
		});
		
		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathName = "_QuestBarrel2",
			EnemyNumber = 1
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "_QuestBarrel3",
			EnemyNumber = 1
		});

		// Easy gets the easy archery tower and every other difficulty gets the medium one.
		if(GetMissionDifficulty() == (int)Difficulty.Easy)
		{
			DeployEnemy(new EnemyConfig
			            {
				CharID = "ArcheryTowerEasy",
				PathName = "ObjectLarge2"
			});
		}
		else
		{
			DeployEnemy(new EnemyConfig
			            {
				CharID = "ArcheryTowerMedium",
				PathName = "ObjectLarge2"
			});
		}
	}

	protected override void OnPlayerDeployed()
	{
		m_timerStarted = true;
	}

	private void SpawnCart()
	{
		// Both callers set m_missionStage to 2 before calling, so this shows the destroy-the-cart
		// objective.
		PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription());

		m_cart = DeployEnemy(new EnemyConfig {
			CharID = "BombCart",
			PathName = "DMStopCart1",
			Behaviour = CombatBehaviour.Basic,
			Alliance = CombatAlliance.Enemy
		});
		m_cart.AlwaysVisible = true;

		// The health bonus is five times the cart's current health stat, so a stat of 200 gives a
		// bonus of 1000.
		m_cart.CurrentData.AddStatBonus(StatType.Defense, 0.7f);
		m_cart.CurrentData.AddStatBonus(StatType.Health, m_cart.CurrentData.GetStat(StatType.Health) * 5f);

		m_cartHorse = DeployEnemy(new EnemyConfig {
			CharID = "AnimalHorse",
			PathName = "DMStopCart1",
			Behaviour = CombatBehaviour.Basic,
			Alliance = CombatAlliance.Enemy
		});

		AttachEntity(m_cart, m_cartHorse);
		
		// Escort groups follow at initial delays from 0 up to 75, spread over Road1, Bush2 and
		// Bush3, some of them on reversed paths.
		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathName = "Road1",
			EnemyNumber = 3
		});
		
		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "AlchemistsWithEscort",
			PathName = "Bush2",
			EnemyNumber = 2,
			InitialDelay = 25
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "AlchemistsWithEscort",
			PathName = "Bush2",
			PathReversed = true,
			EnemyNumber = 2,
			InitialDelay = 25
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "SwordsmenBasicWithArchers",
			PathName = "Road1",
			EnemyNumber = 2,
			InitialDelay = 40
		});
		
		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Bush3",
			PathReversed = true,
			EnemyNumber = 2,
			InitialDelay = 60
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "AlchemistsWithEscort",
			PathName = "Bush3",
			EnemyNumber = 2,
			InitialDelay = 60
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Bush3",
			PathReversed = true,
			EnemyNumber = 1,
			InitialDelay = 75
		});

		CreateSpawner(new SpawnConfig {
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Bush3",
			EnemyNumber = 2,
			InitialDelay = 75
		});
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		if(m_missionStage == 1)
		{
			// Any enemy-alliance death counts, and the eighth one moves the mission to stage 2
			// before the clock runs out.
			if(entity.Alliance == CombatAlliance.Enemy)
			{
				m_enemiesKilled++;
				if(m_enemiesKilled >= m_numberOfEnemiesToKill)
				{
					m_missionStage = 2;
					SpawnCart();
				}
			}
		}
		else if(m_missionStage == 2)
		{
			// Setting stage 3 before completing stops later deaths and the trigger volume from
			// acting again.
			if(entity == m_cart)
			{
				m_missionStage = 3;
				TriggerMissionComplete();
			}
		}
	}
	
	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		if(m_missionStage == 2)
		{
			// Only the cart counts here, and only for the DMStopCart volume; other entities and
			// other volumes are ignored.
			if(entity == m_cart && collider == m_collider.name)
			{
				m_missionStage = 3;
				TriggerMissionFailed();
			}
		}
	}

	protected virtual void Update()
	{
		if(m_missionStage == 1 && m_timerStarted)
		{
			if (m_timeLeft.Ticks != 0)
			{
				m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(App.Instance.GameTimer.GetDeltaTime()));
				if(m_timeLeft.TotalSeconds <= 0)
				{
					// The stage changes before SpawnCart so that the objectives it shows are the
					// cart's, and the clock is then clamped to zero.
					m_missionStage = 2;
					SpawnCart();
					m_timeLeft = TimeSpan.Zero;
				}
			}
		}
	}

	private int m_missionStage = 1;
	private int m_numberOfEnemiesToKill = 8;
	private CombatEntity m_cart;
	private CombatEntity m_cartHorse;
	private Collider m_collider;
	private int m_enemiesKilled = 0;
	protected TimeSpan m_timeLeft;
	protected bool m_timerStarted = false;
}
