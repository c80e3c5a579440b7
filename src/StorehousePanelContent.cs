/*
 * Drives the storehouse menu's two tabs: "Best" lists equip suggestions, one per suggested
 * character, and "weapons" lists owned equipment stacked by item id, plus each hero's default
 * weapons. The lifecycle hooks subscribe and unsubscribe static events in pairs: inventory and tab
 * events from load to exit, equip events from open to close. Inventory changes go through
 * CreateItem and the stack counts on each StorehouseItemController. Equipping from a suggestion
 * runs CmdEquipCharacter, plays an effect and re-queries suggestions once the effect's duration
 * has passed. Switching tabs also swaps the background and drag-panel clipping between an extended
 * layout for Best and a default layout that shows the info panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class StorehousePanelContent : GridPanelContent
{
    [SerializeField]
    private GameObject m_suggestionsGridPagePrefab;

    [SerializeField]
    private GameObject m_characterCraftItemPrefab;

    [SerializeField]
    private Transform m_BG;

    /// <summary>
    /// Only the y component of the background's local position and scale is replaced; x and z are
    /// kept.
    /// </summary>
    [SerializeField]
    float m_defaultBGPosition;

    [SerializeField]
    float m_defaultBGScale;

    [SerializeField]
    float m_extendedBGPosition;

    [SerializeField]
    float m_extendedBGScale;

    [SerializeField]
    UILabel m_noSuggestionsLabel;

    /// <summary>
    /// These values are written into the y and w components of the drag panel's clipRange by
    /// SwitchToExtendedPanel.
    /// </summary>
    [SerializeField]
    float m_extendedDragPanelY;

    [SerializeField]
    float m_extendedDragPanelScale;

    [SerializeField]
    float m_defaultDragPanelY;

    [SerializeField]
    float m_defaultDragPanelScale;

    [SerializeField]
    private GameObject m_equipFxPrefab;
    /// <summary>
    /// Pairs each suggestion controller with the effect spawned on it. OnEquipItem ignores a
    /// controller already in this list. WaitForEquipAnimation removes entries oldest first.
    /// </summary>
    private List<Pair<CharacterCraftItemController, GameObject>> m_equipFxs = new List<Pair<CharacterCraftItemController, GameObject>>();


    /// <summary>
    /// Holds the last result from the suggestions manager. Its count decides the opening tab,
    /// whether the no-suggestions label shows, and whether the menu exits after an equip.
    /// </summary>
    List<EquipmentItem> m_suggestions = new List<EquipmentItem>();

    /// <summary>
    /// Turns off first-item auto-selection before the base call runs. Returns false whatever the
    /// base returned.
    /// </summary>
    protected override bool OnMenuLoaded()
    {
        m_autoSelectFirstPageItem = false;
        base.OnMenuLoaded();
        PlayerInventory.OnInventoryItemAdded += OnInventoryItemAdded;
        PlayerInventory.OnInventoryItemRemoved += OnInventoryItemRemoved;
        UITabPanel.OnTabPageChanged += OnTabPageChanged;

        return false;
    }

    /// <summary>
    /// Equip events are subscribed here and removed in OnMenuClosed, so they only reach this panel
    /// while it is open.
    /// </summary>
    protected override void OnMenuOpened()
    {
        base.OnMenuOpened();
        StorehouseItemController.OnEquipStorehouseItemEvent += OnEquipItemEventHandler;
        CharacterCraftItemController.OnEquipItem += OnEquipItem;

        // go to a default tab
        if(m_tabPanel.CurrentTabId == "Best")
        {
            Menu.InfoPanel.Hide();
        }

        // With no suggestions the Best tab would be empty, so the panel opens on weapons instead.
        if(m_suggestions.Count == 0)
        {
            m_tabPanel.GotoTab("weapons");
        }
    }

    protected override bool OnMenuClosed()
    {
        StorehouseItemController.OnEquipStorehouseItemEvent -= OnEquipItemEventHandler;
        CharacterCraftItemController.OnEquipItem -= OnEquipItem;

        Storehouse storehouse = (DataObject as Storehouse);
        storehouse.InvalidateIdle();

        return base.OnMenuClosed();
    }


    /// <summary>
    /// Puts the tab panel back on Best before clearing all tabs. OnEquipItem is unsubscribed again
    /// here as well as in OnMenuClosed; removing a handler that is no longer attached leaves the
    /// delegate unchanged.
    /// </summary>
    protected override void OnMenuExit()
    {
        m_tabPanel.ResetGridPageContainerPositionToDefault();
        m_tabPanel.ResetToDefault();
        m_tabPanel.GotoTab("Best");

        base.OnMenuExit();
        PlayerInventory.OnInventoryItemAdded -= OnInventoryItemAdded;
        PlayerInventory.OnInventoryItemRemoved -= OnInventoryItemRemoved;
        CharacterCraftItemController.OnEquipItem -= OnEquipItem;

        UITabPanel.OnTabPageChanged -= OnTabPageChanged;
        m_createTabPanelContent = true;
        m_tabPanel.ClearAllTabs();

        Menu.InfoPanel.Hide();
    }

    /// <summary>
    /// Equips the item by wrapping it in an InventoryItem not marked new and running
    /// CmdEquipCharacter. It then plays the effect on the controller's anchor and schedules
    /// CheckForSuggestions after the particle system's duration.
    /// </summary>
    private void OnEquipItem(EquipmentItem selectedItem, Character selecterCharacter, CharacterCraftItemController itemController)
    {
        if(m_equipFxs.Find(x=>x.Key == itemController) != null)
        {
            return;
        }

        InventoryItem inventoryItem = new InventoryItem();
        inventoryItem.m_itemData = selectedItem;
        inventoryItem.m_isNew = false;
        new CmdEquipCharacter() { Character = selecterCharacter, Item = inventoryItem }.Execute();

        // After reparenting, zero local position and unit scale place the effect exactly on the
        // anchor, at the anchor's scale.
        GameObject equipFX = Instantiate(m_equipFxPrefab) as GameObject;
        equipFX.transform.parent = itemController.EquipFXAnchor;
        equipFX.transform.localPosition = Vector3.zero;
        equipFX.transform.localScale = Vector3.one;
        m_equipFxs.Add(new Pair<CharacterCraftItemController, GameObject>(itemController, equipFX));

        // Invoke finds the method by its name string, so renaming CheckForSuggestions breaks this
        // call without a compile error.
        Invoke("CheckForSuggestions", equipFX.particleSystem.duration);
    }

    /// <summary>
    /// Closes the whole menu when the equip used up the last suggestion.
    /// </summary>
    void CheckForSuggestions()
    {
        RefreshSuggestionsView();
        if (m_suggestions.Count == 0)
        {
            MenuManager.Instance.Exit();
        }
    }

    /// <summary>
    /// Destroys the oldest recorded effect, then rebuilds the suggestions only once none remain, so
    /// several overlapping equips lead to a single refresh.
    /// </summary>
    void WaitForEquipAnimation()
    {
        if( m_equipFxs.Count > 0)
        {
            GameObject deadEFX = m_equipFxs[0].Value;
            m_equipFxs.RemoveAt(0);
            Destroy(deadEFX);
        }        

        if(m_equipFxs.Count == 0 )
        {
            RefreshSuggestionsView();
        }
    }

    /// <summary>
    /// Does nothing unless Best is the current tab. Otherwise it removes every existing suggestion
    /// item before adding fresh ones, so old and new suggestions never appear side by side.
    /// </summary>
    void RefreshSuggestionsView()
    {
        if (m_tabPanel.CurrentTabId != "Best")
        {
            return;
        }

        List<CharacterCraftItemController> items = m_tabPanel.GetItemsList<CharacterCraftItemController>("Best");
        foreach (CharacterCraftItemController item in items)
        {
            m_tabPanel.RemoveItem(item.gameObject);
        }
     
        m_suggestions = EquipmentSuggestionsManager.Instance.GetWeaponEquipSuggestions();
        foreach (EquipmentItem suggestion in m_suggestions)
        {
            GameObject suggestionObject = Instantiate(m_characterCraftItemPrefab) as GameObject;
            UpdateCharacterCraftItem(suggestionObject, suggestion.SuggestedCharacter, suggestion);
            m_tabPanel.AddItem("Best", suggestionObject);
        }

        if (m_suggestions.Count == 0)
        {
            m_noSuggestionsLabel.gameObject.SetActive(true);
            m_noSuggestionsLabel.text = StringLocalisation.Localise("STRING_NO_EQUIP_SUGGESTION");
        }
        else
        {
            m_noSuggestionsLabel.gameObject.SetActive(false);
        }        
    }

    /// <summary>
    /// Every suggestion item gets the Equip status, and its m_itemName is set to the character's
    /// display name after Setup.
    /// </summary>
    void UpdateCharacterCraftItem(GameObject go, Character c, EquipmentItem equipment)
    {
        ECharacterCraftStatus status = ECharacterCraftStatus.Equip;
        CharacterCraftItemController controller = go.GetComponent<CharacterCraftItemController>();
        controller.Setup(equipment, c, status);
        controller.m_itemName = c.DisplayName;
    }

    /// <summary>
    /// Builds Best first and fills it at once through RefreshSuggestionsView, then builds weapons.
    /// It ends in the extended layout that Best uses.
    /// </summary>
    protected override void CreateTabPanelContent(GameObject tabPanelItemPrefab, GameObject tabButtonPrefab)
    {
        base.CreateTabPanelContent(tabPanelItemPrefab, tabButtonPrefab);

        // sugestions
        GameObject btnObj = Instantiate(tabButtonPrefab) as GameObject;
        UITabButton button = btnObj.GetComponent<UITabButton>();
        button.TabId = "Best";
        button.IconName = "ui_tab_craft_best";
        m_tabPanel.AddTab(button);
        m_tabPanel.AddPage("Best", m_suggestionsGridPagePrefab, 0, Vector3.up);
        RefreshSuggestionsView();


        // weapons
        btnObj = Instantiate(tabButtonPrefab) as GameObject;
        button = btnObj.GetComponent<UITabButton>();
        button.TabId = "weapons";
        button.IconName = "ui_tab_build_storehouse";
        m_tabPanel.AddTab(button);
        
        // add weapons
        foreach (InventoryItem item in App.Instance.PlayerInventory.EquipmentItems)
        {
            GameObject itemObj = CreateItem(tabPanelItemPrefab, item);
            if (itemObj != null)
            {
                m_tabPanel.AddItem("weapons", itemObj);
            }
        }

        // add hero weapons too
        List<Character> heroes = App.Instance.CharacterManager.ListHeroesInTree();
        // Each hero's default primary and secondary weapons are wrapped in fresh InventoryItems
        // and go through CreateItem like owned items, so duplicates across heroes stack by id.
        foreach(Character hero in heroes)
        {

            InventoryItem invItem = new InventoryItem();
            invItem.m_itemData = hero.CharacterData.ClassData.defaultPrimaryWeapon;
            GameObject itemObj = CreateItem(tabPanelItemPrefab, invItem);
            if (itemObj != null)
            {
                m_tabPanel.AddItem("weapons", itemObj);
            }

            invItem = new InventoryItem();
            invItem.m_itemData = hero.CharacterData.ClassData.defaultSecondaryWeapon;
            itemObj = CreateItem(tabPanelItemPrefab, invItem);
            if (itemObj != null)
            {
                m_tabPanel.AddItem("weapons", itemObj);
            }
        }

        m_tabPanel.GetTabPage("weapons").SortItems();
        SwitchToExtendedPanel(true);
    }

    /// <summary>
    /// The extended layout moves and resizes the background and drag-panel clip and hides the info
    /// panel; the default layout applies the other values and shows it. Centring on a child is
    /// enabled only in the default layout.
    /// </summary>
    void SwitchToExtendedPanel(bool extended)
    {
        UIPanel panel = m_tabPanel.DragPanel.GetComponent<UIPanel>(); 
        if(extended)
        {
            m_BG.localPosition = new Vector3(m_BG.localPosition.x, m_extendedBGPosition, m_BG.localPosition.z);
            m_BG.localScale = new Vector3(m_BG.localScale.x, m_extendedBGScale, m_BG.localScale.z);

            panel.clipRange = new Vector4(panel.clipRange.x, m_extendedDragPanelY, panel.clipRange.z, m_extendedDragPanelScale);
            
            Menu.InfoPanel.Hide();
        }
        else
        {
            m_BG.localPosition = new Vector3(m_BG.localPosition.x, m_defaultBGPosition, m_BG.localPosition.z);
            m_BG.localScale = new Vector3(m_BG.localScale.x, m_defaultBGScale, m_BG.localScale.z);   

            panel.clipRange = new Vector4(panel.clipRange.x, m_defaultDragPanelY, panel.clipRange.z, m_defaultDragPanelScale);
            Menu.InfoPanel.ShowContent();
        }
        m_tabPanel.EnableCenterOnChild = !extended;
    }

    /// <summary>
    /// RefreshSuggestionsView returns early unless the panel's current tab is Best. Leaving Best
    /// also selects the first item and hides the no-suggestions label.
    /// </summary>
    void  OnTabPageChanged(string tabId)
    {
        RefreshSuggestionsView();

        SwitchToExtendedPanel(tabId == "Best");
        if(tabId != "Best")
        {
            m_tabPanel.SelectFirstItem();            
            m_noSuggestionsLabel.gameObject.SetActive(false);
        }
    }

    GameObject CreateItem(GameObject itemPrefab, InventoryItem itemData)
    {
        // Merges into an existing stack when a grid item already holds the same id with fewer than
        // 99 items; if several match, the last one found wins. In that case it returns null, so
        // callers add only non-null results.
        List<GameObject> allGridItems = m_tabPanel.ListAllItems();

        GameObject foundgO = null;

        foreach (GameObject gridItem in allGridItems)
        {
            if(gridItem == null)
            {
                continue;
            }   
            StorehouseItemController cc = gridItem.GetComponent<StorehouseItemController>();
            if (cc != null && cc.Data != null && cc.Data.m_itemData.id == itemData.m_itemData.id && cc.ItemCount<99)
            {
                foundgO = gridItem;
            }
        }

        if (foundgO != null)
        {
            StorehouseItemController previousControl = foundgO.GetComponent<StorehouseItemController>();
            previousControl.AddStackItem(itemData);
            return null;
        }

        GameObject itemObj = Instantiate(itemPrefab) as GameObject;
        // The name encodes level and type; for example, levelRequirement 5 on a Sword gives
        // "995_Sword".
        itemObj.name = (1000 - itemData.m_itemData.levelRequirement).ToString("00") + "_" + itemData.m_itemData.type.ToString();
        itemObj.SetActive(false);

        itemObj.GetComponent<GridItem>().m_itemName = itemData.m_itemData.id;
        UpdateItem(itemObj);
        
        return itemObj;
    }

    /// <summary>
    /// Resolves the item from the id stored in m_itemName. Non-Default items bind to the player's
    /// inventory entry, while Default items get a new InventoryItem wrapping the database data.
    /// </summary>
    protected override void UpdateItem(GameObject item)
    {
        StorehouseItemController cc = item.GetComponent<StorehouseItemController>();


        string itemName = item.GetComponent<GridItem>().m_itemName;
        EquipmentItem itemData = App.Instance.GameDB.QueryItem<EquipmentItem>(itemName);

        if(itemData.equipmentItemCategory != EEquipmentItemCategory.Default)
        {
            cc.Setup(App.Instance.PlayerInventory.GetItem(itemName), null);
        }
        else
        {
            InventoryItem ii = new InventoryItem();
            ii.m_itemData = itemData;
            cc.Setup(ii, null);
        }

    }

    /// <summary>
    /// Items on the Best tab show no info panel. Otherwise the selected item must be an
    /// EquipmentItemController, and its weapon content, description, portrait and category glow are
    /// set before ShowContent.
    /// </summary>
    protected override void ShowSelectedItemInfo(GameObject selectedItem)
    {
        if (m_tabPanel.CurrentTabId == "Best")
        {
            return;
        }

        GridItem gridItem = selectedItem.GetComponent<GridItem>();

        EquipmentItem itemData = (gridItem as EquipmentItemController).Item;
        
        GameObject infoContent = MonoSingleton<TreeManager>.Instance.InfoBoxContentFactory.GetWeaponContent(itemData, null, false);
        InfoPanel.SetContent(infoContent, itemData.description,
			Menu.MenuData.MenuDesc.allowInfoPanelInfoButton);
            

        InfoPanel.SetWeaponPortraitId(itemData.hiResPicture);
        InfoPanel.SetPortraitGlow(itemData.equipmentItemCategory);
        InfoPanel.ShowContent();
    }

    /// <summary>
    /// A Default-category item is passed on alone, while other categories collect every owned copy
    /// with the same id. The list becomes the DataObject of the villager select popup, with this
    /// object as its trigger, and the title is hidden.
    /// </summary>
    protected void OnEquipItemEventHandler(StorehouseItemController selectedItem)
    {
        List<InventoryItem> attachedInventoryItem = new List<InventoryItem>();

        if (selectedItem.Data.m_itemData.equipmentItemCategory == EEquipmentItemCategory.Default)
        {
            attachedInventoryItem.Add(selectedItem.Data);            
        }
        else
        {
            // find all our items of the same type and put them all on the list data
            List<InventoryItem> listOFound = App.Instance.PlayerInventory.EquipmentItems;
            foreach (InventoryItem inventoryItem in listOFound)
            {
                if (inventoryItem.m_itemData.id == selectedItem.Data.m_itemData.id)
                {
                    attachedInventoryItem.Add(inventoryItem);
                }
            }
        }

        InfoPanel.Hide();

        MenuData menuData = new MenuData();
        menuData.DataObject = attachedInventoryItem;
        menuData.TriggerGameObject = gameObject;
        menuData.MenuDesc = GUIMenuDatabase.Instance.GUIVillagerSelectMenu;
        MenuManager.Instance.ShowMenu(MenuManager.eMenus.ePopupMenu, menuData);
        SetTitleVisible(false);
    }

    /// <summary>
    /// Goes through CreateItem, so a new copy joins an existing stack when one has room.
    /// </summary>
    void OnInventoryItemAdded(InventoryItem item)
    {
        GameObject itemObj = CreateItem(m_tabPanelItemPrefab, item);
        if (itemObj != null)
        {
            m_tabPanel.AddItem("weapons",itemObj);
        }
    }

    /// <summary>
    /// Finds the grid item whose stack holds this inventory item, takes the item off the stack, and
    /// removes the grid item from weapons once its count reaches zero. The selected page is
    /// resorted even when nothing matched.
    /// </summary>
    void OnInventoryItemRemoved(InventoryItem item)
    {
        List<GameObject> allGridItems = m_tabPanel.ListAllItems();

        GameObject foundgO = allGridItems.Find(invIt => (invIt.GetComponent<StorehouseItemController>() != null && invIt.GetComponent<StorehouseItemController>().ContainsItem(item)));
        
        if (foundgO != null)
        {
            StorehouseItemController previousControl = foundgO.GetComponent<StorehouseItemController>();
            previousControl.RemoveStackItem(item);

            if (previousControl.ItemCount == 0)
            {
                    m_tabPanel.RemoveItemFromPage(foundgO, "weapons");
            }
        }
        
        m_tabPanel.SelectedPage.SortItems();
    }

    

}
