/*
 * Fills the info box for production buildings in one of two layouts. The construction view shows
 * the icons of craftable items. The upgrade and info views show the craft amount and craft time
 * bonuses as percentages. Each entry point activates one layout group before calling Show, and
 * Show chooses its branch by reading which group is active. The call order therefore matters.
 */
using System.Collections.Generic;
using UnityEngine;

public class FoodHouseStats : InfoBoxBuilding
{
    [SerializeField]
    UISprite[] m_foodSlots;

    [SerializeField]
    GameObject[] m_foodNewLabels;

    [SerializeField]
    GameObject m_iconsGO;

    [SerializeField]
    GameObject m_timeAmountGO;

    [SerializeField]
    UILabel m_labelCraftAmount;

    [SerializeField]
    UpgradableLabel m_labelCraftAmountValue;

    [SerializeField]
    UpgradableLabel m_labelCraftTimeValue;

    [SerializeField]
    UISprite m_IconCraftCategory;

    /// <summary>
    /// Only the construction view marks items unlocked at the current level as new.
    /// </summary>
    protected override void ShowConstructionInfo(BuildingDescription desc)
    {
        m_iconsGO.SetActive(true);
        m_timeAmountGO.SetActive(false);

        Show(desc, true);
    }

    protected override void ShowUpgradeInfo(BuildingDescription desc)
    {
        m_iconsGO.SetActive(false);
        m_timeAmountGO.SetActive(true);

        Show(desc, true, true);
    }

    protected override void ShowInfo(Building building)
    {
        m_iconsGO.SetActive(false);
        m_timeAmountGO.SetActive(true);

        Show(building.Desc);
    }

    void Show(BuildingDescription desc, bool showNew = false, bool showUpgradeInfo = false)
    {
        // The branch depends on the SetActive calls made by the caller just before this method. It
        // does not depend on its arguments.
        if (m_iconsGO.activeSelf)
        {
            int i = 0;
            // Items come grouped by item type and fill the slots in dictionary order, one slot per
            // item.
            Dictionary<EItemType, List<GameItem>> list = App.Instance.GameDB.ListCraftableItems(desc);
            foreach (List<GameItem> elements in list.Values)
            {
                foreach (GameItem element in elements)
                {
                    // Items beyond the number of slots are skipped. Slots that are not reached
                    // keep whatever state they had before. m_foodNewLabels is indexed the same
                    // way, so it needs at least as many entries as m_foodSlots.
                    if (i < m_foodSlots.Length)
                    {
                        m_foodSlots[i].gameObject.SetActive(true);
                        m_foodSlots[i].spriteName = element.hiResPicture;
                        // Items whose craft level is above the building's level are drawn as a
                        // dark, mostly transparent silhouette. All other items are drawn in full
                        // colour.
                        m_foodSlots[i].color = element.craftLevel > desc.UpgradeLevel ? new Color(0.0f, 0.0f, 0.0f, 0.27f) : Color.white;
                        // The "new" badge appears only when the flag is set and the item unlocks
                        // at exactly this level.
                        m_foodNewLabels[i].gameObject.SetActive(showNew && element.craftLevel == desc.UpgradeLevel);

                        i++;
                    }
                }
            }
        }
        else
        {
            // Categories other than food, wood and stone leave the icon and label text as they
            // were.
            switch (desc.Category)
            {
                case BuildingCategory.FoodProduction:
                    m_IconCraftCategory.spriteName = "ui_map_miss_food";
                    m_labelCraftAmount.text = StringLocalisation.Localise("STRING_BUILDING_CRAFTANMOUNT");
                    break;

                case BuildingCategory.WoodProduction:
                    m_IconCraftCategory.spriteName = "ui_map_miss_wood";
                    m_labelCraftAmount.text = StringLocalisation.Localise("STRING_BUILDING_CRAFTANMOUNT_WOOD");
                    break;

                case BuildingCategory.StoneProduction:
                    m_IconCraftCategory.spriteName = "ui_map_miss_stone";
                    m_labelCraftAmount.text = StringLocalisation.Localise("STRING_BUILDING_CRAFTANMOUNT_STONE");
                    break;
            }

            // The fraction becomes a percentage. For example, 0.1 shows 10, and a next level of
            // 0.25 gives an increase of round(25 - 10) = 15.
            float baseValue = desc.craftAmountPercentIncrease*100f;
            float upgradeValue = desc.UpgradesTo != null && showUpgradeInfo ? Mathf.Round(desc.UpgradesTo.craftAmountPercentIncrease*100f - baseValue) : 0;
            m_labelCraftAmountValue.ValueSuffix("%");
            m_labelCraftAmountValue.Setup(baseValue, upgradeValue);

            m_labelCraftTimeValue.ValueSuffix("%");
            // The time reduction is shown on a base of 100. For example, 0.2 shows 120, and a next
            // level of 0.3 gives an increase of 10. With no next level, or outside the upgrade
            // view, the increase is 0.
            baseValue = 100f + 100f*desc.craftTimePercentReduction;
            upgradeValue = desc.UpgradesTo != null && showUpgradeInfo ? Mathf.Round(100f + 100f*desc.UpgradesTo.craftTimePercentReduction - baseValue) : 0;
            m_labelCraftTimeValue.Setup(baseValue, upgradeValue);
        }
    }
}
