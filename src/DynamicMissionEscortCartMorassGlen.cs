/// <summary>
/// Runs a single-stage escort mission: an allied, heavily armoured cart with a horse attached must
/// reach the trigger volume. A tower chosen by difficulty, three sentry groups and seven timed
/// spawners oppose it. The difficulty value picks the tower, sets the number of archers on one path
/// and decides which group is sent at 90 seconds. OnEntityEntered completes the mission the first
/// time the cart enters the volume, and OnEntityDestroyed fails it if the cart is destroyed.
/// </summary>
public class DynamicMissionEscortCartMorassGlen : EmptyMission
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
		// A raw gap of 120 units reads 12m, and a cart inside the box reads 0m.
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
		// Adds +0.75 defense with no movement change, so the cart keeps its base speed.
		m_cart.CurrentData.AddStatBonus(StatType.Defense, 0.75f);
		m_cartHorse = DeployEnemy(new EnemyConfig
		{
			CharID = "AnimalHorse",
			PathName = "DMEscortCart1",
			Behaviour = CombatBehaviour.Basic,
			Alliance = CombatAlliance.Ally
		});
		AttachEntity(m_cart, m_cartHorse, true);
		// Difficulty 1 gets the archery tower and 2 gets the easy alchemist tower. Any other
		// value, including 3, gets the medium alchemist tower.
		if (GetMissionDifficulty() == 1)
		{
			DeployEnemy(new EnemyConfig
			{
				CharID = "ArcheryTowerEasy",
				PathName = "DMEscortCartObject1"
			});
		}
		else if (GetMissionDifficulty() == 2)
		{
			DeployEnemy(new EnemyConfig
			{
				CharID = "AlchemistTowerEasy",
				PathName = "DMEscortCartObject1"
			});
		}
		else
		{
			DeployEnemy(new EnemyConfig
			{
				CharID = "AlchemistTowerMedium",
				PathName = "DMEscortCartObject1"
			});
		}
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenWithLeader",
			PathName = "DMEscortCartSentry1",
			EnemyNumber = 3
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistBasic",
			PathName = "DMEscortCartSentry2",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "DMEscortCartSentry4",
			EnemyNumber = 2
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			IsRunning = true,
			PathName = "DMEscortCartBush1",
			EnemyNumber = 3,
			InitialDelay = 30f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "DMEscortCartBush5",
			EnemyNumber = GetMissionDifficulty(),
			InitialDelay = 35f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			IsRunning = true,
			PathName = "DMEscortCartBush2",
			EnemyNumber = 2,
			InitialDelay = 45f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "AlchemistsWithEscort",
			IsRunning = true,
			PathName = "DMEscortCartBush3",
			EnemyNumber = 2,
			InitialDelay = 60f
		});
		// At difficulty 1 the 90-second wave is a single SwordsmenBasic. At any other difficulty
		// it is AlchemistsWithEscort with EnemyNumber 2.
		if (GetMissionDifficulty() == 1)
		{
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "SwordsmenBasic",
				IsRunning = true,
				PathName = "DMEscortCartBush4",
				EnemyNumber = 1,
				InitialDelay = 90f
			});
		}
		else
		{
			CreateSpawner(new SpawnConfig
			{
				EnemyGroupBaseName = "AlchemistsWithEscort",
				IsRunning = true,
				PathName = "DMEscortCartBush4",
				EnemyNumber = 2,
				InitialDelay = 90f
			});
		}
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			IsRunning = true,
			PathName = "DMEscortCartBush5",
			EnemyNumber = 1,
			InitialDelay = 98f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithLeader",
			IsRunning = true,
			PathName = "Road1",
			EnemyNumber = 3,
			InitialDelay = 103f
		});
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		// Only the cart's destruction matters here; the horse and the tower are ignored.
		if ((m_cart != null) && (entity == m_cart))
		{
			TriggerMissionFailed();
		}
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		// Setting m_progress to 1 keeps later entries from completing the mission again.
		if (m_progress == 0 && (entity == m_cart) && (collider == m_collider.name))
		{
			m_progress = 1;
			TriggerMissionComplete();
		}
	}
}
