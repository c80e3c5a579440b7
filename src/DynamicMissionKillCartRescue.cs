/// <summary>
/// Sets up a cell cart and a horse on Cart1. They are guarded by swordsmen, archers, two archery
/// towers and a campfire obstacle, and the cart is the main enemy. The cart reaching the Middle
/// collider calls backup once. When the destroyed cart is no longer alive, the mission completes.
/// For a refugee reward, the rewarded character is then spawned at the cart as an idle NPC and set
/// as the pending reward.
/// </summary>
public class DynamicMissionKillCartRescue : KillEnemyMission
{
	#region VARIABLES



	private CombatEntity m_horse;

	private CombatEntity m_cart;

	private bool backupSpawn;

	/// <summary>
	/// Base health captured before the bonus in OnMissionSetup; -1 until then.
	/// </summary>
	private float m_cartHP = -1f;
	private float m_horseHP = -1f;
	#endregion



	#region PROTECTED FUNCTIONS
	protected override string GetEnemyNameID()
	{
		return "STRING_DESTRUCTIBLE_OBJECT_CART";
	}

	protected override string GetProgressStringID()
	{
		return StringLocalisation.Localise("STRING_DYNAMIC_MISSION_PROGRESS_DESTROY_CART");
	}
	#endregion



	#region PUBLIC FUNCTIONS
	protected override void OnMissionSetup()
	{
		base.OnMissionSetup();

		m_cart = DeployEnemy(new EnemyConfig{
			CharID = "ObstacleCellCart",
			PathName = "Cart1",
			Alliance = CombatAlliance.Enemy,
			PathReversed = false });

		m_horse = DeployEnemy(new EnemyConfig{
			CharID = "AnimalHorse",
			PathName = "Cart1",
			PathReversed = false,
			Alliance = CombatAlliance.Enemy,
			Behaviour = CombatBehaviour.Basic });

		// The cart and horse are attached, and the horse is set walking.
		AttachEntity(m_cart, m_horse, true);
		SetMainEnemyEntity(m_cart);
		m_horse.Controller.PlayAnimation("Walk");

		m_cartHP = m_cart.CurrentData.GetStat(StatType.Health);
		m_horseHP = m_horse.CurrentData.GetStat(StatType.Health);

		// Bonus of twice base health: a cart with 200 health gets +400. The horse also gets +1
		// Defense.
		m_cart.CurrentData.AddStatBonus(StatType.Health, m_cartHP * 2f);
		m_horse.CurrentData.AddStatBonus(StatType.Health, m_horseHP * 2f);
		m_horse.CurrentData.AddStatBonus(StatType.Defense, 1f);

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "HeavySwordsmenBasic",
			PathName = "Cart2",
			IgnorePathActions = true });

		SpawnNavmeshObstacle(
			MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire),
			"Campfire",
			1);

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "ArchersBasic",
			PathName = "Sentry1" });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry2" });

		CreateSpawner(new SpawnConfig{
			EnemyGroupBaseName = "SwordsmenBasic",
			PathName = "Sentry3" });

		DeployEnemy(new EnemyConfig{
			CharID = "ArcheryTower",
			PathName = "ObjectLarge2" });

		DeployEnemy(new EnemyConfig{
			CharID = "ArcheryTower",
			PathName = "ObjectLarge3" });
	}

	public override void OnEntityEntered(CombatEntity entity, string collider)
	{
		// Only the cart itself reaching Middle fires this, and only once.
		if (entity == m_cart && collider == "Middle" && backupSpawn == false)
		{
			backupSpawn = true;
			CreateSpawner(new SpawnConfig{
				EnemyGroupBaseName = "ArchersBasic",
				PathName = "Bush2",
				EnemyNumber = 2 });

			CreateSpawner(new SpawnConfig{
				EnemyGroupBaseName = "SwordsmenBasic",
				PathName = "Bush2",
				PathReversed = true,
				InitialDelay = 8f,
				EnemyNumber = 3 });
		}
	}

	/// <summary>
	/// Returns the reward ID when the mission reward is a refugee, otherwise string.Empty.
	/// OnEntityDestroyed treats string.Empty as nothing to release.
	/// </summary>
	protected virtual string GetReleaseCharacter()
	{
		MissionReward reward = GetMission().Reward;

		if (reward != null && reward.type == RewardType.Refugee)
		{
			return GetMission().Reward.rewardID;
		}

		return string.Empty;
	}

	public override void OnEntityDestroyed(CombatEntity entity)
	{
		if (entity == m_cart)
		{
			// A cart that still reports IsAlive here fails the mission. Otherwise it counts as
			// destroyed and the mission completes.
			if (entity.IsAlive == true)
			{
				TriggerMissionFailed();
			}
			else
			{
				TriggerMissionComplete();

				MissionReward reward = GetMission().Reward;

				if (reward != null && reward.type == RewardType.Refugee)
				{
					string character = GetReleaseCharacter();

					if (character != string.Empty)
					{
						Character tempChar = MonoSingleton<App>.Instance.CharacterManager.GetCharacter(character);

						// The NPC is spawned only when no character with that ID is found or the
						// one found is not a hero.
						if (tempChar == null || tempChar.IsHero() == false)
						{
							CombatEntity ent = SpawnNonInteractibleNPC(character, m_cart.transform.position, GetMission().GetEnemyLevel());
							ent.PushOnDefaultOrSwapState(CombatState.Idle);

							MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward(ent.TreeCharacter);
						}
					}
				}
			}
		}
	}
	#endregion
}
