/*
 * Turns each finished craft into an inventory item and either adds it straight to the player's
 * inventory or holds it in the completed list until the player collects. Collecting opens the
 * weapon crafting collect menu. Equipping a held item removes it through the equip event, and
 * SendCompletedItemsToStorehouse moves whatever is left into the inventory. Idling also depends on
 * two suggestion flags, which are refreshed only when their Check methods are called. Save data
 * keeps the completed items' ids, and loading rebuilds the list from them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A forge that crafts equipment. Finished items wait in CompletedItems until the player collects
/// them (equipping them from the collect panel, the rest going to the storehouse); items queued for
/// automatic collection go straight to the storehouse.
/// </summary>
public class WeaponCraftBuilding : CraftBuilding
{
	/// <summary>
	/// Items in the order they finished; a non-empty list is what makes the forge ready to collect.
	/// </summary>
	private List<InventoryItem> m_completedItems = new List<InventoryItem>();
	private bool m_hasSuggestions = false;
	private bool m_hasTradingPostSuggestions = false;

	public WeaponCraftBuilding(BuildingDescription desc, string strName) : base(desc, strName)
	{
	}

	public List<InventoryItem> CompletedItems
	{
		get { return m_completedItems; }
	}

	public override void Initialise()
	{
		base.Initialise();

		// Paired with the removal in Finalise, so the handler does not stay attached once the
		// building is finalised.
		CharacterManager.OnCharacterEquipped += OnCharacterEquipped;

		// In spectator mode the flag is not computed here and stays false, so suggestions cannot
		// make the forge idle.
		if (!SocialManager.Instance.IsSpectatorMode)
		{
			CheckHasSuggestions();
		}
	}

	public override void Finalise()
	{
		CharacterManager.OnCharacterEquipped -= OnCharacterEquipped;

		base.Finalise();
	}

	/// <summary>
	/// An item equipped straight from the collect panel leaves the completed items.
	/// </summary>
	private void OnCharacterEquipped(Character character, InventoryItem item)
	{
		// Remove is false for items this forge does not hold, so other equips leave the icon
		// alone; the icon hides only once the list is empty.
		if (m_completedItems.Remove(item) && !IsAnythingReadyToCollect() && m_overlayIcon != null)
		{
			m_overlayIcon.SetActive(false);
		}
	}

	public void SendCompletedItemsToStorehouse()
	{
		foreach (InventoryItem item in m_completedItems)
		{
			MonoSingleton<App>.Instance.PlayerInventory.AddEquipmentItem(item);
		}
		// Cleared after the loop because a list cannot change while foreach walks it.
		m_completedItems.Clear();

		if (m_overlayIcon != null)
		{
			m_overlayIcon.SetActive(false);
		}
		// Suggestions are re-checked once the completed items are in the inventory.
		CheckHasSuggestions();
	}

	/// <summary>
	/// The forge idles (shows its icon) while it has crafting suggestions for the villagers.
	/// </summary>
	public void CheckHasSuggestions()
	{
		m_hasSuggestions = EquipmentSuggestionsManager.Instance.WeaponCraftSuggestionsAvailable(this) > 0;
	}

	public void CheckHasTradingPostSuggestions()
	{
		m_hasTradingPostSuggestions = EquipmentSuggestionsManager.Instance.TradingPostCraftSuggestionsAvailable(this) > 0;
	}

	protected override bool IsIdlingSpecific()
	{
		// For example: empty queue, nothing to collect, no work in progress and at least one
		// suggestion means idling.
		return m_craftQueue.Count == 0 && !IsAnythingReadyToCollect() && !IsHavingWorkDone()
			&& (m_hasSuggestions || m_hasTradingPostSuggestions);
	}

	public override bool ContainCompletedItem(GameItem item)
	{
		// Matches on the item definition, so any held instance of that item counts.
		return m_completedItems.Find((InventoryItem x) => { return x.m_itemData == item; }) != null;
	}

	protected override void OnProductionComplete(CraftQueueItem cqItem)
	{
		InventoryItem invItem = new InventoryItem();
		invItem.m_itemData = cqItem.item as EquipmentItem;
		invItem.m_isNew = true;

		// Automatically collected items skip the completed list, so they never make the forge
		// ready to collect.
		if (cqItem.automaticCollection)
		{
			MonoSingleton<App>.Instance.PlayerInventory.AddEquipmentItem(invItem);
		}
		else
		{
			m_completedItems.Add(invItem);
		}

		// The item is stored before the base completion runs.
		base.OnProductionComplete(cqItem);
	}

	public override bool IsAnythingReadyToCollect()
	{
		return m_completedItems.Count > 0;
	}

	/// <summary>
	/// Collecting opens the collect panel, which sends what is not equipped to the storehouse.
	/// </summary>
	protected override void CollectSpecific()
	{
		if (!IsAnythingReadyToCollect())
		{
			return;
		}

		MenuData menuData = new MenuData();
		menuData.DataObject = this;
		menuData.TriggerGameObject = UnityObject;
		menuData.Title = InfoPanel.GetBuildingNameString(this);
		menuData.MenuDesc = GUIMenuDatabase.Instance.GUIWeaponCraftingCollectMenu;
		MenuManager.Instance.ShowMenu(MenuManager.eMenus.eBuildingPrimaryMenu, menuData);
	}

	protected override CollectFxType GetCollectFxType()
	{
		return CollectFxType.Loot;
	}

	protected override bool GetBuildingTaskTimeLeft(out float minutesLeft)
	{
		if (base.GetBuildingTaskTimeLeft(out minutesLeft))
		{
			return true;
		}

		// Production time is used only when the base reports no task of its own.
		if (m_craftQueue.Count > 0)
		{
			minutesLeft = GetRemainingProductionTime();
			return true;
		}

		return false;
	}

	protected override List<GameItem> GetRemainingItemsToQueue(List<string> itemIds)
	{
		List<GameItem> remainingItems = new List<GameItem>();
		foreach (string itemId in itemIds)
		{
			EquipmentItem item = MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>(itemId);
			if (item != null)
			{
				remainingItems.Add(item);
			}
		}
		return remainingItems;
	}

	protected override void OnWriteSaveData()
	{
		base.OnWriteSaveData();

		// The count is written first so reading knows how many indexed entries to read.
		OBROFENSaveData.Dico.SetValue("NumCompletedItems", m_completedItems.Count);
		for (int i = 0; i < m_completedItems.Count; i++)
		{
			OBROFENSaveData.Dico.Push("Completed", i);
			OBROFENSaveData.Dico.SetValue("ID", m_completedItems[i].m_itemData.id);
			OBROFENSaveData.Dico.Pop();
		}
	}

	protected override void OnReadSaveData()
	{
		base.OnReadSaveData();

		// Cleared so that reading into an existing building does not duplicate items.
		m_completedItems.Clear();
		int numCompleted = OBROFENSaveData.Dico.GetValue<int>("NumCompletedItems", 0);
		for (int i = 0; i < numCompleted; i++)
		{
			OBROFENSaveData.Dico.Push("Completed", i);
			EquipmentItem item = MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>(OBROFENSaveData.Dico.GetValue<string>("ID", string.Empty));
			OBROFENSaveData.Dico.Pop();

			// Ids the database no longer resolves are dropped, which shortens the list.
			if (item != null)
			{
				InventoryItem invItem = new InventoryItem();
				invItem.m_itemData = item;
				m_completedItems.Add(invItem);
			}
		}
	}
}
