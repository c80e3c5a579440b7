/*
 * Turns the equipment view into a stackable grid entry. It keeps a list of inventory items that
 * share one entry, shows their count, and marks new, upgrade and above-level items. Data is the
 * first stacked item, and Setup adds that first item. EquipItem raises a static event that the
 * equip panel handles.
 */
using UnityEngine;
using System.Collections.Generic;

public class StorehouseItemController : EquipmentItemController
{
    public delegate void StorehouseItemDelegate(StorehouseItemController item);
    public static event StorehouseItemDelegate OnEquipStorehouseItemEvent;
    public UISprite newOverlay = null;
    public UISprite upArrow = null;
    public UISprite redOverlay = null;
    public UILabel counterLabel = null;

    private List<InventoryItem> mData = new List<InventoryItem>();
    public InventoryItem Data
    {
        // Throws on an empty stack, which is why OnHide and OnDisplay check ItemCount first.
        get { return mData[0]; }
    }
    public int ItemCount { get { return mData.Count; } }

    public bool ContainsItem(InventoryItem item)
    {
        // Matches by item id, not by reference, so any copy of the same item counts.
        return mData.Find(x => x.m_itemData.id == item.m_itemData.id) != null;
    }

    /// <summary>
    /// Shows the counter on every add, even at a count of one; only RemoveStackItem hides it again.
    /// </summary>
    public void AddStackItem(InventoryItem item)
    {
        mData.Add(item);
        
        if (!counterLabel.gameObject.activeSelf)
        {
            counterLabel.gameObject.SetActive(true);
        }

        // The new flag is consumed: the overlay is shown and the item is marked as seen.
        if (item.m_isNew)
        {
            newOverlay.gameObject.SetActive(item.m_isNew);
            item.m_isNew = false;
        }
        counterLabel.text = ItemCount.ToString();
    }

    public void RemoveStackItem(InventoryItem item)
    {
        mData.Remove(item);
        counterLabel.text = ItemCount.ToString();
        // Hides the count at one item or fewer; for example, removing one of 3 copies shows 2.
        counterLabel.gameObject.SetActive(ItemCount > 1);
    }

    /// <summary>
    /// The up arrow shows when IsScoreBetter ranks the item above the equipment in the slot for its
    /// type. An item above the character's level gets the red overlay and a disabled action, and
    /// the red overlay also suppresses the category glow.
    /// </summary>
    public void Refresh(InventoryItem data, Character character)
    {
        Setup(data.m_itemData);

        newOverlay.gameObject.SetActive(data.m_isNew);
        data.m_isNew = false;
        upArrow.gameObject.SetActive(false);
        if (counterLabel != null)
        {
            // default items show up as an infinity symbol
            if (data.m_itemData.equipmentItemCategory == EEquipmentItemCategory.Default)
            {
                counterLabel.gameObject.SetActive(true);
                counterLabel.text = "[infinity]";
            }
            else
            {
                counterLabel.text = ItemCount.ToString();
            }
        }
        if (character != null)
        {
            EquipmentItem equipmentItem = character.CharacterData.IsPrimaryEquipment(data.m_itemData.type) ? character.CharacterData.GetPrimaryEquipment() : character.CharacterData.GetSecondaryEquipment();
            upArrow.gameObject.SetActive(EquipmentItem.IsScoreBetter(character, equipmentItem, data.m_itemData));
            if (data.m_itemData.levelRequirement > character.CharacterData.Level)
            {
                redOverlay.gameObject.SetActive(true);
                mActionEnable = false;
            }
            else
            {
                redOverlay.gameObject.SetActive(false);
                mActionEnable = true;
            }
        }
        else
        {
            redOverlay.gameObject.SetActive(false);
        }

        //dont colour our item if it is red
        if (redOverlay.gameObject.activeSelf)
        {
            m_itemGlowGO.SetActive(false);
        }
        else
        {
            SetItemColor();
        }
    }

    public void Setup(InventoryItem data, Character character)
    {
        // Appends rather than replaces, so calling Setup again on the same controller grows the
        // stack.
        mData.Add(data);
        Refresh(data, character);
    }

    public void OnHide()
    {
        if (ItemCount == 0 || Data == null)
        {
            return;
        }
        newOverlay.gameObject.SetActive(Data.m_isNew);
    }

    public void OnDisplay()
    {
        if (ItemCount == 0 || Data == null)
        {
            return;
        }
        Data.m_isNew = false;
    }

    public void EquipItem()
    {
        // Does nothing when no handler is subscribed.
        if (OnEquipStorehouseItemEvent != null)
        {
            OnEquipStorehouseItemEvent(this);
        }
    }
}
