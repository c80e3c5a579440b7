/*
 * Forces selection of the trader item at a given index, sets its price and highlights it until the
 * player buys it. OnMenuOpen hooks the trader menu's created-content callback, which stores the
 * grid and turns off dragging. The displayed callback picks the item and subscribes to buy events.
 * OnUpdate reselects the item whenever it becomes unselected.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialActionSelectTraderItem: TutorialAction
	{	
		private int m_itemIndex;				// Trader item index to focus
		private UITabPanel m_gridPanel;			// Trader UI grid
		private GridItem m_gridItem;			// Trader item select
		private PanelMenu m_panelMenu;
		private TraderPanelContent m_panelContent;

		public TutorialActionSelectTraderItem(int itemIndex)
		{
			m_itemIndex = itemIndex;
		}
		
		public override void OnStart()
		{
			base.OnStart();
		}
		
		public override void OnUpdate()
		{
			base.OnUpdate();

			if(m_gridPanel != null && m_gridItem != null && !m_gridItem.IsSelected)
			{
				m_gridItem.SelectItem();
			}
		}
		
		public override void OnMenuOpen (EntityMenu menu)
		{
			base.OnMenuOpen(menu);
			if(menu.m_menuId == MenuManager.eMenus.eTraderMenu)
			{
				m_panelMenu = menu as PanelMenu;
				m_panelMenu.onPanelContentCreated = OnGridPanelContentCreated;
			}
		}
		
		private void OnGridPanelContentCreated(PanelContent panelContent) 
		{
			m_panelMenu.onPanelContentCreated = null;
			m_panelContent = panelContent as TraderPanelContent;
			panelContent.onPanelContentDisplayed = OnPanelContentDisplayed;
			m_gridPanel = panelContent.GetComponent<UITabPanel>();
			m_gridPanel.EnableDrag = false;
		} 
		
		private void OnPanelContentDisplayed(PanelContent panelContent) 
		{
			// m_itemIndex indexes ListAllItems directly, so it must be within that list's range;
			// with index 2, the third listed item is targeted.
			m_gridItem = m_gridPanel.ListAllItems()[m_itemIndex].GetComponent<GridItem>();
			m_gridItem.GetComponent<TraderGridItem>().SetPrice(0,1);
			TraderGridItem.OnActionButtonEvent+= OnBuyEvent;
			panelContent.onPanelContentDisplayed = null;
			MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(m_gridItem.gameObject, Vector3.zero, new Vector3(0,130,0),  new Vector3(0,0,180)).transform.parent = null;
		}
		
		
		private void OnBuyEvent(TraderGridItem gridItem)
		{
			TraderGridItem.OnActionButtonEvent-= OnBuyEvent;
			if(gridItem == m_gridItem)
			{
				MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();

				//Destroy Menu
				m_panelMenu = null;
				
				// Destroy Components
				m_gridPanel = null;
				m_gridItem = null;
				// The fields that OnUpdate checks are nulled first, so it stops reselecting; the
				// content is then hidden before its reference is cleared.
				m_panelContent.Hide();
				m_panelContent = null; 

				CompleteAction();
			}
		}
		
	}
}
