using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One queued production entry; automaticCollection skips showing the collect icon when it
/// finishes.
/// </summary>
public class CraftQueueItem
{
	public GameItem item = null;
	public bool automaticCollection = false;

	public CraftQueueItem(GameItem item, bool automaticCollection)
	{
		this.item = item;
		this.automaticCollection = automaticCollection;
	}
}

public abstract class CraftBuilding : Building {
	//the 5th level will be have a locked slot, unlocked by the player
	private int unlockCostIndex = 0;
	public int lockedProductionSlots = kStartLockedSlotCount;
	protected int kMaxNumSlots = 5;
	/// <summary>
	/// Costs are indexed by unlockCostIndex, which rises by one per unlock; more than five unlocks
	/// runs past the array.
	/// </summary>
	private int[] slotUnlockCosts = new int[kMaxProductionSlots];
	
	const int kStartLockedSlotCount = 2;
	const int kMaxProductionSlots = 5;
	
    public static Action<CraftBuilding, GameItem> NotifyCompletedItem;
    public static Action<CraftBuilding, GameItem> NotifyStartedItem; 
    
	private Dictionary<EItemType, List<GameItem>> m_craftableItems = new Dictionary<EItemType, List<GameItem>>();
	private Dictionary<EItemType, List<GameItem>> m_availableCraftingItems = new Dictionary<EItemType, List<GameItem>>();
	
	protected List<CraftQueueItem> m_craftQueue = null;
	
	//the crafting_done time
	protected DateTime m_fProductionStartTime = new DateTime(0);
	
	AudioSource m_craftingSFX = null;

	private float m_storedCraftQueueSize = 0.0f;
	private float m_storedCraftingTotalTime = 0.0f;
	
	
	public CraftBuilding( BuildingDescription desc, string strName) : base( desc, strName )
	{ 
		m_craftQueue = new List<CraftQueueItem>(GetTotalProductionSlots());
		
		CraftBuildingInfo craftBuildingInfo = MonoSingleton<App>.Instance.GameDB.QueryCraftBuildingInfo(Desc.Type);
		
		kMaxNumSlots = craftBuildingInfo.maxSlots;
		
		// For example, maxSlots 5 and openSlots 3 leave 2 slots locked.
		lockedProductionSlots = kMaxNumSlots - craftBuildingInfo.openSlots;
		
		unlockCostIndex = 0;
	}
	
    public virtual bool HasResourceOverflow
    {
        get
        {
            return false;
        }
    }

	public List<CraftQueueItem> CraftQueue
	{
		get { return m_craftQueue; }
	}
	
    public void FireNotifyStartedItemCrafting(GameItem item)
    {
    	if (NotifyStartedItem != null)
    	{
    		NotifyStartedItem(this, item);
    	}
    }
    
    public void FireNotifyCompletedItemCrafting(GameItem item)
    {
    	if (NotifyCompletedItem != null)
    	{
    		NotifyCompletedItem(this, item);
    	}
    }
	
	
	//////////////////////////
	
	public void UnlockProductionSlot()
	{
		// No bounds check: callers must stop once lockedProductionSlots reaches 0.
		lockedProductionSlots--;
		unlockCostIndex++;
	}
	
	public int slotUnlockCost
	{
		get
		{
			return slotUnlockCosts[unlockCostIndex];
		}
	}
	
	public abstract bool IsAnythingReadyToCollect();

	protected abstract CollectFxType GetCollectFxType();

