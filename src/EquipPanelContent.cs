/*
 * Builds and maintains the equipment grid for one character. It lists the owned equipment that
 * matches the types of the two equipped slots, adds the class's default weapons, folds duplicates
 * into single stacked entries, and shows stat deltas for a chosen item. OnMenuLoaded takes the
 * character from DataObject, and CreateTabPanelContent and every handler then read it. While the
 * menu is open, static equip and inventory events feed the three handlers, and closing
 * unsubscribes them. Exiting clears the tabs and flags them to be rebuilt on the next visit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EquipPanelContent : GridPanelContent
{
    /// <summary>
    /// Set in OnMenuLoaded. Every other method dereferences it without a null check, so DataObject
    /// must be a Character.
    /// </summary>
    private Character m_character = null;
    [SerializeField]
    private EquipmentItemController m_primaryEquipmentSlot = null;
    [SerializeField]
    private EquipmentItemController m_secondaryEquipmentSlot = null;
    [SerializeField]
    private GameObject m_equipFxPrefab = null; 
    /// <summary>
    /// Live instance of the equip effect. While it is non-null, OnEquipItemEventHandler skips the
    /// equip itself. Once OnEquipFxAnimationFinished destroys it, Unity's overloaded null check
    /// treats it as null again.
    /// </summary>
    private GameObject m_equipFx = null;  
    
    //Final approach data
    [SerializeField]
    private UpgradableLabel m_healthStatGauge = null;
    [SerializeField]
    private UpgradableLabel m_dpsStatGauge = null;
    [SerializeField]
    private UpgradableLabel m_defenceStatGauge = null;

    [SerializeField]
    private UITexture m_charPortrait = null;
    [SerializeField]
    private GameObject m_charStar = null;
    [SerializeField]
    private UILabel m_charaterLevelLable = null;
    [SerializeField]
    private UILabel m_characterClassLable = null;

    public EquipPanelContent()
    {

    }

    protected override bool OnMenuLoaded()
    {
        m_character = DataObject as Character;
        base.OnMenuLoaded();
        // Ignores the base call's result and always reports true.
        return true;
    }

    protected override void OnMenuOpened()
    {        
        base.OnMenuOpened();
        // Handlers are added on each open and removed in OnMenuClosed. Static events hold a
        // reference to this instance, so the two calls must stay paired or the handlers would be
        // added twice.
        StorehouseItemController.OnEquipStorehouseItemEvent += OnEquipItemEventHandler;
        PlayerInventory.OnInventoryItemAdded += OnInventoryItemAdded;
        PlayerInventory.OnInventoryItemRemoved += OnInventoryItemRemoved;
    }

    protected override bool OnMenuClosed()
    {
        StorehouseItemController.OnEquipStorehouseItemEvent -= OnEquipItemEventHandler;
        PlayerInventory.OnInventoryItemAdded -= OnInventoryItemAdded;
        PlayerInventory.OnInventoryItemRemoved -= OnInventoryItemRemoved;
        return base.OnMenuClosed();
    }

    /// <summary>
    /// Creates one hidden tab with a fixed id. It fills the tab with filtered and sorted inventory
    /// equipment, then the two class default weapons. It then sets up the slot views, the character
    /// summary and the stat gauges.
    /// </summary>
    protected override void CreateTabPanelContent(GameObject tabPanelItemPrefab, GameObject tabButtonPrefab)
    {
        EquipmentItem primaryItem = m_character.CharacterData.GetPrimaryEquipment();
        EquipmentItem secondaryItem = m_character.CharacterData.GetSecondaryEquipment();
        // The filter admits only these two types. For example, with a primary of type A and a
        // secondary of type B, an owned item of type C is never listed.
        EItemType firstItemType = primaryItem.type;
        EItemType secondItemType = secondaryItem.type;

        GameObject buttonGO = Instantiate(tabButtonPrefab) as GameObject;
        UITabButton button = buttonGO.GetComponent<UITabButton>();
        button.TabId = "uniqueId";
        // The tab button stays hidden because the panel has a single page, addressed everywhere by
        // the string "uniqueId".
        buttonGO.SetActive(false);
        m_tabPanel.AddTab(button);

        List<InventoryItem> items = App.Instance.PlayerInventory.EquipmentItems.FindAll(
            x =>
            {
                // Also excludes entries whose id matches the equipped item of that type, so the
                // equipped items themselves are not listed.
                return (x.m_itemData.type == firstItemType && x.m_itemData.id != primaryItem.id) ||
                        (x.m_itemData.type == secondItemType && x.m_itemData.id != secondaryItem.id);
            });

        //Sort shown items by default sort.
        ObjectUtility.BubbleSort(items, DefaultSort);

        GameObject item;
        foreach(InventoryItem itemData in items)
        {
            // CreateItem returns null when the item was merged into an existing stack entry, so
            // only new entries are added to the page.
            item = CreateItem(tabPanelItemPrefab, itemData);
            if (item != null)
            {
                m_tabPanel.AddItem("uniqueId", item);
            }
        }

        // Default weapons are not taken from the inventory. A fresh InventoryItem wraps the
        // class's default data, and it goes through CreateItem's stacking check like any other
        // item.
        InventoryItem invItem = new InventoryItem();
        invItem.m_itemData = m_character.CharacterData.ClassData.defaultPrimaryWeapon;
        item = CreateItem(tabPanelItemPrefab, invItem);
        if (item != null)
        {
            m_tabPanel.AddItem("uniqueId", item);
        }

        invItem = new InventoryItem();
        invItem.m_itemData = m_character.CharacterData.ClassData.defaultSecondaryWeapon;
        item = CreateItem(tabPanelItemPrefab, invItem);
        if (item != null)
        {
            m_tabPanel.AddItem("uniqueId", item);
        }

        //Setting Equipment Slots
        m_primaryEquipmentSlot.Setup(m_character.CharacterData.GetPrimaryEquipment());
        m_secondaryEquipmentSlot.Setup(m_character.CharacterData.GetSecondaryEquipment());

        //Final approach data  
        m_charPortrait.enabled = true;
        m_charPortrait.mainTexture = m_character.m_portrait;
        m_charStar.SetActive(m_character.IsHero());
        m_charaterLevelLable.text = StringLocalisation.Localise("STRING_LEVEL") + " " + m_character.CharacterData.Level.ToString();
        m_characterClassLable.text = m_character.CharacterData.ClassData.DisplayName;
        // Passes the equipped primary, so the gauges start out comparing against the current
        // loadout.
        SetupEquipStatComparison(m_character.CharacterData.GetPrimaryEquipment());

        // Sorts the page only after every entry, including the defaults, has been added.
        m_tabPanel.SelectedPage.SortItems();
    }

    /// <summary>
    /// Gives each gauge the current stat and the change a hypothetical loadout would make. The
    /// selected item replaces the slot its type belongs to, and the other slot keeps what is
    /// equipped. Example: current defence 40.4 and hypothetical 47.6 give Setup(40, 7), since 7.2
    /// rounds to 7.
    /// </summary>
    private void SetupEquipStatComparison(EquipmentItem selectedEquipment)
    {
        EquipmentItem primaryItem = null;
        EquipmentItem secondaryItem = null;

        //Get current gear stats
        float defense = m_character.CharacterData.GetStatForDisplay(StatType.Defense);
        // The DPS baseline comes from a property, while defence and health come from
        // GetStatForDisplay.
        float dps = m_character.CharacterData.DPS;
        float health = m_character.CharacterData.GetStatForDisplay(StatType.Health);

        if (m_character.CharacterData.IsPrimaryEquipment(selectedEquipment.type))
        {
            primaryItem = selectedEquipment;
            secondaryItem = m_character.CharacterData.GetSecondaryEquipment();            
        }
        else
        {
            primaryItem = m_character.CharacterData.GetPrimaryEquipment();
            secondaryItem = selectedEquipment;
        }

        m_dpsStatGauge.Setup(Mathf.RoundToInt(dps), Mathf.RoundToInt(m_character.CharacterData.GetStatForDisplay(StatType.DPS, primaryItem, secondaryItem) - dps));

        int dif = Mathf.RoundToInt(m_character.CharacterData.GetStatForDisplay(StatType.Defense, primaryItem, secondaryItem, m_character.CharacterData.ClassData) - defense);
        m_defenceStatGauge.Setup(Mathf.RoundToInt(defense), dif);

        m_healthStatGauge.Setup(Mathf.RoundToInt(health), Mathf.RoundToInt(m_character.CharacterData.GetStatForDisplay(StatType.Health, primaryItem, secondaryItem, m_character.CharacterData.ClassData) - health));
    }

    /// <summary>
    /// Comparator used by BubbleSort. It adds -10 or +10 depending on type, ±20 when exactly one
    /// item is above the character's level, and otherwise the reversed requirement comparison.
    /// Example: a level-10 character, p1 primary needing 12, p2 secondary needing 8: ret is -10,
    /// and p1 is gated while p2 is not, so it returns 10.
    /// </summary>
    private int DefaultSort(InventoryItem p1, InventoryItem p2)
    {
        int ret = 0;

        if (m_character.CharacterData.IsPrimaryEquipment(p1.m_itemData.type) && !m_character.CharacterData.IsPrimaryEquipment(p2.m_itemData.type))
        {
            ret -= 10;
        }
        else
        {
            ret += 10;
        }

        // The 20-point level term outweighs the 10-point type term, so usability decides the sign
        // whenever exactly one item is above the character's level.
        if (p1.m_itemData.levelRequirement > m_character.CharacterData.Level && p2.m_itemData.levelRequirement <= m_character.CharacterData.Level)
        {
            return ret + 20;
        }
        if (p1.m_itemData.levelRequirement <= m_character.CharacterData.Level && p2.m_itemData.levelRequirement > m_character.CharacterData.Level)
        {
            return ret - 20;
        }

        // Most recent levels go first
        ret += p1.m_itemData.levelRequirement.CompareTo(p2.m_itemData.levelRequirement) * -1;

        return ret;
    }

    protected override void OnMenuExit()
    {
        base.OnMenuExit();
        // We create the tabs every time we go back to the character equip screen, not only the first time in a session
        m_createTabPanelContent = true;
        // Paired with the flag above so the next open rebuilds from the current inventory and
        // equipment.
        m_tabPanel.ClearAllTabs();
    }

    /// <summary>
    /// Returns a new hidden grid entry, or null when an existing entry absorbs the item instead.
    /// Such an entry must have the same id and fewer than 99 stacked items. On that path the item
    /// is added only while the stack is smaller than the inventory's count for that name, so the
    /// stack never exceeds the copies owned.
    /// </summary>
    private GameObject CreateItem(GameObject itemPrefab, InventoryItem itemData)
    {
        //Maybe they have the possibility to add it to the group
        List<GameObject> items = m_tabPanel.ListAllItems();
        GameObject item = items.Find(it =>
        {
            StorehouseItemController li = it.GetComponent<StorehouseItemController>();
            return li != null && li.Data.m_itemData.id == itemData.m_itemData.id && li.ItemCount < 99;
        });
        if (item != null)
        {
            StorehouseItemController foundItem = item.GetComponent<StorehouseItemController>();
            //Comparing with inventory
            if (foundItem.ItemCount < App.Instance.PlayerInventory.GetAllItems(item.GetComponent<GridItem>().m_itemName).Count)
            {
                foundItem.AddStackItem(itemData);
            }
            return null;
        }

        GameObject go = Instantiate(itemPrefab) as GameObject;

        // Builds a sort key that is stored in the object name. A level-gated item gets 10000 plus
        // how many levels short it is, and a usable item gets 10000 minus its requirement. Primary
        // types then subtract 100 and others add 100. Example at level 10: a usable primary
        // needing 7 gives 9893, and a secondary needing 13 gives 10103.
        int unsuableValue = 0;
        if (itemData.m_itemData.levelRequirement > m_character.CharacterData.Level)
        {
            unsuableValue = 10000 + Mathf.Abs(m_character.CharacterData.Level - itemData.m_itemData.levelRequirement);
        }
        else
        {
            unsuableValue = 10000 - itemData.m_itemData.levelRequirement;
        }
        if (m_character.CharacterData.IsPrimaryEquipment(itemData.m_itemData.type))
        {
            unsuableValue -= 100;
        }
        else
        {
            unsuableValue += 100;
        }

        // Zero-padding to five digits makes keys like 09893 and 10103 order the same way as text
        // as they do as numbers.
        go.name = unsuableValue.ToString("00000") + "_" + itemData.m_itemData.type.ToString();

        go.SetActive(false);
        // UpdateItem, RefreshItemView and the inventory count check in CreateItem all find the
        // item again through this id.
        go.GetComponent<GridItem>().m_itemName = itemData.m_itemData.id;
        // UpdateItem calls the controller's Setup, which stores the first stacked item, so
        // gridItem.Data below is already valid.
        UpdateItem(go);
        StorehouseItemController gridItem = go.GetComponent<StorehouseItemController>();

        string itemId = itemData.m_itemData.id;
        EquipmentItem item2 = App.Instance.GameDB.QueryItem<EquipmentItem>(itemId);

        // Default-category items get no stacking from the inventory and keep the single entry made
        // by UpdateItem.
        if (item2.equipmentItemCategory == EEquipmentItemCategory.Default)
        {
            return go;
        }

        //Who can stack us
        List<InventoryItem> invItems = App.Instance.PlayerInventory.GetAllItems(itemId);
        // Adds every other owned copy to this new entry, skipping the instance already stored as
        // Data.
        foreach (InventoryItem invItem in invItems)
        {
            if (invItem != gridItem.Data)
            {
                gridItem.AddStackItem(invItem);
            }
        }
        
        

        return go;
    }

    /// <summary>
    /// Re-runs the controller's Refresh against the current inventory item, so upgrade arrows and
    /// level overlays reflect the new loadout. Default-category entries are left unchanged.
    /// </summary>
    protected void RefreshItemView(GameObject item)
    {
        StorehouseItemController controller = item.GetComponent<StorehouseItemController>();
        string itemName = item.GetComponent<GridItem>().m_itemName;
        EquipmentItem itemData = App.Instance.GameDB.QueryItem<EquipmentItem>(itemName);

        if (itemData.equipmentItemCategory == EEquipmentItemCategory.Default)
        {
            return;
        }
        controller.Refresh(App.Instance.PlayerInventory.GetItem(itemName), m_character);
    }

    /// <summary>
    /// Non-default items bind to the inventory item looked up by id. Default-category items are
    /// instead bound to a fresh InventoryItem that wraps the database entry.
    /// </summary>
    protected override void UpdateItem(GameObject item)
    {
        StorehouseItemController controller = item.GetComponent<StorehouseItemController>();
        //Getting inventory item
        string itemName = item.GetComponent<GridItem>().m_itemName;
        EquipmentItem itemData = App.Instance.GameDB.QueryItem<EquipmentItem>(itemName);

        if (itemData.equipmentItemCategory != EEquipmentItemCategory.Default)
        {
            controller.Setup(App.Instance.PlayerInventory.GetItem(itemName), m_character);
        }
        else
        {
            InventoryItem invItem = new InventoryItem();
            invItem.m_itemData = itemData;
            controller.Setup(invItem, m_character);
        }
    }

    protected override void ShowSelectedItemInfo(GameObject selectedItem)
    {
        GridItem gridItem = selectedItem.GetComponent<GridItem>();
        // The cast requires the entry's GridItem to be an EquipmentItemController. Otherwise
        // itemData is null and SetupEquipStatComparison throws on it.
        EquipmentItem itemData = (gridItem as EquipmentItemController).Item;

        SetupEquipStatComparison(itemData);
        GameObject infoVisual = TreeManager.Instance.InfoBoxContentFactory.GetWeaponContent(itemData, m_character, false);

        InfoPanel.SetContent(infoVisual, itemData.description, Menu.MenuData.MenuDesc.allowInfoPanelInfoButton);
        InfoPanel.SetWeaponPortraitId(itemData.hiResPicture);
        InfoPanel.SetPortraitGlow(itemData.equipmentItemCategory);
        InfoPanel.ShowContent();
    }

    /// <summary>
    /// Equips only while no effect is playing, which limits equips to one per particle duration.
    /// The stat comparison and the refresh of every entry still run on every call.
    /// </summary>
    protected void OnEquipItemEventHandler(StorehouseItemController selectedItem)
    {
        InventoryItem item = selectedItem.Data;
        if (m_equipFx == null)
        {
            m_equipFx = Instantiate(m_equipFxPrefab) as GameObject;
            //Setting equipFx position
            m_equipFx.transform.position = selectedItem.EquipFXAnchor.position;
            // Invoke calls the method by its name as a string, so renaming
            // OnEquipFxAnimationFinished would stop the effect from being destroyed.
            Invoke("OnEquipFxAnimationFinished", m_equipFx.particleSystem.duration);

            //Perform change
            CmdEquipCharacter cmd = new CmdEquipCharacter();
            cmd.Character = m_character;
            cmd.Item = item;
            // After the command runs, the slot matching the item's type is rebuilt from the
            // character's new equipment and selected.
            cmd.Execute();

            //Setup character
            if (m_character.CharacterData.IsPrimaryEquipment(item.m_itemData.type))
            {
                m_primaryEquipmentSlot.Setup(m_character.CharacterData.GetPrimaryEquipment());
                m_primaryEquipmentSlot.SelectItem();
            }
            else
            {
                m_secondaryEquipmentSlot.Setup(m_character.CharacterData.GetSecondaryEquipment());
                m_secondaryEquipmentSlot.SelectItem();
            }

            // Sort again when we modify equipment.
            m_tabPanel.SelectedPage.SortItems();
        }

        SetupEquipStatComparison(item.m_itemData);

        // Refreshes every entry on the single page, because the equipped item changes which
        // entries show an upgrade arrow.
        List<GameObject> items = m_tabPanel.GetTabPage("uniqueId").Items;        

        foreach (GameObject itemEntry in items)
        {
            RefreshItemView(itemEntry);
        }
    }

    private void OnEquipFxAnimationFinished()
    {
        Destroy(m_equipFx);
    }

    /// <summary>
    /// New inventory items take the same stacking path as at build time, so a copy of an already
    /// listed item raises that entry's count instead of adding a new entry.
    /// </summary>
    private void OnInventoryItemAdded(InventoryItem item)
    {
        GameObject go = CreateItem(m_tabPanelItemPrefab, item);

        if (go != null)
        {
            m_tabPanel.AddItem("uniqueId", go);
        }
    }

    private void OnInventoryItemRemoved(InventoryItem item)
    {
        List<GameObject> items = m_tabPanel.ListAllItems();

        // Matches the first entry whose stack holds an item with the same id.
        GameObject foundItem = items.Find(invIt =>
            {
                StorehouseItemController li = invIt.GetComponent<StorehouseItemController>();
                return li != null && li.ContainsItem(item);
            });
        if (foundItem != null)
        {
            StorehouseItemController li = foundItem.GetComponent<StorehouseItemController>();
            li.RemoveStackItem(item);
            // Removes the grid entry the item was taken from.
            m_tabPanel.RemoveItem(foundItem);
        }
    }
}
