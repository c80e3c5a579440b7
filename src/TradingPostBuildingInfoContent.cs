/*
 * Shows the trading post's profit margin as a percentage. The upgrade view also shows the next
 * level's increase.
 */
using UnityEngine;

public class TradingPostBuildingInfoContent : InfoBoxBuilding
{
	[SerializeField]
	UpgradableLabel m_slotsCapacity;

	protected override void ShowConstructionInfo(BuildingDescription desc)
	{
		SetInfoValues(desc.profitMargin);
	}

	protected override void ShowUpgradeInfo(BuildingDescription desc)
	{
		// This requires desc.UpgradesTo.
		SetUpgradeInfoValues(desc.profitMargin, (desc.UpgradesTo.profitMargin - desc.profitMargin));
	}

	protected override void ShowInfo(Building building)
	{
		SetInfoValues(building.Desc.profitMargin);
	}

	void SetInfoValues(float profitMargin)
	{
		m_slotsCapacity.ValueSuffix("%");
		// The fraction becomes a percentage, so 0.15 shows 15.
		m_slotsCapacity.Setup((profitMargin * 100f), 0);
	}

	void SetUpgradeInfoValues(float profitMargin, float newprofitMargin)
	{
		m_slotsCapacity.ValueSuffix("%");
		// The difference is scaled the same way, so margins of 0.15 and 0.2 show 15 with +5.
		m_slotsCapacity.Setup((profitMargin * 100f), (newprofitMargin * 100f));
	}
}
