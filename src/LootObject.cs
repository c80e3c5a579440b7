/*
 * Represents one piece of combat loot, from its drop to its pickup or disappearance. An Initialise
 * overload places the item at a random point near the drop position, plays the drop sound and the
 * LootDrop_00 animation, and can schedule AutoDestroy. Update then runs a small state machine. The
 * drop animation finishing makes the item pickable. A pickup waits for the pick animation, then
 * heals the picker's group for health packs. A timed disappearance flickers the sprite and then
 * vanishes. PickUp drives the pickup path and IsPickedUp reports the end state, which both pickup
 * and vanishing reach.
 */
using UnityEngine;

public class LootObject : MonoBehaviour
{
    /// <summary>
    /// Seconds the sprite stays visible, with the next constant giving seconds hidden, during each
    /// flicker step, so one on-off cycle lasts 0.3 seconds.
    /// </summary>
    private const float cFlickerOn = 0.2f;
    private const float cFlickerOff = 0.1f;

	public GameObject m_popNumberPrefab = null;
	
	public MissionReward reward;
	public int amount;

    public RewardType rewardType = RewardType.None;
	
    [SerializeField]
    private exSprite ourSprite = null;
    /// <summary>
    /// Found among the children in Initialise; `new` hides the inherited Component member of the
    /// same name.
    /// </summary>
    private new Animation unityAnimation = null;
    private LootState state;

    private exAtlas atlas = null;

    private float m_flickerTimer = 0.0f;
    private bool m_flickerOn = false;

    private float m_timer = 0f;

    private bool m_autoConsume = false;
    private bool m_pickable = true;

    private CombatEntity pickedUpBy = null;

    public System.Action OnPicked = null;

    public void Initialise(MissionReward reward, Vector3 dropPos, float dropSpread, string iconName, bool autoconsume, bool pickable)
    {
        // The stored amount stays 0 with this overload; pop numbers read reward.amount instead.
        this.reward = reward;
		reward.looted = true;
		
		Initialise(reward.type, dropPos, dropSpread, autoconsume, 0, pickable);
		
		// Must come after the inner Initialise, because that call is what sets rewardType.
		if(rewardType == RewardType.Weapon)
			atlas = (exAtlas)Resources.Load("CharacterSheet", typeof(exAtlas));
        else
            atlas = (exAtlas)Resources.Load("Items Atlas", typeof(exAtlas));
			
		// An empty icon name keeps whatever sprite the prefab already shows.
		if (iconName != string.Empty) 
		{			
			int index = atlas.GetIndexByName(iconName);
			ourSprite.SetSprite(atlas, index, false);
		}
    }
	
	public void SpawnPopNumberParticles(RewardType rewardType, int amount)
	{
		string anim = string.Empty;
		switch(rewardType)
		{
		case RewardType.Amber:	anim = "ui_map_miss_amber"; break;
		case RewardType.Food:	anim = "ui_map_miss_food"; break;
		case RewardType.Silver:	anim = "ui_map_miss_silver"; break;
		case RewardType.Weapon:	anim = "ui_map_miss_weapon"; break;
		}
		
		// Only Amber, Food, Silver and Weapon have a pop animation; any other type returns before
		// a pop number object is taken from the pool.
		if(anim == string.Empty)
			return;
		
		GameObject popNumberObj = CombatController.GetInstance().GetAvailableLootPopNumberObject();
		PopNumber popNumber = popNumberObj.GetComponent<PopNumber>();
		popNumber.Setup(amount, anim);
		popNumberObj.transform.rotation = Quaternion.Euler(Vector3.right * 90f);
		
		// Places the number 150 units toward negative z from the loot.
		popNumberObj.transform.position = transform.position - Vector3.forward * 150;
	}
	
    public void Initialise(RewardType type, Vector3 dropPos, float dropSpread, bool autoconsume, int amount, bool pickable)
    {
        rewardType = type;
        m_autoConsume = autoconsume;
		this.amount = amount;
        m_pickable = pickable;

		switch (type)
		{
		case RewardType.Silver:
			MonoSingleton<SFXPlayer>.Instance.PlaySFX("SilverDropped", dropPos);			
			break;
		case RewardType.Amber:
			MonoSingleton<SFXPlayer>.Instance.PlaySFX("GoldDropped", dropPos);			
			break;
		case RewardType.Food:
			MonoSingleton<SFXPlayer>.Instance.PlaySFX("FoodDropped", dropPos);			
			break;
		default:
			MonoSingleton<SFXPlayer>.Instance.PlaySFX("ItemDropped", dropPos);			
			break;
		}


        // Example: dropSpread 2 with a distance of 2 and an angle of 90 rotates (2,0,0) about the
        // up axis to (0,0,-2), so the item lands at dropPos + (0,0,-2).
        Vector3 spread = new Vector3(FGRandom.GetRandomFloat(0, dropSpread), 0, 0);
        int angle = FGRandom.GetRandomIntExcludingMax(360);
        Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.up);

        Vector3 vector = dropPos + rotation * spread;

        // The out value replaces vector whether or not sampling returns true.
        if (!NavigationHelper.SamplePoint(vector, out vector, dropSpread, NavigationHelper.walkableMask))
        {
        }

        transform.position = vector;
        // Same 90-degree x tilt as the pop number uses.
        transform.rotation = Quaternion.Euler(90, 0, 0);		

