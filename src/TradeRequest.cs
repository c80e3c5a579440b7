/*
 * Models a trade request and the items it asks for. It derives counts, crafting totals, expiry and
 * whether it can be submitted from its item list, the game database and the player's inventory.
 * Requests and their items are saved and loaded through the shared save dictionary: each item is
 * written under the request's pushed scope, indexed by its position, and read back in the same
 * way. The reward is stored in silver and converted into the reward's resource only when it is
 * read.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

/**
 * A composite structure describing a trade request
 */
public class TradeRequest : ISavable
{
    public bool isNew = true;
    public string customerName = string.Empty;
    public string mapRegionId = string.Empty;
    public DifficultyLevel difficulty = DifficultyLevel.Undefined;
    public RewardType reward = RewardType.None;
    public float duration;
    public DateTime startTime = DateTime.MinValue;
    public List<TradeRequestItem> requestItems = new List<TradeRequestItem>();
    public bool hasBeenSubmitted = false;

    /// <summary>
    /// Raw reward amount in silver; this value, not the converted one, is what gets saved.
    /// </summary>
    int m_rewardAmount;
    
    public TradeRequest()
    { }

    public string Icon
    {
        // Example: a mapRegionId of "north" gives "MapLocationIcon_north".
        get { return "MapLocationIcon_" + mapRegionId; }
    }

    public int RewardAmount
    {
        get
        {
            // Food, Wood and Stone rewards are converted from the stored silver through the game
            // database; every other reward type returns the stored amount unchanged.
            Currencies.Type convertType = Currencies.Type.Silver;
            switch (this.reward)
            {
                case RewardType.Food: convertType = Currencies.Type.Food; break;
                case RewardType.Wood: convertType = Currencies.Type.Wood; break;
                case RewardType.Stone: convertType = Currencies.Type.Stone; break;
            }

            if (convertType != Currencies.Type.Silver)
            {
                return App.Instance.GameDB.ConvertSilverToResource(m_rewardAmount, convertType);
            }
            else
            {
                return m_rewardAmount;
            }
        }
        // The setter stores the value as silver, so a getter can return a different number than
        // was set.
        set
        { this.m_rewardAmount = value; }
    }

    ~TradeRequest() {
        foreach (TradeRequestItem item in requestItems) {
            // Item objects can outlive their request, so each one is flagged when the request is
            // finalised.
            item.valid = false; // Mark all requestitems as invalid as tradeRequest object is no longer valid;
        }
    }

    #region properties
    public int ItemsCount
    {
        get
        {
            // Adds up the required quantities, not the number of entries: items needing 3 and 2
            // give 5.
            int tradeRequestItemCount = 0;
            foreach (TradeRequestItem item in this.requestItems)
            {
                tradeRequestItemCount += item.requiredAmount;
            }
            return tradeRequestItemCount;
        }
    }

    public float ReqestItemsTotalCraftTime
    {
        get
        {
            float totalCraftTime = 0;
            foreach (TradeRequestItem item in requestItems)
            {
                // Each item contributes its crafting time multiplied by its quantity; an empty
                // list gives 0.
                totalCraftTime += item.GameItem.craftingTime * item.requiredAmount;
            }

            return totalCraftTime;
        }
    }

    public float ReqestItemsHighestCraftTime
    {
        get
        {
            float highestCraftTime = 0;
            foreach (TradeRequestItem item in requestItems)
            {
                // Finds the largest time of any single item line: 10 per unit × 3 = 30 beats 20 ×
                // 1 = 20.
                float cTime = item.GameItem.craftingTime * item.requiredAmount;

                if (highestCraftTime < cTime)
                {
                    highestCraftTime = cTime;
                }
            }

            return highestCraftTime;
        }
    }

    public float RequestItemsTotalCraftCost
    {
        get
        {
            float totalCraftCost = 0;
            foreach (TradeRequestItem item in requestItems)
            {
                // Crafting cost is summed in the same way as crafting time, per unit times
                // quantity.
                totalCraftCost += item.GameItem.craftingCost * item.requiredAmount;
            }

            return totalCraftCost;
        }
    }

    // GameTimer is used here because we don't want to invalidate
    // a tradeRequest just because the user changed its local time 
    public bool HasExpired
    {
        // Example: a duration of 30 with 30 minutes elapsed gives 0, which is below Epsilon, so
        // the request has expired.
        get { return duration - App.Instance.GameTimer.GetMinsSince(this.startTime) < float.Epsilon; }
    }

    public bool CanBeSubmitted
    {
        get
        {
            // A request that has been submitted can never be submitted again; a request with no
            // items and no submission counts as submittable.
            if (hasBeenSubmitted) {
                return false;
            }

            foreach (TradeRequestItem item in this.requestItems)
            {
                if (!item.CanBeSubmitted)
                {
                    return false;
                }
            }

            return true;
        }
    }
    #endregion

    public void AddRequestItem(GameItem item, int amount)
    {
        // The new item gets the next ID from the shared counter; its GameItem is looked up later,
        // on first access.
        TradeRequestItem newRequestItem = new TradeRequestItem();
        newRequestItem.itemID = item.id;
        newRequestItem.requiredAmount = amount;
        requestItems.Add(newRequestItem);
    }

    #region serialization
    /**
     * ISavable interface implementation
     */
    public string Key { get { return "TradeRequest"; } }

