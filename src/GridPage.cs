/*
 * Holds one page of a category's grid items and lays them out through the UIGrid base class. Items
 * join a page through AddItem or Feed, which parent and activate them. OnDisplay and OnHide pass
 * the matching message to every item, and OnDisplay can also select the first one.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridPage : UIGrid
{
  public UILabel emptyPageLbl;
  
  protected ItemsCategory mCategory;
  
  protected List<GameObject> m_items = new List<GameObject>();

  public ItemsCategory Category
  {
    get
    {
      return mCategory;
    }
    set
    {
      mCategory = value;
    }
  }

  public GridItem FirstItem
  {
    get
    {
			// Returns null for an empty page.
			return m_items.Count > 0 ? m_items[0].GetComponent<GridItem>() : null;
    }
  }

  public void SetFirstItemSelected()
  {
		if (m_items.Count > 0)
		{
			GridItem firstItem = m_items[0].GetComponent<GridItem>();
			firstItem.SelectItem();
		}
  }
  
  public void RemoveItem(GridItem item)
  {
  	// Removing an item that is not on this page does nothing; a match is destroyed immediately and
  	// the layout is queued.
  	if(m_items.Contains(item.gameObject))
  	{
	  	m_items.Remove(item.gameObject);
	  	DestroyImmediate(item.gameObject);
	  	this.QueueRepositioning = true;
	}
  }
  
  public void AddItem(GameObject go)
  {
  	go.transform.parent			= gameObject.transform;
	go.transform.localScale 	= Vector3.one;
	go.transform.localPosition	= Vector3.zero;
	go.SetActive(true);
	
	UIPanel goPanel				= go.GetComponent<UIPanel>();
	                               
	if(goPanel != null)
	{	                                
		// Destroy takes effect at the end of the frame, unlike the DestroyImmediate used when
		// items are removed.
		Destroy(goPanel);
	}
	
	m_items.Add(go);
	
  	this.QueueRepositioning 	= true;
  }
  
  public void Clear()
  {
    Clear(true);
  }
  
  public void Clear(bool destroyChildren)
  {
	foreach (GameObject go in this.m_items)
	{
		if (destroyChildren)
		{
			DestroyImmediate(go);
		}
		else
		{
			// When the children are kept, they are detached to the scene root rather than
			// destroyed.
			go.transform.parent = null;
		}
	}
  
    m_items.Clear();
    this.QueueRepositioning = true;
  }
  
  public bool Contains(GameObject item)
  {
  	return m_items.Contains(item);
  }
  
  public void Feed(List<GameObject> items)
  {
  	foreach(GameObject item in items)
    {
		item.transform.parent		= gameObject.transform;
		item.transform.localScale 	= Vector3.one;
		// Feed lays the page out at once through Reposition, whereas AddItem only queues
		// repositioning.
		item.transform.localPosition = -Vector3.forward;
		
		item.SetActive(true);
		
		UIPanel itemPanel			= item.GetComponent<UIPanel>();
		
		if(itemPanel != null)
		{                                
			Destroy(itemPanel);
		}
		
		m_items.Add(item);
    }
    
    Reposition();
  }
  
  public void OnDisplay(bool autoSelect)
  {
    bool itemSelected = false;
    
    foreach (GameObject go in m_items)
    {
      go.SendMessage("OnDisplay", SendMessageOptions.DontRequireReceiver);

      // Every item receives OnDisplay, but autoSelect selects only the first one.
      if (autoSelect && !itemSelected)
      {
        itemSelected = true;
        go.GetComponent<GridItem>().SelectItem();
      }
    }
  }
  
  public void OnHide()
  {
    foreach (GameObject go in m_items)
    {
      go.SendMessage("OnHide", SendMessageOptions.DontRequireReceiver);
    }
  }
  
  public int GetPageNumber()
  {
  	// Page numbers start at 1; a page not in its category gets 0 because IndexOf returns -1.
  	return mCategory.GetIndexOf(this) + 1;
  }
}
