/*
 * Drives one character card in a Unity UI list, showing either an empty-slot message or a
 * character's name, level, class, stats, portrait and equipped items. Setup(Character) fills the
 * card and must run before SetCompareItem, UpdateItem or ShowCurrentHP(true), because those read
 * the stored character without a null check. SetCompareItem previews how an inventory item would
 * change the stats, or blocks the card with a red background and reason label. Each frame, Update
 * refreshes the heal or feed button and the HP gauge, which switches to a coma countdown while the
 * character is critically injured. SelectVillager raises OnVillagerSelected only while the card is
 * not blocked and the character is not captured.
 */
using System;
using UnityEngine;

public class VillagerSelectItem : MonoBehaviour
{
	/// <summary>
	/// Localised button captions shared by every card; Update fills them on first use and again
	/// whenever they are empty.
	/// </summary>
	private static string s_textHeal;

	private static string s_textFeed;

	[SerializeField]
	private GameObject m_emptyContent;

	[SerializeField]
	private GameObject m_activeContent;

	[SerializeField]
	private GameObject m_capturedContent;

	[SerializeField]
	private GameObject m_healButton;

	[SerializeField]
	private GameObject m_healOffButton;

	[SerializeField]
	private UITexture m_portrait;

	[SerializeField]
	private UILabel m_name;

	[SerializeField]
	private UILabel m_class;

	[SerializeField]
	private UILabel m_level;

	[SerializeField]
	private UpgradableLabel m_hp;

	[SerializeField]
	private UpgradableLabel m_dps;

	[SerializeField]
	private UpgradableLabel m_defense;

	[SerializeField]
	private UISprite m_primaryWeapon;

	[SerializeField]
	private UISprite m_secondaryWeapon;

	[SerializeField]
	private UISprite m_star;

	[SerializeField]
	private GameObject m_redBG;

	[SerializeField]
	private UILabel m_requiredLabel;

	[SerializeField]
	private UISlider m_gaugeHP;

	[SerializeField]
	private UISlider m_gaugeXP;

	[SerializeField]
	private UISprite m_gaugeHPIcon;

	[SerializeField]
	private UILabel m_labelCurrentHP;

	[SerializeField]
	private GameObject m_primaryItem;

	[SerializeField]
	private UISlicedSprite m_primaryItemFrame;

	[SerializeField]
	private UISlicedSprite m_primaryItemGlow;

	[SerializeField]
	private GameObject m_secondaryItem;

	[SerializeField]
	private UISlicedSprite m_secondaryItemFrame;

	[SerializeField]
	private UISlicedSprite m_secondaryItemGlow;

	/// <summary>
	/// Receives the character and this card; OnDestroy clears it.
	/// </summary>
	public Action<Character, VillagerSelectItem> OnVillagerSelected;

	/// <summary>
	/// The item last passed to SetCompareItem; it stays null until a non-null item has been
	/// compared.
	/// </summary>
	private EquipmentItem m_equipment;

	private Character m_character;

	private bool m_showCurrentHp;

	/// <summary>
	/// Last health value written to the HP label. Setup overwrites the -1 start value, and Update
	/// rewrites the label only when health differs from it.
	/// </summary>
	private int m_characterHP = -1;

	/// <summary>
	/// Reads m_equipment, so it is valid only after SetCompareItem has received an item. It returns
	/// the primary or secondary weapon sprite, depending on which slot that item's type uses.
	/// </summary>
	public Transform EquipFXAnchor
	{
		get
		{
			if (m_character.CharacterData.IsPrimaryEquipment(m_equipment.type))
			{
				return m_primaryWeapon.transform;
			}
			return m_secondaryWeapon.transform;
		}
	}

	public Character Character
	{
		get
		{
			return m_character;
		}
	}

	public GameObject PortraitGameObject
	{
		get
		{
			return m_portrait.gameObject;
		}
	}

	/// <summary>
	/// A null msg leaves the existing empty-message text as it is. If no "EmptyMessage" child
	/// exists, the text and colour are skipped, but the card is still cleared.
	/// </summary>
	public void Setup(string msg, Color c)
	{
		if (msg != null)
		{
			Transform transform = m_emptyContent.transform.FindChild("EmptyMessage");
			if (transform != null)
			{
				UILabel component = transform.GetComponent<UILabel>();
				component.text = StringLocalisation.Localise(msg);
				component.color = c;
			}
		}
		// The cast picks the Character overload. Passing null shows the empty content, and
		// ShowCurrentHP(false) then hides the HP gauge without touching the character.
		Setup((Character)null);
		ShowCurrentHP(false);
	}

