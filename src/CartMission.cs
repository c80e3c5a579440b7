/// <summary>
/// Abstract base for cart missions that reports the mission type as Cart, reads its objective and
/// progress text from fixed localisation keys, and leaves the cart type, a delay and the reaction
/// to the cart's death to subclasses. OnMissionSetup copies the subclass delay into a countdown,
/// and Update lowers it by the game timer's delta each frame. On the frame the countdown reaches
/// zero or below, both the cart and the horse get difficulty stat bonuses once. When the cart is
/// reported destroyed, OnEntityDestroyed either ends the threat or fails the mission, depending on
/// whether the cart was dead.
/// </summary>
public abstract class CartMission : ScriptableMission
{
    protected enum CartType
    {
        Normal,
        Prison,
    }

    CombatEntity m_cart;
    CombatEntity m_horse;

    /// <summary>
    /// Countdown before the difficulty bonuses are applied, in the units of the game timer's delta;
    /// once it is zero or below, Update leaves it alone.
    /// </summary>
    float m_timer;

    protected abstract void OnCartDestroyed();
    protected abstract CartType GetTypeOfCart();
    /// <summary>
    /// A delay of zero or less means the bonuses are never applied, because Update only counts down
    /// while the timer is positive.
    /// </summary>
    protected abstract float GetDelay();


    protected CartMission()
    {
    }

    protected override MissionType GetMissionType()
    {
        return MissionType.Cart;
    }

    protected override void OnDestroy()
    {
        m_cart = null;
        m_horse = null;
        base.OnDestroy();
    }

    public override void OnEntityDestroyed(CombatEntity entity)
    {
        // A cart removed while dead ends the threat: spawners are removed, enemies retreat and
        // the subclass reacts. A cart removed while still alive counts as a mission failure.
        if (entity == m_cart)
        {
            if (entity.IsDead)
            {
                DestroyAllSpawners();
                m_combatController.ForceAllPlayerEnemiesToRetreat();
                OnCartDestroyed();
            }
            else
            {
                TriggerMissionFailed();
            }
        }
    }
    
    protected override string GetMissionObjectivesDescription()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_CART_DESC");
    }

    protected override string GetAreaProgress()
    {
        return StringLocalisation.Localise("STRING_MISSIONTYPE_RAIDCART");
    }

    protected override void OnMissionSetup()
    {
        m_timer = GetDelay();
    }

    public override void OnMissionFailed()
    {
        base.OnMissionFailed();
	}

    public override void OnMissionSuccess()
    {
        base.OnMissionSuccess();
	}

    private void ApplyModifiers(CombatEntity entity)
    {
        // Only Easy and Hard change stats; any other difficulty level leaves the entity as it is.
        MissionsSpec missionSpec = App.Instance.GameDB.GetMissionSpecFor(MissionType.Cart);

        switch (GetMission().DifficultyLevel)
        {
            case DifficultyLevel.Easy:
                entity.CurrentData.AddStatBonus(StatType.Health, entity.CurrentData.GetStat(StatType.Health) * missionSpec.EasyDifficultyFactor);
                // Health gains the full factor times itself, while movement gains factor minus
                // one. For example, health 100 and movement 4 with a factor of 1.5 gain +150 and
                // +2.
                entity.CurrentData.AddStatBonus(StatType.Movement, entity.CurrentData.GetStat(StatType.Movement) * (missionSpec.EasyDifficultyFactor - 1.0f));
                break;
            case DifficultyLevel.Hard:
                entity.CurrentData.AddStatBonus(StatType.Health, entity.CurrentData.GetStat(StatType.Health) * missionSpec.HardDifficultyFactor);
                entity.CurrentData.AddStatBonus(StatType.Movement, entity.CurrentData.GetStat(StatType.Movement) * (missionSpec.HardDifficultyFactor - 1.0f));
                break;
        }
    }

    protected void Update()
    {
        // The bonuses fire only once, because after the timer crosses zero this check stays false.
        // For example, a delay of 3 with frames of 1 applies them on the third frame.
        if (m_timer > 0)
        {
            m_timer -= App.Instance.GameTimer.GetDeltaTime();
            if (m_timer <= 0)
            {
                ApplyModifiers(m_cart);
                ApplyModifiers(m_horse);
            }
        }
    }
}
