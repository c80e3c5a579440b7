using UnityEngine;
using System.Collections.Generic;

public class ResearchPanelContent : GridPanelContent
{
	/// <summary>
	/// The categories to display
	/// </summary>
	[SerializeField]
	private ECharacterClass[] m_categories;

	/// <summary>
	/// The building we are using to display
	/// </summary>
	private ResearchCraftBuilding m_researchBuilding;
	
	protected override void OnMenuOpened()
	{
		// The handler is subscribed before the base open and removed in OnMenuClosed, so it is
		// only active while the menu is open.
		ResearchGridItem.OnAction += OnActionButtonPressed;
		
		base.OnMenuOpened();
		
		// One tab is built per class with at least one unlocked character. If that count has
		// changed since the last build, all tabs are rebuilt.
		int numClassesWithUnlockedCharacters = 0;
		foreach(ECharacterClass charClass in m_categories)
		{
			if (App.Instance.CharacterManager.GetCharactersOfClass(charClass, true).Count > 0)
				numClassesWithUnlockedCharacters++;
		}
		
		if (m_tabPanel.GetTabsCount() != numClassesWithUnlockedCharacters)
		{
			// Number of tabs is different from number of classes the player has unlocked. Rebuild the tabs & menu content.
			m_tabPanel.ClearAllTabs();
			m_tabPanel.ResetToDefault();
			CreateTabPanelContent(m_tabPanelItemPrefab, m_tabButtonPrefab);
		}
	}
	
	protected override bool OnMenuClosed()
	{
		ResearchGridItem.OnAction -= OnActionButtonPressed;
		
		return base.OnMenuClosed();
	}
	
	protected override bool OnMenuLoaded()
	{
		m_researchBuilding = DataObject as ResearchCraftBuilding;
		return base.OnMenuLoaded();
	}

	protected override void OnMenuExit()
    {
		base.OnMenuExit();
	}
	
	protected override void CreateTabPanelContent(GameObject tabPanelItemPrefab, GameObject tabButtonPrefab)
	{
		foreach(ECharacterClass charClass in m_categories)
		{
			// Classes with no unlocked characters get neither a tab nor a page, which keeps the
			// tab count equal to the count in OnMenuOpened.
			if (App.Instance.CharacterManager.GetCharactersOfClass(charClass, true).Count <= 0)
			{
				// We don't have any characters unlocked of that class.
				continue;
			}

			// create tab button
			CharacterClassData charClassData = App.Instance.GameDB.QueryCharacterClass(charClass);
			UITabButton button = (Instantiate(tabButtonPrefab) as GameObject).GetComponent<UITabButton>();
			// The button id comes from the class data name, while the page id is the enum name.
			// The item is added under the page id.
			button.TabId = charClassData.name.ToString();
			button.IconName = charClassData.icon;
			m_tabPanel.AddTab(button);
			
			// create tab page
			string tabId = charClass.ToString();
			m_tabPanel.AddPage(tabId);
			
			Dictionary<EResearchStats, List<ResearchItem>> researchItems = App.Instance.GameDB.GetClassResearchItems(charClass);
			foreach(KeyValuePair<EResearchStats, List<ResearchItem>> keyValue in researchItems)
			{
				// we create just one item for each category with the lower tier, its upgrade button will allow to go to superior ones
				GameObject itemGO = CreateItem(tabPanelItemPrefab, charClass, keyValue.Key, keyValue.Value);
				m_tabPanel.AddItem(tabId, itemGO);
			}
		}
	}

	private GameObject CreateItem(GameObject tabPanelItemPrefab, ECharacterClass charClass, EResearchStats stat, List<ResearchItem> items)
	{
		GameObject itemGO = Instantiate(tabPanelItemPrefab) as GameObject;
		itemGO.SetActive(false);
		ResearchGridItem researchGridItem = itemGO.GetComponent<ResearchGridItem>();
		// items[0] is only a seed. UpdateItem replaces it straight away with the player's next
		// level.
		researchGridItem.Setup(items[0], string.Empty, string.Empty, true, false);
		GridItem gridItem = itemGO.GetComponent<GridItem>();
		gridItem.m_itemName = items[0].id;
		UpdateItem(itemGO);
		return itemGO;
	}

	/// <summary>
	/// Updates the data of an item
	/// </summary>
	protected override void UpdateItem(GameObject itemGO)
	{
		ResearchGridItem researchGridItem = itemGO.GetComponent<ResearchGridItem>();
		// Assumes the database list is ordered by level, so the owned item at index i is followed
		// by the next level at i+1.
		List<ResearchItem> items = App.Instance.GameDB.GetResearchItemsList(researchGridItem.data.classId, researchGridItem.data.statModified);
		ResearchItem researchItem = App.Instance.PlayerInventory.GetResearchItem(researchGridItem.data.statModified, researchGridItem.data.classId);
		// Max level can only be reached once something of this stat has been researched.
		bool maxReached = researchItem != null && m_researchBuilding.MaxResearchReached(researchItem.classId, researchItem.statModified);
		
		if(!maxReached)
		{
			if(researchItem != null)
			{
				int index = items.IndexOf(researchItem);
				// When the owned item is already the last in the list, the owned item is shown
				// again.
				if(index < items.Count-1)
				{
					researchItem = items[index+1];
				}
			}
			else
			{//use default item
				researchItem = items[0];
			}
		}
		
		string upgradeText = string.Empty;
		string actionText = "STRING_RADIAL_RESEARCH";
		// True when the building cannot yet research this level, which leads to the
		// upgrade-required text. It is then passed on inverted.
		bool upgradeRequired = !maxReached && !m_researchBuilding.IsResearchAvailable(researchItem.craftLevel);
		
		if(maxReached)
		{
			upgradeText = "STRING_RESEARCH_MAX_LEVEL";
		}
		else if(upgradeRequired)
		{
			upgradeText = "STRING_RESEARCH_UPGRADE_REQUIRED";
			actionText = "STRING_GUI_RADIAL_UPGRADE";
		}
		
		researchGridItem.Setup(researchItem, upgradeText, actionText, !upgradeRequired, maxReached);
	}

