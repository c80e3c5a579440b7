/*
 * Fills a map info panel either for the tree region (the parameterless Setup) or for a mission,
 * which may be shown as a coming-soon quest placeholder. The mission path looks up the map region
 * for the portrait and area, and shows the reward icon, difficulty and title only for a mission
 * that has a reward. XP and fame bonuses come from the mission data for quest missions and from
 * the reward's map section otherwise. When the player's fame level is below the mission's minimum,
 * a restriction message replaces the name and info text. Every Setup hides the raid button, so
 * ShowRaidButton must be called after it.
 */
using UnityEngine;


public class MapMissionInfoPanel : InfoContent
{
    [SerializeField]
    private UILabel missionName;

    [SerializeField]
    private UILabel xpBonus;

    [SerializeField]
    private UILabel fameBonusValue;

    [SerializeField]
    private UISprite missionRewardIcon;

    [SerializeField]
    private UILabel missionRewardValue;

    [SerializeField]
    private UILabel missionRewardTitle;

    [SerializeField]
    private UISprite missionPortrait;

    [SerializeField]
    private UILabel missionArea;

    [SerializeField]
    private UILabel missionDifficulty;

    [SerializeField]
    private GameObject backButton;

    [SerializeField]
    private GameObject raidButton;

    [SerializeField]
    private GameObject fameBadge;

    [SerializeField]
    private GameObject squareButtonGloss;

    [SerializeField]
    private UILabel fameLevelRestriction;

    /// <summary>
    /// Visibility reads the back button's own active flag and ignores the state of its parents.
    /// </summary>
    public bool EnableBackButton
    {
        get
        {
            return backButton.activeSelf;
        }
        set
        {
            backButton.SetActive(value);
        }
    }

    public Transform RaidButtonTransform
    {
        get
        {
            return raidButton.transform;
        }
    }

	private void Back()
	{
		MapController.GetInstance().UnselectCurrentLevel();
	}

	public void Setup()
	{
		// The tree variant uses the "Tree" region and hides every reward, difficulty, fame and XP
		// widget.
		MapRegionData mapRegion = App.Instance.GameDB.GetMapRegion("Tree");
		missionName.text = StringLocalisation.Localise("STRING_MAP_TREE_INFO_TITLE");
		missionPortrait.spriteName = mapRegion.spriteName;
		// Here the area label is keyed by the region id and the info text by its stringId.
		missionArea.text = StringLocalisation.Localise(mapRegion.id);
		infoText.text = StringLocalisation.Localise(mapRegion.stringId);
		missionRewardIcon.gameObject.SetActive(false);
		missionRewardValue.gameObject.SetActive(false);
		missionDifficulty.gameObject.SetActive(false);
		missionRewardTitle.gameObject.SetActive(false);
		fameBadge.SetActive(false);
		xpBonus.gameObject.SetActive(false);
		missionName.enabled = true;
		fameLevelRestriction.enabled = false;
		if (raidButton != null)
		{
			raidButton.SetActive(false);
		}
	}

	public void Setup(Mission missionData)
	{
		Setup(missionData, false);
	}

