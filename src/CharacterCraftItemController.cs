/*
 * A grid row that proposes one piece of equipment, either for a given villager or for a trading
 * post request, and lets the player act on it. One of the two Setup overloads stores the item and
 * its context and then assigns Status. The Status setter toggles the status label, the time and
 * cost block, and the live or disabled action button. The villager path then fills the weapon and
 * character panels; the trading post path fills the weapon panel and the request's reward instead.
 * Update counts down a trading post request every frame, and CraftItem turns the current Status
 * into one of three static events shared by every row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterCraftItemController : GridItem
{
    [SerializeField] private UILabel m_weaponNameLabel;
    [SerializeField] private UISprite m_weaponIcon;
    [SerializeField] private UISprite m_rewardIcon;
    [SerializeField] private UILabel m_rewardAmountLabel;
    [SerializeField] private UILabel m_tradeRequestName;
    [SerializeField] private UILabel m_weaponLevelLabel;
    [SerializeField] private UISprite m_weaponAttributeIcon;
    [SerializeField] private UILabel m_weaponAttributeLabel;
    [SerializeField] private UISprite[] m_weaponSecondaryAttributeIcon;
    [SerializeField] private UILabel[] m_weaponSecondaryAttributeLabel;
    [SerializeField] private UILabel m_weaponCraftTimeLabel;
    [SerializeField] private CostAmount m_weaponCraftCost;

    [SerializeField] private UILabel m_characterNameLabel;
    [SerializeField] private UITexture m_characterIcon;
    [SerializeField] private UILabel m_characterLevelLabel;
    [SerializeField] private UpgradableLabel m_characterHealthLabel;
    [SerializeField] private UpgradableLabel m_characterDPSLabel;
    [SerializeField] private UpgradableLabel m_characterDefenseLabel;

    [SerializeField] private string m_speedAttrIconName;
    [SerializeField] private string m_attackAttrIconName;
    [SerializeField] private string m_hpAttrIconName;
    [SerializeField] private string m_defenceAttrIconName;

    [SerializeField] private UILabel m_statusLabel;
    [SerializeField] private GameObject m_TimeCost;
    [SerializeField] private UILabel m_timerLabel;

    [SerializeField] private GameObject m_disabledActionButton;

    [SerializeField] protected GameObject m_itemGlowGO;
    [SerializeField] protected UISlicedSprite m_ItemGlowFrame;
    [SerializeField] protected UISlicedSprite m_ItemGlowSprite;

    [SerializeField] private GameObject m_villagerDataGO;
    [SerializeField] private GameObject m_tradingPostDataGO;

    /// <summary>
    /// Only one context is used per setup: the villager overload clears m_tradingPostSuggestion,
    /// and the trading post overload clears m_character.
    /// </summary>
    private Character m_character = null;
    private TradingPostCraftingSuggestion m_tradingPostSuggestion = null;

    public TradingPostCraftingSuggestion TradingPostSuggestion
    {
        get { return m_tradingPostSuggestion; }
    }

    public Character Character
    {
        get { return m_character; }
    }

    /// <summary>
    /// Assigned by both Setup overloads; in the trading post case it is the suggestion's Item.
    /// </summary>
    public EquipmentItem m_equipment = null;
    public EquipmentItem Equipment
    {
        get { return m_equipment; }
    }

    // The fx are spawned at different points so need some local anchor point on the humanoid
    // We can ignore these if null is returned
    public Transform EquipFXAnchor
    {
        get { return m_weaponIcon.transform; }
    }

    private ECharacterCraftStatus m_craftStatus;
    /// <summary>
    /// Assigning this drives all action-related visibility, and m_TimeCost is shown only for Craft.
    /// Each case sets the status text, which action button is active, and its localised caption.
    /// </summary>
    private ECharacterCraftStatus Status
    {
        get { return m_craftStatus; }

        set
        {
            m_craftStatus = value;

            m_TimeCost.SetActive(m_craftStatus == ECharacterCraftStatus.Craft);

            switch (m_craftStatus)
            {
                case ECharacterCraftStatus.Craft:
                    m_statusLabel.gameObject.SetActive(false);
                    m_disabledActionButton.SetActive(false);
                    actionBtn.SetActive(true);
                    actionBtn.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_GUI_RADIAL_CRAFT");
                    break;

                case ECharacterCraftStatus.Equip:
                    m_statusLabel.gameObject.SetActive(false);
                    m_disabledActionButton.SetActive(true);
                    actionBtn.SetActive(true);
                    actionBtn.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_EQUIP");
                    m_disabledActionButton.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_EQUIP");
                    m_disabledActionButton.SetActive(false);
                    break;

                case ECharacterCraftStatus.UpgradeBuilding:
                    m_statusLabel.gameObject.SetActive(true);
                    m_statusLabel.text = StringLocalisation.Localise("STRING_SUGGESTIONS_UPGRADEBUILDING");
                    m_disabledActionButton.SetActive(false);
                    actionBtn.SetActive(true);
                    actionBtn.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_GUI_RADIAL_UPGRADE");
                    break;

                // Blocking states: only the greyed m_disabledActionButton shows and carries the
                // caption, while actionBtn is hidden; CraftItem also does nothing in these states.
                case ECharacterCraftStatus.QueueFull:
                    m_statusLabel.gameObject.SetActive(true);
                    m_statusLabel.text = StringLocalisation.Localise("STRING_SUGGESTIONS_FULLQUEUE");
                    m_disabledActionButton.SetActive(true);
                    actionBtn.SetActive(false);
                    m_disabledActionButton.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_GUI_RADIAL_CRAFT");
                    break;

                case ECharacterCraftStatus.BuildingUpgradeNotPossible:
                    m_statusLabel.gameObject.SetActive(true);
                    m_statusLabel.text = StringLocalisation.Localise("STRING_SUGGESTIONS_UPGRADEBUILDING");
                    m_disabledActionButton.SetActive(true);
                    actionBtn.SetActive(false);
                    m_disabledActionButton.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_GUI_RADIAL_UPGRADE");
                    break;
            }
        }
    }

    /// <summary>
    /// Static, so every row raises through the same handlers; each raise is null-checked, so an
    /// unsubscribed event is simply skipped.
    /// </summary>
    public static Action<EquipmentItem> OnCraftItem;
    public static Action<EquipmentItem, Character, CharacterCraftItemController> OnEquipItem;
    public static Action OnUpgradeBuildingClicked;

    /// <summary>
    /// Villager context. Status is set before SetupWeapon and SetupCharacter, which dereference
    /// m_equipment and m_character, so neither argument may be null.
    /// </summary>
    public void Setup(EquipmentItem equipmentItem, Character c, ECharacterCraftStatus status)
    {
        m_tradingPostSuggestion = null;
        m_character = c;
        m_equipment = equipmentItem;
        Status = status;

        SetupWeapon();
        SetupCharacter();
    }

    /// <summary>
    /// Trading post context: the item comes from suggestion.Item and no character is kept, so
    /// SetupCharacter is not run and the villager block is swapped out instead.
    /// </summary>
    public void Setup(TradingPostCraftingSuggestion suggestion, ECharacterCraftStatus status)
    {
        m_tradingPostSuggestion = suggestion;
        m_character = null;
        m_equipment = suggestion.Item;
        Status = status;

        SetupTradingPostSuggestion();
    }

    /// <summary>
    /// The glow needs both sliced sprites, and nothing changes if either is unassigned. Standard
    /// and Default items get no glow. Enchanted, Master and Legendary take their highlight colour
    /// from the art database, and any other category stays white.
    /// </summary>
    protected void SetItemColor()
    {
        if (m_ItemGlowFrame == null)
        {
            // all these objects are setup together
            // so i dont need to pnull check. this will shortcircuit
            return;
        }
        if (m_ItemGlowSprite == null)
        {
            return;
        }

        // handle the display of the glow

        // the values to show or hide the glow
        bool hideGlow = ((m_equipment.equipmentItemCategory == EEquipmentItemCategory.Standard) || (m_equipment.equipmentItemCategory == EEquipmentItemCategory.Default));

        // support prefabs with or without the root glowGO
        if (m_itemGlowGO != null)
        {
            m_itemGlowGO.SetActive(!hideGlow);
        }
        else
        {
            m_ItemGlowSprite.gameObject.SetActive(!hideGlow);
            m_ItemGlowFrame.gameObject.SetActive(!hideGlow);
        }

        if (hideGlow)
        {
            return;
        }

        // set up the glow
        Color glowColor = Color.white;

        // the category
        switch (m_equipment.equipmentItemCategory)
        {
            case EEquipmentItemCategory.Enchanted:
                glowColor = App.Instance.ArtDB.Colours.EnchantedItemHighlight;
                break;

            case EEquipmentItemCategory.Master:
                glowColor = App.Instance.ArtDB.Colours.MasterItemHighlight;
                break;

            case EEquipmentItemCategory.Legendary:
                glowColor = App.Instance.ArtDB.Colours.LegendaryItemHighlight;
                break;

            default:
                break;
        }

        m_ItemGlowSprite.color = glowColor;
        m_ItemGlowFrame.color = glowColor;
    }

    /// <summary>
    /// Fills the weapon panel from m_equipment. It re-enables the primary attribute icon, which
    /// SetupTradingPostSuggestion hides again after calling this.
    /// </summary>
    private void SetupWeapon()
    {
        m_weaponAttributeIcon.gameObject.SetActive(true);

        m_weaponNameLabel.text = StringLocalisation.Localise(m_equipment.name);
        m_weaponIcon.spriteName = m_equipment.hiResPicture;
        m_weaponLevelLabel.text = StringLocalisation.Localise("STRING_LEVEL") + " " + m_equipment.levelRequirement;

        m_weaponCraftTimeLabel.text = TimeString.GetFormatedTimeString(m_equipment.craftingTime);
        m_weaponCraftCost.SetAmount(m_equipment.craftingCost);
        // Bow and Pouch show attackSpeed as a percentage, so 1.25 shows as 125%. Damage types show
        // attackDamage. Shield shows defenseModifier times 500, rounded, so 0.1 shows as 50%.
        // Armor shows healthPoints. Any other type keeps the icon and label from the previous
        // setup.
        switch (m_equipment.type)
        {
            case EItemType.Bow:
            case EItemType.Pouch:
                m_weaponAttributeIcon.spriteName = m_speedAttrIconName;
                m_weaponAttributeLabel.text = Mathf.RoundToInt(m_equipment.attackSpeed * 100) + "%";
                break;
            case EItemType.Sword:
            case EItemType.Grenades:
            case EItemType.Arrow:
            case EItemType.Hammer:
                m_weaponAttributeIcon.spriteName = m_attackAttrIconName;
                m_weaponAttributeLabel.text = m_equipment.attackDamage.ToString();
                break;

            case EItemType.Shield:
                m_weaponAttributeIcon.spriteName = m_defenceAttrIconName;
                m_weaponAttributeLabel.text = Mathf.RoundToInt(m_equipment.defenseModifier * 500) + "%";
                break;

            case EItemType.Armor:
                m_weaponAttributeIcon.spriteName = m_hpAttrIconName;
                m_weaponAttributeLabel.text = m_equipment.healthPoints.ToString();
                break;
        }

        // The label array is indexed alongside the icon array, so it must be at least as long.
        List<StatType> secondaryStats = EquipmentItem.GetSecondaryStats(m_equipment);
        // Extra secondary stats beyond the number of icon slots are dropped; slots past the stat
        // count are hidden.
        for (int i = 0; i < m_weaponSecondaryAttributeIcon.Length; i++)
        {
            if (i >= secondaryStats.Count)
            {
                m_weaponSecondaryAttributeIcon[i].gameObject.SetActive(false);
                m_weaponSecondaryAttributeLabel[i].gameObject.SetActive(false);
                continue;
            }

            m_weaponSecondaryAttributeIcon[i].gameObject.SetActive(true);
            m_weaponSecondaryAttributeLabel[i].gameObject.SetActive(true);
            m_weaponSecondaryAttributeIcon[i].spriteName = EquipmentItem.GetStatIconName(secondaryStats[i]);
            m_weaponSecondaryAttributeLabel[i].text = EquipmentItem.GetStatValue(secondaryStats[i], m_equipment).ToString();
        }

        SetItemColor();
    }

    /// <summary>
    /// Runs SetupWeapon, then overrides parts of it. The name becomes a formatted suggestion with
    /// the requested count. The primary attribute is blanked. The reward icon, amount and customer
    /// name come from the request. The villager block is swapped for the trading post block under
    /// the building name.
    /// </summary>
    private void SetupTradingPostSuggestion()
    {
        SetupWeapon();

        // The localised format string receives itemCount as {0} and the localised item name as
        // {1}.
        m_weaponNameLabel.text = string.Format(StringLocalisation.Localise("STRING_TRADINGPOST_ITEM_SUGGESTION"),
                                                m_tradingPostSuggestion.itemCount,
                                                StringLocalisation.Localise(m_equipment.name));
        m_weaponAttributeIcon.gameObject.SetActive(false);
        m_weaponAttributeLabel.text = string.Empty;

        m_rewardIcon.spriteName = MissionReward.GetRewardIconName(m_tradingPostSuggestion.request.reward);
        m_rewardAmountLabel.text = m_tradingPostSuggestion.request.RewardAmount.ToString();
        m_tradeRequestName.text = StringLocalisation.Localise(m_tradingPostSuggestion.request.customerName);

        m_villagerDataGO.SetActive(false);
        m_tradingPostDataGO.SetActive(true);
        m_characterNameLabel.text = StringLocalisation.Localise("STRING_BUILDING_NAME_TRADINGPOST");
    }

    /// <summary>
    /// Only trading post rows tick. Remaining minutes are the duration minus the minutes elapsed
    /// since startTime, clamped to zero. A 30-minute request started 12 minutes ago shows 18; one
    /// started 45 minutes ago shows 0. Once expired, the live button is hidden and the disabled one
    /// shown every frame, overriding what the Status setter chose.
    /// </summary>
    protected void Update()
    {
        if (m_tradingPostSuggestion != null)
        {
            float timeLeft = Mathf.Max(0f, m_tradingPostSuggestion.request.duration - App.Instance.GameTimer.GetMinsSince(m_tradingPostSuggestion.request.startTime));
            m_timerLabel.text = TimeString.GetFormatedTimeString(timeLeft, "STRING_EXPIRED");

            if (timeLeft <= 0)
            {
                if (m_disabledActionButton != null)
                {
                    m_disabledActionButton.SetActive(true);
                }
                actionBtn.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Compares the villager's current stats with the stats they would have holding the proposed
    /// item. IsPrimaryEquipment decides which slot m_equipment takes, and the other slot keeps the
    /// villager's current item. Each UpgradableLabel receives the current value and the difference.
    /// </summary>
    private void SetupCharacter()
    {
        m_villagerDataGO.SetActive(true);
        m_tradingPostDataGO.SetActive(false);
        m_characterNameLabel.text = m_character.DisplayName;
        m_characterIcon.mainTexture = m_character.m_portrait;
        m_characterLevelLabel.text = StringLocalisation.Localise("STRING_LEVEL") + " " + m_character.CharacterData.Level;

        float defense = Mathf.CeilToInt(m_character.CharacterData.GetStatForDisplay(StatType.Defense));
        int dps = Mathf.CeilToInt(m_character.CharacterData.DPS);
        int hp = Mathf.CeilToInt(m_character.CharacterData.GetStatForDisplay(StatType.Health));

        // get equipment
        EquipmentItem primaryEquipment = null;
        EquipmentItem secondaryEquipment = null;
        if (m_character.CharacterData.IsPrimaryEquipment(m_equipment.type))
        {
            primaryEquipment = m_equipment;
            secondaryEquipment = m_character.CharacterData.GetSecondaryEquipment();
        }
        else
        {
            primaryEquipment = m_character.CharacterData.GetPrimaryEquipment();
            secondaryEquipment = m_equipment;
        }
        // Defense and Health pass ClassData into the modified calculation, while DPS does not.
        float modifiedDefense= Mathf.CeilToInt (m_character.CharacterData.GetStatForDisplay(StatType.Defense, primaryEquipment, secondaryEquipment,m_character.CharacterData.ClassData));
        float modifiedDPS = m_character.CharacterData.GetStatForDisplay(StatType.DPS, primaryEquipment, secondaryEquipment);

        // The current value is rounded up before subtracting, and the gap is then rounded up. For
        // example, a DPS of 11.3 becomes 12; a modified 14.2 gives ceil(2.2) = 3.
        m_characterDPSLabel.Setup(dps, Mathf.CeilToInt(modifiedDPS - dps));
        m_characterDefenseLabel.Setup(defense, modifiedDefense - defense);

        m_characterHealthLabel.Setup(hp, Mathf.CeilToInt(m_character.CharacterData.GetStatForDisplay(StatType.Health, primaryEquipment, secondaryEquipment, m_character.CharacterData.ClassData) - hp));
    }

    /// <summary>
    /// Acts on the current Status. QueueFull and BuildingUpgradeNotPossible fall through with no
    /// effect.
    /// </summary>
    private void CraftItem()
    {
        if (m_craftStatus == ECharacterCraftStatus.Craft)
        {
            if (OnCraftItem != null)
            {
                // We need to make a copy of the EquipmentItem so we have a separate instance of it
                // when crafting is generating IEquipmentDamageModifier instances.  If a copy hasn't
                // been made then damage modifiers for the different selected weapons will be added
                // to the wrong villagers.
                EquipmentItem itemCopy = new EquipmentItem(m_equipment);
                // Only the copy, never the shared m_equipment, is tagged with the request's
                // reqItem.
                if (m_tradingPostSuggestion != null)
                {
                    itemCopy.SuggestedTradeRequestItem = m_tradingPostSuggestion.reqItem;
                }
                OnCraftItem(itemCopy);
            }
        }
        else if (m_craftStatus == ECharacterCraftStatus.Equip)
        {
            if (OnEquipItem != null)
            {
                // Unlike crafting, the original item is passed together with this row. Both
                // buttons are then hidden, so the row offers no further action.
                OnEquipItem(m_equipment, m_character, this);
                m_disabledActionButton.SetActive(false);
                actionBtn.SetActive(false);
            }
        }
        else if (m_craftStatus == ECharacterCraftStatus.UpgradeBuilding)
        {
            if (OnUpgradeBuildingClicked != null)
            {
                OnUpgradeBuildingClicked();
            }
        }
    }
}
