/*
 * Holds one objective's reward, ordering and gating settings. Unlocks turns the ';'-separated
 * UnlocksObjectives string into a cached list of integer objective IDs on first read.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ObjectiveRewardData
{
    public int DisplayOrder;
    public int ObjectiveID;
    public string SwrveID;
    public int RewardAmount;
    public ObjectiveCategory Category;
    public bool Disabled;
    public int UnlockAtFameLevel;
    public int MinimumQuest;

    public RewardType Reward = RewardType.None;
    public string RewardID = string.Empty;
    public string UnlocksObjectives = string.Empty;

    private List<int> unlocks = new List<int>();

    public List<int> Unlocks
    {
        get
        {
            // Empty parts are skipped, so "3;7;" gives [3, 7]. A non-numeric part makes int.Parse
            // throw. Because the cache is checked by Count, input that yields no IDs, such as
            // ";;", is parsed again on every read.
            if (unlocks.Count == 0 && !string.IsNullOrEmpty(UnlocksObjectives))
            {
                unlocks = new List<int>();
                string[] unlockStrings = UnlocksObjectives.Split(';');

                foreach (string unlockString in unlockStrings)
                {
                    if (!unlockString.Equals(string.Empty))
                    {
                        unlocks.Add(int.Parse(unlockString));
                    }
                }
            }

            return unlocks;
        }
    }
}