    public void WriteSaveData(string key, int index)
    {
        // Everything below, item entries included, is written inside this pushed key/index scope
        // until Pop.
        OBROFENSaveData.Dico.Push(key, index);
        OBROFENSaveData.Dico.SetValue("isNew", isNew);
        OBROFENSaveData.Dico.SetValue("customerName", customerName);
        OBROFENSaveData.Dico.SetValue("mapRegionId", mapRegionId);
        OBROFENSaveData.Dico.SetValue("duration", duration);
        OBROFENSaveData.Dico.SetValue("difficulty", this.difficulty.ToString());
        OBROFENSaveData.Dico.SetValue("reward", this.reward.ToString());
        // Saves the raw silver amount so that the conversion can be applied again after loading.
        OBROFENSaveData.Dico.SetValue("rewardAmount", this.m_rewardAmount);
        OBROFENSaveData.Dico.SetValue("hasBeenSubmitted", this.hasBeenSubmitted);
        OBROFENSaveData.Dico.SetValue("requestsCount", requestItems.Count);
        for (int i = 0; i < requestItems.Count; ++i)
        { // No generic saveable function as they don't need to be indexed
            requestItems[i].WriteSaveData(requestItems[i].Key, i);
        }

        // The start time is saved as elapsed time through the helper rather than as a clock value.
        OBROFENSaveHelper.WriteElapsedTimeData("startTimeElapsed", startTime);

        OBROFENSaveData.Dico.Pop();
    }

    public void ReadSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        isNew = OBROFENSaveData.Dico.GetValue<bool>("isNew", true);
        customerName = OBROFENSaveData.Dico.GetValue<string>("customerName", string.Empty);
        mapRegionId = OBROFENSaveData.Dico.GetValue<string>("mapRegionId", string.Empty);
        duration = OBROFENSaveData.Dico.GetValue<float>("duration", 0f);
        startTime = OBROFENSaveHelper.ReadElapsedTimeData("startTimeElapsed","startTime");
        string difficultyStr = OBROFENSaveData.Dico.GetValue<string>("difficulty", DifficultyLevel.Undefined.ToString());
        // Enum.Parse throws if the saved name matches no DifficultyLevel; the reward read below
        // behaves the same way.
        this.difficulty = (DifficultyLevel)Enum.Parse(typeof(DifficultyLevel), difficultyStr);
        string rewardStr = OBROFENSaveData.Dico.GetValue<string>("reward", RewardType.None.ToString());
        this.reward = (RewardType)Enum.Parse(typeof(RewardType), rewardStr);
        this.m_rewardAmount = OBROFENSaveData.Dico.GetValue<int>("rewardAmount", 0);
        this.hasBeenSubmitted = OBROFENSaveData.Dico.GetValue<bool>("hasBeenSubmitted", false);
        int tradeRequestItemsCount = OBROFENSaveData.Dico.GetValue<int>("requestsCount", 0);
        // Clearing first keeps a second read from adding items twice.
        this.requestItems.Clear();
        for (int i = 0; i < tradeRequestItemsCount; i++)
        {
            TradeRequestItem item = new TradeRequestItem();
            // Loaded items get new IDs from the counter, because IDs are not saved.
            item.ReadSaveData(item.Key, i);
            requestItems.Add(item);
        }

        OBROFENSaveData.Dico.Pop();
    }
    #endregion 
}




/**
 * A composite structure describing a trade request item 
 */
public class TradeRequestItem : ISavable
{
    /// <summary>
    /// Shared counter that hands each new item a different ID within one run.
    /// </summary>
    static int sID = 0;
    int m_ID;
    public int requiredAmount;
    public string itemID;
    GameItem gameItem = null;
    
    public int ID
    {
        get { return this.m_ID; }
    }

    /**
     * Each request item is associated to a GameItem in the game database
     * This loads a game item from the database (only once) 
     * and returns it
     */
    public GameItem GameItem
    {
        get
        {
            // The lookup is cached after the first non-null result; if the query returns null, it
            // runs again on the next access.
            if (gameItem == null)
            {
                gameItem = App.Instance.GameDB.QueryItem<GameItem>(itemID);
            }

            return gameItem;
        }
    }

    public bool valid = true;

    public TradeRequestItem()
    {
        m_ID = sID++;
    }

    public bool CanBeSubmitted
    {
        get
        {
            // True when the inventory holds at least the required count: 2 held against 3 required
            // gives min 2, so false.
            int collectableCount = Mathf.Min(App.Instance.PlayerInventory.GetAllItems(itemID).Count, this.requiredAmount);
            return collectableCount >= this.requiredAmount;
        }
    }

    #region serialization
    public string Key { get { return "TradeRequestItem"; } }

    public void WriteSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        OBROFENSaveData.Dico.SetValue("requiredAmount", requiredAmount);
        // Only the quantity and item ID are saved; the ID counter and the valid flag are rebuilt
        // when loading.
        OBROFENSaveData.Dico.SetValue("ItemID", itemID);
        OBROFENSaveData.Dico.Pop();
    }

    public void ReadSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        requiredAmount = OBROFENSaveData.Dico.GetValue<int>("requiredAmount", 0);
        itemID = OBROFENSaveData.Dico.GetValue<string>("ItemID", string.Empty);
        OBROFENSaveData.Dico.Pop();
    }
    #endregion
}
