/*
 * Drives the builders' yard menu, a grid panel with one tab per configured category and one item
 * per building that category names. When the menu opens, the panel subscribes to the static
 * purchase event, selects a requested or newly unlocked building, and puts on each tab a counter
 * of unbuilt buildings whose blueprint is available. UpdateItem decides whether each item appears
 * locked and which construction warning it shows. When an item raises the purchase event,
 * OnBuildingPurchase either buys the building at once, reports a lack of room, offers to hurry a
 * busy builder, or offers a currency exchange. PerformBuildingPurchase and OnBuildingPlaced form a
 * pair that keeps mixed payment authorised only while a placement is in progress.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildersYardPanelContent : GridPanelContent
{	
	/// <summary>
	/// Configured in the inspector; each entry supplies a tab id, a tab icon and the building names
	/// for that tab, and its list order sets the order in which tabs are created.
	/// </summary>
	[SerializeField] private List<BuildingPanelContentCategories>		m_buildingCateogries;
	
	[SerializeField] private Color										m_tabValueColour;
	[SerializeField] private Color										m_tabOutlineColour;
	
	/// <summary>
	/// Holds a selection found during OnMenuOpened; it is cleared once applied, so a later opening
	/// falls back to automatic first-item selection.
	/// </summary>
	private GridItem													m_itemToSelect;
	/// <summary>
	/// Holds the building the player tried to buy while every builder was busy;
	/// OnHurryBuildingConfirm buys it again after the hurry succeeds.
	/// </summary>
	private BuildingItemController										toBeBuilt;
	
	/// <summary>
	/// Static, so other code can set it before the menu opens; OnMenuOpened uses it once and then
	/// resets it to null.
	/// </summary>
	public static string ElementToHighlight	{ get; set; }
	
	protected override bool OnMenuClosed()
	{
		// Undoes the subscription made in OnMenuOpened; without it a closed panel would still
		// handle purchases, and each reopening would add a further handler.
		BuildingItemController.OnPurchaseBuildingEvent -= OnBuildingPurchase;
		return base.OnMenuClosed();
	}
  
	protected override void OnMenuOpened()
	{
		BuildingItemController.OnPurchaseBuildingEvent += OnBuildingPurchase;
		// Stops the base class from selecting the first item when a specific item is already
		// waiting to be selected.
		m_autoSelectFirstPageItem = m_itemToSelect == null;
		
		base.OnMenuOpened();
		
		// A name requested through ElementToHighlight takes precedence over the yard's newly
		// unlocked building.
		if(ElementToHighlight != string.Empty && ElementToHighlight != null)
		{
			m_itemToSelect = m_tabPanel.FindItemByName(ElementToHighlight);
			ElementToHighlight = null;
		}
		else if(TreeManager.Instance.BuildingGraph.BuildersYard.NewBuilding != string.Empty)
		{
			m_itemToSelect = m_tabPanel.FindItemByName(TreeManager.Instance.BuildingGraph.BuildersYard.NewBuilding);
		}
		
		if(m_itemToSelect != null)
		{
			m_tabPanel.SelectItem(m_itemToSelect);
			m_itemToSelect = null;
		}
		
		// Restored after the opening selection so that later page changes select their first item
		// as usual.
		m_autoSelectFirstPageItem = true;
		
		// Update tab values
		for(int i = 0; i < m_buildingCateogries.Count; ++i)
		{
			// onlyOne makes sure hero houses add at most one to the counter per tab; for example,
			// two unbuilt hero houses and one other building, all with blueprints, give a count of
			// 2.
			bool onlyOne				= false;
			int count					= 0;
			UITabPage tab 				= m_tabPanel.GetTabPage(m_buildingCateogries[i].m_categoryId);
			
			for(int c = 0; c < tab.Items.Count; ++c)
			{
				BuildingItemController controller = tab.Items[c].GetComponent<BuildingItemController>();
			
				// Update items count
				if(controller.BlueprintAvailable && BuildingFactory.IsUnbuiltAvailableBuilding(controller.Data))
				{
					if(controller.Data.Type != Building.eBuildingType.eHeroHouse)
					{
						count++;
					}
					else if(controller.Data.Type == Building.eBuildingType.eHeroHouse && !onlyOne)
					{
						onlyOne = true;
						
						count++;
					}
				}
			}
			
			UITabButton m_btnWorkShop			= m_tabPanel.GetTabButton(m_buildingCateogries[i].m_categoryId);
			
			// A tab with nothing buildable gets its counter label disabled instead of showing
			// zero.
			if(count > 0)
			{
				m_btnWorkShop.Counter			= count.ToString();
				m_btnWorkShop.CounterLbl.color	= m_tabValueColour;
				m_btnWorkShop.CounterLbl.effectDistance		= new Vector2(1.2f, 1.2f);
				m_btnWorkShop.CounterLbl.effectStyle		= UILabel.Effect.Outline;
				m_btnWorkShop.CounterLbl.effectColor		= m_tabOutlineColour;
				
				m_btnWorkShop.CounterLbl.transform.localScale = new Vector3(30, 30, 1);
			}
			else
			{
				m_btnWorkShop.CounterLbl.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Creates one tab button per category and one grid item per building name, and files each item
	/// under its category id.
	/// </summary>
	protected override void CreateTabPanelContent(GameObject tabPanelItemPrefab, GameObject tabButtonPrefab)
	{
		foreach(BuildingPanelContentCategories category in m_buildingCateogries)
		{
			GameObject tabButtonObj 					= Instantiate(tabButtonPrefab) as GameObject;
			UITabButton tabButton						= tabButtonObj.GetComponent<UITabButton>();
			tabButton.TabId								= category.m_categoryId;
			tabButton.IconName							= category.m_categoryIcon;
			m_tabPanel.AddTab(tabButton);
			
			foreach(string buildingName in category.m_buildings)
			{
				GameObject buildingButtonObj 			= CreateItem(tabPanelItemPrefab, App.Instance.GameDB.GetBuildingDescription(buildingName));
				
				m_tabPanel.AddItem(category.m_categoryId, buildingButtonObj);
			}
		}
	}
	
	private GameObject CreateItem(GameObject tabPanelItemPrefab, BuildingDescription itemData)
	{
		// The instance starts inactive; GridPage.AddItem activates it when it is placed on a page.
		GameObject output								= Instantiate(tabPanelItemPrefab) as GameObject;
		output.SetActive(false);

		GridItem item 									= output.GetComponent<GridItem>();
		// UpdateItem and later lookups find the building description through this stored name.
		item.m_itemName									= itemData.name;
		
		UpdateItem(output);
		return output;
	}
	
	protected override void UpdateItem(GameObject item)
	{
		GridItem gridItem 							= item.GetComponent<GridItem>();
		BuildingDescription desc 					= App.Instance.GameDB.GetBuildingDescription(gridItem.m_itemName);
		BuildingItemController itemController 		= item.GetComponent<BuildingItemController>();
		
		string blueprintKey 						= App.Instance.GameDB.QueryBlueprintForBuilding(desc.name);
		// When the building needs no blueprint, a new InventoryBlueprint is used instead of null,
		// so availableBlueprint is null only when a required blueprint has not been consumed.
		InventoryBlueprint availableBlueprint 		= blueprintKey == string.Empty ? new InventoryBlueprint() : App.Instance.PlayerInventory.GetConsumedBlueprint(blueprintKey);
		
		bool showBlueprint							= (blueprintKey != string.Empty && availableBlueprint == null);
		
		// Locked items go through Setup with showBlueprint true, which makes BlueprintAvailable
		// false; the warning block below is therefore skipped for them.
		if(!BuildingFactory.IsUnlockedToBuild(desc, true) || showBlueprint) // NEEDS BLUEPRINT
		{
			itemController.Setup(desc, true, true, availableBlueprint);
			gridItem.IsSelectable		= true;
			gridItem.ShowAsLocked 		= true;
		}
		else // NORMAL
		{
			gridItem.IsSelectable		= true;
			gridItem.ShowAsLocked 		= false;
			itemController.Setup(desc, false, false, availableBlueprint);
		}
		
		BuildingDescription data = itemController.Data;
		
		Building.BuildingFailType failType				= BuildingFactory.CheckConstructionPossible(data);
			
		// Reset before the checks, so an action disabled during an earlier update does not stay
		// disabled.
		gridItem.ActionEnabled						= true;
		
		// At most one warning is shown, chosen in this priority: maximum constructions, then fame,
		// then wood.
		bool EnableAction							= (itemController.BlueprintAvailable && failType != Building.BuildingFailType.NoProblem);
		
		if(EnableAction)
		{
			if ((failType & Building.BuildingFailType.MaxConstructionsReached) != 0)
			{
				gridItem.ActionEnabled				= false;
				itemController.ShowWarning(StringLocalisation.Localise("STRING_BUILD_MAX_CONSTRUCTIONS"));
			}
			else if ((failType & Building.BuildingFailType.NotEnoughFame) != 0)
			{
				gridItem.ActionEnabled				= false;
				
				// The fame level shown depends on the building type and on how many buildings of
				// that type already exist.
				itemController.ShowWarning(string.Format(StringLocalisation.Localise("STRING_BUILD_FAME_NEEDED"), App.Instance.GameDB.GetRequiredFameLevelToBuild(data.Type, TreeManager.Instance.BuildingGraph.GetNumBuildingsOfType(data.Type))));
			}
			else if ((failType & Building.BuildingFailType.NotEnoughWood) != 0)
			{
				int missionID					= App.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID;
				
				// A shortage of wood blocks the action only while the current quest mission id is
				// below 5; from then on the action stays enabled, and OnBuildingPurchase handles
				// the shortage with the exchange popup.
				if(missionID < 5)
				{
					gridItem.ActionEnabled		= false;

					itemController.ShowWarning(StringLocalisation.Localise("STRING_BUILD_WOOD_NEEDED"));
				}
			}
		}
		
		if(itemController.IsNew)
		{
			// ProcessData has already shown the new icon from this flag, so the item is marked new
			// this time and the flag is cleared for every later update.
			availableBlueprint.m_isNew = false;
		}
	}
	
	protected override void ShowSelectedItemInfo(GameObject selectedItem)
	{
		BuildingItemController selectedItemController				= selectedItem.GetComponent<BuildingItemController>();
		BuildingDescription selectedItemDescription					= selectedItemController.Data;
		
		
		string blueprintKey 						= App.Instance.GameDB.QueryBlueprintForBuilding(selectedItemDescription.name);
		// Unlike UpdateItem, a building that needs no blueprint leaves availableBlueprint null
		// here, but showBlueprint follows the same rule.
		InventoryBlueprint availableBlueprint 		= blueprintKey == string.Empty ? 
													  null : 
													  App.Instance.PlayerInventory.GetConsumedBlueprint(blueprintKey);
		
		bool showBlueprint							= (blueprintKey != string.Empty && availableBlueprint == null);
		
		InfoPanel.FamePoints						= selectedItemDescription.famePoints;
		// The fame badge appears only when the item's action is enabled and no blueprint is
		// missing.
		InfoPanel.EnableFameBadge 					= (selectedItem.GetComponent<GridItem>().ActionEnabled && !showBlueprint);
		
		if(showBlueprint) // NEEDS BLUEPRINT
		{
		 InfoPanel.SetPortraitId(InfoBoxContentFactory.GetPortraitSpriteName(npcPortraits.GenericBuilder));
   	     InfoPanel.SetContent(StringLocalisation.Localise("STRING_CANT_BUILD_BLUEPRINT_REQUIRED"));
		}
		else 
		{
			// Buildings whose type has a content prefab get the full info box; any other building
			// shows only its description text.
			GameObject actualContent = TreeManager.Instance.InfoBoxContentFactory.GetBuildingContent(selectedItemDescription.Type);
			 
			if(actualContent != null)
		    {
		      // Setup the generic building information first.
		      actualContent.GetComponent<InfoBoxBuilding>().SetBuildingInfoPanelContent(selectedItemDescription, InfoBoxBuilding.EContext.Construction);
		      // Setup the specific building information second if it is there to overwrite any common text
		      InfoPanel.SetContent(actualContent, selectedItemDescription.BuildingDescriptionInfo, Menu.MenuData.MenuDesc.allowInfoPanelInfoButton);
		    }
		    else
		    {
		      InfoPanel.SetContent(selectedItemDescription.BuildingDescriptionInfo);
		    }
		    
		    InfoPanel.SetPortraitId(InfoBoxContentFactory.GetPortraitSpriteName(selectedItemDescription.Type));
		}
	}
	
	protected void OnBuildingPurchase(BuildingItemController selectedItem)
	{
		BuildingDescription desc = selectedItem.Data;
		// The checks are ordered: no problem means an immediate purchase, lack of space comes
		// before builders, and builders come before resources.
		Building.BuildingFailType buildType = BuildingFactory.CheckConstructionPossible(desc, true);
		
		// Cleared first, so only the busy-builders path that opens the popup directly leaves a
		// building waiting for a hurry.
		toBeBuilt = null;
		
		if(buildType == Building.BuildingFailType.NoProblem)
		{
			PerformBuildingPurchase(desc);
		}
		else if ((buildType & Building.BuildingFailType.NoSpace) != 0) // NEEDS MORE SPACE
		{
			ShowInfoPanelMessage("STRING_BUILDERS_YARD_NOROOM");
			InfoPanel.EnableFameBadge 			= false;
		} 
		else // NOT ENOUGH RESOURCES
		{
			if ((buildType & Building.BuildingFailType.NoBuilder) != 0) // NEEDS A BUILDER
			{
				ShowInfoPanelMessage("STRING_BUILDERS_YARD_NOBUILDERS");
				InfoPanel.EnableFameBadge 		= false;
				
				Building targetBuilding 		= TreeManager.Instance.BuildingGraph.GetUnderConstructionBuildingNearestToCompletion();
				
				if(targetBuilding != null)
				{
					// The tip key depends on the yard's upgrade level; level 2, for example, gives
					// "ExtraBuilderTip3".
					string adviceKey = "ExtraBuilderTip" + (TreeManager.Instance.BuildingGraph.BuildersYard.Desc.UpgradeLevel + 1);
					// When no tip is triggered, the busy-builders popup opens at once; otherwise
					// the tip's cancel callback opens the popup later, and toBeBuilt is not set on
					// that path.
					if(TreeManager.Instance.SpendingTipsManager.TriggerTip(adviceKey, null, onSpendingTipCancelCallback, false) == false)
					{
						ConfirmPopup.ShowBuildersBusyPopup(targetBuilding,
            		                                                        OnHurryBuildingConfirm,
		                                                                    StringLocalisation.Localise("STRING_BUILDERS_BUSY_TITLE"));
		                // The camera moves onto the building being hurried, lifted by the popup's
		                // vertical offset.
		                Camera.main.GetComponent<TreeCamera>().ZoomIn(targetBuilding.UnityObject.transform.position +
		                                                              new Vector3(0.0f, ConfirmPopup.kHurryVerticalOffsetForBuilding, 0.0f));
		                                                              
		                toBeBuilt = selectedItem;
					}
	          	}
			}
			else if ((buildType & (Building.BuildingFailType.CantAfford | 
								   Building.BuildingFailType.NotEnoughWood | 
								   Building.BuildingFailType.NotEnoughStone)) != 0) // NOT ENOUGH RESOURCES
			{
				int silverNeeded;
				int woodNeeded;
				int stoneNeeded;
				// requiredGold is the amount needed to cover the silver, wood and stone
				// shortfalls, which are returned through the out parameters and shown in the
				// popup.
				int requiredGold							= App.Instance.LRPlayer.Currencies.GetRequiredGoldToBuy(desc.BuildCost, 
				                                                                                                    desc.WoodCost, 
				                                                                                                    desc.StoneCost, 
				                                                                                                    out silverNeeded,
				                                                                                                	out woodNeeded,
					                                                                                            	out stoneNeeded);
				// Declared before the call because the confirm lambda captures popup and reads it
				// only when the player confirms, after ShowGoldExchangePopup has assigned it.
				ConfirmPopup popup = null;
				popup = ConfirmPopup.ShowGoldExchangePopup(silverNeeded, 
				                                           woodNeeded, 
				                                           stoneNeeded,
				                                           requiredGold, 
				                                           ((ConfirmPopup Confirm) => 
                                                           		{
	                                                                 // The Amber balance is checked against requiredGold;
	                                                                 // if it falls short, the IAP menu opens and the
	                                                                 // exchange popup stays open.
	                                                                 if(App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, requiredGold))
	                                                                 {
																		 PerformBuildingPurchase(desc);
																		 popup.Close();
	                                                                 }
	                                                                 else
	                                                                 {
	                                                                 	MenuManager.Instance.OpenIAPMenu(TreeManager.Instance.BuildingGraph.BuildersYard.UnityObject, 
	                                                                 	                                 Currencies.ExpenditureContext.BuildingConstruction,
	                                                                 	                                 isPopup:true);
	                                                                 }
                                                           		}),
														   null);
				
			}
		}
	}
	
	/// <summary>
	/// Runs when the player dismisses the extra-builder tip, and opens the same busy-builders popup
	/// as OnBuildingPurchase, provided a building is still under construction.
	/// </summary>
	private void onSpendingTipCancelCallback()
	{
		Building targetBuilding 		= TreeManager.Instance.BuildingGraph.GetUnderConstructionBuildingNearestToCompletion();
				
		if(targetBuilding != null)
		{
			ConfirmPopup.ShowBuildersBusyPopup(targetBuilding,
            		                                                        OnHurryBuildingConfirm,
		                                                                    StringLocalisation.Localise("STRING_BUILDERS_BUSY_TITLE"));
		    Camera.main.GetComponent<TreeCamera>().ZoomIn(targetBuilding.UnityObject.transform.position +
		                                                              new Vector3(0.0f, ConfirmPopup.kHurryVerticalOffsetForBuilding, 0.0f));
		}
	}
	
	private void PerformBuildingPurchase(BuildingDescription desc)
	{
		// Mixed payment stays authorised from here until OnBuildingPlaced runs, whether the
		// placement is completed or cancelled.
		BuildingGraph.OnBuildingPlaced += OnBuildingPlaced;
		App.Instance.LRPlayer.Currencies.AutorizeMixedPayment = true;
					
		CmdPurchaseBuilding cmd 						= new CmdPurchaseBuilding();
		cmd.BuildingDesc 								= desc;
		cmd.Execute();
	}
	
	private void OnBuildingPlaced(bool cancelled)
	{
		// Unsubscribes itself, so each PerformBuildingPurchase call is matched by exactly one
		// reset.
		BuildingGraph.OnBuildingPlaced -= OnBuildingPlaced;
		App.Instance.LRPlayer.Currencies.AutorizeMixedPayment = false;
	}
	
	public void OnHurryBuildingConfirm(ConfirmPopup confirmPopup)
	{
		float remainingTime			= confirmPopup.buildersBusyContentInstance.HurryBuilding.GetBuildingWorkRemainingTime();
		// The building's remaining work time, in minutes, is converted into the Amber price of
		// finishing it now.
		int amberNeeded				= App.Instance.GameDB.ConvertMinutesToAmber(remainingTime);
		
		if(App.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, amberNeeded))
		{
			CmdHurryBuilding cmd 		= new CmdHurryBuilding();
			cmd.Building 				= confirmPopup.buildersBusyContentInstance.HurryBuilding;
			cmd.Execute();
					
			ConfirmPopup.ActivePopup.Close();
			
			MenuManager.Instance.UnFreeze();
			
			// The waiting purchase is retried through OnBuildingPurchase, which checks
			// construction again now that a builder may be free.
			if(toBeBuilt != null)
			{
				OnBuildingPurchase(toBeBuilt);
				toBeBuilt							= null;
			}
		}
		else
		{
			MenuManager.Instance.OpenIAPMenu(confirmPopup.buildersBusyContentInstance.HurryBuilding.UnityObject,
                                            	 		  Currencies.ExpenditureContext.TimeSkipBuilding,
                                            			  isPopup:true);
		}
	}
	
	/// <summary>
	/// Returns the name of the first listed item with the given building type, or an empty string
	/// when there is none.
	/// </summary>
	private string BuildingNameFromType(Building.eBuildingType type)
	{
		List<GameObject> items		= m_tabPanel.ListAllItems();
		
		foreach(GameObject item in items)
		{
			BuildingItemController cont = item.GetComponent<BuildingItemController>();
			
			if(cont.Data.Type == type)
			{
				return cont.Data.name;
			}
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Matches only hero or player houses tied to the given hero; returns an empty string when
	/// nothing matches.
	/// </summary>
	private string HeroHouseName(string hero)
	{
		List<GameObject> items		= m_tabPanel.ListAllItems();
		
		foreach(GameObject item in items)
		{
			BuildingItemController cont = item.GetComponent<BuildingItemController>();
			
			if(cont.Data.TiedHero == hero)
			{
				if(cont.Data.Type == Building.eBuildingType.eHeroHouse || cont.Data.Type == Building.eBuildingType.ePlayerHouse)
				{
					return cont.Data.name;
				}
			}
		}
		
		return string.Empty;
	}
}
