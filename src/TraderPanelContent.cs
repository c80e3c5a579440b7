/*
 * Runs the trader screen. On load it picks a greeting according to whether the stock was just
 * refreshed, matches the grid entries to the trader manager's item list and sends an analytics
 * event with the player's current currencies. UpdateItem recomputes each entry's price, quantity
 * and stock flag, either from the gap between the player's resources and their maximum or from the
 * manager's stock. Equipment goes through a compare popup. That popup's OnBuy event leads back to
 * BuyItem and stores the item and character, so OnMenuOpened can show the bought dialogue when the
 * menu returns. Other items are bought directly or, when the player can't afford them, lead to a
 * gold-exchange popup or the purchase menu. The static event subscriptions made in OnMenuLoaded
 * are removed in OnMenuExit and OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
public class TraderPanelContent : GridPanelContent
{

	/// <summary>
	/// Serves as the tab id, the tab icon name and the page key, so every trader item lives on this
	/// one page.
	/// </summary>
	private const string catID = "traderItems";

	[SerializeField]
	private UILabel m_restockLabel;

	[SerializeField]
	private UILabel m_timeoutLabel;

	/// <summary>
	/// Raised by BuyItem before any currency is spent. Being static, it reports purchases from any
	/// instance to every listener.
	/// </summary>
	public static System.Action<TraderItemData> OnPurchaseItem;

	private TraderManager m_traderManager;

	private TraderRestockType m_restockType;

	/// <summary>
	/// Localisation keys. OnMenuLoaded picks one at random when CheckStock reports no restock;
	/// m_newStockGreeting is used after a restock.
	/// </summary>
	private readonly string[] m_genericGreeting = new[]{
        "STRING_TRADER_WELCOME_GENERIC_1",
        "STRING_TRADER_WELCOME_GENERIC_2",
        "STRING_TRADER_WELCOME_GENERIC_3"
    };

	private readonly string[] m_newStockGreeting = new[]{
        "STRING_TRADER_WELCOME_NEWSTOCK_1",
        "STRING_TRADER_WELCOME_NEWSTOCK_2",
        "STRING_TRADER_WELCOME_NEWSTOCK_3" 
    };

	/// <summary>
	/// The small portrait's atlas, captured at load. ShowSelectedItemInfo swaps the atlas for each
	/// selected item, and OnMenuExit restores this one.
	/// </summary>
	private UIAtlas m_infopanelDefaultAtlas;

	/// <summary>
	/// Set together with m_characterBeingEquipped by OnBuyComparedItem. OnMenuOpened uses both once
	/// and then clears them. OpenComparePanel also clears them, so a compare that ends without a
	/// purchase leaves nothing behind to report.
	/// </summary>
	private TraderItemData m_itemBeingCompared;

	private Character m_characterBeingEquipped;

	/// <summary>
	/// When false, ShowYouHaveBoughtSomethingDialogue shows nothing, and OnMenuOpened goes to
	/// auto-selecting an entry instead of reporting a compared purchase.
	/// </summary>
	private bool m_boughtItemDescriptionPopupEnabled = true;

	public bool BoughtItemDescriptionPopupEnabled
	{
		get { return m_boughtItemDescriptionPopupEnabled; }
		set	{ m_boughtItemDescriptionPopupEnabled = value; }
	}

	void Update()
	{
		// Refreshed every frame from the manager's countdown. The key passed as the second
		// argument depends on whether a sale is active.
		m_timeoutLabel.text = TimeString.GetFormatedTimeString(m_traderManager.RestockCountdown, m_traderManager.IsSaleActive ? "STRING_READY" : "STRING_NOW");
	}

	protected override bool OnMenuLoaded()
	{
		// These are static events. They must be matched by the removals in OnMenuExit and
		// OnDestroy, or the handlers would keep running on this panel after it is gone.
		TraderGridItem.OnActionButtonEvent += OnActionButtonClicked;
		GridItem.OnItemSelected += OnItemSelected;
		EquipComparePanelContent.OnBuy += OnBuyComparedItem;
        
		m_infopanelDefaultAtlas = InfoPanel.portraitSpriteSmall.atlas;

		m_traderManager = TreeManager.Instance.TraderManager;
        m_traderManager.LogRestockingTimers();

        // The result decides both which greeting pool is used and whether the existing grid
        // entries are rebuilt further down.
        m_restockType = m_traderManager.CheckStock();

        string title = StringLocalisation.Localise("STRING_NAME_TRADER");
		string descr = string.Empty;

        // The label shows either the sale-end text or the restocking text, matching the countdown
        // drawn in Update.
        m_restockLabel.text = StringLocalisation.Localise(m_traderManager.IsSaleActive ? "STRING_TRADER_SALE_END" : "STRING_TRADER_RESTOCKING_TIME");

        if (m_restockType != TraderRestockType.None)
        {
            descr = StringLocalisation.Localise(m_newStockGreeting[Random.Range(0, m_newStockGreeting.Length)]);
        } else {
            descr = StringLocalisation.Localise(m_genericGreeting[Random.Range(0, m_genericGreeting.Length)]);
        }
        
        InfoPanel.SetContent(title, descr);
        InfoPanel.SetPortraitId(Menu.MenuData.Portrait);
        InfoPanel.ShowInfo();

        // Only after a restock are existing entries pointed at the new data. The rebuild is
        // skipped when m_createTabPanelContent is true.
        if (m_restockType != TraderRestockType.None)
        {
	        List<GameObject> items = m_tabPanel.ListAllItems();
	        List<TraderItemData> data = m_traderManager.Items;
	        int index = 0;
	        if(!m_createTabPanelContent)
	        {
	            // Existing grid objects are reused in order, and new ones are created only when
	            // the data list is longer. For example, 5 existing entries and 7 data items reuse
	            // 5 entries and instantiate 2.
	            for(; index < data.Count; ++index)
	            {
	                TraderGridItem gridItem = null;
	                
	                if (index < items.Count)
	                {
	                    gridItem = items[index].GetComponent<TraderGridItem>();
	                    gridItem.m_itemName = data[index].name;
	                    gridItem.SetItem(data[index]);
	                }
	                else
	                {
	                    GameObject tabPanelItem = Instantiate(m_tabPanelItemPrefab) as GameObject;
	                    gridItem = tabPanelItem.GetComponent<TraderGridItem>();
	                    gridItem.m_itemName = data[index].name;
	                    gridItem.SetItem(data[index]);
	                    m_tabPanel.AddItem(catID, tabPanelItem);
	                }
	            }
	            // index carries on from the loop above, so entries beyond the data count are
	            // removed. For example, 7 entries and 5 items remove entries 5 and 6.
	            for(; index < items.Count; ++index)
	            {
	                m_tabPanel.RemoveItem(items[index]);
	            }
	        }
	    }

        // Builds a colon-joined list of IDs for the items that have a game item. IDs A and B give
        // "A:B". If no item qualifies, the string stays empty.
        string resources = string.Empty;
        for (int i = 0; i < TreeManager.Instance.TraderManager.Items.Count; ++i)
        {
            if (TreeManager.Instance.TraderManager.Items[i].gameItem != null)
            {
                if (resources == string.Empty)
                {
                    resources = TreeManager.Instance.TraderManager.Items[i].ID;
                }
                else
                {
                    resources += ":" + TreeManager.Instance.TraderManager.Items[i].ID;
                }
            }
        }
        LittleRaidersAnalytics.Instance.LR_TraderOpen(resources, App.Instance.LRPlayer.Currencies.Food, App.Instance.LRPlayer.Currencies.Silver, App.Instance.LRPlayer.Currencies.Amber, App.Instance.LRPlayer.Currencies.Wood, App.Instance.LRPlayer.Currencies.Stone, TreeManager.Instance.TraderManager.RestockCount, m_traderManager.IsSaleActive);

        // Base loading runs after this setup. The override returns false whatever the base call
        // returns.
        base.OnMenuLoaded();
        return false;
    }

    protected override void OnMenuOpened()
    {
        base.OnMenuOpened();
        // Keeps the current title and passes an empty string as the second value.
        Menu.SetTitle(Menu.Title, string.Empty);
        // A purchase made from the compare popup is reported once, on return to this menu. The
        // fields are then cleared so the report is not repeated.
        if (m_itemBeingCompared != null && BoughtItemDescriptionPopupEnabled)
        {
            ShowYouHaveBoughtSomethingDialogue(m_itemBeingCompared, m_characterBeingEquipped);
            m_itemBeingCompared = null;
            m_characterBeingEquipped = null;
        }
        else
        {
            TraderGridItem gridItem = null;

            List<GameObject> gridObjects = m_tabPanel.ListAllItems();
            List<TraderGridItem> masteredItems = new List<TraderGridItem>();
            List<TraderGridItem> enchantedItems = new List<TraderGridItem>();
            // Only in-stock enchanted and master entries are candidates for the initial selection.
            foreach (var go in gridObjects)
            {
                TraderGridItem item = go.GetComponent<TraderGridItem>();
                if (item.Data.itemType == TraderItemType.Enchanted && item.IsInStock)
                {
                    enchantedItems.Add(item);
                }

                if (item.Data.itemType == TraderItemType.Master && item.IsInStock)
                {
                    masteredItems.Add(item);
                }
            }

            // Enchanted entries take priority. Master entries are tried only when no enchanted one
            // is found. If neither list yields an entry, nothing is selected.
            gridItem = SelectRandomItem(enchantedItems);
            if (gridItem == null)
            {
                gridItem = SelectRandomItem(masteredItems);
            }

            if (gridItem != null)
            {
                m_tabPanel.SelectItem(gridItem);
            }
        }
    }

    /// <summary>
    /// Returns a random in-stock entry, or null. It draws a random index and discards out-of-stock
    /// entries until it finds an in-stock one or the candidates run out. For [A out of stock, B in
    /// stock], a draw of A removes A, and the next draw returns B.
    /// </summary>
    private TraderGridItem SelectRandomItem(List<TraderGridItem> itemsList)
    {
        if (itemsList.Count == 0)
        {
            return null;
        }

        // Works on a copy, so removing entries leaves the caller's list untouched.
        List<TraderGridItem> bannedItems = new List<TraderGridItem>(itemsList);
        TraderGridItem selectedItem = null;

        while (bannedItems.Count > 0 && selectedItem == null)
        {
            int rnd = Random.Range(0, bannedItems.Count);
            TraderGridItem tempItem = bannedItems[rnd];

            if (selectedItem == null && tempItem.IsInStock)
            {
                selectedItem = tempItem;
                break;
            }
            else
            {
                bannedItems.RemoveAt(rnd);
            }
        }

        return selectedItem;
    }

    protected override void OnMenuExit()
    {
        base.OnMenuExit();
        // Deselects every entry so none is still highlighted the next time the menu is shown.
        List<GameObject> gridObjects = m_tabPanel.ListAllItems();
        foreach (var go in gridObjects)
        {
            GridItem item = go.GetComponent<GridItem>();
            item.Unselect();
        }
        // Undoes the per-item atlas swap made in ShowSelectedItemInfo.
        InfoPanel.portraitSpriteSmall.atlas = m_infopanelDefaultAtlas;
        TraderGridItem.OnActionButtonEvent -= OnActionButtonClicked;
        GridItem.OnItemSelected -= OnItemSelected;
        EquipComparePanelContent.OnBuy -= OnBuyComparedItem;
        InfoPanel.Hide();
    }

    void OnDestroy()
    {
        // Repeats the removals in case the object is destroyed without OnMenuExit running.
        // Removing a handler that is not subscribed has no effect on a C# event.
        TraderGridItem.OnActionButtonEvent -= OnActionButtonClicked;
        GridItem.OnItemSelected -= OnItemSelected;
        EquipComparePanelContent.OnBuy -= OnBuyComparedItem;
    }

    /// <summary>
    /// Builds the single tab and page and hides the tab strip. It then creates one grid entry per
    /// manager item, pricing each through UpdateItem before adding it to the page.
    /// </summary>
    protected override void CreateTabPanelContent(GameObject tabPanelItemPrefab, GameObject tabButtonPrefab)
    {
        GameObject obj = Instantiate(tabButtonPrefab) as GameObject;
        UITabButton tabButton = obj.GetComponent<UITabButton>();
        tabButton.TabId = catID;
        tabButton.IconName = catID;
        m_tabPanel.AddTab(tabButton);
        m_tabPanel.AddPage(catID);
        m_tabPanel.DisplayTabs(false);

        List<TraderItemData> items = TreeManager.Instance.TraderManager.Items;

        foreach (var item in items)
        {
            GameObject tabPanelItem = Instantiate(tabPanelItemPrefab) as GameObject;
            TraderGridItem gridItem = tabPanelItem.GetComponent<TraderGridItem>();
            gridItem.m_itemName = item.name;
            gridItem.SetItem(item);
            UpdateItem(tabPanelItem);
            m_tabPanel.AddItem(catID, tabPanelItem);
        }
    }

    /// <summary>
    /// Recomputes one entry's display. For resources, the quantity is the gap up to the maximum,
    /// and the manager prices that gap. A full resource keeps -1 for price and quantity and is
    /// shown out of stock. Acorns always show the data price with quantity 0. Equipment gets
    /// quantity 1 and its price only while in stock. Any other type stays at -1 and out of stock.
    /// </summary>
    protected override void UpdateItem(GameObject item)
    {
        TraderGridItem gridItem = item.GetComponent<TraderGridItem>();
        gridItem.InStock(true);

        int quant = -1;
        int price = -1;
        bool inStock = false;

        switch(gridItem.Data.itemType)
        {
            case TraderItemType.Food:
                // For example, MaxFood 500 and Food 320 give a quantity of 180, priced by
                // CalculateResourcePrice. At Food 500 the gap is 0 and the entry goes out of
                // stock.
                int missingFood = App.Instance.LRPlayer.Currencies.MaxFood - App.Instance.LRPlayer.Currencies.Food;
                if (missingFood > 0)
                {
                    price = m_traderManager.CalculateResourcePrice(Currencies.Type.Food, missingFood);
                    quant = missingFood;
                    inStock = true;
                }
                break;
            case TraderItemType.Wood:
                int missingResource = App.Instance.LRPlayer.Currencies.MaxWood - App.Instance.LRPlayer.Currencies.Wood;
                if(missingResource > 0)
                {
                    price = m_traderManager.CalculateResourcePrice(Currencies.Type.Wood, missingResource);
                    quant = missingResource;
                    inStock = true;
                }
                break;
            case TraderItemType.Stone:
                missingResource = App.Instance.LRPlayer.Currencies.MaxStone - App.Instance.LRPlayer.Currencies.Stone;
                if (missingResource > 0)
                {
                    price = m_traderManager.CalculateResourcePrice(Currencies.Type.Stone, missingResource);
                    quant = missingResource;
                    inStock = true;
                }
                break;
            case TraderItemType.Acorn:
                // Unlike the other types, the acorn price is set even when the acorn is out of
                // stock.
                price = (int)gridItem.Data.price;
                quant = 0;
                inStock = m_traderManager.ItemInStock(gridItem.Data);
                break;
            case TraderItemType.Master:
            case TraderItemType.Enchanted:
                if(m_traderManager.ItemInStock(gridItem.Data))
                {
                    price = (int)gridItem.Data.price;
                    quant = 1;
                    inStock = true;
                }
                break;
        }

        // Stock is applied after Refresh, so the final flag is the one computed in the switch.
        gridItem.Refresh(price, quant);
        gridItem.InStock(inStock);
    }

    protected override void ShowSelectedItemInfo(GameObject item)
    {
        TraderGridItem gridItem = item.GetComponent<TraderGridItem>();
        string title = StringLocalisation.Localise(gridItem.Data.name);

        // The description text depends on whether the entry is in stock.
        string desc = gridItem.Data.Description(gridItem.IsInStock); 

        // Only master and enchanted items get extra content. For other types it is null, and the
        // panel falls back to the plain info view.
        GameObject content = InfoContent(gridItem.Data);

        InfoPanel.SetContent(content, title, desc, Menu.MenuData.MenuDesc.allowInfoPanelInfoButton);
        if (content != null)
        {
            InfoPanel.ShowContent();
        }
        else
        {
            InfoPanel.ShowInfo();
        }

        // Items with a game item use the weapon portrait and a glow for their equipment category.
        // Other items use a generic portrait.
        if (gridItem.Data.gameItem != null)
        {
            InfoPanel.SetWeaponPortraitId(gridItem.Data.Icon);
        }
        else
        {
            InfoPanel.SetPortraitId(gridItem.Data.Icon, false, PortraitType.Other);
        }

        if (gridItem.Data.gameItem != null)
        {
            InfoPanel.SetPortraitGlow( (gridItem.Data.gameItem as EquipmentItem).equipmentItemCategory);
        }

        // This swap is undone in OnMenuExit using m_infopanelDefaultAtlas.
        InfoPanel.portraitSpriteSmall.atlas = gridItem.Data.IconAtlas;
    }

    public void Hide()
    {
        InfoPanel.Hide();
    }

    public void SetPanelInfo(string title, string descr)
    {
        InfoPanel.SetContent(null, title, descr, Menu.MenuData.MenuDesc.allowInfoPanelInfoButton);
        InfoPanel.ShowInfo();
    }

    private GameObject InfoContent(TraderItemData data)
    {
        if (data.itemType == TraderItemType.Master || data.itemType == TraderItemType.Enchanted)
        {
            return TreeManager.Instance.InfoBoxContentFactory.GetWeaponContent(data.gameItem as EquipmentItem, null, false);
        }

        return null;
    }

    /// <summary>
    /// Relabels the action button: compare for equipment, buy for everything else. This matches how
    /// OnActionButtonClicked routes the click.
    /// </summary>
    private void OnItemSelected(GridItem gItem)
    {
        TraderGridItem gridItem = gItem as TraderGridItem;
        UILabel label = gridItem.ActionButton.GetComponentInChildren<UILabel>();

        if (label != null)
        {
            if (gridItem.Data.itemType == TraderItemType.Enchanted || gridItem.Data.itemType == TraderItemType.Master)
            {
                label.text = StringLocalisation.Localise("STRING_COMPAREBUTTON");
            }
            else
            {
                label.text = StringLocalisation.Localise("STRING_BUYBUTTON");
            }
        }
    }

    private void OnActionButtonClicked(TraderGridItem gridItem)
    {
        if (gridItem.Data.itemType == TraderItemType.Master || gridItem.Data.itemType == TraderItemType.Enchanted)
        {
            OpenComparePanel(gridItem);
        }
        else
        {
            OnBuyItem(gridItem);
        }
    }

    /// <summary>
    /// Opens the compare popup with this grid entry as its data object. Any compared item still
    /// pending is cleared first, so only a buy confirmed from this popup is reported.
    /// </summary>
    private void OpenComparePanel(TraderGridItem gridItem)
    {
        m_itemBeingCompared = null;
        m_characterBeingEquipped = null;

        MenuData md = new MenuData();
        md.DataObject = gridItem;
        md.TriggerGameObject = gameObject;
        md.MenuDesc = GUIMenuDatabase.Instance.GUIEquipCompareMenu;

        MenuManager.Instance.ShowMenu(MenuManager.eMenus.ePopupMenu, md);
    }

    /// <summary>
    /// Handles the compare popup's buy event. It records the item and the character so OnMenuOpened
    /// can show the bought dialogue, then goes straight to BuyItem.
    /// </summary>
    private void OnBuyComparedItem(TraderGridItem item, Character c)
    {
        if (item != null)
        {
            m_itemBeingCompared = item.Data;
            m_characterBeingEquipped = c;
            BuyItem(item, c);
        }
    }

    void OnBuyItem(TraderGridItem gridItem)
    {
        OnBuyItem(gridItem, null);
    }

    /// <summary>
    /// Buys if the player can afford the item. Otherwise it picks the expenditure context to pass
    /// to the purchase menu. Types not listed in the switch, such as Stone, keep Invalid.
    /// </summary>
    void OnBuyItem(TraderGridItem gridItem, Character c)
    {
        if(App.Instance.LRPlayer.Currencies.CanAffordToSpend(gridItem.Data.currency, gridItem.Price))
        {
            BuyItem(gridItem, c);
        }
        else
        {
            Currencies.ExpenditureContext spendContext = Currencies.ExpenditureContext.Invalid;
            switch (gridItem.Data.itemType)
            {
                case TraderItemType.Acorn:
                    spendContext = Currencies.ExpenditureContext.TraderAcorn;
                    break;
                case TraderItemType.Enchanted:
                    spendContext = Currencies.ExpenditureContext.TraderEnchantedEquipment;
                    break;
                case TraderItemType.Food:
                    spendContext = Currencies.ExpenditureContext.TraderFoodRefill;
                    break;
                case TraderItemType.Master:
                    spendContext = Currencies.ExpenditureContext.TraderMasteredEquipment;
                    break;
                case TraderItemType.Wood:
                    spendContext = Currencies.ExpenditureContext.TraderWoodRefill;
                    break;
            }

            // When silver is short, GetRequiredGoldToBuy returns the amber price and fills in
            // goldForSilver for the popup. confirmPopup is declared before the call because the
            // callback closes it, and by the time the callback runs it holds the shown popup.
            if (gridItem.Data.currency == Currencies.Type.Silver)
            {
                int goldForSilver;
                int calculatedPrice = App.Instance.LRPlayer.Currencies.GetRequiredGoldToBuy(gridItem.Price, out goldForSilver);
                ConfirmPopup confirmPopup = null;
                confirmPopup = ConfirmPopup.ShowGoldExchangePopup(goldForSilver, 0, 0, calculatedPrice, (Confirm) =>
                {
                    if (App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, calculatedPrice))
                    {
                        // Mixed payment is allowed only while BuyItem runs and is switched off
                        // straight afterwards. If amber is still short, the purchase menu opens
                        // instead.
                        App.Instance.LRPlayer.Currencies.AutorizeMixedPayment = true;
                        BuyItem(gridItem, c);
                        confirmPopup.Close();
                        App.Instance.LRPlayer.Currencies.AutorizeMixedPayment = false;
                    }
                    else
                    {
                        MenuManager.Instance.OpenIAPMenu(gameObject, spendContext, true);
                    }
                }, null);
            }
            else
            {
                MenuManager.Instance.OpenIAPMenu(gameObject, spendContext, true);
            }
        }
    }

    /// <summary>
    /// Raises OnPurchaseItem, then spends and grants according to the item type. It then deselects
    /// the entry, shows the bought dialogue for non-equipment items and recomputes every entry,
    /// because prices and stock depend on the player's currencies.
    /// </summary>
    void BuyItem(TraderGridItem gridItem, Character c)
    {
        if(OnPurchaseItem != null)
        {
            OnPurchaseItem(gridItem.Data);
        }

        if (gridItem.Data.itemType == TraderItemType.Food)
        {
            // The quantity granted is the gap that UpdateItem computed when the entry was last
            // refreshed. ReplaceFullResource is then called with the item data.
            App.Instance.LRPlayer.Currencies.SpendCurrency(gridItem.Data.currency, gridItem.Price, Currencies.ExpenditureContext.TraderFoodRefill, TraderItemType.Food.ToString() + "_Trader", gridItem.Quantity, TreeManager.Instance.TraderManager.RestockCount);
            App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Food, gridItem.Quantity, Currencies.IncomeContext.Trader, TraderItemType.Food.ToString() + "_Trader");
            TreeManager.Instance.TraderManager.ReplaceFullResource(gridItem.Data);
        }
        else if (gridItem.Data.itemType == TraderItemType.Wood)
        {
            App.Instance.LRPlayer.Currencies.SpendCurrency(gridItem.Data.currency, gridItem.Price, Currencies.ExpenditureContext.TraderWoodRefill, TraderItemType.Wood.ToString() + "_Trader", gridItem.Quantity, TreeManager.Instance.TraderManager.RestockCount);
            App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Wood, gridItem.Quantity, Currencies.IncomeContext.Trader, TraderItemType.Wood.ToString() + "_Trader");
            TreeManager.Instance.TraderManager.ReplaceFullResource(gridItem.Data);
        }
        else if (gridItem.Data.itemType == TraderItemType.Stone)
        {
            App.Instance.LRPlayer.Currencies.SpendCurrency(gridItem.Data.currency, gridItem.Price, Currencies.ExpenditureContext.TraderStoneRefill, TraderItemType.Stone.ToString() + "_Trader", gridItem.Quantity, TreeManager.Instance.TraderManager.RestockCount);
            App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Stone, gridItem.Quantity, Currencies.IncomeContext.Trader, TraderItemType.Stone.ToString() + "_Trader");
            TreeManager.Instance.TraderManager.ReplaceFullResource(gridItem.Data);
        }
        else if (gridItem.Data.itemType == TraderItemType.Acorn)
        {
            // For acorns, the number of tree floors plus 1 is passed as the spend's extra
            // argument. The acorn is then marked purchased and queued as a pending item.
            App.Instance.LRPlayer.Currencies.SpendCurrency(gridItem.Data.currency, gridItem.Price, Currencies.ExpenditureContext.TraderAcorn, TraderItemType.Acorn.ToString() + "_Trader", TreeManager.Instance.TreeStructure.TreeNumFloors + 1);
            m_traderManager.SetItemPurchased(gridItem.Data);
            m_traderManager.AddPendingItem(gridItem.Data);
        }
        else if ((gridItem.Data.itemType == TraderItemType.Master) || (gridItem.Data.itemType == TraderItemType.Enchanted))
        {
            App.Instance.LRPlayer.Currencies.SpendCurrency(gridItem.Data.currency, gridItem.Price,
                gridItem.Data.itemType == TraderItemType.Master ? Currencies.ExpenditureContext.TraderMasteredEquipment : Currencies.ExpenditureContext.TraderEnchantedEquipment, 
                gridItem.Data.gameItem.SwrveID, gridItem.Quantity, TreeManager.Instance.TraderManager.RestockCount, TreeManager.Instance.SpendingTipsManager.HasTipBeenDisplayed("TraderSpecialOfferTip1"));
            // SetItemPurchased may return replacement data. If it does, the entry is switched to
            // it further down.
            TraderItemData newItem = m_traderManager.SetItemPurchased(gridItem.Data);
            if(gridItem.Data.itemType == TraderItemType.Enchanted)
            {
                // Only a paid enchanted purchase sets this flag. At a price of 0 it stays
                // unchanged.
                if(gridItem.Price > 0)
                    App.Instance.LRPlayer.HasPurchasedEnchantedItem = true;
            }
            
            // With a character, the item is equipped, and any item Equip returns goes to the
            // inventory. Without one, the bought item itself is added to the inventory.
            if (c != null)
            {
                EquipmentItem equippedItem = c.Equip(gridItem.Data.gameItem as EquipmentItem);
                if (equippedItem != null)
                {
                    App.Instance.PlayerInventory.AddEquipmentItem(equippedItem.id, false);
                }
            }
            else
            {
                App.Instance.PlayerInventory.AddEquipmentItem(gridItem.Data.gameItem.id, true);
            }

            if (newItem != null)
            {
                gridItem.SetItem(newItem);
            }
        }
        else
        {
            m_traderManager.AddPendingItem(gridItem.Data);            
        }
		
		gridItem.Unselect();

        // Equipment purchases are reported by OnMenuOpened through m_itemBeingCompared instead.
        if (gridItem.Data.itemType != TraderItemType.Master && gridItem.Data.itemType != TraderItemType.Enchanted)
        {
            ShowYouHaveBoughtSomethingDialogue(gridItem.Data, c);
        }

        // Every entry is recomputed, since the spend changed currency gaps, affordability and
        // stock.
        List<GameObject> gridObjects = m_tabPanel.ListAllItems();
        foreach (var go in gridObjects)
        {
            UpdateItem(go);
        }        
	}

    /// <summary>
    /// Returns an unlocalised key for resources and acorns, which the dialogue content receives as
    /// is. For equipment it returns fully localised text that uses c's display name. For other
    /// types it returns an empty string.
    /// </summary>
    private string GetBoughtDescription(TraderItemData itemData, Character c)
    {
        string result = string.Empty;
        if (itemData.itemType == TraderItemType.Food)
        {
            result = "STRING_TRADER_FOOD_BOUGHT";
        }
        else if (itemData.itemType == TraderItemType.Wood)
        {
            result = "STRING_TRADER_WOOD_BOUGHT";
        }
        else if (itemData.itemType == TraderItemType.Stone)
        {
            result = "STRING_TRADER_STONE_BOUGHT";
        }
        else if (itemData.itemType == TraderItemType.Acorn)
        {
            result = "STRING_TRADER_ACORN_BOUGHT";
        }
        else if (itemData.itemType == TraderItemType.Master || itemData.itemType == TraderItemType.Enchanted)
        {
            result = "STRING_ITEM_EQUIPED_TO_CHARACTER";
            result = string.Format(StringLocalisation.Localise(result), StringLocalisation.Localise(itemData.name), StringLocalisation.Localise(c.DisplayName));
        }

        return result;
    }

	/// <summary>
	/// Does nothing while the popup is disabled. Otherwise it shows a generic dialogue with the
	/// trader title and the menu's portrait.
	/// </summary>
	private void ShowYouHaveBoughtSomethingDialogue(TraderItemData item, Character c)
	{
        if (BoughtItemDescriptionPopupEnabled)
        {
            string desc = GetBoughtDescription(item, c);
            string title = StringLocalisation.Localise("STRING_NAME_TRADER");
            GameObject content = TreeManager.Instance.InfoBoxContentFactory.GetGenericDialogueContent(title, desc);

            InfoPanel.SetContent(content);
            InfoPanel.SetPortraitId(Menu.MenuData.Portrait);
            InfoPanel.ShowContent();
        }
	}
}
