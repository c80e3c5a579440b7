/*
 * Holds one map section's per-difficulty tuning values and also serves as a record of which
 * rewards a player has earned in that section. The E, M and H prefixed fields are selected by
 * DifficultyLevel Easy, Medium and Hard through small switch getters. RewardTypeAvailable compares
 * the receiver's amounts with a completedData instance, while AddReward caps the receiver's counts
 * by a dbRecord instance, so one object acts as configuration and another as progress. Blueprint
 * and special power ids are split lazily from delimited strings into cached lists. AddRewardID
 * appends to those same cached lists, and WriteSaveData stores them joined by ':'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// ReSharper disable once CheckNamespace
[Serializable]
public class MapSectionData : ISavable
{
    /// <summary>
    /// Defaults to -1 until set; Area likewise starts empty rather than null.
    /// </summary>
    public int SectionID = -1;
    public string Area = string.Empty;

    public int levelMin;
    public int levelMax;
    
    public int BenchmarkEnemyLevel;

    public float HTimetoSpawn;
    public float MTimetoSpawn;
    public float ETimetoSpawn;

    public float HTimetoComplete;
    public float MTimetoComplete;
    public float ETimetoComplete;

    /// <summary>
    /// Gold amounts are what GetGoldAmount returns for RewardType.Amber, so Amber rewards read
    /// these three fields.
    /// </summary>
    public int HGold;
    public int MGold;
    public int EGold;

    public int HSilver;
    public int MSilver;
    public int ESilver;

    public int HFood;
    public int MFood;
    public int EFood;

    /// <summary>
    /// In a config record these are the number of refugees offered; in a progress record they are
    /// the number already granted, raised one at a time through AddRefugeeAmount and written to
    /// save data.
    /// </summary>
    public int HRefugee;
    public int MRefugee;
    public int ERefugee;

    /// <summary>
    /// Acorns work the same way as refugees: a cap in the config record and a granted count in the
    /// progress record, compared in RewardTypeAvailable and AddReward.
    /// </summary>
    public int HAcorn;
    public int MAcorn;
    public int EAcorn;

    /// <summary>
    /// These are fractions of a whole of 1 that GetLootDropsChances and NoDropChance work with;
    /// GoldDropChance is reported as RewardType.Amber.
    /// </summary>
    public float FoodDropChance;
    public float SilverDropChance;
    public float GoldDropChance;
    public float WoodDropChance;
    public float WeaponDropChance;
    
    public float TreeCollectableSpawningTime;

    public float AmberGiftChance;
    public float SilverGiftChance;
    public float WoodGiftChance;
    public float FoodGiftChance;
    public float StoneGiftChance;
    public float TokenGiftChance;


    public int FoodGiftAmount;
    public int SilverGiftAmount;
    public int WoodGiftAmount;
    public int AmberGiftAmount;
    public int StoneGiftAmount;
    public int TokenGiftAmount;

    public int EFame;
    public int MFame;
    public int HFame;

    public int EBonusXP;
    public int MBonusXP;
    public int HBonusXP;

    public int HWood;
    public int MWood;
    public int EWood;

    /// <summary>
    /// These are raw blueprint id lists separated by ':' or ';', parsed on demand by the
    /// BlueprintNames getters, which drop empty pieces. For example, "a;b:" becomes [a, b].
    /// </summary>
    public string HBlueprint = string.Empty;
    public string MBlueprint = string.Empty;
    public string EBlueprint = string.Empty;

    /// <summary>
    /// In a config record these are weapons on offer; in a progress record they are weapons already
    /// granted. A positive value also makes the matching WeaponsNames getter build an id list.
    /// </summary>
    public int HWeapons;
    public int MWeapons;
    public int EWeapons;

    /// <summary>
    /// Stone amounts are returned by GetStonesAmount, and ReadSaveData loads these keys as well.
    /// </summary>
    public int EStone;
    public int MStone;
    public int HStone;

    /// <summary>
    /// These are special power id lists in the same ':' or ';' format as the blueprint strings,
    /// parsed by the SpecialPowersNames getters.
    /// </summary>
    public string ESPowers = string.Empty;
    public string MSPowers = string.Empty;
    public string HSPowers = string.Empty;

    /// <summary>
    /// Each trade triple below is returned for its tier by the matching GetTrade method in the
    /// Trader region.
    /// </summary>
    public int ETradeTargetSilver;
    public int MTradeTargetSilver;
    public int HTradeTargetSilver;

    public int ETradeFame;
    public int MTradeFame;
    public int HTradeFame;

    public float ETradeTargetTime;
    public float MTradeTargetTime;
    public float HTradeTargetTime;

    public float ETradeShippingTime;
    public float MTradeShippingTime;
    public float HTradeShippingTime;

    /// <summary>
    /// These are integer lists separated by ':' or ';', parsed into int caches by the
    /// TradeUniqueItemsRange getters.
    /// </summary>
    public string ETradeUniqueItems = string.Empty;
    public string MTradeUniqueItems = string.Empty;
    public string HTradeUniqueItems = string.Empty;

    /// <summary>
    /// These are integer lists in the same format, parsed by the TradeItemesLevelRange getters; for
    /// example, "3:8" becomes [3, 8].
    /// </summary>
    public string ETradeLevelRange = string.Empty;
    public string MTradeLevelRange = string.Empty;
    public string HTradeLevelRange = string.Empty;

    public int ETradeMaxItemsPerSlot;
    public int MTradeMaxItemsPerSlot;
    public int HTradeMaxItemsPerSlot;

    public float TraderRestockTime;

    /// <summary>
    /// These caches hold parsed blueprint ids, and AddRewardID appends earned ids to them.
    /// ReadSaveData replaces them with saved values, so they carry progress and not only parsed
    /// configuration.
    /// </summary>
    private List<string> m_HBlueprintSplit = new List<string>();
    private List<string> m_MBlueprintSplit = new List<string>();
    private List<string> m_EBlueprintSplit = new List<string>();

    private List<string> m_HSpecialPowersSplit = new List<string>();
    private List<string> m_MSpecialPowersSplit = new List<string>();
    private List<string> m_ESpecialPowersSplit = new List<string>();

    /// <summary>
    /// These are int caches for the trade strings, filled on first read and returned by reference.
    /// </summary>
    private List<int> m_ETradeUniqueItemsSplit = new List<int>();
    private List<int> m_MTradeUniqueItemsSplit = new List<int>();
    private List<int> m_HTradeUniqueItemsSplit = new List<int>();

    private List<int> m_ETradeLevelRangeSplit = new List<int>();
    private List<int> m_MTradeLevelRangeSplit = new List<int>();
    private List<int> m_HTradeLevelRangeSplit = new List<int>();

    /// <summary>
    /// These are the separators for the configuration strings; save data is joined and split with
    /// ':' only.
    /// </summary>
    private char[] splitChars = new char[] { ':', ';' };

    public MapSectionData()
    {

    }

    /// <summary>
    /// Builds weighted entries for the five drop types plus a None entry, skipping any chance that
    /// is exactly 0. For example, with Food 0.4, Wood 0.2 and the others 0, it returns Food 0.4,
    /// Wood 0.2 and None 0.4.
    /// </summary>
    public List<RCPair> GetLootDropsChances()
	{
		List<RCPair> pairs = new List<RCPair>();
		if (FoodDropChance != 0)
			pairs.Add(new RCPair(FoodDropChance, RewardType.Food));
		if (WoodDropChance != 0)
			pairs.Add(new RCPair(WoodDropChance, RewardType.Wood));
		if (SilverDropChance != 0)
			pairs.Add(new RCPair(SilverDropChance, RewardType.Silver));
		if (GoldDropChance != 0)
			pairs.Add(new RCPair(GoldDropChance, RewardType.Amber));
		if (WeaponDropChance != 0)
			pairs.Add(new RCPair(WeaponDropChance, RewardType.Weapon));
		// If the five chances sum to exactly 1, NoDropChance is 0 and no None entry is added.
		if (NoDropChance != 0)
			pairs.Add(new RCPair(NoDropChance, RewardType.None));

		return pairs;
        }

    /// <summary>
    /// Joins entries with ':' to match the Split(':') in ReadSaveData. A single entry is returned
    /// as it is, an empty list gives an empty string, and [a, b, c] gives "a:b:c".
    /// </summary>
    static string SerializeList(List<string> list)
    {
        string serializedList = string.Empty;

        if (list.Count == 1)
            return list[0];

        // Every entry except the last gets a trailing ':', and the last one is appended bare
        // below.
        for (int i = 0; i < list.Count - 1; i++)
        {
            serializedList += list[i] + ":";
        }

        if (list.Count > 1)
            serializedList += list[list.Count - 1];

        return serializedList;
    }

	/// <summary>
	/// Returns one entry per requested type, zero chances included, and adds each chance into
	/// maxDropChance. Types with no drop chance field, such as Blueprint, contribute 0. A type
	/// listed twice gives two entries and is summed twice; for example, Food 0.3 and Wood 0.2 give
	/// a maxDropChance of 0.5.
	/// </summary>
	public List<RCPair> GetDropChances(List<RewardType> types, out float maxDropChance)
	{
		maxDropChance = 0;
		List<RCPair> pairs = new List<RCPair>();
		foreach(RewardType type in types)
		{
			float dropChance = GetDropChance(type);
			maxDropChance += dropChance;
			pairs.Add(new RCPair(dropChance, type));
		}

		return pairs;
	}


    /// <summary>
    /// Amber reads GoldDropChance, and any type not listed in the switch gives 0.
    /// </summary>
    public float GetDropChance(RewardType rType)
    {
        switch (rType)
        {
            case RewardType.Food:
                return FoodDropChance;
            case RewardType.Amber:
                return GoldDropChance;
            case RewardType.Silver:
                return SilverDropChance;
            case RewardType.Wood:
                return WoodDropChance;
            case RewardType.Weapon:
                return WeaponDropChance;
        }

        return 0;
    }

    /// <summary>
    /// Asks whether rType still has something to give at this level, treating the receiver as the
    /// offer and completedData as what was already earned. Counted types compare amounts, plain
    /// resources only need a non-zero amount, and blueprints compare the offered id count with the
    /// completed plus disallowed ids. completedData must not be null, since it is read first.
    /// </summary>
    public bool RewardTypeAvailable(RewardType rType, DifficultyLevel level, MapSectionData completedData, List<string> disallowedRewardIDs)
    {
        // The list is copied because GetRewardIDList can return completedData's own cached list,
        // and adding disallowed ids below would otherwise change that stored progress.
        List<string> alreadyCompletedIds = completedData.GetRewardIDList(rType, level);
        if (alreadyCompletedIds != null)
            alreadyCompletedIds = new List<string>(alreadyCompletedIds);
        List<string> availableRewardIds = GetRewardIDList(rType, level);

        // A disallowed id is counted only when this section offers it and it is not already
        // completed, so no id is counted twice. For example, offered [a, b, c], completed [a] and
        // disallowed [a, b, d] give used [a, b], a count of 2.
        if (availableRewardIds != null && alreadyCompletedIds != null) {
            foreach (string id in disallowedRewardIDs) {
                if (availableRewardIds.Contains(id) && !alreadyCompletedIds.Contains(id)) {
                    alreadyCompletedIds.Add(id);
                }
            }
        }

        // The number of ids already used, meaning completed plus disallowed. Blueprints stay
        // available only while this section offers more ids than that number.
        int usedIdCount = alreadyCompletedIds != null ? alreadyCompletedIds.Count : 0;
        List<string> blueprints;
        switch (rType)
        {
            case RewardType.Acorn:
                // An acorn is available while fewer have been granted than this record offers; for
                // example, offering 3 with 2 granted gives true.
                return (completedData.GetAcornAmount(level) < GetAcornAmount(level));
            case RewardType.Refugee:
                return (completedData.GetRefugeeAmount(level) < GetRefugeeAmount(level));
            case RewardType.Food:
                // Plain resources are not tracked per grant, so they stay available whenever the
                // configured amount for the level is non-zero.
                return (GetFoodAmount(level) != 0);
            case RewardType.Amber:
                return (GetGoldAmount(level) != 0);
            case RewardType.Silver:
                return (GetSilverAmount(level) != 0);
            case RewardType.Wood:
                return (GetWoodAmount(level) != 0);
            case RewardType.Stone:
                return (GetStonesAmount(level) != 0);
            case RewardType.Blueprint:
                // Continuing the example, 3 offered blueprints against 2 used gives true, while 2
                // offered would give false. A missing or empty list is never available.
                blueprints = GetBlueprintIDs(level);
                if (blueprints == null || blueprints.Count == 0) {
                    return false;
                }
                return blueprints.Count > usedIdCount;
            case RewardType.Weapon:
                // Weapons compare counts only, with the receiver's count taken as the offer and
                // completedData's as the number granted.
                return (GetWeaponsAmount(level) > completedData.GetWeaponsAmount(level));
            case RewardType.SpecialPower:
                // Special powers compare the number of parsed ids in each record, so ids appended
                // to completedData by AddRewardID reduce availability. Disallowed ids do not count
                // here.
                return (GetSpecialPowersAmount(level) > completedData.GetSpecialPowersAmount(level));
        }

        // Types outside the switch, such as None, are treated as available.
        return true;
    }

    /// <summary>
    /// Only id-based types have a list, and every other type gives null. For blueprints and special
    /// powers the returned list is the cached field itself, so changes to it persist on this
    /// object; for weapons, a new list is built on each call.
    /// </summary>
    public List<string> GetRewardIDList(RewardType rType, DifficultyLevel level)
    {
        switch (rType)
        {
            case RewardType.Blueprint:
                return GetBlueprintIDs(level);
            case RewardType.Weapon:
                return GetWeaponIDs(level);
            case RewardType.SpecialPower:
                return GetSpecialPowersIDs(level);
        }

        return null;
    }

    /// <summary>
    /// Subtracts as a multiset: each completed entry cancels one matching offered id. For example,
    /// offered [a, a, b] and completed [a] give [a, b]. alreadyCompletedIds must not be null; it is
    /// copied, so the caller's list is left untouched, and types with no id list give an empty
    /// list.
    /// </summary>
    public List<string> GetAvailableRewardIDs(RewardType rType, DifficultyLevel level, List<string> alreadyCompletedIds) {
        List<string> availableRewardIds = GetRewardIDList(rType, level);

        if (availableRewardIds == null) {
            return new List<string>();
        }

        List<string> possibleRewards = new List<string>();

        List<string> tempCompletedIds = new List<string>(alreadyCompletedIds);

        // remove already completed rewards from the available rewards
        foreach (string i in availableRewardIds) {
            if (tempCompletedIds.Contains(i)) {
                tempCompletedIds.Remove(i);
            } else {
                possibleRewards.Add(i);
            }
        }

        return possibleRewards;
    }

    /// <summary>
    /// Returns a random id from the offered list that is not in alreadyCompletedIds, or the string
    /// "None", which AddRewardID rejects. alreadyCompletedIds must not be null.
    /// </summary>
    public string GetRandomRewardID(RewardType rType, DifficultyLevel level, List<string> alreadyCompletedIds) {
        List<string> availableRewardIds = GetRewardIDList(rType, level);

        if (availableRewardIds == null) {
            return "None";
        }

        List<string> possibleRewards = new List<string>();

        // weapons skip the availability check
        if (rType != RewardType.Weapon) {
            // For non-weapon types, the multiset result decides whether any id is left; when none
            // is, "None" is returned before the second pass runs.
            possibleRewards = GetAvailableRewardIDs(rType, level, alreadyCompletedIds);

            if (possibleRewards.Count == 0) {
                return "None";
            }
        }

        // add every reward that is not completed yet
        foreach (string i in availableRewardIds) {
            if (!alreadyCompletedIds.Contains(i)) {
                possibleRewards.Add(i);
            }
        }

        // For weapons the list holds only ids that are not completed, and it may be empty.
        // An empty list gives the "None" sentinel.
        if (possibleRewards.Count == 0) {
            return "None";
        }
        // With int arguments, UnityEngine.Random.Range excludes the upper bound, so the index
        // falls between 0 and Count - 1.
        return possibleRewards[UnityEngine.Random.Range(0, possibleRewards.Count)];
    }

    /// <summary>
    /// Blueprints and special powers count as one item per grant, and unlisted types give 0. On a
    /// progress record this reports how many acorns, refugees or weapons have been granted.
    /// </summary>
    public int GetRewardAmount(RewardType rType, DifficultyLevel level)
    {
        switch (rType)
        {
            case RewardType.Acorn:
                return GetAcornAmount(level);
            case RewardType.Refugee:
                return GetRefugeeAmount(level);
            case RewardType.Food:
                return GetFoodAmount(level);
            case RewardType.Amber:
                return GetGoldAmount(level);
            case RewardType.Silver:
                return GetSilverAmount(level);
            case RewardType.Wood:
                return GetWoodAmount(level);
            case RewardType.Blueprint:
            case RewardType.SpecialPower:
                return 1;
            case RewardType.Weapon:
                return GetWeaponsAmount(level);
            case RewardType.Stone:
                return GetStonesAmount(level);
        }

        return 0;
    }

    /// <summary>
    /// Weapons, refugees and acorns are counted, one a mission, so they are capped by the amount in
    /// the db record. An add is accepted while the stored count is below that cap. Every other type
    /// is stored by id.
    /// </summary>
    public bool AddReward(MissionReward reward, MapSectionData dbRecord) {
        switch (reward.type) {
            case RewardType.Weapon:
            case RewardType.Refugee:
            case RewardType.Acorn:
                // For example, with 1 weapon granted and the db record offering 2, the count
                // becomes 2 and the call returns true; a further add returns false. A level
                // outside the three tiers reads 0 on both sides and so returns false.
                int existingAmount = GetRewardAmount(reward.type, reward.level);
                int dbAmount = dbRecord.GetRewardAmount(reward.type, reward.level);
                if (existingAmount < dbAmount) {
                    AddRewardAmount(reward.type, reward.level, 1);
                    return true;
                } else {
                    return false;
                }
            default:
                // Id types are appended through AddRewardID with no cap or duplicate check; "None"
                // and types with no id list give false.
                return AddRewardID(reward);
        }
    }

    #region Save

    /// <summary>
    /// This is the constant key exposed through ISavable, and it is the same for every section.
    /// </summary>
    public string Key { get { return "MapSection"; } }

    /// <summary>
    /// Writes only progress values: acorn, refugee and weapon counts, plus the cached blueprint and
    /// special power lists joined with ':'. Push with the key and index comes before the values and
    /// Pop after them, and ReadSaveData uses the same pairing and value names.
    /// </summary>
    public void WriteSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        OBROFENSaveData.Dico.SetValue("EAcorn", EAcorn);
        OBROFENSaveData.Dico.SetValue("MAcorn", MAcorn);
        OBROFENSaveData.Dico.SetValue("HAcorn", HAcorn);

        OBROFENSaveData.Dico.SetValue("ERefugee", ERefugee);
        OBROFENSaveData.Dico.SetValue("MRefugee", MRefugee);
        OBROFENSaveData.Dico.SetValue("HRefugee", HRefugee);

        // The cache fields are written directly, so only ids parsed or added on this instance are
        // stored, and an empty cache writes an empty string.
        OBROFENSaveData.Dico.SetValue("HBlueprintSplit", SerializeList(m_HBlueprintSplit));
        OBROFENSaveData.Dico.SetValue("MBlueprintSplit", SerializeList(m_MBlueprintSplit));
        OBROFENSaveData.Dico.SetValue("EBlueprintSplit", SerializeList(m_EBlueprintSplit));

        OBROFENSaveData.Dico.SetValue("HWeapons", HWeapons);
        OBROFENSaveData.Dico.SetValue("MWeapons", MWeapons);
        OBROFENSaveData.Dico.SetValue("EWeapons", EWeapons);

        OBROFENSaveData.Dico.SetValue("HSPowersSplit", SerializeList(m_HSpecialPowersSplit));
        OBROFENSaveData.Dico.SetValue("MSPowersSplit", SerializeList(m_MSpecialPowersSplit));
        OBROFENSaveData.Dico.SetValue("ESPowersSplit", SerializeList(m_ESpecialPowersSplit));

        OBROFENSaveData.Dico.Pop();
    }

    /// <summary>
    /// Restores the saved values inside the same Push and Pop pairing; missing keys give 0 or an
    /// empty string.
    /// </summary>
    public void ReadSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        EAcorn = OBROFENSaveData.Dico.GetValue("EAcorn", 0);
        MAcorn = OBROFENSaveData.Dico.GetValue("MAcorn", 0);
        HAcorn = OBROFENSaveData.Dico.GetValue("HAcorn", 0);

        ERefugee = OBROFENSaveData.Dico.GetValue("ERefugee", 0);
        MRefugee = OBROFENSaveData.Dico.GetValue("MRefugee", 0);
        HRefugee = OBROFENSaveData.Dico.GetValue("HRefugee", 0);

        // Splitting an empty string gives one empty entry, so a saved empty list loads as [""]
        // with Count 1. The Names getter then skips parsing, RemoveAll empties the list, and a
        // later read of the now empty cache parses the config string again.
        m_HBlueprintSplit = new List<string>(OBROFENSaveData.Dico.GetValue("HBlueprintSplit", string.Empty).Split(':'));
        m_MBlueprintSplit = new List<string>(OBROFENSaveData.Dico.GetValue("MBlueprintSplit", string.Empty).Split(':'));
        m_EBlueprintSplit = new List<string>(OBROFENSaveData.Dico.GetValue("EBlueprintSplit", string.Empty).Split(':'));

        HWeapons = OBROFENSaveData.Dico.GetValue("HWeapons", 0);
        MWeapons = OBROFENSaveData.Dico.GetValue("MWeapons", 0);
        EWeapons = OBROFENSaveData.Dico.GetValue("EWeapons", 0);

        HStone = OBROFENSaveData.Dico.GetValue("HStone", 0);
        MStone = OBROFENSaveData.Dico.GetValue("MStone", 0);
        EStone = OBROFENSaveData.Dico.GetValue("EStone", 0);

        m_HSpecialPowersSplit = new List<string>(OBROFENSaveData.Dico.GetValue("HSPowersSplit", string.Empty).Split(':'));
        m_MSpecialPowersSplit = new List<string>(OBROFENSaveData.Dico.GetValue("MSPowersSplit", string.Empty).Split(':'));
        m_ESpecialPowersSplit = new List<string>(OBROFENSaveData.Dico.GetValue("ESPowersSplit", string.Empty).Split(':'));

        OBROFENSaveData.Dico.Pop();
    }

    #endregion

    /// <summary>
    /// WoodDropChance is part of this sum, as GetLootDropsChances offers wood as a drop.
    /// The result is negative when the listed chances add up to more than 1. For example, 0.5 + 0.3
    /// + 0.2 + 0.1 gives -0.1. Because the value is non-zero, a None entry is still added with a
    /// negative chance.
    /// </summary>
    public float NoDropChance
    {
        get { return (1 - (FoodDropChance + SilverDropChance + GoldDropChance + WoodDropChance + WeaponDropChance)); }
    }

    /// <summary>
    /// Only acorn, refugee and weapon counts can be raised here; other types are ignored.
    /// </summary>
    private void AddRewardAmount(RewardType rType, DifficultyLevel level, int amount)
    {
        switch (rType)
        {
            case RewardType.Acorn:
                AddAcornAmount(level, amount);
                break;
            case RewardType.Refugee:
                AddRefugeeAmount(level, amount);
                break;
            case RewardType.Weapon:
                AddWeaponsAmount(level, amount);
                break;
        }
    }

    /// <summary>
    /// Appends the id to the list from GetRewardIDList. For blueprints and special powers that list
    /// is the cached field, so the id stays on this instance and is saved later; for weapons,
    /// GetWeaponIDs builds a new list on each call, so nothing is kept. rewardID must not be null,
    /// since Equals is called on it.
    /// </summary>
    public bool AddRewardID(RewardType rewardType, DifficultyLevel level, string rewardID)
    {
        // "None" is the value GetRandomRewardID returns when no id is left.
        if (rewardID.Equals("None"))
            return false;

        List<string> IDList = GetRewardIDList(rewardType, level);

        if (IDList != null)
        {
            IDList.Add(rewardID);
            return true;
        }

        return false;
    }

    private bool AddRewardID(MissionReward reward)
    {
        return AddRewardID(reward.type, reward.level, reward.rewardID);
    }


    /// <summary>
    /// This getter and the similar per-level getters below map Easy, Medium and Hard to the E, M
    /// and H field and return 0 for any other level.
    /// </summary>
    private int GetGoldAmount(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return EGold;
            case DifficultyLevel.Medium:
                return MGold;
            case DifficultyLevel.Hard:
                return HGold;
            default:
                return 0;
        }
    }

    private int GetSilverAmount(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return ESilver;
            case DifficultyLevel.Medium:
                return MSilver;
            case DifficultyLevel.Hard:
                return HSilver;
            default:
                return 0;
        }
    }

    private int GetFoodAmount(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return EFood;
            case DifficultyLevel.Medium:
                return MFood;
            case DifficultyLevel.Hard:
                return HFood;
            default:
                return 0;
        }
    }

    private int GetWoodAmount(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return EWood;
            case DifficultyLevel.Medium:
                return MWood;
            case DifficultyLevel.Hard:
                return HWood;
            default:
                return 0;
        }
    }

    private int GetStonesAmount(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return EStone;
            case DifficultyLevel.Medium:
                return MStone;
            case DifficultyLevel.Hard:
                return HStone;
            default:
                return 0;
        }
    }

    private int GetAcornAmount(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return EAcorn;
            case DifficultyLevel.Medium:
                return MAcorn;
            case DifficultyLevel.Hard:
                return HAcorn;
            default:
                return 0;
        }
    }

    /// <summary>
    /// This adds the amount to the counter for the level; levels outside the three tiers change
    /// nothing.
    /// </summary>
    private void AddAcornAmount(DifficultyLevel level, int amount)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                EAcorn += amount;
                break;
            case DifficultyLevel.Medium:
                MAcorn += amount;
                break;
            case DifficultyLevel.Hard:
                HAcorn += amount;
                break;
        }
    }

    private int GetRefugeeAmount(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return ERefugee;
            case DifficultyLevel.Medium:
                return MRefugee;
            case DifficultyLevel.Hard:
                return HRefugee;
            default:
                return 0;
        }
    }

    private void AddRefugeeAmount(DifficultyLevel level, int amount)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                ERefugee += amount;
                break;
            case DifficultyLevel.Medium:
                MRefugee += amount;
                break;
            case DifficultyLevel.Hard:
                HRefugee += amount;
                break;
        }
    }

    private int GetWeaponsAmount(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return EWeapons;
            case DifficultyLevel.Medium:
                return MWeapons;
            case DifficultyLevel.Hard:
                return HWeapons;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Counts the parsed special power ids, which on a progress record includes ids added by
    /// AddRewardID and on a config record means the ids offered.
    /// </summary>
    private int GetSpecialPowersAmount(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return ESpecialPowersNames.Count;
            case DifficultyLevel.Medium:
                return MSpecialPowersNames.Count;
            case DifficultyLevel.Hard:
                return HSpecialPowersNames.Count;
            default:
                return 0;
        }
    }

    private void AddWeaponsAmount(DifficultyLevel level, int amount)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                EWeapons += amount;
                break;
            case DifficultyLevel.Medium:
                MWeapons += amount;
                break;
            case DifficultyLevel.Hard:
                HWeapons += amount;
                break;
        }
    }

    /// <summary>
    /// Returns the cached list itself, not a copy. Other levels give null, which
    /// RewardTypeAvailable treats as having no blueprints.
    /// </summary>
    private List<string> GetBlueprintIDs(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return EBlueprintNames;
            case DifficultyLevel.Medium:
                return MBlueprintNames;
            case DifficultyLevel.Hard:
                return HBlueprintNames;
            default:
                return null;
        }
    }

    /// <summary>
    /// The weapon lists come from the WeaponsNames getters, which build them from the current
    /// characters on each call.
    /// </summary>
    private List<string> GetWeaponIDs(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return EWeaponsNames;
            case DifficultyLevel.Medium:
                return MWeaponsNames;
            case DifficultyLevel.Hard:
                return HWeaponsNames;
            default:
                return null;
        }
    }

    private List<string> GetSpecialPowersIDs(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return ESpecialPowersNames;
            case DifficultyLevel.Medium:
                return MSpecialPowersNames;
            case DifficultyLevel.Hard:
                return HSpecialPowersNames;
            default:
                return null;
        }
    }

    /// <summary>
    /// Parses HBlueprint when the cache is empty and removes empty entries on every read. Because
    /// the cache is returned by reference, ids appended by AddRewardID stay in it and stop the
    /// config string from being parsed again while it is non-empty. For example, "x:y" with an
    /// empty cache gives [x, y].
    /// </summary>
    public List<string> HBlueprintNames
    {
        get
        {
            if (m_HBlueprintSplit.Count == 0)
            {
                m_HBlueprintSplit = HBlueprint.Equals(string.Empty) ? new List<string>() : new List<string>(HBlueprint.Split(splitChars));
            }

            m_HBlueprintSplit.RemoveAll(s => s.Equals(string.Empty));

            return m_HBlueprintSplit;
        }
    }

    /// <summary>
    /// This works the same way as HBlueprintNames, for MBlueprint and its cache.
    /// </summary>
    public List<string> MBlueprintNames
    {
        get
        {
            if (m_MBlueprintSplit.Count == 0)
            {
                m_MBlueprintSplit = MBlueprint.Equals(string.Empty) ? new List<string>() : new List<string>(MBlueprint.Split(splitChars));
            }

            m_MBlueprintSplit.RemoveAll(s => s.Equals(string.Empty));

            return m_MBlueprintSplit;
        }
    }

    /// <summary>
    /// This works the same way as HBlueprintNames, for EBlueprint and its cache.
    /// </summary>
    public List<string> EBlueprintNames
    {
        get
        {
            if (m_EBlueprintSplit.Count == 0) {
                m_EBlueprintSplit = EBlueprint.Equals(string.Empty) ? new List<string>() : new List<string>(EBlueprint.Split(splitChars));
            }

            m_EBlueprintSplit.RemoveAll(s => s.Equals(string.Empty));

            return m_EBlueprintSplit;
        }
    }


    /// <summary>
    /// Builds a new list on each read. It is empty while HWeapons is 0 or less; otherwise it holds
    /// the ids from GetWeaponList for Hard. That result depends on the current characters and a
    /// random pick, so two reads can differ.
    /// </summary>
    public List<string> HWeaponsNames
    {
        get
        {
            List<string> masters = new List<string>();

            if (HWeapons > 0)
            {
                masters = GetWeaponList(DifficultyLevel.Hard);
            }

            return masters;
        }
    }

    public List<string> MWeaponsNames
    {
        get
        {
            List<string> masters = new List<string>();

            if (MWeapons > 0)
            {
                masters = GetWeaponList(DifficultyLevel.Medium);
            }

            return masters;
        }
    }

    public List<string> EWeaponsNames
    {
        get
        {
            List<string> masters = new List<string>();

            if (EWeapons > 0)
            {
                masters = GetWeaponList(DifficultyLevel.Easy);
            }

            return masters;
        }
    }


    #region SpecialPowers

    /// <summary>
    /// This follows the same lazy parse and empty-entry removal as the blueprint getters, and the
    /// cache is shared with AddRewardID and the save data.
    /// </summary>
    public List<string> HSpecialPowersNames
    {
        get
        {
            if (m_HSpecialPowersSplit.Count == 0)
            {
                m_HSpecialPowersSplit = HSPowers.Equals(string.Empty) ? new List<string>() : new List<string>(HSPowers.Split(splitChars));
            }

            m_HSpecialPowersSplit.RemoveAll(s => s.Equals(string.Empty));

            return m_HSpecialPowersSplit;
        }
    }

    public List<string> MSpecialPowersNames
    {
        get
        {
            if (m_MSpecialPowersSplit.Count == 0)
            {
                m_MSpecialPowersSplit = MSPowers.Equals(string.Empty) ? new List<string>() : new List<string>(MSPowers.Split(splitChars));
            }

            m_MSpecialPowersSplit.RemoveAll(s => s.Equals(string.Empty));

            return m_MSpecialPowersSplit;
        }
    }

    public List<string> ESpecialPowersNames
    {
        get
        {
            if (m_ESpecialPowersSplit.Count == 0)
            {
                m_ESpecialPowersSplit = ESPowers.Equals(string.Empty) ? new List<string>() : new List<string>(ESPowers.Split(splitChars));
            }

            m_ESpecialPowersSplit.RemoveAll(s => s.Equals(string.Empty));

            return m_ESpecialPowersSplit;
        }
    }

    #endregion

    #region TradeRanges

    /// <summary>
    /// Parses ETradeUniqueItems into ints on first read, skipping empty pieces; for example, "2;5"
    /// gives [2, 5]. An empty string leaves the cache empty, so the check reruns on each read.
    /// </summary>
    private List<int> ETradeUniqueItemsRange
    {
        get
        {
            if (m_ETradeUniqueItemsSplit.Count == 0)
            {
                m_ETradeUniqueItemsSplit = new List<int>();
                if (!ETradeUniqueItems.Equals(string.Empty))
                {
                    string[] strIntList = ETradeUniqueItems.Split(splitChars);
                    foreach (string s in strIntList)
                    {
                        if (s != string.Empty)
                        {
                            m_ETradeUniqueItemsSplit.Add(s.ToInt());
                        }
                    }
                }
                    
            }

            return m_ETradeUniqueItemsSplit;
        }
    }

    private List<int> MTradeUniqueItemsRange
    {
        get
        {
            if (m_MTradeUniqueItemsSplit.Count == 0)
            {
                m_MTradeUniqueItemsSplit = new List<int>();
                if (!MTradeUniqueItems.Equals(string.Empty))
                {
                    string[] strIntList = MTradeUniqueItems.Split(splitChars);
                    foreach (string s in strIntList)
                    {
                        if (s != string.Empty)
                        {
                            m_MTradeUniqueItemsSplit.Add(s.ToInt());
                        }
                    }
                }
            }

            return m_MTradeUniqueItemsSplit;
        }
    }

    private List<int> HTradeUniqueItemsRange
    {
        get
        {
            if (m_HTradeUniqueItemsSplit.Count == 0)
            {
                m_HTradeUniqueItemsSplit = new List<int>();
                if (!HTradeUniqueItems.Equals(string.Empty))
                {
                    string[] strIntList = HTradeUniqueItems.Split(splitChars);
                    foreach (string s in strIntList)
                    {
                        if (s != string.Empty)
                        {
                            m_HTradeUniqueItemsSplit.Add(s.ToInt());
                        }
                    }
                }
            }

            return m_HTradeUniqueItemsSplit;
        }
    }

    /// <summary>
    /// Parses ETradeLevelRange in the same way; this cache is not written by any save method.
    /// </summary>
    private List<int> ETradeItemesLevelRange
    {
        get
        {
            if (m_ETradeLevelRangeSplit.Count == 0)
            {
                m_ETradeLevelRangeSplit = new List<int>();
                if (!ETradeLevelRange.Equals(string.Empty))
                {
                    string[] strIntList = ETradeLevelRange.Split(splitChars);
                    foreach (string s in strIntList)
                    {
                        if (s != string.Empty)
                        {
                            m_ETradeLevelRangeSplit.Add(s.ToInt());
                        }
                    }
                }
            }

            return m_ETradeLevelRangeSplit;
        }
    }

    private List<int> MTradeItemesLevelRange
    {
        get
        {
            if (m_MTradeLevelRangeSplit.Count == 0)
            {
                m_MTradeLevelRangeSplit = new List<int>();
                if (!MTradeLevelRange.Equals(string.Empty))
                {
                    string[] strIntList = MTradeLevelRange.Split(splitChars);
                    foreach (string s in strIntList)
                    {
                        if (s != string.Empty)
                        {
                            m_MTradeLevelRangeSplit.Add(s.ToInt());
                        }
                    }
                }
            }

            return m_MTradeLevelRangeSplit;
        }
    }

    private List<int> HTradeItemesLevelRange
    {
        get
        {
            if (m_HTradeLevelRangeSplit.Count == 0)
            {
                m_HTradeLevelRangeSplit = new List<int>();
                if (!HTradeLevelRange.Equals(string.Empty))
                {
                    string[] strIntList = HTradeLevelRange.Split(splitChars);
                    foreach (string s in strIntList)
                    {
                        if (s != string.Empty)
                        {
                            m_HTradeLevelRangeSplit.Add(s.ToInt());
                        }
                    }
                }
            }

            return m_HTradeLevelRangeSplit;
        }
    }

    #endregion

    #region Trader

    /// <summary>
    /// Returns the cached list itself for the tier. Levels outside the three tiers give null,
    /// unlike the numeric trade getters, which give 0.
    /// </summary>
    public List<int> GetTradeItemsLevelRange(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return ETradeItemesLevelRange;
            case DifficultyLevel.Medium:
                return MTradeItemesLevelRange;
            case DifficultyLevel.Hard:
                return HTradeItemesLevelRange;
            default:
                return null;
        }
    }

    public List<int> GetTradeUniqueItemsRange(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return ETradeUniqueItemsRange;
            case DifficultyLevel.Medium:
                return MTradeUniqueItemsRange;
            case DifficultyLevel.Hard:
                return HTradeUniqueItemsRange;
            default:
                return null;
        }
    }

    /// <summary>
    /// This numeric trade getter and the ones below map Easy, Medium and Hard to the E, M and H
    /// fields and return 0 for any other level.
    /// </summary>
    public int GetTradeTargetSilverPrice(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return ETradeTargetSilver;
            case DifficultyLevel.Medium:
                return MTradeTargetSilver;
            case DifficultyLevel.Hard:
                return HTradeTargetSilver;
            default:
                return 0;
        }
    }

    public float GetTradeTargetTime(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return ETradeTargetTime;
            case DifficultyLevel.Medium:
                return MTradeTargetTime;
            case DifficultyLevel.Hard:
                return HTradeTargetTime;
            default:
                return 0;
        }
    }

    public int GetTradeFame(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return ETradeFame;
            case DifficultyLevel.Medium:
                return MTradeFame;
            case DifficultyLevel.Hard:
                return HTradeFame;
            default:
                return 0;
        }
    }

    public float GetTradeShippingTime(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return ETradeShippingTime;
            case DifficultyLevel.Medium:
                return MTradeShippingTime;
            case DifficultyLevel.Hard:
                return HTradeShippingTime;
            default:
                return 0;
        }
    }

    public int GetTradeMaxItemsPerSlot(DifficultyLevel level)
	{
		switch (level)
		{
			case DifficultyLevel.Easy:
				return ETradeMaxItemsPerSlot;
			case DifficultyLevel.Medium:
				return MTradeMaxItemsPerSlot;
			case DifficultyLevel.Hard:
				return HTradeMaxItemsPerSlot;
			default:
				return 0;
		}
	}

	#endregion

    /// <summary>
    /// Uses an empty exclude list, so any character the manager returns can be chosen, including
    /// one picked on an earlier call.
    /// </summary>
    private Character ExtractRandomCharacter()
    {
        return ExtractRandomCharacter(new List<Character>());
    }

    /// <summary>
    /// Picks uniformly at random among the highest level character of each class, minus those in
    /// excludeList, and returns null when none remain.
    /// </summary>
    private Character ExtractRandomCharacter(List<Character> excludeList)
    {
        List<Character> availableCharacterByLevel = App.Instance.CharacterManager.GetHighestLevelCharacterOfEachClass(false);

        // remove all characters in the exclude list
        availableCharacterByLevel = availableCharacterByLevel.Where(x => !excludeList.Contains(x)).ToList();

        // if there is no character to pick at random
        if (availableCharacterByLevel.Count == 0){
            return null;
        }
        
        // Random.Range with int arguments excludes the upper bound, so every remaining character
        // has an equal chance.
        Character extracted = availableCharacterByLevel[UnityEngine.Random.Range(0, availableCharacterByLevel.Count)]; 

        return extracted;
    }

    /// <summary>
    /// Finds master category item ids whose level requirement equals a randomly picked character's
    /// level plus a tier modifier and that the character can use. Hard lowers the requirement by 1,
    /// while Easy and Medium use the character's level; for example, a level 5 character on Hard
    /// matches items requiring level 4.
    /// </summary>
    public List<string> GetWeaponList(DifficultyLevel level)
	{
        int requiredLevelModifier = 0;
        switch (level) {
            case DifficultyLevel.Medium:
                requiredLevelModifier = 0;
                break;
            case DifficultyLevel.Hard:
                requiredLevelModifier = -1;
                break;
        }

        List<string> masters = new List<string>();

        // get highest level character of each class
        // => set them up as the possible weapon provider
        // => if some weapons cannot be given because character is not at the right level, then retry until there are some available weapons
        List<Character> extractedCharacters = new List<Character>();
        // The loop stops after this many distinct characters have been tried. Picks are random and
        // may repeat, and a repeat does not raise the distinct count, so the number of passes
        // varies.
        int totalCharactersInGame = App.Instance.CharacterManager.GetHighestLevelCharacterOfEachClass(false).Count;
        
        Character extracted = null;

        do {
            extracted = ExtractRandomCharacter();
            // With no characters available, the loop ends and returns an empty list.
            if (extracted == null) {
                break;
            }
            if (!extractedCharacters.Contains(extracted))
                extractedCharacters.Add(extracted);

            // Each pass replaces masters instead of adding to it, so the result only lists items
            // for the last character picked.
            masters = App.Instance.GameDB.QueryEquipmentItemsOfCategory(EEquipmentItemCategory.Master).Where(x => x.levelRequirement == (extracted.CharacterData.Level + requiredLevelModifier) && extracted.CanUse(x, false)).Select(x => x.id).ToList();
        } while (masters.Count == 0 && extractedCharacters.Count < totalCharactersInGame);

		// This returns an empty list when every distinct character was tried without finding a
		// matching item.
		return masters;
	}

}