	/// <summary>
	/// Shows the info of the selected item by means of the common info panel
	/// </summary>
	/// <param name="itemGO">The item we want to show</param>
	protected override void ShowSelectedItemInfo(GameObject itemGO)
	{
		ResearchGridItem researchGridItem = itemGO.GetComponent<ResearchGridItem>();
		float researchValue = App.Instance.PlayerInventory.GetResearchStatValue(researchGridItem.data.statModified, researchGridItem.data.classId);
		GameObject infoContent = TreeManager.Instance.InfoBoxContentFactory.GetResearchInfoContent(researchGridItem.data, researchValue);
		InfoPanel.SetContent(infoContent);
		InfoPanel.SetPortraitId(researchGridItem.data.hiResPicture, false, PortraitType.Weapon);
		InfoPanel.ShowContent();
		
		ResearchItem researchItem = App.Instance.PlayerInventory.GetResearchItem(researchGridItem.data.statModified, researchGridItem.data.classId);
		int currentFamePoints = 0;
		if(researchItem != null)
		{
			currentFamePoints = researchItem.famePoints;
		}
		
		// The badge shows only the fame still to gain. For example, 30 fame on the next level with
		// 10 already owned shows 20.
		int famePoints = researchGridItem.data.famePoints - currentFamePoints;
		InfoPanel.FamePoints = famePoints;
		InfoPanel.EnableFameBadge = famePoints > 0;
		
		// action can be done
		bool maxReached = m_researchBuilding.MaxResearchReached(researchGridItem.data.classId, researchGridItem.data.statModified);
		researchGridItem.ActionEnabled = !maxReached;
	}
	
	/// <summary>
	/// Handles actions on the grid items
	/// </summary>
	/// <param name="researchItem">Research item.</param>
	private void OnActionButtonPressed(ResearchItem researchItem)
	{
		// When the building's level is too low, the building upgrade menu opens instead of a
		// purchase starting.
		if(m_researchBuilding.IsResearchAvailable(researchItem.craftLevel))
		{
			TryPurchase(researchItem);
		}
		else
		{
			MenuManager.Instance.ShowMenu(MenuManager.eMenus.eUpgradeMenu, Menu.MenuData);
		}
	}

	private void TryPurchase(ResearchItem researchItem)
	{
		if(App.Instance.LRPlayer.Currencies.CanAffordToSpend(researchItem.currency, researchItem.craftingCost))
		{
			DoPurchase(researchItem);
		}
		else
		{
			// A shortfall in silver can be covered with gold through the exchange popup. Any other
			// currency goes to the in-app purchase menu.
			if(researchItem.currency == Currencies.Type.Silver)
			{
				int silverAvailable = 0;
				int requiredGold = App.Instance.LRPlayer.Currencies.GetRequiredGoldToBuy(researchItem.craftingCost, out silverAvailable);

				ConfirmPopup popup = null;
				// popup is declared before this call so the callback can close the popup that this
				// call returns.
				popup = ConfirmPopup.ShowGoldExchangePopup(silverAvailable, 0, 0, requiredGold,
				                                           delegate(ConfirmPopup Confirm)
				{
						// must check that enough gold is available
						if(App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, requiredGold))
						{
							// Mixed payment is allowed only around this one purchase and is
							// switched off again right after it.
							App.Instance.LRPlayer.Currencies.AutorizeMixedPayment = true;
							DoPurchase(researchItem);
							popup.Close();
							App.Instance.LRPlayer.Currencies.AutorizeMixedPayment = false;
						}
						else
						{
							MenuManager.Instance.OpenIAPMenu(m_researchBuilding.UnityObject,Currencies.ExpenditureContext.ResearchItem, true);

						}
				});
			}
			else
			{
				MenuManager.Instance.OpenIAPMenu(m_researchBuilding.UnityObject,Currencies.ExpenditureContext.ResearchItem, true);
			}
		}
	}
	
	private void DoPurchase(ResearchItem researchItem)
	{
		// The currency is spent before the research starts. The menu then exits and the building
		// is selected again.
		App.Instance.LRPlayer.Currencies.SpendCurrency(researchItem.currency, researchItem.craftingCost, Currencies.ExpenditureContext.ResearchItem, researchItem.SwrveID, researchItem.craftLevel);
		m_researchBuilding.StartResearch(researchItem);

		MenuManager.Instance.Exit();
		new CmdSelectBuilding(){Building = m_researchBuilding}.Execute();
	}
}
