/*
 * Runs a building where the player spends Tokens or Amber to receive a random equipment item, and
 * where a timed Amber discount can run. Update drives a three-state machine that plays the open or
 * closed sprite whenever WishingEnabled differs from the state last shown; an animation-event
 * callback then settles the state. Mission rewards count toward a discount, which becomes pending
 * once the count reaches the configured frequency. The pending discount starts on an open Update,
 * or after tree growth completes, unless a trader sale set the skip flag. MakeAWish filters
 * candidate items per category, weights them by price, turns the wish value into category drop
 * chances, then rolls a category and an item. Wishing, pending-item, counter and discount state
 * persist through the save dictionary.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This building doesn't collect currency.
/// The player can wish for items instead.
/// See EquipmentItem for a list of wishing well properties.
/// </summary>
public class WishingWell : Building
{
	private bool m_wishingEnabled;
	/// <summary>
	/// Tracks which sprite animation has been shown, so it can lag behind WishingEnabled while a
	/// transition is playing.
	/// </summary>
	private WishingWellState m_wishingWellState;

	/// <summary>
	/// Holds the wish FX instance while it plays; PlayWishAnimation uses it as a re-entry guard.
	/// Unity's overloaded null check makes it read as null once the object is destroyed in
	/// OnWishAnimationEnd.
	/// </summary>
	private UnityEngine.GameObject       m_wakabaWishingWellAnim;
	private UnityEngine.GameObject		 m_wishingWellOpeningAnim;
	/// <summary>
	/// Item from a wish that has not yet reached the inventory; it is saved by id and handed over
	/// by SendPendingWishItemToStorehouse.
	/// </summary>
	private EquipmentItem                m_pendingWishItem;

	/// <summary>
	/// Component found on the overlay icon that shows the discount percentage; set back to null
	/// when the text is cleared, so the next discount looks it up again.
	/// </summary>
	private BuildingCollect m_buildingCollect;

	/// <summary>
	/// Set by OnRewardGranted for non-acorn rewards and consumed by the next open Update through
	/// StartPendingDiscount.
	/// </summary>
	private bool m_pendingDiscount = false;
	/// <summary>
	/// Set when a trader sale starts; the next StartPendingDiscount clears it and returns without
	/// starting a discount.
	/// </summary>
	private bool m_skipDiscount = false;
	private bool m_discountActive = false;
	/// <summary>
	/// Counts qualifying mission rewards since the last discount ended or the last Amber wish; it
	/// is compared against the promo frequency.
	/// </summary>
	private int m_numMissionsWithoutDiscount = 0;
	/// <summary>
	/// EndDiscount sets this to DateTime.MinValue; it is only meaningful while m_discountActive is
	/// true.
	/// </summary>
	private System.DateTime m_discountStartTime;
	// Chached wish costs
	private int m_chacedTokeWishCost = int.MaxValue;
	/// <summary>
	/// Both cached costs stay at int.MaxValue until GetWishCost fills them, which Initialise does
	/// for both currencies.
	/// </summary>
	private int m_chacedAmberWishCost = int.MaxValue;

	/// <summary>
	/// Consumed by the next MakeAWish, which then resets it to None; None is never a category key,
	/// so it leads to a normal roll.
	/// </summary>
	private EEquipmentItemCategory m_forcedCategory = EEquipmentItemCategory.None;

	/// <summary>
	/// closed and open mean the matching sprite has been played; playingTransitionAnim covers the
	/// time until WishingWellEnableDisableCallBack fires.
	/// </summary>
	private enum WishingWellState
	{
		closed,
		playingTransitionAnim,
		open
	}

	/// <summary>
	/// Raised after the opening FX finishes and wishing has been enabled.
	/// </summary>
	public System.Action										OnOpeningAnimationEndEvent;
	/// <summary>
	/// Raised with this well after the wish FX is destroyed and the camera limit mode is popped.
	/// </summary>
	public System.Action<WishingWell>							OnWishAnimationEndEvent;
	/// <summary>
	/// True while either the opening or the wish FX object is alive; IsIdlingSpecific uses it to
	/// suppress the idle effect.
	/// </summary>
	private bool IsPlayingAnimation
	{
		get
		{
			// Add any animations we play
			return m_wakabaWishingWellAnim != null || m_wishingWellOpeningAnim != null;
		}
	}

	public EquipmentItem PendingWishItem
	{
		get { return m_pendingWishItem; }
	}

	public int NumMissionsWithoutDiscount
	{
		get { return m_numMissionsWithoutDiscount; }
	}

	public bool IsDiscountActive
	{
		get { return m_discountActive; }
	}

	public WishingWell(BuildingDescription desc, string strName) : base(desc, strName){}

	public bool WishingEnabled
	{
		get{ return m_wishingEnabled; }
		set{ m_wishingEnabled = value; }
	}

	/// <summary>
	/// Order matters: the open sprite is shown before the state is marked open, any item loaded
	/// from the save is delivered, and both wish costs are cached before callers read
	/// GetCachedWishCost.
	/// </summary>
	public override void	Initialise()
	{
		base.Initialise();

		WishingWellAnimationEvents animEvent = UnityObject.GetComponent<WishingWellAnimationEvents>();

		if(animEvent != null)
		{
			animEvent.EnableDisableEvent					+= WishingWellEnableDisableCallBack;
		}

		// If no sprite animation exists, the state read from the save is kept, and Update will
		// retry the transition.
		if(WishingEnabled)
		{
			exSpriteAnimation spriteAnimation = UnityObject.GetComponent<exSpriteAnimation>();
			if(spriteAnimation!=null)
			{
				spriteAnimation.Play("WishingWell_Open_0");
				m_wishingWellState												= WishingWellState.open;
			}
		}

		// Delivers an item left pending in the save, except in spectator mode.
		SendPendingWishItemToStorehouse();

		m_State = eState.eStateOperational;

		// The Amber cost uses the current discount multiplier, so a discount restored from the
		// save is priced in here.
		GetWishCost(Currencies.Type.Tokens);
		GetWishCost(Currencies.Type.Amber);

		MissionRewardsManager.OnRewardGranted									+= OnRewardGranted;

        MonoSingleton<TreeManager>.Instance.TraderManager.OnTraderSaleStarted	+= OnTraderSaleStarted;
	}

	/// <summary>
	/// Unsubscribes from both events added in Initialise; the trader handler is only removed when
	/// the TreeManager instance is non-null.
	/// </summary>
	public override void Finalise()
	{
		MissionRewardsManager.OnRewardGranted									-= OnRewardGranted;

		if(MonoSingleton<TreeManager>.Instance != null)
		{
            MonoSingleton<TreeManager>.Instance.TraderManager.OnTraderSaleStarted -= OnTraderSaleStarted;
		}

		base.Finalise();
	}

	protected override bool CanBeVisited()
	{
		return false;
	}

	public override bool IsOperational()
	{
		// The well is never operational while the current quest mission's map location id converts
		// to less than 8; otherwise the base rule decides.
		if(MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MapLocationID.ToInt() < 8)
			return false;
		
		return base.IsOperational();
	}

	protected override CollectFxType GetIdlingFxType()
	{
		// The promo variant of the shine effect is shown while a discount is active.
		return IsDiscountActive ? CollectFxType.WishingWellPromoShiney : CollectFxType.WishingWellShiney;
	}

	public override UnityEngine.Color GetOverlayIconColor()
	{
		if(IsDiscountActive)
		{
			return MonoSingleton<App>.Instance.ArtDB.Colours.WishingWellPromotionOverlayIcon;
		}

		return base.GetOverlayIconColor();
	}

	protected override bool IsIdlingSpecific()
	{
		if(IsOperational() == false)
		{
			return false;
		}

		// Shows the idle effect only when operational, with no FX playing, wishing enabled, and
		// either enough Tokens for a wish or an active discount. The Token cost is read from
		// GameDB directly, not from the cache.
		return !IsPlayingAnimation && WishingEnabled &&(MonoSingleton<App>.Instance.LRPlayer.Currencies.Tokens >= MonoSingleton<App>.Instance.GameDB.WishWithTokensCost() || IsDiscountActive);
	}

	/// <summary>
	/// Spawns the opening FX under the building at unit scale and zero offset. Wishing is only
	/// enabled when its end event reaches OnOpeningAnimationEnded.
	/// </summary>
	public void PlayWishingWellOpeningAnimation()
	{
		// Play the pour amber sound.
		MonoSingleton<SFXPlayer>.Instance.PlaySting("WishingWellUncover", "TreeMusic", true); 

		m_wishingWellOpeningAnim = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(FxManager.Instance.m_wishinWellOpeningAnimFX);
		UnityEngine.Transform animTransform = m_wishingWellOpeningAnim.transform;
		animTransform.parent = this.UnityObject.transform;
		animTransform.localScale = UnityEngine.Vector3.one;
		animTransform.localPosition = UnityEngine.Vector3.zero;

		WishingWellAnimationEvents animEvents = m_wishingWellOpeningAnim.GetComponentInChildren<WishingWellAnimationEvents>();
		if(animEvents != null)
		{
			animEvents.AnimEndEvent += OnOpeningAnimationEnded;
		}

		AddSpriteToNightTint(m_wishingWellOpeningAnim);
	}

	void OnOpeningAnimationEnded()
	{
		// Enabling here means the next Update sees closed plus enabled and plays the open sprite.
		WishingEnabled = true;
		UnityEngine.Object.Destroy(m_wishingWellOpeningAnim);

		if(OnOpeningAnimationEndEvent != null)
		{
			OnOpeningAnimationEndEvent();
		}
	}

	/// <summary>
	/// Spawns the wish FX and pushes a NoSnapBack camera limit, which OnWishAnimationEnd pops.
	/// Paying with Amber also resets the mission counter and ends any active discount, so the
	/// discount covers a single Amber wish.
	/// </summary>
	public void PlayWishAnimation(Currencies.Type currencyType)
	{
		// Prevent wishing and animating in parallel
		if(m_wakabaWishingWellAnim!=null)
		{
			return;
		}
		TreeCamera camera = UnityEngine.Camera.main.GetComponent<TreeCamera>();
		camera.PushLimitMode(TreeCamera.LimitMode.NoSnapBack);

		// Play the Wakaba Anim Sound
		MonoSingleton<SFXPlayer>.Instance.PlaySFX("MakeAWish"); 

		// Play the currency appropriate Wakaba anim instead of normal pour

		m_wakabaWishingWellAnim = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(FxManager.Instance.m_wakabaWishingWellAnimFX);
		UnityEngine.Transform animTransform = m_wakabaWishingWellAnim.transform;
		animTransform.parent = this.UnityObject.transform;
		animTransform.localScale = UnityEngine.Vector3.one;
		animTransform.localPosition = UnityEngine.Vector3.zero;	

		WakabaWishingWellFX wakabaFx = m_wakabaWishingWellAnim.GetComponentInChildren<WakabaWishingWellFX>() as WakabaWishingWellFX;
		if(wakabaFx != null)
		{
			// The FX is told which currency was used before it starts reporting its end.
			wakabaFx.WishWithAmber(currencyType == Currencies.Type.Amber);
			wakabaFx.OnAnimationEnd += OnWishAnimationEnd;
		}

		// Only Amber wishes use up the discount; a Token wish leaves the counter and the discount
		// untouched.
		if(currencyType == Currencies.Type.Amber)
		{
			m_numMissionsWithoutDiscount = 0;
			if(m_discountActive)
			{
				EndDiscount();
			}
		}
	}

	void OnWishAnimationEnd()
	{
		// Destroying the FX makes m_wakabaWishingWellAnim read as null again, which allows a new
		// wish and lets IsPlayingAnimation turn false.
		UnityEngine.Object.Destroy(m_wakabaWishingWellAnim);
		TreeCamera camera = UnityEngine.Camera.main.GetComponent<TreeCamera>();
		camera.PopLimitMode();

		if(OnWishAnimationEndEvent != null)
		{
			OnWishAnimationEndEvent(this);
		}
	}

	/// <summary>
	/// Returns false when the building object or its sprite animation is missing; Update then
	/// leaves the state unchanged and tries again on the next frame.
	/// </summary>
	private bool PlayWishingWellEnableDisableAnimation()
	{
		if(UnityObject != null)
		{
			exSpriteAnimation spriteAnimation = UnityObject.GetComponent<exSpriteAnimation>();
			if(spriteAnimation!=null)
			{
				string animationName = WishingEnabled ? "WishingWell_Open_0" : "WishingWell_Closed_0";
				spriteAnimation.Play(animationName);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Fired by the animation events when a transition ends; it sets the state from the current
	/// WishingEnabled, which may differ from the value when the transition began.
	/// </summary>
	private void WishingWellEnableDisableCallBack()
	{
		if(WishingEnabled)
		{
			m_wishingWellState = WishingWellState.open;
		}
		else
		{
			m_wishingWellState = WishingWellState.closed;
		}
	}

	/// <summary>
	/// Example: a save has state closed and wishing enabled. Update plays the open sprite and moves
	/// to playingTransitionAnim, the callback then sets open, and from then on discount handling
	/// runs each frame.
	/// </summary>
	public override void Update()
	{
		base.Update();

		// The state is only moved to playingTransitionAnim when the animation actually started, so
		// a failed start is retried.
		if((m_wishingWellState == WishingWellState.closed && WishingEnabled) || (m_wishingWellState == WishingWellState.open && !WishingEnabled))
		{
            bool result = PlayWishingWellEnableDisableAnimation();
			if (result == true)
            {
                m_wishingWellState = WishingWellState.playingTransitionAnim;
            }
		}

		// Discount start, expiry and label all wait until the well is shown open and wishing is
		// enabled.
		if(m_wishingWellState == WishingWellState.open && WishingEnabled)
		{
			if(m_pendingDiscount)
			{
				StartPendingDiscount();
			}

			// Only used when a discount is active; otherwise m_discountStartTime is not a real
			// start time.
			float remainingMins = RemainingDiscountMins();

			if(IsDiscountActive && remainingMins <= 0)
			{
				EndDiscount();
			}
			else
			{
				// Need to add the discount text
				if(m_buildingCollect == null && m_overlayIcon != null)
				{
					m_buildingCollect = m_overlayIcon.GetComponent<BuildingCollect>();
				}
				
				if(m_buildingCollect != null)
				{
					if(IsDiscountActive && remainingMins > 0)
					{
						UnityEngine.Quaternion rot = new UnityEngine.Quaternion();
						// Tilts the discount text by 6.4 degrees about the z axis.
						rot.eulerAngles = new UnityEngine.Vector3(0, 0, 6.4f);
						m_buildingCollect.TextScaler.localRotation = rot;

						// Shows the fraction taken off the price. Example: a WishingWellDiscount
						// multiplier of 0.5 gives (1 - 0.5) * 100 = 50, which is shown as "50%".
						m_buildingCollect.TextField.text = (1f - MonoSingleton<App>.Instance.GameDB.PromoPriceData.WishingWellDiscount) * 100f + "%";
					}
					else
					{
						// Clears the label and drops the reference, so a later discount fetches
						// the component from whatever icon exists then.
						m_buildingCollect.TextField.text = string.Empty;
						m_buildingCollect = null;
					}
				}
			}
		}
	}

	public override bool SecondaryFunctionEnable()
	{
		// Both radial functions stay unavailable until wishing is enabled.
		return WishingEnabled && base.SecondaryFunctionEnable();
	}

	public override bool PrimaryFunctionEnable()
	{
		return WishingEnabled && base.PrimaryFunctionEnable();
	}

	public override bool IsRadialVisible (eMenuItemFunction radialfunction)
	{
		// Primary and secondary items are hidden while wishing is disabled; every radial item is
		// hidden in spectator mode.
		bool isInEnablingState = true;
		if(radialfunction == eMenuItemFunction.BuildingPrimaryFunction || radialfunction == eMenuItemFunction.BuildingSecondaryFunction)
		{
			isInEnablingState = WishingEnabled;
		}

		return !SocialManager.Instance.IsSpectatorMode && isInEnablingState && base.IsRadialVisible(radialfunction);
	}

	public void SendPendingWishItemToStorehouse()
	{
		// In spectator mode the item stays pending and remains in the save.
		if(m_pendingWishItem != null && !SocialManager.Instance.IsSpectatorMode)
		{
			MonoSingleton<App>.Instance.PlayerInventory.AddEquipmentItem(m_pendingWishItem.id, true);
			m_pendingWishItem = null;
		}
	}

	protected override bool OnTapSpecific()
	{
		// A tap is only handled while a wished item waits for delivery.
		return m_pendingWishItem != null;
	}
	
	/// <summary>
	/// Has no effect when a discount is already running. Otherwise it records the start time,
	/// reprices Amber with the discount multiplier, and destroys the current overlay icon.
	/// </summary>
	private void StartDiscount()
	{
		if(!IsDiscountActive)
		{
			m_discountActive = true;
			m_discountStartTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
			GetWishCost(Currencies.Type.Amber);

			if(m_overlayIcon != null)
			{
				UnityEngine.Object.Destroy(m_overlayIcon);
				m_overlayIcon = null;
			}

			LittleRaidersAnalytics.Instance.LR_WishingWellSaleStarted();
		}
	}

	/// <summary>
	/// Resets the counter and start time and reprices Amber at full cost. It is called on expiry
	/// and on an Amber wish.
	/// </summary>
	private void EndDiscount()
	{
		m_discountActive = false;
		m_numMissionsWithoutDiscount = 0;
		m_discountStartTime = System.DateTime.MinValue;
		GetWishCost(Currencies.Type.Amber);

		if(m_overlayIcon != null)
		{
			UnityEngine.Object.Destroy(m_overlayIcon);
			m_overlayIcon = null;
		}
	}

	void OnTraderSaleStarted()
	{
		m_skipDiscount = true;
	}

	/// <summary>
	/// Counts a reward only when wishing is enabled, the level is neither Quest nor Undefined, no
	/// discount is running, and the frequency is not -1. Example: with frequency 3, the third
	/// qualifying reward brings the counter to 3 and schedules a discount. The counter is not reset
	/// here.
	/// </summary>
	void OnRewardGranted(MissionReward reward)
	{
		PricesPromo promoData = MonoSingleton<App>.Instance.GameDB.PromoPriceData;

		if(WishingEnabled &&
		   reward.level != DifficultyLevel.Quest &&
		   reward.level != DifficultyLevel.Undefined && 
		   !IsDiscountActive && 
		   promoData.WishingWellDiscountFrequency > -1)
		{
			m_numMissionsWithoutDiscount++;

			if(m_numMissionsWithoutDiscount >= promoData.WishingWellDiscountFrequency)
			{
				// A skip flag left by a trader sale that has already ended is dropped, so only a
				// sale still running suppresses this discount.
				if(m_skipDiscount && !MonoSingleton<TreeManager>.Instance.TraderManager.IsSaleActive)
				{
					m_skipDiscount = false;
				}

				// For acorn rewards the start is deferred until tree growth completes; other
				// rewards let the next open Update start it.
				if(reward.type == RewardType.Acorn)
				{
					TreeStructure.OnTreeGrowCompled += StartPendingDiscount;
				}
				else
				{
					m_pendingDiscount = true;
				}
			}
		}
	}

	/// <summary>
	/// Removes itself from the tree-growth event first; in C#, removing a handler that was never
	/// added has no effect. A pending skip flag cancels this one discount and is cleared.
	/// </summary>
	void StartPendingDiscount()
	{
		TreeStructure.OnTreeGrowCompled -= StartPendingDiscount;

		m_pendingDiscount = false;
		if(m_skipDiscount)
		{
			m_skipDiscount = false;
			return;
		}

		StartDiscount();

		ZoomOnWishingWell();

	}

	/// <summary>
	/// Configured duration minus minutes elapsed. Example: a 60-minute discount started 45 minutes
	/// ago gives 15; zero or less makes Update end it.
	/// </summary>
	float RemainingDiscountMins()
	{
		float remainingMins = MonoSingleton<App>.Instance.GameDB.PromoPriceData.WishingWellDiscountDuration - MonoSingleton<App>.Instance.GameTimer.GetMinsSince(m_discountStartTime);
		return remainingMins;
	}

	/// <summary>
	/// Returns the value stored by the last GetWishCost call; any currency other than Tokens or
	/// Amber, or a cost not yet computed, gives int.MaxValue.
	/// </summary>
	public int GetCachedWishCost(Currencies.Type currency)
	{
		if ( currency == Currencies.Type.Tokens)
		{
			return m_chacedTokeWishCost;
		}
		else if ( currency == Currencies.Type.Amber)
		{
			return m_chacedAmberWishCost;
		}

		return int.MaxValue;
	}

	// Will only compute cost again on changes,
	// otherwise it will return the cached cost
	public int GetWishCost(Currencies.Type currency)
	{
		// Recomputes the cost on every call and refreshes the cache as well. Example for Amber: a
		// base cost of 25 with a 0.5 multiplier gives floor(12.5) = 12. Other currencies return
		// int.MaxValue and change no cache.
		int amount = int.MaxValue;
		if ( currency == Currencies.Type.Tokens)
		{
			amount = MonoSingleton<App>.Instance.GameDB.WishWithTokensCost();
			m_chacedTokeWishCost = amount;
		}
		else if ( currency == Currencies.Type.Amber)
		{
			amount = (int)UnityEngine.Mathf.Floor( MonoSingleton<App>.Instance.GameDB.WishWithAmberCost() * GetDiscountMultiplier());
			m_chacedAmberWishCost = amount;
		}

		return amount;
	}

	float GetDiscountMultiplier()
	{
		// WishingWellDiscount is a price multiplier, so 1 means full price.
		return IsDiscountActive ? MonoSingleton<App>.Instance.GameDB.PromoPriceData.WishingWellDiscount : 1f;
	}

	void ZoomOnWishingWell()
	{
		TreeStructure.OnTreeGrowCompled -= ZoomOnWishingWell;

		// Zooms the main TreeCamera to the building's world position.
		TreeCamera camera = UnityEngine.Camera.main.GetComponent<TreeCamera>();
		camera.ZoomIn(this.UnityObject.transform.position);
	}

	protected override string TaskTimeString(float mins)
	{
		if(IsDiscountActive)
		{
			// While discounted, the building timer reads as a sale-end countdown, with the
			// STRING_NOW label when time runs out.
			return StringLocalisation.Localise("STRING_TRADER_SALE_END") + " " + TimeString.GetFormatedTimeString(mins, "STRING_NOW");
		}

		return base.TaskTimeString(mins);
	}

	protected override bool GetBuildingTaskTimeLeft(out float minutesLeft)
	{
		if(IsDiscountActive)
		{
			// Reports the discount's remaining minutes in place of the base task timer.
			minutesLeft = RemainingDiscountMins();
			return true;
		}
		return base.GetBuildingTaskTimeLeft(out minutesLeft);
	}
	
	public void SetPendingWishItem(EquipmentItem item)
	{
		// Stores the item without delivering it; delivery happens through
		// SendPendingWishItemToStorehouse.
		m_pendingWishItem = item;
	}


	
	/// <summary>
	/// Has an empty body, so the argument strings built at each call are discarded.
	/// </summary>
	private void DebugLog(string str)
	{
	}

	public void ForceNextWishItemCategory(EEquipmentItemCategory category)
	{
		// The category is honoured only if it is one of the four keys MakeAWish builds.
		m_forcedCategory = category;
	}

	public void DebugWish(int numWishes)
	{
		// Each wish is rolled at the Amber tables and added straight to the inventory, with no
		// cost, animation or pending item.
		for(int i = 0; i < numWishes; i++)
		{
			var item = MakeAWish(Currencies.Type.Amber);
			MonoSingleton<App>.Instance.PlayerInventory.AddEquipmentItem(item, true);
		}
	}

	/// <summary>
	/// Steps must run in this order: per-item award chances, then each category's weighted average
	/// (which reads those chances), then category drop chances (which read the averages), then a
	/// roll for a category and an item.
	/// </summary>
	public EquipmentItem MakeAWish(Currencies.Type currency)
	{
		WishingWellData wwd = MonoSingleton<App>.Instance.GameDB.GetWishingWellDataForCurrency(currency);
		
		Dictionary<WishCategory, List<WishItem>> possibleWishItems = GetPossibleWishDropItems(wwd);
		
		foreach(List<WishItem> itemsList in possibleWishItems.Values)
		{
			// Fills each item's awardChance within its category list.
			CalculateItemsAwardChance(itemsList);
			DebugLog("************ END ITEMS AWARD CHANCES *********************** ");
			foreach(WishItem it in itemsList)
			{
				DebugLog(StringLocalisation.Localise(it.item.name) + " awardChance: " + it.awardChance);
			}
			DebugLog("************ ITEMS AWARD CHANCES *********************** ");
		}
		
		
		Dictionary<EEquipmentItemCategory, WishCategory> categoryIndex = new Dictionary<EEquipmentItemCategory, WishCategory>();
		
		DebugLog("************END ITEM CATEGORIES WEIGHTEDAVERAGEVALUES *********************** ");
		
		foreach(WishCategory category in possibleWishItems.Keys)
		{
			// Every call adds Standard, Master, Enchanted and Legendary once each, so
			// CalculateCategoryDropChances can index all four.
			categoryIndex.Add(category.itemCategory, category);
			CalculateCategoryAverageValue(category, possibleWishItems[category]);
			
			DebugLog("Category:" + category.itemCategory.ToString() + " weightedAverageValue: " + category.weightedAverageValue);
		}
		
		
		DebugLog("************ ITEM CATEGORIES WEIGHTEDAVERAGEVALUES *********************** ");

		CalculateCategoryDropChances(categoryIndex,possibleWishItems, wwd);

		WishCategory wishedCategory = null;

		// A forced category bypasses the random roll for one wish and is then cleared.
		if(categoryIndex.ContainsKey(m_forcedCategory))
		{
			wishedCategory = categoryIndex[m_forcedCategory];
			m_forcedCategory = EEquipmentItemCategory.None;
		}
		else
		{
			wishedCategory = RollForCategory(categoryIndex);
		}

		DebugLog("Extracted category:"+wishedCategory.itemCategory.ToString());

		// RollForItem returns null when the chosen category has no candidates, for example when
		// every unique item is already owned.
		WishItem wishedItem = RollForItem(possibleWishItems[wishedCategory]);

		if(wishedItem == null)
		{
			// If wishedItem is null this might be because the player already owns all possible
			// weapons that the wish well will allow them to receive for the category that
			// was randomly selected by the roll above. If that is the case, pick a weapon from
			// the category which has no items that are lower level than someone can equip. This
			// will almost always pick base weapons. 
			int minLevel = 0;
			MonoSingleton<App>.Instance.GameDB.HighestEquipmentItemOfCategory(wishedCategory.itemCategory, out minLevel);

			List<Character> characters = MonoSingleton<App>.Instance.CharacterManager.GetHighestLevelCharacterOfEachClass();

			// Want to choose an item lower than the level of any character. Only include characters
			// that can use available kinds of weapons.
			for(int i = 0; i < characters.Count; ++i)
			{
				CharacterCurrentData data = characters[i].CharacterData;

				// getting buy types also includes their default at level 0 though.
				List<EItemType> buyTypes = new List<EItemType>(new EItemType[] {data.GetPrimaryEquipment().type, data.GetSecondaryEquipment().type});

				int itemLevel = 1000;
				MonoSingleton<App>.Instance.GameDB.LowestEquipmentItemOfCategory(wishedCategory.itemCategory, out itemLevel, buyTypes);

				// If two characters found items belonging to the selected category that they can
				// actually equip, choose the level of the highest item. Otherwise we end up with weirder
				// base weapons since any items lower than one of the character levels would have been
				// unequipable.
				if(itemLevel > data.Level && itemLevel < minLevel)
				{
					minLevel = itemLevel;
				}
			}

			// The fallback rolls among the items GameDB returns for this category at minLevel.
			List<EquipmentItem> queriedItems = MonoSingleton<App>.Instance.GameDB.QueryEquipmentItemsOfCategoryAndLevel(wishedCategory.itemCategory, minLevel);
			List<WishItem> wishableItems = new List<WishItem>();
			
			foreach(EquipmentItem item in queriedItems)
			{
				wishableItems.Add(new WishItem(item));
			}

			wishedItem = RollForItem(wishableItems);
		}

		DebugLog("Extracted item:"+StringLocalisation.Localise(wishedItem.item.name));
		
		return wishedItem.item;
	}

	/// <summary>
	/// Needs all four category keys. Standard and Master first share a split derived from the wish
	/// value; then Legendary, Enchanted, Master and Standard receive chances in turn, each clamped
	/// to its configured range. The chances need not sum to 1, because RollForCategory draws
	/// against their total.
	/// </summary>
	void CalculateCategoryDropChances(Dictionary<EEquipmentItemCategory, WishCategory> categoryIndex, Dictionary<WishCategory, List<WishItem>> droppableItems, WishingWellData wwd)
	{
		WishCategory master = categoryIndex[EEquipmentItemCategory.Master];
		WishCategory standard = categoryIndex[EEquipmentItemCategory.Standard];
		
		float aggregateItemChance = 0;
		if(master.weightedAverageValue > wwd.maxMasterAveragePriceBeforeUsingCrafted)
		{
			// Example: wishValue 10, master average 12, standard average 4 gives (9 - 12) / (4 -
			// 12) = 0.375. When the master average is not above the threshold, this stays 0.
			aggregateItemChance = (0.9f*wwd.wishValue - master.weightedAverageValue) / (standard.weightedAverageValue - master.weightedAverageValue);
		}
		
		DebugLog("Crafted/Master aggregate drop chance: "+ aggregateItemChance);
		 
		// Clamps the Standard share into [minCraftChance, min(maxCraftChance, 1 -
		// minMasterChance)]. With 0.1, 0.8 and 0.1, the 0.375 above is kept, leaving Master 0.625.
		float craftedChance = UnityEngine.Mathf.Max(wwd.minCraftChance, UnityEngine.Mathf.Min(wwd.maxCraftChance, UnityEngine.Mathf.Min(1f-wwd.minMasterChance, aggregateItemChance)));
		
		standard.dropChance = craftedChance;
		
		master.dropChance = 1f-craftedChance;
		
		DebugLog("CraftedToMaster drop chance: "+ standard.dropChance);
		
		DebugLog("MasterToCraftd drop chance: "+ master.dropChance);
		
		
		// Expected value of the Master/Standard blend: 12 * 0.625 + 4 * 0.375 = 9 in the example.
		float masterAndCraftedAverage = ((master.weightedAverageValue*master.dropChance)+(standard.weightedAverageValue*standard.dropChance));
		
		WishCategory legendary = categoryIndex[EEquipmentItemCategory.Legendary];
		WishCategory enchanted = categoryIndex[EEquipmentItemCategory.Enchanted];

		
		// Legendary
		
		if(droppableItems[legendary].Count == 0)
		{
			legendary.dropChance = 0f;
		} 
		else
		{
			// Interpolates where the wish value falls between the blend and the Legendary average.
			// Example: (10 - 9) / (50 - 9) ≈ 0.024 before clamping.
			float legendaryChance = (wwd.wishValue - masterAndCraftedAverage) / (legendary.weightedAverageValue - masterAndCraftedAverage);

			legendary.dropChance = UnityEngine.Mathf.Clamp(legendaryChance, wwd.minLegendaryChance, wwd.maxLegendaryChance);
		}
		
		// Enchanted
		
		if(droppableItems[enchanted].Count == 0)
		{
			enchanted.dropChance = 0f;
		} 
		else
		{
			float enchantedChance = 0;
			
			// Enchanted items cheaper on average than the wish value take all the share Legendary
			// leaves; dearer ones are interpolated like Legendary.
			if(enchanted.weightedAverageValue < wwd.wishValue)
			{
				enchantedChance = 1f-legendary.dropChance;
			}
			else
			{
				enchantedChance = (wwd.wishValue - masterAndCraftedAverage) / (enchanted.weightedAverageValue - masterAndCraftedAverage);
			}

			enchanted.dropChance = UnityEngine.Mathf.Clamp(enchantedChance, wwd.minEnchantedChance, wwd.maxEnchantedChance);
		}
		
		// Master/Crafted
		
		if(droppableItems[master].Count == 0)
		{
			master.dropChance = 0f;
		}
		else
		{
			// Master keeps its earlier split of whatever Legendary and Enchanted leave, then is
			// clamped.
			float craftedMasterChance = (1f-legendary.dropChance-enchanted.dropChance)*master.dropChance;
			
			master.dropChance = UnityEngine.Mathf.Clamp(craftedMasterChance, wwd.minMasterChance, wwd.maxMasterChance);
		}
		
		
		
		// Cralted - needs to account for the fact that master can have a non zero drop chance even
		// when there are no items to drop. 
		
		if(master.weightedAverageValue >= wwd.maxMasterAveragePriceBeforeUsingCrafted)
		{
			standard.dropChance = (1f-(legendary.dropChance+enchanted.dropChance+master.dropChance));
			
			standard.dropChance = UnityEngine.Mathf.Clamp(standard.dropChance, 0f, 1f);
		}
		else
		{
			standard.dropChance = 0f;
		}
		
		DebugLog("********* END FINAL CATEGORY DROP CHANCES *************");
		
		DebugLog("LegendaryCategory DropChance: "+ legendary.dropChance);
		
		DebugLog("EnchantedCategory DropChance: "+ enchanted.dropChance);
		
		DebugLog("MasterCategory DropChance: "+ master.dropChance);
		
		DebugLog("CraftedCategory DropChance: "+ standard.dropChance);
		
		DebugLog("********* FINAL CATEGORY DROP CHANCES *************");
	}

	/// <summary>
	/// Always returns all four categories; a category whose maximum chance is not above zero gets
	/// an empty list, and that empty list zeroes its drop chance later.
	/// </summary>
	Dictionary<WishCategory, List<WishItem>> GetPossibleWishDropItems(WishingWellData wwd)
	{
		Dictionary<WishCategory, List<WishItem>> droppableItems = new Dictionary<WishCategory, List<WishItem>>();
		
		// Candidates are judged against the highest-level character of each class.
		List<Character> referenceCharacters = MonoSingleton<App>.Instance.CharacterManager.GetHighestLevelCharacterOfEachClass();
		
		DebugLog("********************** END FILTERING CRAFT ITEMS *****************************************");
		if(wwd.maxCraftChance > 0)
		{
			// First the crafted ones
			List<EquipmentItem> queriedCraftedItems = MonoSingleton<App>.Instance.GameDB.QueryEquipmentItemsOfCategory(EEquipmentItemCategory.Standard);
			
			List<WishItem> filteredCraftedItems = ApplyFilterRules(queriedCraftedItems, referenceCharacters, wwd, EEquipmentItemCategory.Standard);
			
			droppableItems.Add(new WishCategory(EEquipmentItemCategory.Standard), filteredCraftedItems);
		}
		else
		{
			DebugLog("None added as maxCraftChance was zero in WishingWellDB!");
			droppableItems.Add(new WishCategory(EEquipmentItemCategory.Standard), new List<WishItem>(0));
		}
		
		DebugLog("********************** FILTERING CRAFT ITEMS *****************************************");
		
		DebugLog("********************** END FILTERING MASTER ITEMS *****************************************");
		if(wwd.maxMasterChance > 0)
		{
			// Second the master ones
			List<EquipmentItem> queriedMasterItems = MonoSingleton<App>.Instance.GameDB.QueryEquipmentItemsOfCategory(EEquipmentItemCategory.Master);
			
			List<WishItem> filteredMasterItems = ApplyFilterRules(queriedMasterItems, referenceCharacters, wwd, EEquipmentItemCategory.Master);
			
			droppableItems.Add(new WishCategory(EEquipmentItemCategory.Master), filteredMasterItems);
		}
		else
		{
			DebugLog("None added as maxMasterChance was zero in WishingWellDB!");
			droppableItems.Add(new WishCategory(EEquipmentItemCategory.Master), new List<WishItem>(0));
		}
		
		
		DebugLog("********************** FILTERING MASTER ITEMS *****************************************");
		
		DebugLog("********************** END FILTERING ENCHANTED ITEMS *****************************************");
		if(wwd.maxEnchantedChance > 0)
		{
			// Third the enchanted ones
			
			List<EquipmentItem> queriedEnchantedItems = MonoSingleton<App>.Instance.GameDB.QueryEquipmentItemsOfCategory(EEquipmentItemCategory.Enchanted);

			List<WishItem> filteredEnchantedItems = ApplyFilterRules(queriedEnchantedItems, referenceCharacters, wwd, EEquipmentItemCategory.Enchanted);
			
			droppableItems.Add(new WishCategory(EEquipmentItemCategory.Enchanted), filteredEnchantedItems);
		}
		else
		{
			DebugLog("None added as maxEnchantedChance was zero in WishingWellDB!");
			droppableItems.Add(new WishCategory(EEquipmentItemCategory.Enchanted), new List<WishItem>(0));
		}
		DebugLog("********************** FILTERING ENCHANTED ITEMS *****************************************");
		
		DebugLog("********************** END FILTERING LEGENDARY ITEMS *****************************************");
		if(wwd.maxLegendaryChance > 0)
		{
			// Fourth the legendary ones
			List<EquipmentItem> queriedLegendaryItems = MonoSingleton<App>.Instance.GameDB.QueryEquipmentItemsOfCategory(EEquipmentItemCategory.Legendary);

			List<WishItem> filteredLegendaryItems = ApplyFilterRules(queriedLegendaryItems, referenceCharacters, wwd, EEquipmentItemCategory.Legendary);
			
			droppableItems.Add(new WishCategory(EEquipmentItemCategory.Legendary), filteredLegendaryItems);
		}
		else
		{
			DebugLog("None added as maxLegendaryChance was zero in WishingWellDB!");
			droppableItems.Add(new WishCategory(EEquipmentItemCategory.Legendary), new List<WishItem>(0));
		}
		DebugLog("********************** FILTERING LEGENDARY ITEMS *****************************************");
		
		
		return droppableItems;
	}
	
	/// <summary>
	/// Weights each item by sumPrices / price, then normalises, so cheaper items are more likely.
	/// Example: prices 1 and 3 give weights 4 and 4/3, hence chances 0.75 and 0.25. An empty list
	/// is left untouched.
	/// </summary>
	void CalculateItemsAwardChance(List<WishItem> whishItems)
	{
		float sumPrices = 0;
		
		foreach(WishItem whishItem in whishItems)
		{
			sumPrices += whishItem.item.dollarEquivalentPrice;
		}
		
		foreach(WishItem whishItem in whishItems)
		{
			whishItem.weightFactor = sumPrices / whishItem.item.dollarEquivalentPrice;
		}
		
		float sumWeightFactors = 0;
		
		foreach(WishItem whishItem in whishItems)
		{
			sumWeightFactors += whishItem.weightFactor;
		}
		
		foreach(WishItem whishItem in whishItems)
		{
			whishItem.awardChance = whishItem.weightFactor / sumWeightFactors;
		}
	}
	
	/// <summary>
	/// Expected price under the award chances; in the example 1 * 0.75 + 3 * 0.25 = 1.5. An empty
	/// list yields 0.
	/// </summary>
	void CalculateCategoryAverageValue(WishCategory category,  List<WishItem> whishItems)
	{
		float categoryAverageValue = 0;
		foreach(WishItem whishItem in whishItems)
		{
			categoryAverageValue += whishItem.item.dollarEquivalentPrice * whishItem.awardChance;
		}
		
		category.weightedAverageValue = categoryAverageValue;
	}
	
	/// <summary>
	/// Draws a key in [0, total] and walks the sorted categories until the running sum reaches it.
	/// If every chance is zero, the key is 0 and the first sorted category is returned.
	/// </summary>
	WishCategory RollForCategory(Dictionary<EEquipmentItemCategory, WishCategory> categoryIndex)
	{
		float totalValues = 0;
		
		List<WishCategory> sortedCategories = new List<WishCategory>();
		
		foreach(WishCategory category in categoryIndex.Values)
		{
			totalValues += category.dropChance;
			sortedCategories.Add(category);
		}
		
		sortedCategories.Sort();
		
		float randomKey = UnityEngine.Random.Range(0, totalValues);
		
		float sum = 0;
		
		List<WishCategory> possibleWishes = sortedCategories;
		
		foreach(WishCategory wishingCategory in possibleWishes)
		{
			sum += wishingCategory.dropChance;
			
			if(randomKey <= sum)
			{
				return wishingCategory;
			}
		}
		
		return null;
	}
	
	
	
	/// <summary>
	/// Walks the list in its given order, accumulating awardChance until the running sum reaches a
	/// key drawn in [0, total]. An empty list returns null.
	/// </summary>
	WishItem RollForItem(List<WishItem> items)
	{
		float totalValues = 0;
		
		List<WishItem> sortedItems = new List<WishItem>();
		
		foreach(WishItem whishItem in items)
		{
			totalValues += whishItem.awardChance;
			sortedItems.Add(whishItem);
		}
		
		sortedItems.Sort();
		
		float randomKey = UnityEngine.Random.Range(0, totalValues);
		
		float sum = 0;
		
		List<WishItem> possibleWishes = items;
		
		foreach(WishItem wishingItem in possibleWishes)
		{
			sum += wishingItem.awardChance;
			
			if(randomKey <= sum)
			{
				return wishingItem;
			}
		}
		
		return null;
	}
	
	
	// Filter item by level criteria and removal of the ones the player already has or has equipped on a tree inhabitant
	List<WishItem> ApplyFilterRules(List<EquipmentItem> items, List<Character> referenceCharacters, WishingWellData wwd, EEquipmentItemCategory category)
	{
		// An item passes when it can be wished, has a positive price, and has a level requirement
		// within [refLevel - maxLevelBelow, refLevel] of the highest-level reference character
		// able to use it. Example: refLevel 20 with maxLevelBelow 5 keeps levels 15 to 20. The
		// positive price also keeps CalculateItemsAwardChance from dividing by zero.
		List<WishItem> levelFilteredItems = new List<WishItem>();
		
		// First we apply the level filters
		foreach(EquipmentItem it in items)
		{
			if(it.canBeWished && it.dollarEquivalentPrice > 0)
			{
				List<Character> teamOfCharactersThatCanEquipIt = referenceCharacters.Where(ch => ch.CanUse(it, false)).ToList();
				
				Character referenceCharacter = MonoSingleton<App>.Instance.CharacterManager.GetHighestLevelCharacter(teamOfCharactersThatCanEquipIt);
				
				if(referenceCharacter != null)
				{
					DebugLog("Highest Level Character for item:"+StringLocalisation.Localise(it.name)+" is "+referenceCharacter.DisplayName);
					
					int referenceLevel = referenceCharacter.CharacterData.Level;
					
					if( it.levelRequirement <= referenceLevel && it.levelRequirement >= (referenceLevel - wwd.maxLevelBelow))
					{
						levelFilteredItems.Add(new WishItem(it));
					}
				}
				else
				{
					DebugLog("No Characters can currently use item:"+StringLocalisation.Localise(it.name));
				}
			}
		}
		
		
		// Enchanted and Legendary items are dropped once copies held in the inventory, plus copies
		// equipped by inhabitants who can use the item, reach the number of such inhabitants.
		// Example: 2 users with 1 stored and 1 equipped copy gives 2 >= 2, so the item is removed.
		// An item no inhabitant can use has 0 >= 0 and is always removed.
		if((category == EEquipmentItemCategory.Enchanted || category == EEquipmentItemCategory.Legendary) && levelFilteredItems.Count > 0)
		{
			List<EquipmentItem> playerOwnedWeapons = MonoSingleton<App>.Instance.PlayerInventory.EquipmentItems.Where(
				it => it.m_itemData.equipmentItemCategory == category).Select(it => it.m_itemData).ToList();
			
			List<WishItem> filteredPendingItems = new List<WishItem>();
			
			List<Character> citizens = MonoSingleton<App>.Instance.CharacterManager.GetAllTreeInhabitants();
			
			foreach(WishItem pendingItem in levelFilteredItems)
			{
				int playerOwnedCounter = 0;
				int totalEquippableCounter = 0;
				
				// Count the copies of this item in the player's inventory
				foreach(EquipmentItem it in playerOwnedWeapons)
				{
					if(it.id == pendingItem.item.id)
					{
						playerOwnedCounter += 1;
					}
				}
				
				// Also we'll need to write in the list each equippable weapon that is already equipped by a character in the tree
				foreach(Character citizen in citizens)
				{
					if(citizen.CanUse(pendingItem.item, true))
					{
						totalEquippableCounter += 1;
						
						List<EquipmentItem> equippedItemsByCharacter = new List<EquipmentItem>();
						
						equippedItemsByCharacter.Add(citizen.CharacterData.GetPrimaryEquipment());
						equippedItemsByCharacter.Add(citizen.CharacterData.GetSecondaryEquipment());
						
						foreach(EquipmentItem it in equippedItemsByCharacter)
						{
							// Equipped copies are only counted for inhabitants who can use the
							// item, matching the totalEquippableCounter they add to.
							if(it != null && it.id == pendingItem.item.id)
							{
								playerOwnedCounter += 1;
							}
						}
					}
				}
				
				bool isUnique = playerOwnedCounter < totalEquippableCounter;
				
				if(!isUnique)
				{
					filteredPendingItems.Add(pendingItem);
				}
			}
			
			// Items are removed after the scan so the list is not changed while it is being
			// enumerated.
			foreach(WishItem fItem in filteredPendingItems)
			{
				levelFilteredItems.Remove(fItem);
			}
		}
		
		return levelFilteredItems;
	}
	
	/// <summary>
	/// The pending item is stored by id, with an empty string when there is none; the discount
	/// start is written through the elapsed-time helper.
	/// </summary>
	protected override void OnWriteSaveData()
	{
		base.OnWriteSaveData();

        OBROFENSaveData.Dico.SetValue("wishingEnabled", WishingEnabled);
        OBROFENSaveData.Dico.SetValue("wishingWellState", (int)m_wishingWellState);

		string pending_item_id = string.Empty;
		if(m_pendingWishItem != null)
		{
			pending_item_id = m_pendingWishItem.id;
		}		

        OBROFENSaveData.Dico.SetValue("pendingWishItemId", pending_item_id);

        OBROFENSaveData.Dico.SetValue("NumMissionsWithoutDiscount", m_numMissionsWithoutDiscount);
        OBROFENSaveData.Dico.SetValue("DiscountActive", m_discountActive);
		OBROFENSaveHelper.WriteElapsedTimeData("DiscountElapsedTime", m_discountStartTime);
	}
	
	protected override void OnReadSaveData()
	{
		base.OnReadSaveData();

        // Missing keys fall back to disabled, closed, no pending item, zero missions and no
        // discount.
        WishingEnabled = OBROFENSaveData.Dico.GetValue<bool>("wishingEnabled", false);
        m_wishingWellState = (WishingWellState)OBROFENSaveData.Dico.GetValue<int>("wishingWellState", (int)WishingWellState.closed);

        string pending_item_id = OBROFENSaveData.Dico.GetValue<string>("pendingWishItemId", string.Empty);

		// An empty id leaves m_pendingWishItem as it was; otherwise the item is looked up in
		// GameDB.
		if(pending_item_id != string.Empty)
		{
			m_pendingWishItem = MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>(pending_item_id);
		}

        m_numMissionsWithoutDiscount = OBROFENSaveData.Dico.GetValue<int>("NumMissionsWithoutDiscount", 0);
        m_discountActive = OBROFENSaveData.Dico.GetValue<bool>("DiscountActive", false);

		// The start time is restored only for an active discount, so RemainingDiscountMins resumes
		// from the saved elapsed time.
		if(m_discountActive)
		{
			m_discountStartTime = OBROFENSaveHelper.ReadElapsedTimeData("DiscountElapsedTime", "DiscountStartTime", false);
		}
	}
}
