/*
 * Lists the items a weapon craft building has finished, stacked by item id in one hidden tab, and
 * lets the player equip them. OnMenuLoaded subscribes to craft-completion and character-equip
 * events. OnMenuOpened leaves at once if nothing is waiting. OnMenuExit unsubscribes, sends the
 * remaining items to the storehouse and clears the tabs. New completions are added live. Equipping
 * opens a villager select popup, and once a character is equipped the item comes off its stack.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponCollectPanelContent : GridPanelContent
{
    private WeaponCraftBuilding m_craftBuilding;

    protected override bool OnMenuLoaded()
    {
        // DataObject must be a WeaponCraftBuilding, since every later handler dereferences
        // m_craftBuilding.
        m_craftBuilding = DataObject as WeaponCraftBuilding;
        CraftBuilding.NotifyCompletedItem += OnNewItemCrafted;
        CharacterManager.OnCharacterEquipped += OnItemEquipped;
        base.OnMenuLoaded();
        return false;
    }

    protected override void OnMenuOpened()
    {
        m_titleAnim = "TitleOnInfoShown1";
        base.OnMenuOpened();

        // Paired with OnMenuClosed, so this handler lives only while the menu is open; the craft
        // and equip handlers span from load to exit.
        StorehouseItemController.OnEquipStorehouseItemEvent += OnEquipItemEventHandler;
        if (m_craftBuilding.CompletedItems.Count == 0)
        {
            MenuManager.Instance.Exit();
        }
    }

    protected override bool OnMenuClosed()
    {
        StorehouseItemController.OnEquipStorehouseItemEvent -= OnEquipItemEventHandler;
        return base.OnMenuClosed();
    }

    /// <summary>
    /// A single tab, id uniqueId, holds every row, and its button stays hidden.
    /// </summary>
    protected override void CreateTabPanelContent(GameObject tabPanelItemPrefab, GameObject tabButtonPrefab)
    {
        GameObject go = GameObject.Instantiate(tabButtonPrefab) as GameObject;
        UITabButton button = go.GetComponent<UITabButton>();
        button.TabId = "uniqueId";
        button.IconName = string.Empty;
        button.gameObject.SetActive(false);

        m_tabPanel.AddTab(button);

        foreach (var item in m_craftBuilding.CompletedItems)
        {
            GameObject itemGo = this.CreateItem(item);
            if (itemGo != null)
            {
                m_tabPanel.AddItem("uniqueId", itemGo);
            }
        }
    }

    /// <summary>
    /// Returns null when itemData was merged into an existing row, so callers add only non-null
    /// results. A row takes more only while it holds fewer than 99, so once a row reaches 99 the
    /// next copy of that id starts a new row.
    /// </summary>
    protected GameObject CreateItem(InventoryItem itemData)
    {
        // Find existing
        var allItems = m_tabPanel.ListAllItems();
        GameObject existing = allItems.Find((GameObject it) =>
        {
            StorehouseItemController s = it.GetComponent<StorehouseItemController>();
            return s != null && s.Data.m_itemData.id == itemData.m_itemData.id && s.ItemCount < 99;
        });
        if (existing != null)
        {
            StorehouseItemController s = existing.GetComponent<StorehouseItemController>();
            s.AddStackItem(itemData);
            return null;
        }

        GameObject go = GameObject.Instantiate(m_tabPanelItemPrefab) as GameObject;
        go.SetActive(false);
        // The row is named by item id, the same key used for stacking.
        go.GetComponent<GridItem>().m_itemName = itemData.m_itemData.id;
        StorehouseItemController controller = go.GetComponent<StorehouseItemController>();
        controller.Setup(itemData, null);
        return go;
    }

    protected override void OnMenuExit()
    {
        base.OnMenuExit();

        m_createTabPanelContent = true;
        CraftBuilding.NotifyCompletedItem -= OnNewItemCrafted;
        CharacterManager.OnCharacterEquipped -= OnItemEquipped;
        m_craftBuilding.SendCompletedItemsToStorehouse();
        m_tabPanel.ClearAllTabs();

        InfoPanel.Hide();
    }

    protected override void ShowSelectedItemInfo(GameObject selectedItem)
    {
        GridItem gridItem = selectedItem.GetComponent<GridItem>();

        var itemController = (gridItem as EquipmentItemController);
        EquipmentItem itemData = itemController.Item;

        GameObject content = MonoSingleton<TreeManager>.Instance.InfoBoxContentFactory.GetWeaponContent(itemData, null, false);

        InfoPanel.SetContent(content, itemData.description, Menu.MenuData.MenuDesc.allowInfoPanelInfoButton);
        InfoPanel.SetWeaponPortraitId(itemData.hiResPicture);
        InfoPanel.SetPortraitGlow(itemData.equipmentItemCategory);
        InfoPanel.ShowContent();
    }

    /// <summary>
    /// Ignores completions from other buildings. The new entry is found in CompletedItems by its
    /// item data and then stacked or added as a row.
    /// </summary>
    protected void OnNewItemCrafted(CraftBuilding b, GameItem item)
    {
        if (b == m_craftBuilding)
        {
            var addedItem = m_craftBuilding.CompletedItems.Find((InventoryItem x) => { return x.m_itemData == item; });
            var itemGo = this.CreateItem(addedItem);
            if (itemGo != null)
            {
                m_tabPanel.AddItem("uniqueId", itemGo);
            }
        }
    }

    /// <summary>
    /// Collects every completed item sharing the selected id, across all of its stacks, and passes
    /// that list to the villager select popup with this panel as trigger. The title is hidden while
    /// the popup shows.
    /// </summary>
    protected void OnEquipItemEventHandler(StorehouseItemController selectedItem)
    {
        List<InventoryItem> equipmentList = new List<InventoryItem>();
        foreach (var item in m_craftBuilding.CompletedItems)
        {
            if (item.m_itemData.id == selectedItem.Data.m_itemData.id)
            {
                equipmentList.Add(item);
            }
        }

        InfoPanel.Hide();

        MenuData data = new MenuData();
        data.DataObject = equipmentList;
        data.TriggerGameObject = gameObject;
        data.MenuDesc = GUIMenuDatabase.Instance.GUIVillagerSelectMenu;
        MenuManager.Instance.ShowMenu(MenuManager.eMenus.ePopupMenu, data);
        SetTitleVisible(false);
    }

    /// <summary>
    /// Reports the new owner to the suggestions manager. It then takes the item off the currently
    /// selected row's stack and removes the row once its count reaches zero.
    /// </summary>
    protected void OnItemEquipped(Character c, InventoryItem item)
    {
        EquipmentSuggestionsManager.Instance.OnItemSuggestedCharacterChanged(item.m_itemData.type, item.m_itemData.SuggestedCharacter, c, m_craftBuilding);

        StorehouseItemController currentItemController = m_tabPanel.SelectedItem.GetComponent<StorehouseItemController>();
        if (currentItemController != null)
        {
            currentItemController.RemoveStackItem(item);
            if (currentItemController.ItemCount == 0)
            {
                m_tabPanel.RemoveItem(m_tabPanel.SelectedItem);
            }
        }
    }

    private void SendToStorehouse()
    {
        MenuManager.Instance.Exit();
    }
}
