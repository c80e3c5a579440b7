/*
 * Manages per-player gift cooldowns and a two-step gift flow. GenerateGiftForPlayer rolls a
 * weighted reward, scales it by the tavern level and stores it as pending on the social manager.
 * ConsumeCurrentGift then grants it, starts that player's cooldown, counts the stat and mails the
 * giver a tree visit. Cooldowns are PlayerGift records keyed by player id and persisted through
 * save and load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerGiftManager : MonoBehaviour, ISavable
{
    /// <summary>
    /// Maps player id to PlayerGift. A player missing from this table has never had a gift
    /// collected.
    /// </summary>
    private Hashtable m_playerGifts = new Hashtable();
    
    public bool IsGiftAvailableForPlayer(string playerId)
    {
        // With a negative tavern level no gift is available. Otherwise a player with no record
        // counts as available.
        if (SocialManager.Instance.TavernLevel >= 0)
            return (!m_playerGifts.Contains(playerId) || (m_playerGifts[playerId] as PlayerGift).GiftAvailable);
        else
            return false;
    }

    public TimeSpan GetTimeUntilNextGiftForPlayer(string playerId)
    {
        // Returns a full 24 hours when the tavern level is negative or the player has no record.
        if (SocialManager.Instance.TavernLevel >= 0)
        if(m_playerGifts.Contains(playerId))
        {
            return (m_playerGifts[playerId] as PlayerGift).TimeUntilNextGift();
        }

        return new TimeSpan(24,0,0);
    }

    public void ConsumeCurrentGift()
    {
        FriendGiftData pendingGiftData = SocialManager.Instance.PendingFriendGiftData;
        // With no pending gift, the method only clears the pending slot.
        if (pendingGiftData != null)
        {
            PlayerGift playerGift = null;
            if (m_playerGifts.Contains(pendingGiftData.playerId))
            {
                playerGift = m_playerGifts[pendingGiftData.playerId] as PlayerGift;
            }
            else
            {
                playerGift = new PlayerGift(pendingGiftData.playerId);
                m_playerGifts.Add(playerGift.Id, playerGift);
            }
            // The cooldown starts even if the reward type matches none of the currencies below.
            playerGift.ConsumeGift();

            int amount = pendingGiftData.amount;
            switch (pendingGiftData.reward)
            {
                case RewardType.Amber:
                    {
                        App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Amber, amount, Currencies.IncomeContext.Social, Currencies.Type.Amber.ToString());
                    }
                    break;
                case RewardType.Food:
                    {
                        App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Food, amount, Currencies.IncomeContext.Social, Currencies.Type.Food.ToString());
                    }
                    break;
                case RewardType.Wood:
                    {
                        App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Wood, amount, Currencies.IncomeContext.Social, Currencies.Type.Wood.ToString());
                    }
                    break;
                case RewardType.Stone:
                    {
                        App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Stone, amount, Currencies.IncomeContext.Social, Currencies.Type.Stone.ToString());
                    }
                    break;
                case RewardType.Silver:
                    {
                        App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Silver, amount, Currencies.IncomeContext.Social, Currencies.Type.Silver.ToString());
                    }
                    break;
                case RewardType.Token:
                    {
                        App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Tokens, amount, Currencies.IncomeContext.Social, Currencies.Type.Tokens.ToString());
                    }
                    break;
                default:
                    {
                        break;
                    }
            }

			App.Instance.Gamestats.IncrementStat(Gamestats.StatTotal.GiftCollected, 1);
            // The tree-visit mail goes to the player who gave the gift, whose id is the PlayerGift
            // id.
            App.Instance.MailBox.SendMail(new Mail(playerGift.Id, MailType.TreeVisit, null)); // Send a treevisit mail to the player to incentivise gift sending
        }

        // Cleared in every case, so the same pending gift can't be granted twice.
        SocialManager.Instance.PendingFriendGiftData = null;
    }

    public RewardType GetFailsafeReward()
    {
        // Silver if any silver capacity is missing, otherwise tokens.
        if (App.Instance.LRPlayer.Currencies.PercentageSilverMissing > float.Epsilon)
        {
            return RewardType.Silver;
        }

        return RewardType.Token;
    }

    /// <summary>
    /// Picks a reward by weighted chance from the map section of the current quest and scales its
    /// amount by the tavern's GiftPercentage. The result is stored as pending, not granted.
    /// </summary>
    public void GenerateGiftForPlayer(string playerId)
    {
        MapSectionData mapSectionData = App.Instance.GameDB.GetMapSection(App.Instance.MissionManager.CurrentQuestMission.GetMapSection());

        List<RCPair> RCPairs = new List<RCPair>();
        RCPairs.Add(new RCPair(mapSectionData.FoodGiftChance, RewardType.Food));
        RCPairs.Add(new RCPair(mapSectionData.WoodGiftChance, RewardType.Wood));
        RCPairs.Add(new RCPair(mapSectionData.SilverGiftChance, RewardType.Silver));
        RCPairs.Add(new RCPair(mapSectionData.AmberGiftChance, RewardType.Amber));
        RCPairs.Add(new RCPair(mapSectionData.TokenGiftChance, RewardType.Token));

        // Stone enters the draw only when the player's stone capacity is above 0.
        if(App.Instance.LRPlayer.Currencies.MaxStone > 0)
            RCPairs.Add(new RCPair(mapSectionData.StoneGiftChance, RewardType.Stone));

        // The cumulative draw below gives each entry a share equal to its chance, whatever order
        // the sort leaves.
        RCPairs.Sort();

        RewardType reward = RewardType.None;
        float totalRatio = 0.0f;
        for (int i = 0; i < RCPairs.Count; ++i)
        {
            totalRatio += RCPairs[i].Chance;
        }

        // The roll walks a running total. With chances 10, 30 and 60 the total is 100, and a roll
        // of 35 passes 10 and stops at 40, picking the second entry. If every chance is 0, the
        // roll is 0 and the first entry is picked.
        float rand = UnityEngine.Random.Range(0.0f, totalRatio);
        float currTotal = 0.0f;
        for (int i = 0; i < RCPairs.Count; ++i)
        {
            currTotal += RCPairs[i].Chance;
            if (rand <= currTotal)
            {
                reward = RCPairs[i].reward;
                break;
            }
        }

        // A silver roll always goes through the failsafe. Food, wood or stone also switch to the
        // failsafe when that currency's missing percentage is below 0.2.
        if(reward == RewardType.Silver)
        {
			reward = GetFailsafeReward();
		}          
        else if(reward == RewardType.Food && App.Instance.LRPlayer.Currencies.PercentageFoodMissing < 0.2f)
		{
			reward = GetFailsafeReward();
        }
        else if (reward == RewardType.Wood && App.Instance.LRPlayer.Currencies.PercentageWoodMissing < 0.2f)
		{
			reward = GetFailsafeReward();
        }
        else if (reward == RewardType.Stone && App.Instance.LRPlayer.Currencies.PercentageStoneMissing < 0.2f)
		{
			reward = GetFailsafeReward();
        }

        // Get the percentage of the amount to gift
        BuildingDescription tavernDescription = App.Instance.GameDB.GetBuildingsOfType(Building.eBuildingType.eTavern).Find(x => x.UpgradeLevel == SocialManager.Instance.TavernLevel);

        // A reward of None leaves the amount at 0.
        int gift = 0;
        switch (reward)
        {
            case RewardType.Amber:
                {
                    // Math.Round rounds halves to even: a base of 150 at 0.25 gives 37.5, which
                    // rounds to 38, while 42.5 would round to 42.
                    gift = (int)Math.Round(mapSectionData.AmberGiftAmount * tavernDescription.GiftPercentage);
                    break;
                }
            case RewardType.Wood:
                {
                    gift = (int)Math.Round(mapSectionData.WoodGiftAmount * tavernDescription.GiftPercentage);
                    break;
                }
            case RewardType.Stone:
                {
                    gift = (int)Math.Round(mapSectionData.StoneGiftAmount * tavernDescription.GiftPercentage);
                    break;
                }
            case RewardType.Food:
                {
                    gift = (int)Math.Round(mapSectionData.FoodGiftAmount * tavernDescription.GiftPercentage);
                    break;
                }
            case RewardType.Silver:
                {
                    gift = (int)Math.Round(mapSectionData.SilverGiftAmount * tavernDescription.GiftPercentage);
                    break;
                }
            case RewardType.Token:
                {
                    gift = (int)Math.Round(mapSectionData.TokenGiftAmount * tavernDescription.GiftPercentage);
                    break;
                }
        }
        // Only stores the result. Nothing is granted until ConsumeCurrentGift.
        SocialManager.Instance.PendingFriendGiftData = new FriendGiftData { reward = reward, amount = gift , playerId = playerId };
    }

    public string Key
    {
        get { return "PlayerGiftManager"; }
    }

    public void WriteSaveData(string key, int index)//Save game
    {
        OBROFENSaveData.Dico.Push(key, index);

        OBROFENSaveData.Dico.SetValue("NumPlayers", m_playerGifts.Count);
        int counter = 0;
        foreach (string playerId in m_playerGifts.Keys)
        {
            PlayerGift playerGift = m_playerGifts[playerId] as PlayerGift;
            // Entries are written at indices 0 to count-1 under the PlayerGift key, matching the
            // read loop below.
            playerGift.WriteSaveData(playerGift.Key, counter++);
        }

        OBROFENSaveData.Dico.Pop();
    }

    public void ReadSaveData(string key, int index) // Load game
    {
        OBROFENSaveData.Dico.Push(key, index);

        int numPlayers = OBROFENSaveData.Dico.GetValue<int>("NumPlayers", 0);
        for (int i = 0; i < numPlayers; ++i)
        {
            PlayerGift playerGift = new PlayerGift();

            // A fresh instance's Key gives the same key each gift was written under.
            playerGift.ReadSaveData(playerGift.Key, i);
            m_playerGifts.Add(playerGift.Id, playerGift);
        }

        OBROFENSaveData.Dico.Pop();
    }
}