        gameObject.AddComponent<CombatSceneObject>();

        state = LootState.Dropping;

        unityAnimation = GetComponentInChildren<Animation>();
        unityAnimation.Play("LootDrop_00");

        // After the configured time, AutoDestroy starts the flash-out unless PickUp has cancelled
        // it first.
        if (m_autoConsume)
			Invoke("AutoDestroy", MonoSingleton<App>.Instance.GameDB.Combat.Rules.LootDisapearanceTime);
    }

    public void Update()
    {
        // Dropped and PickedUp need no per-frame work; the other three states wait on an animation
        // or a timer.
        switch (state)
        {
            case LootState.Dropping:
                {
                    if (!unityAnimation.IsPlaying("LootDrop_00"))
                    {
                        state = LootState.Dropped;
                    }
                    break;
                }
            case LootState.PickingUp:
                {
                    // Non-Health pickups never play LootPick_01, so for them this passes on the
                    // next frame.
                    if (!unityAnimation.IsPlaying("LootPick_01"))
                    {
                        state = LootState.PickedUp;

                        string particle = string.Empty;

                        if (rewardType == RewardType.Special)
                        {
                        }
                        else if (rewardType == RewardType.Health)
                        {
                            // The picker may have died or left its group during the pick
                            // animation, in which case no healing happens but the splash still
                            // plays.
                            if (pickedUpBy != null && pickedUpBy.IsAlive && pickedUpBy.CombatGroup != null)
                            {
                                pickedUpBy.CombatGroup.HealGroup(amount);
                            }

                            particle = "HealthPackSplash_0";
                        }

                        // Only Health sets a particle, so only health packs leave a splash.
                        if (particle != string.Empty)
                        {
                            // Keep the object transform so the splash
                            // can be played in the same place as the item was.
                            Transform objectTransform = transform.FindChild("Object");
                            CombatController.GetInstance().CreateEffect(particle, objectTransform.position, null, false, 1f);
                        }
                    }
                    break;
                }
            case LootState.Dissapearing:
                {
                    m_timer += MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
					// Flash-out also ends in PickedUp, so IsPickedUp is true for loot that
					// vanished untouched.
					if (m_timer >= MonoSingleton<App>.Instance.GameDB.Combat.Rules.LootFlashOutTime)
                    {
                        CombatController.GetInstance().CreateEffect("Vanishing_02", transform.position, null, false, 1f);
                        state = LootState.PickedUp;
                    }
                    else
                    {
                        m_flickerTimer -= MonoSingleton<App>.Instance.GameTimer.GetDeltaTime();
                        
                        // Trace: AutoDestroy starts on with 0.2s; after 0.2s alpha goes to 0 for
                        // 0.1s, then back to 1 for 0.2s, and so on.
                        if (m_flickerTimer <= 0.0f)
                        {
                            m_flickerOn = !m_flickerOn;
                            m_flickerTimer = (m_flickerOn) ? cFlickerOn : cFlickerOff;

                            ourSprite.color = new Color(ourSprite.color.r, ourSprite.color.g, ourSprite.color.b, m_flickerOn ? 1.0f : 0.0f);
                        }
                    }
                    break;
                }
        }
    }

    private void AutoDestroy()
    {
        // Loot already picked up or vanished keeps its state.
        if (!IsPickedUp())
        {
            state = LootState.Dissapearing;
            m_timer = 0;
            m_flickerOn = true;
            m_flickerTimer = cFlickerOn;
        }
    }

    public bool CanPickUp()
    {
        // Loot still playing its drop animation can't be taken, but fading loot still can.
        return m_pickable && (state == LootState.Dropped || state == LootState.Dissapearing);
    }

    public bool PickUp(CombatEntity entity)
    {
        state = LootState.PickingUp;
        pickedUpBy = entity;
		
        // Stops a pending flash-out so it can't override the pickup state.
        CancelInvoke("AutoDestroy");
		if(rewardType == RewardType.Health)
		{
			MonoSingleton<SFXPlayer>.Instance.PlaySFX("HealthCollected");
			// Restores full alpha in case the flicker left the sprite hidden.
			ourSprite.color = new Color(ourSprite.color.r, ourSprite.color.g, ourSprite.color.b, 1.0f);	
			unityAnimation.Play("LootPick_01");
		}
		else 
		{
			MonoSingleton<SFXPlayer>.Instance.PlaySFX("ItemCollected");
			SpawnPopNumberParticles(reward.type, reward.amount);
		}
		// When not pickable, the state change, sound and effects above have already happened; only
		// OnPicked is skipped.
		if (m_pickable == false) return false;
        if (OnPicked != null) OnPicked();

        return true;
    }

    public bool IsPickedUp()
    {
        return state == LootState.PickedUp;
    }

    private void OnDestroy()
    {
        pickedUpBy = null;
    }
	
	public void Destroy()
	{
		// Removes the whole game object, not just this component.
		Destroy(base.gameObject);	
	}

    /// <summary>
    /// Normal flow is Dropping, Dropped, PickingUp, PickedUp; Dissapearing is entered from
    /// AutoDestroy and also ends in PickedUp.
    /// </summary>
    private enum LootState
    {
        Dropping,
        Dropped,
        PickingUp,
        PickedUp,
        Dissapearing,
    }
}
