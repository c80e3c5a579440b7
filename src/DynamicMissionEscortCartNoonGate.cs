/// <summary>
/// Runs a mission in two phases: the player first breaks a village gate, then the allied cart,
/// waiting at its spawn point, follows the escort path to the trigger volume. m_progress records
/// the phase: 0 before the gate is hurt, 1 after Update sees its health drop, 2 once it is
/// destroyed and 3 when the cart arrives. The first damage to the gate reveals all player groups
/// and releases a wave. Destroying the gate hides those groups again, starts the cart, refreshes
/// the HUD objectives and schedules nine timed spawners. Losing the cart fails the mission.
/// </summary>
public class DynamicMissionEscortCartNoonGate : EmptyMission
{
	private CombatEntity m_gate;
	private CombatEntity m_cart;
	private CombatEntity m_cartHorse;
	private UnityEngine.Collider m_collider;
	private int m_progress;

	private int GetDistanceLeft()
	{
		float c = 0f;
		if (!m_collider.bounds.Contains(m_cart.transform.position))
		{
			UnityEngine.Vector3 b = m_collider.ClosestPointOnBounds(m_cart.transform.position);
			c = CombatEntity.GetSqrDistanceBetween(m_cart.transform.position, b);
		}
		// A raw gap of 65 units shows as 6m, because the root is divided by 10 and truncated.
		return (int)(UnityEngine.Mathf.Sqrt(c) / 10f);
	}

	protected override string GetAreaProgress()
	{
		// During phases 0 and 1 the readout names the gate objective with no distance, because the
		// cart has not been sent along its path yet.
		if (m_progress < 2)
		{
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROYOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_GATE_NAME"));
		}
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART")) + ": " + GetDistanceLeft() + "m";
	}

	protected override string GetMissionObjectivesDescription()
	{
		if (m_progress < 2)
		{
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DESTROYOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_GATE_NAME"));
		}
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART"));
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_collider = Page.GetTriggerVolume("DMEscortCart");
		m_gate = DeployEnemy(new EnemyConfig
		{
			CharID = "VillageGate",
			PathName = "_QGate"
		});
		// The gate gets +0.5 defense, and the cart deployed next gets +0.75.
		m_gate.CurrentData.AddStatBonus(StatType.Defense, 0.5f);
		// The cart is placed on DMEscortCartSpawn rather than the escort path. It is only sent
		// down DMEscortCart1 once the gate is destroyed.
		m_cart = DeployEnemy(new EnemyConfig
		{
			CharID = "HayCart",
			PathName = "DMEscortCartSpawn",
			Behaviour = CombatBehaviour.Basic,
			Alliance = CombatAlliance.Ally
		});
		m_cart.CurrentData.AddStatBonus(StatType.Defense, 0.75f);
		m_cartHorse = DeployEnemy(new EnemyConfig
		{
			CharID = "AnimalHorse",
			PathName = "DMEscortCartSpawn",
			Behaviour = CombatBehaviour.Basic,
			Alliance = CombatAlliance.Ally
		});
		AttachEntity(m_cart, m_cartHorse, true);
		DeployEnemy(new EnemyConfig
		{
			CharID = "EnemyAlchemistHard",
			PathName = "DMEscortCartSentry1"
		}).AllowSeeThroughObstacles(true);
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathName = "DMEscortCartSentry3",
			EnemyNumber = 2
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersWithLeader",
			PathName = "Sentry8",
			EnemyNumber = GetMissionDifficulty()
		});
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		if (entity == m_gate)
		{
			// Setting m_progress to 2 before the HUD call makes GetMissionObjectivesDescription
			// return the defend-cart text. It also makes GetAreaProgress start showing distance.
			m_progress = 2;
			m_cart.AlwaysVisible = true;
			m_cart.GoAndFollowPath(Page.GetPathByName("DMEscortCart1"), false, true);
			// Undoes the SetAllPlayerGroupsVisible(true) made in Update when the gate first took
			// damage.
			SetAllPlayerGroupsVisible(false);
			PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), 1, 1);
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				PathName = "Bush2",
				PathReversed = true,
				EnemyNumber = 2,
				InitialDelay = 5f
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "HeavySwordsmenBasic",
				PathName = "Bush2",
				EnemyNumber = 2,
				InitialDelay = 12f
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				PathName = "Road1",
				EnemyNumber = 3,
				InitialDelay = 20f
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "AttackDogsWithHandler",
				PathName = "Bush4",
				PathReversed = true,
				EnemyNumber = 4,
				InitialDelay = 20f
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				PathName = "Bush3",
				PathReversed = true,
				EnemyNumber = 2,
				InitialDelay = 30f
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				PathName = "Road1",
				PathReversed = true,
				EnemyNumber = GetMissionDifficulty(),
				InitialDelay = 30f
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "AlchemistsWithEscort",
				PathName = "Bush4",
				EnemyNumber = 2,
				InitialDelay = 42f
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				PathName = "Bush5",
				EnemyNumber = 3,
				InitialDelay = 55f
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				PathName = "Bush5",
				PathReversed = true,
				EnemyNumber = 2,
				InitialDelay = 60f
			});
		}
		else if ((m_cart != null) && (entity == m_cart))
		{
			TriggerMissionFailed();
			m_collider.gameObject.SetActive(false);
		}
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		// There is no m_progress check here: the cart entering the volume in any phase completes
		// the mission and sets m_progress to 3.
		if (entity == m_cart && collider == m_collider.name)
		{
			m_progress = 3;
			TriggerMissionComplete();
		}
	}

	public override void OnMissionSuccess()
	{
		base.OnMissionSuccess();
		m_collider.gameObject.SetActive(false);
	}

	protected virtual void Update()
	{
		// The && stops m_gate being read once m_progress leaves 0. If the gate is destroyed before
		// any Update call sees its health under 1, m_progress is already 2 and this first wave
		// never spawns.
		if (m_progress == 0 && m_gate.GetHealthNormalised() < 1f)
		{
			m_progress = 1;
			SetAllPlayerGroupsVisible(true);
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "ArchersBasic",
				PathName = "Bush2",
				EnemyNumber = 3,
				InitialDelay = 1f
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				PathName = "Bush2",
				PathReversed = true,
				EnemyNumber = 4,
				InitialDelay = 8f
			});
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "AlchemistsWithEscort",
				PathName = "Bush2",
				EnemyNumber = 2,
				InitialDelay = 15f
			});
		}
	}
}
