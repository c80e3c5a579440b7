/*
 * Builds the crafting menu of a resource building such as a bakery, woodcutter or quarry.
 * FoodCraftPanelContent creates one hidden tab and fills it with one BakeryItemController row per
 * craftable item. Each row is given a resource record from GameDB that carries this building's
 * modifiers. A row greys itself out when the building cannot craft it, and when the craft button
 * is pressed it raises a static event. The panel listens to that event only while the menu is open
 * and answers it by queueing the item on the building. Selecting a row fills the shared InfoPanel
 * with food stats, a portrait and the description.
 */
using UnityEngine;
using System;
using JsonFx.Json;

// Serves as the Item entry for the inner gui scroll view
public class BakeryItemController : MonoBehaviour
{
    // Delegate & events
    public delegate void                        BakeryItemDelegate(BakeryItemController item);
    /// <summary>
    /// Static, so every row feeds the same event; FoodCraftPanelContent subscribes in OnMenuOpened
    /// and unsubscribes when the menu closes or exits.
    /// </summary>
    public static event BakeryItemDelegate      OnCraftItemEvent;

    // Other GameObjects required
    public GameObject                           m_buttonCraftOBJ;
    /// <summary>
    /// Optional: Setup checks it for null before writing to it.
    /// </summary>
    public UILabel                              m_LabelCraftDisabled;
    public GameObject                           m_CraftLabelOBJ;
    public GameObject                           m_ImageOBJ;
    public GameObject                           m_LabelTimeOBJ;
    public GameObject                           m_QuestionMarkOBJ;
    public GameObject                           m_LabelFoodValue;
    public GameObject                           m_SpriteFood;


    // Members
    private ResourcesItem                       m_Data;
    private UISlicedSprite                      m_icon;
    private UILabel                             m_LabelCraft;
    private UILabel                             m_LabelTime;
    private UILabel                             m_LabelAmont;
    private GridItem                            m_gridItem;
    /// <summary>
    /// Set by Setup; CraftingButtonEnabled uses it to keep the action off for items that cannot be
    /// crafted.
    /// </summary>
    private bool IsCraftable { get; set; }

    public ResourcesItem Data
    {
        get
        {
            return m_Data;
        }
    }

    /// <summary>
    /// Caches the components that Setup and the properties use, so those members depend on Awake
    /// having run first. Rows start as not craftable until Setup says otherwise.
    /// </summary>
    private void Awake()
    {
        m_icon = m_ImageOBJ.GetComponent<UISlicedSprite>();
        m_LabelTime = m_LabelTimeOBJ.GetComponent<UILabel>();
        m_LabelAmont = m_LabelFoodValue.GetComponent<UILabel>();
        m_gridItem = this.gameObject.GetComponent<GridItem>();
        m_LabelCraft = m_CraftLabelOBJ.GetComponent<UILabel>();

        IsCraftable = false;
    }

    /// <summary>
    /// Setup this list item
    /// </summary>
    /// <param name="data">Resources data - contains crafting times etc. for this item in the list</param>
    /// <param name="isCraftable">Label craftable canvas as such</param>
    public void Setup(ResourcesItem data, bool isCraftable)
    {
        IsCraftable = isCraftable;

        // Every row can be selected, even one that cannot be crafted, so its info can still be
        // viewed.
        m_gridItem.IsSelectable = true;

        m_Data = data;
        m_icon.spriteName = data.hiResPicture;


        // Set the correct text for cut trees or prepare food
        if (data.category == EItemCategory.Wood)
        {
            // Wood and stone rows get a resource sprite and the "cut" wording; every other
            // category keeps the sprite already on m_SpriteFood and uses "prepare".
            m_SpriteFood.GetComponent<UISlicedSprite>().spriteName = "ui_map_miss_wood";
            m_LabelCraft.text = StringLocalisation.Localise("STRING_GUI_RADIAL_CUT");
            if (m_LabelCraftDisabled != null)
                m_LabelCraftDisabled.text = StringLocalisation.Localise("STRING_GUI_RADIAL_CUT");
        }
        else if (data.category == EItemCategory.Stone)
        {
            m_SpriteFood.GetComponent<UISlicedSprite>().spriteName = "ui_map_miss_stone";
            m_LabelCraft.text = StringLocalisation.Localise("STRING_GUI_RADIAL_CUT");
            if (m_LabelCraftDisabled != null)
                m_LabelCraftDisabled.text = StringLocalisation.Localise("STRING_GUI_RADIAL_CUT");
        }
        else // assume it's food or resources or tools or whatnot
        {
            m_LabelCraft.text = StringLocalisation.Localise("STRING_GUI_RADIAL_PREPARE");
            if (m_LabelCraftDisabled != null)
                m_LabelCraftDisabled.text = StringLocalisation.Localise("STRING_GUI_RADIAL_PREPARE");
        }

        m_LabelTime.text = TimeString.GetFormatedTimeString(data.craftingTime);
        // Shows the yield with a plus sign, e.g. an amount of 5 reads "+5".
        m_LabelAmont.text = "+" + data.amount.ToString();

        // Some formatting to show how crafting time will fade off when something is not available
        if (isCraftable == false)
        {
            // Uncraftable items show as a black silhouette with grey labels and return early.
            m_icon.color = Color.black;
            m_LabelTime.color = Color.gray;
            m_LabelAmont.color = Color.gray;

            return;
        }

        // Format the text nicely
        m_icon.color = Color.white;
        m_LabelTime.color = Color.white;
        m_LabelAmont.color = Color.white;
    }

