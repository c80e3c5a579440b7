/*
 * Holds one mission's settings as loaded data, mostly flat strings and per-squad triplets, and
 * turns those strings into typed lists on demand. Each list property parses its source string on
 * first read and caches the result in a private field, parsing again on a later read while the
 * cache is still empty. ':' separates names, descriptions, briefs and rewards, and ';' separates
 * location IDs and "location.page" entries. Squad queries take an index 0–2 and fall back to -1,
 * None or null outside it. GetAllowedPagesForDynamicMissions and GetRequiredPower reach into
 * App.Instance.GameDB, so they need the running app.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MissionData
{
    public int MissionID = -1;
    public string SwrveID = string.Empty;
    public string specialStartPageScript = string.Empty;
    public int specialStartPage;
    /// <summary>
    /// Like descriptions and briefs, a ':'-separated string that its matching list property splits.
    /// </summary>
    public string missionNames = string.Empty;
    public string rewardDescription = string.Empty;
    public string ScriptName = string.Empty;
	
	public int ReqHero;
    public int MinVillagers;
    public int MaxVillagers;

    /// <summary>
    /// Types feeds AllowedMissionScriptTypes, where an empty value yields one default MissionType
    /// instead of an empty list.
    /// </summary>
    public string Types = string.Empty;
    public string PathsUsed = string.Empty;
    public string descriptions = string.Empty;
    public string briefs = string.Empty;
	public float missionScore;
	public float minMissionScore;
    public int xpBonus;
	public int minFameLevel;

    public RewardType Reward = RewardType.None;
    public string RewardID = string.Empty;
    public int RewardAmount;

    /// <summary>
    /// The member names double as the legal allowedCharacter strings, which GetAllowedCharacter
    /// matches ignoring case.
    /// </summary>
    public enum allowedCharacters
    {
        Robin,
        Lucius,
        Wakaba,
        FemaleVillager,
        MaleVillager,
        AnyVillager,
        AnyRaider,
        Builder
    }

    public int maxTeamMembers;

    /// <summary>
    /// allowedCharacter is read by GetAllowedCharacter. allowedRewards is a ':'-separated list read
    /// by AllowedRewards, in which the token "Any" expands to most reward types.
    /// </summary>
    public string allowedCharacter;    
    public string allowedRewards;

    /// <summary>
    /// Per-squad classes, indexed 0–2 by GetHeroType, GetRecomandedHeroType and GetRecommendedArmy.
    /// In GetRecommendedArmy a required class other than None takes precedence over the recommended
    /// one.
    /// </summary>
    public ECharacterClass squad1RequiredClass;
    public ECharacterClass squad2RequiredClass;
    public ECharacterClass squad3RequiredClass;

    public ECharacterClass squad1RecommendedClass;
    public ECharacterClass squad2RecommendedClass;
    public ECharacterClass squad3RecommendedClass;

    /// <summary>
    /// "None" is the exact text GetRequiredPower checks for, and any other text is looked up as a
    /// power ID.
    /// </summary>
    public string squad1RequiredSpecial = "None";
    public string squad2RequiredSpecial = "None";
    public string squad3RequiredSpecial = "None";

    /// <summary>
    /// Only 0 removes a squad from NumSquads, so the -1 default still counts as a squad.
    /// </summary>
    public int squad1MinMembers = -1;
    public int squad2MinMembers = -1;
    public int squad3MinMembers = -1;
    public bool squadSizeRestricted = true;

    /// <summary>
    /// locationID and excludedLocationID hold ';'-separated IDs. The two MissionPages strings hold
    /// ';'-separated "location.page" entries whose page part must be an integer.
    /// </summary>
    public string locationID = string.Empty;
    public string excludedLocationID = string.Empty;
    public string locationIDMissionPages = string.Empty;
    public string excludedLocationIDMissionPages = string.Empty;
    public int minProgressLocationID;
    public int maxProgressLocationID;

    //internal
    private List<MissionType> allowedMissionScriptTypes = new List<MissionType>();
    private List<RewardType> allowedRewardTypes = new List<RewardType>();
    /// <summary>
    /// Under Unity serialization this private list is saved with the object because of
    /// SerializeField. If it comes back non-empty, MissionNames returns it without reading
    /// missionNames.
    /// </summary>
    [SerializeField]
    private List<string> _missionNames = new List<string>();
    private List<string> _descriptions = new List<string>();
    private List<string> _briefs = new List<string>();

    private List<string> locationIDs = new List<string>();
    private List<string> excludedLocationIDs = new List<string>();

    /// <summary>
    /// Maps a location ID to the page numbers listed for it, filled lazily by LocIDallowedPagesDB
    /// and LocIDexcludedPagesDB.
    /// </summary>
    private Dictionary<string, List<int>> locIDallowedPagesDB = new Dictionary<string, List<int>>();
    private Dictionary<string, List<int>> locIDexcludedPagesDB = new Dictionary<string, List<int>>();

    public List<MissionType> AllowedMissionScriptTypes
    {
        get
        {
            if (allowedMissionScriptTypes.Count == 0)
            {
                if (Types == string.Empty)
                {
                    // A one-element array gives a list holding MissionType's default (zero) value,
                    // so callers get one entry rather than none when Types is empty.
                    allowedMissionScriptTypes = new List<MissionType>(new MissionType[1]);
                }
                else
                {
                    // ParseEnum replaces the cached list through its out parameter, using the
                    // values found in Types.
                    GameDatabase.ParseEnum(out allowedMissionScriptTypes, Types);
                }
            }
            return allowedMissionScriptTypes;
        }
        set
        {
            // Assigning an empty list makes the next get parse Types again.
            allowedMissionScriptTypes = value;
        }
    }

    public List<RewardType> AllowedRewards
    {
        get
        {
            // Empty tokens are skipped and unknown ones are dropped silently. Example:
            // "Wood:silver" gives [Wood, Silver] because names match ignoring case, while
            // "Wood:Any" gives only the Any set.
            if (allowedRewardTypes.Count == 0 && allowedRewards != string.Empty)
            {
                allowedRewardTypes = new List<RewardType>();
                string[] tempChars = allowedRewards.Split(':');
                foreach (string tempChar in tempChars)
                {
                    if (!tempChar.Equals(string.Empty))
                    {
                        // "Any" must match with exact case. It discards anything added before it,
                        // adds every RewardType except Health, None, Token and Special, and stops
                        // reading further tokens.
                        if (tempChar.Equals("Any"))
                        {
                            allowedRewardTypes.Clear();
                            foreach (RewardType type in Enum.GetValues(typeof(RewardType)))
                            {
                                if (type != RewardType.Health && type != RewardType.None && type != RewardType.Token && type != RewardType.Special)
                                {
                                    allowedRewardTypes.Add(type);
                                }
                            }
                            break;
                        }
                        else
                        {
                            // A repeated token adds the same type twice.
                            foreach (RewardType type in Enum.GetValues(typeof(RewardType)))
                            {
                                if (tempChar.ToUpper() == type.ToString().ToUpper())
                                {
                                    allowedRewardTypes.Add(type);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return allowedRewardTypes;
        }
    }

    public List<string> MissionNames
    {
        get
        {
            // Empty parts from "::" or a trailing ':' are dropped, so positions in this list can
            // differ from positions in the raw string. Descriptions and Briefs drop empty parts
            // the same way, so the three lists can fall out of step.
            if (_missionNames.Count == 0 && missionNames != string.Empty)
            {
                string[] tempChars = missionNames.Split(':');
                foreach (string tempChar in tempChars)
                {
                    if (!tempChar.Equals(string.Empty))
                    {
                        _missionNames.Add(tempChar);
                    }
                }
            }
            return _missionNames;
        }
    }
    public List<string> Descriptions
    {
        get
        {
            if (_descriptions.Count == 0 && descriptions != string.Empty)
            {
                string[] tempChars = descriptions.Split(':');
                foreach (string tempChar in tempChars)
                {
                    if (!tempChar.Equals(string.Empty))
                    {
                        _descriptions.Add(tempChar);
                    }
                }
            }
            return _descriptions;
        }
    }
    public List<string> Briefs
    {
        get
        {
            if (_briefs.Count == 0 && briefs != string.Empty)
            {
                string[] tempChars = briefs.Split(':');
                foreach (string tempChar in tempChars)
                {
                    if (!tempChar.Equals(string.Empty))
                    {
                        _briefs.Add(tempChar);
                    }
                }
            }
            return _briefs;
        }
    }

    /// <summary>
    /// Returns the type of characters this list is for. The mission data base stores the info as a string, so this method converts the enum to the appropriate type
    /// </summary>
    public allowedCharacters GetAllowedCharacter()
    {
        // Compares upper-cased text, so "anyvillager" matches AnyVillager.
        foreach (allowedCharacters allowedChar in Enum.GetValues(typeof(allowedCharacters)))
        {
            if (allowedChar.ToString().ToUpper().Equals(allowedCharacter.ToUpper()))
            {
                return allowedChar;
            }
        }

        string tmpString = "ERROR in " + "GameDB_DynamicMissions" + " for MissionID:" + MissionID + "! Invalid " + "allowedCharacter" + " value of:" + "\" " + allowedCharacter + "\". Legal values are :";

        foreach (string enumname in Enum.GetNames(typeof(allowedCharacters)))
        {
            tmpString += "\"" + enumname + "\",";
        }
        //Get rid of the last closing comma
        tmpString = tmpString.Remove(tmpString.Length - 1);

        tmpString += ". Returning \"" + allowedCharacters.AnyRaider + "\" instead!";
        // Text that names no member falls back to AnyRaider.
        return allowedCharacters.AnyRaider;
    }

    /// <summary>
    /// Returns the min-members value for squad 0–2, which may itself be -1 (the default) or 0. Any
    /// other index gives -1.
    /// </summary>
    public int GetNumMembers(int squadIndex)
    {
        switch(squadIndex)
        {
            case 0:
                {
                    return squad1MinMembers;
                }
            case 1:
                {
                    return squad2MinMembers;
                }
            case 2:
                {
                    return squad3MinMembers;
                }
        }

        return -1;
    }

    /// <summary>
    /// Required class for squad 0–2; any other index gives None.
    /// </summary>
    public ECharacterClass GetHeroType(int squadIndex)
    {
        switch (squadIndex)
        {
            case 0:
                {
                    return squad1RequiredClass;
                }
            case 1:
                {
                    return squad2RequiredClass;
                }
            case 2:
                {
                    return squad3RequiredClass;
                }
        }

        return ECharacterClass.None;
    }
    


    /// <summary>
    /// Builds one entry per squad slot, preferring the required class over the recommended one,
    /// then trims entries from the end down to NumSquads. Example: required [None, X, None],
    /// recommended [A, B, C] and min members [2, 1, 0] give NumSquads 2, so [A, X, C] loses its
    /// last entry and becomes [A, X].
    /// </summary>
    public List<ECharacterClass> GetRecommendedArmy()
    {
        List<ECharacterClass> tempRecommended = new List<ECharacterClass>();

        if (squad1RequiredClass != ECharacterClass.None)
        {
            tempRecommended.Add(squad1RequiredClass);
        }
        else
        {
            tempRecommended.Add(squad1RecommendedClass);
        }

        if (squad2RequiredClass != ECharacterClass.None)
        {
            tempRecommended.Add(squad2RequiredClass);
        }
        else
        {
            tempRecommended.Add(squad2RecommendedClass);
        }

        if (squad3RequiredClass != ECharacterClass.None)
        {
            tempRecommended.Add(squad3RequiredClass);
        }
        else
        {
            tempRecommended.Add(squad3RecommendedClass);
        }

        // Holds how many entries exceed NumSquads, from 0 to 3.
        int numRecommended = tempRecommended.Count - NumSquads;
        tempRecommended.RemoveRange(tempRecommended.Count - numRecommended, numRecommended);
        return tempRecommended;
    }

    /// <summary>
    /// Gives the recommended class only; unlike GetRecommendedArmy it ignores the required class.
    /// </summary>
    public ECharacterClass GetRecomandedHeroType(int squadIndex)
    {
        switch (squadIndex)
        {
            case 0:
                {
                    return squad1RecommendedClass;
                }
            case 1:
                {
                    return squad2RecommendedClass;
                }
            case 2:
                {
                    return squad3RecommendedClass;
                }
        }

        return ECharacterClass.None;
    }

    /// <summary>
    /// Counts squads whose min-members value is not 0. Example: 2, 0, -1 gives 2, and a mission
    /// that keeps every -1 default gives 3.
    /// </summary>
    public int NumSquads
    {
        get
        {
            int squadCount = 0;
            squadCount += squad1MinMembers == 0 ? 0 : 1;
            squadCount += squad2MinMembers == 0 ? 0 : 1;
            squadCount += squad3MinMembers == 0 ? 0 : 1;
            return squadCount;
        }
    }

    public List<string> LocationIDs
    {
        get
        {
            // Splits on ';' and drops empty parts, so "L1;;L2;" gives [L1, L2].
            if (locationIDs.Count == 0 && locationID != string.Empty)
            {
                locationIDs = new List<string>();
                string[] tempChars = locationID.Split(';');
                foreach (string tempChar in tempChars)
                {
                    if (!tempChar.Equals(string.Empty))
                    {
                        locationIDs.Add(tempChar);
                    }
                }
            }
            return locationIDs;
        }
    }

    public List<string> ExcludedLocationIDs
    {
        get
        {
            // Uses the same parsing as LocationIDs, applied to excludedLocationID.
            if (excludedLocationIDs.Count == 0 && excludedLocationID != string.Empty)
            {
                excludedLocationIDs = new List<string>();
                string[] tempChars = excludedLocationID.Split(';');
                foreach (string tempChar in tempChars)
                {
                    if (!tempChar.Equals(string.Empty))
                    {
                        excludedLocationIDs.Add(tempChar);
                    }
                }
            }
            return excludedLocationIDs;
        }
    }

    private Dictionary<string, List<int>> LocIDallowedPagesDB
    {
        get
        {
            // Each ';'-separated entry is split at its first '.': the part before is the location
            // ID and the rest must parse as an int. Example: "A.2;A.5;B.1" gives {A: [2, 5], B:
            // [1]}. An entry with no '.' makes the second Substring throw, and a non-numeric page
            // makes int.Parse throw.
            if (locIDallowedPagesDB.Count == 0 && locationIDMissionPages != string.Empty)
            {
                locIDallowedPagesDB = new Dictionary<string, List<int>>();
                string[] tempChars = locationIDMissionPages.Split(';');
                foreach (string tempChar in tempChars)
                {
                    if (!tempChar.Equals(string.Empty))
                    {
                        string tmpPageID = tempChar.Substring(tempChar.IndexOf('.') + 1);
                        string tmplocID = tempChar.Substring(0, tempChar.IndexOf('.'));

                        // A repeated location ID appends to one list, and a repeated page is
                        // stored twice.
                        if (locIDallowedPagesDB.ContainsKey(tmplocID))
                        {
                            locIDallowedPagesDB[tmplocID].Add(int.Parse(tmpPageID));
                        }
                        else
                        {
                            List<int> tmpList = new List<int>();
                            tmpList.Add(int.Parse(tmpPageID));
                            locIDallowedPagesDB.Add(tmplocID, tmpList);
                        }
                    }
                }
            }
            return locIDallowedPagesDB;
        }
    }

    private Dictionary<string, List<int>> LocIDexcludedPagesDB
    {
        get
        {
            // Uses the same entry format as LocIDallowedPagesDB, listing the pages to leave out.
            if (locIDexcludedPagesDB.Count == 0 && excludedLocationIDMissionPages != string.Empty)
            {
                locIDexcludedPagesDB = new Dictionary<string, List<int>>();
                string[] tempChars = excludedLocationIDMissionPages.Split(';');
                foreach (string tempChar in tempChars)
                {
                    if (!tempChar.Equals(string.Empty))
                    {
                        string tmpPageID = tempChar.Substring(tempChar.IndexOf('.') + 1);
                        string tmplocID = tempChar.Substring(0, tempChar.IndexOf('.'));

                        if (locIDexcludedPagesDB.ContainsKey(tmplocID))
                        {
                            locIDexcludedPagesDB[tmplocID].Add(int.Parse(tmpPageID));
                        }
                        else
                        {
                            List<int> tmpList = new List<int>();
                            tmpList.Add(int.Parse(tmpPageID));
                            locIDexcludedPagesDB.Add(tmplocID, tmpList);
                        }
                    }
                }
            }
            return locIDexcludedPagesDB;
        }
    }

    /// <summary>
    /// Returns null when App.Instance is missing. If the location has explicit allowed pages, those
    /// are used. Otherwise the pages of the location's quest mission are numbered from 1 and that
    /// location's excluded pages are skipped. Either way, pages that MissionsGlobal forbids for the
    /// location are removed last.
    /// </summary>
    public List<int> GetAllowedPagesForDynamicMissions(string locationID)
    {
        if(App.Instance == null)
        {
            return null;
        }

        List<int> tempPageList = null;

        if (LocIDallowedPagesDB.ContainsKey(locationID))
        {
            tempPageList = LocIDallowedPagesDB[locationID];
        }
        else
        {
            //Get the number of pages in the hosting quest!
            MissionData questmissiondata = App.Instance.GameDB.GetQuestMission(App.Instance.GameDB.GetMapLocation(locationID).questMissionId);
            // Each ':'-separated part of the quest mission's ScriptName counts as one page, empty
            // parts included, so "s1:s2:s3" gives 3.
            int numpagesInQuestMission = questmissiondata.ScriptName.Split(':').Length;

            //Remove any pages that has been explicitly excluded
            tempPageList = new List<int>(numpagesInQuestMission);

            // Stays empty when the location has no excluded pages, so every page from 1 to N is
            // kept.
            List<int> tmpexcludedpagesforlocationID = new List<int>();

            if (LocIDexcludedPagesDB.ContainsKey(locationID))
            {
                tmpexcludedpagesforlocationID = LocIDexcludedPagesDB[locationID];
            }

            // Pages are 1-based. Example: 4 pages with page 2 excluded gives [1, 3, 4].
            for (int i = 1; i <= numpagesInQuestMission; i++)
            {
                if (!tmpexcludedpagesforlocationID.Contains(i))
                {
                    tempPageList.Add(i);
                }
            }
        }

        //Remove global forbidden pages
        List<int> forbidden = App.Instance.GameDB.MissionsGlobal.GetForbiddenPagesFor(locationID);
        foreach (int i in forbidden)
        {
            // List.Remove drops only the first occurrence, so a page stored twice in the allowed
            // DB keeps one copy.
            tempPageList.Remove(i);
        }

        return tempPageList;
    }

    /// <summary>
    /// Picks the required special for squad 0–2. Other indices keep "None" and return null without
    /// touching GameDB.
    /// </summary>
    public PowerDescription GetRequiredPower(int squadIndex)
    {
        string powerID = "None";
        if (squadIndex == 0)
        {
            powerID = squad1RequiredSpecial;
        }
        else if (squadIndex == 1)
        {
            powerID = squad2RequiredSpecial;
        }
        else if (squadIndex == 2)
        {
            powerID = squad3RequiredSpecial;
        }

        if (powerID != "None")
        {
            return App.Instance.GameDB.QueryPowerDescription(powerID);
        }
        else
        {
            return null;
        }
    }
}
