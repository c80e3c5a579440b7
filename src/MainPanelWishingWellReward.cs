/*
 * Shows the item a wishing well holds as a pending wish reward: portrait, name, main stat, first
 * secondary stat, level requirement and a frame coloured by category, with weapon details pushed
 * into the shared info panel. The player can send the item to the storehouse, or open the villager
 * select menu as a secondary popup to equip it. When that popup raises its static equip event, the
 * well's pending item is cleared and a flag is set. The next time this panel opens, it leaves and
 * reselects the well instead of drawing the item. The event is subscribed on load and removed on
 * exit, and exit also resets the flag and hides the info panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainPanelWishingWellReward : PanelContent
{

    [SerializeField]
    private UISlicedSprite m_rewardIcon;

    [SerializeField]
    private UISlicedSprite m_rewardFrame;

    // Portait info
    [SerializeField]
    private UILabel m_itemName;

    // First Attribute
    [SerializeField]
    private UILabel m_attributeName;

    [SerializeField]
    private UISprite m_attributeIcon;

    [SerializeField]
    private UILabel m_attributeValue;

    // Equipment 1st Modifier
    [SerializeField]
    private UILabel m_modifier1Name;

    [SerializeField]
    private UISprite m_modifier1Icon;

    [SerializeField]
    private UILabel m_modifier1Value;

    // Equipment 2nd Modifier
    [SerializeField]
    private UILabel m_modifier2Name;

    [SerializeField]
    private UISprite m_modifier2Icon;

    [SerializeField]
    private UILabel m_modifier2Value;

    // Equipment requirements
    [SerializeField]
    private UILabel m_requredLevelValue;

    private WishingWell m_building = null;
    private EquipmentItem m_item = null;

    /// <summary>
    /// Set by OnItemEquipped while the villager popup is open, then read and cleared at the start
    /// of OnMenuOpened.
    /// </summary>
    private bool m_itemAlreadyEquipped = false;

    //events:
    public static System.Action OnMenuExitEvent;

    /// <summary>
    /// Static, so other code can read it without a reference to the panel; it is false after load
    /// and exit, and true only once OnMenuOpened has drawn an item.
    /// </summary>
    public static bool panelOpened = false;

    protected override bool OnMenuLoaded()
    {
        panelOpened = false;
        VillagerSelectPanelContent.OnItemEquipped += OnItemEquipped;
        return base.OnMenuLoaded();
    }

    protected override void OnMenuExit()
    {
        VillagerSelectPanelContent.OnItemEquipped -= OnItemEquipped;
        m_itemAlreadyEquipped = false;
        panelOpened = false;
        InfoPanel.Hide();
        if(OnMenuExitEvent != null)
        {
            OnMenuExitEvent();
        }
        base.OnMenuExit();
    }
    /// <summary>
    /// Both ways out of the panel call this after MenuManager.Exit, so selection returns to the
    /// well that m_building holds.
    /// </summary>
    private void GoBackToWishingWellRadial()
    {
        new CmdSelectBuilding
        {
            Building = m_building
        }.Execute();
    }

    protected override void OnMenuOpened()
    {
        // On this path m_building still holds the well from the earlier opening, because it is
        // only reassigned further down.
        if (m_itemAlreadyEquipped == true)
        {
            m_itemAlreadyEquipped = false;
            MenuManager.Instance.Exit();
            GoBackToWishingWellRadial();
            return;
        }

        base.OnMenuOpened();
        panelOpened = true;
        // DataObject must be a WishingWell with a pending item, because everything below
        // dereferences both.
        m_building = DataObject as WishingWell;
        m_item = m_building.PendingWishItem;

        // Generate information about equipment for display
        m_rewardIcon.spriteName = m_item.hiResPicture;

        // Name
        m_itemName.text = StringLocalisation.Localise(m_item.name);

        // Primary stat
        StatType mainStatType = EquipmentItem.GetMainStat(m_item);
        m_attributeName.text = StringLocalisation.Localise(EquipmentItem.GetStatDescription(mainStatType));
        m_attributeIcon.spriteName = EquipmentItem.GetStatIconName(mainStatType); ;
        m_attributeValue.text = EquipmentItem.GetMainStatValue(m_item).ToString();

        // First secondary stat
        List<StatType> secondaryStatTypes = EquipmentItem.GetSecondaryStats(m_item);
        // Only the first secondary stat gets a row; with no secondary stats its name, icon and
        // value are all hidden.
        if (secondaryStatTypes.Count > 0)
        {
            m_modifier1Name.text = StringLocalisation.Localise(EquipmentItem.GetStatDescription(secondaryStatTypes[0]));
            m_modifier1Icon.spriteName = EquipmentItem.GetStatIconName(secondaryStatTypes[0]);
            m_modifier1Value.text = EquipmentItem.GetStatValue(secondaryStatTypes[0], m_item).ToString();
            m_modifier1Name.gameObject.SetActive(true);
            m_modifier1Icon.gameObject.SetActive(true);
            m_modifier1Value.gameObject.SetActive(true);
        }
        else
        {
            m_modifier1Name.gameObject.SetActive(false);
            m_modifier1Icon.gameObject.SetActive(false);
            m_modifier1Value.gameObject.SetActive(false);
        }

        // The second modifier row is hidden on every opening, whatever the item's stats are.
        m_modifier2Name.gameObject.SetActive(false);
        m_modifier2Icon.gameObject.SetActive(false);
        m_modifier2Value.gameObject.SetActive(false);

        // Requirements
        m_requredLevelValue.text = m_item.levelRequirement.ToString();

        if (m_item.equipmentItemCategory == EEquipmentItemCategory.Master)
        {
            m_rewardFrame.color = App.Instance.ArtDB.Colours.MasterItemHighlight;
        }
        else if (m_item.equipmentItemCategory == EEquipmentItemCategory.Enchanted)
        {
            m_rewardFrame.color = App.Instance.ArtDB.Colours.EnchantedItemHighlight;
        }
        else if (m_item.equipmentItemCategory == EEquipmentItemCategory.Legendary)
        {
            m_rewardFrame.color = App.Instance.ArtDB.Colours.LegendaryItemHighlight;
        }
        else
        {
            // Items of any other category get no coloured frame; an alpha of zero hides the frame
            // instead.
            m_rewardFrame.alpha = 0.0f;
        }


        GameObject infoButton = TreeManager.Instance.InfoBoxContentFactory.GetWeaponContent(m_item, null, false);
        // The item's description goes into the info panel, and the menu description's
        // allowInfoPanelInfoButton decides whether the info button is allowed.
        InfoPanel.SetContent(infoButton, m_item.description, this.Menu.MenuData.MenuDesc.allowInfoPanelInfoButton );
        InfoPanel.SetWeaponPortraitId(m_item.hiResPicture);
        InfoPanel.SetPortraitGlow(m_item.equipmentItemCategory);
        InfoPanel.ShowContent();
    }

    private void OnSendToStoreHouse()
    {
        // The well moves the item to storage before the panel closes and the well is reselected.
        m_building.SendPendingWishItemToStorehouse();
        MenuManager.Instance.Exit();
        GoBackToWishingWellRadial();
    }

    private void OnEquipItem()
    {
        // The villager select popup receives the item wrapped in a one-element InventoryItem list
        // as its DataObject, with this panel's GameObject as the trigger.
        MenuData md = new MenuData();
        List<InventoryItem> eil = new List<InventoryItem>();
        InventoryItem ei = new InventoryItem();
        ei.m_itemData = m_item;
        eil.Add(ei);
        md.DataObject = eil;
        md.TriggerGameObject = this.gameObject;
        md.MenuDesc = GUIMenuDatabase.Instance.GUIVillagerSelectMenu;
        // In cas of the second panel, we already have one opened behind ... so, we open the secondary
        MenuManager.Instance.ShowMenu(MenuManager.eMenus.eSecondaryPopupMenu, md);
    }

    private void OnItemEquipped(InventoryItem invItem)
    {
        // Only records the equip and clears the well's pending item; closing waits until
        // OnMenuOpened sees the flag.
        m_itemAlreadyEquipped = true;
        m_building.SetPendingWishItem(null);
    }
}