	public void Setup(Mission missionData, bool comingSoon)
	{
		// In the coming-soon case the region comes from the configured coming-soon quest location,
		// not from missionData.
		MapRegionData mapRegionData = null;
		if (comingSoon)
		{
			MapLocation mapLocation = MonoSingleton<App>.Instance.GameDB.GetMapLocation(MonoSingleton<App>.Instance.GameDB.MissionsGlobal.comingSoonQuestLocationID);
			mapRegionData = MonoSingleton<App>.Instance.GameDB.GetMapRegion(mapLocation.mapRegion);
		}
		else
		{
			mapRegionData = MonoSingleton<App>.Instance.GameDB.GetMapRegion(missionData.GetMapLocation().mapRegion);
		}
		missionName.text = ((!comingSoon) ? StringLocalisation.Localise(missionData.MissionName) : StringLocalisation.Localise("STRING_MISSION_QUEST_COMING_SOON"));
		missionPortrait.spriteName = mapRegionData.spriteName;
		missionArea.text = StringLocalisation.Localise(mapRegionData.stringId);
		// Reward widgets are shown only for a non-null mission whose reward type is not None, and
		// never in the coming-soon case.
		bool active = missionData != null && missionData.Reward.type != RewardType.None && !comingSoon;
		if (active)
		{
			missionRewardIcon.spriteName = missionData.Reward.GetRewardIconName();
			string text = missionData.Reward.amount.ToString();
			// For a special-power reward, the value label shows the short name of the hero who
			// owns the power instead of the amount.
			if (missionData.Reward.type == RewardType.SpecialPower)
			{
				CharacterData characterData = MonoSingleton<App>.Instance.GameDB.QueryHeroForSpecialPower(missionData.Reward.rewardID);
				text = StringLocalisation.Localise("STRING_NAME_SHORT_" + characterData.charId.ToUpper());
			}
			missionRewardValue.text = text;
			// The key is built from the enum name. For example, Hard gives
			// "STRING_MISSION_DIFFICULTY_Hard".
			string key = "STRING_MISSION_DIFFICULTY_" + missionData.DifficultyLevel.ToString();
			missionDifficulty.text = StringLocalisation.Localise(key);
		}
		missionRewardIcon.gameObject.SetActive(active);
		missionDifficulty.gameObject.SetActive(active);
		missionRewardTitle.gameObject.SetActive(active);
		// The title's active flag mirrors active. A weapon reward's title joins the item type
		// name, the localised level word and the item's level requirement.
		if (missionRewardTitle.gameObject.activeSelf)
		{
			if (missionData.Reward.type == RewardType.Weapon)
			{
				EquipmentItem equipmentItem = MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>(missionData.Reward.rewardID);
				missionRewardTitle.text = StringLocalisation.Localise(equipmentItem.GetItemTypeUIName()) + " " + StringLocalisation.Localise("STRING_LEVEL") + " " + equipmentItem.levelRequirement;
			}
			else
			{
				missionRewardTitle.text = StringLocalisation.Localise("STRING_REWARD");
			}
		}
		// The quantity label appears only when the rewards manager says this reward's quantity
		// should be displayed.
		missionRewardValue.gameObject.SetActive(missionData != null && MonoSingleton<App>.Instance.MissionRewardsManager.DisplayRewardQuantity(missionData.Reward));
		missionName.enabled = true;
		fameLevelRestriction.enabled = false;
		if (missionData != null)
		{
			// A quest mission uses its own flat XP bonus and shows no fame badge. Any other
			// mission takes both bonuses from the reward's section at the reward's level.
			if (missionData.IsQuestMission)
			{
				fameBadge.SetActive(false);
				xpBonus.text = string.Format("+{0} XP", missionData.MissionData.xpBonus);
				xpBonus.gameObject.SetActive(missionData.MissionData.xpBonus > 0);
			}
			else
			{
				MapSectionRewards section = missionData.Reward.Section;
				int sectionFameBonus = section.GetSectionFameBonus(missionData.Reward.level);
				int sectionXPBonus = section.GetSectionXPBonus(missionData.Reward.level);
				xpBonus.gameObject.SetActive(sectionXPBonus > 0);
				xpBonus.text = string.Format("+{0} XP", sectionXPBonus);
				fameBadge.SetActive(sectionFameBonus > 0);
				fameBonusValue.text = string.Format("+{0}", sectionFameBonus);
			}
			// The restriction applies when the fame level is below the minimum. For example, fame
			// 3 against a minimum of 5 shows the message with 5 and hides the mission name.
			fameLevelRestriction.enabled = MonoSingleton<App>.Instance.LRPlayer.FameLevel < missionData.MissionData.minFameLevel;
			if (fameLevelRestriction.enabled)
			{
				fameLevelRestriction.text = string.Format(StringLocalisation.Localise("STRING_FAME_BLOCKED"), missionData.MissionData.minFameLevel);
				missionName.enabled = false;
			}
		}
		else
		{
			fameBadge.SetActive(false);
			xpBonus.gameObject.SetActive(false);
		}
		// The info text has a fixed priority: the coming-soon description first, then the fame
		// explanation, then the mission's own description.
		if (comingSoon)
		{
			infoText.text = StringLocalisation.Localise("STRING_MISSION_QUEST_COMING_SOON_DESCRIPTION");
			missionRewardValue.gameObject.SetActive(false);
			xpBonus.gameObject.SetActive(false);
			squareButtonGloss.SetActive(false);
		}
		else if (fameLevelRestriction.enabled)
		{
			// The second fame explanation is chosen when the current quest mission's ID is above
			// 11.
			bool flag = MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission != null && MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID > 11;
			infoText.text = StringLocalisation.Localise((!flag) ? "STRING_FAME_INFO" : "STRING_FAME_INFO2");
		}
		else
		{
			infoText.text = StringLocalisation.Localise(missionData.Description);
		}
		if (raidButton != null)
		{
			raidButton.SetActive(false);
		}
	}

	public void ShowRaidButton(bool show)
	{
		if (raidButton != null)
		{
			// The raid button stays hidden whenever the fame restriction label is enabled.
			raidButton.SetActive(show && !fameLevelRestriction.enabled);
		}
	}

    public void SetRaidButonTarget(GameObject target, string fnName)
    {
        // Retargets the raid button's UIButtonMessage so that a click sends fnName to target.
        UIButtonMessage component = raidButton.GetComponent<UIButtonMessage>();
        component.target = target;
        component.functionName = fnName;
    }
}
