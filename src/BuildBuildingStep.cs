/*
 * Tracks a step that completes once enough buildings of one type reach at least a given upgrade
 * level. Activate subscribes to either the construction-collected or the construction-finished
 * event, depending on m_triggerOnCollection. Each callback recounts the qualifying buildings
 * through NumBuildings instead of keeping a running tally. When construction starts on a building
 * that would meet the target, dependant CollectWoodStep steps are force-completed early.
 * SerialiseIn restores the four configuration fields, while m_numBuiltBuildings is only a cached
 * count for Description.
 */
using System;
using System.Collections.Generic;

public class BuildBuildingStep : ObjectiveStepBase
{
    /// <summary>
    /// Zero-based level; Description shows it plus one, so 0 reads as level 1.
    /// </summary>
    private int m_upgradeLevel;
    private Building.eBuildingType m_buildingType;
    private bool m_triggerOnCollection;
    private int m_numBuiltBuildings;
    /// <summary>
    /// Target count; defaults to 1, and Description switches to the three-argument format only when
    /// it is above 1.
    /// </summary>
    private int m_numBuildings = 1;

    #region Init

    public override void Activate()
    {
        if (m_triggerOnCollection)
        {
            Building.ConstructionCollected += OnBuildingCallback;
        }
        else
        {
            Building.OnBuildingConstructionWorksFinished += OnBuildingCallback;
        }

        Building.OnBuildingConstructionWorksStarted += OnBuildingConstructionWorksStarted;
    }

    public override void OnDestroy()
    {
        // Both the finish and collect handlers are removed whichever one Activate added; removing
        // a handler that was never added leaves a delegate unchanged.
        Building.OnBuildingConstructionWorksFinished -= OnBuildingCallback;
        Building.ConstructionCollected -= OnBuildingCallback;
        Building.OnBuildingConstructionWorksStarted -= OnBuildingConstructionWorksStarted;
    }

    public override string Description
    {
        get
        {
            if (m_numBuildings > 1)
            {
                // Format arguments are {0} built so far, {1} target and {2} one-based level; e.g.
                // 2 of 3 built at m_upgradeLevel 1 gives 2, 3, 2. The built count is whatever the
                // last recount cached.
                return string.Format(base.Description, m_numBuiltBuildings, m_numBuildings, (m_upgradeLevel + 1));
            }
            else
            {
                return string.Format(base.Description, (m_upgradeLevel + 1));
            }
        }
    }

    #endregion

    #region Callbacks

    public override bool StepCompleteConditionMet()
    {
        // Also refreshes the cached count that Description reads.
        m_numBuiltBuildings = NumBuildings(m_buildingType);
        bool complete = m_numBuiltBuildings >= m_numBuildings;
        if( complete )
        {
            CompleteResourceDependants();
        }

        return complete;
    }

    void OnBuildingConstructionWorksStarted(Building building)
    {
        // The level test uses the level the building upgrades to, so starting an upgrade from
        // level 0 to 1 counts toward a level-1 target.
        if ( m_buildingType == building.Desc.Type && building.Desc.UpgradesTo.UpgradeLevel >= m_upgradeLevel )
        {
            // Adds one for the building now being built, because NumBuildings skips buildings
            // still under construction at the target level; e.g. target 3 with 2 counted gives 3
            // and releases the wood steps.
            if( NumBuildings(m_buildingType) + 1 >= m_numBuildings )
            {
                CompleteResourceDependants();
            }
        }
    }

    void OnBuildingCallback( Building building )
    {
        // Upgrade level is not checked here; NumBuildings filters by level, so a right-typed
        // building at a lower level just leaves the count unchanged.
        if (m_buildingType == building.Desc.Type)
        {
            m_numBuiltBuildings = NumBuildings(m_buildingType);
            if (m_numBuiltBuildings >= m_numBuildings)
            {
                StepFinished();
            }
        }
    }

    private int NumBuildings(Building.eBuildingType btype)
    {
        List<Building> buildings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(btype);
        int count = 0;
        foreach( Building building in buildings )
        {
            // A building counts if it is above the target level, or exactly at it, finished, and
            // (when m_triggerOnCollection is set) no longer waiting; e.g. at target level 1, a
            // level-2 building under construction counts but a level-1 one does not.
            if (building.Desc.UpgradeLevel > m_upgradeLevel || (building.Desc.UpgradeLevel == m_upgradeLevel && !building.IsUnderConstruction() && (!m_triggerOnCollection || !building.IsWaiting())))
            {
                ++count;
            }
        }

        return count;
    }

    /// <summary>
    /// Marks every dependant CollectWoodStep completed and clears its finish and unfinish handlers,
    /// so later wood changes report nothing for it; dependants of other types are left alone.
    /// </summary>
    void CompleteResourceDependants()
    {
        foreach (ObjectiveStepBase dependant in Dependants)
        {
            if (dependant is CollectWoodStep)
            {
                dependant.MarkCompleted();
                dependant.StepFinishedAction = null;
                dependant.StepUnfinishedAction = null;
            }
        }
    }

    #endregion

    #region Serialisation

    public override bool SerialiseOut(OBROFENDictionary dict, int index)
    {
        // The building type is saved by enum name; Enum.Parse in SerialiseIn throws if the stored
        // name matches no member.
        dict.SetValue("bType", m_buildingType.ToString());
        dict.SetValue("upgradeLevel", m_upgradeLevel);
        dict.SetValue("triggerOnCollect", m_triggerOnCollection);
        dict.SetValue("numBuildings", m_numBuildings);
        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index)
    {
        base.SerialiseIn(dict, index);

        string buildingstring = dict.GetValue<string>("bType", Building.eBuildingType.eInvalid.ToString());
        m_buildingType = (Building.eBuildingType)Enum.Parse(typeof(Building.eBuildingType), buildingstring);
        m_upgradeLevel = dict.GetValue<int>("upgradeLevel", 0);
        m_numBuildings = dict.GetValue<int>("numBuildings", 1);
        // Defaults to true when the key is absent, so such entries count a building on collection
        // rather than when its works finish.
        m_triggerOnCollection = dict.GetValue<bool>("triggerOnCollect", true);
    }

    #endregion

}