	public override void Initialise()
	{
		base.Initialise();
	
		// Spectators view another player's village, so cost tables, item lists and production are
		// never set up and Update does nothing.
		if (SocialManager.Instance.IsSpectatorMode)
			return;
		
		CraftBuildingInfo craftBuildingInfo = MonoSingleton<App>.Instance.GameDB.QueryCraftBuildingInfo(Desc.Type);
		
		slotUnlockCosts[0] = craftBuildingInfo.unlockCost1;
		slotUnlockCosts[1] = craftBuildingInfo.unlockCost2;
		slotUnlockCosts[2] = craftBuildingInfo.unlockCost3;
		slotUnlockCosts[3] = craftBuildingInfo.unlockCost4;
		slotUnlockCosts[4] = craftBuildingInfo.unlockCost5;
		
		m_craftableItems = MonoSingleton<App>.Instance.GameDB.ListCraftableItems(Desc);
		
		// sort the items by displayOrder
		foreach (List<GameItem> items in m_craftableItems.Values)
		{
			items.Sort((GameItem p1, GameItem p2) => {return p1.displayOrder.CompareTo(p2.displayOrder);});
		}

		UpdateCraftableItems();
	
		if (IsAnythingReadyToCollect())
		{
			DisplayCollectIcon();
		}
		
		// Resolves time that passed while the game was closed; the queue has already been filled
		// from save data.
		if (m_craftQueue.Count > 0)
		{	
			ContinueItemProduction();
		}
		
		if (State != eState.eStateUpgrading && State != eState.eStateUnderConstruction)
		{
			EnableBuildingAnim(m_craftQueue.Count > 0);
		}
		
	}
	
	public override void Finalise()
	{
		base.Finalise();
	}
	
	public override void Update()
	{
		if (SocialManager.Instance.IsSpectatorMode)
			return;

		base.Update();
		
		UpdateProduction();
	}
	
	public virtual bool ContainCompletedItem(GameItem item)
	{
		return false;
	}
	
	protected override bool IsIdlingSpecific()
	{
		return false;
	}
	
	public override void SetUnityObject(GameObject obj)
	{
		base.SetUnityObject(obj);
		
		if (State != eState.eStateUpgrading && State != eState.eStateUnderConstruction)
		{
			EnableBuildingAnim(m_craftQueue.Count > 0);
		}
	}
	
	protected override void OnBuildingWorkCompletedPost()
	{
		EnableBuildingAnim(m_craftQueue.Count > 0);
	}
	
	protected override void OnConstructionCollected()
	{
		UpdateCraftableItems();
	} 

	protected bool IsCollectPopupActive()
	{
		bool isIdle = false;
		if (m_overlayIcon != null)
		{
			isIdle = m_overlayIcon.GetComponent<BuildingCollect>().Idle;
		}
		return (m_overlayIcon != null && m_overlayIcon.activeSelf && !isIdle);
	}

	public override bool CanUpgrade()
	{
		// Upgrading is blocked while anything is queued or waiting to be collected.
		return base.CanUpgrade() && m_craftQueue.Count == 0 && !IsAnythingReadyToCollect();
	}

	public override bool CanMove()
	{
		return base.CanMove() && m_craftQueue.Count == 0 && !IsCollectPopupActive();
	}

	public int GetTotalProductionSlots()
	{
		return kMaxNumSlots;
	}

	public Dictionary<EItemType, List<GameItem>> CraftableItems
	{
		get { return m_craftableItems; }
	}

	public Dictionary<EItemType, List<GameItem>> AvailableCraftingItems
	{
		get { return m_availableCraftingItems; }
	}
	
	public virtual bool IsItemCraftable(GameItem item)
	{		
		return item.craftLevel <= Desc.UpgradeLevel;
	}
	
	public virtual bool CanCraftNewItem()
	{
		// For example, 5 slots with 2 locked allow at most 3 queued items.
		return m_craftQueue.Count < kMaxNumSlots - lockedProductionSlots;
	}

	public List<CraftQueueItem> GetItemsInProduction()
	{
		return m_craftQueue;
	}
	
