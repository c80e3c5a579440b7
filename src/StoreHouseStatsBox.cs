/*
 * Shows food, wood and silver store capacities. The upgrade view shows each capacity with the
 * increase the next level adds.
 */
using UnityEngine;

public class StoreHouseStatsBox : InfoBoxBuilding
{
    [SerializeField]
    UpgradableLabel m_foodStoreCapacity;

    [SerializeField]
    UpgradableLabel m_woodStoreCapacity;

    [SerializeField]
    UpgradableLabel m_silverStoreCapacity;

    protected override void ShowConstructionInfo(BuildingDescription desc)
    {
        SetInfoValues(desc.FoodUnitCapacity, desc.WoodUnitCapacity, desc.SilverUnitCapacity);
    }

    /// <summary>
    /// This requires desc.UpgradesTo. Although the parameters are named new..., the second value of
    /// each pair is the difference, not the new capacity.
    /// </summary>
    protected override void ShowUpgradeInfo(BuildingDescription desc)
    {
        SetUpgradeInfoValues(
            desc.FoodUnitCapacity, (desc.UpgradesTo.FoodUnitCapacity - desc.FoodUnitCapacity),
            desc.WoodUnitCapacity, (desc.UpgradesTo.WoodUnitCapacity - desc.WoodUnitCapacity),
            desc.SilverUnitCapacity, (desc.UpgradesTo.SilverUnitCapacity - desc.SilverUnitCapacity));
    }

    protected override void ShowInfo(Building building)
    {
        SetInfoValues(building.Desc.FoodUnitCapacity, building.Desc.WoodUnitCapacity, building.Desc.SilverUnitCapacity);
    }

    /// <summary>
    /// The construction and info views pass 0 as every increase.
    /// </summary>
    void SetInfoValues(int foodCapacity, int woodCapacity, int silverCapacity)
    {
        m_foodStoreCapacity.Setup(foodCapacity, 0);
        m_woodStoreCapacity.Setup(woodCapacity, 0);
        m_silverStoreCapacity.Setup(silverCapacity, 0);
    }

    void SetUpgradeInfoValues(float foodCapacity, float newFoodCapacity, float woodCapacity, float newWoodCapacity, float silverCapacity, float newSilverCapacity)
    {
        m_foodStoreCapacity.Setup(foodCapacity, newFoodCapacity);
        m_woodStoreCapacity.Setup(woodCapacity, newWoodCapacity);
        m_silverStoreCapacity.Setup(silverCapacity, newSilverCapacity);
    }
}