	/// <summary>
	/// Standard and Default items hide the glow object and leave the sprite colours unchanged.
	/// Enchanted, Master and Legendary items take their highlight colour from the art database, and
	/// any other category is tinted white.
	/// </summary>
	private void SetItemColor(GameObject itemGlowGO, UISlicedSprite frameSprite, UISlicedSprite glowSprite, EEquipmentItemCategory category)
	{
		bool flag = category == EEquipmentItemCategory.Standard || category == EEquipmentItemCategory.Default;
		if (itemGlowGO != null)
		{
			itemGlowGO.SetActive(!flag);
		}
		if (!flag)
		{
			Color color = Color.white;
			switch (category)
			{
			case EEquipmentItemCategory.Enchanted:
				color = App.Instance.ArtDB.Colours.EnchantedItemHighlight;
				break;
			case EEquipmentItemCategory.Master:
				color = App.Instance.ArtDB.Colours.MasterItemHighlight;
				break;
			case EEquipmentItemCategory.Legendary:
				color = App.Instance.ArtDB.Colours.LegendaryItemHighlight;
				break;
			}
			if (glowSprite != null)
			{
				glowSprite.color = color;
			}
			if (frameSprite != null)
			{
				frameSprite.color = color;
			}
		}
	}

	public void Setup(Character c)
	{
		m_character = c;
		// A null character shows only the empty content, and the rest of the method is skipped, so
		// labels and sprites keep their previous values.
		bool flag = c == null;
		m_emptyContent.SetActive(flag);
		m_activeContent.SetActive(!flag);
		if (m_capturedContent != null)
		{
			m_capturedContent.SetActive(c != null && c.IsCaptured);
		}
		if (!flag)
		{
			// Caches current health so that Update only rewrites the HP label after health has
			// changed.
			m_characterHP = c.CharacterData.CurrentHealth;
			float statForDisplay = c.CharacterData.GetStatForDisplay(StatType.Defense);
			float dPS = c.CharacterData.DPS;
			float statForDisplay2 = c.CharacterData.GetStatForDisplay(StatType.Health);
			m_name.text = c.DisplayName;
			m_level.text = StringLocalisation.Localise("STRING_LEVEL") + " " + c.CharacterData.Level;
			m_class.text = c.CharacterData.ClassData.DisplayName;
			m_hp.baseStatLabel.text = Mathf.RoundToInt(statForDisplay2).ToString();
			m_dps.baseStatLabel.text = Mathf.RoundToInt(dPS).ToString();
			m_defense.baseStatLabel.text = Mathf.RoundToInt(statForDisplay).ToString();
			m_primaryWeapon.spriteName = c.CharacterData.GetPrimaryEquipment().hiResPicture;
			m_secondaryWeapon.spriteName = c.CharacterData.GetSecondaryEquipment().hiResPicture;
			SetItemColor(m_primaryItem, m_primaryItemFrame, m_primaryItemGlow, c.CharacterData.GetPrimaryEquipment().equipmentItemCategory);
			SetItemColor(m_secondaryItem, m_secondaryItemFrame, m_secondaryItemGlow, c.CharacterData.GetSecondaryEquipment().equipmentItemCategory);
			m_portrait.enabled = true;
			m_portrait.mainTexture = c.m_portrait;
			m_star.enabled = c.IsHero();
			if (GetComponent<UIPanel>() != null)
			{
				UnityEngine.Object.Destroy(GetComponent<UIPanel>());
			}
			// Clears any blocked state and dimming left by an earlier SetCompareItem, because
			// cards are set up again through RefreshCharacter.
			m_redBG.SetActive(false);
			m_requiredLabel.gameObject.SetActive(false);
			m_portrait.alpha = 1f;
			m_primaryWeapon.alpha = 1f;
			m_secondaryWeapon.alpha = 1f;
			// Captured characters get half-transparent weapon icons, matching the rule in
			// SelectVillager that blocks selecting them.
			if (c.IsCaptured)
			{
				m_primaryWeapon.alpha = 0.5f;
				m_secondaryWeapon.alpha = 0.5f;
			}
		}
	}

