/*
 * Base grid row for goals that owns the reward widgets. A subclass fills its own labels in
 * PopulateContent and then calls SetupReward, which gets text and icon from RewardString and
 * decides whether the collect button is live, greyed or hidden. When a reward is collected, the
 * subclass calls GrantReward, which hides the button, sends the reward to the tree, the inventory
 * or the currencies according to its type, and then updates the player's reward indicator.
 */
using UnityEngine;

public abstract class GoalGridItem<T> : GridItem
{
	[SerializeField]
	private UILabel m_rewardLabel;
	[SerializeField]
	private UISprite m_rewardIcon;
	[SerializeField]
	private GameObject m_rewardButton;
	[SerializeField]
	private GameObject m_rewardButtonDisabled;
	[SerializeField]
	private UIAtlas m_weaponRewardAtlas;

	public abstract void PopulateContent(T contentObject);
	public abstract void RefreshContent();

	/// <summary>
	/// Shows the live collect button whatever the reward state, and hides the greyed copy when the
	/// prefab has one.
	/// </summary>
	public void ForceEnableCollect()
	{
		m_rewardButton.SetActive(true);
		if (m_rewardButtonDisabled != null)
		{
			m_rewardButtonDisabled.SetActive(false);
		}
	}

	protected string RewardIconName
	{
		get
		{
			return m_rewardIcon.spriteName;
		}
	}
	
	/// <summary>
	/// enableCollect drives the live button; the optional greyed button shows only when collecting
	/// is disabled and grayoutCollectButton is set, so with both false neither button is visible;
	/// the icon's parent is hidden when amount is zero or less.
	/// </summary>
	protected void SetupReward(RewardType type, string rewardID, int amount, bool enableCollect, bool grayoutCollectButton = false)
	{
		string desc = string.Empty;
		string spriteName = string.Empty;

		RewardString(type, rewardID, amount, out desc, out spriteName);

		m_rewardLabel.text = desc;
		m_rewardIcon.spriteName = spriteName;

		m_rewardButton.SetActive(enableCollect);
		if (m_rewardButtonDisabled != null)
		{
			m_rewardButtonDisabled.SetActive(!enableCollect && grayoutCollectButton);
		}

		m_rewardIcon.transform.parent.gameObject.SetActive(amount > 0);
	}
	
	protected void RewardString(RewardType type, string rewardID, int amount, out string description, out string spriteName)
	{
		description = string.Empty;
		// The default sprite is built from the lower-cased enum name, e.g. Wood gives
		// ui_map_miss_wood; only Blueprint and Weapon replace it with a database picture and
		// switch the icon to the weapon atlas.
		spriteName = "ui_map_miss_" + type.ToString().ToLower();
		
		switch (type)
		{
			case RewardType.Blueprint:
			{
				description = rewardID;
				BlueprintData blueprintData = App.Instance.GameDB.QueryBlueprint(rewardID);

				m_rewardIcon.atlas = m_weaponRewardAtlas;
				spriteName = App.Instance.GameDB.GetBuildingDescription(blueprintData.buildingID).MenuPreview;
				break;
			}

			// SpecialPower keeps an empty description and the default sprite.
			case RewardType.SpecialPower:
			{
				break;
			}

			case RewardType.Weapon:
			{
				description = rewardID;
				var weaponData = App.Instance.GameDB.QueryItem<EquipmentItem>(rewardID);

				m_rewardIcon.atlas = m_weaponRewardAtlas;
				spriteName = weaponData.hiResPicture;
				break;
			}
				
			case RewardType.Acorn:
			{
				description = string.Format(StringLocalisation.Localise("STRING_REWARD_DESC_ACORN"), amount);
				break;
			}
			
			case RewardType.Food:
			{
				description = string.Format(StringLocalisation.Localise("STRING_REWARD_DESC_FOOD"), amount);
				break;
			}
			
			case RewardType.Wood:
			{
				description = string.Format(StringLocalisation.Localise("STRING_REWARD_DESC_WOOD"), amount);
				break;
			}

			case RewardType.Silver:
			{
				description = string.Format(StringLocalisation.Localise("STRING_REWARD_DESC_SILVER"), amount);
				break;
			}
			
			// Amber rewards use the gold description key.
			case RewardType.Amber:
			{
				description = string.Format(StringLocalisation.Localise("STRING_REWARD_DESC_GOLD"), amount);
				break;
			}
			
			case RewardType.Stone:
			{
				description = string.Format(StringLocalisation.Localise("STRING_REWARD_DESC_STONE"), amount);
				break;
			}
		}
	}

	protected void GrantReward(RewardType type, string id, int amount, Currencies.IncomeContext context, string swrveID)
	{
		// The live button is hidden before the grant, for every reward type.
		m_rewardButton.SetActive(false);
		switch (type)
		{
			case RewardType.Acorn:
			{
				// An acorn reward grows the tree once; the amount plays no part here.
				MonoSingleton<TreeManager>.Instance.TreeStructure.GrowTree();
				break;
			}
				
			case RewardType.Blueprint:
			{
				App.Instance.PlayerInventory.ConsumeBlueprint(id);
				break;
			}
			
			case RewardType.SpecialPower:
			{
				App.Instance.PlayerInventory.AddSpecialPower(id);
				break;
			}
			
			case RewardType.Weapon:
			{
				App.Instance.PlayerInventory.AddEquipmentItem(id, true);
				break;
			}

			case RewardType.Amber:
			case RewardType.Silver:
			case RewardType.Food:
			case RewardType.Wood:
			case RewardType.Stone:
			{
				// The five currency-like types are mapped to a currency, and a type that maps to
				// Invalid grants nothing.
				Currencies.Type currencyType = MissionReward.CurrencyTypeFromRewarType(type);
				
				if(currencyType != Currencies.Type.Invalid){
					App.Instance.LRPlayer.Currencies.GainCurrency(
						currencyType,
						amount,
						context,
						swrveID,
						-1,
						true);
				}
				break;
			}
		}
		
		App.Instance.LRPlayer.UpdateRewardIndicator();
	}
}
