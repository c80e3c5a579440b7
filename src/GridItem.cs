/*
 * Represents a selectable cell in a grid page. It tracks whether the cell is selected, shows
 * either the action button or the disabled action button according to ActionEnabled, and reports
 * selection changes through static callbacks. Items marked ShowAsLocked keep their buttons
 * unchanged unless AlwaysShowActionButton is set.
 */
using System;
using UnityEngine;

public class GridItem : MonoBehaviour
{
	/// <summary>
	/// Static, so one handler receives selections from every grid item.
	/// </summary>
	public static Action<GridItem> OnItemSelected;
	public static Action<GridItem> OnItemUnselected;
	
	[SerializeField]
	protected GameObject	actionBtn;

	[SerializeField]
	protected GameObject	disabledActionBtn;
	
	public UISlicedSprite	selectedSprite;
	
	protected bool			mIsSelected = false;
	
	protected bool			mIsSelectable = true;
	
	protected bool			mAlwaysShowActionButton = false;

	protected bool			mShowAsLocked = false;
	
	public bool				m_isInGrid 					= true;
	public string			m_itemName;
	
	protected bool			mActionEnable				= true;
	
	
    public GameObject ActionButton
	{
		get
		{
			return actionBtn;
		}
		set
		{
			actionBtn = value;
		}
	}
	
	public GameObject DisabledActionButton
	{
		get
		{
			return disabledActionBtn;
		}
		set
		{
			disabledActionBtn = value;
		}
	}
	
	public bool IsSelected
	{
		get
		{
			return mIsSelected;
		}
	}
	
	public bool AlwaysShowActionButton
	{
		get
		{
			return mAlwaysShowActionButton;
		}
		set
		{
			mAlwaysShowActionButton = value;
		}
	}

	public bool ShowAsLocked
	{
		get { return mShowAsLocked; }
		set { mShowAsLocked = value; }
	}
	
	public bool IsSelectable
	{
		get
		{
			return mIsSelectable;
		}
		set
		{
			mIsSelectable = value;
		}
	}
	
	public string Category
	{
		get;
		set;
	}
	
	public bool ActionEnabled
	{
		get
		{
			return mActionEnable;
		}
		// The buttons refresh immediately only while they are visible, that is, while the item is
		// selected or always shows its action button.
		set
		{
			mActionEnable = value;
			
			if(mIsSelected || AlwaysShowActionButton)
			{
				SwichActionButtons(mActionEnable);
			}
		}
	}
	
	void Awake()
	{
		if(actionBtn != null)
		{
			NGUITools.SetActive(actionBtn, false);
		}
	}
	
	public virtual void SelectItem()
	{
		// Items that cannot be selected ignore the call, so no callback fires for them.
		if (IsSelectable == false) return;
		
		mIsSelected = true;
		
		if(selectedSprite != null)
		{
			NGUITools.SetActive(selectedSprite.gameObject, mIsSelected);
		}
		
		SwichActionButtons(mActionEnable);
		
		if(OnItemSelected != null)
		{
			OnItemSelected(this);
		}
	}
	
	public void Unselect()
	{
		mIsSelected = false;
        
		if(selectedSprite != null)
		{
			NGUITools.SetActive(selectedSprite.gameObject, mIsSelected);
		}
		
		// If button needs to stay
		if(mIsSelected || AlwaysShowActionButton)
		{
			SwichActionButtons(mActionEnable);
		}
		else
		{
			HideActionButtons();
		}
		
		if(OnItemUnselected != null)
		{
			OnItemUnselected(this);
		}
	}
	
	protected void HideActionButtons()
	{
		if(actionBtn != null)
		{
			if(!mShowAsLocked || AlwaysShowActionButton)
			{
				NGUITools.SetActive(actionBtn, false);
				
				if(disabledActionBtn != null)
				{
					NGUITools.SetActive(disabledActionBtn, false);
				}
			}
		}
	}
	
	protected void SwichActionButtons(bool on)
	{
		if(actionBtn != null)
		{
			// For a locked item the buttons are left as they are, unless AlwaysShowActionButton is
			// set.
			if((!mShowAsLocked || AlwaysShowActionButton))
			{
				NGUITools.SetActive(actionBtn, on);
				
				if(disabledActionBtn != null)
				{
					// The disabled button always takes the opposite state from the action button.
					NGUITools.SetActive(disabledActionBtn, !on);
				}
			}
		}
	}
}
