/*
 * Step that finishes when the player crafts either one item identified by m_id, or any item of the
 * listed types at or above a level requirement. When m_id is set, Description and
 * StepCompleteConditionMet use only the item id. NotifyCompletedItem, however, accepts either an
 * id match or a type match. Completion is checked against crafting history in Gamestats and
 * reported live through the crafted-item event.
 */
using System;
using OBROFEN.Save;
using System.Collections.Generic;


public class CraftItemStep : ObjectiveStepBase
{
    private int m_levelReq;
    /// <summary>
    /// Empty means the step is driven by m_type and m_levelReq instead of one item.
    /// </summary>
    private string m_id = string.Empty;
    private List<EItemType> m_type = new List<EItemType>();

    #region Init

    public override void Activate()
    {
        CraftBuilding.NotifyCompletedItem += NotifyCompletedItem;
    }

    public override void OnDestroy()
    {
        CraftBuilding.NotifyCompletedItem -= NotifyCompletedItem;
    }

    public override string Description
    {
        get
        {
            if (m_id != string.Empty)
            {
                ResourcesItem resource = MonoSingleton<App>.Instance.GameDB.QueryResource(m_id);
                // Shows placeholder text when the resource lookup returns null.
                return string.Format(base.Description, (resource != null ? StringLocalisation.Localise(resource.name) : "<MissingItem>"));
            }
            else
            {
                int requirement = m_levelReq;
                // Research levels display one higher; e.g. m_levelReq 2 with ResearchItem in the
                // list shows 3.
                if( m_type.Contains(EItemType.ResearchItem) )
                    requirement ++;
                return string.Format(base.Description, requirement);
            }
        }
    }

    public override bool StepCompleteConditionMet()
    {
        if (m_id != string.Empty)
        {
            if (MonoSingleton<App>.Instance.Gamestats.HasCraftedItem(m_id))
            {
                return true;
            }
        }
        else
        {
            foreach (EItemType type in m_type)
            {
                // These types are queried with the building flag set, and all other types with it
                // cleared.
                bool isBuilding = type == EItemType.ResearchItem || 
                                    type == EItemType.BakeryFood ||
                                    type == EItemType.BrewerFood ||
                                    type == EItemType.ButcherFood ||
                                    type == EItemType.SawmillWood ||
                                    type == EItemType.StonemasonStone;

                // Returns on the first matching type, so any one listed type is enough.
                if (MonoSingleton<App>.Instance.Gamestats.HasCraftedItem(type, m_levelReq, isBuilding))
                {
                    return true;
                }
            }
        }

        return false;
    }

    #endregion

    #region Callbacks

    private void NotifyCompletedItem( CraftBuilding building, GameItem item )
    {
        int levelReq = item.levelRequirement;
        // For these categories the item's craft level is compared instead of its level
        // requirement.
        if (item.category == EItemCategory.Research ||
            item.category == EItemCategory.Wood ||
            item.category == EItemCategory.Food ||
            item.category == EItemCategory.Stone)
        {
            levelReq = item.craftLevel;
        }

        // A level requirement of 0 accepts any level; otherwise the item's level must reach it,
        // e.g. m_levelReq 3 accepts 3 or 4 but not 2.
        if (item.id == m_id || (m_type.Contains(item.type) && (m_levelReq == 0 || m_levelReq <= levelReq)))
        {
            StepFinished();
        }
    }

    #endregion

    #region Serialisation

    public override bool SerialiseOut(OBROFENDictionary dict, int index)
    {
        dict.SetValue("itemID", m_id);
        dict.SetValue("levelReq", m_levelReq);
        dict.SetValue("numItems", m_type.Count);
        for (int i = 0; i < m_type.Count; ++i)
        {
            // Each type goes in its own nested "itemType" entry keyed by index; the count stored
            // above tells SerialiseIn how many entries to read.
            dict.Push("itemType", i);
            dict.SetValue("type", (int)m_type[i]);
            dict.Pop();
        }

        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index)
    {
        base.SerialiseIn(dict, index);

        m_id = dict.GetValue<string>("itemID", string.Empty);
        m_levelReq = dict.GetValue<int>("levelReq", 0);
        int numItems = dict.GetValue<int>("numItems", 0);
        for (int i = 0; i < numItems; ++i)
        {
            dict.Push("itemType", i);
            // Types are appended to the list, which starts empty on a new instance.
            m_type.Add((EItemType)dict.GetValue<int>("type", (int)EItemType.Trap));
            dict.Pop();
        }
    }

    #endregion
}
