/*
 * Keeps an array of integer totals indexed by StatTotal and a list of crafted-item records. Both
 * are fed by game events that Awake subscribes to and OnDestroy unsubscribes from. Every change to
 * a total goes through SetStat, which raises OnStatChanged with the new value. The ISavable
 * methods write and read both collections inside one pushed key scope. Each stat is stored under
 * its enum name, and crafted items are stored as indexed keys behind a count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The player's running totals (currencies collected, missions won by difficulty, gifts, wishes,
/// best streak...) and the items crafted so far. Achievements and objectives read them.
/// </summary>
public class Gamestats : MonoBehaviour, ISavable
{
	public enum StatTotal
	{
		TotalGoldCollected,
		TotalFoodCollected,
		TotalSilverCollected,
		TotalWoodCollected,
		TotalStoneCollected,
		TotalTokensCollected,
		EasyMissionsCompleted,
		MediumMissionsCompleted,
		HardMissionsCompleted,
		HighestWinningStreak,
		GiftCollected,
		WishAmberCompleted,
		TraderAcornPurchase,
		/// <summary>
		/// NumStats is not a stat; it sizes m_stats, so new totals must be added above it to get a
		/// slot and be saved.
		/// </summary>
		NumStats
	}

	private class CraftedItem
	{
		public string id;
		public EItemType type;
		public int itemLevel;
		public int buildingLevel;
	}

	/// <summary>
	/// Raised after every write with the stat and its resulting total, not the increment.
	/// </summary>
	public static Action<StatTotal, int> OnStatChanged;

	private int[] m_stats = new int[(int)StatTotal.NumStats];
	private List<CraftedItem> m_craftedItems = new List<CraftedItem>();

	void Awake()
	{
		CraftBuilding.NotifyCompletedItem += OnItemCrafted;
		MissionManager.OnMissionCompleted += OnMissionCompleted;
		LRPlayer.OnStreakPointsChaged += OnStreakPointsChanged;
		MainPanelWishingWellContent.OnWishEvent += OnWish;
	}

	void OnDestroy()
	{
		CraftBuilding.NotifyCompletedItem -= OnItemCrafted;
		MissionManager.OnMissionCompleted -= OnMissionCompleted;
		LRPlayer.OnStreakPointsChaged -= OnStreakPointsChanged;
		MainPanelWishingWellContent.OnWishEvent -= OnWish;
	}

	public int GetStat(StatTotal stat)
	{
		return m_stats[(int)stat];
	}

	public void IncrementStat(StatTotal stat, int amount)
	{
		// A negative amount lowers the total, and the event still fires with the resulting value.
		SetStat(stat, m_stats[(int)stat] + amount);
	}

	private void SetStat(StatTotal stat, int value)
	{
		m_stats[(int)stat] = value;
		if (OnStatChanged != null)
		{
			OnStatChanged(stat, value);
		}
	}

	public bool HasCraftedItem(string id)
	{
		return m_craftedItems.Exists(x => x.id == id);
	}

	/// <summary>
	/// Items made by production buildings count by the building's level, the others by the item's
	/// level.
	/// </summary>
	public bool HasCraftedItem(EItemType type, int level, bool isBuilding)
	{
		// For example, a record with itemLevel 2 and buildingLevel 3 matches (type, 3, true) but
		// not (type, 3, false).
		return m_craftedItems.Exists(x => x.type == type && (isBuilding ? x.buildingLevel : x.itemLevel) >= level);
	}

	private void OnItemCrafted(CraftBuilding building, GameItem item)
	{
		// Crafts finished while a friend's town is shown are not recorded. Crafting the same id
		// again adds another record.
		if (item == null || SocialManager.Instance.IsSpectatorMode)
		{
			return;
		}
		CraftedItem crafted = new CraftedItem();
		crafted.id = item.id;
		crafted.type = item.type;
		crafted.itemLevel = item.levelRequirement;
		// Crafts reported without a building store building level 0, so they only satisfy building
		// checks for level 0 or lower.
		crafted.buildingLevel = building != null ? building.Desc.UpgradeLevel : 0;
		m_craftedItems.Add(crafted);
	}

	private void OnMissionCompleted(Mission mission, MissionSlot slot)
	{
		// Any difficulty other than these three changes no stat.
		switch (mission.DifficultyLevel)
		{
			case DifficultyLevel.Easy: IncrementStat(StatTotal.EasyMissionsCompleted, 1); break;
			case DifficultyLevel.Medium: IncrementStat(StatTotal.MediumMissionsCompleted, 1); break;
			case DifficultyLevel.Hard: IncrementStat(StatTotal.HardMissionsCompleted, 1); break;
		}
	}

	private void OnStreakPointsChanged(int streak)
	{
		// Only a new record is written, so this total never drops from streak events; a streak of
		// 5 followed by 3 keeps 5.
		if (streak > GetStat(StatTotal.HighestWinningStreak))
		{
			SetStat(StatTotal.HighestWinningStreak, streak);
		}
	}

	private void OnWish(bool withAmber)
	{
		if (withAmber)
		{
			IncrementStat(StatTotal.WishAmberCompleted, 1);
		}
	}

	public string Key
	{
		get { return "Gamestats"; }
	}

	public void WriteSaveData(string key, int index)
	{
		OBROFENSaveData.Dico.Push(key, index);
		for (int i = 0; i < m_stats.Length; ++i)
		{
			// Keys are the enum member names, so renaming a StatTotal member makes its stored
			// value load as 0.
			OBROFENSaveData.Dico.SetValue(((StatTotal)i).ToString(), m_stats[i]);
		}
		OBROFENSaveData.Dico.SetValue("NumCrafted", m_craftedItems.Count);
		for (int i = 0; i < m_craftedItems.Count; ++i)
		{
			OBROFENSaveData.Dico.SetValue("CraftedId" + i, m_craftedItems[i].id);
			OBROFENSaveData.Dico.SetValue("CraftedType" + i, (int)m_craftedItems[i].type);
			OBROFENSaveData.Dico.SetValue("CraftedItemLevel" + i, m_craftedItems[i].itemLevel);
			OBROFENSaveData.Dico.SetValue("CraftedBuildingLevel" + i, m_craftedItems[i].buildingLevel);
		}
		OBROFENSaveData.Dico.Pop();
	}

	public void ReadSaveData(string key, int index)
	{
		OBROFENSaveData.Dico.Push(key, index);
		for (int i = 0; i < m_stats.Length; ++i)
		{
			// A stat absent from the save loads as 0.
			m_stats[i] = OBROFENSaveData.Dico.GetValue<int>(((StatTotal)i).ToString(), 0);
		}
		// Clearing first makes a load replace the list rather than append to it.
		m_craftedItems.Clear();
		int numCrafted = OBROFENSaveData.Dico.GetValue<int>("NumCrafted", 0);
		for (int i = 0; i < numCrafted; ++i)
		{
			CraftedItem crafted = new CraftedItem();
			crafted.id = OBROFENSaveData.Dico.GetValue<string>("CraftedId" + i, string.Empty);
			crafted.type = (EItemType)OBROFENSaveData.Dico.GetValue<int>("CraftedType" + i, 0);
			crafted.itemLevel = OBROFENSaveData.Dico.GetValue<int>("CraftedItemLevel" + i, 0);
			crafted.buildingLevel = OBROFENSaveData.Dico.GetValue<int>("CraftedBuildingLevel" + i, 0);
			m_craftedItems.Add(crafted);
		}
		OBROFENSaveData.Dico.Pop();
	}
}
