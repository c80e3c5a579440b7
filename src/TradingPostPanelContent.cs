using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Panel that lists the trading post requests, handles sending them, and routes craft requests to
/// the crafting menu or a hurry popup.
/// </summary>
public class TradingPostPanelContent : PanelContent
{
    [SerializeField]
    private UIGrid             m_grid;
    [SerializeField]
    private GameObject         m_itemPrefab;

    private List<TradingPostItemController>   m_Items = new List<TradingPostItemController>(3);
	
	private bool m_processingSendRequest = false;
    private TradeRequest[] m_requests;
	
	private GameItem m_pendingGameItemToCraft;

    protected override bool OnMenuLoaded()
    {
        base.OnMenuLoaded();

        return false;
    }

    protected override void OnMenuOpened()
    {
        base.OnMenuOpened();

        // Handlers subscribe on open and unsubscribe in OnMenuClosed; the events are static, so an
        // unmatched subscribe would call this panel again after it closes.
        TradingPostItemController.OnSendRequestButtonPressed += OnSendRequestButtonPressed;
		TradingPostItemController.OnSendRequest += OnSendRequest;
		TradingPost.OnNewTradeRequestSpawned += OnNewTradeRequestSpawned;
        
        RefreshView();
        
        // There was a craft item pending since there was no worker available at that time.
        // now we're back with a valid worker so we can try to craft that item again.
        if(m_pendingGameItemToCraft != null)
        {
            // The field is cleared before retrying, so a second busy building stores the item
            // afresh instead of repeating the same attempt.
            GameItem pendingItem = m_pendingGameItemToCraft;

            m_pendingGameItemToCraft = null;
            OnItemCraftRequested(pendingItem);
        }
    }

    protected override bool OnMenuClosed()
    {
        TradingPostItemController.OnSendRequestButtonPressed -= OnSendRequestButtonPressed;
		TradingPostItemController.OnSendRequest -= OnSendRequest;
		
		TradingPost.OnNewTradeRequestSpawned -= OnNewTradeRequestSpawned;		

        return base.OnMenuClosed();
    }

    protected override void OnMenuExit()
    {
        // Dropping the cached requests on exit makes the next RefreshView fetch them again from
        // the trading post.
        m_requests = null;
        base.OnMenuExit();
    }
	
	void OnSendRequestButtonPressed(TradingPostItemController itemController)
	{
		// Only one send is processed at a time; the flag is cleared once the trading post has
		// accepted or rejected the submit.
		if(m_processingSendRequest == false)
		{
			m_processingSendRequest = true;
			itemController.TriggerSendRequestAnimation();
		}
	}
	
	void OnNewTradeRequestSpawned(TradeRequest oldRequest, TradeRequest newRequest)
	{
		for(int i = 0; i < m_Items.Count; ++i)
		{
			if(m_Items[i].m_tradeRequest == oldRequest)
			{
				// m_requests and m_Items share indexes, so the replacement request goes into the
				// slot whose row showed the old one.
				m_requests[i] = newRequest;
				m_Items[i].Setup(m_requests[i], OnItemCraftRequested);
				m_Items[i].TriggerItemRefreshAnimation();
				
				// Mark as not new everytime it gets set in the tradingPost item list
				m_requests[i].isNew = false;
			}
		}
	}
	
	void OnSendRequest(TradeRequest tradeRequest, TradingPostItemController itemController)
	{
		
		// Rewards are given only when the trading post accepts the submission.
		bool submissionResult = MonoSingleton<TreeManager>.Instance.BuildingGraph.TradingPost.SubmitTradeRequest(tradeRequest);
		if(submissionResult == true)
		{
			// A reward type with no matching case stays Invalid and gives no currency, though fame
			// is still awarded.
			Currencies.Type rewardType = Currencies.Type.Invalid;
			switch(tradeRequest.reward)
			{
				case RewardType.Food: rewardType = Currencies.Type.Food; break;
				case RewardType.Wood: rewardType = Currencies.Type.Wood; break;
				case RewardType.Stone: rewardType = Currencies.Type.Stone; break;
				case RewardType.Silver: rewardType = Currencies.Type.Silver; break;
				case RewardType.Amber: rewardType = Currencies.Type.Amber; break;
			}

            int section = App.Instance.MissionManager.CurrentQuestMission.GetMapSection(); 
            MapSectionData data = App.Instance.GameDB.GetMapSection(section); 		
		    
			App.Instance.LRPlayer.AddExtraFamePoints(data.GetTradeFame(tradeRequest.difficulty));
			// Extra fame is added first and then applied through IncreaseFamePoints.
			App.Instance.LRPlayer.IncreaseFamePoints(null);
			
			if(rewardType != Currencies.Type.Invalid)
				App.Instance.LRPlayer.Currencies.GainCurrency(rewardType, tradeRequest.RewardAmount, Currencies.IncomeContext.ObjectiveReward, tradeRequest.reward.ToString());
			
			RefreshView();
		}
		m_processingSendRequest = false;
	}

