using UnityEngine;
using System;

// Currencies is declared in Currencies.cs, which every caller uses; this older copy stays out of the build.
#if SHOPS_STATIC_CURRENCIES
public static class Currencies
{
    public enum Type
    {
        Amber,
        Silver,
        Wood,
        Nothing,
        Food,
        Stone,
        Energy,
        Sap,
        Keys,
		VideoCurrency,

        /// <summary>
        /// Must stay last so its value equals the count of real currencies; new types go before it.
        /// </summary>
        EnumMaxValue // DO NOT USE. This value is used to get the last actual value in the enum
    }
}
#endif

#region Promo
[Serializable]
public class EndMissionAdData
{
    public int MinQuest;
    public int MissionCount;

    public EndMissionAdData()
    {
    }
}

#endregion

#region PriceDB

[System.Serializable]
public class Prices
{
    public Prices() { }

    public Currencies.Type TraderFoodCurrency = Currencies.Type.Silver;
    public Currencies.Type TraderWoodCurrency = Currencies.Type.Silver;
    public Currencies.Type TraderStoneCurrency = Currencies.Type.Silver;

    /// <summary>
    /// Tokens awarded on the first login of each day.
    /// </summary>
    public int DailyRewardTokens = 20; // Number of tokens awarded on the first login of each day

    public float TimeToAmber1stMin = 1.0f; // Time (in hours, decimal) to accquire 1 amber
    public float TimeToAmber1stHour = 20.0f; // Time (in hours, decimal) to accquire a 1st amber after 1 min of idle
    public float TimeToAmber1stDay = 260.0f; // Time (in hours, decimal) to accquire a 1st amber after 1 hour of idle
    public float TimeToAmber1stWeek = 1000.0f; // Time (in hours, decimal) to accquire a 1st amber after 1 day of idle

    /// <summary>
    /// Example: 125 silver gives 125/5 = 25, log base 5 of 25 = 2, plus the 2 offset = 4 amber.
    /// </summary>
    public float SilverToAmberLogBase = 5.0f; // Base of the function Silver->Amber: Amber' = F(Silver) = LogBase(Silver / SilverToAmberLogBase) + SilverToAmberLogOffset
    public float SilverToAmberLogOffset = 2.0f; // Offset of the function Silver->Amber: Amber' = F(Silver) = LogBase(Silver / SilverToAmberLogBase) + SilverToAmberLogOffset

    public float WoodPerHour = 12.0f;          // How much Wood a carrier should bring in per hour
    public float FoodPerHour = 500.0f;         // How much Food a carrier should bring in per hour
    public float StonePerHour = 12.0f;         // How much Stone a carrier should bring in per hour

    public float WoodPriceMultiplierTrader = 1.1f;           // Multiplier to use when buying Wood from the trader
    public float FoodPriceMultiplierTrader = 1.1f;           // Multiplier to use when buying Food from the trader
    public float StonePriceMultiplierTrader = 1.0f;           // Multiplier to use when buying Stone from the trader

    public float WoodPriceMultiplierSubstitution = 1.2f;     // Multiplier to use when buying Wood with another currency from the trader
    public float FoodPriceMultiplierSubstitution = 0.8f;     // Multiplier to use when buying Food with another currency from the trader
    public float StonePriceMultiplierSubstitution = 1.0f;     // Multiplier to use when buying Stone with another currency from the trader

    public float InstantCostModifier = 1.0f;    // Multiplier used for the instantComplete cost
}

[Serializable]
public class PricesPromo
{
    public int TraderPricePromoQuestUnlock = 6;
    public int TraderPricePromoNumMissions = 50;
    /// <summary>
    /// Presumably a price factor, 0.8 being 20 percent off; the duration unit is not shown.
    /// </summary>
    public float TraderPricePromoDiscount = 0.8f;
    public float TraderPricePromoDuration = 1f;
    public int WishingWellDiscountFrequency = 50;
    public float WishingWellDiscount = 0.5f;
    public float WishingWellDiscountDuration = 60f;
}

#endregion

#region Wishing Well
[Serializable]
public class WishingWellData
{
    public Currencies.Type currency;
    public int wishPrice;
    public float wishValue;
    public float maxMasterAveragePriceBeforeUsingCrafted;
    public float maxLevelBelow;
    public float minCraftChance;
    public float maxCraftChance;
    public float minMasterChance;
    public float maxMasterChance;
    public float minEnchantedChance;
    public float maxEnchantedChance;
    public float minLegendaryChance;
    public float maxLegendaryChance;

    public string SwrveID = string.Empty;

    /// <summary>
    /// Read-only view of the serialized currency field.
    /// </summary>
    public Currencies.Type Currency
    {
        get
        {
            return currency;
        }
    }
}
#endregion

[System.Serializable]
public class GiftChatData
{
    public string id;
    public string text;
    public RewardType reward;
};
