/*
 * Tracks which rewards of one map section the player has collected, compared against the section's
 * definition from the game database. sData is that definition, fetched lazily by SectionID, while
 * m_cData accumulates collected rewards and is saved together with the currency totals and
 * per-difficulty mission counts. Reward chances per difficulty are queried once the section ID is
 * known, either in the ID constructor or after reading a save. Callers ask it for random unused
 * reward IDs, reward chances and which difficulty still has rewards left, and they record granted
 * rewards through SaveReward.
 */
using System.Collections.Generic;

public class MapSectionRewards : ISavable
{
    /// <summary>
    /// Stays -1 until the constructor or a save sets it, and sData lookups use it.
    /// </summary>
    public int SectionID = -1;

    private MapSectionData m_sData;

    /// <summary>
    /// Rewards already collected in this section, mirroring the definition's fields so the two can
    /// be compared per difficulty.
    /// </summary>
    private MapSectionData m_cData;

    private bool m_isCompleted;

    private int totalGoldAwarded;

    private int totalSilverAwarded;

    private int totalFoodAwarded;

    private int totalWoodAwarded;

    private int totalStonesAwarded;

    private int completedEMissions;

    private int completedMMissions;

    private int completedHMissions;

    /// <summary>
    /// Holds one entry per difficulty, filled by the ID constructor or ReadSaveData.
    /// GetRewardChance indexes it directly, so a missing level throws KeyNotFoundException.
    /// </summary>
    private Dictionary<DifficultyLevel, RewardChance> m_chancesMap = new Dictionary<DifficultyLevel, RewardChance>();

    private MapSectionData sData
    {
        get
        {
            if (m_sData == null)
            {
                m_sData = MonoSingleton<App>.Instance.GameDB.GetMapSection(SectionID);
            }
            return m_sData;
        }
        set
        {
            m_sData = value;
        }
    }

    public int CompletedEMissions
    {
        get
        {
            return completedEMissions;
        }
        set
        {
            completedEMissions = value;
        }
    }

    public int CompletedMMissions
    {
        get
        {
            return completedMMissions;
        }
        set
        {
            completedMMissions = value;
        }
    }

    public int CompletedHMissions
    {
        get
        {
            return completedHMissions;
        }
        set
        {
            completedHMissions = value;
        }
    }

    public bool IsCompleted
    {
        get
        {
            // Once true the result is kept, while false it is recomputed on every read.
            if (!m_isCompleted)
            {
                m_isCompleted = CheckCompleted();
            }
            return m_isCompleted;
        }
    }

    /// <summary>
    /// Leaves m_cData null and the chance map empty, so ReadSaveData must run before other calls.
    /// </summary>
    public MapSectionRewards()
    {
    }

    public MapSectionRewards(int sectionID)
        : this()
    {
        m_cData = new MapSectionData();
        SectionID = sectionID;
        m_chancesMap.Add(DifficultyLevel.Easy, MonoSingleton<App>.Instance.GameDB.QueryRewardChance(DifficultyLevel.Easy, SectionID));
        m_chancesMap.Add(DifficultyLevel.Medium, MonoSingleton<App>.Instance.GameDB.QueryRewardChance(DifficultyLevel.Medium, SectionID));
        m_chancesMap.Add(DifficultyLevel.Hard, MonoSingleton<App>.Instance.GameDB.QueryRewardChance(DifficultyLevel.Hard, SectionID));
    }

    public string GetRandomRewardID(RewardType rt, DifficultyLevel level)
    {
        // Weapons pass an empty exclusion list, so a weapon ID can be drawn again. Other types
        // exclude IDs already collected at that level.
        List<string> usedRewardTypeIds = ((rt == RewardType.Weapon) ? new List<string>() : m_cData.GetRewardIDList(rt, level));
        return sData.GetRandomRewardID(rt, level, usedRewardTypeIds);
    }

    public int GetAmount(RewardType rt, DifficultyLevel level)
    {
        return sData.GetRewardAmount(rt, level);
    }

    public int GetCollectedAmount(RewardType rt, DifficultyLevel level)
    {
        return m_cData.GetRewardAmount(rt, level);
    }

