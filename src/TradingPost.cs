/*
 * A building that, once unlocked, holds three trade requests, replaces each one when it expires,
 * and lets the player submit a request by giving up the listed equipment items. Initialise fills
 * empty slots and subscribes to inventory changes. Each inventory change, replacement or
 * submission recounts how many requests can be submitted. That count feeds the notification text
 * and, through a flag read in Update, the collect overlay icon. ComputeTradeRequest builds new
 * requests from a weighted reward draw, a customer not already in use, and item orders sized to
 * time and silver targets from map section data, and lock state, completed count and requests go
 * to save data.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;

public class TradingPost : Building
{
    /// <summary>
    /// Raised with the old request and its replacement by Update, both on expiry and on the debug
    /// refresh; the replacement made inside SubmitTradeRequest does not raise it.
    /// </summary>
    public static Action<TradeRequest, TradeRequest>	OnNewTradeRequestSpawned;
	/// <summary>
	/// Raised by Unlock only on the change from locked to unlocked, so at most once per unlock.
	/// </summary>
	public static Action						OnTradingPostUnlocked;
	public static Action<TradeRequest>			OnTradeRequestCompleted;
    /// <summary>
    /// Raised after building work begins and after construction is collected.
    /// </summary>
    public static Action						OnBuildingOperationalStateChanged;

	/// <summary>
	/// Starts true; while locked, Update returns at once, meshes are hidden, OnTapSpecific returns
	/// true and no request is counted as ready.
	/// </summary>
	private bool								m_locked				= true;
	/// <summary>
	/// Three slots; Update casts the slot index to DifficultyLevel when it refills a slot, so index
	/// 0 gets difficulty 0, and so on.
	/// </summary>
	protected TradeRequest[]					m_TradeRequests			= new TradeRequest[3];
	
	/// <summary>
	/// Total of submitted requests; incremented just before being passed to analytics and kept in
	/// save data.
	/// </summary>
	private int									m_completedRequestsCount = 0;

	/// <summary>
	/// Last recount result, compared with each new one so the overlay flag is raised only when the
	/// answer changes.
	/// </summary>
	private bool												m_isAnyRequestCompleted = false;
	/// <summary>
	/// Shown by GetNotificationContent; reset to zero at the start of every recount and left at
	/// zero while locked.
	/// </summary>
	private int													m_numberOfRequestsReadyForCompletion = 0;
	/// <summary>
	/// Set when the ready state changes. Nothing in this class sets it back to false, so after the
	/// first change Update refreshes the icon every frame.
	/// </summary>
	private bool												m_shouldUpdateCollectOverlay = false;

	/// <summary>
	/// Exposed through the property and persisted; this class does nothing else with it.
	/// </summary>
	private bool												m_firstTradeRequestItemCrafted  = false;
	
	public TradingPost(BuildingDescription desc, string strName)  : base (desc, strName)
	{
	}

	public bool IsUnlocked
	{
		get { return !m_locked; }
	}

	public bool FirstTradeRequestItemCrafted
	{
		get { return m_firstTradeRequestItemCrafted; } 
		set { m_firstTradeRequestItemCrafted = value; }
	}

	// ------------------------------------------
	public override void Initialise ()
	{
		base.Initialise();
		// Meshes follow the current lock state: hidden while locked.
		HideUnhide();
		
		// Null slots get a default request; Update and GetRandomReward read every slot without a
		// null check.
		for(int i = 0; i < m_TradeRequests.Length; ++i)
		{
			if(m_TradeRequests[i] == null)
			{
				m_TradeRequests[i] = new TradeRequest();
			}
		}
		
		// Any item added or removed can change which requests are fulfillable; Finalise removes
		// these handlers.
		PlayerInventory.OnInventoryItemAdded += OnPlayerInventoryModified;
		PlayerInventory.OnInventoryItemRemoved += OnPlayerInventoryModified;

		// Sets the initial ready count and overlay flag.
		CheckIfAnyThereIsAnyRequestCompleted();
	}

	// ------------------------------------------
	protected override void ReferenceChildrenObjects(eState state)
	{
		Transform upgradeAnchorTransform = UnityObject.transform.FindChild("UpgradeSignAnchor");
		// The sign is only built when the anchor child exists and spectator mode is off; its
		// sprite joins the night tint list so it is tinted with the building.
		if (upgradeAnchorTransform != null && !SocialManager.Instance.IsSpectatorMode)
		{
			m_UpgradeSignMarker = upgradeAnchorTransform.gameObject;
				
			GameObject upgradeSignObj = MonoSingleton<TreeManager>.Instance.BuildingFactory.CreateBuildingUpgradeSign();
			upgradeSignObj.transform.parent = m_UpgradeSignMarker.transform;
			upgradeSignObj.transform.localPosition = Vector3.zero;
			m_nightTintObjects.Add( upgradeSignObj.GetComponent<exSprite>() );
				
			m_UpgradeAnimator = upgradeSignObj.GetComponent<exSpriteAnimation>();
		}
		
		base.ReferenceChildrenObjects(state);
	}

	// ------------------------------------------
	public override void Finalise()
	{
		PlayerInventory.OnInventoryItemAdded -= OnPlayerInventoryModified;
		PlayerInventory.OnInventoryItemRemoved -= OnPlayerInventoryModified;
		
		base.Finalise();
	}
	
	// ------------------------------------------
	public void Unlock()
	{
		if(m_locked)
		{
			// The blueprint is consumed only inside the guard, so repeated calls consume nothing.
			MonoSingleton<App>.Instance.PlayerInventory.ConsumeBlueprint("TradingPost1BP", false);
		
			m_locked = false;
			
			HideUnhide();
			
			if(OnTradingPostUnlocked != null)
			{
				OnTradingPostUnlocked();
			}
		}
	}
	
	// ------------------------------------------
	private void HideUnhide()
	{
		MeshFilter[] meshFilters = UnityObject.GetComponentsInChildren<MeshFilter>();
		for(int i = 0; i < meshFilters.Length; ++i)
		{
			// Every MeshFilter in the children has its renderer enabled or disabled, with no
			// exceptions.
			meshFilters[i].renderer.enabled = !m_locked;
		}
	}
	
	// ------------------------------------------
	protected override bool OnTapSpecific()
	{
		return m_locked;
	}
	
	// ------------------------------------------
	private void OnPlayerInventoryModified(InventoryItem it)
	{
		CheckIfAnyThereIsAnyRequestCompleted();
	}
	
	// ------------------------------------------
	public override void Update()
	{
		if(m_locked)
		{
			return;
		}
		
		base.Update();
		
		// Walks from the last slot down, giving each expired slot a request of difficulty equal to
		// its index. ComputeTradeRequest reads the other slots to avoid repeated rewards and
		// customers, so slots replaced earlier in this loop shape later ones.
		for(int i = m_TradeRequests.Length-1; i >= 0; --i)
		{
			if(m_TradeRequests[i].HasExpired)
			{
				TradeRequest fromRequest = m_TradeRequests[i];
				m_TradeRequests[i] = ComputeTradeRequest((DifficultyLevel)i);
				
				if(OnNewTradeRequestSpawned != null)
				{
					OnNewTradeRequestSpawned(fromRequest, m_TradeRequests[i]);
				}
				
				LittleRaidersAnalytics.Instance.LR_TradingPostRequestSpawned(m_TradeRequests[i].requestItems.Count, m_TradeRequests[i].ItemsCount, m_TradeRequests[i].RewardAmount, MissionReward.CurrencyTypeFromRewarType(m_TradeRequests[i].reward));
					
				// Recount after each replacement, since the new request may already be covered by
				// the inventory.
				CheckIfAnyThereIsAnyRequestCompleted();
			}
		}
		
		if(m_shouldUpdateCollectOverlay)
		{
			DisplayCollectIcon(m_isAnyRequestCompleted);
		}
		
		// Forced debug refresh
		if(Input.GetKey(KeyCode.P))
		{
			for(int i = m_TradeRequests.Length-1; i >= 0; --i)
			{
				TradeRequest fromRequest = m_TradeRequests[i];
				m_TradeRequests[i] = ComputeTradeRequest((DifficultyLevel)i);
			
				if(OnNewTradeRequestSpawned != null)
				{
					OnNewTradeRequestSpawned(fromRequest, m_TradeRequests[i]);
				}
			}
		}
	}
	
	protected override string GetBuildingPrefabName(eState state)
	{
		// Upgrading uses a construction prefab; other states use the base name.
		if (state == eState.eStateUpgrading)
		{
			return "TradingPostConstruction_00";
		}
		return base.GetBuildingPrefabName(state);
	}
	
	protected override CollectFxType GetIdlingFxType()
	{
		return CollectFxType.TradingPost;
	}
	
	protected override bool IsIdlingSpecific()
	{
		// The idling fx is wanted only when unlocked, operational and at least one request is
		// flagged new.
		bool isNew = false;
		for(int i = 0; i < m_TradeRequests.Length; ++i)
		{
			if(m_TradeRequests[i] != null && m_TradeRequests[i].isNew)
			{
				isNew = true;
				break;
			}
		}
		
		return !m_locked && IsOperational() && isNew;
	}
	
	protected void DisplayCollectIcon(bool show)
	{
		// DisplayCollectIcon hides any icon when locked or not operational. If no icon exists yet
		// it only attaches one and ignores show until a later call. When hiding, an icon whose
		// BuildingCollect reports idle is left active.
		if(m_locked || !IsOperational())
		{
			if(m_overlayIcon != null)
            {
			    m_overlayIcon.SetActive (false);
            }
			return;
		}
		
		if(m_overlayIcon == null)
		{
			AttachOverlayingIcon(CollectFxType.TradingPost);
		}
		else 
		{			
			if(show)
			{
				m_overlayIcon = FxManager.Instance.SetUpBuildingCollectFx(CollectFxType.TradingPost, m_overlayIcon,false);
				m_overlayIcon.SetActive(true);
			}
			else
			{
				BuildingCollect collect = m_overlayIcon.GetComponent<BuildingCollect>();
				if(!collect.Idle)
				{
					m_overlayIcon.SetActive(false);
				}
			}
		}
	}

	protected override void OnBuildingWorkBeginPost(eState state)
	{
		base.OnBuildingWorkBeginPost(state);
		if(OnBuildingOperationalStateChanged != null)
		{
			OnBuildingOperationalStateChanged();
		}
	}
	
	protected override void OnConstructionCollected()
	{
		base.OnConstructionCollected();
		if(OnBuildingOperationalStateChanged != null)
		{
			OnBuildingOperationalStateChanged();
		}
	}
	
	protected override void OnBuildingWorkCompletedPost()
	{
		base.OnBuildingWorkCompletedPost();
		
		// After an upgrade finishes, existing rewards are recomputed with the new profit margin.
		// Example: craft cost 100, modifier 0.5, margin 0.2 gives 100 × 1.1 = 110; the int cast
		// truncates, so 109.9 would give 109.
		if(State == eState.eStateUpgrading)
		{
			var tradingPostData = MonoSingleton<App>.Instance.GameDB.TradingPostData;
			for(int i = 0; i < m_TradeRequests.Length; ++i)
			{
				if(m_TradeRequests[i] != null)
				{
					m_TradeRequests[i].RewardAmount = (int)((float)m_TradeRequests[i].RequestItemsTotalCraftCost * (1 + tradingPostData.GetRewardSilverAmountModifier(m_TradeRequests[i].difficulty) * Desc.profitMargin));	// times the profit margin.
				}
			}
		}
	}
	
	protected override void CollectSpecific()
	{
		// Collecting hides the icon and opens the building menu for this post.
		DisplayCollectIcon(false);
		
		MenuManager.Instance.ShowBuildingMenu( this );
	}

	public override string GetNotificationContent()
	{
		// Returns the ready count as text, or an empty string when it is zero.
		if (m_numberOfRequestsReadyForCompletion > 0)
		{
			return m_numberOfRequestsReadyForCompletion.ToString();
		}
		return string.Empty;
	}

	private void CheckIfAnyThereIsAnyRequestCompleted()
	{
		// Counts slots whose request can be submitted. The overlay flag is raised only when the
		// yes/no answer flips, not when the count changes.
		m_numberOfRequestsReadyForCompletion = 0;
		if (IsUnlocked)
		{
			bool isAnyRequestCompleted = false;
			for(int i = 0; i < m_TradeRequests.Length; ++i)
			{
				if(m_TradeRequests[i] != null && m_TradeRequests[i].CanBeSubmitted)
				{
					isAnyRequestCompleted = true;
					m_numberOfRequestsReadyForCompletion++;
				}
			}
			
			if(isAnyRequestCompleted != m_isAnyRequestCompleted)
			{
				m_isAnyRequestCompleted = isAnyRequestCompleted;
				m_shouldUpdateCollectOverlay = true;
			}
		}
	}
	
	public bool SubmitTradeRequest(TradeRequest req)
	{
		// Returns false and changes nothing when the request cannot be submitted. Otherwise one
		// inventory item is removed per required unit, so requiredAmount 3 means three
		// RemoveEquipmentItem calls.
		if(req.CanBeSubmitted)
		{			
			// Consume items
			foreach(TradeRequestItem requestItem in req.requestItems)
			{
				for(int i = 0; i < requestItem.requiredAmount; ++i)
				{
					MonoSingleton<App>.Instance.PlayerInventory.RemoveEquipmentItem(requestItem.itemID);
				}
			}
			
			LittleRaidersAnalytics.Instance.LR_TradingPostRequestCompleted(req.requestItems.Count, req.ItemsCount, req.RewardAmount, MissionReward.CurrencyTypeFromRewarType(req.reward), ++m_completedRequestsCount);
			
			// Reset the request
			for(int i = 0; i < m_TradeRequests.Length; ++i)
			{
				// Slots are matched by reference, not by content.
				if(m_TradeRequests[i] == req)
				{
					m_TradeRequests[i].hasBeenSubmitted = true;
					
					if(OnTradeRequestCompleted != null)
					{
						OnTradeRequestCompleted(m_TradeRequests[i]);
					}
					
					// The slot is replaced at once only if the request has already expired,
					// without raising OnNewTradeRequestSpawned. Otherwise it stays marked
					// submitted until Update sees it expire.
					if(m_TradeRequests[i].HasExpired)
					{
						m_TradeRequests[i] = ComputeTradeRequest(req.difficulty);
						LittleRaidersAnalytics.Instance.LR_TradingPostRequestSpawned(m_TradeRequests[i].requestItems.Count, m_TradeRequests[i].ItemsCount, m_TradeRequests[i].RewardAmount, MissionReward.CurrencyTypeFromRewarType(m_TradeRequests[i].reward));
					}
					break;
				}
			}
			
			CheckIfAnyThereIsAnyRequestCompleted();
			
			return true;
		}
		
		return false;
	}
	
	// ------------------------------------------
	public TradeRequest[] GetCurrentTradeRequests()
	{
		// Returns the live array, so callers see later replacements and any change they make to a
		// slot affects this post.
		return m_TradeRequests;
	}
	
	// ------------------------------------------
	public bool IsFurtherCraftingOfThisItemNeededByAnyCurrentRequest(GameItem item)
	{
		// Returns false when every slot is null or already submitted.
		int currentRequests = m_TradeRequests.Length;
		for(int i = 0; i < m_TradeRequests.Length; ++i)
		{
			if(m_TradeRequests[i] == null || m_TradeRequests[i].hasBeenSubmitted)
			{
				--currentRequests;
			}
		}
		
		if(currentRequests <= 0)
		{
			return false;
		}
		
		// check how many items of this type exist in the player inventory
		int availableItems = MonoSingleton<App>.Instance.PlayerInventory.GetAllItems(item.id).Count;
		// Open requests are walked in slot order, and each matching line takes its amount from the
		// inventory count. Example: 5 held, requests needing 3 then 4: after the first, 2 remain,
		// 2 < 4, so the result is true.
		for(int i = 0; i < m_TradeRequests.Length; ++i)
		{
			if(m_TradeRequests[i] == null || m_TradeRequests[i].hasBeenSubmitted)
			{
				continue;
			}
			
			foreach(TradeRequestItem requestItem in m_TradeRequests[i].requestItems)
			{
				if(requestItem.GameItem.id == item.id)
				{
					if(availableItems < requestItem.requiredAmount)
					{
						// not enough items of this type to submit this request, craft some more
						return true;
					}
					availableItems -= requestItem.requiredAmount;
				}
			}
		}
		
		return (availableItems < 0);
	}
	
	// ------------------------------------------
	private int SortByItemLevel(GameItem it1, GameItem it2)
	{
		// sort ascending
		return it1.levelRequirement.CompareTo(it2.levelRequirement);
	}
	
	// ------------------------------------------
	private TradeRequest ComputeTradeRequest(DifficultyLevel level)
	{
		// The tier comes from the current quest mission and selects the map section data used for
		// every target below.
		int mapSectionTier = MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.GetMapSection();
		MapSectionData mapSectionData = MonoSingleton<App>.Instance.GameDB.GetMapSection(mapSectionTier);
		
		
		TradeRequest result = new TradeRequest();
		result.difficulty = level;
		
		// Work out the reward type, don't repeat reward types
		RewardType rewardExclude = RewardType.None;
		// The reward held by the request being replaced is excluded. The first draw also avoids
		// rewards of other open requests. On a clash it redraws with every type allowed, which can
		// still return the same type.
		if(m_TradeRequests[(int)level] != null)
		{
			rewardExclude = m_TradeRequests[(int)level].reward;
		}
		
		result.reward = GetRandomReward(mapSectionTier, level, true);
		if(result.reward == rewardExclude)
		{
			result.reward = GetRandomReward(mapSectionTier, level, false);
		}
		
		TradeRequest[] currentTradeRequests = GetCurrentTradeRequests();
		
		// Customers are dropped when they are flagged and their region is locked; the "Tree" id
		// never counts as an unlocked region. Names already used by any slot, the replaced one
		// included, are also removed.
		List<TradingPostCustomerData> customers = MonoSingleton<App>.Instance.GameDB.GetTradingPostCustomers().ToList();
		List<string> unlockedMapRegions = new List<string>();
		foreach(string id in MonoSingleton<App>.Instance.GameDB.GetMapRegionIds())
		{
			if(id == "Tree")
			{
				continue;
			}
			if(MonoSingleton<App>.Instance.MissionManager.IsMapRegionUnlocked(id))
			{
				unlockedMapRegions.Add(id);
			}
		}
		customers.RemoveAll(x => x.m_excludeIfRegionIsLocked && !unlockedMapRegions.Contains(x.m_mapRegionId));		
		for(int i = 0; i < currentTradeRequests.Length; ++i)
		{
			if(currentTradeRequests[i] != null)
				customers.Remove(customers.Find(x => x.m_name == currentTradeRequests[i].customerName));
		}
		
		TradingPostCustomerData customer = customers[UnityEngine.Random.Range(0, customers.Count)];
		result.customerName = customer.m_name;
		result.mapRegionId = customer.m_mapRegionId;
		
		List<int> uniqueRange = mapSectionData.GetTradeUniqueItemsRange(level);
		// Integer Random.Range excludes its maximum, hence the +1: a range of [1,3] yields 1, 2 or
		// 3 unique items.
		int uniqueItems = UnityEngine.Random.Range(uniqueRange[0], uniqueRange[1] + 1);
		
		int totalSilverTarget = mapSectionData.GetTradeTargetSilverPrice(level);
		float totalTimeTarget = mapSectionData.GetTradeTargetTime(level);
		int maxItemsPerSlot = mapSectionData.GetTradeMaxItemsPerSlot(level);
		List<Building> weaponBuildings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromCategory(BuildingCategory.WeaponProduction);
		
		List<int> sectionLevelRange = mapSectionData.GetTradeItemsLevelRange(level);
		int maxItemLevel = sectionLevelRange[1];
		int minItemLevel = sectionLevelRange[0];
		
		// Sort the items of each building type by their level requirements
		Dictionary<Building.eBuildingType, List<GameItem>> typeToItems = new Dictionary<Building.eBuildingType, List<GameItem>>();
		// Each building type gets one list, taken from the first building of that type found. It
		// holds craftable items inside the level range, deduplicated by id and sorted by level.
		foreach(Building b in weaponBuildings)
		{
			WeaponCraftBuilding cb = b as WeaponCraftBuilding;
			if(!typeToItems.ContainsKey(cb.Desc.Type))
			{
				List<GameItem> items = new List<GameItem>();				
				foreach(List<GameItem> l in cb.CraftableItems.Values)
				{
					foreach(GameItem item in l)
					{
						if(item.levelRequirement <= maxItemLevel &&
						   item.levelRequirement >= minItemLevel &&
						   items.Find(x => x.id == item.id) == null)
						{
							items.Add(item);
						}
					}
				}
				items.Sort(SortByItemLevel);
				typeToItems.Add(cb.Desc.Type, items);
			}
		}
		
		
		// Start with the first item
		// then get a valid item and cost that fits in the silver price but reduces the total time
		List<Building.eBuildingType> usedTypes = new List<Building.eBuildingType>();
		List<GameItem> alreadyUsedItems = new List<GameItem>();
		
		List<Building.eBuildingType> types = new List<Building.eBuildingType>(typeToItems.Keys);
			
		Dictionary<Building.eBuildingType, List<Pair<GameItem, int>>> validTypes = new Dictionary<Building.eBuildingType, List<Pair<GameItem, int>>>();
		// For the first item, each type's orders must land within 20% of the time target; the
		// empty exclude list means no item is skipped.
		foreach(Building.eBuildingType type in types)
		{
			// get all items of the same type that can fit the total time target
			List<Pair<GameItem, int>> validItemsOrders = GetItemsOrdersWithinTimeTargetConstraints(maxItemsPerSlot, totalTimeTarget, 0.2f, typeToItems[type], new List<GameItem>());			
			if(validItemsOrders.Count > 0)
			{
				validTypes.Add(type, validItemsOrders);
			}
		}
		
		// The type is picked uniformly among types with at least one valid order, then one of its
		// orders is picked uniformly.
		Building.eBuildingType selectedType = validTypes.Keys.ElementAt(UnityEngine.Random.Range(0, validTypes.Keys.Count));
		
		Pair<GameItem, int> itemOrder = validTypes[selectedType][UnityEngine.Random.Range(0, validTypes[selectedType].Count)];
		result.AddRequestItem(itemOrder.Key, itemOrder.Value);
		
		usedTypes.Add(selectedType);
		alreadyUsedItems.Add(itemOrder.Key);
		
		// calculate remaining values
		for(int i = 1; i < uniqueItems; ++i)
		{
			totalSilverTarget -= itemOrder.Key.craftingCost * itemOrder.Value;
			
			// get items having smaller or equal prices
			validTypes.Clear();
			foreach(Building.eBuildingType type in types)
			{
				if(usedTypes.Contains(type))
				{
					continue;
				}
				
				List<Pair<GameItem, int>> validItemsOrders = GetItemsOrdersWithinSilverTargetConstraints(maxItemsPerSlot, totalSilverTarget, 0.6f, typeToItems[type]);			
				if(validItemsOrders.Count > 0)
				{
					validTypes.Add(type, validItemsOrders);
				}
			}
			
			if(validTypes.Count == 0)
			{
				continue;
			}
			
			selectedType = validTypes.Keys.ElementAt(UnityEngine.Random.Range(0, validTypes.Keys.Count));
		
			itemOrder = validTypes[selectedType][UnityEngine.Random.Range(0, validTypes[selectedType].Count)];
			result.AddRequestItem(itemOrder.Key, itemOrder.Value);
		
			usedTypes.Add(selectedType);
			alreadyUsedItems.Add(itemOrder.Key);
		}
	
		TradingPostData tradingPostData = MonoSingleton<App>.Instance.GameDB.TradingPostData;
			
		result.duration = mapSectionData.GetTradeShippingTime(level);
		// Same reward formula as after an upgrade, using the profit margin of the building graph's
		// TradingPost.
		result.RewardAmount = (int)((float)result.RequestItemsTotalCraftCost * (1 + tradingPostData.GetRewardSilverAmountModifier( level ) * MonoSingleton<TreeManager>.Instance.BuildingGraph.TradingPost.Desc.profitMargin));	// times the profit margin.
		result.startTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
		
		return result;
	}
	
	// ------------------------------------------
	private List<Pair<GameItem, int>> GetItemsOrdersWithinTimeTargetConstraints(int maxItems, float timeTarget, 
	                                                                            float timeTargetTollerance,
																				List<GameItem> items,
																				List<GameItem> excludeList)
	{
		// The count is the number of crafts nearest the time target, capped at maxItems, and
		// accepted if the total is within ±tolerance. Example: target 600, tolerance 0.2, time
		// 110, max 5: round(5.45) = 5, total 550, inside 480–720, accepted. With time 90:
		// round(6.67) = 7, capped to 5, total 450, rejected.
		List<Pair<GameItem, int>> result = new List<Pair<GameItem, int>>();
		foreach(GameItem item in items)
		{
			if(excludeList.Contains(item))
			{
				continue;
			}
			
			int maxItemNeededToFitTime = Mathf.Min(maxItems, Mathf.RoundToInt(timeTarget/item.craftingTime));
			float itemTotalTime = item.craftingTime * maxItemNeededToFitTime;
			
			// are these items' total crafting time within tolerance of the time target?
			if(itemTotalTime >= timeTarget * (1-timeTargetTollerance) &&
			   itemTotalTime <= timeTarget * (1+timeTargetTollerance))
			{
				Pair<GameItem, int> itemOrder = new Pair<GameItem, int>();
				itemOrder.Key = item;
				itemOrder.Value = maxItemNeededToFitTime;
				result.Add(itemOrder);
			}
		}
		
		return result;
	}
	
	// ------------------------------------------
	private List<Pair<GameItem, int>> GetItemsOrdersWithinSilverTargetConstraints(int maxItems, int silverTarget, float silverTargetTollerance, List<GameItem> items)
	{
		// The count is the fewest crafts reaching the lower bound, capped at maxItems, and kept
		// only if the total is at most the target. Example: target 1000, tolerance 0.6, lower
		// bound 400. Cost 150 gives ceil(2.67) = 3 and 450, accepted. Cost 1200 gives 1 and 1200,
		// above the target, rejected.
		List<Pair<GameItem, int>> result = new List<Pair<GameItem, int>>();
		foreach(GameItem item in items)
		{
			int maxItemNeededToFitPrice = Mathf.Min(maxItems, Mathf.CeilToInt(((float)silverTarget*(1-silverTargetTollerance))/(float)item.craftingCost));
			float itemTotalSilver = item.craftingCost * maxItemNeededToFitPrice;
			float minSilver = silverTarget * (1-silverTargetTollerance);
			
			// are these items' total crafting cost within tolerance of the silver target?
			if(itemTotalSilver >= minSilver &&
			   itemTotalSilver <= silverTarget)
			{
				Pair<GameItem, int> itemOrder = new Pair<GameItem, int>();
				itemOrder.Key = item;
				itemOrder.Value = maxItemNeededToFitPrice;
				result.Add(itemOrder);
			}
		}
		
		return result;
	}
	
	// ------------------------------------------
	private RewardType GetRandomReward(int mapSectionID, DifficultyLevel level, bool avoidDuplicates = true)
	{
		// Allowed rewards are every RewardType except None. When avoiding duplicates, types held
		// by requests that are neither expired nor submitted are also removed, which reads every
		// slot without a null check.
		List<RewardType> allowedRewards = new List<RewardType>();
		foreach(RewardType rewardType in Enum.GetValues(typeof(RewardType)))
		{
			bool found = false;
			if(avoidDuplicates)
			{
				for(int j = 0; j < m_TradeRequests.Length; ++j)
				{
					if(m_TradeRequests[j].HasExpired == false && m_TradeRequests[j].hasBeenSubmitted == false && rewardType == m_TradeRequests[j].reward)
					{
						found = true;
						break;
					}
				}
			}
			
			if(found == false)
			{
				allowedRewards.Add(rewardType);
			}
		}
		
		allowedRewards.Remove(RewardType.None);
		
		return GetRandomReward(mapSectionID, level, allowedRewards);
	}
	
	// ------------------------------------------
	private RewardType GetRandomReward(int mapSectionID, DifficultyLevel level, List<RewardType> allowedRewards)
	{
		RewardType result = RewardType.None;
		
		// Get the chances
		var chances = MonoSingleton<App>.Instance.GameDB.QueryTradingPostRewardChance(level, mapSectionID);
		
		// Types with a chance at or below float.Epsilon are dropped. The float Random.Range draws
		// from 0 to the total, and the first entry whose running sum reaches the draw wins.
		// Example: chances 1 and 3, draw 2.5: sums 1 then 4, so the second wins. With nothing
		// allowed the loop never runs and None is returned.
		List<RCPair> copiedChances = new List<RCPair>(allowedRewards.Count);
		float totalChance = 0;
		foreach(var r in allowedRewards)
		{
			float chance = chances.GetChanceFor(r);
			if(chance > float.Epsilon)
			{
				totalChance += chance;
				var pair = new RCPair(chance, r);
				copiedChances.Add(pair);
			}
		}
		
		copiedChances.Sort();		
		float rnd = UnityEngine.Random.Range(0, totalChance);
		float cur = 0;
		foreach(var ch in copiedChances)
		{
			cur += ch.Chance;
			
			if(rnd <= cur)
			{
				result = ch.reward;
				break;
			}
		}
		
		return result;
	}
	
	// ------------------------------------------
	protected override void OnWriteSaveData()
	{
		base.OnWriteSaveData();
		
		// Writes lock state, the crafted flag, the completed count and each non-null request under
		// its own key and slot index.
		OBROFENSaveData.Dico.SetValue("locked", m_locked );
		
		OBROFENSaveData.Dico.SetValue("firstTradeRequestItemCrafted", m_firstTradeRequestItemCrafted );
		OBROFENSaveData.Dico.SetValue("CompletedRequestsCount", m_completedRequestsCount);
		
		for(int i = 0; i < m_TradeRequests.Length; ++i)
		{
			if(m_TradeRequests[i] != null)
			{
				m_TradeRequests[i].WriteSaveData(m_TradeRequests[i].Key, i);
			}
		}
	}
	
	// ------------------------------------------
	protected override void OnReadSaveData()
	{
		base.OnReadSaveData();
		
		// Missing keys give locked and not-crafted; a missing count keeps the current value. Every
		// slot is then replaced with a fresh request read by slot index.
		m_locked = OBROFENSaveData.Dico.GetValue<bool>("locked", true );
		
		m_firstTradeRequestItemCrafted = OBROFENSaveData.Dico.GetValue<bool>( "firstTradeRequestItemCrafted", false );
		m_completedRequestsCount = OBROFENSaveData.Dico.GetValue<int>( "CompletedRequestsCount", m_completedRequestsCount );
		
		for(int i = 0; i < m_TradeRequests.Length; ++i)
		{
			m_TradeRequests[i] = new TradeRequest();
			m_TradeRequests[i].ReadSaveData(m_TradeRequests[i].Key, i);
		}
	}
}
