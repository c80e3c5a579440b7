/*
 * Shows research icons for the lab's info box. It walks the research database by hero class and
 * stat, fills one child of m_rootElement per stat group, and hides the children it did not use.
 * The upgrade view compares items against the next level and marks what that level unlocks.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResearchCraftStats : InfoBoxBuilding
{
    [SerializeField]
    Transform m_rootElement;

    [SerializeField]
    UILabel m_title;

    protected override void ShowConstructionInfo(BuildingDescription desc)
    {
        Feed(desc);
    }

    /// <summary>
    /// The next level's description is passed, so the dimming and "new" checks compare against that
    /// level. desc.UpgradesTo must be set.
    /// </summary>
    protected override void ShowUpgradeInfo(BuildingDescription desc)
    {
        Feed(desc.UpgradesTo, true);
    }

    protected override void ShowInfo(Building building)
    {
        Feed(building.Desc);
    }

    void Feed(BuildingDescription desc, bool showNew = false)
    {
        m_title.text = StringLocalisation.Localise("STRING_BUILDING_LABHOUSE_INFOPANEL");

        int i = 0;
        
        var list = App.Instance.GameDB.ResearchDatabase();
        foreach (KeyValuePair<ECharacterClass, Dictionary<EResearchStats, List<ResearchItem>>> keyValuePair in list)
        {
            // Classes with no hero in the tree contribute no icons and take no slot.
            if (!App.Instance.CharacterManager.HasHeroClassInTree(keyValuePair.Key))
                continue;

            foreach (List<ResearchItem> researchObjects in keyValuePair.Value.Values)
            {
                // Only the first item of each non-empty list is shown, as that group's icon. Empty
                // lists take no slot.
                if (researchObjects.Count > 0)
                {
                    var item = researchObjects[0];
                    // Slot i is the i-th child, so m_rootElement needs at least as many children
                    // as there are groups to show.
                    m_rootElement.GetChild(i).gameObject.SetActive(true);
                    m_rootElement.GetChild(i).GetComponent<UISprite>().spriteName = item.hiResPicture;
                    // Dimming applies only in the upgrade view. The construction and info views
                    // show every icon at full colour.
                    m_rootElement.GetChild(i).GetComponent<UISprite>().color = showNew && item.craftLevel > desc.UpgradeLevel ? new Color(0.0f, 0.0f, 0.0f, 0.27f) : Color.white;
                    // Each slot's first child is its "new" badge. It is shown only for items
                    // unlocked at exactly this level.
                    m_rootElement.GetChild(i).GetChild(0).gameObject.SetActive(showNew && item.craftLevel == desc.UpgradeLevel);

                    if (m_rootElement.GetChild(i).GetChild(0).gameObject.activeSelf == true)
                    {
                        // The badge is moved 10 units lower on z from its current position each
                        // time it is shown active, so the offset adds up over repeated calls.
                        Vector3 newLabelPostion = m_rootElement.GetChild(i).GetChild(0).localPosition;
                        newLabelPostion.z -= 10;
                        m_rootElement.GetChild(i).GetChild(0).localPosition = newLabelPostion;
                    }
                    ++i;

                }
            }
        }

        // Hides the slots left unused; slots in use are set active again above.
        for (int j = i; j < m_rootElement.childCount; j++)
        {
            m_rootElement.GetChild(j).gameObject.SetActive(false);
        }
    }
}
