/*
 * Gives the trading post's reward chances for one section and difficulty. Amber and Silver return
 * their stored base chance. Food, Wood and Stone scale their base chance down as the player's
 * stock approaches its maximum. Stock counts the currency plus points stored in matching
 * production buildings; for food it also adds the tree's active collectables and subtracts health
 * missing from injured raiders. It reads live game state through TreeManager.Instance and
 * App.Instance, so both must be set up before GetChanceFor is called.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TradingPostRewardChance
{
    public int SectionID;
    public DifficultyLevel Difficulty;
    public float Amber = 0.0f;
    public float Silver = 0.0f;
    public float Food = 0.0f;
    public float Blueprint = 0.0f;
    public float Wood = 0.0f;
    public float Stone = 0.0f;

    private float GetChance(RewardType reward)
    {
        // Reward types with no case below return this 0.
        float retreivedChance = 0f;

        switch (reward)
        {
            case RewardType.Food:
                {
                    float foodAmountStored = 0;
                    float foodAmountNeeded = 0;

                    // Only bakeries count toward stored food, each read as a
                    // ResourceProductionBuilding for its stored points.
                    List<Building> bakeryList = TreeManager.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eBakery);
                    foreach (Building tempBakery in bakeryList)
                    {
                        foodAmountStored += (tempBakery as ResourceProductionBuilding).storedResourcePoints;
                    }

                    foodAmountStored += TreeManager.Instance.TreeStructure.GetActiveCollectablesAmount();

                    // Health missing from raiders who are hurt but not critically injured is
                    // subtracted from the food stock, and critically injured raiders are left out.
                    foreach (Character tempCharacter in App.Instance.CharacterManager.ListRaiders(false))
                    {
                        if (!tempCharacter.IsAtFullHealth() && !tempCharacter.IsCriticallyInjured())
                        {
                            foodAmountNeeded += tempCharacter.GetFullHealth() - tempCharacter.GetHealth();
                        }
                    }

                    // Example: Food 40 plus 30 stored minus 10 needed gives 60; with MaxFood 100
                    // the percentage is 0.6.
                    float tempAmountCurrent = App.Instance.LRPlayer.Currencies.Food + foodAmountStored - foodAmountNeeded;
                    float tempAmountMax = App.Instance.LRPlayer.Currencies.MaxFood;
                    // Stock over max gives a percentage above 1. With a scaling factor of 1 and a
                    // percentage of 0.8, a base chance of 0.5 becomes 0.5 * 0.2 = 0.1. A result
                    // that turns negative is raised to 0 by Math.Max in GetChanceFor. A max of 0
                    // divides by zero.
                    float tempPercentage = tempAmountCurrent / tempAmountMax;

                    // A scaling factor of 0 leaves the base chance unchanged. Example: base 0.5,
                    // factor 0.5 and percentage 0.6 give 0.5 * (1 - 0.3) = 0.35.
                    retreivedChance = Food * (1f - App.Instance.GameDB.MissionsGlobal.foodRewardChanceScalingFactor * tempPercentage);
                    break;
                }
			case RewardType.Amber:
				{
                    retreivedChance = Amber;
					break;
				}
            case RewardType.Silver:
                {
                    retreivedChance = Silver;
                    break;
                }
            case RewardType.Wood:
                {
                    float woodAmountStored = 0;

                    // Wood stock is the Wood currency plus points held in sawmills; unlike food,
                    // nothing is subtracted.
                    List<Building> sawmillList = TreeManager.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eSawmill);
                    foreach (Building tempmill in sawmillList)
                    {
                        woodAmountStored += (tempmill as ResourceProductionBuilding).storedResourcePoints;
                    }

                    float tempAmountCurrent = App.Instance.LRPlayer.Currencies.Wood + woodAmountStored;
                    float tempAmountMax = App.Instance.LRPlayer.Currencies.MaxWood;
                    float tempPercentage = tempAmountCurrent / tempAmountMax;

                    // Example: base 0.4, factor 1, stock 150 of max 200 gives 0.4 * (1 - 0.75) =
                    // 0.1.
                    retreivedChance = Wood * (1f - App.Instance.GameDB.MissionsGlobal.woodRewardChanceScalingFactor * tempPercentage);
                    break;
                }

            case RewardType.Stone:
                {
                    float stoneAmountStored = 0;

                    // Stone stock comes from stonemason buildings and uses the same formula as
                    // wood with the stone scaling factor.
                    List<Building> sawmillList = TreeManager.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eStonemason);
                    foreach (Building tempmill in sawmillList)
                    {
                        stoneAmountStored += (tempmill as ResourceProductionBuilding).storedResourcePoints;
                    }

                    float tempAmountCurrent = App.Instance.LRPlayer.Currencies.Stone + stoneAmountStored;
                    float tempAmountMax = App.Instance.LRPlayer.Currencies.MaxStone;
                    float tempPercentage = tempAmountCurrent / tempAmountMax;

                    retreivedChance = Stone * (1f - App.Instance.GameDB.MissionsGlobal.stoneRewardChanceScalingFactor * tempPercentage);
                    break;
                }
        }
        return retreivedChance;
    }

    /// <summary>
    /// This method will properly and safely extract the chance from current reward.
    /// </summary>
    /// <returns>The chance for specified reward.</returns>
    public float GetChanceFor(RewardType reward)
    {
        // Clamps only from below, so a base chance above 1, or one scaled while stock is negative,
        // passes through above its base value.
        return Math.Max(0f, GetChance(reward));
    }  
}