    public DynamicMissionRCPair GetRewardChance(RewardType reward, DifficultyLevel level, List<string> disallowedRewardIDs)
    {
        RewardChance rewardChance = m_chancesMap[level];
        // Returns null when the definition reports the type unavailable, given the collected data
        // and the disallowed IDs.
        if (sData.RewardTypeAvailable(reward, level, m_cData, disallowedRewardIDs))
        {
            // The base chance comes from this level's RewardChance entry and may be zeroed below.
            float num = rewardChance.GetChanceFor(reward);
            if (reward == RewardType.Weapon)
            {
                if (sData.GetWeaponList(level).Count == 0)
                {
                    num = 0f;
                }
            }
            else if (reward == RewardType.SpecialPower)
            {
                // Special powers the player already owns are recorded as collected in m_cData and
                // dropped from the candidates. If none remain the chance becomes 0, so two
                // candidates that are both owned yield 0.
                List<string> availableRewardIDs = sData.GetAvailableRewardIDs(reward, level, m_cData.GetAvailableRewardIDs(reward, level, new List<string>()));
                List<InventorySpecialMove> specialPowers = MonoSingleton<App>.Instance.PlayerInventory.GetSpecialPowers();
                foreach (InventorySpecialMove im in specialPowers)
                {
                    if (availableRewardIDs.Contains(im.ID))
                    {
                        m_cData.AddRewardID(reward, level, im.ID);
                        availableRewardIDs.Remove(im.ID);
                    }
                }
                if (availableRewardIDs.Count == 0)
                {
                    num = 0f;
                }
            }
            // isBlocker is copied from the same level's chance entry.
            return new DynamicMissionRCPair(num, reward, this)
            {
                isBlocker= rewardChance.isBlocker(reward)
            };
        }
        return null;
    }

    public bool SaveReward(MissionReward mr)
    {
        // Only the five currency types add to running totals, with Amber going into
        // totalGoldAwarded. Other types skip this switch.
        switch (mr.type)
        {
            case RewardType.Amber:
                totalGoldAwarded += mr.amount;
                break;
            case RewardType.Silver:
                totalSilverAwarded += mr.amount;
                break;
            case RewardType.Food:
                totalFoodAwarded += mr.amount;
                break;
            case RewardType.Wood:
                totalWoodAwarded += mr.amount;
                break;
            case RewardType.Stone:
                totalStonesAwarded += mr.amount;
                break;
        }
        // Each saved reward at Easy, Medium or Hard counts one completed mission at that level,
        // whatever its type.
        switch (mr.level)
        {
            case DifficultyLevel.Easy:
                completedEMissions++;
                break;
            case DifficultyLevel.Medium:
                completedMMissions++;
                break;
            case DifficultyLevel.Hard:
                completedHMissions++;
                break;
        }
        return m_cData.AddReward(mr, sData);
    }

    public void CompleteSectionRewardType(RewardType reward)
    {
        RewardType rewardType = reward;
        // Only weapons are handled. Copying the definition's weapon values into the collected data
        // makes ValidReward and CheckCompleted treat weapons as done.
        if (rewardType != RewardType.Weapon)
        {
            return;
        }
        m_cData.EWeapons = sData.EWeapons;
        m_cData.MWeapons = sData.MWeapons;
        m_cData.HWeapons = sData.HWeapons;
    }

    public int GetTotalEarnedSectionFameBonus()
    {
        int num = 0;
        // Completed mission counts are multiplied by the per-level fame, so 2 Easy at 10 and 1
        // Hard at 30 give 50.
        num += completedEMissions * GetSectionFameBonus(DifficultyLevel.Easy);
        num += completedMMissions * GetSectionFameBonus(DifficultyLevel.Medium);
        return num + completedHMissions * GetSectionFameBonus(DifficultyLevel.Hard);
    }

