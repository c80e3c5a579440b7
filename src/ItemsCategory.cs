/*
 * Keeps the grid items of one category and splits them into pages of at most mItemsPerPage items.
 * Items added before CreateCategoryPages are spread across the new pages, and items added after it
 * go onto the last page. Clear destroys the pages and forgets the items.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemsCategory
{
  protected string mCategoryId;
  
  protected List<GameObject> mCategoryElements;
  
  protected List<GridPage> mPages;

  protected GridPage mFirstPage;

  protected GridPage mLastPage;
  
  private int mItemsPerPage;
  
  public ItemsCategory(string category, int maxItemsPerPage)
  {
    mCategoryId 		= category;
    mCategoryElements 	= new List<GameObject>();
    mPages 				= new List<GridPage>();
    mItemsPerPage 		= maxItemsPerPage;
  }

  public string CategoryId
  {
    get
    {
      return mCategoryId;
    }
  }
  
  public List<GameObject> CategoryElements
  {
    get
    {
      return mCategoryElements;
    }
  }
  
  public List<GridPage> Pages
  {
    get
    {
      return mPages;
    }
  }
  
  public GridPage FirstPage
  {
    get
    {
      return mFirstPage;
    }
  }
  
  public void Clear()
  {
    foreach (GridPage page in mPages)
    {
      // Destroys the page's parent object, the instantiated prefab root that CreateCategoryPages
      // found the GridPage under.
      Object.DestroyImmediate(page.transform.parent.gameObject);
    }

    mPages.Clear();
    CategoryElements.Clear();
    mFirstPage = null;
    mLastPage = null;
  }
  
  public void AddElement(GameObject item)
  {
  	if(!mCategoryElements.Contains(item))
  	{
   		mCategoryElements.Add(item);
   		
   		// Before any pages exist, the item is only stored and gets placed when CreateCategoryPages
   		// runs.
   		if(mPages.Count > 0)
   		{
   			mPages[mPages.Count - 1].AddItem(item);
   		}
   	}
  }
  
  public void CreateCategoryPages(GameObject prefab, Transform parent)
  {
    // With 10 items, 4 per page and no existing pages, this gives ceil(2.5) = 3 pages; Mathf.Max
    // makes an empty category still get one page.
    int pageCount = Mathf.Max(1, Mathf.CeilToInt((float)mCategoryElements.Count / (float)mItemsPerPage - mPages.Count));

    int currentIndex = 0;

    
    for (int i = 0; i < pageCount; i++)
    {
      GameObject pageInstance = Object.Instantiate(prefab) as GameObject;
      
      GridPage newPage = pageInstance.GetComponentInChildren<GridPage>();
      
      pageInstance.transform.parent = parent;
	  pageInstance.transform.localScale = Vector3.one;
	  pageInstance.transform.localPosition = Vector3.zero;
	  
      newPage.Category = this;
      
      // The count is capped so the last page takes the remainder: in the example above, the third
      // page starts at index 8 and gets min(4, 2) = 2 items.
      var pageItems = mCategoryElements.GetRange(currentIndex, Mathf.Min(mItemsPerPage, mCategoryElements.Count - currentIndex));
      newPage.Feed(pageItems);
      currentIndex += mItemsPerPage;

      if (i == 0) mFirstPage = newPage;
      if (i == (pageCount - 1)) mLastPage = newPage;

      mPages.Add(newPage);
	}
  }
  
  public GridItem FindItem(string itemName)
  {
  	foreach(GameObject go in mCategoryElements)
  	{
  		if(go.GetComponent<GridItem>().m_itemName == itemName)
  		{
  			return go.GetComponent<GridItem>();
  		}
  	}
  	
  	return null;
  }
  
  public void OnDisplay(bool autoSelect)
  {
    if (mPages.Count > 0)
    {
      // Only the first page is displayed and, if requested, gets its first item selected.
      mPages[0].OnDisplay(autoSelect);
    }
  }
  
  public int GetNumberOfItems()
  {
  	return mCategoryElements.Count;
  }
  
  public bool IsLastPage(GridPage page)
  {
    return mLastPage.Equals(page);
  }
  
  public bool IsFirstPage(GridPage page)
  {
    return mFirstPage.Equals(page);
  }
  
  public int GetNumPages()
  {
    return mPages.Count;
  }
  
  public int GetIndexOf(GridPage page)
  {
    return mPages.IndexOf(page);
  }
  
  public void Reposition()
  {
    foreach(GridPage page in mPages)
    {
      	page.QueueRepositioning 	= true;
    }
  }
}
