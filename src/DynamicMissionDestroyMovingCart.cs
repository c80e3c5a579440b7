/// <summary>
/// Runs a mission where a cart and a horse move along one shared path, and the mission completes
/// when the cart is destroyed. Setup deploys both on that path and attaches them. It scales their
/// stats by difficulty, places sentries and a campfire obstacle, and marks the cart as the main
/// enemy. Reinforcement spawners are added by StartCart, which is called when the player is
/// deployed and from Update once the cart has taken any damage while m_startCart is still false.
/// When the cart dies, the mission completes and the horse's Defense is offset.
/// </summary>
public class DynamicMissionDestroyMovingCart : DefendAreaMission
{
    private CombatEntity m_cart;
    private CombatEntity m_horse;

    private bool m_startCart;

    protected override string NameOfCollider()
    {
        return "Top";
    }

    protected override float DefendForSeconds()
    {
        // 10000 s is about 2.8 hours; in this class the mission is completed from
        // OnEntityDestroyed when the cart dies.
        return 10000f;
    }

    protected override string GetMissionObjectivesDescription()
    {
        return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_DESTROY_MOVING_CART_DESCRIPTION");
    }

    protected override string GetAreaProgress()
    {
        // Returns the same localised key as GetMissionObjectivesDescription, so the progress text
        // and the objectives text read the same.
        return StringLocalisation.Localise("STRING_MISSION_DYNAMIC_DESTROY_MOVING_CART_DESCRIPTION");
    }

    protected override void OnMissionSetup()
    {
        base.OnMissionSetup();

        // The cart is on the Enemy alliance, while the horse's config sets only a Basic behaviour;
        // both use the "_DM73_CartMove" path.
        m_cart = DeployEnemy(new EnemyConfig { CharID = "ObstacleCellCart", PathName = "_DM73_CartMove", Alliance = CombatAlliance.Enemy });
        m_horse = DeployEnemy(new EnemyConfig { CharID = "AnimalHorse", PathName = "_DM73_CartMove", Behaviour = CombatBehaviour.Basic });

        // Both entities must already exist to be attached, so this call has to follow both
        // DeployEnemy calls.
        AttachEntity(m_cart, m_horse, true);

        // make cart harder to destroy on higher difficulties
        if (GetMissionDifficulty() == (int)MatchDifficultyLevel.Easy)
        {
            m_cart.CurrentData.AddStatBonus(StatType.Movement, -0.5f);
            m_cart.CurrentData.AddStatBonus(StatType.Defense, 0.9f);

            // make horse a bit harder to kill
            m_horse.CurrentData.AddStatBonus(StatType.Defense, 1f);
        }

        // Uses >=, so Medium and any level with a higher int value take this branch, while Easy
        // takes only the block above. Both blocks give the cart -0.5 Movement and the horse +1
        // Defense. They differ in cart Defense (0.9 versus 0.92) and in the extra two-swordsman
        // Road1 spawner.
        if (GetMissionDifficulty() >= (int)MatchDifficultyLevel.Medium)
        {
            m_cart.CurrentData.AddStatBonus(StatType.Movement, -0.5f);
            m_cart.CurrentData.AddStatBonus(StatType.Defense, 0.92f);
            // make horse a bit harder to kill
            m_horse.CurrentData.AddStatBonus(StatType.Defense, 1f);
            // spawn an extra unit
            CreateSpawner(new SpawnConfig
            {
                EnemyGroupBaseName = "SwordsmenBasic",
                PathName = "Road1",
                EnemyNumber = 2
            });
        }

        SpawnNavmeshObstacle(MonoSingleton<CombatLoader>.Instance.GetPrefab(ECombatAsset.Campfire), "Campfire", 1);

        
        // The seven single-unit sentry spawners, one per Sentry path, are created at every
        // difficulty.
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathName = "Sentry1",
            EnemyNumber = 1
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "ArchersBasic",
            PathName = "Sentry2",
            EnemyNumber = 1
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "ArchersBasic",
            PathName = "Sentry3",
            EnemyNumber = 1
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathName = "Sentry4",
            EnemyNumber = 1
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "HeavySwordsmenBasic",
            PathName = "Sentry5",
            EnemyNumber = 1
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "HeavySwordsmenBasic",
            PathName = "Sentry13",
            EnemyNumber = 1
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "ArchersBasic",
            PathName = "Sentry7",
            EnemyNumber = 1
        });

        // set cart as the object with the healthbar
        SetMainEnemyEntity(m_cart);
    }

    protected override void OnPlayerDeployed()
    {
        base.OnPlayerDeployed();
        StartCart();
    }

    /// <summary>
    /// Sets m_startCart and adds three bush spawners with initial delays of 4, 15 and 25 s, each
    /// with SpawnDelay 50 and MaxNumberOfActiveUnits 6. Bush3 always runs reversed, while Bush2's
    /// direction is a coin flip.
    /// </summary>
    private void StartCart()
    {
        m_startCart = true;
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasic",
            PathName = "Bush4",
            EnemyNumber = 2,
            InitialDelay = 4f,
            SpawnDelay = 50f,
            TotalGroupsToSpawn = 0,
            MaxNumberOfActiveUnits = 6,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "SwordsmenBasicWithArchers",
            PathName = "Bush3",
            PathReversed = true,
            EnemyNumber = 2,
            InitialDelay = 15f,
            SpawnDelay = 50f,
            TotalGroupsToSpawn = 0,
            MaxNumberOfActiveUnits = 6,
        });
        CreateSpawner(new SpawnConfig
        {
            EnemyGroupBaseName = "HeavySwordsmenBasic",
            PathName = "Bush2",
            PathReversed = FGRandom.GetRandomBool(),
            EnemyNumber = 2,
            InitialDelay = 25f,
            SpawnDelay = 50f,
            TotalGroupsToSpawn = 0,
            MaxNumberOfActiveUnits = 6,
        });
    }

    protected override void Update()
    {
        base.Update();

        // Any damage triggers this: at full health GetHealthNormalised is 1, so a value of 0.99
        // passes. After StartCart has set m_startCart, this check stops calling it.
        if (m_cart.GetHealthNormalised() < 1f && !m_startCart)
        {
            StartCart();
        }
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        base.OnEntityDestroyed(entity);

        // Compares references, so only the cart instance stored in setup completes the mission.
        if (entity == m_cart)
        {
            // Completion is triggered before the horse is changed. The horse then gets a bonus of
            // minus its current Defense value, e.g. a Defense of 2 receives -2.
            TriggerMissionComplete();
            // make horse easier to kill
            m_horse.CurrentData.AddStatBonus(StatType.Defense, -m_horse.CurrentData.GetStat(StatType.Defense));
        }
    }
}