    public bool IsCraftingButtonSelected
    {
        get
        {
            return m_gridItem.IsSelected;
        }
    }

    public bool CraftingButtonEnabled
    {
        set
        {
            // Both conditions must hold, e.g. an uncraftable row stays disabled even when value is
            // true.
            m_gridItem.ActionEnabled = IsCraftable && value;
        }
    }

    /// <summary>
    /// Begins the crafting process if something is craftable
    /// </summary>
    public void CraftItem()
    {
        // With no subscriber, pressing craft does nothing.
        if (OnCraftItemEvent != null)
        {
            OnCraftItemEvent(this);
        }
    }
}

/// <summary>
/// Controls the information on the Crafting Menu and the items within
/// GUIBakeryContent | Used on the Bakery and Woodcutters and any other resource crafting menu
/// </summary>
public class FoodCraftPanelContent : CraftPanelContent
{

    #region Member fields

    [SerializeField]
    private UILabel m_panelDescription;
    [SerializeField]
    private UILabel m_windowTitle;

    private BakeryItemController m_currentlySelectedItem;
    #endregion

    #region Members

    /// <summary>
    /// The subscription is limited to the open menu, so craft clicks are only handled while the
    /// panel is showing.
    /// </summary>
    protected override void OnMenuOpened()
    {
        base.OnMenuOpened();
        BakeryItemController.OnCraftItemEvent += OnCraftItem;
    }

    protected override bool OnMenuClosed()
    {
        // Unsubscribes before the base close runs.
        BakeryItemController.OnCraftItemEvent -= OnCraftItem;
        return base.OnMenuClosed();
    }

    /// <summary>
    /// Upon closing
    /// clean up the panel
    /// </summary>

    protected override void OnMenuExit()
    {
        // Resets the tab panel to its first page so the next opening starts there. The unsubscribe
        // below does nothing if OnMenuClosed already removed the handler, because removing a
        // delegate that is not attached has no effect in C#.
        m_tabPanel.GoToPage(0, true);

		BakeryItemController.OnCraftItemEvent -= OnCraftItem;

        base.OnMenuExit();
    }

    protected override void Back()
    {
        // When TriggerTip returns true, going back is left to the callback passed to it, so
        // base.Back is not also called here.
        if( MonoSingleton<TreeManager>.Instance.SpendingTipsManager.TriggerTip( "ResourceProductionTip", DataObject, () => base.Back() ) )
        {
            return;
        }

        base.Back();
    }

    protected override bool EnableLastProducedItemCollection()
    {
        return false;
    }


