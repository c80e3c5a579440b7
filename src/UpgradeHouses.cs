/*
 * Step that finishes when enough houses across three house types reach an upgrade level. Each
 * collected construction of a house type triggers a recount over dwellings, hero houses and player
 * houses. If the count is still short and this is the owner's current step, it raises
 * OnProgressChanged so listeners can refresh the shown progress. m_numValidHouses is a cached
 * count for Description.
 */
using System;
using OBROFEN.Save;
using UnityEngine;
using System.Collections.Generic;

public class UpgradeHouses : ObjectiveStepBase
{
    private int m_numHouses;
    /// <summary>
    /// Zero-based; Description shows it plus one.
    /// </summary>
    private int m_upgradeLevel;
    private int m_numValidHouses;

    #region Init

    public override void Activate()
    {
        Building.ConstructionCollected += OnBuildingCallback;
    }

    public override void OnDestroy()
    {
        Building.ConstructionCollected -= OnBuildingCallback;
    }

    public override string Description
    {
        get
        {
            // The built count is capped at the target; e.g. 4 valid houses against a target of 3
            // displays 3 of 3.
            return string.Format(base.Description, Mathf.Min(m_numHouses, m_numValidHouses), m_numHouses, (m_upgradeLevel + 1));
        }
    }

    #endregion

    public override bool StepCompleteConditionMet()
    {
        m_numValidHouses = ValidHouses();
        return m_numValidHouses >= m_numHouses;
    }

    private void OnBuildingCallback(Building building)
    {
        if (building.Desc.Type == Building.eBuildingType.eDwelling || 
            building.Desc.Type == Building.eBuildingType.eHeroHouse ||
            building.Desc.Type == Building.eBuildingType.ePlayerHouse )
        {
            if (StepCompleteConditionMet())
            {
                StepFinished();
            }
            else
            {
                // Progress is announced only for the owner's current step.
                if (ObjectiveStepBase.OnProgressChanged != null && this == Owner.CurrentStep)
                {
                    ObjectiveStepBase.OnProgressChanged(Owner);
                }
            }
        }
    }

    private int ValidHouses()
    {
        return Count(Building.eBuildingType.eDwelling) + Count(Building.eBuildingType.eHeroHouse) + Count(Building.eBuildingType.ePlayerHouse);
    }

    private int Count(Building.eBuildingType type)
    {
        int count = 0;
        List<Building> dwellings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(type);
        foreach (Building dwelling in dwellings)
        {
            // Counts houses above the target level, or at it, finished and not waiting; e.g. at
            // target 1, a level-2 house under construction counts but a waiting level-1 one does
            // not.
            if (dwelling.Desc.UpgradeLevel > m_upgradeLevel || (dwelling.Desc.UpgradeLevel == m_upgradeLevel && !dwelling.IsUnderConstruction() && !dwelling.IsWaiting()))
            {
                ++count;
            }
        }

        return count;
    }

    #region Serialisation

    public override bool SerialiseOut(OBROFENDictionary dict, int index)
    {
        dict.SetValue("numHouses", m_numHouses);
        dict.SetValue("upgradeLevel", m_upgradeLevel);
        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index)
    {
        base.SerialiseIn(dict, index);

        m_numHouses = dict.GetValue<int>("numHouses", 1);
        // Defaults to a target of 1 house at level 0.
        m_upgradeLevel = dict.GetValue<int>("upgradeLevel", 0);
    }

    #endregion
}
