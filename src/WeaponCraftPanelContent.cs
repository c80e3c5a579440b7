/*
 * Runs the weapon crafting panel. It shows a "Best" tab of suggested crafts plus one tab per
 * craftable item type in the building. When trading-post craft data is present, the panel drops
 * the Best tab, blocks the plain back exit and crafts with auto-collect on. Event handlers are
 * attached in OnMenuOpened and detached in OnMenuClosed, and the tab-change handler in
 * OnMenuLoaded and OnMenuExit, so these calls must stay paired. Moving to or from the Best tab
 * flips between an extended layout with the info panel hidden and the default layout. Crafting,
 * completed items and slot unlocks all refresh or re-status the suggestion items.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponCraftPanelContent : CraftPanelContent
{
	
	[SerializeField]
	private GameObject m_gridPagePrefab;
	
	[SerializeField]
	private GameObject m_characterCraftItemPrefab;
		
	[SerializeField]
	private WeaponPanelContentCategory[] m_weaponCategories;
	
	[SerializeField]
	private float m_defaultBGPosition;
	[SerializeField]
	private float m_defaultBGScale;
		
	[SerializeField]
	private float m_extendedBGPosition;
	[SerializeField]
	private float m_extendedBGScale;
		
	[SerializeField]
	private float m_defaultQueuePosition;
	[SerializeField]
	private float m_extendedQueuePosition;
		
	[SerializeField] 
	private Transform m_BG;
		
	[SerializeField] 
	private UILabel m_noSuggestionsLabel;

	/// <summary>
	/// Remembered between openings so the craft button enable rule and OnMenuOpened can find the
	/// last selected weapon; set in ShowSelectedItemInfo.
	/// </summary>
	private WeaponCraftItemController m_currentlySelectedItem;



	/// <summary>
	/// While trading-post data is set, back never exits the menu directly.
	/// </summary>
	public override bool ExitOnBack
	{
		get
		{
			return m_tradingPostCraftData == null && base.ExitOnBack;
		}
	}

	
	/// <summary>
	/// With trading-post data present the layout is put into its default, non-extended form before
	/// base setup runs.
	/// </summary>
	protected override void OnMenuOpened()
	{
		//check if we need to open the extended panel, if so use this first!
		//If there is trading post data, this is how we know we need to 
		//use the extended suggestions panel
		if (m_tradingPostCraftData != null) SwitchToExtendedPanel(false);

		base.OnMenuOpened();
		// Craft requests from both weapon items and suggestion items go to the same OnCraftItem
		// handler.
		WeaponCraftItemController.OnCraftItemEvent += OnCraftItem;
		CharacterCraftItemController.OnCraftItem += OnCraftItem;
		CharacterCraftItemController.OnUpgradeBuildingClicked += OnUpgradeBuildingButtonClicked;
		CraftBuilding.NotifyCompletedItem += OnNotifyItemCompleted;
		OnSlotUnlocked += UnlockSlot;

		//if this is first time in and we dont have a selected item set earlier, use tabpanel selected item
		if(m_currentlySelectedItem == null && 
			m_tabPanel.SelectedItem != null &&
			m_tabPanel.SelectedItem.GetComponent<WeaponCraftItemController>() != null)
				m_currentlySelectedItem = m_tabPanel.SelectedItem.GetComponent<WeaponCraftItemController>();
	}
	
	
	/// <summary>
	/// Detaches exactly the handlers attached in OnMenuOpened, so reopening the menu does not
	/// double-subscribe them.
	/// </summary>
	protected override bool OnMenuClosed()
	{
		WeaponCraftItemController.OnCraftItemEvent -= OnCraftItem;
		CharacterCraftItemController.OnCraftItem -= OnCraftItem;
		CharacterCraftItemController.OnUpgradeBuildingClicked -= OnUpgradeBuildingButtonClicked;
		CraftBuilding.NotifyCompletedItem -= OnNotifyItemCompleted;
		OnSlotUnlocked -= UnlockSlot;

		return base.OnMenuClosed();
	}


	/// <summary>
	/// In normal mode TriggerTip gets base.Back as a callback. When it returns true the usual back
	/// is not run here; otherwise base.Back runs directly.
	/// </summary>
	protected override void Back()
	{
		//if this is a normal crafting request, check for tip and show it
		//before allowing the usual back action!
		if (m_tradingPostCraftData == null && MonoSingleton<TreeManager>.Instance.
			SpendingTipsManager.TriggerTip( "WeaponCraftTip", DataObject, base.Back )) return;

		base.Back();
	}
	
	
	/// <summary>
	/// Returns the suggestion list for the building; m_craftBuilding must be a WeaponCraftBuilding,
	/// or the cast yields null.
	/// </summary>
	protected List<EquipmentItem> GetSuggesions()
	{
		return EquipmentSuggestionsManager.Instance.
			GetWeaponCraftSuggestions(m_craftBuilding as WeaponCraftBuilding);
	}
	
	
	protected List<TradingPostCraftingSuggestion> GetTradingPostSuggestions()
	{
		return EquipmentSuggestionsManager.Instance.
			GetTradingPostCraftSugestions(m_craftBuilding as WeaponCraftBuilding);
	}
	
	
	/// <summary>
	/// Runs the base load, resets the tabs and then chooses the starting tab from the suggestion
	/// count.
	/// </summary>
	protected override bool OnMenuLoaded()
	{
		// Cleared before the base load, which reads it; the first item of a category tab is
		// instead selected in OnTabPageChanged.
		m_autoSelectFirstPageItem = false;
		
		// Subscribed before the base load, so any tab change raised by it or by the tab calls
		// below reaches OnTabPageChanged.
		UITabPanel.OnTabPageChanged += OnTabPageChanged;
				
		base.OnMenuLoaded();
		
		//reset tab to default tab on first tab list!
		m_tabPanel.ResetToDefault();
		
		//if there are no suggestions, go to the first category tab
		List<EquipmentItem> suggestions = GetSuggesions();	
		// With no suggestions the panel skips to the first category tab; m_secondTabId is filled
		// in by CreateTabPanelContent.
		if(suggestions.Count == 0)
		{
			m_tabPanel.GotoTab (m_secondTabId);
		}
		else 
		{
			// Otherwise the layout follows whichever tab is current after the reset.
			SwitchToExtendedPanel(m_tabPanel.CurrentTabId == "Best");
		}
		
		return false;
	}


	/// <summary>
	/// Clears the trading-post mode so the next normal opening gets the Best tab and the default
	/// back behaviour.
	/// </summary>
	protected override void OnMenuExit()
	{
		//reset trading post data
		m_tradingPostCraftData = null;

		UITabPanel.OnTabPageChanged -= OnTabPageChanged;

		(m_craftBuilding as WeaponCraftBuilding).CheckHasSuggestions();
		
		// The tab position is kept only when the menu is left on Best; any other tab is reset to
		// the default tab and scroll position.
		if(m_tabPanel.CurrentTabId != "Best")
		{
			m_tabPanel.ResetToDefault();
			m_tabPanel.ResetGridPageContainerPositionToDefault();	
		}

		this.Menu.InfoPanel.Hide();
		
		base.OnMenuExit();
	}
	
	
	/// <summary>
	/// Holds the id of the first category tab, which comes after Best; it stays empty if the
	/// building has no craftable item types.
	/// </summary>
	string m_secondTabId = string.Empty;
	/// <summary>
	/// Adds the Best tab (normal mode only), then one tab per item type in the building's craftable
	/// items, then every craftable item under its type's tab.
	/// </summary>
	protected override void CreateTabPanelContent(GameObject tabPanelItemPrefab, GameObject tabButtonPrefab)
	{
		base.CreateTabPanelContent(tabPanelItemPrefab, tabButtonPrefab);

		UITabButton tabButton;
		{
			//create best option

			GameObject go = GameObject.Instantiate(tabButtonPrefab) as GameObject;
			
			tabButton = go.GetComponent<UITabButton>();
			tabButton.TabId = "Best";
			tabButton.IconName = "ui_tab_craft_best";
			// The Best button is created in both modes but only added to the panel without
			// trading-post data.
			if(m_tradingPostCraftData == null)
			{
				m_tabPanel.AddTab(tabButton);
				m_tabPanel.AddPage("Best", m_gridPagePrefab, 0, Vector3.up);
			}

			// Fills Best only if it is already the current tab; otherwise it just hides the
			// no-suggestions label.
			RefreshSuggestionsView();
		}

		m_secondTabId = string.Empty;
		foreach(EItemType type in m_craftBuilding.CraftableItems.Keys)
		{
			// Each craftable item type needs a matching entry in m_weaponCategories, because a
			// null category would fail on the next access.
			WeaponPanelContentCategory category = GetWeaponCategory(type);
			
			GameObject go = GameObject.Instantiate(tabButtonPrefab) as GameObject;
			
			tabButton = go.GetComponent<UITabButton>();
			tabButton.TabId = category.m_categoryId.ToString();
			tabButton.IconName = category.m_categoryIcon;
			m_tabPanel.AddTab(tabButton);

			// Items are later added under item.type.ToString(), which equals this TabId because
			// the category id matched that type.
			if(m_secondTabId == string.Empty) m_secondTabId = tabButton.TabId;
		}
		
		foreach(var item in m_CraftableItems)
			m_tabPanel.AddItem(item.type.ToString(), CreateItem(tabPanelItemPrefab, item));
	}
	
	
	/// <summary>
	/// Extended mode hides the info panel and moves the background and queue to the extended
	/// values; default mode restores the default values and shows the info panel. Only the y
	/// components change.
	/// </summary>
	private void SwitchToExtendedPanel(bool extended)
	{
		//using the data, setupt the positions
		if (extended)
		{
			this.Menu.InfoPanel.Hide();
			m_BG.localPosition = new Vector3(m_BG.localPosition.x, m_extendedBGPosition, m_BG.localPosition.z);
			m_BG.localScale = new Vector3(m_BG.localScale.x, m_extendedBGScale, m_BG.localScale.z);
			m_Queue.transform.localPosition = new Vector3(m_Queue.transform.localPosition.x, m_extendedQueuePosition, m_Queue.transform.localPosition.z);	
			this.Menu.InfoPanel.gameObject.SetActive(false);
		}
		else
		{
			this.Menu.InfoPanel.ShowContent();
			m_BG.localPosition = new Vector3(m_BG.localPosition.x, m_defaultBGPosition, m_BG.localPosition.z);
			m_BG.localScale = new Vector3(m_BG.localScale.x, m_defaultBGScale, m_BG.localScale.z);
			m_Queue.transform.localPosition = new Vector3(m_Queue.transform.localPosition.x, m_defaultQueuePosition, m_Queue.transform.localPosition.z);	
			this.Menu.InfoPanel.gameObject.SetActive(true);
		}

		//SPECIAL CASE: the best tab will NOT snap to the middle, but to the start, so we need to setup
		//a special rule for that, we feed this rule into our value
		m_tabPanel.EnableCenterOnChild = !extended;
	}


	/// <summary>
	/// Every tab change re-applies the layout: extended for Best and default for any category tab.
	/// </summary>
	private void OnTabPageChanged(string tabId)
	{
		SwitchToExtendedPanel(tabId == "Best");

		if(tabId != "Best")
		{
			// Selecting the first item here takes the place of the base auto-selection that was
			// turned off in OnMenuLoaded.
			m_tabPanel.SelectFirstItem();
			m_noSuggestionsLabel.gameObject.SetActive(false);			
		}
		else RefreshSuggestionsView();
	}
	
	
	/// <summary>
	/// The item starts inactive, and its grid name is set before UpdateItem, which uses that name
	/// to look up the weapon.
	/// </summary>
	private GameObject CreateItem(GameObject tabPanelItemPrefab, GameItem itemData)
	{
		GameObject panelItemGameObject = GameObject.Instantiate(tabPanelItemPrefab) as GameObject;
		
		panelItemGameObject.SetActive(false);
		GridItem gridItem = panelItemGameObject.GetComponent<GridItem>();
		gridItem.m_itemName = itemData.id;
		UpdateItem(panelItemGameObject);
		
		return panelItemGameObject;
	}
	
	
	/// <summary>
	/// Looks up the weapon by the grid item's name and sets up the controller with the building's
	/// current craftable flag.
	/// </summary>
	protected override void UpdateItem(GameObject itemGO)
	{
		WeaponCraftItemController itemController = itemGO.GetComponent<WeaponCraftItemController>();

		EquipmentItem weaponData = MonoSingleton<App>.Instance.
			GameDB.QueryItem<EquipmentItem>(itemGO.GetComponent<GridItem>().m_itemName);
		itemController.Setup(weaponData, m_craftBuilding.IsItemCraftable(weaponData));
	}
	
	
	/// <summary>
	/// Linear search for the category whose id matches the type; returns null when none matches.
	/// </summary>
	private WeaponPanelContentCategory GetWeaponCategory(EItemType itemType)
	{
		foreach(WeaponPanelContentCategory category in m_weaponCategories)
			if (category.m_categoryId == itemType) return category;
		
		return null;
	}	
	
	
	/// <summary>
	/// Only a selected crafting button can become enabled; an unselected one is always switched
	/// off.
	/// </summary>
	protected override void EnableSelectedItemCraftButton(bool enable)
	{
		if(m_currentlySelectedItem != null)
		{
			m_currentlySelectedItem.CraftingButtonEnabled = 
				m_currentlySelectedItem.IsCraftingButtonSelected ? enable : false;
		}
	}
	
	
	/// <summary>
	/// Fills the info panel from the chosen weapon and records the controller as the current
	/// selection for the craft button rule.
	/// </summary>
	protected override void ShowSelectedItemInfo(GameObject itemGO)
	{
		WeaponCraftItemController controller = itemGO.GetComponent<WeaponCraftItemController>();

		EquipmentItem weaponData = controller.Data;

		//update button data
		bool isCraftable = m_craftBuilding.IsItemCraftable(weaponData);
		
		GameObject infocontent = MonoSingleton<TreeManager>.Instance.InfoBoxContentFactory.
			GetWeaponContent(weaponData, null, !isCraftable);
		
		// The info button is allowed only if the item is craftable and the menu description
		// permits it.
		this.InfoPanel.SetContent(infocontent, weaponData.description,
			isCraftable ? Menu.MenuData.MenuDesc.allowInfoPanelInfoButton : false);
		this.InfoPanel.SetPortraitId(weaponData.hiResPicture, !isCraftable, PortraitType.Weapon);
		
		m_currentlySelectedItem = controller;

		InfoPanel.ShowContent();

	}
	
	
	/// <summary>
	/// Rebuilds the Best suggestions, since a completed item can change them.
	/// </summary>
	private void OnNotifyItemCompleted(CraftBuilding building, GameItem item)
	{
		RefreshSuggestionsView();
	}

	/// <summary>
	/// Sets the force-exit flag before opening the upgrade menu for this building.
	/// </summary>
	private void OnUpgradeBuildingButtonClicked()
	{
		m_forceExit = true;
		MenuManager.Instance.ShowBuildingUpgradeMenu(m_craftBuilding);		
	}
	
	
	/// <summary>
	/// A direct craft needs enough silver for craftingCost and a free slot in the building. If
	/// either is missing, the gold exchange popup offers the amber route instead.
	/// </summary>
	private void OnCraftItem(EquipmentItem selectedItem)
	{
		//assuming we have enough currency, we craft
		if (MonoSingleton<App>.Instance.LRPlayer.Currencies.
			CanAffordToSpend(Currencies.Type.Silver, selectedItem.craftingCost) &&
		    m_craftBuilding.CanCraftNewItem())
		{
			//SPECIAL: if this is a trading post order, show a confirmation to collect!
			if(m_tradingPostCraftData != null && 
		    	!MonoSingleton<TreeManager>.Instance.BuildingGraph.TradingPost.FirstTradeRequestItemCrafted)
			{
				//show confirm popup 
				ConfirmPopup.ShowDefaultOneButtonPopup(StringLocalisation.Localise("STRING_OK"), 
				                                       StringLocalisation.Localise("STRING_WEAPON_COLLECT_TITLE"), 
				                                       StringLocalisation.Localise("STRING_TRADINGPOST_COLLECT"),
				                                      (cp) => 
				{
					// The flag is set after the first confirmed trading-post craft, so later
					// trading-post crafts skip this popup.
					PeformCraftingWeapon(selectedItem);

					//ensure we setup first time on this to avoid multiple confirms!
					MonoSingleton<TreeManager>.Instance.BuildingGraph.TradingPost.FirstTradeRequestItemCrafted = true;
				
					cp.Close();
					
				}, null, true, false, false);
			}
			else PeformCraftingWeapon(selectedItem);
		}
		else 
		{
			// GetRequiredGoldToBuy returns the amber needed and writes the item cost shown in the
			// popup through the out argument.
			int weaponItemCost = 0;
			int currencyNeededToForceUnlockSlot = MonoSingleton<App>.Instance.LRPlayer.Currencies.
				GetRequiredGoldToBuy(selectedItem.craftingCost,out weaponItemCost);
			
			// Declared before the call so the confirm lambda can capture it and close the popup.
			ConfirmPopup popup = null;
			
			popup = ConfirmPopup.ShowGoldExchangePopup(weaponItemCost, 0, 0, currencyNeededToForceUnlockSlot, (Confirm) => 
			                                           {
				//Is there enough amber to remove the locks and still have the require amber to purchase the item
				if (MonoSingleton<App>.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, currencyNeededToForceUnlockSlot))
				{
					// Mixed payment is allowed only for the duration of this craft and then
					// switched off again.
					MonoSingleton<App>.Instance.LRPlayer.Currencies.AutorizeMixedPayment = true;
					PeformCraftingWeapon(selectedItem);
					popup.Close();
					MonoSingleton<App>.Instance.LRPlayer.Currencies.AutorizeMixedPayment = false;
				}
				else
				{
					// Without enough amber the force-exit flag is set and the IAP menu opens for
					// the building.
					m_forceExit = true;
					MenuManager.Instance.OpenIAPMenu(m_craftBuilding.UnityObject, Currencies.ExpenditureContext.CraftingEquipment,true);
				}
			},
			                                           (Cancel) => {  selectedItem.SuggestedTradeRequestItem = null;});
		}
	}
	
	
	/// <summary>
	/// Runs when a slot unlocks and the Best tab is showing; each suggestion is set up again so its
	/// craft status reflects the new slot.
	/// </summary>
	private void UnlockSlot()
	{
		//trigger ui update
		if(m_tabPanel.CurrentTabId == "Best")
		{
			List<CharacterCraftItemController> suggestions = m_tabPanel.GetItemsList<CharacterCraftItemController>("Best");
			foreach(CharacterCraftItemController suggestion in suggestions)
			{
				if(suggestion.TradingPostSuggestion != null)
				{
					UpdateTradingPostSuggestion(suggestion.gameObject, suggestion.TradingPostSuggestion);
				}
				else 
				{
					UpdateCharacterCraftItem(suggestion.gameObject, suggestion.Character, suggestion.Equipment);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Executes the craft command, with auto-collect only in trading-post mode, then rebuilds the
	/// suggestions so they match the new queue state.
	/// </summary>
	private void PeformCraftingWeapon(GameItem itemData)
	{
		new CmdCraftEquipment
		{
			Building = m_craftBuilding,
			Item = itemData,
			AutoCollect = m_tradingPostCraftData == null ? false : true
		}.Execute();
		
		RefreshSuggestionsView();
	}
	
	
	/// <summary>
	/// Has an effect only while Best is current: it removes the old suggestion items before adding
	/// fresh ones, so they are never duplicated.
	/// </summary>
	private void RefreshSuggestionsView()
	{
		if(m_tabPanel.CurrentTabId != "Best")
		{
			m_noSuggestionsLabel.gameObject.SetActive(false);
		}
		else
		{
			foreach(var item in m_tabPanel.GetItemsList<CharacterCraftItemController>("Best"))
				m_tabPanel.RemoveItem(item.gameObject);
			
			List<EquipmentItem> suggestions = GetSuggesions();	
			foreach(EquipmentItem suggestion in suggestions)
			{
				GameObject characterCraftItemGO = Instantiate(m_characterCraftItemPrefab) as GameObject;
				UpdateCharacterCraftItem(characterCraftItemGO, suggestion.SuggestedCharacter, suggestion);
				m_tabPanel.AddItem("Best", characterCraftItemGO);
			}
			
			List<TradingPostCraftingSuggestion> tradingPostSuggestions = GetTradingPostSuggestions();
			// After sorting, only the first trading-post suggestion is added; with 3 equipment
			// suggestions and 2 trading-post suggestions, Best holds 4 items.
			tradingPostSuggestions.Sort();//ensure its sorted

			//we Only show the first craft suggestion, best order!
			foreach(TradingPostCraftingSuggestion tradingPostSuggestion in tradingPostSuggestions)
			{
				GameObject characterCraftItemGO = Instantiate(m_characterCraftItemPrefab) as GameObject;
				UpdateTradingPostSuggestion(characterCraftItemGO, tradingPostSuggestion);
				m_tabPanel.AddItem("Best", characterCraftItemGO);

				//HOWEVER! stop in any case
				break;
			}

			// The no-suggestions label is shown only when both lists are empty.
			if(suggestions.Count == 0 && tradingPostSuggestions.Count == 0)
			{
				m_noSuggestionsLabel.gameObject.SetActive(true);
				m_noSuggestionsLabel.text = StringLocalisation.Localise("STRING_NO_CRAFT_SUGGESTION");
			}
			else m_noSuggestionsLabel.gameObject.SetActive(false);
		}		
	}

	/// <summary>
	/// Sets up a suggestion item for a trading-post request, using the craft status of the
	/// requested item.
	/// </summary>
	private void UpdateTradingPostSuggestion(GameObject go, TradingPostCraftingSuggestion tradingPostSuggestion)
	{
		ECharacterCraftStatus status = GetCraftStatus(tradingPostSuggestion.Item);
		CharacterCraftItemController items = go.GetComponent<CharacterCraftItemController>();
		items.Setup(tradingPostSuggestion, status);
	}
	
	/// <summary>
	/// Sets up a suggestion item for a character and weapon; the item's name becomes the
	/// character's display name.
	/// </summary>
	private void UpdateCharacterCraftItem(GameObject go, Character c, EquipmentItem equipment)
	{
		ECharacterCraftStatus status = GetCraftStatus(equipment);
		CharacterCraftItemController items = go.GetComponent<CharacterCraftItemController>();
		items.Setup(equipment, c, status);
		items.m_itemName = c.DisplayName;
	}
	
	/// <summary>
	/// Starts from Craft or QueueFull depending on whether a new item fits. If the weapon is not
	/// craftable, the result is overridden with an upgrade status.
	/// </summary>
	ECharacterCraftStatus GetCraftStatus(EquipmentItem equipment)
	{
		ECharacterCraftStatus status = ECharacterCraftStatus.QueueFull;
		if(m_craftBuilding.CanCraftNewItem())
		{
			status = ECharacterCraftStatus.Craft;		
		}
		else 
		{
			status = ECharacterCraftStatus.QueueFull;
		}
		
		// For a non-craftable weapon, any work in progress, a non-empty queue or an item waiting
		// to be collected gives BuildingUpgradeNotPossible. An idle building gives
		// UpgradeBuilding, even when the queue is otherwise full.
		bool isCraftable = m_craftBuilding.IsItemCraftable(equipment);
		if(isCraftable == false)
		{
			if(m_craftBuilding.IsHavingWorkDone() ||
			   m_craftBuilding.CraftQueue.Count > 0 ||
			   m_craftBuilding.IsAnythingReadyToCollect())
					status = ECharacterCraftStatus.BuildingUpgradeNotPossible;
			else status = ECharacterCraftStatus.UpgradeBuilding;
		}

		return status;
	}
}
