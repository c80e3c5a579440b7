/*
 * Manages one tab's items, split across grid pages that are instantiated from a prefab under a
 * shared scrolling container, with an optional row of radio-style dots marking the centered page.
 * AddItem derives each item's page from the item count and the per-page limit, and creates pages
 * and dots on demand through AddGridPage. Update runs only while the tab is enabled and paged. It
 * reads which page the container has centered, stores it as the current page, checks its dot and
 * raises OnCurrentGridPageChanged. GoToPage either animates the container with a spring or snaps
 * it there at once. Enable shows or hides every page root and resets the current page to the
 * first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UITabPage
{
	private GameObject m_gridPagePrefab;
	
	/// <summary>
	/// Zero means no per-page limit: every item goes on page 0 and no dots are made.
	/// </summary>
	private int m_maxGridPageItems;
	
	private Transform m_gridPageContainer;
	
	private GameObject m_dotPrefab;
	
	private Transform m_dotsContainer;
	
	/// <summary>
	/// Every item of the tab in insertion order; its count decides which page AddItem uses.
	/// </summary>
	private List<GameObject> m_items = new List<GameObject>();
	
	/// <summary>
	/// Pages in order. Each GridPage sits on a child of the instantiated prefab root, so
	/// page.transform.parent is the object that is activated, destroyed and centered on.
	/// </summary>
	private List<GridPage> m_pages = new List<GridPage>();
	
	/// <summary>
	/// Root of the dots, created lazily by AddGridPage when there is a page limit; child i is the
	/// dot for page i. Null after Clear.
	/// </summary>
	private Transform m_dotsRadioButton;
	
	private bool m_enable;
		
	/// <summary>
	/// Set to the first page by AddGridPage and Enable(true), then kept in step with the centered
	/// page by Update.
	/// </summary>
	private GridPage m_currentPage;
	
	
	public Action<UITabPage> OnCurrentGridPageChanged;
	
	public List<GameObject> Items 
	{
		get{return m_items;}	
	}
		
		public Vector3 ScrollDirection { get; set;}
		
	public int PageCount
	{
		get{return m_pages.Count;}
	}
	
	public GridPage FirstPage
	{
		// FirstPage and LastPage return null with no pages, so both Is...Active properties are
		// then false.
		get{return (PageCount > 0)?m_pages[0]:null;}
	}
	
	public GridPage LastPage
	{
		get{return (PageCount > 0)?m_pages[PageCount-1]:null;}
	}
	
	public bool IsFirstGridPageActive
	{
		get{return FirstPage != null && FirstPage == m_currentPage;}
	}
	
	public bool IsLastGridPageActive
	{
		get{return LastPage != null && LastPage == m_currentPage;}
	}
	
	/// <summary>
	/// Calls AddGridPage before any item exists, so a new tab starts with one empty page as its
	/// current page.
	/// </summary>
	public UITabPage(GameObject gridPagePrefab,
		             int maxGridPageItems,
		             Transform gridPageContainer, 
		             GameObject dotPrefab,
		             Transform dotsContainer,
		             bool enable,
		             Vector3 scrollDirection)
	{
			ScrollDirection = scrollDirection;
			
			m_enable = enable;
			
			m_gridPagePrefab = gridPagePrefab;
			
			m_maxGridPageItems = maxGridPageItems;
			
			m_gridPageContainer = gridPageContainer;
		
			m_dotsContainer = dotsContainer;
			
			m_dotPrefab = dotPrefab;
		
			AddGridPage();
	}
	
	#region Management Methods
	
	public bool ContainsItem(GameObject item)
	{
		return m_items.Contains(item);
	}
		
			
	/// <summary>
	/// Pages are not rebalanced after a removal. For example, with 4 per page and 8 items, removing
	/// one from page 0 leaves a count of 7, so the next AddItem computes 7/4 = 1 and page 1 then
	/// holds 5.
	/// </summary>
	public void RemoveItem(GameObject item)
		{
			m_items.Remove(item);
		
			foreach(GridPage page in m_pages)
			{
				if(page.Contains(item))
					page.RemoveItem(item.GetComponent<GridItem>());
			}
		}
		
		/// <summary>
		/// Collects the children of every page rather than m_items, and empties each page with
		/// Clear(false) while keeping the page objects. The list is sorted by name and re-added, so
		/// AddItem refills pages from index 0 and adds pages only if more are needed.
		/// </summary>
		public void SortItems()
		{
			List<Transform> tsfs = new List<Transform>();
			
			foreach(GridPage page in m_pages)
			{
				for(int i=0;i<page.transform.childCount;++i)
					tsfs.Add(page.transform.GetChild(i));		
				
				page.Clear(false);
			}
			
			m_items.Clear();
			
			ObjectUtility.BubbleSort<Transform>(tsfs, UIGrid.SortByName);
			
			foreach(Transform tsf in tsfs)
			{
				AddItem(tsf.gameObject);
			}
		}
	
	public void ActivatePages(bool activate)
	{
		foreach(GridPage page in m_pages)
		{
			// Activating turns on every page root. Deactivating skips the current page so that the
			// visible page stays on.
			if(activate || page!= m_currentPage)
				page.transform.parent.gameObject.SetActive(activate);
		}
	}
	
	/// <summary>
	/// Hides the renders of UIGridPages can be used to lead performance by managing all TabPages this was UIGridPage can be disabled in unselected TabPages.
	/// We cannot use on UITabPanel because all GridItem.Awake are called make it very expensive on initialisation
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	
	public void Enable(bool enable)
	{
		m_enable = enable;
		
		foreach(GridPage gridPage in m_pages)
		{
			gridPage.transform.parent.gameObject.SetActive(enable);
		}
		
		if(enable)
		{
			// Set the first GridPage current
			if(m_pages.Count > 0)
			{
				m_currentPage = m_pages[0];
		
				// Recentering only applies when the tab is paged; with no limit there is a single
				// page to show.
				if(m_maxGridPageItems > 0)
				{	
					m_gridPageContainer.GetComponent<UICenterOnChild>().Recenter();
				}
			}
			
			m_gridPageContainer.GetComponent<UIDraggablePanel>().ResetPosition();
			
			if(m_dotsRadioButton != null)
			{
				// The dots show only when there is more than one page.
				m_dotsRadioButton.gameObject.SetActive(m_pages.Count > 1);
				UpdateDotStatus();
			}
				
		}
		else
		{
			if(m_dotsRadioButton != null)		
				m_dotsRadioButton.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Adds a new GameObject to the end of the current GridPage List. Recall that is GridPage is span between degerent TabPages
	/// </summary>
	public void AddItem(GameObject item)
	{
		// With a limit of 6, items 0–5 get index 0 and the seventh item (count 6) gets 6/6 = 1.
		// With no limit the index stays 0.
		int idxPage = (m_maxGridPageItems == 0) ? m_maxGridPageItems : m_items.Count/m_maxGridPageItems;
		
		if(m_maxGridPageItems > 0)
		{
			// The index can only reach the next unused page, so adding one page is enough.
			if(idxPage >= m_pages.Count)
			{
					AddGridPage();
			}
		}
		else if(m_pages.Count == 0) // No max item per page limit, only on page needed
		{
				AddGridPage();
		}
		// The item joins m_items before the page, so the next call already counts it.
		m_items.Add(item);
		
		m_pages[idxPage].AddItem(item);
	}
	
	/// <summary>
	/// Clear the items list and all GridPages
	/// </summary>
	public void Clear()
	{
		// Destroys each page's prefab root and the dots root. With m_currentPage null, the next
		// AddItem builds a fresh first page that becomes current again.
		foreach(GridPage gridPage in m_pages)
		{
			gridPage.Clear();
			GameObject.DestroyImmediate(gridPage.transform.parent.gameObject);
		}
		m_pages.Clear();
		m_items.Clear();		
		
		if(m_dotsRadioButton != null)
			GameObject.DestroyImmediate(m_dotsRadioButton.gameObject);
	
		m_dotsRadioButton = null;
		m_currentPage = null;
	}
	
	public void SelectFirstItem()
	{
		if(m_currentPage != null)
		{	
			m_currentPage.SetFirstItemSelected ();
		}
	}
	
	public void SelectItem(GridItem item)
	{
		// An item on another page starts a spring toward that page without recalculating the
		// centered page. Update picks up the new page once the container stops.
		if(!m_currentPage.Contains(item.gameObject))
		{	
			GridPage itemPage = GetItemGridPage(item);
			GoToPage(itemPage.transform.parent, false);
		}
			
		item.SelectItem();
	}
	
	public void GoToNextPage()
	{
		// An index off either end is ignored by GoToPage(int).
		GoToPage(m_pages.IndexOf(m_currentPage) + 1, false);
	}
	
	public void GoToPreviousPage()
	{
		GoToPage(m_pages.IndexOf(m_currentPage) - 1, false);
	}
	
	public void GoToPage(int pageIndex, bool snapToPostion)
	{
		if(pageIndex >= 0 && pageIndex < m_pages.Count)
		{
			// Index-based moves always recalculate the centered page once the move ends.
			GoToPage(m_pages[pageIndex].transform.parent, true, snapToPostion);
		}
	}
	
	private GridPage GetItemGridPage(GridItem item)
	{
		foreach(GridPage gridPage in m_pages)
		{
			if(gridPage.Contains(item.gameObject))
				return gridPage;
		}
		
		return null;
	}
	
	private void GoToPage(Transform tsf, bool recalculateCenteredPage)
	{
		// The spring strength is 8. When requested, the recalculation runs only when the spring
		// finishes.
		SpringPanel grid = SpringPanel.Begin(m_gridPageContainer.gameObject, GetCenterPosition(tsf), 8);
		if (recalculateCenteredPage)
		{
			grid.onFinished = RecalculateCenteredPage;
		}
	}
	
	public void GoToPage(Transform tsf, bool recalculateCenteredPage, bool snapToPosition)
	{
		// Snapping moves the container and shifts the clip range by the opposite amount. This
		// keeps the clip area in place in world space while the content moves; for example, moving
		// x from 0 to -480 raises clipRange.x by 480.
		if(snapToPosition)
		{
			UIPanel panel = m_gridPageContainer.gameObject.GetComponent<UIPanel>();
			
			Vector3 startPos = m_gridPageContainer.gameObject.transform.localPosition;
				
			Vector3 centerPosition = GetCenterPosition(tsf);
			
			m_gridPageContainer.gameObject.transform.localPosition = centerPosition;
			
			Vector3 deltaPos = centerPosition - startPos;
			
			Vector4 clipRange = panel.clipRange;
			clipRange.x -= deltaPos.x;
			clipRange.y -= deltaPos.y;
		
			panel.clipRange = clipRange;
		
			if (recalculateCenteredPage)
			{
				RecalculateCenteredPage();
			}
		}else
		{
			GoToPage(tsf, recalculateCenteredPage);
		}
	}
	
	private Vector3 GetCenterPosition(Transform tsf)
	{
		UIDraggablePanel panel = m_gridPageContainer.GetComponent<UIDraggablePanel>();
				
		// The clip-range center is found in the parent's space and converted to world space, then
		// both it and the target are brought into panel-local space.
		Vector4 clipRange = panel.panel.clipRange;
		
		Transform t = panel.panel.cachedTransform;
		Vector3 pos = t.localPosition;
		pos.x += clipRange.x;
		pos.y += clipRange.y;
		pos = t.parent.TransformPoint(pos);
		
		Vector3 worldPoint = t.InverseTransformPoint(tsf.position);
		Vector3 center = t.InverseTransformPoint(pos);

		Vector3 offset = worldPoint - center;
		// Axes the draggable panel does not scroll on are zeroed, so the container only moves
		// along the scroll direction.
		if (panel.scale.x == 0f) offset.x = 0f;
		if (panel.scale.y == 0f) offset.y = 0f;
		if (panel.scale.z == 0f) offset.z = 0f;
		return t.localPosition - offset;
	}
	
	private void RecalculateCenteredPage()
	{
		// Asks the OBROFENCenterOnChild component on the container to recompute its centered
		// object.
		m_gridPageContainer.GetComponent<OBROFENCenterOnChild>().RecalculateCenteredObject();
	}
	
	public void Update()
	{
		if(!m_enable)
			return;

		// Centering is read only when paged and not while a drag is in progress.
		if(m_maxGridPageItems > 0 && !m_gridPageContainer.GetComponent<UIDraggablePanel>().IsDragging)
		{
			GameObject centeredObject = m_gridPageContainer.GetComponent<UICenterOnChild>().centeredObject;
			
			if(centeredObject != null)
			{
				// The centered object is the prefab root, and its first child carries the
				// GridPage.
				Transform child0 = centeredObject.transform.GetChild(0);
				if(child0 != null)
				{
					GridPage nextPage = child0.GetComponent<GridPage>();
					
					if(nextPage != null && nextPage != m_currentPage)
					{
						m_currentPage = nextPage;
						UpdateDotStatus();
						
						if(OnCurrentGridPageChanged != null)
							OnCurrentGridPageChanged(this);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Instantiates and parents a page, then lays out the container with UIGrid.Reposition. For a
	/// paged tab it also adds one dot and re-spaces every dot.
	/// </summary>
	public void AddGridPage()
	{
		GameObject newPage = GameObject.Instantiate(m_gridPagePrefab) as GameObject;
		
		GridPage newGridPage = newPage.GetComponentInChildren<GridPage>();
		newPage.transform.parent = m_gridPageContainer;
		newPage.transform.localScale = Vector3.one;
		newPage.transform.localPosition = Vector3.zero;
		
		// Disable all pages until a tab page is selected
		newPage.SetActive(m_enable);
		
		m_pages.Add(newGridPage);
		
		m_gridPageContainer.GetComponent<UIGrid>().Reposition();		
		
		if(m_currentPage == null)
		{
			m_currentPage = m_pages[0];
		}
		else 
		{
			// Hide every new page but the first one
			newPage.SetActive(false);
		}
		
		if(m_maxGridPageItems > 0)
		{	
			// The dots root takes the layer of its container.
			if(m_dotsRadioButton == null)
			{
				GameObject dotsRadioButton = new GameObject("DotRadioButton");
				m_dotsRadioButton = dotsRadioButton.transform;
				m_dotsRadioButton.parent = m_dotsContainer;
				m_dotsRadioButton.gameObject.layer = m_dotsContainer.gameObject.layer ;
				m_dotsRadioButton.localPosition = Vector3.zero;
				m_dotsRadioButton.localScale = Vector3.one;
			
				// Keep the dots hidden until there is more than one page
    			dotsRadioButton.SetActive(false);
			}
			
			GameObject newDot = GameObject.Instantiate(m_dotPrefab) as GameObject;
			newDot.transform.parent = m_dotsRadioButton;
			newDot.transform.localScale = Vector3.one;
			newDot.transform.localPosition = Vector3.zero;
			
			UICheckbox dotCheckbox = newDot.GetComponent<UICheckbox>();
			// Only the first page's dot starts checked, and every dot shares one radio root.
			dotCheckbox.isChecked = (m_pages.Count == 1);
			dotCheckbox.radioButtonRoot = m_dotsRadioButton;
			
			float dotDim = dotCheckbox.GetComponent<BoxCollider>().size.x;
			
			for(int idxDot = 0; idxDot < m_dotsRadioButton.childCount; ++idxDot)
			{
				Transform dot = m_dotsRadioButton.GetChild(idxDot);
				// The dot width comes from its BoxCollider. With 3 dots of width 20, the x
				// positions are -30, -10 and 10.
				dot.localPosition = new Vector3(-m_dotsRadioButton.childCount * dotDim /2 + idxDot * dotDim ,dot.localPosition.y,dot.localPosition.z);
			}
			
			m_dotsRadioButton.gameObject.SetActive(m_enable && m_pages.Count > 1);
		}
	}
	
	private void UpdateDotStatus()
	{
	    // Requires the dots root, which exists whenever the tab is paged; the index of the current
	    // page picks the dot to check.
	    if(m_pages.Count > 1)
        {
          int idx = m_pages.IndexOf(m_currentPage);
          m_dotsRadioButton.GetChild(idx).GetComponent<UICheckbox>().isChecked = true;
        }   
	}
		#endregion
}
