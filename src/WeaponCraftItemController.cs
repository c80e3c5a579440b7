/*
 * One tile in a weapon crafting grid: it shows an item's picture, craft time, cost and how many
 * the player already holds, and raises OnCraftItemEvent with that item. Awake caches components
 * and subscribes to craft completion, and OnDestroy unsubscribes. Setup fills the tile, and each
 * completion of the same item id bumps the held count.
 */
using System;
using UnityEngine;

public class WeaponCraftItemController : MonoBehaviour
{
    public static Action<EquipmentItem> OnCraftItemEvent;
    public GameObject m_ImageOBJ;
    public GameObject m_LabelCostOBJ;
    public GameObject m_LabelTimeOBJ;
    public GameObject m_QuestionMarkOBJ;
    [SerializeField]
    private UILabel m_storehouseCount;

    private EquipmentItem m_Data;
    public EquipmentItem Data
    {
        get { return m_Data; }
    }

    private UISlicedSprite m_icon;
    private UILabel m_LabelTime;
    private UILabel m_LabelCost;
    private bool IsCraftable
    {
        get;
        set;
    }
    private GridItem m_gridItem;

    protected void Awake()
    {
        m_icon = m_ImageOBJ.GetComponent<UISlicedSprite>();
        m_LabelTime = m_LabelTimeOBJ.GetComponent<UILabel>();
        m_LabelCost = m_LabelCostOBJ.GetComponent<UILabel>();
        m_gridItem = gameObject.GetComponent<GridItem>();

        CraftBuilding.NotifyCompletedItem += OnNotifyCompletedItem;

        IsCraftable = false;
    }

    protected void OnDestroy()
    {
        CraftBuilding.NotifyCompletedItem -= OnNotifyCompletedItem;
    }

    /// <summary>
    /// The held count and selectability are updated before the null check. Null data then returns
    /// early, keeping the previous m_Data and visuals. Uncraftable items get a black icon and grey
    /// labels, and their time and cost text stays as it was.
    /// </summary>
    public void Setup(EquipmentItem data, bool isCraftable)
    {
        if (data != null)
        {
            m_storehouseCount.text = App.Instance.PlayerInventory.GetItemCount(data.id).ToString();
        }
        IsCraftable = isCraftable;
        m_gridItem.IsSelectable = true;

        if (data == null)
        {
            return;
        }

        m_Data = data;
        m_icon.spriteName = data.hiResPicture;

        if (!isCraftable) //Not Craftable
        {
            m_icon.color = Color.black;
            m_LabelTime.color = Color.gray;
            m_LabelCost.color = Color.gray;
        }
        else
        {
            m_icon.color = Color.white;
            m_LabelTime.color = Color.white;
            m_LabelCost.color = Color.white;
            m_LabelTime.text = TimeString.GetFormatedTimeString(data.craftingTime);
            m_LabelCost.text = data.craftingCost.ToString();
        }
    }

    /// <summary>
    /// Counts completions from any building, matched by item id. The label's own text is
    /// incremented, so 3 becomes 4; text that is not an integer is left unchanged.
    /// </summary>
    private void OnNotifyCompletedItem(CraftBuilding building, GameItem item)
    {
        if (m_Data == null || item.id != m_Data.id)
        {
            return;
        }

        int count = 0;
        if (int.TryParse(m_storehouseCount.text, out count))
        {
            count++;
            m_storehouseCount.text = count.ToString();
        }
    }

    public bool IsCraftingButtonSelected
    {
        get { return m_gridItem.IsSelected; }
    }

    /// <summary>
    /// The action is enabled only when the tile was set up as craftable and the caller also allows
    /// it.
    /// </summary>
    public bool CraftingButtonEnabled
    {
        set { m_gridItem.ActionEnabled = IsCraftable && value; }
    }

    public void CraftItem()
    {
        if (OnCraftItemEvent != null)
        {
            OnCraftItemEvent(m_Data);
        }
    }
}
