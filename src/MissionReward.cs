/// <summary>
/// Describes one mission reward: its type, difficulty level, owning map section, ID and amount,
/// plus a UI icon name derived from the type. Init fills the ID and amount from the section's
/// MapSectionRewards, and MarkAsUsed records the reward there once it is granted. The save methods
/// persist the reward and rebuild the icon name on read, since the icon name is not stored.
/// </summary>
public class MissionReward : ISavable
{
    public RewardType type = RewardType.None;

    public string rewardID = string.Empty;

    public bool looted;

    public DifficultyLevel level;

    public bool m_lootReward;

    public int sectionID = -1;

    public int amount;

    private string m_rewardName = string.Empty;

    public string missionDataSwrveId = string.Empty;
    
    private string rewardIconName;

    public string RewardName
    {
        get
        {
            // Queried again on each read while the name is still empty, and never for
            // RewardType.None.
            if (m_rewardName == string.Empty && type != RewardType.None)
            {
                m_rewardName = MonoSingleton<App>.Instance.GameDB.QueryRewardLocalisedName(type);
            }
            return m_rewardName;
        }
    }

    public MissionReward(int sectionID, RewardType rt, DifficultyLevel level, bool looted, int amount = 0)
    {
        type = rt;
        this.level = level;
        this.sectionID = sectionID;
        this.amount = amount;
        // The icon name is the prefix plus the lowercased enum name, so Wood gives
        // ui_map_miss_wood.
        rewardIconName = "ui_map_miss_" + type.ToString().ToLower();
    }

    public static Currencies.Type CurrencyTypeFromRewarType(RewardType type)
    {
        // Only the five currency reward types map to a currency, and anything else gives Invalid.
        switch (type)
        {
            case RewardType.Amber:
                return Currencies.Type.Amber;
            case RewardType.Silver:
                return Currencies.Type.Silver;
            case RewardType.Food:
                return Currencies.Type.Food;
            case RewardType.Wood:
                return Currencies.Type.Wood;
            case RewardType.Stone:
                return Currencies.Type.Stone;
            default:
                return Currencies.Type.Invalid;
        }
    }

    public void setRewardIconName(string name)
    {
        // Unlike the type-based names, the given name is used without lowercasing.
        rewardIconName = MissionRewardIconNameFor(name);
    }

    public static string MissionRewardIconNameFor(string name)
    {
        return "ui_map_miss_" + name;
    }

    public void SetRewardType(RewardType rt)
    {
        type = rt;
        rewardIconName = "ui_map_miss_" + type.ToString().ToLower();
    }

    public MapSectionRewards Section
    {
        get
        {
            // Looked up from the rewards manager on every access, with -1 meaning no section.
            if (sectionID != -1)
            {
                return MonoSingleton<App>.Instance.MissionRewardsManager.GetMapSectionRewards(sectionID);
            }
            return null;
        }
    }

    public bool MarkAsUsed()
    {
        // A reward with no type or no section counts as used without being saved, returning true.
        if (type == RewardType.None)
        {
            return true;
        }
        if (Section == null)
        {
            return true;
        }
        return Section.SaveReward(this);
    }

    public void Init()
    {
        if (Section != null)
        {
            // An ID that is already set, such as one from a save, is kept, while the amount is
            // always refreshed from the section definition.
            if (rewardID == string.Empty)
            {
                rewardID = Section.GetRandomRewardID(type, level);
            }
            amount = Section.GetAmount(type, level);
        }
    }

    public string Key
    {
        get
        {
            return "Reward";
        }
    }

    public void WriteSaveData(string key, int index)
    {
        // Stored fields mirror ReadSaveData under the same key/index scope. looted, m_lootReward
        // and the icon name are not saved.
        OBROFENSaveData.Dico.Push(key, index);
        OBROFENSaveData.Dico.SetValue("SectionID", sectionID);
        OBROFENSaveData.Dico.SetValue("Level", (int)level);
        OBROFENSaveData.Dico.SetValue("Type", (int)type);
        OBROFENSaveData.Dico.SetValue("RewardID", rewardID);
        OBROFENSaveData.Dico.SetValue("Amount", amount);
        OBROFENSaveData.Dico.SetValue("MissionDataSwrveId", missionDataSwrveId);
        OBROFENSaveData.Dico.Pop();
    }

    public void ReadSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        sectionID = OBROFENSaveData.Dico.GetValue<int>("SectionID", 0);
        level = (DifficultyLevel)OBROFENSaveData.Dico.GetValue<int>("Level", 0);
        type = (RewardType)OBROFENSaveData.Dico.GetValue<int>("Type", 0);
        rewardID = OBROFENSaveData.Dico.GetValue("RewardID", string.Empty);
        amount = OBROFENSaveData.Dico.GetValue<int>("Amount", 0);
        // The current value is the fallback when the field is absent.
        missionDataSwrveId = OBROFENSaveData.Dico.GetValue("MissionDataSwrveId", missionDataSwrveId);
        OBROFENSaveData.Dico.Pop();

        rewardIconName = "ui_map_miss_" + type.ToString().ToLower();
    }

    public static string GetRewardIconName(RewardType rewardType)
    {
        return "ui_map_miss_" + rewardType.ToString().ToLower();
    }

    public string GetRewardIconName()
    {
        return rewardIconName;
    }
}
