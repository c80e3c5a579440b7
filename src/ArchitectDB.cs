using System;
using UnityEngine;
using OscarData;

//
// Class that contains databases for Buildings and Constructions.
//
[System.Serializable]
public class BuildingDescription
{
    // Database values
    public string name;
    public string SwrveID;
    public string MenuPreview;

    public string NameStringLookup;
    public string BuildingDescriptionInfo;

    public BuildingCategory Category;
    public Building.eBuildingType Type;

    public int DimensionX;
    public int DimensionY;

    public string PrefabName;
    public string TiedHero;

    public int BuildCost;

    // For WonderWear
    public Currencies.Type CostType;
    public int WoodCost;
    public int StoneCost;

    public float BuildTime;

    public string NextUpgrade;
    /// <summary>
    /// Levels start at 1, so the next level of a level-n building is the entry at n.
    /// </summary>
    public int UpgradeLevel; // Starts at 1, so to get the BuildingDescription of the next level after this buildingDescription just add to this value and subtract one to the value of the current item (which is not in the self referencing database)

    public float ComfortAmount;

    public int RentAmount;
    public float TimeToRent;
    public int RentCapacity = 180;

    public int FoodUnitCapacity;
    public int WoodUnitCapacity;
    public int StoneUnitCapacity;
    public int SilverUnitCapacity;

    public int maxConstructions;

    // Gifts
    public float GiftPercentage;

    public int population;

    // Crafting (only for barracks, blacksmith, carpenter, wakSchool and mason)
    public float craftTimePercentReduction;
    /// <summary>
    /// Example: craft value 3 with factor 2.0 stays 3 at level 1 and becomes 6 at level 2.
    /// </summary>
    public float craftAmountPercentIncrease = 1.0f; // If this value is not 1 the craftValue will increase to its xCraftAmountPercenaIncrease size depending on the buildings upgrade level. If this buildings upgradeLevel is 1 and the craft value is 3 and this xCraftAmountPercenaIncrease is 2.0 the craft value would be 3 cause it is not
    // upgraded. If the upgrade level would be 2 the craft value would be 6 and so on.

    //Profit Margin
    public float profitMargin = 1.0f;

    public string soundBank;

    // Fame
    public int famePoints;
    public int minFameLevel;
    public bool blocked;

    // Utilities

    private BuildingDescription upgradeBD;

    //
    // Functions
    //

    public BuildingDescription()
    { }

    /// <summary>
    /// Copy constructor; Prefabs like blocked and the cached upgrade are not copied, so a copy has
    /// blocked false and looks its upgrade up again.
    /// </summary>
    public BuildingDescription(BuildingDescription buildingDesc)
    {
        name = buildingDesc.name;
        SwrveID = buildingDesc.SwrveID;
        MenuPreview = buildingDesc.MenuPreview;
        NameStringLookup = buildingDesc.NameStringLookup;
        BuildingDescriptionInfo = buildingDesc.BuildingDescriptionInfo;
        Category = buildingDesc.Category;
        Type = buildingDesc.Type;
        DimensionX = buildingDesc.DimensionX;
        DimensionY = buildingDesc.DimensionY;
        PrefabName = buildingDesc.PrefabName;
        TiedHero = buildingDesc.TiedHero;
        BuildCost = buildingDesc.BuildCost;
        CostType = buildingDesc.CostType;
        WoodCost = buildingDesc.WoodCost;
        StoneCost = buildingDesc.StoneCost;
        BuildTime = buildingDesc.BuildTime;
        NextUpgrade = buildingDesc.NextUpgrade;
        UpgradeLevel = buildingDesc.UpgradeLevel;
        ComfortAmount = buildingDesc.ComfortAmount;
        RentAmount = buildingDesc.RentAmount;
        TimeToRent = buildingDesc.TimeToRent;
        RentCapacity = buildingDesc.RentCapacity;
        FoodUnitCapacity = buildingDesc.FoodUnitCapacity;
        WoodUnitCapacity = buildingDesc.WoodUnitCapacity;
        StoneUnitCapacity = buildingDesc.StoneUnitCapacity;
        SilverUnitCapacity = buildingDesc.SilverUnitCapacity;
        maxConstructions = buildingDesc.maxConstructions;
        GiftPercentage = buildingDesc.GiftPercentage;
        population = buildingDesc.population;
        soundBank = buildingDesc.soundBank;
        craftTimePercentReduction = buildingDesc.craftTimePercentReduction;
        craftAmountPercentIncrease = buildingDesc.craftAmountPercentIncrease;
        famePoints = buildingDesc.famePoints;
        minFameLevel = buildingDesc.minFameLevel;
        profitMargin = buildingDesc.profitMargin;
    }

    public BuildingDescription UpgradesTo
    {
        get
        {
            // A null NextUpgrade passes the empty check and is looked up too; an empty one always
            // returns null. A lookup returning null is retried on every read.
            if (NextUpgrade != string.Empty && upgradeBD == null)
            {
                upgradeBD = MonoSingleton<App>.Instance.GameDB.GetBuildingDescription(NextUpgrade);
            }

            return upgradeBD;
        }
    }
};

#region BarrackDB
[Serializable]
public class BuildingFameLevelLimitData
{
    public Building.eBuildingType BuildingType;
    public int Quantity;
    public int fameLevel;
}

[Serializable]
public class CraftBuildingInfo
{
    public Building.eBuildingType buildingType;
    public int openSlots;
    public int unlockCost1;
    public int unlockCost2;
    public int unlockCost3;
    public int unlockCost4;
    public int unlockCost5;
    /// <summary>
    /// openSlots are free; unlock costs 1 to 5 are the prices of the further slots up to maxSlots.
    /// </summary>
    public int maxSlots;
}

#endregion