    public int GetSectionFameBonus(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return sData.EFame;
            case DifficultyLevel.Medium:
                return sData.MFame;
            case DifficultyLevel.Hard:
                return sData.HFame;
            default:
                // Undefined or any other level earns nothing.
                return 0;
        }
    }

    public int GetSectionXPBonus(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return sData.EBonusXP;
            case DifficultyLevel.Medium:
                return sData.MBonusXP;
            case DifficultyLevel.Hard:
                return sData.HBonusXP;
            default:
                return 0;
        }
    }

    public List<string> GetSectionCompletedRewardIds(RewardType rType, DifficultyLevel level)
    {
        return m_cData.GetRewardIDList(rType, level);
    }

    public List<string> GetSectionCompletedRewardIds(MissionReward reward)
    {
        return GetSectionCompletedRewardIds(reward.type, reward.level);
    }

    public List<string> GetSectionUncompletedRewardsIds(RewardType rType, DifficultyLevel level)
    {
        List<string> sectionCompletedRewardIds = GetSectionCompletedRewardIds(rType, level);
        // Returns the definition's IDs at this level minus those already collected.
        return sData.GetAvailableRewardIDs(rType, level, sectionCompletedRewardIds);
    }

    public bool ValidReward(RewardType rt, out DifficultyLevel diffLevel)
    {
        diffLevel = DifficultyLevel.Undefined;
        if (rt == RewardType.Acorn)
        {
            // Levels are checked in the order Easy, Medium, Hard, and the first where the
            // definition offers more than was collected wins. For example, EAcorn 1 with 1
            // collected and MAcorn 2 with 0 collected gives Medium.
            diffLevel = ((sData.EAcorn > m_cData.EAcorn) ? DifficultyLevel.Easy : ((sData.MAcorn > m_cData.MAcorn) ? DifficultyLevel.Medium : ((sData.HAcorn > m_cData.HAcorn) ? DifficultyLevel.Hard : DifficultyLevel.Undefined)));
        }
        else if (rt == RewardType.Blueprint)
        {
            diffLevel = ((sData.EBlueprintNames.Count > m_cData.EBlueprintNames.Count) ? DifficultyLevel.Easy : ((sData.MBlueprintNames.Count > m_cData.MBlueprintNames.Count) ? DifficultyLevel.Medium : ((sData.HBlueprintNames.Count > m_cData.HBlueprintNames.Count) ? DifficultyLevel.Hard : DifficultyLevel.Undefined)));
        }
        else if (rt == RewardType.SpecialPower)
        {
            diffLevel = ((sData.ESpecialPowersNames.Count > m_cData.ESpecialPowersNames.Count) ? DifficultyLevel.Easy : ((sData.MSpecialPowersNames.Count > m_cData.MSpecialPowersNames.Count) ? DifficultyLevel.Medium : ((sData.HSpecialPowersNames.Count > m_cData.HSpecialPowersNames.Count) ? DifficultyLevel.Hard : DifficultyLevel.Undefined)));
        }
        else if (rt == RewardType.Weapon)
        {
            // Weapons are compared for inequality rather than by count, so any difference marks
            // the level as open.
            diffLevel = ((sData.EWeapons != m_cData.EWeapons) ? DifficultyLevel.Easy : ((sData.MWeapons != m_cData.MWeapons) ? DifficultyLevel.Medium : ((sData.HWeapons != m_cData.HWeapons) ? DifficultyLevel.Hard : DifficultyLevel.Undefined)));
        }
        else if (rt == RewardType.Refugee)
        {
            diffLevel = ((sData.ERefugee > m_cData.ERefugee) ? DifficultyLevel.Easy : ((sData.MRefugee > m_cData.MRefugee) ? DifficultyLevel.Medium : ((sData.HRefugee > m_cData.HRefugee) ? DifficultyLevel.Hard : DifficultyLevel.Undefined)));
        }
        // False when every level of the type is exhausted or the type is not one of these five.
        return diffLevel != DifficultyLevel.Undefined;
    }

    public string Key
    {
        get
        {
            return "MissionReward";
        }
    }

    public void WriteSaveData(string key, int index)
    {
        // Everything is written inside the key/index scope, with the collected data nested under
        // its own key at index -1. ReadSaveData reads the same layout.
        OBROFENSaveData.Dico.Push(key, index);
        m_cData.WriteSaveData(m_cData.Key, -1);
        OBROFENSaveData.Dico.SetValue("SectionID", SectionID);
        OBROFENSaveData.Dico.SetValue("totalFoodAwarded", totalFoodAwarded);
        OBROFENSaveData.Dico.SetValue("totalWoodAwarded", totalWoodAwarded);
        OBROFENSaveData.Dico.SetValue("totalGoldAwarded", totalGoldAwarded);
        OBROFENSaveData.Dico.SetValue("totalSilverAwarded", totalSilverAwarded);
        OBROFENSaveData.Dico.SetValue("completedEMissions", completedEMissions);
        OBROFENSaveData.Dico.SetValue("completedMMissions", completedMMissions);
        OBROFENSaveData.Dico.SetValue("completedHMissions", completedHMissions);
        OBROFENSaveData.Dico.Pop();
    }

    public void ReadSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        m_cData = new MapSectionData();
        m_cData.ReadSaveData(m_cData.Key, -1);
        // Absent values read as 0, including SectionID.
        SectionID = OBROFENSaveData.Dico.GetValue("SectionID", 0);
        totalFoodAwarded = OBROFENSaveData.Dico.GetValue("totalFoodAwarded", 0);
        totalWoodAwarded = OBROFENSaveData.Dico.GetValue("totalWoodAwarded", 0);
        totalGoldAwarded = OBROFENSaveData.Dico.GetValue("totalGoldAwarded", 0);
        totalSilverAwarded = OBROFENSaveData.Dico.GetValue("totalSilverAwarded", 0);
        completedEMissions = OBROFENSaveData.Dico.GetValue("completedEMissions", 0);
        completedMMissions = OBROFENSaveData.Dico.GetValue("completedMMissions", 0);
        completedHMissions = OBROFENSaveData.Dico.GetValue("completedHMissions", 0);
        // Dictionary.Add throws on a key already present, so this path expects a map left empty by
        // the parameterless constructor.
        m_chancesMap.Add(DifficultyLevel.Easy, MonoSingleton<App>.Instance.GameDB.QueryRewardChance(DifficultyLevel.Easy, SectionID));
        m_chancesMap.Add(DifficultyLevel.Medium, MonoSingleton<App>.Instance.GameDB.QueryRewardChance(DifficultyLevel.Medium, SectionID));
        m_chancesMap.Add(DifficultyLevel.Hard, MonoSingleton<App>.Instance.GameDB.QueryRewardChance(DifficultyLevel.Hard, SectionID));
        OBROFENSaveData.Dico.Pop();
    }

    private bool CheckCompleted()
    {
        // The section is complete only when every difficulty of every tracked type matches the
        // definition. Blueprints and powers are compared by list count, while weapons, refugees
        // and acorns are compared by value.
        bool blueprintsMatch = sData.EBlueprintNames.Count == m_cData.EBlueprintNames.Count && sData.MBlueprintNames.Count == m_cData.MBlueprintNames.Count && sData.HBlueprintNames.Count == m_cData.HBlueprintNames.Count;
        bool weaponsMatch = sData.EWeapons == m_cData.EWeapons && sData.MWeapons == m_cData.MWeapons && sData.HWeapons == m_cData.HWeapons;
        bool refugeesMatch = sData.ERefugee == m_cData.ERefugee && sData.MRefugee == m_cData.MRefugee && sData.HRefugee == m_cData.HRefugee;
        bool acornsMatch = sData.EAcorn == m_cData.EAcorn && sData.MAcorn == m_cData.MAcorn && sData.HAcorn == m_cData.HAcorn;
        bool powersMatch = sData.ESpecialPowersNames.Count == m_cData.ESpecialPowersNames.Count && sData.MSpecialPowersNames.Count == m_cData.MSpecialPowersNames.Count && sData.HSpecialPowersNames.Count == m_cData.HSpecialPowersNames.Count;
        return blueprintsMatch && weaponsMatch && refugeesMatch && acornsMatch && powersMatch;
    }
}