    private void RefreshView()
    {
        // To fix trading post getting new items everytime the user goes to the trading menu
        if (m_requests == null)
        {
            m_requests = MonoSingleton<TreeManager>.Instance.BuildingGraph.TradingPost.GetCurrentTradeRequests();
        }

        // Rows are made once, one per request; later refreshes reuse them, so the number of
        // requests is assumed to stay the same.
        if (m_Items.Count == 0)
        {
            for (int i = 0; i < m_requests.Length; ++i)
            {
                m_Items.Add(CreateItem().GetComponent<TradingPostItemController>());
            }
        }

        for (int i = 0; i < m_Items.Count; ++i)
        {
            m_Items[i].Setup(m_requests[i], OnItemCraftRequested);
			
			// Mark as not new everytime it gets set in the tradingPost item list
			m_requests[i].isNew = false;
        }
    }

    private void OnItemCraftRequested(GameItem item)
    {
        // The first building of the item's crafting type is used; this throws if no such building
        // exists.
        Building building = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(MonoSingleton<App>.Instance.GameDB.GetCraftindBuildingTypeFromItem(item.type))[0];

        if (!building.IsOperational())
        {
			// Already have a worker building an item. Let's spend Amber to hurry this one up
			MenuManager.Instance.Freeze();
			// Use a companion panel to show this popup.
            ConfirmPopup.ShowBuildersBusyPopup(building, new System.Action<ConfirmPopup>(OnHurryBuildingConfirm), new System.Action<ConfirmPopup>(OnCancelHurryBuilding), StringLocalisation.Localise("STRING_BUILDING_UPGRADING"), "STRING_BUILDERS_BUSY_DESCRIPTION_CRAFT");
            Camera.main.GetComponent<TreeCamera>().ZoomIn(building.UnityObject.transform.position + new Vector3(0, ConfirmPopup.kHurryVerticalOffsetForBuilding, 0));
			
			// Store this item so we can try and craft it once we return from the popup
			m_pendingGameItemToCraft = item;
        }
        else
        {
            MenuData menuData				   = new MenuData();
            menuData.DataObject				   = new TradingPostCraftData()
												 {
													 craftBuilding = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(MonoSingleton<App>.Instance.GameDB.GetCraftindBuildingTypeFromItem(item.type))[0] as CraftBuilding,
													 itemToCraft = item
												 };
            menuData.TriggerGameObject		   = this.gameObject;			
            menuData.MenuDesc				   = GUIMenuDatabase.Instance.GUIWeaponCraftingHouseMenu;

			MenuManager.Instance.ShowMenu(MenuManager.eMenus.ePopupMenu, menuData);
       }
    }

    private void OnCancelHurryBuilding(ConfirmPopup popup)
    {
        // Clear the pending crafted item since he players declined to hurry the building.
        m_pendingGameItemToCraft = null;
        
        popup.Close();
		MenuManager.Instance.UnFreeze();
    }

    public void OnHurryBuildingConfirm(ConfirmPopup confirmPopup)
    {
        float hurryTimeInMinutes = confirmPopup.buildersBusyContentInstance.HurryBuilding.GetBuildingWorkRemainingTime();
        int hurryCostInAmber = 0;

        hurryCostInAmber = MonoSingleton<App>.Instance.GameDB.ConvertMinutesToAmber(hurryTimeInMinutes);

        // The hurry cost is worked out from the building's remaining work minutes; without enough
        // amber the IAP menu opens and the popup stays up.
        if (MonoSingleton<App>.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, hurryCostInAmber))
        {
            CmdHurryBuilding hurryCommand = new CmdHurryBuilding();
            
            hurryCommand.AutoCollect = true;
            hurryCommand.Building = confirmPopup.buildersBusyContentInstance.HurryBuilding;
            hurryCommand.Execute();

            ConfirmPopup.ActivePopup.Close();
            // The menu stays frozen while a fame level popup is active.
            if (!MenuManager.Instance.IsFameLevelPopupActive)
            {
                MenuManager.Instance.UnFreeze();
            }
        }
        else
        {// If not, show IAP menu to buy more Amber to burn ;)
            MenuManager.Instance.OpenIAPMenu(confirmPopup.buildersBusyContentInstance.HurryBuilding.UnityObject, 
				Currencies.ExpenditureContext.TimeSkipBuilding, true);
        }
    }
	
    private GameObject CreateItem()
    {
        GameObject item = Instantiate(m_itemPrefab) as GameObject;
        item.transform.parent = m_grid.transform;

        item.transform.localScale     = Vector3.one;
        // Each row is moved one unit toward the camera on z inside the grid.
        item.transform.localPosition  = -Vector3.forward;

        return item;
    }
}