	/// <summary>
	/// Baseline stats are read before any branch, because both the comparison deltas and the plain
	/// reset need them.
	/// </summary>
	public void SetCompareItem(InventoryItem item)
	{
		float statForDisplay = m_character.CharacterData.GetStatForDisplay(StatType.Defense);
		float dPS = m_character.CharacterData.DPS;
		float statForDisplay2 = m_character.CharacterData.GetStatForDisplay(StatType.Health);
		m_portrait.alpha = 1f;
		m_primaryWeapon.alpha = 1f;
		m_secondaryWeapon.alpha = 1f;
		if (item != null)
		{
			m_equipment = item.m_itemData;
			// A card is blocked if the item's level requirement is above the character's level or
			// if the item is already equipped in either slot. The level message wins when both
			// apply; for example, requirement 5 at level 3 formats 5 into the label.
			if (m_equipment.levelRequirement > m_character.CharacterData.Level || m_character.CharacterData.GetPrimaryEquipment().id == m_equipment.id || m_character.CharacterData.GetSecondaryEquipment().id == m_equipment.id)
			{
				m_redBG.SetActive(true);
				m_requiredLabel.gameObject.SetActive(true);
				if (m_equipment.levelRequirement > m_character.CharacterData.Level)
				{
					m_requiredLabel.text = string.Format(StringLocalisation.Localise("STRING_CHAR_LEVEL_REQUIRED"), m_equipment.levelRequirement);
				}
				else
				{
					m_requiredLabel.text = StringLocalisation.Localise("STRING_CHAR_ALREADY_EQUIPPED");
				}
				m_portrait.alpha = 0.5f;
				m_primaryWeapon.alpha = 0.5f;
				m_secondaryWeapon.alpha = 0.5f;
			}
			else
			{
				// The item replaces the slot its type belongs to and keeps the other equipped
				// item. If it replaces the primary slot, the secondary icon is greyed.
				EquipmentItem primary = null;
				EquipmentItem secondary = null;
				if (m_character.CharacterData.IsPrimaryEquipment(m_equipment.type))
				{
					primary = m_equipment;
					secondary = m_character.CharacterData.GetSecondaryEquipment();
					m_secondaryWeapon.color = Color.gray;
				}
				else
				{
					primary = m_character.CharacterData.GetPrimaryEquipment();
					secondary = m_equipment;
				}
				// Each delta is the stat with the swapped item minus the current stat, rounded.
				// For example, current DPS 120.2 and new DPS 150.6 gives Setup(120, 30).
				m_dps.Setup(Mathf.RoundToInt(dPS), Mathf.RoundToInt(m_character.CharacterData.GetStatForDisplay(StatType.DPS, primary, secondary) - dPS));
				int num = Mathf.RoundToInt(m_character.CharacterData.GetStatForDisplay(StatType.Defense, primary, secondary, m_character.CharacterData.ClassData) - statForDisplay);
				m_defense.Setup(Mathf.RoundToInt(statForDisplay), num);
				m_hp.Setup(Mathf.RoundToInt(statForDisplay2), Mathf.RoundToInt(m_character.CharacterData.GetStatForDisplay(StatType.Health, primary, secondary, m_character.CharacterData.ClassData) - statForDisplay2));
			}
		}
		else
		{
			// A null item removes the block and the deltas and restores both icon colours to
			// white.
			m_redBG.SetActive(false);
			m_requiredLabel.gameObject.SetActive(false);
			m_dps.Setup(Mathf.RoundToInt(dPS));
			m_defense.Setup(Mathf.RoundToInt(statForDisplay));
			m_hp.Setup(Mathf.RoundToInt(statForDisplay2));
			m_primaryWeapon.color = Color.white;
			m_secondaryWeapon.color = Color.white;
		}
	}

	/// <summary>
	/// Showing the gauge requires a character, because it reads health and resting state. Hiding it
	/// only swaps which object is visible.
	/// </summary>
	public void ShowCurrentHP(bool showCurrentHP)
	{
		m_showCurrentHp = showCurrentHP;
		if (showCurrentHP)
		{
			float statForDisplay = m_character.CharacterData.GetStatForDisplay(StatType.Health);
			m_hp.gameObject.SetActive(false);
			m_gaugeHP.gameObject.SetActive(true);
			m_gaugeHP.foreground.GetComponent<UISprite>().color = ((!m_character.IsResting()) ? App.Instance.ArtDB.Colours.CharacterFullHealth : App.Instance.ArtDB.Colours.CharacterResting);
			// The gauge fill is current health divided by display max; for example, 45 out of 90
			// gives 0.5.
			float sliderValue = (float)m_character.CharacterData.CurrentHealth / statForDisplay;
			m_gaugeHP.sliderValue = sliderValue;
			m_labelCurrentHP.text = m_character.CharacterData.CurrentHealth + "/" + statForDisplay;
			float sliderValue2 = m_character.CharacterData.CurrentLevelXP / m_character.CharacterData.XPForCurrentLevel;
			m_gaugeXP.sliderValue = sliderValue2;
		}
		else
		{
			m_hp.gameObject.SetActive(true);
			m_gaugeHP.gameObject.SetActive(false);
		}
	}

	public void RefreshCharacter()
	{
		Setup(m_character);
	}

