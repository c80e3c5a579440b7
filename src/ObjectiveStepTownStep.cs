/*
 * Four house steps: building a number of dwellings, building the house tied to a named hero,
 * reaching a count of occupied villager houses, and housing a named hero character. Each hooks a
 * static building or house event in Activate and unhooks it in OnDestroy. On each event it
 * recomputes its condition from the building graph or the character manager instead of keeping a
 * running count. Each step saves just one extra field, its target count or hero name.
 */
using System;
using OBROFEN.Save;
using UnityEngine;
using System.Collections.Generic;

public class BuildHouseStep : ObjectiveStepBase
{
    /// <summary>
    /// Target number of built dwellings, compared against m_numBuiltHouses.
    /// </summary>
    private int m_numVillagers;
    /// <summary>
    /// Cached by StepCompleteConditionMet for Description, so it is only as fresh as the last
    /// check.
    /// </summary>
    private int m_numBuiltHouses;

    #region Init

    public override void Activate()
    {
        Building.ConstructionCollected += ConstructionCollected;
    }

    public override void OnDestroy()
    {
        Building.ConstructionCollected -= ConstructionCollected;
    }

    public override string Description
    {
        get
        {
            string final = base.Description;

            // A target of -1 leaves the description text unformatted.
            if (m_numVillagers != -1)
            {
                final = string.Format(final, m_numBuiltHouses, m_numVillagers);
            }

            return final;
        }
    }

    #endregion

    #region Callbacks

    public override bool StepCompleteConditionMet()
    {
        List<Building> houses = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eDwelling);
        m_numBuiltHouses = 0;
        foreach (Building house in houses)
        {
            // A dwelling counts if it is upgraded past level 0, or finished and not waiting; a
            // level-0 dwelling still under construction does not.
            if (house.Desc.UpgradeLevel > 0 || (!house.IsUnderConstruction() && !house.IsWaiting()))
            {
                ++m_numBuiltHouses;
            }
        }

        return m_numBuiltHouses >= m_numVillagers;
    }

    private void ConstructionCollected(Building building)
    {
        if (building.Desc.Type != Building.eBuildingType.eDwelling)
        {
            return;
        }

        if (StepCompleteConditionMet())
        {
            StepFinished();
        }
    }

    #endregion

    #region Serialisation

    public override bool SerialiseOut(OBROFENDictionary dict, int index)
    {
        dict.SetValue("numVillagers", m_numVillagers);
        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index)
    {
        base.SerialiseIn(dict, index);

        m_numVillagers = dict.GetValue<int>("numVillagers", 1);
    }

    #endregion
}

public class BuildHeroHouseStep : ObjectiveStepBase
{
    private string m_hero;

    #region Init

    public override void Activate()
    {
        Building.ConstructionCollected += ConstructionCollected;
    }

    public override void OnDestroy()
    {
        Building.ConstructionCollected -= ConstructionCollected;
    }

    #endregion

    #region Callbacks

    public override bool StepCompleteConditionMet()
    {
        List<Building> houses = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eHeroHouse);
        foreach (Building house in houses)
        {
            // The house must be tied to this hero and have no work in progress and no waiting
            // state.
            if (house.Desc.TiedHero == m_hero &&
                (!house.IsHavingWorkDone() && !house.IsWaiting()))
            {
                return true;
            }
        }

        return false;
    }

    private void ConstructionCollected(Building building)
    {
        if (building.Desc.Type != Building.eBuildingType.eHeroHouse ||
            building.Desc.TiedHero != m_hero)
        {
            return;
        }

        // Finishes when this hero's house is collected, without rechecking
        // StepCompleteConditionMet.
        StepFinished();
    }

    #endregion

    #region Serialisation

    public override bool SerialiseOut(OBROFENDictionary dict, int index)
    {
        dict.SetValue("hero", m_hero);
        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index)
    {
        base.SerialiseIn(dict, index);

        m_hero = dict.GetValue<string>("hero", string.Empty);
    }

    #endregion
}

public class OccupyHouseStep : ObjectiveStepBase
{
    private int m_targetOccupants;

    #region Init

    public override void Activate()
    {
        House.OnHouseOccupied += OnHouseOccupied;
    }

    public override void OnDestroy()
    {
        House.OnHouseOccupied -= OnHouseOccupied;
    }

    public override string Description
    {
        get
        {
            string final = base.Description;

            // As in BuildHouseStep, -1 skips formatting.
            if (m_targetOccupants != -1)
            {
                final = string.Format(final, m_targetOccupants);
            }

            return final;
        }
    }

    #endregion

    public override bool StepCompleteConditionMet()
    {
        // Counts all occupied villager houses in the building graph, not just the house from the
        // event.
        return MonoSingleton<TreeManager>.Instance.BuildingGraph.GetOccupiedVillagerHousesCount() >= m_targetOccupants;
    }

    /// <summary>
    /// The occupant id is ignored; every occupancy event triggers a full recheck.
    /// </summary>
    private void OnHouseOccupied(uint charID)
    {
        if (StepCompleteConditionMet())
        {
            StepFinished();
        }
    }

    #region Serialisation

    public override bool SerialiseOut(OBROFENDictionary dict, int index)
    {
        dict.SetValue("targetOccupants", m_targetOccupants);
        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index)
    {
        base.SerialiseIn(dict, index);

        m_targetOccupants = dict.GetValue<int>("targetOccupants", 1);
    }

    #endregion
}

public class OccupyHeroHouseStep : ObjectiveStepBase
{
    private string m_hero;

    #region Init

    public override void Activate()
    {
        House.OnHouseOccupied += OnHouseOccupied;
    }

    public override void OnDestroy()
    {
        House.OnHouseOccupied -= OnHouseOccupied;
    }

    #endregion

    public override bool StepCompleteConditionMet()
    {
        Character character = MonoSingleton<App>.Instance.CharacterManager.GetCharacter(m_hero);
        // A hero not found by name counts as not housed.
        return (character != null && character.HasBeenHoused);
    }

    private void OnHouseOccupied(uint charID)
    {
        if (StepCompleteConditionMet())
        {
            StepFinished();
        }
    }

    #region Serialisation

    public override bool SerialiseOut(OBROFENDictionary dict, int index)
    {
        dict.SetValue("hero", m_hero);
        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index)
    {
        base.SerialiseIn(dict, index);

        m_hero = dict.GetValue<string>("hero", string.Empty);
    }

    #endregion
}
