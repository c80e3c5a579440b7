/*
 * Runs the village trader: it keeps the list of items on offer, restocks it on a timer, runs timed
 * discount sales, and saves and loads that state. Timed restocks start in `CheckStock`, which
 * calls `RestockItems`. That method fills Enchanted and Master equipment slots through
 * `GetEquipmentRestock`, which gathers compatible items, filters them, scores them and draws from
 * them at random by weight. Purchases arrive through the `TraderPanelContent.OnPurchaseItem` event
 * and `SetItemPurchased`. Bought items can wait in a pending list until the trader menu closes. A
 * sale begins after enough qualifying missions pass without an Enchanted purchase, and it forces
 * an immediate discounted restock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TraderManager : MonoBehaviour, ISavable
{
	/// <summary>
	/// Raised once pending purchases are ready to be applied; the handler receives
	/// `ApplyPurchasedItems` as a callback and decides when to invoke it. With no subscriber, the
	/// items are applied at once.
	/// </summary>
	public static Action<Action> OnTraderMenuClosed;

	/// <summary>
	/// Raised once for each pending item as it is applied, carrying that item's type.
	/// </summary>
	public static Action<TraderItemType> OnPendingItemAwarded;

	public Action OnTraderSaleStarted;

	[SerializeField]
	private UIAtlas m_uiAtlas;

	[SerializeField]
	private UIAtlas m_weaponAtlas;

	/// <summary>
	/// Minutes left until the next timed restock. `CanRestock` overwrites it every time it runs,
	/// and `RestockCountdown` exposes it.
	/// </summary>
	[SerializeField]
	private float m_timerCountdown;

	/// <summary>
	/// Minutes left in the current sale, recomputed by `RemainingSaleMins`; it goes negative once
	/// the sale has expired.
	/// </summary>
	[SerializeField]
	private float m_saleCountdown;

	private List<TraderItemData> m_items = new List<TraderItemData>();

	/// <summary>
	/// Items bought but not yet applied. `ApplyPurchasedItems` empties the list.
	/// </summary>
	private List<TraderItemData> m_pendingItems = new List<TraderItemData>();

	/// <summary>
	/// Items queued by `ForceItemsOnNextRestock`. The next `RestockItems` adds them to the stock
	/// and then clears this list.
	/// </summary>
	private List<TraderItemData> m_forcedItems = new List<TraderItemData>();

	private DateTime m_lastRestock;

	/// <summary>
	/// Length of the current restock period in minutes. It stays 0 until the first restock or load,
	/// and while it is 0 `CanRestock` never fires.
	/// </summary>
	private float m_restockInterval;

	private GameObject m_collectEffect;

	/// <summary>
	/// Stops `Update` from creating a new indicator every frame. Code that destroys
	/// `m_collectEffect` resets it to false.
	/// </summary>
	private bool m_showingRestockEffect;

	private bool m_forceRestock;

	/// <summary>
	/// Applied only to Enchanted prices in `EquipmentItem2TraderItemData`. `CheckStock` sets it to
	/// the promo discount just for the duration of a sale restock, then returns it to 1.
	/// </summary>
	private float m_salePriceMultiplier = 1f;

	private int m_restockCounter;

	/// <summary>
	/// Counts qualifying missions completed since the last Enchanted purchase. When it reaches the
	/// promo threshold, a sale starts.
	/// </summary>
	private int m_numMissionsWithoutSpending;

	private int m_numberOfEnchantedItemsBought;

	private DateTime m_saleStartTime;

	private bool m_saleActive;

	/// <summary>
	/// IDs of the Enchanted items discounted in the current sale. Buying the last one ends the sale
	/// early.
	/// </summary>
	private List<string> m_saleItems = new List<string>();

	/// <summary>
	/// Maps each resource item type to the player currency it refills; used by the resource shuffle
	/// and replacement logic.
	/// </summary>
	private Pair<TraderItemType, Currencies.Type>[] m_traderTypeToCurrency = new Pair<TraderItemType, Currencies.Type>[]
	{
		new Pair<TraderItemType, Currencies.Type>(TraderItemType.Food, Currencies.Type.Food),
		new Pair<TraderItemType, Currencies.Type>(TraderItemType.Wood, Currencies.Type.Wood),
		new Pair<TraderItemType, Currencies.Type>(TraderItemType.Stone, Currencies.Type.Stone)
	};

	public List<TraderItemData> Items
	{
		get
		{
			return this.m_items;
		}
	}

	public int NumMissionsWithoutSpending
	{
		get
		{
			return this.m_numMissionsWithoutSpending;
		}
	}

	public int NumberOfEnchantedItemsBought
	{
		get
		{
			return this.m_numberOfEnchantedItemsBought;
		}
	}

	public bool IsSaleActive
	{
		get
		{
			return this.m_saleActive;
		}
	}

	public int RestockCount
	{
		get
		{
			return this.m_restockCounter;
		}
	}

	/// <summary>
	/// An item counts as discounted only while a sale runs, while it is unsold, and while its ID is
	/// still in the sale list.
	/// </summary>
	public bool OnSale(TraderItemData item)
	{
		return this.m_saleActive && !item.purchased && this.m_saleItems.Contains(item.ID);
	}

	private void Awake()
	{
		// Spectator mode turns the component off before any event is subscribed. `Update` and the
		// other handlers therefore never run, and the unsubscribes in `OnDestroy` have nothing to
		// remove.
		if (SocialManager.Instance.IsSpectatorMode)
		{
			base.enabled = false;
			return;
		}
		// The stock starts with just the acorn entry. Its price comes from how many acorns the
		// player has bought so far.
		this.m_items = new List<TraderItemData>();
		TraderItemData traderItemData = new TraderItemData();
		traderItemData.name = "STRING_REWARD_ACORN";
		traderItemData.description = "STRING_TRADER_ACORN_DESC";
		traderItemData.soldoutDescription = "STRING_TRADER_ACORN_SOLD";
		traderItemData.itemType = TraderItemType.Acorn;
		traderItemData.currency = Currencies.Type.Amber;
		traderItemData.price = this.CaluclateAcornPrice();
		traderItemData.atlas = this.m_uiAtlas;
		this.m_items.Add(traderItemData);
		// These subscriptions connect the manager to menu closing, mission rewards and trader
		// purchases; `OnDestroy` removes the same three.
		MenuManager.Instance.OnMenuExitCallback += new Action<EntityMenu>(this.OnMenuExit);
		MissionRewardsManager.OnRewardGranted += new Action<MissionReward>(this.OnRewardGranted);
		TraderPanelContent.OnPurchaseItem += new Action<TraderItemData>(this.OnTraderPurchaseItem);
	}

	private void OnDestroy()
	{
		if (MenuManager.Instance != null)
		{
			MenuManager.Instance.OnMenuExitCallback -= new Action<EntityMenu>(this.OnMenuExit);
		}
		MissionRewardsManager.OnRewardGranted -= new Action<MissionReward>(this.OnRewardGranted);
		TraderPanelContent.OnPurchaseItem -= new Action<TraderItemData>(this.OnTraderPurchaseItem);
	}

	private void Update()
	{
		if (!SocialManager.Instance.ReturningFromVisitingFriend && !SocialManager.Instance.IsSpectatorMode)
		{
			// Sale expiry is checked before the indicator, so an expired sale's indicator is
			// destroyed first. When a restock is also due, it can then be rebuilt as a plain
			// restock indicator.
			if (this.m_saleActive && this.RemainingSaleMins() < 0f)
			{
				this.EndSale();
			}
			bool flag = this.CanRestock();
			// The indicator above the trader is built once, when a restock is due or a sale is
			// running. It stays until `CheckStock`, `StartSale` or `EndSale` destroys it and
			// clears the flag.
			if (!this.m_showingRestockEffect && (flag || this.m_saleActive))
			{
				this.m_showingRestockEffect = true;
				CollectFxType indicatorType = (!this.m_saleActive) ? CollectFxType.TraderRestock : CollectFxType.TraderOnSaleActive;
				this.m_collectEffect = FxManager.Instance.CreateBuildingCollectFx(indicatorType, false);
				this.m_collectEffect.SetActive(true);
				if (this.m_saleActive)
				{
					Quaternion localRotation = new Quaternion();
					localRotation.eulerAngles = new Vector3(0f, 0f, 6.4f);
					BuildingCollect component = this.m_collectEffect.GetComponent<BuildingCollect>();
					component.SetBackgroundIconColor(MonoSingleton<App>.Instance.ArtDB.Colours.TraderSaleOverlayIcon);
					component.TextScaler.localRotation = localRotation;
					// The badge shows the discount as a percentage: a price multiplier of 0.75
					// gives (1 - 0.75) * 100 = 25%.
					component.TextField.text = (1f - MonoSingleton<App>.Instance.GameDB.PromoPriceData.TraderPricePromoDiscount) * 100f + "%";
				}
				Character character = MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Trader");
				this.m_collectEffect.transform.parent = character.GetController().transform;
				Vector3 localPosition = this.m_collectEffect.transform.localPosition;
				// The offset is applied after parenting, so it is measured in the trader
				// controller's local space.
				localPosition.y -= 50f;
				this.m_collectEffect.transform.localPosition = localPosition;
				// Clicking the indicator selects the trader character, just as clicking the trader
				// itself would.
				CommandClick commandClick = this.m_collectEffect.AddComponent<CommandClick>();
				CmdSelectVillager cmdSelectVillager = new CmdSelectVillager();
				cmdSelectVillager.Character = character;
				commandClick.Command = cmdSelectVillager;
			}
		}
		if (Input.GetKeyDown(KeyCode.M))
		{
			this.EndSale();
			this.StartSale();
			this.ZoomOnTrader();
		}
	}

	/// <summary>
	/// Pending items loaded from a save are delivered on start through the same routine the
	/// menu-exit path uses.
	/// </summary>
	public void Initialise(bool isFirstGame)
	{
		if (SocialManager.Instance.IsSpectatorMode)
		{
			return;
		}
		if (this.m_pendingItems.Count > 0)
		{
			base.StartCoroutine(this.PendingItemRoutine());
		}
	}

	public TraderRestockType CheckStock()
	{
		// `m_forceRestock` lets a restock happen even when `m_restockInterval` is 0, when the
		// timer alone would never fire.
		if (this.m_forceRestock || this.CanRestock())
		{
			// The discount must be in place before `RestockItems`, because new Enchanted prices
			// are computed from it during that call.
			this.m_salePriceMultiplier = ((!this.m_saleActive) ? 1f : MonoSingleton<App>.Instance.GameDB.PromoPriceData.TraderPricePromoDiscount);
			this.m_forceRestock = false;
			this.RestockItems();
			// During a sale, every Enchanted item in the fresh stock is marked as discounted,
			// including any forced items.
			if (this.m_saleActive)
			{
				for (int i = 0; i < this.m_items.Count; i++)
				{
					if (this.m_items[i].itemType == TraderItemType.Enchanted)
					{
						this.m_saleItems.Add(this.m_items[i].ID);
					}
				}
			}
			// Single-slot restocks after purchases and later forced items go back to full price.
			this.m_salePriceMultiplier = 1f;
			if (this.m_collectEffect != null)
			{
				UnityEngine.Object.Destroy(this.m_collectEffect);
				this.m_collectEffect = null;
				this.m_showingRestockEffect = false;
			}
			// The caller can tell an ordinary restock apart from one that restarts sale stock.
			return (!this.m_saleActive) ? TraderRestockType.Restocked : TraderRestockType.RestartSale;
		}
		return TraderRestockType.None;
	}

	public void ForceRestock()
	{
		// Moves the last restock time back so the timer reads as elapsed. For example, with a
		// 60-minute interval and 20 minutes elapsed, num is 40; the time moves 40 minutes earlier,
		// so 60 minutes have passed and the countdown is 0.
		float num = this.m_restockInterval - MonoSingleton<App>.Instance.GameTimer.GetMinsSince(this.m_lastRestock);
		this.m_lastRestock = this.m_lastRestock.AddMinutes((double)(-(double)num));
		this.m_forceRestock = true;
	}

	/// <summary>
	/// IDs that are not found in the game database are skipped. When `priceIsFree` is true, the
	/// price is zeroed; for Enchanted items the discount is also reflected in the multiplier in
	/// effect at the time of this call.
	/// </summary>
	public void ForceItemsOnNextRestock(string[] itemIDs, bool priceIsFree)
	{
		for (int i = 0; i < itemIDs.Length; i++)
		{
			EquipmentItem equipmentItem = MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>(itemIDs[i]);
			if (equipmentItem != null)
			{
				TraderItemData traderItemData = this.EquipmentItem2TraderItemData(equipmentItem);
				if (priceIsFree)
				{
					traderItemData.price = 0f;
				}
				this.m_forcedItems.Add(traderItemData);
			}
		}
	}

	/// <summary>
	/// The item waits until the trader menu closes or `Initialise` runs `PendingItemRoutine`.
	/// </summary>
	public void AddPendingItem(TraderItemData item)
	{
		this.m_pendingItems.Add(item);
	}

	public void LogRestockingTimers()
	{
		string text = "[TraderManager ] LogRestockingTimers - Last restock: " + this.m_lastRestock.ToString();
		text = text + " Restock interval: " + this.m_restockInterval;
		text = text + " Timeleft: " + (this.m_restockInterval - MonoSingleton<App>.Instance.GameTimer.GetMinsSince(this.m_lastRestock));
	}

	public float RestockCountdown
	{
		get
		{
			return this.m_timerCountdown;
		}
	}

	/// <summary>
	/// Marks the acorn sold and reprices it for next time from the purchase statistic. Sections are
	/// scanned from 1 upward, and only the first section that still has a valid acorn reward gets
	/// it recorded, at the difficulty that `ValidReward` reports.
	/// </summary>
	private void SetAcornPurchased()
	{
		foreach (TraderItemData current in this.m_items)
		{
			if (current.itemType == TraderItemType.Acorn)
			{
				current.price = (float)this.CaluclateAcornPrice();
				current.purchased = true;
				break;
			}
		}
		int count = MonoSingleton<App>.Instance.GameDB.GetMapSections().Count;
		for (int i = 1; i <= count; i++)
		{
			MapSectionData mapSection = MonoSingleton<App>.Instance.GameDB.GetMapSection(i);
			MapSectionRewards mapSectionRewards = MonoSingleton<App>.Instance.MissionRewardsManager.GetMapSectionRewards(mapSection.SectionID);
			DifficultyLevel diff = DifficultyLevel.Undefined;
			bool flag = mapSectionRewards.ValidReward(RewardType.Acorn, out diff);
			if (flag)
			{
				MissionReward reward = new MissionReward(mapSection.SectionID, RewardType.Acorn, diff, false, 1);
				mapSectionRewards.SaveReward(reward);
				break;
			}
		}
	}

	/// <summary>
	/// An acorn returns null. For equipment, the bought slot is replaced by a fresh item of the
	/// same category when possible, and that item is returned. Otherwise the slot is left in place
	/// marked purchased, and null is returned.
	/// </summary>
	public TraderItemData SetItemPurchased(TraderItemData item)
	{
		if (item.itemType == TraderItemType.Acorn)
		{
			this.SetAcornPurchased();
			return null;
		}
		TraderItemData traderItemData = this.RestockSingleEquipmentItem(item);
		if (traderItemData == null)
		{
			TraderItemData traderItemData2 = this.FindStockItem(item);
			traderItemData2.purchased = true;
		}
		return traderItemData;
	}

	/// <summary>
	/// When both items carry a game item, a match needs the same ID and the same type. Otherwise
	/// the first stock entry of the same type matches, so resource slots are matched by type alone.
	/// Returns null when nothing matches.
	/// </summary>
	private TraderItemData FindStockItem(TraderItemData tobefound)
	{
		foreach (TraderItemData current in this.m_items)
		{
			if (tobefound.gameItem != null && current.gameItem != null)
			{
				if (tobefound.gameItem.id == current.gameItem.id && tobefound.itemType == current.itemType)
				{
					return current;
				}
			}
			else if (tobefound.itemType == current.itemType)
			{
				return current;
			}
		}
		return null;
	}

	/// <summary>
	/// Matches by game item ID only and marks just the first hit; a null argument does nothing.
	/// </summary>
	public void MarkItemAsPurchased(GameItem gameItem)
	{
		if (gameItem == null)
		{
			return;
		}
		foreach (TraderItemData current in this.m_items)
		{
			if (current.gameItem != null && gameItem.id == current.gameItem.id)
			{
				current.purchased = true;
				break;
			}
		}
	}

	/// <summary>
	/// Equipment is in stock only if it is found in the list and is not marked purchased.
	/// </summary>
	public bool ItemInStock(TraderItemData item)
	{
		if (item.itemType == TraderItemType.Acorn)
		{
			return this.AcornInStock();
		}
		TraderItemData traderItemData = this.FindStockItem(item);
		return traderItemData != null && !traderItemData.purchased;
	}

	private bool AcornInStock()
	{
		int treeLevel = MonoSingleton<TreeManager>.Instance.TreeStructure.TreeLevel;
		int currentDynamicMissionAcorns = MonoSingleton<App>.Instance.MissionManager.CurrentDynamicMissionAcorns;
		int maxAcorns = MonoSingleton<App>.Instance.MissionManager.MaxAcorns;
		bool purchased = this.m_items.Find((TraderItemData x) => x.itemType == TraderItemType.Acorn).purchased;
		// The acorn stays available only while unsold and under the cap. For example, tree level 4
		// plus 1 mission acorn against a maximum of 6 gives 5 < 6, so it is in stock.
		return !purchased && treeLevel + currentDynamicMissionAcorns < maxAcorns;
	}

	public int CalculateResourcePrice(Currencies.Type resource, int amount)
	{
		int num = MonoSingleton<App>.Instance.GameDB.TraderPrice(resource, amount);
		// Large prices are rounded down to a whole hundred: 12345 becomes 12300, while 9999 is
		// unchanged. The final price is clamped to at least 1, so a database price of 0 becomes 1.
		if (num > 10000)
		{
			num -= num % 100;
		}
		return Mathf.Max(1, num);
	}

	/// <summary>
	/// Picks the two resources to offer, preferring ones the player is not full on. It writes them
	/// into the stock entries at indices 1 and 2, so the list is expected to hold at least three
	/// entries.
	/// </summary>
	public void ShuffleResourceItems()
	{
		int num = 2;
		List<Pair<TraderItemType, Currencies.Type>> list = new List<Pair<TraderItemType, Currencies.Type>>();
		for (int i = 0; i < this.m_traderTypeToCurrency.Length; i++)
		{
			if (MonoSingleton<App>.Instance.LRPlayer.Currencies.GetCurrency(this.m_traderTypeToCurrency[i].Value) < MonoSingleton<App>.Instance.LRPlayer.Currencies.GetMaxCurrency(this.m_traderTypeToCurrency[i].Value))
			{
				list.Add(this.m_traderTypeToCurrency[i]);
			}
		}
		// With fewer than two non-full resources, full ones are appended after them, provided
		// their capacity is above 0. For example, with food and wood full and stone not, the list
		// is Stone, Food, Wood, giving Stone then Food. This branch does not shuffle.
		if (list.Count < num)
		{
			for (int j = 0; j < this.m_traderTypeToCurrency.Length; j++)
			{
				if (MonoSingleton<App>.Instance.LRPlayer.Currencies.GetCurrency(this.m_traderTypeToCurrency[j].Value) >= MonoSingleton<App>.Instance.LRPlayer.Currencies.GetMaxCurrency(this.m_traderTypeToCurrency[j].Value) && MonoSingleton<App>.Instance.LRPlayer.Currencies.GetMaxCurrency(this.m_traderTypeToCurrency[j].Value) > 0)
				{
					list.Add(this.m_traderTypeToCurrency[j]);
				}
			}
		}
		else
		{
			// With two or more candidates, the order is shuffled and only the first two are kept.
			ObjectUtility.Shuffle<Pair<TraderItemType, Currencies.Type>>(list);
			if (list.Count > num)
			{
				list.RemoveRange(num, list.Count - num);
			}
		}
		for (int k = 1; k <= num; k++)
		{
			this.SetupResourceItem(this.m_items[k], list[k - 1].Key);
		}
	}

	/// <summary>
	/// Swaps a resource slot to a different resource once the player's stock of it is full. The
	/// replacement is the resource type not currently on offer; when several qualify, the last one
	/// in the mapping wins.
	/// </summary>
	public void ReplaceFullResource(TraderItemData item)
	{
		TraderItemType traderItemType = TraderItemType.Max;
		Currencies.Type type = Currencies.Type.Invalid;
		Currencies.Type type2 = Currencies.Type.Invalid;
		for (int i = 0; i < this.m_traderTypeToCurrency.Length; i++)
		{
			if (this.m_traderTypeToCurrency[i].Key == item.itemType)
			{
				type2 = this.m_traderTypeToCurrency[i].Value;
			}
			else if (this.m_items.Find((TraderItemData x) => x.itemType == this.m_traderTypeToCurrency[i].Key) == null)
			{
				type = this.m_traderTypeToCurrency[i].Value;
				traderItemType = this.m_traderTypeToCurrency[i].Key;
			}
		}
		// An item whose type is not a resource type is left as it is.
		if (type2 == Currencies.Type.Invalid)
		{
			return;
		}
		// The offer is kept while the player still has room for that resource.
		if (MonoSingleton<App>.Instance.LRPlayer.Currencies.GetCurrency(type2) < MonoSingleton<App>.Instance.LRPlayer.Currencies.GetMaxCurrency(type2))
		{
			return;
		}
		// Swapping to the other resource is pointless when that one is also at capacity.
		if (MonoSingleton<App>.Instance.LRPlayer.Currencies.GetCurrency(type) == MonoSingleton<App>.Instance.LRPlayer.Currencies.GetMaxCurrency(type))
		{
			return;
		}
		this.SetupResourceItem(item, traderItemType);
	}

	private void SetupResourceItem(TraderItemData item, TraderItemType type)
	{
		if (type == TraderItemType.Food)
		{
			this.SetupResourceItem(item, "STRING_BUILDING_FOOD", "STRING_TRADER_FOOD_DESC", "STRING_TRADER_FOOD_FULL", type, MonoSingleton<App>.Instance.GameDB.TraderFoodCurrency());
		}
		else if (type == TraderItemType.Wood)
		{
			this.SetupResourceItem(item, "STRING_BUILDING_WOOD", "STRING_TRADER_WOOD_DESC", "STRING_TRADER_WOOD_FULL", type, MonoSingleton<App>.Instance.GameDB.TraderWoodCurrency());
		}
		else if (type == TraderItemType.Stone)
		{
			this.SetupResourceItem(item, "STRING_BUILDING_STONE", "STRING_TRADER_STONE_DESC", "STRING_TRADER_STONE_FULL", type, MonoSingleton<App>.Instance.GameDB.TraderStoneCurrency());
		}
	}

	private void SetupResourceItem(TraderItemData item, string name, string desc, string soldoutDesc, TraderItemType type, Currencies.Type currency)
	{
		item.name = name;
		item.description = desc;
		item.soldoutDescription = soldoutDesc;
		item.itemType = type;
		item.currency = currency;
		// Resource prices are reset to 0 here; this method never sets a real price.
		item.price = 0f;
		item.atlas = this.m_uiAtlas;
	}

	/// <summary>
	/// The price depends on how many acorns have been bought, so each purchase can change the next
	/// price.
	/// </summary>
	private int CaluclateAcornPrice()
	{
		int stat = MonoSingleton<App>.Instance.Gamestats.GetStat(Gamestats.StatTotal.TraderAcornPurchase);
		return MonoSingleton<App>.Instance.GameDB.TraderAcornPrice(stat);
	}

	/// <summary>
	/// Refreshes the countdown as a side effect, so `RestockCountdown` is up to date after each
	/// `Update`. A non-positive interval never triggers a restock.
	/// </summary>
	private bool CanRestock()
	{
		if (this.m_restockInterval > 0f)
		{
			this.m_timerCountdown = this.m_restockInterval - MonoSingleton<App>.Instance.GameTimer.GetMinsSince(this.m_lastRestock);
			return this.m_timerCountdown <= 0f;
		}
		return false;
	}

	/// <summary>
	/// Builds three candidates of the bought item's category and takes the first one that is not
	/// already stocked. A stocked candidate is allowed only if it is the very entry being replaced
	/// and more than one tree character would benefit from it. The new item goes to the end of the
	/// list.
	/// </summary>
	private TraderItemData RestockSingleEquipmentItem(TraderItemData item)
	{
		TraderItemData traderItemData = this.FindStockItem(item);
		if (traderItemData != null && traderItemData.gameItem.category == EItemCategory.Equipment)
		{
			EquipmentItem item2 = traderItemData.gameItem as EquipmentItem;
			List<TraderItemData> equipmentRestock = this.GetEquipmentRestock(item2.equipmentItemCategory, 3);
			TraderItemData traderItemData2 = null;
			for (int i = 0; i < equipmentRestock.Count; i++)
			{
				bool flag = true;
				for (int j = 0; j < this.m_items.Count; j++)
				{
					if (this.m_items[j].gameItem != null)
					{
						if (equipmentRestock[i].gameItem.id == this.m_items[j].gameItem.id)
						{
							EquipmentItem item3 = equipmentRestock[i].gameItem as EquipmentItem;
							// The comparison stops at the first stock entry with the same ID.
							// `flag` then decides on that entry alone.
							flag = (item3.getNumberOfCharactersInTreeThatWouldBenefitFromThisItem() > 1 && traderItemData == this.m_items[j]);
							break;
						}
					}
				}
				if (flag)
				{
					traderItemData2 = equipmentRestock[i];
					break;
				}
			}
			if (traderItemData2 != null)
			{
				this.m_items.Remove(traderItemData);
				this.m_items.Add(traderItemData2);
				return traderItemData2;
			}
		}
		return null;
	}

	/// <summary>
	/// Re-arms the acorn, resets the timer, and rebuilds the Enchanted and Master slots. Forced
	/// items take priority over random picks.
	/// </summary>
	private void RestockItems()
	{
		foreach (TraderItemData current in this.m_items)
		{
			if (current.itemType == TraderItemType.Acorn)
			{
				// Every restock makes the acorn available again unless its price is negative.
				current.purchased = (current.price < 0f);
				break;
			}
		}
		Mission currentQuestMission = MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission;
		int sectionFromMapLocation = MonoSingleton<App>.Instance.GameDB.GetSectionFromMapLocation(currentQuestMission.MapLocationID);
		MapSectionData mapSection = MonoSingleton<App>.Instance.GameDB.GetMapSection(sectionFromMapLocation);
		// During a sale, the next restock is timed to fall exactly when the sale ends.
		this.m_restockInterval = ((!this.m_saleActive) ? mapSection.TraderRestockTime : this.RemainingSaleMins());
		this.m_lastRestock = MonoSingleton<App>.Instance.GameTimer.GetTime();
		// Enchanted picks are drawn before the old Enchanted items are removed, so the scoring
		// penalty counts the stock currently on show.
		List<TraderItemData> equipmentRestock = this.GetEquipmentRestock(EEquipmentItemCategory.Enchanted, 5);
		this.m_items.RemoveAll((TraderItemData x) => x.itemType == TraderItemType.Enchanted);
		// Master slots absorb any shortfall in Enchanted picks. For example, if only 2 Enchanted
		// items were found, 3 + (5 - 2) = 6 Master items are requested.
		List<TraderItemData> equipmentRestock2 = this.GetEquipmentRestock(EEquipmentItemCategory.Master, 3 + (5 - equipmentRestock.Count));
		this.m_items.RemoveAll((TraderItemData x) => x.itemType == TraderItemType.Master);
		this.m_items.AddRange(this.m_forcedItems);
		using (List<TraderItemData>.Enumerator enumerator = this.m_forcedItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				TraderItemData itemData = enumerator.Current;
				// Random picks that duplicate a forced item are dropped, so forced items never
				// appear twice.
				equipmentRestock.RemoveAll((TraderItemData tid) => tid.gameItem != null && tid.gameItem.id == itemData.gameItem.id);
				equipmentRestock2.RemoveAll((TraderItemData tid) => tid.gameItem != null && tid.gameItem.id == itemData.gameItem.id);
			}
		}
		this.m_forcedItems.Clear();
		this.m_items.AddRange(equipmentRestock);
		this.m_items.AddRange(equipmentRestock2);
		// The analytics event receives a colon-joined list of every stocked item ID, for example
		// "a:b:c".
		string text = string.Empty;
		for (int i = 0; i < this.m_items.Count; i++)
		{
			if (text == string.Empty)
			{
				text = this.m_items[i].ID;
			}
			else
			{
				text = text + ":" + this.m_items[i].ID;
			}
		}
		this.m_restockCounter++;
		LittleRaidersAnalytics.Instance.LR_TraderRestock(text, MonoSingleton<App>.Instance.LRPlayer.Currencies.Food, MonoSingleton<App>.Instance.LRPlayer.Currencies.Silver, MonoSingleton<App>.Instance.LRPlayer.Currencies.Amber, MonoSingleton<App>.Instance.LRPlayer.Currencies.Wood, MonoSingleton<App>.Instance.LRPlayer.Currencies.Stone, this.m_restockCounter);
	}

	/// <summary>
	/// Item types are collected from heroes only. Each type's level range then spans every tree
	/// character able to equip it. An item qualifies when it is tradable, in the requested
	/// category, priced in amber or silver, and has a level requirement inside that range. For
	/// example, swords usable at levels 3 and 7 allow requirements from 3 to 7.
	/// </summary>
	private List<EquipmentItem> GetItemsCompatibleWithCharacters(List<Character> characters, EEquipmentItemCategory itemCategory)
	{
		List<EItemType> list = new List<EItemType>();
		Dictionary<EItemType, Pair<int, int>> minMaxCharLevels = new Dictionary<EItemType, Pair<int, int>>();
		foreach (Character current in characters)
		{
			if (current.IsHero())
			{
				foreach (EItemType current2 in current.CharacterData.GetEquippableItemTypes())
				{
					if (!list.Contains(current2))
					{
						if (!minMaxCharLevels.ContainsKey(current2))
						{
							// The minimum starts at int.MaxValue and the maximum at the first
							// hero's level. The next loop then lowers the minimum and raises the
							// maximum.
							minMaxCharLevels.Add(current2, new Pair<int, int>(2147483647, current.CharacterData.Level));
						}
						list.Add(current2);
					}
				}
			}
		}
		foreach (Character current3 in characters)
		{
			List<EItemType> equippableItemTypes = current3.CharacterData.GetEquippableItemTypes();
			foreach (EItemType current4 in list)
			{
				if (equippableItemTypes.Contains(current4))
				{
					if (current3.CharacterData.Level < minMaxCharLevels[current4].Key)
					{
						minMaxCharLevels[current4].Key = current3.CharacterData.Level;
					}
					if (current3.CharacterData.Level > minMaxCharLevels[current4].Value)
					{
						minMaxCharLevels[current4].Value = current3.CharacterData.Level;
					}
				}
			}
		}
		List<EquipmentItem> list2 = new List<EquipmentItem>();
		foreach (EItemType current5 in list)
		{
			List<EquipmentItem> itemsOfType = MonoSingleton<App>.Instance.GameDB.GetItemsOfType<EquipmentItem>(current5);
			list2.AddRange(from item in itemsOfType
			where item.canBeTraded && item.equipmentItemCategory == itemCategory && (item.buyAmber > 0 || item.buySilver > 0) && item.levelRequirement >= minMaxCharLevels[current5].Key && item.levelRequirement <= minMaxCharLevels[current5].Value
			select item);
		}
		return list2;
	}

	/// <summary>
	/// An item's score is the best value of its level requirement times its item score, over
	/// characters who can equip it and meet the level. For example, a requirement of 4 with a score
	/// of 1.5 gives 6. Items that no one can use yet score 0.
	/// </summary>
	private Dictionary<EquipmentItem, float> GetItemsScores(List<EquipmentItem> itemCandidates, List<Character> characters)
	{
		Dictionary<EquipmentItem, float> dictionary = new Dictionary<EquipmentItem, float>();
		foreach (EquipmentItem current in itemCandidates)
		{
			float num = 0f;
			foreach (Character current2 in characters)
			{
				if (current2.CharacterData.GetEquippableItemTypes().Contains(current.type) && current2.CharacterData.Level >= current.levelRequirement)
				{
					float num2 = current.getItemScoreFor(current2);
					float num3 = (float)current.levelRequirement * num2;
					if (num < num3)
					{
						num = num3;
					}
				}
			}
			dictionary[current] = num;
		}
		return dictionary;
	}

	/// <summary>
	/// Boosts items that exactly match a hero's level and penalises items resembling current stock.
	/// The boosts repeat for each matching hero, and the type penalties repeat for each stock
	/// entry, so they compound.
	/// </summary>
	private void ApplyItemsScoreModifiers(ref Dictionary<EquipmentItem, float> itemsScores, List<Character> characters, EEquipmentItemCategory itemCategory)
	{
		for (int i = 0; i < itemsScores.Count; i++)
		{
			EquipmentItem equipmentItem = itemsScores.Keys.ElementAt(i);
			foreach (Character current in characters)
			{
				if (current.IsHero() && current.CharacterData.Level == equipmentItem.levelRequirement)
				{
					// Each hero at exactly the required level adds 100% for Enchanted items and
					// 50% otherwise. Two such heroes turn an Enchanted score of 6 into 24.
					itemsScores[equipmentItem] = itemsScores[equipmentItem] + itemsScores[equipmentItem] * ((itemCategory != EEquipmentItemCategory.Enchanted) ? 0.5f : 1f);
				}
			}
			foreach (TraderItemData current2 in this.m_items)
			{
				EquipmentItem equipmentItem2 = current2.gameItem as EquipmentItem;
				if (equipmentItem2 != null)
				{
					if (equipmentItem2.id == equipmentItem.id)
					{
						// An item already on sale keeps only a quarter of its score, and the scan
						// stops there. Before that, every same-type stock entry found halves the
						// score.
						itemsScores[equipmentItem] = itemsScores[equipmentItem] * (1f - ((itemCategory != EEquipmentItemCategory.Enchanted) ? 0.75f : 0.75f));
						break;
					}
					if (equipmentItem2.type == equipmentItem.type)
					{
						itemsScores[equipmentItem] = itemsScores[equipmentItem] * (1f - ((itemCategory != EEquipmentItemCategory.Enchanted) ? 0.5f : 0.5f));
					}
				}
			}
		}
	}

	/// <summary>
	/// Prices are set by category: Master costs silver, and Enchanted costs amber times the current
	/// sale multiplier. Any other category gets an invalid type and currency with a price of -1.
	/// </summary>
	private TraderItemData EquipmentItem2TraderItemData(EquipmentItem item)
	{
		TraderItemData traderItemData = new TraderItemData();
		traderItemData.gameItem = item;
		traderItemData.description = item.description;
		traderItemData.name = item.name;
		switch (item.equipmentItemCategory)
		{
		case EEquipmentItemCategory.Master:
			traderItemData.itemType = TraderItemType.Master;
			traderItemData.currency = Currencies.Type.Silver;
			traderItemData.price = (float)item.buySilver;
			break;
		case EEquipmentItemCategory.Enchanted:
			traderItemData.itemType = TraderItemType.Enchanted;
			traderItemData.currency = Currencies.Type.Amber;
			traderItemData.price = (float)item.buyAmber * this.m_salePriceMultiplier;
			break;
		default:
			traderItemData.itemType = TraderItemType.Max;
			traderItemData.currency = Currencies.Type.Invalid;
			traderItemData.price = -1f;
			break;
		}
		traderItemData.atlas = this.m_weaponAtlas;
		return traderItemData;
	}

	/// <summary>
	/// Makes a weighted random draw in which items score in proportion to their score. It then
	/// removes the picked item and all items of the same type, so repeated calls never give two
	/// items of one type.
	/// </summary>
	private TraderItemData ExtractItem(ref Dictionary<EquipmentItem, float> itemsScores)
	{
		float num = 0f;
		int num2 = 0;
		foreach (float current in itemsScores.Values)
		{
			num += current;
			if (current == 0f)
			{
				num2++;
			}
		}
		// Returns null when every score is zero, which includes an empty dictionary.
		if (num2 == itemsScores.Count)
		{
			return null;
		}
		float num3 = 0f;
		// For example, with scores A=2, B=0 and C=3, the total is 5. A roll of 2.5 passes A
		// (running total 2), skips B, and lands on C (running total 5).
		float num4 = UnityEngine.Random.Range(0.0001f, num);
		EquipmentItem equipmentItem = null;
		foreach (EquipmentItem current2 in itemsScores.Keys)
		{
			if (itemsScores[current2] > 0f)
			{
				num3 += itemsScores[current2];
				if (num4 <= num3)
				{
					equipmentItem = current2;
					break;
				}
			}
		}
		if (equipmentItem != null)
		{
			TraderItemData result = this.EquipmentItem2TraderItemData(equipmentItem);
			itemsScores.Remove(equipmentItem);
			List<EquipmentItem> list = new List<EquipmentItem>();
			foreach (EquipmentItem current3 in itemsScores.Keys)
			{
				if (current3.type == equipmentItem.type)
				{
					list.Add(current3);
				}
			}
			foreach (EquipmentItem current4 in list)
			{
				itemsScores.Remove(current4);
			}
			return result;
		}
		return null;
	}

	/// <summary>
	/// Removes Enchanted items the player already has enough copies of. Copies are those equipped
	/// as primary or secondary gear plus those in the inventory. Enough means at least as many
	/// copies as there are characters able to use the item.
	/// </summary>
	private void FilterItemsAlreadyOwned(ref List<EquipmentItem> itemlist, List<Character> characters)
	{
		List<EquipmentItem> list = new List<EquipmentItem>();
		foreach (EquipmentItem current in itemlist)
		{
			int num = 0;
			int num2 = 0;
			foreach (Character current2 in characters)
			{
				if (current2.CanUse(current, true))
				{
					num2++;
				}
				EquipmentItem primaryEquipment = current2.CharacterData.GetPrimaryEquipment();
				if (primaryEquipment != null)
				{
					if (primaryEquipment.id == current.id)
					{
						num++;
					}
				}
				primaryEquipment = current2.CharacterData.GetSecondaryEquipment();
				if (primaryEquipment != null)
				{
					if (primaryEquipment.id == current.id)
					{
						num++;
					}
				}
			}
			List<InventoryItem> list2 = MonoSingleton<App>.Instance.PlayerInventory.EquipmentItems.FindAll((InventoryItem x) => x.m_itemData.id == current.id);
			num += list2.Count;
			// For example, two capable characters with one copy equipped and one in the inventory
			// gives 2 >= 2, so the item is removed. An item no character can use gives 0 >= 0 and
			// is removed as well.
			if (num >= num2)
			{
				list.Add(current);
			}
		}
		foreach (EquipmentItem current3 in list)
		{
			itemlist.Remove(current3);
		}
	}

	/// <summary>
	/// Compatibility, ownership filtering (for Enchanted only), scoring and modifiers are applied
	/// in that order, then up to `numOfItems` draws are made. Because draws remove whole types, the
	/// result can be shorter than requested.
	/// </summary>
	private List<TraderItemData> GetEquipmentRestock(EEquipmentItemCategory itemCategory, int numOfItems)
	{
		List<Character> allTreeInhabitants = MonoSingleton<App>.Instance.CharacterManager.GetAllTreeInhabitants(false);
		List<EquipmentItem> itemlist = this.GetItemsCompatibleWithCharacters(allTreeInhabitants, itemCategory);
		if (itemCategory == EEquipmentItemCategory.Enchanted)
		{
			this.FilterItemsAlreadyOwned(ref itemlist, allTreeInhabitants);
		}
		Dictionary<EquipmentItem, float> dictionary = this.GetItemsScores(itemlist, allTreeInhabitants);
		this.ApplyItemsScoreModifiers(ref dictionary, allTreeInhabitants, itemCategory);
		List<TraderItemData> list = new List<TraderItemData>();
		for (int i = 0; i < numOfItems; i++)
		{
			TraderItemData traderItemData = this.ExtractItem(ref dictionary);
			if (traderItemData != null)
			{
				list.Add(traderItemData);
			}
		}
		return list;
	}

	/// <summary>
	/// An acorn in the pending list grows the tree. Every pending item raises the award event and
	/// is then dropped.
	/// </summary>
	private void ApplyPurchasedItems()
	{
		foreach (TraderItemData current in this.m_pendingItems)
		{
			if (current.itemType == TraderItemType.Acorn)
			{
				MonoSingleton<TreeManager>.Instance.TreeStructure.GrowTree();
			}
			if (TraderManager.OnPendingItemAwarded != null)
			{
				TraderManager.OnPendingItemAwarded(current.itemType);
			}
		}
		this.m_pendingItems.Clear();
	}

	/// <summary>
	/// Closing the trader menu is the usual trigger for delivering pending purchases.
	/// </summary>
	private void OnMenuExit(EntityMenu menu)
	{
		if (menu != null && menu.m_menuId == MenuManager.eMenus.eTraderMenu)
		{
			base.StartCoroutine(this.PendingItemRoutine());
		}
	}

	/// <summary>
	/// Waiting for the end of the frame lets the menu exit finish. If items are still pending and a
	/// menu is active, that menu is closed first.
	/// </summary>
	private IEnumerator PendingItemRoutine()
	{
		yield return new WaitForEndOfFrame();
		if (this.m_pendingItems.Count > 0 && MenuManager.Instance.HasMenuActive)
		{
			MenuManager.Instance.Exit();
		}
		// The callback is handed over even when nothing is pending; `ApplyPurchasedItems` on an
		// empty list has no effect.
		if (TraderManager.OnTraderMenuClosed != null)
		{
			TraderManager.OnTraderMenuClosed(new Action(this.ApplyPurchasedItems));
		}
		else
		{
			this.ApplyPurchasedItems();
		}
		yield return null;
	}

	private void OnRewardGranted(MissionReward reward)
	{
		PricesPromo promoPriceData = MonoSingleton<App>.Instance.GameDB.PromoPriceData;
		// The counter increments only when every earlier condition holds, because `&&`
		// short-circuits. As a result, quest rewards, rewards before the unlock quest, and rewards
		// during a sale are not counted. A threshold of -1 turns sales off.
		if (MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID >= promoPriceData.TraderPricePromoQuestUnlock && reward.level != DifficultyLevel.Quest && reward.level != DifficultyLevel.Undefined && !this.IsSaleActive && promoPriceData.TraderPricePromoNumMissions > -1 && ++this.m_numMissionsWithoutSpending >= promoPriceData.TraderPricePromoNumMissions)
		{
			this.StartSale();
			// For an acorn reward, the camera zoom waits for the tree-growth event; `ZoomOnTrader`
			// unsubscribes itself when it runs.
			if (reward.type == RewardType.Acorn)
			{
				TreeStructure.OnTreeGrowCompled += new Action(this.ZoomOnTrader);
			}
			else
			{
				this.ZoomOnTrader();
			}
		}
	}

	/// <summary>
	/// Buying a discounted item removes it from the sale, and buying the last one ends the sale.
	/// Any Enchanted purchase resets the mission counter.
	/// </summary>
	private void OnTraderPurchaseItem(TraderItemData item)
	{
		if (this.OnSale(item))
		{
			this.m_saleItems.Remove(item.ID);
			if (this.m_saleItems.Count == 0)
			{
				this.EndSale();
			}
		}
		if (item.itemType == TraderItemType.Enchanted)
		{
			this.m_numMissionsWithoutSpending = 0;
			// Free items, such as forced free rewards, are not counted as Enchanted purchases.
			if (item.price != 0f)
			{
				this.m_numberOfEnchantedItemsBought++;
			}
		}
	}

	/// <summary>
	/// Computed from the sale start time and the promo duration, and cached in `m_saleCountdown`. A
	/// negative result means the sale is over.
	/// </summary>
	private float RemainingSaleMins()
	{
		this.m_saleCountdown = MonoSingleton<App>.Instance.GameDB.PromoPriceData.TraderPricePromoDuration - MonoSingleton<App>.Instance.GameTimer.GetMinsSince(this.m_saleStartTime);
		return this.m_saleCountdown;
	}

	/// <summary>
	/// Resets the sale list and the indicator, then forces a restock. The next `CheckStock`
	/// therefore builds discounted stock and fills `m_saleItems`.
	/// </summary>
	public void StartSale()
	{
		this.m_saleItems.Clear();
		this.m_saleActive = true;
		this.m_saleStartTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
		if (this.m_collectEffect != null)
		{
			UnityEngine.Object.Destroy(this.m_collectEffect);
			this.m_collectEffect = null;
			this.m_showingRestockEffect = false;
		}
		this.ForceRestock();
		if (this.OnTraderSaleStarted != null)
		{
			this.OnTraderSaleStarted();
		}
		LittleRaidersAnalytics.Instance.LR_TraderSaleStarted();
	}

	/// <summary>
	/// Clearing the sale and forcing a restock makes the next `CheckStock` replace the stock at
	/// full prices and start a normal restock interval.
	/// </summary>
	private void EndSale()
	{
		this.m_saleItems.Clear();
		this.m_saleActive = false;
		this.m_numMissionsWithoutSpending = 0;
		if (this.m_collectEffect != null)
		{
			UnityEngine.Object.Destroy(this.m_collectEffect);
			this.m_collectEffect = null;
			this.m_showingRestockEffect = false;
		}
		this.ForceRestock();
	}

	/// <summary>
	/// Safe to call directly; removing a handler that was never added has no effect.
	/// </summary>
	private void ZoomOnTrader()
	{
		TreeStructure.OnTreeGrowCompled -= new Action(this.ZoomOnTrader);
		Character character = MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Trader");
		Camera.main.GetComponent<TreeCamera>().ZoomIn(character.GetController().transform.position);
	}

	public string Key
	{
		get
		{
			return "TraderManager";
		}
	}

	/// <summary>
	/// Scalars are written under this manager's key. Sale IDs and pending items go in their own
	/// nested sections, each opened and closed by `Push` and `Pop`, and each stocked item writes
	/// its own indexed entry.
	/// </summary>
	public void WriteSaveData(string key, int index)
	{
		OBROFENSaveData.Dico.Push(key, index);
		OBROFENSaveData.Dico.SetValue("restockInterval", this.m_restockInterval);
		OBROFENSaveData.Dico.SetValue("enabled", base.enabled);
		OBROFENSaveData.Dico.SetValue("numMissionsWithoutSpending", this.m_numMissionsWithoutSpending);
		OBROFENSaveData.Dico.SetValue("numberOfEnchantedItemsBought", this.m_numberOfEnchantedItemsBought);
		OBROFENSaveData.Dico.SetValue("saleActive", this.m_saleActive);
		OBROFENSaveData.Dico.SetValue("RestockCounter", this.m_restockCounter);
		// Restock and sale times are stored as elapsed time, not as absolute timestamps.
		OBROFENSaveHelper.WriteElapsedTimeData("restockElapsed", this.m_lastRestock);
		OBROFENSaveHelper.WriteElapsedTimeData("saleElapsed", this.m_saleStartTime);
		OBROFENSaveData.Dico.Push("saleItems", index);
		OBROFENSaveData.Dico.SetValue("numSaleItems", this.m_saleItems.Count);
		for (int i = 0; i < this.m_saleItems.Count; i++)
		{
			OBROFENSaveData.Dico.SetValue(i.ToString(), this.m_saleItems[i]);
		}
		OBROFENSaveData.Dico.Pop();
		OBROFENSaveData.Dico.Push("pendingItems", index);
		OBROFENSaveData.Dico.SetValue("numPendingItems", this.m_pendingItems.Count);
		for (int j = 0; j < this.m_pendingItems.Count; j++)
		{
			// Pending items are stored only by type; loading resolves them back to stock entries
			// of that type.
			OBROFENSaveData.Dico.SetValue(j.ToString(), (int)this.m_pendingItems[j].itemType);
		}
		OBROFENSaveData.Dico.Pop();
		OBROFENSaveData.Dico.SetValue("numItemsOnSale", this.m_items.Count);
		for (int k = 0; k < this.m_items.Count; k++)
		{
			this.m_items[k].WriteSaveData(this.m_items[k].Key, k);
		}
		OBROFENSaveData.Dico.Pop();
	}

	/// <summary>
	/// Fields are read in the same nesting order they were written in. Missing values fall back to
	/// the defaults given here, and a missing enabled flag leaves the component disabled.
	/// </summary>
	public void ReadSaveData(string key, int index)
	{
		OBROFENSaveData.Dico.Push(key, index);
		this.m_restockInterval = OBROFENSaveData.Dico.GetValue("restockInterval", 0f);
		base.enabled = OBROFENSaveData.Dico.GetValue("enabled", false);
		this.m_numMissionsWithoutSpending = OBROFENSaveData.Dico.GetValue("numMissionsWithoutSpending", 0);
		this.m_numberOfEnchantedItemsBought = OBROFENSaveData.Dico.GetValue("numberOfEnchantedItemsBought", 0);
		this.m_saleActive = OBROFENSaveData.Dico.GetValue("saleActive", false);
		this.m_restockCounter = OBROFENSaveData.Dico.GetValue("RestockCounter", 0);
		this.m_lastRestock = OBROFENSaveHelper.ReadElapsedTimeData("restockElapsed", "lastRestock", true);
		this.m_saleStartTime = OBROFENSaveHelper.ReadElapsedTimeData("saleElapsed", "saleStartTime", true);
		OBROFENSaveData.Dico.Push("saleItems", index);
		int value = OBROFENSaveData.Dico.GetValue("numSaleItems", 0);
		for (int i = 0; i < value; i++)
		{
			// Loaded sale IDs are appended to whatever the list already holds.
			this.m_saleItems.Add(OBROFENSaveData.Dico.GetValue(i.ToString(), string.Empty));
		}
		OBROFENSaveData.Dico.Pop();
		OBROFENSaveData.Dico.Push("pendingItems", index);
		int value2 = OBROFENSaveData.Dico.GetValue("numPendingItems", 0);
		for (int j = 0; j < value2; j++)
		{
			// Each pending type is matched to the first entry in `m_items` as it stands now,
			// before the saved stock below replaces the list. Types with no match are skipped.
			int value3 = OBROFENSaveData.Dico.GetValue(j.ToString(), 0);
			TraderItemType itemType = (TraderItemType)value3;
			foreach (TraderItemData current in this.m_items)
			{
				if (current.itemType == itemType)
				{
					this.m_pendingItems.Add(current);
					break;
				}
			}
		}
		OBROFENSaveData.Dico.Pop();
		int value4 = OBROFENSaveData.Dico.GetValue("numItemsOnSale", 0);
		// The stock is replaced only when the save holds at least one item; otherwise the list
		// from `Awake` stays.
		if (value4 > 0)
		{
			this.m_items.Clear();
			for (int k = 0; k < value4; k++)
			{
				TraderItemData traderItemData = new TraderItemData();
				traderItemData.ReadSaveData(traderItemData.Key, k);
				// Resource entries are not restored. Restored items only get their atlas and
				// sold-out text reassigned, since those are not read back from the save.
				if (traderItemData.itemType != TraderItemType.Food && traderItemData.itemType != TraderItemType.Wood && traderItemData.itemType != TraderItemType.Stone)
				{
					if (traderItemData.itemType == TraderItemType.Master || traderItemData.itemType == TraderItemType.Enchanted)
					{
						traderItemData.atlas = this.m_weaponAtlas;
					}
					else
					{
						traderItemData.atlas = this.m_uiAtlas;
					}
					if (traderItemData.itemType == TraderItemType.Acorn)
					{
						traderItemData.soldoutDescription = "STRING_TRADER_ACORN_SOLD";
					}
					else if (traderItemData.itemType == TraderItemType.Food)
					{
						traderItemData.soldoutDescription = "STRING_TRADER_FOOD_FULL";
					}
					else if (traderItemData.itemType == TraderItemType.Wood)
					{
						traderItemData.soldoutDescription = "STRING_TRADER_WOOD_FULL";
					}
					this.m_items.Add(traderItemData);
				}
			}
		}
		OBROFENSaveData.Dico.Pop();
	}
}
