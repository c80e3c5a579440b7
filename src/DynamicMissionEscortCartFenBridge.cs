/// <summary>
/// Runs an escort mission in which an allied cart pulled by a horse heads for the trigger volume
/// while a tower and timed spawners oppose it. Several group sizes and one extra group depend on
/// GetMissionDifficulty. Setup deploys everything at once, staggering the spawners by InitialDelay
/// from 0 up to 85. m_progress tracks the route: 0 before the "Middle" collider, 1 after it, and 2
/// once the cart enters the volume and the mission completes. Losing the cart fails the mission,
/// and both outcomes deactivate the volume.
/// </summary>
public class DynamicMissionEscortCartFenBridge : EmptyMission
{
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
		// The root is divided by 10 and then truncated, so a raw gap of 47 units shows as 4m and a
		// cart inside the box shows 0m.
		return (int)(UnityEngine.Mathf.Sqrt(c) / 10f);
	}

	protected override string GetAreaProgress()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART")) + ": " + GetDistanceLeft() + "m";
	}

	protected override string GetMissionObjectivesDescription()
	{
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART"));
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_collider = Page.GetTriggerVolume("DMEscortCart");
		m_cart = DeployEnemy(new EnemyConfig
		{
			CharID = "HayCart",
			PathName = "DMEscortCart1",
			Behaviour = CombatBehaviour.Basic,
			Alliance = CombatAlliance.Ally
		});
		m_cart.AlwaysVisible = true;
		m_cart.CurrentData.AddStatBonus(StatType.Defense, 0.3f);
		// The cart gets Defense +0.3 and Movement -0.3. At difficulty 3 the middle checkpoint
		// subtracts a further 0.05 from movement.
		m_cart.CurrentData.AddStatBonus(StatType.Movement, -0.3f);
		m_cartHorse = DeployEnemy(new EnemyConfig
		{
			CharID = "AnimalHorse",
			PathName = "DMEscortCart1",
			Behaviour = CombatBehaviour.Basic,
			Alliance = CombatAlliance.Ally
		});
		AttachEntity(m_cart, m_cartHorse, true);
		DeployEnemy(new EnemyConfig
		{
			CharID = "AlchemistTowerEasy",
			PathName = "ObjectLarge1"
		});
		// A fresh SpawnConfig is created before each group, so fields set for one group, such as
		// PathReversed or InitialDelay, do not carry into the next.
		SpawnConfig config = new SpawnConfig();
		config.EnemyGroupBaseName = "HeavySwordsmenWithLeader";
		config.IgnorePathActions = true;
		config.PathName = "Road1";
		config.EnemyNumber = 3;
		CreateSpawner(config);
		config = new SpawnConfig();
		config.EnemyGroupBaseName = "ArchersWithLeader";
		config.IgnorePathActions = true;
		config.PathName = "Bush4";
		config.EnemyNumber = 3;
		config.InitialDelay = 6f;
		CreateSpawner(config);
		config = new SpawnConfig();
		config.EnemyGroupBaseName = "AlchemistsWithEscort";
		config.IgnorePathActions = true;
		config.PathName = "Bush4";
		config.PathReversed = true;
		config.EnemyNumber = 2;
		config.InitialDelay = 8f;
		CreateSpawner(config);
		config = new SpawnConfig();
		config.EnemyGroupBaseName = "SwordsmenWithLeader";
		config.IgnorePathActions = true;
		config.PathName = "Road1";
		config.EnemyNumber = 3;
		config.InitialDelay = 15f;
		CreateSpawner(config);
		config = new SpawnConfig();
		config.EnemyGroupBaseName = "SwordsmenWithHeavy";
		config.IgnorePathActions = true;
		config.PathName = "Bush4";
		config.EnemyNumber = 3;
		config.InitialDelay = 33f;
		CreateSpawner(config);
		config = new SpawnConfig();
		config.EnemyGroupBaseName = "ArchersWithLeader";
		config.IgnorePathActions = true;
		config.PathName = "Bush4";
		config.PathReversed = true;
		config.EnemyNumber = 3;
		config.InitialDelay = 45f;
		CreateSpawner(config);
		config = new SpawnConfig();
		config.EnemyGroupBaseName = "AttackDogs";
		config.IgnorePathActions = true;
		config.PathName = "Road1";
		config.PathReversed = true;
		// Scales with difficulty: difficulty 2 requests 3 dogs and difficulty 3 requests 4.
		config.EnemyNumber = 1 + GetMissionDifficulty();
		config.InitialDelay = 50f;
		CreateSpawner(config);
		config = new SpawnConfig();
		config.EnemyGroupBaseName = "SwordsmenWithHeavy";
		config.IgnorePathActions = true;
		config.PathName = "Road1";
		config.EnemyNumber = 3;
		config.InitialDelay = 65f;
		CreateSpawner(config);
		// Only difficulties above 1 add this mixed group at 70 seconds.
		if (GetMissionDifficulty() > 1)
		{
			config = new SpawnConfig();
			config.EnemyGroupBaseName = "SwordsmenBasicWithArchers";
			config.IgnorePathActions = true;
			config.PathName = "Bush4";
			config.EnemyNumber = 4;
			config.InitialDelay = 70f;
			CreateSpawner(config);
		}
		config = new SpawnConfig();
		config.EnemyGroupBaseName = "HeavySwordsmenWithLeader";
		config.IgnorePathActions = true;
		config.PathName = "Road1";
		config.EnemyNumber = 3;
		config.InitialDelay = 85f;
		CreateSpawner(config);
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		if ((!(m_cart != null)) || (!(entity == m_cart)))
		{
			return;
		}
		TriggerMissionFailed();
		m_collider.gameObject.SetActive(false);
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		if (m_progress == 0)
		{
			// Reaching "Middle" only advances m_progress, and at difficulty 3 also slows the cart.
			// At other difficulties the cart keeps its setup speed.
			if (entity == m_cart && collider == "Middle")
			{
				if (GetMissionDifficulty() == 3)
				{
					m_cart.CurrentData.AddStatBonus(StatType.Movement, -0.05f);
				}
				m_progress = 1;
			}
		}
		else if (m_progress == 1 && entity == m_cart && collider == m_collider.name)
		{
			m_progress = 2;
			TriggerMissionComplete();
		}
	}

	public override void OnMissionSuccess()
	{
		base.OnMissionSuccess();
		m_collider.gameObject.SetActive(false);
	}
}
