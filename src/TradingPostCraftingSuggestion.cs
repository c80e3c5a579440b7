/*
 * Holds one trading-post request item suggested for crafting, with its count. Item looks up the
 * equipment by request item id and is null without one. When sorted, entries not needing a
 * building upgrade come before those that do; entries with the same upgrade flag compare as equal.
 */
using System;

public class TradingPostCraftingSuggestion : IComparable<TradingPostCraftingSuggestion>
{
    public TradeRequest request;
    public TradeRequestItem reqItem;
    public int itemCount;
    public bool buildingRequiresUpgrade;

    public EquipmentItem Item
    {
        get
        {
            if (reqItem == null)
                return null;
            return MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>(reqItem.itemID);
        }
    }

    public int CompareTo(TradingPostCraftingSuggestion other)
    {
        if (buildingRequiresUpgrade)
        {
            return other.buildingRequiresUpgrade ? 0 : 1;
        }
        else
        {
            return other.buildingRequiresUpgrade ? -1 : 0;
        }
    }
}