	public bool CanCraftItem(string itemId)
	{
		foreach (EItemType itemType in CraftableItems.Keys)
		{	
			GameItem craftableItem = CraftableItems[itemType].Find((GameItem x) => {return x.id == itemId;});
			if (craftableItem != null)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public void EnqueueItemForCrafting(GameItem item,bool autoCollection)
	{
		//get the production start time for the first item only
		if (m_craftQueue.Count == 0)
		{
			// The start time belongs to the head of the queue; later items wait, so only an empty
			// queue resets it.
			m_fProductionStartTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
		}

		//and add the new item to the crafting queue
		m_craftQueue.Insert(m_craftQueue.Count, new CraftQueueItem(item, autoCollection));
		
		EnableBuildingAnim(true);
		
		//notify that an item has entered crafting stage
		ProductionStart(item);
	}
	
	public float GetRemainingProductionTime()
	{
		float remainingTime = 0f;
		if (m_craftQueue.Count > 0)
		{
			for (int i=0; i<m_craftQueue.Count; i++)
			{
				remainingTime += m_craftQueue[i].item.craftingTime;
			}
			// Elapsed minutes are measured from the current head's start, so items already
			// finished are no longer in this sum.
			remainingTime -= MonoSingleton<App>.Instance.GameTimer.GetMinsSince(m_fProductionStartTime);
			if (remainingTime < 0f)
				remainingTime = 0f;
		}
		return remainingTime;
	}
	
	public float GetCurrentlyCraftingItemRemainingProductionTime()
	{
		float remainingTime = 0f;
		if (m_craftQueue.Count > 0)
		{
			remainingTime = m_craftQueue[0].item.craftingTime - MonoSingleton<App>.Instance.GameTimer.GetMinsSince(m_fProductionStartTime);
			
			if (remainingTime < 0f)
				remainingTime = 0f;
		}
		
		return (remainingTime);
	}
	
	public float GetTotalCraftingQueueRemainingProductionTime()
	{
		float remainingTime = GetCurrentlyCraftingItemRemainingProductionTime();
		
		for (int i = 1; i < m_craftQueue.Count; i++)
		{
			remainingTime = remainingTime + m_craftQueue[i].item.craftingTime;
		}
		
		// The stored total only grows while items are added, giving the progress bar a fixed
		// denominator; it is cleared once the queue empties.
		if (m_craftQueue.Count > m_storedCraftQueueSize)
		{
			m_storedCraftQueueSize = m_craftQueue.Count;
			m_storedCraftingTotalTime = 0.0f;
			
			for (int i = 0; i < m_craftQueue.Count; i++)
			{
				m_storedCraftingTotalTime = m_storedCraftingTotalTime + m_craftQueue[i].item.craftingTime;
			}
		}
		
		return (remainingTime);
	}

	public bool CanHurryCurrentProductionItem()
	{
		// The cost covers only the item in production, not the rest of the queue.
		int cost = MonoSingleton<App>.Instance.GameDB.ConvertMinutesToAmber(GetCurrentlyCraftingItemRemainingProductionTime());
		return MonoSingleton<App>.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, cost);
	}
	
	public void HurryCurrentProduction(bool collectImmediate)
	{
		float remainingProductionTime = GetCurrentlyCraftingItemRemainingProductionTime();
		int cost = MonoSingleton<App>.Instance.GameDB.ConvertMinutesToAmber(remainingProductionTime);
		
		// make sure analytics records the right kind of hurry 
		if (Desc.Category == BuildingCategory.Academy)
		{
			MonoSingleton<App>.Instance.LRPlayer.Currencies.SpendCurrency(Currencies.Type.Amber, cost, Currencies.ExpenditureContext.TimeSkipTraining,
			                                                              MonoSingleton<App>.Instance.GameDB.QueryCharacterClass((m_craftQueue[0].item as TrainingItem).characterClass).SwrveID,
			                                                              (m_craftQueue[0].item as TrainingItem).amount,
			                                                              remainingProductionTime);
		}
		else if (Desc.Category == BuildingCategory.WeaponProduction)
		{
			MonoSingleton<App>.Instance.LRPlayer.Currencies.SpendCurrency(Currencies.Type.Amber, cost, Currencies.ExpenditureContext.TimeSkipCraftingEquipment,
			                                                              m_craftQueue[0].item.SwrveID, m_craftQueue[0].item.craftLevel, remainingProductionTime);
		}
		else if (Desc.Category == BuildingCategory.FoodProduction)
		{
			MonoSingleton<App>.Instance.LRPlayer.Currencies.SpendCurrency(Currencies.Type.Amber, cost, Currencies.ExpenditureContext.TimeSkipCraftingFood,
			                                                              m_craftQueue[0].item.SwrveID, (m_craftQueue[0].item as ResourcesItem).amount, remainingProductionTime);
		}
		else if (Desc.Category == BuildingCategory.Research)
		{
			MonoSingleton<App>.Instance.LRPlayer.Currencies.SpendCurrency(Currencies.Type.Amber, cost, Currencies.ExpenditureContext.TimeSkipResearch,
			                                                              m_craftQueue[0].item.SwrveID, m_craftQueue[0].item.craftLevel, remainingProductionTime);
		}
		else if (Desc.Category == BuildingCategory.StoneProduction)
		{
			MonoSingleton<App>.Instance.LRPlayer.Currencies.SpendCurrency(Currencies.Type.Amber, cost, Currencies.ExpenditureContext.TimeSkipCraftingStone,
			                                                              m_craftQueue[0].item.SwrveID, (m_craftQueue[0].item as ResourcesItem).amount, remainingProductionTime);
		}
		else
		{
			MonoSingleton<App>.Instance.LRPlayer.Currencies.SpendCurrency(Currencies.Type.Amber, cost, Currencies.ExpenditureContext.TimeSkipCraftingWood,
			                                                              m_craftQueue[0].item.SwrveID, (m_craftQueue[0].item as ResourcesItem).amount, remainingProductionTime);
		}
		
		// Hurrying restarts the next item from now instead of from the hurried item's planned end
		// time.
		CompleteItemProduction(true);
		
		if (collectImmediate)
		{
			this.CollectSpecific();
		}
		
		if (m_craftQueue.Count == 0)
		{
			EnableBuildingAnim(false);
		}
	}
	
	protected void DisplayCollectIcon()
	{
		
		if (m_overlayIcon == null)
		{
			AttachOverlayingIcon(GetCollectFxType());
		}
		else
		{
			m_overlayIcon = FxManager.Instance.SetUpBuildingCollectFx(GetCollectFxType(), m_overlayIcon, false);
			m_overlayIcon.SetActive(true);
		}
		
	}
	
	private void ProductionStart(GameItem item)
	{
		OnProductionStart(item);
		
		FireNotifyStartedItemCrafting(item);
			
		if ((Desc.soundBank != null) && (Desc.soundBank != string.Empty))
		{
			SFXBankEntry sfx = MonoSingleton<SFXPlayer>.Instance.GetSFX(Desc.soundBank, ESFXEvent.BuildingCraftOperating);
	        if (sfx != null)
			{
				// if we already have an instance of the crafting sound, re-use it
				if (m_craftingSFX != null)
				{
					m_craftingSFX.clip = sfx.Clip;
					m_craftingSFX.volume = sfx.Volume;
					m_craftingSFX.loop = true;
					m_craftingSFX.Play();
				}
				else
				{
					m_craftingSFX = MonoSingleton<SFXPlayer>.Instance.PlaySFXAttached(sfx, UnityObject, true);
				}
			}
		}
		
		// Zero-time items finish at once rather than waiting for the next Update.
		if (Mathf.Approximately(item.craftingTime, 0f))
		{
			ContinueItemProduction ();
		}
	}

	protected virtual void OnProductionStart(GameItem item)
	{		
		SetProgressDisplayColor(MonoSingleton<App>.Instance.ArtDB.Colours.DefaultCraftProgressBarColor);
		AttachProgressDisplay();
	}
	
	private void ProductionComplete(CraftQueueItem item)
	{
		OnProductionComplete(item);
		
		if (m_craftQueue.Count == 0)
		{
			m_storedCraftQueueSize = 0.0f;
			m_storedCraftingTotalTime = 0.0f;
		}
		
		FireNotifyCompletedItemCrafting(item.item);
		
		if (m_craftingSFX != null)
		{
			m_craftingSFX.Stop();
		}
	}
	
	protected virtual void OnProductionComplete(CraftQueueItem item)
	{
		if (m_craftQueue.Count == 0)
		{
			RemoveProgressDisplay();
		}
	}

	protected virtual void OnUpdateProduction(float currentItemRemainingTime, float totalCraftQueueRemainingTime, float totalCraftQueueTime)
	{
		// Fraction of the whole queue done; for example, a 60-minute total with 15 left gives
		// 0.75.
		UpdateProgressBar((totalCraftQueueTime - totalCraftQueueRemainingTime) / totalCraftQueueTime, totalCraftQueueRemainingTime);
	}

	protected void UpdateCraftableItems()
	{
		m_availableCraftingItems.Clear();
		
		foreach (List<GameItem> items in m_craftableItems.Values)
		{
			foreach (GameItem item in items)
			{
				if (IsItemCraftable(item))
				{
					if (!m_availableCraftingItems.ContainsKey(item.type))
					{
						m_availableCraftingItems.Add(item.type, new List<GameItem>());
					}

					m_availableCraftingItems[item.type].Add(item);
				}
			}
		}
		
		// sort the items by displayOrder
		foreach (List<GameItem> items in m_availableCraftingItems.Values)
		{
			 items.Sort((GameItem p1, GameItem p2) => {return p1.displayOrder.CompareTo(p2.displayOrder);});
		}
	}
	
	
	private void ContinueItemProduction()
	{
		//work out how much time elapsed since production started
		float elapsedTime = MonoSingleton<App>.Instance.GameTimer.GetMinsSince(m_fProductionStartTime);
		
		//looping through the multiple item queue (a case when elapased time > crafting time)
		float timeToNextItemCompletion=0.0f;
		// Several items may have finished while away; each completed item moves the start time
		// forward by its own crafting time, so overflow time carries over into the next item.
		do
		{
			//does the first item in the queue complete production
			timeToNextItemCompletion = elapsedTime - m_craftQueue[0].item.craftingTime;
			
			// Elapsed time is re-read after the start time moves, so leftover minutes go to the
			// next item.
			if (timeToNextItemCompletion >= 0.0f)
			{	
				//advance the production start time by the craft time of the current item
				m_fProductionStartTime = m_fProductionStartTime.AddMinutes(m_craftQueue[0].item.craftingTime);
				
				//readjust elaspedTime
				elapsedTime = MonoSingleton<App>.Instance.GameTimer.GetMinsSince(m_fProductionStartTime);
				
				//do ProductionComplete processing
				CraftQueueItem item = m_craftQueue[0];
				m_craftQueue.RemoveAt(0);
				ProductionComplete(item);

				// show the collect icon if the item has not been set for auto-collection, else move on to the next item
				if (!item.automaticCollection)
				{
					DisplayCollectIcon();
				}
			}
			else
			{
				// we have this much time left to complete the remaining item in the queue
				m_fProductionStartTime.AddMinutes(-timeToNextItemCompletion);
				
				//send a message that this item has now entered crafting stage
				ProductionStart(m_craftQueue[0].item);
				
				//we have now started production for the next item in an otherwise empty queue => quit out of the loop
				break;
			}

		} while(m_craftQueue.Count>0);	//the final remaining item must have been queued (so queueCount must = 1)
		
		if (m_craftQueue.Count == 0)
		{
			EnableBuildingAnim(false);
		}
		else
		{
			EnableBuildingAnim(true);
		}
	}
	
	private void CompleteItemProduction(bool hurry)
	{
		// remove the head of the queue and display a collect icon for it, unless it is collected by itself
		CraftQueueItem item = m_craftQueue[0];
		m_craftQueue.RemoveAt(0);
		
		// update the crafting timer for any remaining items in the queue
		if (m_craftQueue.Count > 0)
		{
			// Normal completion keeps the exact planned finish time, so the next item is not
			// delayed by Update timing.
			m_fProductionStartTime = (hurry) ? MonoSingleton<App>.Instance.GameTimer.GetTime() : m_fProductionStartTime.AddMinutes(item.item.craftingTime);
		}
		
		if (!item.automaticCollection) DisplayCollectIcon();
		ProductionComplete(item);
	}

	private void UpdateProduction()
    {        
		// guard against the case where we have no items to produce
		if (m_craftQueue.Count == 0)
			return;
		
		// work out how long has elapsed since production started
		float currentItemRemainingTime = GetCurrentlyCraftingItemRemainingProductionTime();
		
		// has the current item now been produced
		if (currentItemRemainingTime <= 0f)
		{
			// handle completion of the first item in the queue
			CompleteItemProduction(false);
			
			// are there any more items in the queue
			if (m_craftQueue.Count >0)
			{
				// complete any remaining items that can be done in the remaining time and continue production for the next one
				ContinueItemProduction();
			}
			else
			{
				//stop the building animation and place the building in IDLE state again
				EnableBuildingAnim(false);
			}
		}
		else
		{
			// Passing the stored total makes the bar track the whole queue, not just the current
			// item.
			OnUpdateProduction(currentItemRemainingTime, GetTotalCraftingQueueRemainingProductionTime(), m_storedCraftingTotalTime);
		}
	}
	
	protected override void OnWriteSaveData()
	{
		base.OnWriteSaveData();
		
		//remaining crafting items
		OBROFENSaveData.Dico.SetValue("NumRemainingItems", m_craftQueue.Count);
		
		for(int i=0; i<m_craftQueue.Count; i++)
		{
			// Each entry is written under its own "Item" index; the read side reads them back in
			// the same order.
			OBROFENSaveData.Dico.Push("Item", i);
			OBROFENSaveData.Dico.SetValue("ID", m_craftQueue[i].item.id);
			OBROFENSaveData.Dico.SetValue("autocollect", m_craftQueue[i].automaticCollection);
			OBROFENSaveData.Dico.Pop();
		}
		
        OBROFENSaveData.Dico.SetValue("UnlockCostIndex", unlockCostIndex);
        OBROFENSaveData.Dico.SetValue("LockedProductionSlots", lockedProductionSlots);
		
		OBROFENSaveHelper.WriteElapsedTimeData("ProdElapsedTime", m_fProductionStartTime);
	}
	
	protected override void OnReadSaveData()
	{	
		base.OnReadSaveData();
	
		//parse remaining items into groupings of itemId, and queue based on same mechanism when item was collected for crafting		
		int numRemainingItems = OBROFENSaveData.Dico.GetValue<int>("NumRemainingItems", 0);
		
		List<string> remainingItemIds = new List<string>();
		List<bool> remainingItemsAutoCollectionData = new List<bool>();

		for(int i=0; i<numRemainingItems; i++)
		{
			OBROFENSaveData.Dico.Push("Item", i);
			
			remainingItemIds.Add(OBROFENSaveData.Dico.GetValue<string>("ID", string.Empty));
			remainingItemsAutoCollectionData.Add(OBROFENSaveData.Dico.GetValue<bool>("autocollect", false));
			
			OBROFENSaveData.Dico.Pop();
		}

		List<GameItem> remainingItems = GetRemainingItemsToQueue(remainingItemIds);

		//insert items one at a time into the queue, don't trigger normal queue behaviour
		for (int i = 0; i < remainingItems.Count; i++)
		{
			GameItem item = remainingItems[i];
			
			// Items are inserted directly so restoring does not reset the start time or fire start
			// notifications; the autocollect list lines up by index only if no IDs were dropped.
			m_craftQueue.Insert(m_craftQueue.Count, new CraftQueueItem(item, remainingItemsAutoCollectionData[i]));
		}
		
		m_fProductionStartTime = OBROFENSaveHelper.ReadElapsedTimeData("ProdElapsedTime", "ProdStartTime", false);
		
        unlockCostIndex = OBROFENSaveData.Dico.GetValue<int>("UnlockCostIndex", 0);
        // A save without this key reads as 0 locked slots, not the building's starting locked
        // count.
        lockedProductionSlots = OBROFENSaveData.Dico.GetValue<int>("LockedProductionSlots", 0);		
	}
	
	protected abstract List<GameItem> GetRemainingItemsToQueue(List<string> itemIds);
    

}
