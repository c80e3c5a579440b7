/*
 * Shows one equipment item next to one character in a grid cell and previews how equipping the
 * item would change that character's stats. Setup stores its four inputs and then calls
 * SetupWeapon and SetupCharacter, which read those stored fields. SetupWeapon fills the item side
 * and finishes with SetItemColor for the category glow. SetupCharacter fills the character side
 * and shows stat deltas. Setup then enables or blocks the action button. Clicking buy raises the
 * static OnBuy event with this item as its argument.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EquipCompareMenuItem : GridItem
{
    /// <summary>
    /// Shared by every instance. Subscribers receive the item whose buy action fired and can read
    /// Character and Equipment from it. It is raised only through FireOnBuy, which skips the call
    /// when nothing is subscribed.
    /// </summary>
    public static Action<EquipCompareMenuItem> OnBuy;

    [SerializeField]
    private UILabel m_weaponNameLabel = null;

    [SerializeField]
    private UISprite m_weaponIcon = null;

    [SerializeField]
    private UILabel m_weaponLevelLabel = null;

    [SerializeField]
    private UISprite m_weaponAttributeIcon = null;

    [SerializeField]
    private UILabel m_weaponAttributeLabel = null;

    /// <summary>
    /// Indexed by secondary stat position. SetupWeapon bounds its loop by this array's length and
    /// uses the same index on the label array, so the label array needs at least as many entries.
    /// </summary>
    [SerializeField]
    private UISprite[] m_weaponSecondaryAttributeIcon = null;

    [SerializeField]
    private UILabel[] m_weaponSecondaryAttributeLabel = null;

    [SerializeField]
    private UILabel m_weaponCraftTimeLabel = null;

    [SerializeField]
    private UILabel m_weaponCraftCostLabel = null;

    [SerializeField]
    private UILabel m_characterNameLabel = null;

    [SerializeField]
    private UITexture m_characterIcon = null;

    [SerializeField]
    private UILabel m_characterLevelLabel = null;

    [SerializeField]
    private UpgradableLabel m_characterHealthLabel = null;

    [SerializeField]
    private UpgradableLabel m_characterDPSLabel = null;

    [SerializeField]
    private UpgradableLabel m_characterDefenseLabel = null;

    /// <summary>
    /// Sprite names for the main attribute icon, each used by one group of item types in
    /// SetupWeapon's switch.
    /// </summary>
    [SerializeField]
    private string m_speedAttrIconName = null;

    [SerializeField]
    private string m_attackAttrIconName = null;

    [SerializeField]
    private string m_hpAttrIconName = null;

    [SerializeField]
    private string m_defenceAttrIconName = null;

    [SerializeField]
    private GameObject m_villagerInfoGO = null;

    [SerializeField]
    private GameObject m_messageGO = null;

    [SerializeField]
    private UISprite m_currencyIcon = null;

    /// <summary>
    /// Stays Invalid until Setup supplies a currency. It is used for the affordability check and to
    /// pick the currency sprite.
    /// </summary>
    Currencies.Type m_currency = Currencies.Type.Invalid;

    public Character m_character = null;
    private EquipmentItem m_equipment;
    private int m_price;

    [SerializeField]
    private GameObject m_redOverlay = null;
    [SerializeField]
    private UILabel m_labelNeededLevel = null;

    private ECharacterCraftStatus m_craftStatus;

    public Character Character
    {
        get { return m_character; }
    }

    public EquipmentItem Equipment
    {
        get { return m_equipment; }
    }

    /// <summary>
    /// Returns the weapon icon's transform, so an effect parented here sits over the weapon
    /// picture.
    /// </summary>
    public Transform EquipFXAnchor
    {
        get
        {
            return m_weaponIcon.transform;
        }
    }

    private void FireOnBuy()
    {
        if (OnBuy != null)
        {
            OnBuy(this);
        }
    }

    /// <summary>
    /// Removes any UIPanel on this object straight away rather than at frame end, so its widgets
    /// fall back to a panel further up the hierarchy.
    /// </summary>
    void Start()
    {
        UIPanel panel = gameObject.GetComponent<UIPanel>();
        if (panel != null)
        {
            DestroyImmediate(panel);
        }
    }

    /// <summary>
    /// Setup must run before the item is shown, because SetupWeapon and SetupCharacter read the
    /// fields assigned first. c may be null: the weapon side is still filled, but the button block
    /// below is skipped, leaving the button state as it was.
    /// </summary>
    public void Setup(EquipmentItem equipmentItem, int price, Currencies.Type currency, Character c)
    {

        m_character = c;
        m_equipment = equipmentItem;
        m_price = price;
        m_currency = currency;

        SetupWeapon();

        SetupCharacter();
        // Restores full alpha because the blocked branch below dims both icons to 0.3, and a later
        // Setup call on the same item would otherwise keep them dimmed.
        m_weaponIcon.alpha = 1.0f;
        m_characterIcon.alpha = 1.0f;

        if (m_character != null)
        {
            // The action is blocked when the character is below the item's level, or when either
            // equipped slot already holds an item with the same id. For example, levelRequirement
            // 10 against a level 8 character blocks it whatever is equipped.
            if (equipmentItem.levelRequirement > c.CharacterData.Level || c.CharacterData.GetPrimaryEquipment().id == equipmentItem.id || c.CharacterData.GetSecondaryEquipment().id == equipmentItem.id)
            {
                actionBtn.SetActive(false);
                disabledActionBtn.SetActive(true);
                m_redOverlay.SetActive(true);

                // When both conditions hold, the level message is shown rather than the
                // already-equipped one.
                if (equipmentItem.levelRequirement > c.CharacterData.Level)
                {
                    m_labelNeededLevel.text = String.Format(StringLocalisation.Localise("STRING_CHAR_LEVEL_REQUIRED"), m_equipment.levelRequirement.ToString());
                }
                else
                {
                    m_labelNeededLevel.text = StringLocalisation.Localise("STRING_CHAR_ALREADY_EQUIPPED");
                }


                m_weaponIcon.alpha = 0.3f;
                m_characterIcon.alpha = 0.3f;
            }
            else
            {
                actionBtn.SetActive(true);
                disabledActionBtn.SetActive(false);
                m_redOverlay.SetActive(false);

                UILabel btnLabel = actionBtn.GetComponentInChildren<UILabel>();
                if (btnLabel != null)
                {
                    // The key is passed through StringLocalisation.
                    btnLabel.text = StringLocalisation.Localise("STRING_BUYBUTTON");
                }
            }
        }
    }

    private void SetupWeapon()
    {
        m_weaponNameLabel.text = StringLocalisation.Localise(m_equipment.name);
        m_weaponIcon.spriteName = m_equipment.hiResPicture;
        m_weaponLevelLabel.text = StringLocalisation.Localise("STRING_LEVEL") + " " + m_equipment.levelRequirement.ToString();
        m_weaponCraftTimeLabel.text = TimeString.GetFormatedTimeString((double)m_equipment.craftingTime);

        // A price of 0 shows the localised free text instead of a number. The affordability check
        // still runs, and it turns the cost red when the player can't spend the amount in
        // m_currency.
        m_weaponCraftCostLabel.text = (m_price == 0) ? StringLocalisation.Localise("STRING_FREE") : m_price.ToString();
        if (App.Instance.LRPlayer.Currencies.CanAffordToSpend(m_currency, m_price))
        {
            m_weaponCraftCostLabel.color = Color.white;
        }
        else
        {
            m_weaponCraftCostLabel.color = Color.red;
        }

        // Every currency other than Silver, Invalid included, gets the amber sprite.
        m_currencyIcon.spriteName = m_currency == Currencies.Type.Silver ? "ui_map_miss_silver" : "ui_map_miss_amber";


        // Picks one main stat per item type. Types not listed here keep whatever icon and text the
        // widgets already had.
        switch (m_equipment.type)
        {
            case EItemType.Bow:
            case EItemType.Pouch:
                m_weaponAttributeIcon.spriteName = m_speedAttrIconName;
                // attackSpeed is shown as a percentage; for example, 1.25 becomes "125%".
                int speed = Mathf.RoundToInt(m_equipment.attackSpeed * 100);
                m_weaponAttributeLabel.text = speed.ToString() + "%";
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
                // defenseModifier is scaled by 500 rather than 100; for example, 0.1 shows as
                // "50%".
                int defence = Mathf.RoundToInt(m_equipment.defenseModifier * 500);
                m_weaponAttributeLabel.text = defence.ToString()+ "%";
                break;

            case EItemType.Armor:
                m_weaponAttributeIcon.spriteName = m_hpAttrIconName;
                m_weaponAttributeLabel.text = m_equipment.healthPoints.ToString();
                break;
        }

        // Fills one slot per secondary stat and stops at the number of icon slots. Slots past the
        // stat count are not deactivated here, so they keep their earlier state.
        List<StatType> secondaryStats = EquipmentItem.GetSecondaryStats(m_equipment);
        for (int i = 0; i < secondaryStats.Count; ++i)
        {
            if (i >= m_weaponSecondaryAttributeIcon.Length)
            {
                break;
            }

            m_weaponSecondaryAttributeIcon[i].gameObject.SetActive(true);
            m_weaponSecondaryAttributeLabel[i].gameObject.SetActive(true);
            m_weaponSecondaryAttributeIcon[i].spriteName = EquipmentItem.GetStatIconName(secondaryStats[i]);
            m_weaponSecondaryAttributeLabel[i].text = EquipmentItem.GetStatValue(secondaryStats[i], m_equipment).ToString();
        }

        SetItemColor();

    }

	/// <summary>
	/// Updates image highlights. Override for any specialized menu item
	/// </summary>
	protected void SetItemColor()
	{
		// missing glows - no point continuing
		if(m_ItemGlowFrame == null)
			return;
		if(m_ItemGlowSprite == null)
			return;
		
		// check for non-enchantable type
		// enchantable = legendary, master, enchanted
		bool standard = (m_equipment.equipmentItemCategory == EEquipmentItemCategory.Standard || m_equipment.equipmentItemCategory == EEquipmentItemCategory.Default);
		
		// activate or deactivate glow
		if(m_itemGlowGO != null)
			m_itemGlowGO.SetActive(!standard);
		else
		{
			// With no shared glow object assigned, the sprite and frame are toggled one by one.
			// Either way, glow is visible only for categories other than Standard and Default.
			m_ItemGlowSprite.gameObject.SetActive(!standard);
			m_ItemGlowFrame.gameObject.SetActive(!standard);
		}
		
		// non-enchanted should stop here
		// no need to check for other types
		if(standard) return;
		
		// apply fine tuned colour
		Color colour = Color.white;
		// Enchanted, Master and Legendary take their highlight colour from the art database. Any
		// other non-standard category keeps white.
		switch(m_equipment.equipmentItemCategory)
		{
		case EEquipmentItemCategory.Enchanted:
			colour = App.Instance.ArtDB.Colours.EnchantedItemHighlight;
			break;
		case EEquipmentItemCategory.Master:
			colour = MonoSingleton<App>.Instance.ArtDB.Colours.MasterItemHighlight;
			break;
		case EEquipmentItemCategory.Legendary:
			colour = MonoSingleton<App>.Instance.ArtDB.Colours.LegendaryItemHighlight;
			break;
		}
		m_ItemGlowSprite.color = colour;
        m_ItemGlowFrame.color = colour;
	}

	/// <summary>
	/// Optional parent of the glow widgets. When it is set, SetItemColor toggles it instead of the
	/// sprite and frame individually.
	/// </summary>
	[SerializeField]
	protected GameObject m_itemGlowGO;
	
	[SerializeField]
	protected UISlicedSprite m_ItemGlowFrame;
	
	[SerializeField]
	protected UISlicedSprite m_ItemGlowSprite;

    /// <summary>
    /// With no character, shows the message object and hides the villager info. Otherwise fills the
    /// character's name, portrait and level, plus stat deltas for the loadout with this item
    /// equipped.
    /// </summary>
    private void SetupCharacter()
    {
        if (m_character == null)
        {
            m_villagerInfoGO.SetActive(false);
            m_messageGO.SetActive(true);
            return;
        }

        m_villagerInfoGO.SetActive(true);
        m_messageGO.SetActive(false);

        m_characterNameLabel.text = m_character.DisplayName;
        m_characterIcon.mainTexture = m_character.m_portrait;
        m_characterLevelLabel.text = StringLocalisation.Localise("STRING_LEVEL") + " " + m_character.CharacterData.Level.ToString();

        // Current stats are rounded the same way as the new stats below (defence floored, DPS and
        // health rounded), so each delta compares like with like.
        float defence = Mathf.FloorToInt(m_character.CharacterData.GetStatForDisplay(StatType.Defense));
        int dpsC = Mathf.RoundToInt(m_character.CharacterData.DPS);
        int hpC = Mathf.RoundToInt(m_character.CharacterData.GetStatForDisplay(StatType.Health));

        EquipmentItem primaryEq = null;
        EquipmentItem secondaryEq = null;

        // Builds the loadout to preview. An item the character can't use yet keeps the current
        // loadout, so every delta comes out as zero. Otherwise the item replaces the primary slot
        // when its type is a primary type for this character, and the secondary slot if not.
        if (m_equipment.levelRequirement > m_character.CharacterData.Level)
        {
            primaryEq = m_character.CharacterData.GetPrimaryEquipment();
            secondaryEq = m_character.CharacterData.GetSecondaryEquipment();
        }
        else if (m_character.CharacterData.IsPrimaryEquipment(m_equipment.type))
        {
            primaryEq = m_equipment;
            secondaryEq = m_character.CharacterData.GetSecondaryEquipment();
        }
        else
        {
            primaryEq = m_character.CharacterData.GetPrimaryEquipment();
            secondaryEq = m_equipment;
        }

        // Defence and health are computed with the class data passed in; DPS is computed without
        // it.
        float newDefence = Mathf.FloorToInt(m_character.CharacterData.GetStatForDisplay(StatType.Defense, primaryEq, secondaryEq, m_character.CharacterData.ClassData));
        float newDPS = m_character.CharacterData.GetStatForDisplay(StatType.DPS, primaryEq, secondaryEq);
        float newHp = m_character.CharacterData.GetStatForDisplay(StatType.Health, primaryEq, secondaryEq, m_character.CharacterData.ClassData);

        // Each label gets the current value and the change. For example, current health 120 and
        // new health 135.4 give Setup(120, 15).
        m_characterDPSLabel.Setup(dpsC, Mathf.RoundToInt(newDPS - dpsC));
        m_characterDefenseLabel.Setup(defence, newDefence - defence);
        m_characterHealthLabel.Setup(hpC, Mathf.RoundToInt(newHp - hpC));
    }

    /// <summary>
    /// Raises OnBuy for this item through FireOnBuy.
    /// </summary>
    private void OnBuyItem()
    {
        FireOnBuy();
    }
}