    protected override void CreateTabPanelContent(GameObject tabPanelItemPrefab, GameObject tabButtonPrefab)
    {
        base.CreateTabPanelContent(tabPanelItemPrefab, tabButtonPrefab);

        // The heading and title follow the building category; any other category leaves both
        // labels as they were.
        switch (m_craftBuilding.Desc.Category)
        {
            case BuildingCategory.FoodProduction:
                m_panelDescription.text = StringLocalisation.Localise("STRING_GUI_BAKERY_CRAFTMENU_HEADING");
                m_windowTitle.text = StringLocalisation.Localise("STRING_GUI_RADIAL_PREPARE");
                break;

            case BuildingCategory.WoodProduction:
                m_panelDescription.text = StringLocalisation.Localise("STRING_GUI_WOOD_CRAFTMENU_HEADING");
                m_windowTitle.text = StringLocalisation.Localise("STRING_GUI_RADIAL_CUT");
                break;

            case BuildingCategory.StoneProduction:
                m_panelDescription.text = StringLocalisation.Localise("STRING_GUI_STONE_CRAFTMENU_HEADING");
                m_windowTitle.text = StringLocalisation.Localise("STRING_GUI_RADIAL_CUT");
                break;
        }


        // Only one tab
        GameObject tabButton = UnityEngine.Object.Instantiate(tabButtonPrefab) as GameObject;
        UITabButton tabBtnScript = tabButton.GetComponent<UITabButton>();
        tabBtnScript.TabId = m_craftBuilding.Desc.name;
        tabBtnScript.IconName = string.Empty;
        tabBtnScript.gameObject.SetActive(false);
        m_tabPanel.AddTab(tabBtnScript);

        foreach (GameItem data in m_CraftableItems)
        {
            m_tabPanel.AddItem(tabBtnScript.TabId, CreateItem(tabPanelItemPrefab, data));
        }

    }

    /// <summary>
    /// The instance starts inactive. The item id stored on its GridItem is what UpdateItem later
    /// uses to look the resource up again.
    /// </summary>
    private GameObject CreateItem(GameObject tabPanelItemPrefab, GameItem itemData)
    {
        GameObject item = UnityEngine.Object.Instantiate(tabPanelItemPrefab) as GameObject;
        item.SetActive(false);
        GridItem gridItem = item.GetComponent<GridItem>();
        gridItem.m_itemName = itemData.id;
        UpdateItem(item);

        return item;
    }


    protected override void UpdateItem(GameObject item)
    {
        BakeryItemController itemController = item.GetComponent<BakeryItemController>();
        // The resource is looked up by the row's stored id, and this building's craft modifiers
        // are applied before Setup. The row, its info view and any craft it triggers all use the
        // adjusted item.
        ResourcesItem res = MonoSingleton<App>.Instance.GameDB.QueryResource(item.GetComponent<GridItem>().m_itemName).GetClone<ResourcesItem>();
        res.ApplyBuildingCraftModifiers(m_craftBuilding.Desc);
        itemController.Setup(res, m_craftBuilding.IsItemCraftable(res));
    }

    protected override void EnableSelectedItemCraftButton(bool enable)
    {
        if (m_currentlySelectedItem != null)
        {
            // Passes enable through only while the remembered row's grid item is selected;
            // otherwise its button is forced off.
            m_currentlySelectedItem.CraftingButtonEnabled = m_currentlySelectedItem.IsCraftingButtonSelected ? enable : false;
        }
    }

    protected override void ShowSelectedItemInfo(GameObject itemGO)
    {
        BakeryItemController itemController = itemGO.GetComponent<BakeryItemController>();

        ResourcesItem res = itemController.Data;

        // One craftability check decides the greyed stats, the black portrait and which view of
        // the info panel opens.
        bool isCraftable = m_craftBuilding.IsItemCraftable(res);

        GameObject go = MonoSingleton<TreeManager>.Instance.InfoBoxContentFactory.GetFoodInfoContent();
        go.GetComponent<FoodStats>().Feed(res, !isCraftable);

        // The info button is allowed only if the menu description permits it.
        InfoPanel.SetContent(go,
            res.description,
            Menu.MenuData.MenuDesc.allowInfoPanelInfoButton);
        InfoPanel.SetPortraitId(res.hiResPicture, !isCraftable, PortraitType.Weapon);

        // Remembered so EnableSelectedItemCraftButton can switch this row's button later.
        m_currentlySelectedItem = itemController;

        if (isCraftable)
        {
            // Craftable items open on the stats view; others open on the description with the info
            // button hidden.
            InfoPanel.ShowContent();
        }
        else
        {
            InfoPanel.ShowInfo(false);
        }
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// On crafting a particular item, do the logic based on what has been selected
    /// </summary>
    /// <param name="selectedItem">Selected item.</param>
    protected void OnCraftItem(BakeryItemController selectedItem)
    {
		// The row's Data carries the building's modifiers, so that adjusted item is queued.
		GameItem data = selectedItem.Data;

		PeformCraftingFood(data.craftingCost, data);

    }

    private void PeformCraftingFood(int craftingCost, GameItem itemData)
    {
        // Queues the item on the building for crafting.
        m_craftBuilding.EnqueueItemForCrafting(itemData, false);
    }

    #endregion
}
