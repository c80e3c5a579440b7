/// <summary>
/// Runs an escort mission in which an allied cart, with a horse attached, travels along a set path
/// while timed enemy spawners start from the bushes and the road. During setup the trigger volume
/// is fetched and the cart and horse are deployed, with the cart made tougher but slower.
/// OnEntityEntered moves m_progress from 0 to 1 when the cart reaches the "Middle" collider, which
/// also adds movement back. It moves from 1 to 2 when the cart reaches the volume, which completes
/// the mission. Destroying the cart fails the mission, and both failure and success deactivate the
/// volume's GameObject.
/// </summary>
public class DynamicMissionEscortCartBigTrunk : EmptyMission
{
	private CombatEntity m_cart;
	private CombatEntity m_cartHorse;
	private UnityEngine.Collider m_collider;
	private int m_progress;

	private int GetDistanceLeft()
	{
		float c = 0f;
		// Collider.bounds is an axis-aligned box, so a cart anywhere inside it reports 0. Outside
		// it, the squared gap to the nearest point on that box is measured instead.
		if (!m_collider.bounds.Contains(m_cart.transform.position))
		{
			UnityEngine.Vector3 b = m_collider.ClosestPointOnBounds(m_cart.transform.position);
			c = CombatEntity.GetSqrDistanceBetween(m_cart.transform.position, b);
		}
		// The root of the squared gap is divided by 10 and truncated toward zero. A squared gap of
		// 2500 gives 50, then 5, and any gap under 10 units shows as 0.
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
		m_cart.CurrentData.AddStatBonus(StatType.Defense, 0.25f);
		// The 0.5 movement bonus added at the "Middle" collider in OnEntityEntered comes on top of
		// this -0.4.
		m_cart.CurrentData.AddStatBonus(StatType.Movement, -0.4f);
		m_cartHorse = DeployEnemy(new EnemyConfig
		{
			CharID = "AnimalHorse",
			PathName = "DMEscortCart1",
			Behaviour = CombatBehaviour.Basic,
			Alliance = CombatAlliance.Ally
		});
		AttachEntity(m_cart, m_cartHorse, true);
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Bush3",
			EnemyNumber = 2,
			InitialDelay = 5f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Bush4",
			EnemyNumber = 2,
			PathReversed = true,
			InitialDelay = 6f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Bush1",
			PathReversed = true,
			EnemyNumber = 2,
			InitialDelay = 20f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Bush2",
			EnemyNumber = 2,
			InitialDelay = 20f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Road1",
			EnemyNumber = 2,
			InitialDelay = 28f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Road2",
			PathReversed = true,
			EnemyNumber = 1,
			InitialDelay = 30f
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenWithHeavy",
			PathName = "Road1",
			EnemyNumber = 3,
			InitialDelay = 45f
		});
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		// Any other destroyed entity, including enemies and the horse, is ignored.
		if ((!(m_cart != null)) || (!(entity == m_cart)))
		{
			return;
		}
		TriggerMissionFailed();
		m_collider.gameObject.SetActive(false);
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		// The checkpoints count only in order: an entry into the end volume while m_progress is
		// still 0 is ignored. Once m_progress is 2 neither branch matches, so completion fires
		// once.
		if (m_progress == 0)
		{
			if (entity == m_cart && collider == "Middle")
			{
				m_cart.CurrentData.AddStatBonus(StatType.Movement, 0.5f);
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
