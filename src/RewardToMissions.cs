/*
 * Maps a RewardType to the mission types it may come from. AllowedMissionTypes parses missionTypes
 * through GameDatabase.ParseEnum on first read and caches the list.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class RewardToMissions
{
    public RewardType rewardType = RewardType.None;
    public string missionTypes = string.Empty;
    public string rewardString = string.Empty;

    private List<MissionType> m_allowedMissionTypes = new List<MissionType>();

    public List<MissionType> AllowedMissionTypes
    {
        get
        {
            // An empty string leaves the list empty. Because the check is on Count, input that
            // parses to nothing is parsed again on every read.
            if (m_allowedMissionTypes.Count == 0 && missionTypes != string.Empty)
            {
                GameDatabase.ParseEnum(out m_allowedMissionTypes, missionTypes);
            }
            return m_allowedMissionTypes;
        }
    }
}
