/*
 * Holds serializable mission tuning data: difficulty and damage factors for each mission type,
 * plus global chance and scaling values. Two derived values are built lazily from strings. The
 * coming-soon location id is parsed once into an int cache. Forbidden mission pages are parsed
 * from a "location.page;location.page" list into a dictionary that GetForbiddenPagesFor reads.
 */
using OscarData;
using System.Collections.Generic;
using UnityEngine;

#region MissionsDBStructs
[System.Serializable]
public class MissionsSpec
{
    public MissionType missionType;

    // Difficulties

    public float EasyDifficultyFactor = 0.75f; // Easy missions have less monsters
    public float HardDifficultyFactor = 1.25f; // Hard missions have more monsters

    // Damage

    public float EasyDamageFactor = 0.8f; // Easy missions inflict less damage
    public float MedDamageFactor = 0.9f; // Medium missions inflict somewhat less damage
    public float HardDamageFactor = 1.0f; // Only hard missions inflict full damage

}

[System.Serializable]
public class MissionsGlobalDB
{
    public string firstQuestMapLocationID = "1";

    public int minMissionLevelToSpawnDynamicMissions = 2;
    public int minMissionLocIDToShowTroopSelect = 4;
    public int minLocIDToShowQuestMissionRewardDescriptionOnMap = 3;
    public string comingSoonQuestLocationID = "19";
    /// <summary>
    /// -1 marks the cache as not yet parsed. Because this field is public and serialized, a stored
    /// value other than -1 is used without reading the string.
    /// </summary>
    public int intComingSoonQuestLocationID = -1;

    public float uncompletedMissionChanceBonus = 0.5f;
    public float acornMissionChanceDecrease = 1f;
    public float acornMissionChanceIncrease = 1f;
    public float decreaseWoodMissionChanceIfWoodbarAbovePercentage = 0.8f;
    public float decreaseStoneMissionChanceIfStonebarAbovePercentage = 0.8f;
    public float decreaseFoodMissionChanceIfFoodbarAbovePercentage = 0.8f;
    public float decreaseSilverMissionChanceIfSilverAbovePercentage = 0.8f;
    public float woodMissionChanceDecrease = 0.99f;
    public float stoneMissionChanceDecrease = 0.99f;
    public float foodMissionChanceDecrease = 0.75f;
    public float silverMissionChanceDecrease = 0.5f;
    public float squadQuestScorePenalty = 0.1f;
    public float foodRewardChanceScalingFactor = 1f;
    public float woodRewardChanceScalingFactor = 1f;
    public float stoneRewardChanceScalingFactor = 1f;
    public float silverRewardChanceScalingFactor = 1f;
    public float dynamicMissionsFrequencyModifier = 0.5f;
    public int maxLocationIDToForceBlockingRewards = 9;
    public int minLocationIDToForceBlockingRewards = 6;
    public string forbiddenLocationIDMissionPages = string.Empty;
    public float wantedPointsDecreaseFrequency = 5f;

    private Dictionary<string, List<int>> lockIDforbiddenPagesDB = new Dictionary<string, List<int>>();


    public int ComingSoonQuestLocationID
    {
        get
        {
            if (this.intComingSoonQuestLocationID == -1)
            {
                // Example: "19" becomes 19 on first access. A non-numeric string throws a
                // FormatException.
                this.intComingSoonQuestLocationID = int.Parse(this.comingSoonQuestLocationID);
            }
            return this.intComingSoonQuestLocationID;
        }
    }

    private Dictionary<string, List<int>> LockIDforbiddenPagesDB
    {
        get
        {
            // The dictionary is rebuilt only while it is empty. Once filled, later changes to the
            // source string are not picked up, and an empty string leaves it empty on every
            // access.
            if (lockIDforbiddenPagesDB.Count == 0)
            {
                if (forbiddenLocationIDMissionPages != string.Empty)
                {
                    lockIDforbiddenPagesDB = new Dictionary<string, List<int>>();
                    string[] tempLockPages = forbiddenLocationIDMissionPages.Split(new char[] { ';' });
                    foreach (string locIDLockPage in tempLockPages)
                    {
                        if (!locIDLockPage.Equals(string.Empty))
                        {
                            // Example: "6.2;6.3;9.1" gives "6" mapped to [2, 3] and "9" mapped to
                            // [1]. A trailing ';' gives an empty entry that is skipped. A
                            // non-empty entry without '.' or with a non-numeric page throws.
                            string lockPage = locIDLockPage.Substring(locIDLockPage.IndexOf('.') + 1);
                            string locationID = locIDLockPage.Substring(0, locIDLockPage.IndexOf('.'));
                            if (lockIDforbiddenPagesDB.ContainsKey(locationID))
                            {
                                lockIDforbiddenPagesDB[locationID].Add(int.Parse(lockPage));
                            }
                            else
                            {
                                List<int> tempPageTol = new List<int>();
                                tempPageTol.Add(int.Parse(lockPage));
                                lockIDforbiddenPagesDB.Add(locationID, tempPageTol);
                            }
                        }
                    }
                }
            }
            return lockIDforbiddenPagesDB;
        }
    }

    public List<int> GetForbiddenPagesFor(string mapLocationID)
    {
        List<int> forbiddenPages = new List<int>();
        if (LockIDforbiddenPagesDB.ContainsKey(mapLocationID))
        {
            // Returns the cached list itself, so changing it alters the stored data. An unknown
            // location gets a new empty list.
            forbiddenPages = LockIDforbiddenPagesDB[mapLocationID];
        }
        return forbiddenPages;
    }
}
#endregion
