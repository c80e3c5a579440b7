/// <summary>
/// Runs a two-stage mission: first enemy-alliance entities from the patrol and sentry spawners
/// placed at setup must be killed. Then an allied cart with a horse is deployed and must reach the
/// trigger volume while a second set of timed spawners attacks. missionStage drives every override:
/// 1 while killing, 2 while escorting and 3 after the cart arrives. OnEntityDestroyed both counts
/// kills and, in stage 2, fails the mission when the cart is destroyed, while OnEntityEntered
/// completes it. The HUD text switches from a kill counter to the cart's distance readout.
/// </summary>
public class DynamicMissionEscortCartDarkwoodBridge : EmptyMission
{
	/// <summary>
	/// Starts at 1, so the kill objective is shown first. Values 2 and 3 are only set in
	/// OnEntityDestroyed and OnEntityEntered.
	/// </summary>
	private int missionStage = 1;

	/// <summary>
	/// The EnemyNumber values of the four setup spawners add up to this target (2 + 3 + 1 + 2 = 8).
	/// </summary>
	private int NumberOfEnemiesToKill = 8;

	private int m_enemiesKilled;

	private CombatEntity m_cart;

	private CombatEntity m_cartHorse;

	private UnityEngine.Collider m_collider;

	private int GetDistanceLeft()
	{
		float c = 0f;
		if (!m_collider.bounds.Contains(m_cart.transform.position))
		{
			UnityEngine.Vector3 b = m_collider.ClosestPointOnBounds(m_cart.transform.position);
			c = CombatEntity.GetSqrDistanceBetween(m_cart.transform.position, b);
		}
		// A squared gap of 900 gives a root of 30, shown as 3m. A cart inside the volume's box
		// shows 0m.
		return (int)(UnityEngine.Mathf.Sqrt(c) / 10f);
	}

	protected override string GetAreaProgress()
	{
		if (missionStage == 1)
		{
			return StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES") + ": " + string.Format("{0}/{1}", m_enemiesKilled, NumberOfEnemiesToKill);
		}
		// Guards GetDistanceLeft, which reads m_cart's transform without a null check, for the
		// time before the cart is deployed.
		if (m_cart == null)
		{
			return string.Empty;
		}
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART")) + ": " + GetDistanceLeft() + "m";
	}

	protected override string GetMissionObjectivesDescription()
	{
		if (missionStage == 1)
		{
			return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_KILLENEMIES_DESC"), NumberOfEnemiesToKill);
		}
		return string.Format(StringLocalisation.Localise("STRING_MISSIONTYPE_DEFENDOBJECT_DESC"), StringLocalisation.Localise("STRING_DESTRUCTIBLE_OBJECT_CART"));
	}

	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();
		m_collider = Page.GetTriggerVolume("DMEscortCart");
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Patrol3",
			EnemyNumber = 2
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Patrol4",
			EnemyNumber = 3
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Sentry9",
			EnemyNumber = 1
		});
		CreateSpawner(new SpawnConfig
		{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Sentry8",
			EnemyNumber = 2
		});
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		if (missionStage == 2)
		{
			if ((!(m_cart != null)) || (!(entity == m_cart)))
			{
				return;
			}
			TriggerMissionFailed();
			m_collider.gameObject.SetActive(false);
		}
		else if (missionStage == 1 && entity.Alliance == CombatAlliance.Enemy)
		{
			m_enemiesKilled++;
			// Using >= still triggers if the count passes the target. The branch runs once,
			// because missionStage becomes 2 at its end and stage 1 is never entered again.
			if (m_enemiesKilled >= NumberOfEnemiesToKill)
			{
				m_cart = DeployEnemy(new EnemyConfig
				{
					CharID = "HayCart",
					PathName = "DMEscortCart1",
					Behaviour = CombatBehaviour.Basic,
					Alliance = CombatAlliance.Ally
				});
				m_cart.AlwaysVisible = true;
				m_cart.CurrentData.AddStatBonus(StatType.Defense, 0.25f);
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
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "Bush2",
					PathReversed = true,
					EnemyNumber = 2,
					InitialDelay = 8f
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersBasic",
					PathName = "Bush2",
					EnemyNumber = 2,
					InitialDelay = 10f
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersBasic",
					PathName = "Road1",
					PathReversed = true,
					EnemyNumber = 2,
					InitialDelay = 14f
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "Road2",
					EnemyNumber = 2,
					InitialDelay = 21f
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "Bush3",
					PathReversed = true,
					EnemyNumber = 2,
					InitialDelay = 32f
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "Road2",
					EnemyNumber = 2,
					InitialDelay = 35f
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "AlchemistsWithSwordsmen",
					PathName = "Road3",
					PathReversed = true,
					EnemyNumber = 3,
					InitialDelay = 47f
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "Road1",
					EnemyNumber = 2,
					InitialDelay = 54f
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersBasic",
					PathName = "Bush3",
					PathReversed = true,
					EnemyNumber = 2,
					InitialDelay = 62f
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "ArchersBasic",
					PathName = "Bush4",
					PathReversed = true,
					EnemyNumber = 2,
					InitialDelay = 82f
				});
				CreateSpawner(new SpawnConfig
				{
					EnemyGroupBaseName = "SwordsmenBasic",
					PathName = "Bush4",
					EnemyNumber = 2,
					InitialDelay = 83f
				});
				// The stage changes before the HUD call so that GetMissionObjectivesDescription
				// returns the defend-cart text rather than the kill text.
				missionStage = 2;
				PlayerHUD.Instance.ShowMissionObjectives(GetMissionObjectivesDescription(), 1, 1);
			}
		}
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		// Requires stage 2, so nothing can complete the mission before the cart exists. Setting
		// stage 3 stops repeat completions.
		if (missionStage == 2 && entity == m_cart && collider == m_collider.name)
		{
			missionStage = 3;
			TriggerMissionComplete();
		}
	}

	public override void OnMissionSuccess()
	{
		base.OnMissionSuccess();
		m_collider.gameObject.SetActive(false);
	}
}
