/*
 * Shows a stone store's capacity. The upgrade view also shows how much capacity the next level
 * adds.
 */
using UnityEngine;

public class StoneStoreInfoContent : InfoBoxBuilding
{
    [SerializeField]
    UpgradableLabel m_StoneStoreCapacity;

    protected override void ShowConstructionInfo(BuildingDescription desc)
    {
        SetInfoValues(desc.StoneUnitCapacity, 0);
    }

    protected override void ShowUpgradeInfo(BuildingDescription desc)
    {
        // If there is no next level, the increase stays 0 instead of reading a missing
        // description.
        float upgradeValue = 0;
        if (desc.UpgradesTo != null)
        {
            // For example, capacities of 100 and 150 show 100 with +50.
            upgradeValue = (desc.UpgradesTo.StoneUnitCapacity - desc.StoneUnitCapacity);
        }

        SetInfoValues(desc.StoneUnitCapacity, upgradeValue);
    }

    protected override void ShowInfo(Building building)
    {
        SetInfoValues(building.Desc.StoneUnitCapacity, 0);
    }

    void SetInfoValues(float capacity, float capacityIncrease)
    {
        m_StoneStoreCapacity.Setup(capacity, capacityIncrease);
    }
}
