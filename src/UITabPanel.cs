/*
 * A MonoBehaviour that ties a UITabs strip to a dictionary of UITabPage objects keyed by tab id,
 * all sharing one grid page container and draggable panel. Items are added by tab id, and an
 * unknown id creates its page; the first page added becomes current and enabled. Selecting a tab
 * runs SwitchTab, which disables the old page, enables the new one, applies its scroll direction
 * and refreshes the arrows. Each frame Update forwards to the current page, whose page-change
 * event refreshes the arrows. Item selection arrives through the static GridItem.OnItemSelected
 * and is re-raised through this class's static OnItemSelected with at most one item selected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UITabPanel : MonoBehaviour 
{
		/// <summary>
		/// When true, changing tab or grid page selects that page's first item. When false,
		/// changing tab unselects the current item.
		/// </summary>
		public bool AutoSelectFirstPageItem
		{
				get;
				set;
		}
		
		[SerializeField]
		private UITabs m_tabs;
	
		[SerializeField]
		private GameObject m_gridPagePrefab;

		[SerializeField]
		private int m_maxGridPageItems;
	
		[SerializeField]
		private Transform m_gridPageContainer;

		[SerializeField]
		private UIDraggablePanel m_draggablePanel;
	
		[SerializeField]
		private GameObject m_tabPageDotPrefab;
	
		[SerializeField]
		private Transform m_tabPageDotsContainer;

		[SerializeField]
		private GameObject m_leftArrow;
	
		[SerializeField]
		private GameObject m_rightArrow;
	
	/// <summary>
	/// Keys are also written to GridItem.Category by AddItem, which is how SelectItem(GridItem)
	/// finds an item's tab.
	/// </summary>
	private Dictionary<string, UITabPage> m_tabPages = new Dictionary<string, UITabPage>();
	
	private UITabPage m_currentTabPage;
	
	private GridItem m_currentSelectedItem;
		public string CurrentTabId
		{
				get { return m_tabs.SelectedTabId; }
		}
	
		public UIDraggablePanel DragPanel {
				get{return m_draggablePanel;}
		}
	
		public GameObject SelectedItem 
		{
				get{return (m_currentSelectedItem != null)?m_currentSelectedItem.gameObject:null;}
		}
		
		public UITabPage SelectedPage 
		{
			get{return m_currentTabPage;}
		}
	
		public bool EnableCenterOnChild
		{
			get{return m_draggablePanel.GetComponent<UICenterOnChild>().enabled;}
			set{m_draggablePanel.GetComponent<UICenterOnChild>().enabled = value;}
		}
		
	Vector3 m_gridPageContainerDefaultPosition;
	
	Vector3 m_defaultScrollDirection;
	
	public bool EnableDrag
		{
			get{return m_draggablePanel.enabled;}
			set{m_draggablePanel.enabled = value;}
		}
	
	/// <summary>
	/// Both events are static, so every panel instance raises them to the same listeners.
	/// </summary>
	public static Action<GameObject> OnItemSelected;
		
		public static Action<string> OnTabPageChanged;
		
	private void Awake()
		{
			m_tabs.OnTabSelected += OnTabSelected;
			// The panel's scale at startup is the scroll direction used by AddPage(tabId).
			m_defaultScrollDirection = m_draggablePanel.scale;
		}
	
		private void Start()
		{
			// Remembered for ResetGridPageContainerPositionToDefault.
			m_gridPageContainerDefaultPosition = m_gridPageContainer.localPosition;
		}
	
	public void AddTab(UITabButton button)
	{
			
		m_tabs.AddTab(button);	
	}
	
	public UITabPage AddPage(string tabId)
		{
			return AddPage(tabId,m_gridPagePrefab,m_maxGridPageItems, m_defaultScrollDirection);
		}
	
		/// <summary>
		/// Only the first page added is created enabled; later pages start with their grid pages
		/// inactive. Dictionary.Add throws on a duplicate tabId.
		/// </summary>
		public UITabPage AddPage(string tabId, GameObject gridPrefab, int maxItemPerPage, Vector3 scrollDirection)
	{
		UITabPage newTabPage = new UITabPage(gridPrefab, 
		                                      maxItemPerPage,
				                              m_gridPageContainer, 
				                              m_tabPageDotPrefab, 
				                              m_tabPageDotsContainer,
				                              m_tabPages.Count == 0,
				                              scrollDirection);
		
		
		
		newTabPage.OnCurrentGridPageChanged += OnCurrentGridPageChanged;
		
		m_tabPages.Add(tabId, newTabPage);
		
		// Set active the first tab page
		if(m_currentTabPage == null)
		{
			m_currentTabPage = newTabPage;
			m_draggablePanel.scale = m_currentTabPage.ScrollDirection;
			m_currentTabPage.Enable(true);
		}
		
		return newTabPage;
	}
	
	public List<T> GetItemsList<T>(string tabId) where T: GridItem
		{
			List<T> itemsList = new List<T>();
			
			// An unknown tab gives an empty list. Items without a T component add null entries.
			if(m_tabPages.ContainsKey(tabId))
			{
				foreach(GameObject item in m_tabPages[tabId].Items)
				{
					itemsList.Add(item.GetComponent<T>());
				}	
			}
			
			return itemsList;
		}
	
	#region Management Methods
	
	public void AddItem(string tabId, GameObject item)
	{
		// Category is set before the item is placed, so every item stored here carries its tab id.
		item.GetComponent<GridItem>().Category = tabId;
			
		if(!m_tabPages.ContainsKey(tabId))
		{
			// Needs creation of a new tab page
			UITabPage newPage =	AddPage(tabId);
			
			// Add item to the page
			newPage.AddItem(item);
		}
		else 
		{
			m_tabPages[tabId].AddItem(item);
					
            //If the tab page is active we need to re-position the arrows there is a possible new page item
			if(m_tabPages[tabId]== m_currentTabPage && m_currentTabPage.PageCount > 1 && m_rightArrow != null)
				m_rightArrow.SetActive(true);
		}
	}
	
	public UITabPage GetTabPage (string tabId)
	{
		// Throws KeyNotFoundException for an unknown id.
		return m_tabPages[tabId];
	}
	
	public void RemoveItem(GameObject item)
	{
		foreach(UITabPage page in m_tabPages.Values)
		{
			if(page.ContainsItem(item))
			{
				page.RemoveItem(item);
			}
		}
	}
	
	
	
	public void RemoveItemFromPage(GameObject item, string pageId)
		{
			if(m_tabPages.ContainsKey(pageId))
			{
				UITabPage tabPage = m_tabPages[pageId];
			
				if(tabPage.ContainsItem(item))
				{
					tabPage.RemoveItem(item);
				}
			}
		}
	
		public void UnselectCurrentItem()
		{
			if(m_currentSelectedItem != null)
			{
				m_currentSelectedItem.Unselect();
			}			
		
			m_currentSelectedItem = null;
		}
	
		public GridItem FindItemByName(string itemName)
		{
			// Tabs are searched in dictionary order, and the first name match wins.
			GameObject obj = ListAllItems().Find(delegate(GameObject x) {return x.GetComponent<GridItem>().m_itemName == itemName;});
		
			if(obj == null)
				return null;
		
			return obj.GetComponent<GridItem>();
		}
		
		public void GotoTab(string tabId)
		{
			m_tabs.SelectTab(tabId);
		}
	
		public void ResetGridPageContainerPositionToDefault()
		{
			m_gridPageContainer.localPosition = m_gridPageContainerDefaultPosition;
		}
	
		public int GetTabsCount()
		{
			return m_tabPages.Count;
		}
	
		public void ClearAllTabs()
		{
		    
		    // Keys are copied first because ClearTab removes entries, and removing while
		    // enumerating the dictionary would throw.
		    var keys = new string[m_tabPages.Count];
			m_tabPages.Keys.CopyTo(keys,0);
			
			foreach(string key in keys)
			{
				this.ClearTab(key);
			}
			
			m_tabs.Clear();
			
			m_currentTabPage = null;
			m_currentSelectedItem = null;
		}
	
		public void ClearTab(string tabId)
		{
			if(m_tabPages.ContainsKey(tabId))
			{
				// Destroys the tab's page objects but leaves m_currentTabPage unchanged.
				m_tabPages[tabId].Clear();
				m_tabPages.Remove(tabId);
				m_draggablePanel.GetComponent<UIGrid>().Reposition();
				m_draggablePanel.ResetPosition();
			}
		}	
	
	public void ResetToDefault()
		{
			// UITabs.ResetToDefault changes the buttons without raising OnTabSelected, so
			// SwitchTab is called here directly.
			m_tabs.ResetToDefault();
			
			m_draggablePanel.ResetPosition();
		
			SwitchTab(m_tabs.FirstTabId);
		}
		
		public UITabButton GetTabButton(string tabId)
		{
			return m_tabs.GetButton(tabId);
		}
	
		
	
		/// <summary>
		/// Activates all of the Grid Pages attached to the currently displayed TabPage
		/// </summary>
		/// <param name="activate"></param>
		public void ActivateTabPage(bool activate)
		{
			if(m_currentTabPage != null)
			{
				m_currentTabPage.ActivatePages(activate);
			}
		}
		
		public void SetScrollDirection(Vector3 direction)
		{
				m_draggablePanel.scale = direction;
		}
		
	public List<GameObject> ListAllItems()
	{
		List<GameObject> container = new List<GameObject>();
		
		foreach(UITabPage page in m_tabPages.Values)
		{
			container.AddRange(page.Items);
		}
		return container;
	}
	
	/// <summary>
	/// Selects the first item of the current tab page
	/// </summary>
	public void SelectFirstItem()
		{
			if(m_currentTabPage != null)
			{
				m_currentTabPage.SelectFirstItem();
			}
		}
		
		/// <summary>
		/// Selects the item with the given name: item.m_itemName == itemName
		/// </summary>
		/// <param name="itemName">Value compared against GridItem.m_itemName</param>
		public void SelectItem(string itemName)
		{
			foreach(UITabPage page in m_tabPages.Values)
			{
				foreach(GameObject it in page.Items)
				{
						if( it.GetComponent<GridItem>().m_itemName == itemName)
						{
							SelectItem(it.GetComponent<GridItem>());
							// This break leaves only the inner loop. If several tabs hold the same
							// name, each is selected in turn and the last one stays selected.
							break;
						}
				}
			}
		}
		
		/// <summary>
		/// Selects the given item, switching to its tab if needed
		/// </summary>
		/// <param name="item">Item to select</param>
		public void SelectItem(GridItem item)
		{
			// Throws if the item's Category is not a registered tab.
			if(m_currentTabPage != m_tabPages[item.Category])
			{
				// SelectTab raises OnTabSelected, which already calls SwitchTab, only when the
				// strip shows a different tab. The direct SwitchTab call also runs when the strip
				// already shows that tab.
				m_tabs.SelectTab(item.Category);
			    SwitchTab(item.Category);
			}
			
			m_currentTabPage.SelectItem(item);
		}
		
		#endregion
		
		#region MonoBehaviour
			
		void OnEnable()
		{
			// The subscription follows the enabled state; OnDestroy removes it as well.
			GridItem.OnItemSelected += OnTabPanelItemSelected;
		}
		
		void OnDisable()
		{
			GridItem.OnItemSelected -= OnTabPanelItemSelected;
		}
	
		private void OnDestroy()
		{
			GridItem.OnItemSelected -= OnTabPanelItemSelected;
			m_tabPages.Clear();
			
			m_currentTabPage = null;
			m_currentSelectedItem = null;
		}
		
		void Update ()
		{
			if(m_currentTabPage != null)
				m_currentTabPage.Update();
		}
		
		#endregion
		
		#region Menu Event Handlers
		
		private void OnTabSelected(string tabId)
		{
			// The switch comes first, so m_currentTabPage is the new tab before its first item is
			// selected.
			SwitchTab(tabId);
			
			if(AutoSelectFirstPageItem)
			{
				m_currentTabPage.SelectFirstItem();
			}
			else if(SelectedItem != null)
			{
				m_currentSelectedItem.Unselect();
				m_currentSelectedItem = null;
			}
		
			if(OnTabPageChanged != null)
				OnTabPageChanged(tabId);
		}
		
		#endregion
		
		#region Item Event Handlers
		
		private void OnTabPanelItemSelected(GridItem gridItem)
		{
			// Re-selecting the same item does nothing. Otherwise the previous item is unselected,
			// so at most one item across all tabs is selected.
			if(m_currentSelectedItem != gridItem)
			{
				if(m_currentSelectedItem != null)
				{
					m_currentSelectedItem.Unselect();
				}
				
				m_currentSelectedItem = gridItem;	
						
				if(OnItemSelected != null)
					OnItemSelected(m_currentSelectedItem.gameObject);
			}
		}
		
		private void OnCurrentGridPageChanged(UITabPage tabPage)
		{
			// Raised from UITabPage.Update whenever the centered grid page changes.
			UpdateArrowsStatus();
		
			if (AutoSelectFirstPageItem)
			{
				tabPage.SelectFirstItem(); 
			}
		}
		
		#endregion
		
		#region Private Methods
	
	/// <summary>
	/// Requires a current tab page and a registered tabId. A null id is ignored.
	/// </summary>
	public void SwitchTab(string tabId)
	{
		if(tabId == null)
			return;
		
		// The old page is disabled first, which hides its pages and dots before the new tab is
		// shown.
		m_currentTabPage.Enable(false);
		
		m_currentTabPage = m_tabPages[tabId];
		m_currentTabPage.Enable(true);
		
		m_draggablePanel.scale = m_currentTabPage.ScrollDirection;
		m_draggablePanel.ResetPosition();
		
		m_draggablePanel.GetComponent<UIGrid>().Reposition();
		
		UpdateArrowsStatus();
	}
	
		public void ShowArrows(bool show)
		{
			if(show)
				UpdateArrowsStatus();
			
			else
			{
				if(m_rightArrow != null)
					m_rightArrow.SetActive(false);
		        
				if(m_leftArrow != null)
					m_leftArrow.SetActive(false);
			}
		}
		
		public void DisplayTabs(bool v)
		{
			m_tabs.gameObject.SetActive(v);
		}
		
		/// <summary>
		/// With 3 pages and the first one current, the right arrow shows and the left hides. With a
		/// single page, both are hidden.
		/// </summary>
		private void UpdateArrowsStatus()
		{
			if(m_rightArrow != null)
				m_rightArrow.SetActive(m_currentTabPage.PageCount > 1 && !m_currentTabPage.IsLastGridPageActive);		
			
			if(m_leftArrow != null)
				m_leftArrow.SetActive(m_currentTabPage.PageCount > 1 && !m_currentTabPage.IsFirstGridPageActive);
		}
		
		private void GoToPreviousPage()
		{
			// Moves out of range are ignored by UITabPage.GoToPage(int).
			m_currentTabPage.GoToPreviousPage();
		}
		
		private void GoToNextPage()
		{
			m_currentTabPage.GoToNextPage();						
		}
		
		public void GoToPage(int pageIndex, bool snapToPosition)
		{
			m_currentTabPage.GoToPage(pageIndex, snapToPosition);
		}
		
		#endregion
}
