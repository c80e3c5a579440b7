/*
 * Steers the player to one character's item in the equipment-compare popup and completes after the
 * buy effect finishes. OnMenuOpen hooks the popup menu's created-content callback. That callback
 * stores the content and its TabPanel, then hooks the displayed callback. The displayed callback
 * finds the compare page, disables the action button of every item except the matching
 * character's, and highlights that one. Each hook clears itself on its first call, so the chain
 * runs once per menu opening.
 */
using UnityEngine;
using ObjectUtil;

/// <summary>
/// This class help to select a 
/// specific item in equipment compare trader menu
/// </summary>
namespace Tutorial
{
	public class TutorialActionSelectEquipCompareItem: TutorialAction
	{
		string 			m_characterName;
		UIPanel		 	m_uiPanel; 
		GridPage		m_gridPage;
		GridItem 		m_gridItem;
		PanelMenu 		m_panelMenu;
		EquipComparePanelContent m_panelContent;

		Transform 		m_tabPanel;
		
		public TutorialActionSelectEquipCompareItem(string characterName)
		{
			m_characterName = characterName;
		}
		
		public override void OnStart()
		{
			base.OnStart();
		}

		public override void OnMenuOpen (EntityMenu menu)
		{
			base.OnMenuOpen(menu);
			if(menu.m_menuId == MenuManager.eMenus.ePopupMenu)
			{
				m_panelMenu = menu as PanelMenu;
				m_panelMenu.onPanelContentCreated = OnGridPanelContentCreated;
			}
		}
		
		private void OnGridPanelContentCreated(PanelContent panelContent) 
		{
			m_panelMenu.onPanelContentCreated = null;
			m_panelContent = panelContent as EquipComparePanelContent;
			panelContent.onPanelContentDisplayed = OnPanelContentDisplayed;

			// Get TabPanel
			 Transform Box_store= m_panelContent.transform.FindChild("Box_store");
			// The TabPanel is taken from under Box_store here because OnPanelContentDisplayed
			// later searches it for the compare page.
			m_tabPanel = Box_store.transform.FindChild("TabPanel");
		} 
		
		private void OnPanelContentDisplayed(PanelContent panelContent) 
		{
			panelContent.onPanelContentDisplayed = null;

			// Find Specific Grid Item compare that need to be target of action
			 Transform child = m_tabPanel.FindChild("Page_TraderCompare(Clone)");
			 child = child.FindChild("Content");
			 m_gridPage = child.GetComponentInChildren<GridPage>();
			
			EquipCompareMenuItem[] gridItemList = m_gridPage.GetComponentsInChildren<EquipCompareMenuItem>();
			for (int i = 0; i < gridItemList.Length; i++) 
			{
				// Items are matched on CharId against the name given at construction; if several
				// match, the last one found is the one highlighted.
				if(gridItemList[i].m_character.CharacterData.CharId == m_characterName)
				{
					m_gridItem = gridItemList[i];
				}
				else
				{
					gridItemList[i].ActionButton.SetActive(false);
					gridItemList[i].DisabledActionButton.SetActive(true);
				}
			}
			EquipComparePanelContent.OnBuyFxCompleted += OnBuyFxCompleted;

			// The returned highlight object is detached from its parent, so it sits at the root of
			// the scene hierarchy.
			MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(m_gridItem.ActionButton.gameObject, 
			                                                                Vector3.zero, 
			                                                               new Vector3(0,80,0),  
			                                                               new Vector3(0,0,180)).transform.parent = null;
		}

		private void OnBuyFxCompleted(TraderGridItem item)
		{
			EquipComparePanelContent.OnBuyFxCompleted -= OnBuyFxCompleted;
			MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
			
			//Destroy Menu
			m_panelMenu = null;

			
			// Destroy Components
			m_gridPage = null;
			m_gridItem = null;
			m_panelContent = null;
			
			CompleteAction();
		}
	}
}
