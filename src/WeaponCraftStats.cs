/*
 * Building info box that shows craftable items as sprites under a root transform, one child per
 * item in list order. Construction and building info use the given description, while upgrade info
 * uses the description it upgrades to and marks items new at that level.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponCraftStats : InfoBoxBuilding 
{
    [SerializeField]
    private Transform m_rootElement = null;
    [SerializeField]
    private UILabel m_title = null;
    protected override void ShowConstructionInfo(BuildingDescription desc)
    {
        Feed(desc, false);
    }

    protected override void ShowUpgradeInfo(BuildingDescription desc)
    {
        Feed(desc.UpgradesTo, true);
    }

    protected override void ShowInfo(Building building)
    {
        Feed(building.Desc, false);
    }

    private void Feed(BuildingDescription desc, bool showNew)
    {
        m_title.text = StringLocalisation.Localise("STRING_CRAFTEQUIPMENT_INFOTITLE");

        int itemCounter = 0;
        Dictionary<EItemType, List<GameItem>> items = MonoSingleton<App>.Instance.GameDB.ListCraftableItems(desc);
        foreach (List<GameItem> itemList in items.Values)
        {
            foreach (GameItem item in itemList)
            {
                // Items with craft level -1 are skipped and take no slot.
                if (item.craftLevel == -1)
                    continue;

                // The root must have at least as many children as items shown, since GetChild is
                // indexed by the running count.
                Transform itemSprite = m_rootElement.GetChild(itemCounter);
                itemSprite.gameObject.SetActive(true);
                itemSprite.GetComponent<UISprite>().spriteName = item.hiResPicture;
                // With UpgradeLevel 2, an item at craft level 3 is drawn dark and translucent,
                // while one at level 2 or below is white.
                itemSprite.GetComponent<UISprite>().color = item.craftLevel > desc.UpgradeLevel ? new Color(0.0f, 0.0f, 0.0f, 0.27f) : Color.white;
                // Only items unlocked exactly at this level pulse, and only on the upgrade view.
                itemSprite.GetComponent<TweenScale>().enabled = showNew && item.craftLevel == desc.UpgradeLevel;
                itemCounter++;
            }
        }

        // Leftover slots are hidden; used slots are re-activated above.
        for (int i = itemCounter; i < m_rootElement.childCount; i++)
            m_rootElement.GetChild(i).gameObject.SetActive(false);
    }
}
