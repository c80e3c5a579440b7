/*
 * Runs the Academy training menu. It lists a row for every trainable class, and a row is unlocked
 * only when the building's AvailableCraftingItems has an entry for its type. A row's train button
 * stays off once four heroes of that class exist. Clicking train raises AcademyItemController's
 * static event. The handler pays in silver, or offers a gold exchange through a popup, and then
 * opens the villager selection popup. The handler is attached while the menu is open and detached
 * again before that popup opens.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;

public class TrainingPanelContent : GridPanelContent
{
    private TrainingBuilding m_trainingBuilding;

    #region Overriden
    protected override bool OnMenuLoaded()
    {
        // The building is stored before the base load runs.
        m_trainingBuilding = (DataObject as TrainingBuilding);

        base.OnMenuLoaded();

        SetTitleVisible(false);

        return false;

    }

    protected override void OnMenuOpened()
    {
        base.OnMenuOpened();
        AcademyItemController.OnTrainClassEvent += OnTrainClassEventHandler;
        // Fills the info panel for the row already selected when the menu opens.
        ShowSelectedItemInfo(m_tabPanel.SelectedItem);
    }

    protected override bool OnMenuClosed()
    {
        AcademyItemController.OnTrainClassEvent-= OnTrainClassEventHandler;
        return base.OnMenuClosed();
    }

    protected override void ShowSelectedItemInfo(GameObject item)
    {
        base.ShowSelectedItemInfo(item);

        // Show some text depending on the chosen class
        AcademyItemController tabItem = item.GetComponent<AcademyItemController>();

        List<GameItem> value = null;
        m_trainingBuilding.AvailableCraftingItems.TryGetValue(tabItem.Data.type, out value);
        // A class with no entry in AvailableCraftingItems is locked and gets the requirement text
        // instead of its own description.
        bool locked = (value == null);
        string message = tabItem.Data.description;
        if (locked)
        {
            message = "STRING_ACADEMY_REQUIRES_HERO_DETAIL";

        }
        else
        {
            int numItems = MonoSingleton<App>.Instance.CharacterManager.ListCharactersOfClass(tabItem.Data.characterClass, false).Count;
            // The message matches item setup and the action button, which allow up to 3 and
            // block at 4.
            if (numItems >= 4)
            {
                message = "STRING_ACADEMY_CLASS_TRAINING_LIMIT_REACHED";
            }
        }

        TrainingBuildingInfo tbContent = this.InfoPanel.Content.GetComponent<TrainingBuildingInfo>();
        // Whatever was chosen is localised here, so message always holds a string id; this
        // requires the info panel's content to carry a TrainingBuildingInfo.
        tbContent.descriptionLbl.text = StringLocalisation.Localise(message);
    }

    protected void OnTrainClassEventHandler(AcademyItemController selectedItem)
    {
        TrainingItem data = selectedItem.Data;
        // If the player has enough silver, training starts without mixed payment.
        if (MonoSingleton<App>.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Silver, data.craftingCost))
        {
            m_trainingBuilding.UseMixedPayment(false);
            PerformTrainClass(data);
        }
		else
		{
			int silverMissing;
			// Otherwise the gold needed to cover the missing silver is computed, and silverMissing
			// receives the shortfall for the popup.
			int requiredGold = MonoSingleton<App>.Instance.LRPlayer.Currencies.GetRequiredGoldToBuy(data.craftingCost, out silverMissing);

			ConfirmPopup	popup	=	null;
			// popup is assigned when ShowGoldExchangePopup returns; the callback only runs later,
			// on confirm, so it can close the popup.
			popup = ConfirmPopup.ShowGoldExchangePopup(silverMissing, 0, 0, requiredGold // gold from silver
				, delegate(ConfirmPopup confirmPopup)
				{
					// The required amount is checked against the Amber currency. If it is covered,
					// training uses mixed payment and the mixed-payment authorisation flag is
					// reset afterwards; if not, the purchase menu opens for the training context.
					if (MonoSingleton<App>.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, requiredGold))
					{
						m_trainingBuilding.UseMixedPayment(true);
						PerformTrainClass(data);

						popup.Close();
						MonoSingleton<App>.Instance.LRPlayer.Currencies.AutorizeMixedPayment = false;
					}
					else
					{
						MenuManager.Instance.OpenIAPMenu(m_trainingBuilding.UnityObject, Currencies.ExpenditureContext.TrainCharacter, true);
					}
				}
				, null);
		}
    }

    private void PerformTrainClass(TrainingItem item)
    {
        // The handler is detached before the villager selection popup opens, so further train
        // clicks are not handled here.
        AcademyItemController.OnTrainClassEvent -= OnTrainClassEventHandler;

        // The chosen class is stored on the building, and the building is passed as the popup's
        // data object.
        m_trainingBuilding.SetTrainingType(item);

        MenuData menuData = new MenuData();
        menuData.DataObject = m_trainingBuilding;
        menuData.MenuDesc = GUIMenuDatabase.Instance.GUIVillagerSelectMenu;
        menuData.TriggerGameObject = m_trainingBuilding.UnityObject;
        MenuManager.Instance.ShowMenu(MenuManager.eMenus.ePopupMenu, menuData);
    }

    protected override void CreateTabPanelContent(GameObject tabPanelItemPrefab, GameObject tabButtonPrefab)
    {
        // Academy only has one tab
        GameObject tabButton = UnityEngine.Object.Instantiate(tabButtonPrefab) as GameObject;
        UITabButton tabBtnScript = tabButton.GetComponent<UITabButton>();
        tabBtnScript.TabId = "uniqueId";
        tabBtnScript.IconName = string.Empty;
        tabBtnScript.gameObject.SetActive(false);
        m_tabPanel.AddTab(tabBtnScript);

        // put all possible items in this list:
        List<GameItem> trainingClasses = new List<GameItem>();

        // Unlocked classes are listed first, taken from every list in AvailableCraftingItems.
        foreach (List<GameItem> disabledItems in m_trainingBuilding.AvailableCraftingItems.Values)
        {
            trainingClasses.AddRange(disabledItems);
        }

        foreach (GameItem item in trainingClasses)
        {
            m_tabPanel.AddItem(tabBtnScript.TabId, CreateItem(tabPanelItemPrefab, item as TrainingItem));
        }

        // Then each craftable type without an unlocked entry adds its first item, which UpdateItem
        // shows as locked.
        foreach (EItemType key in m_trainingBuilding.CraftableItems.Keys)
        {
            // Don't add the item if it's already there
            if (!m_trainingBuilding.AvailableCraftingItems.ContainsKey(key))
            {
                m_tabPanel.AddItem(tabBtnScript.TabId, CreateItem(tabPanelItemPrefab, m_trainingBuilding.CraftableItems[key][0] as TrainingItem));
            }
        }
    }

    private GameObject CreateItem(GameObject itemPrefab, TrainingItem itemData)
    {
        GameObject item = UnityEngine.Object.Instantiate(itemPrefab) as GameObject;
        item.SetActive(false);
        GridItem gridItem = item.GetComponent<GridItem>();

        // UpdateItem looks the training record up again by this id.
        gridItem.m_itemName = itemData.id;

        UpdateItem(item);

        return item;
    }

    int SortTrainingClasses(GameItem a, GameItem b)
    {
        int typeA = (int)(a as TrainingItem).characterClass;
        int typeB = (int)(b as TrainingItem).characterClass;

        return (typeB - typeA);
    }

    protected override void UpdateItem(GameObject item)
    {
        TrainingItem res = MonoSingleton<App>.Instance.GameDB.QueryTraining(item.GetComponent<GridItem>().m_itemName);

        List<GameItem> value = null;
        m_trainingBuilding.AvailableCraftingItems.TryGetValue(res.type, out value);
        bool locked =  (value == null);

        AcademyItemController controller = item.GetComponent<AcademyItemController>();
        // An unlocked row is set up from the building's available item, not the GameDB record.
        controller.Setup(!locked ? value[0] as TrainingItem : res, locked);

        int numItems = MonoSingleton<App>.Instance.CharacterManager.ListCharactersOfClass(res.characterClass, false).Count;

        GridItem gItem = item.GetComponent<GridItem>();
        gItem.IsSelectable = true;
        gItem.ShowAsLocked = locked;
        // Training is allowed below four heroes of the class, e.g. 3 enables the action and 4
        // disables it, matching the limit text in the item and the info panel.
        gItem.ActionEnabled = numItems < 4;

    }
    #endregion
}