	/// <summary>
	/// Swaps only the icon and highlight for the slot that the item's type uses. The stats are left
	/// for the caller to refresh.
	/// </summary>
	public void UpdateItem(InventoryItem item)
	{
		if (m_character.CharacterData.IsPrimaryEquipment(item.m_itemData.type))
		{
			m_primaryWeapon.spriteName = item.m_itemData.hiResPicture;
			SetItemColor(m_primaryItem, m_primaryItemFrame, m_primaryItemGlow, item.m_itemData.equipmentItemCategory);
		}
		else
		{
			m_secondaryWeapon.spriteName = item.m_itemData.hiResPicture;
			SetItemColor(m_secondaryItem, m_secondaryItemFrame, m_secondaryItemGlow, item.m_itemData.equipmentItemCategory);
		}
	}

	private void SelectVillager()
	{
		if (!m_redBG.activeSelf && OnVillagerSelected != null && !m_character.IsCaptured)
		{
			OnVillagerSelected(m_character, this);
		}
	}

	/// <summary>
	/// The button logic runs only when a heal button is assigned, and it also assumes the off
	/// button exists.
	/// </summary>
	private void Update()
	{
		if (m_character != null)
		{
			if (m_healButton != null)
			{
				m_healOffButton.SetActive(true);
				// Critical injury shows the heal button. Missing health shows the feed caption,
				// which is active only when the player has food and otherwise shows on the
				// disabled button. Full health hides both buttons.
				if (m_character.IsCriticallyInjured())
				{
					m_healButton.SetActive(true);
					m_healOffButton.SetActive(false);
					if (s_textHeal == null || s_textHeal == string.Empty)
					{
						s_textHeal = StringLocalisation.Localise("STRING_HURRY_HEAL");
					}
					m_healButton.GetComponentInChildren<UILabel>().text = s_textHeal;
				}
				else if (!m_character.IsAtFullHealth())
				{
					if (s_textFeed == null || s_textFeed == string.Empty)
					{
						s_textFeed = StringLocalisation.Localise("STRING_GUI_RADIAL_HURRY_FEED");
					}
					if (App.Instance.LRPlayer.Currencies.Food > 0)
					{
						m_healButton.SetActive(true);
						m_healOffButton.SetActive(false);
						m_healButton.GetComponentInChildren<UILabel>().text = s_textFeed;
					}
					else
					{
						m_healButton.SetActive(false);
						m_healOffButton.SetActive(true);
						m_healOffButton.GetComponentInChildren<UILabel>().text = s_textFeed;
					}
				}
				else
				{
					m_healButton.SetActive(false);
					m_healOffButton.SetActive(false);
				}
			}
			// While the character is critically injured, the gauge shows the elapsed fraction of
			// coma recovery instead of health. For example, total 60 and remaining 15 gives 0.75,
			// and the label shows the remaining time.
			if (m_character.IsCriticallyInjured())
			{
				float sliderValue = (m_character.ComaRecoveryTotalTime - m_character.ComaRecoveryTime) / m_character.ComaRecoveryTotalTime;
				m_gaugeHPIcon.spriteName = "ui_icon_infoboxSkull";
				m_gaugeHP.sliderValue = sliderValue;
				m_labelCurrentHP.text = TimeString.GetFormatedTimeString(m_character.ComaRecoveryTime);
				m_gaugeHP.foreground.GetComponent<UISprite>().color = new Color(0.77254903f, 0.03529412f, 0.03529412f);
			}
			else if (m_showCurrentHp)
			{
				m_gaugeHPIcon.spriteName = "ui_icon_infoboxLife";
				// Max health is truncated to int here, unlike the float division in ShowCurrentHP.
				// The label therefore shows a whole-number maximum.
				int num = (int)m_character.CharacterData.GetStatForDisplay(StatType.Health);
				m_hp.gameObject.SetActive(false);
				m_gaugeHP.gameObject.SetActive(true);
				m_gaugeHP.foreground.GetComponent<UISprite>().color = ((!m_character.IsResting()) ? App.Instance.ArtDB.Colours.CharacterFullHealth : App.Instance.ArtDB.Colours.CharacterResting);
				float sliderValue2 = (float)m_character.CharacterData.CurrentHealth / (float)num;
				m_gaugeHP.sliderValue = sliderValue2;
				if (m_characterHP != m_character.CharacterData.CurrentHealth)
				{
					m_characterHP = m_character.CharacterData.CurrentHealth;
					m_labelCurrentHP.text = m_characterHP + "/" + num;
				}
			}
		}
	}

	/// <summary>
	/// Dropping the delegate releases the listeners' references once the card is gone.
	/// </summary>
	private void OnDestroy()
	{
		OnVillagerSelected = null;
	}
}
