/*
 * Fills a character info box in one of two modes: a live stats view (XP, health, DPS, defense,
 * equipment with a rarity glow, and the fame still needed) or an upgrade view that animates each
 * stat from a start value by a delta. SetInfoPanelContent routes an EntityMenu's data object.
 * Level-up data goes to FeedLevelup and anything else goes to Feed. FeedLevelup chains the upgrade
 * labels through callbacks: health plays first, its callback plays DPS, DPS plays defense, and
 * defense starts the coroutine that reveals newly unlocked weapons. mCharacter is set by every
 * feed path and read by Update, which refreshes the health gauge each frame while the live view is
 * active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterStatsBox : InfoBox
{
    public UISlider gaugeXP = null;
    public UILabel xpValueLbl = null;
	
    public UISlider gaugeHealth = null;
    public UILabel healthValueLbl = null;
    public UISprite hpGaugeBG = null;
    public UISprite hpGaugeIcon = null;
	
    public UpgradableLabel dpsLabel = null;
    public UpgradableLabel defenseLabel = null;
	
    public UpgradableLabel upgradeDpsLabel = null;
    public UpgradableLabel upgradeDefenseLabel = null;
	
    public UpgradableLabel healthStatLbl = null;
	
    public UISprite m_primaryEquipment = null;
    public UISprite m_secondaryEquipment = null;
	
    /// <summary>
    /// stats and upgradeStats are always toggled as opposites by the feed paths: the live view
    /// versus the start-and-delta upgrade labels.
    /// </summary>
    public GameObject stats = null;
    public GameObject upgradeStats = null;

    [SerializeField]
    private GameObject m_unlockedWeaponsRow = null;
    [SerializeField]
    private GameObject m_weaponSlot1 = null;
    [SerializeField]
    private UISprite m_iconSlot1 = null;
    [SerializeField]
    private GameObject m_weaponSlot2 = null;
    [SerializeField]
    private UISprite m_iconSlot2 = null;
    [SerializeField]
    private GameObject m_weaponSlot3 = null;
    [SerializeField]
    private UISprite m_iconSlot3 = null;

    [SerializeField]	
	protected GameObject m_itemGlowGOPrimary = null;
	[SerializeField]
	protected UISlicedSprite m_ItemGlowSpritePrimary = null;
	[SerializeField]
	protected UISlicedSprite m_ItemGlowFramePrimary = null;
	[SerializeField]
	protected GameObject m_itemGlowGOSecondary = null;
	[SerializeField]
	protected UISlicedSprite m_ItemGlowSpriteSecondary = null;
	[SerializeField]
	protected UISlicedSprite m_ItemGlowFrameSecondary = null;

    [SerializeField]
    private UILabel m_fameLevel = null;

    /// <summary>
    /// Character last fed; Update does nothing while this is null, and the weapon coroutine and the
    /// collect-popup removal read it after FeedLevelup sets it.
    /// </summary>
    private Character mCharacter;

    /// <summary>
    /// Tracks whether the background story replaces the stats; ShowBackgroundStory flips it and
    /// Awake resets it to false.
    /// </summary>
    private bool mShowingStory = false;

    private void Awake()
    {
        mShowingStory = false;
    }
    
    public override void SetInfoPanelContent(object obj)
    {
        EntityMenu entityMenu = obj as EntityMenu;
		// obj must be an EntityMenu; otherwise the as-cast yields null and reading DataObject
		// throws.
		if(entityMenu.DataObject is CharacterLevelupStatsData)
		{
			FeedLevelup(entityMenu.DataObject as CharacterLevelupStatsData);
			// Must follow FeedLevelup, because that call is what sets mCharacter to the levelled
			// character.
			mCharacter.RemoveCollectPopup(CollectFxType.CharacterLevelUp);
		}
		else
		{
			// Data that is neither level-up data nor a Character reaches Feed as null, which Feed
			// then dereferences.
			Feed(entityMenu.DataObject as Character);
		}
    }	
	
	public void Feed(Character character)
	{
		// With no training class, a character that has a training building gets neither view
		// updated; only mCharacter is set.
		Feed(character, null);
	}
	
	public void FeedLevelup(CharacterLevelupStatsData characterData)
	{
		mCharacter = characterData.character;
		int levelUps = characterData.levelUps;
        CharacterClassData trainingClass = mCharacter.CharacterData.ClassData;
		
		stats.SetActive(false);
		upgradeStats.SetActive(true);
		
		// This is the level before the level ups. For example, Level 7 with levelUps 2 gives 5, so
		// the start values are computed at level 5 and the targets come from the character's
		// present values.
		int currentLevel = mCharacter.CharacterData.Level - levelUps;
		
		float sourceHealthStat = mCharacter.CharacterData.GetStatForDisplay(StatType.Health, trainingClass, currentLevel);
		float targetHealthstat = mCharacter.GetFullHealth();
		
		// Only this label is started directly, at the end of the method; the others wait for the
		// callback of the label before them.
		healthStatLbl.SetupQueued(
			sourceHealthStat,
			targetHealthstat - sourceHealthStat,
			()=>
			{
				upgradeDpsLabel.Play();
			});
			
		float sourceDps = mCharacter.CharacterData.GetStatForDisplay(StatType.DPS, trainingClass, currentLevel);
		float targetDps = mCharacter.CharacterData.DPS;
		
		// The start is truncated but the delta is rounded. For example, 10.6 to 13.2 starts at 10
		// with a delta of RoundToInt(2.6) = 3, ending at 13.
		upgradeDpsLabel.SetupQueued(
			(int)sourceDps,
			Mathf.RoundToInt(targetDps - sourceDps),
			()=>
			{
				upgradeDefenseLabel.Play();
			});
			
		// Both values are floored before subtracting. For example, 4.9 and 7.2 give 4 and 7, so
		// the delta is 3.
		int defenseSource = Mathf.FloorToInt(mCharacter.CharacterData.GetStatForDisplay(StatType.Defense, trainingClass, currentLevel));
		int defenseTarget = Mathf.FloorToInt(mCharacter.CharacterData.GetStatForDisplay(StatType.Defense));
		
		upgradeDefenseLabel.SetupQueued(
			defenseSource,
			defenseTarget - defenseSource,
			()=>
			{
				StartCoroutine(EnableWeaponSlots());
			});
			
		// Must come after all three SetupQueued calls, so that every callback in the chain already
		// has its label prepared.
		healthStatLbl.Play();
	}

    private IEnumerator EnableWeaponSlots()
    {
        List<EquipmentItem> unlockedWeapons = new List<EquipmentItem>();
        // Gathers the weapons unlocked at the character's current level for the types of the
        // class's default primary and secondary weapons.
        unlockedWeapons.AddRange(MonoSingleton<App>.Instance.GameDB.GetUnlockedWeaponsAtLevel(mCharacter.CharacterData.ClassData.defaultPrimaryWeapon.type, mCharacter.CharacterData.Level));
        unlockedWeapons.AddRange(MonoSingleton<App>.Instance.GameDB.GetUnlockedWeaponsAtLevel(mCharacter.CharacterData.ClassData.defaultSecondaryWeapon.type, mCharacter.CharacterData.Level));

        bool unlockWeapons = unlockedWeapons.Count > 0;
        if (unlockWeapons)
        {
            m_unlockedWeaponsRow.SetActive(true);

            // Orders the weapons by crafting cost, highest first, so the three costliest fill
            // slots one to three and any others are not shown.
            unlockedWeapons.Sort((a, b) =>
            {
                return a.craftingCost > b.craftingCost ? -1 : 1;
            });
	
            bool enable = unlockedWeapons.Count > 0;
            if (enable)
            {
                // The slots appear one by one. With three weapons they show 0.5, 0.75 and 1.0
                // seconds after the coroutine starts.
                yield return new WaitForSeconds(0.5f);
                m_weaponSlot1.SetActive(enable);
                m_iconSlot1.spriteName = unlockedWeapons[0].hiResPicture;
            }

            enable = unlockedWeapons.Count > 1;
            if (enable)
            {
                yield return new WaitForSeconds(0.25f);
                m_weaponSlot2.SetActive(enable);
                m_iconSlot2.spriteName = unlockedWeapons[1].hiResPicture;
            }

            enable = unlockedWeapons.Count > 2;
            if (enable)
            {
                yield return new WaitForSeconds(0.25f);
                m_weaponSlot3.SetActive(enable);
                m_iconSlot3.spriteName = unlockedWeapons[2].hiResPicture;
            }
        }

        yield return null;
    }
    
    /// <summary>
    /// Shows the glow for equipment above Standard or Default, tinting both the glow sprite and its
    /// frame with the category's highlight colour.
    /// </summary>
    protected void SetItemColor(EquipmentItem equipment, 
						GameObject itemGlowGO, 
						UISlicedSprite itemGlowFrame, 
						UISlicedSprite itemGlowSprite)
	{
		bool isStandardItem = (equipment.equipmentItemCategory == EEquipmentItemCategory.Standard) || 
			(equipment.equipmentItemCategory == EEquipmentItemCategory.Default);
		
		itemGlowGO.SetActive(!isStandardItem);
		
		if(isStandardItem)
		{
			// For plain items the glow object was just hidden, so leaving the colours as they are
			// has no visible effect.
			return;
		}
		
		// A category outside the three cases below keeps this white glow.
		Color glowColor = Color.white;

		switch(equipment.equipmentItemCategory)
		{
			case EEquipmentItemCategory.Enchanted:
				glowColor = MonoSingleton<App>.Instance.ArtDB.Colours.EnchantedItemHighlight;
				break;
			case EEquipmentItemCategory.Master:
				glowColor = MonoSingleton<App>.Instance.ArtDB.Colours.MasterItemHighlight;
				break;
			case EEquipmentItemCategory.Legendary:
				glowColor = MonoSingleton<App>.Instance.ArtDB.Colours.LegendaryItemHighlight;
				break;
		}
		
		itemGlowSprite.color = glowColor;
		itemGlowFrame.color = glowColor;
	}
	
	public void Feed(Character character, CharacterClassData trainingClass)
    {
		mCharacter = character;
        // A character with a training building gets the upgrade preview. Here the start is the
        // present value and the target is the value at the level the building trains to, which is
        // the reverse of FeedLevelup.
        if(character.TrainingBuilding != null)
        {
			if(trainingClass != null)
			{
				stats.SetActive(false);
				upgradeStats.SetActive(true);
				
				int newLevel = character.TrainingBuilding.GetTrainsToLevelInfo();
				float sourceHealthStat = character.GetFullHealth();
				float targetHealthstat = character.CharacterData.GetStatForDisplay(StatType.Health,trainingClass,newLevel);
				
				// Setup rather than SetupQueued is used, so nothing chains these three labels the
				// way FeedLevelup does.
				healthStatLbl.Setup(
					sourceHealthStat,
					targetHealthstat - sourceHealthStat);
					
				float sourceDps = character.CharacterData.DPS;
				float targetDps = character.CharacterData.GetStatForDisplay(StatType.DPS,trainingClass,newLevel);
				
				upgradeDpsLabel.Setup(
					(int)sourceDps,
					Mathf.RoundToInt(targetDps - sourceDps));
					
				int sourceDefense = Mathf.FloorToInt(character.CharacterData.GetStatForDisplay(StatType.Defense));
				int targetDefense = Mathf.FloorToInt(character.CharacterData.GetStatForDisplay(StatType.Defense, trainingClass, newLevel));
				
				upgradeDefenseLabel.Setup(
					sourceDefense,
					targetDefense - sourceDefense);
			}
        }
		else
		{
			// A character with no training building gets the live stats view.
			stats.SetActive(true);
			upgradeStats.SetActive(false);
			
			m_primaryEquipment.spriteName = character.CharacterData.GetPrimaryEquipment().hiResPicture;
			m_secondaryEquipment.spriteName = character.CharacterData.GetSecondaryEquipment().hiResPicture;
			
			SetItemColor(
				character.CharacterData.GetPrimaryEquipment(),
				m_itemGlowGOPrimary,
				m_ItemGlowFramePrimary,
				m_ItemGlowSpritePrimary);
				
			SetItemColor(
				character.CharacterData.GetSecondaryEquipment(),
				m_itemGlowGOSecondary,
				m_ItemGlowFrameSecondary,
				m_ItemGlowSpriteSecondary);
		
            if(character.CharacterData.IsAtMaxLevel)
            {
                // At max level the label repeats XPForLevel(Level - 1) on both sides, for example
                // 500/500, and the gauge is pinned full.
                int xpForMaxLevel = (int)character.CharacterData.XPForLevel(character.CharacterData.Level - 1);
                xpValueLbl.text = xpForMaxLevel + "/" + xpForMaxLevel;
                gaugeXP.sliderValue = 1;
            }
            else
            {
                xpValueLbl.text = (int)character.CharacterData.CurrentLevelXP + "/" + (int)character.CharacterData.XPForCurrentLevel;
                // The gauge fraction is current-level XP over the XP the level needs. For example,
                // 150 of 600 gives 0.25.
                gaugeXP.sliderValue = character.CharacterData.CurrentLevelXP / character.CharacterData.XPForCurrentLevel;
            }

            healthValueLbl.text = character.GetHealth() + "/" + character.GetFullHealth();
            // The float casts keep the ratio fractional. For example, 30 of 120 health gives 0.25.
            gaugeHealth.sliderValue = (float)character.GetHealth() / (float)character.GetFullHealth();

            dpsLabel.Setup(Mathf.RoundToInt(character.CharacterData.DPS));
            defenseLabel.Setup(Mathf.RoundToInt(character.CharacterData.GetStatForDisplay(StatType.Defense)));

            // Fame
            if (!character.CharacterData.IsAtMaxLevel)
            {
                int famePoints = character.CharacterData.LevelStatsData.famePoints;
                // This is the next level's fame threshold minus the current level's. For example,
                // 100 and 40 give 60.
                int famePointsNeeded = MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats(character.CharacterData.Level + 1).famePoints - famePoints;

                m_fameLevel.gameObject.SetActive(true);
                m_fameLevel.text = string.Format(StringLocalisation.Localise("STRING_FAME_CHARACTER_GAIN"), famePointsNeeded);
            }
        }
    }

    void Update()
    {
        // Runs only while the live stats object is active, so showing the background story also
        // pauses this refresh.
        if (stats.gameObject.activeSelf && mCharacter != null)
        {
            if (mCharacter.IsCriticallyInjured())
            {
                hpGaugeIcon.spriteName = "ui_icon_infoboxSkull";
                // The gauge fills as the coma recovery runs down. For example, a total of 60 with
                // 15 remaining gives (60 - 15) / 60 = 0.75.
                float factor = (mCharacter.ComaRecoveryTotalTime - mCharacter.ComaRecoveryTime) / mCharacter.ComaRecoveryTotalTime;
                gaugeHealth.sliderValue = factor;
                healthValueLbl.text = StringLocalisation.Localise("STRING_INFO_COMA") + " : " + TimeString.GetFormatedTimeString(mCharacter.ComaRecoveryTime);
                hpGaugeBG.color = new Color(197 / 255.0f, 9 / 255.0f, 9 / 255.0f);
            }
            else
            {
                hpGaugeIcon.spriteName = "ui_icon_infoboxLife";
                // Outside a coma, each frame rewrites the same health text and ratio that Feed
                // set, so damage or healing shows without re-feeding.
                healthValueLbl.text = mCharacter.GetHealth() + "/" + mCharacter.GetFullHealth();
                gaugeHealth.sliderValue = (float)mCharacter.GetHealth() / (float)mCharacter.GetFullHealth();
                hpGaugeBG.color = new Color(129 / 255.0f, 255 / 255.0f, 112 / 255.0f);
            }
        }
    }

    /// <summary>
    /// Each call flips between the story and the stats, hiding the stats while the story is shown.
    /// </summary>
    public void ShowBackgroundStory()
    {
        mShowingStory = !mShowingStory;
        NGUITools.SetActive(stats, !mShowingStory);
    }
}
