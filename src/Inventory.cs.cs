/*
 * Holds the player's owned equipment, consumed blueprints, unlocked special powers and research
 * items, and saves them through the shared OBROFENSaveData.Dico store. Three small ISavable
 * wrappers each write an ID and an IsNew flag inside a Push/Pop scope named by their Key and
 * index. PlayerInventory opens its own scope and nests those wrappers inside it, so every read
 * must mirror the write order and keys exactly. The public add methods raise static events so
 * other code can react. Initialise back-fills rewards from earlier quest missions and gives each
 * character class its first special power.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wraps one owned equipment item with a flag for whether it is new; only the item's id is saved,
/// and the definition is looked up again from GameDB on load.
/// </summary>
public class InventoryItem : ISavable
{
    /// <summary>
    /// Several entries may point at the same definition: GetItemCount counts entries with a given
    /// id, so owning several of an item means several InventoryItem entries.
    /// </summary>
    public EquipmentItem m_itemData;
    public bool m_isNew;
    //----------------------------------------------------------------------------------------------------------
    public string Key
    {
        get
        {
            // Name of the save scope each item is written under; PlayerInventory pairs it with the
            // item's list index.
            return "Item";
        }
    }
    //----------------------------------------------------------------------------------------------------------
    public void WriteSaveData(string key, int index)
    {
        // Push opens a scope for this key and index so the ID and IsNew values of different items
        // don't collide; each Push here is matched by a Pop.
        OBROFENSaveData.Dico.Push(key, index);
        OBROFENSaveData.Dico.SetValue("ID", m_itemData.id);
        OBROFENSaveData.Dico.SetValue("IsNew", m_isNew);
        OBROFENSaveData.Dico.Pop();
    }
    //----------------------------------------------------------------------------------------------------------
    public void ReadSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        // Only the id is stored, so the definition is re-fetched; an absent ID falls back to an
        // empty string for the lookup.
        m_itemData = App.Instance.GameDB.QueryItem<EquipmentItem>(OBROFENSaveData.Dico.GetValue<string>("ID", string.Empty));
        // A missing flag loads as false, so such items are treated as already seen.
        m_isNew = OBROFENSaveData.Dico.GetValue<bool>("IsNew", false);
        OBROFENSaveData.Dico.Pop();
    }
}

/// <summary>
/// A blueprint the player has consumed, identified only by its ID string.
/// </summary>
public class InventoryBlueprint : ISavable
{
    public bool m_isNew;
    public string ID;

    //----------------------------------------------------------------------------------------------------------
    public InventoryBlueprint()
    {
        // Default-constructed entries start with an empty ID and not new, ready to be filled by
        // ReadSaveData.
        ID = string.Empty;
        m_isNew = false;
    }

    //----------------------------------------------------------------------------------------------------------
    public InventoryBlueprint(string ID)
    {
        // Building one from an ID marks it new; ConsumeBlueprint then overrides this with its own
        // isNew argument.
        this.ID = ID;
        m_isNew = true;
    }
    //----------------------------------------------------------------------------------------------------------
    public string Key
    {
        get
        {
            return "Blueprint";
        }
    }
    //----------------------------------------------------------------------------------------------------------
    public void WriteSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        OBROFENSaveData.Dico.SetValue("ID", ID);
        OBROFENSaveData.Dico.SetValue("IsNew", m_isNew);
        OBROFENSaveData.Dico.Pop();
    }
    //----------------------------------------------------------------------------------------------------------
    public void ReadSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        ID = OBROFENSaveData.Dico.GetValue<string>("ID", string.Empty);
        m_isNew = OBROFENSaveData.Dico.GetValue<bool>("IsNew", false);
        OBROFENSaveData.Dico.Pop();
    }
}

/// <summary>
/// Same shape as InventoryBlueprint but for a special power; its ID is what GetSpecialPower matches
/// on.
/// </summary>
public class InventorySpecialMove : ISavable
{
    public bool m_isNew;
    public string ID;

    //----------------------------------------------------------------------------------------------------------
    public InventorySpecialMove()
    {
        ID = string.Empty;
        m_isNew = false;
    }

    //----------------------------------------------------------------------------------------------------------
    public InventorySpecialMove(string ID)
    {
        this.ID = ID;
        m_isNew = true;
    }
    //----------------------------------------------------------------------------------------------------------
    public string Key
    {
        get
        {
            // Changing this string would make ReadSaveData look under a different scope than
            // earlier writes used.
            return "InventorySpecialMove";
        }
    }
    //----------------------------------------------------------------------------------------------------------
    public void WriteSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        OBROFENSaveData.Dico.SetValue("ID", ID);
        OBROFENSaveData.Dico.SetValue("IsNew", m_isNew);
        OBROFENSaveData.Dico.Pop();
    }
    //----------------------------------------------------------------------------------------------------------
    public void ReadSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        ID = OBROFENSaveData.Dico.GetValue<string>("ID", string.Empty);
        m_isNew = OBROFENSaveData.Dico.GetValue<bool>("IsNew", false);
        OBROFENSaveData.Dico.Pop();
    }
}

/// <summary>
/// Component holding the player's inventory lists; it is itself ISavable and writes all four lists
/// under its own scope.
/// </summary>
public class PlayerInventory : MonoBehaviour, ISavable
{
    #region PUBLIC
    /// <summary>
    /// Static, so handlers stay attached across PlayerInventory instances; nothing in this class
    /// clears them.
    /// </summary>
    public static System.Action<InventoryItem> OnInventoryItemAdded;
    public static System.Action<InventoryItem> OnInventoryItemRemoved;
    public static System.Action<InventoryBlueprint> OnBlueprintConsumed;
    public static System.Action<InventorySpecialMove> OnSpecialPowerAddedToInventory;

    //----------------------------------------------------------------------------------------------------------
    public void Initialise()
    {
        // Grants the rewards of quest missions before the current one, then each class's first
        // special power; rewards already held are skipped, so calling it again adds no duplicates
        // to those lists.
        Mission completed_mission = App.Instance.MissionManager.CurrentQuestMission;

        if (completed_mission != null)
        {
            // Starts at mission 1 and stops before the current mission's ID, e.g. current ID 4
            // visits missions 1, 2 and 3, so the current mission's own reward is not granted.
            for (int i = 1; i < completed_mission.MissionData.MissionID; ++i)
            {
                MissionData mission_data = App.Instance.GameDB.GetQuestMission(i);

                if(mission_data.Reward == RewardType.Blueprint)
                {
                    // ConsumeBlueprint appends without checking for an existing entry, so this
                    // lookup is what keeps a blueprint from being listed twice.
                    InventoryBlueprint blueprint = GetConsumedBlueprint(mission_data.RewardID);
                    if (blueprint == null)
                    {
                        ConsumeBlueprint(mission_data.RewardID);
                    }
                }
                else if (mission_data.Reward == RewardType.SpecialPower)
                {
                    if (GetSpecialPower(mission_data.RewardID) == null)
                    {
                        AddSpecialPower(mission_data.RewardID);
                    }
                }
            }
        }

        // now add the special move for each class
        foreach (ECharacterClass class_type in Enum.GetValues(typeof(ECharacterClass)))
        {
            // Only the first power listed for a class is granted; classes with an empty list get
            // nothing, and AddSpecialPower ignores powers already held.
            List<string> move_list = App.Instance.GameDB.QuerySpecialPowersForClass(class_type);
            if (move_list.Count > 0)
            {
                string move = move_list[0];
                AddSpecialPower(move);
            }
        }
    }

    //-----------------------------------------------
    //--------------- Equipment Items ---------------
    //----------------------------------------------------------------------------------------------------------
    public void AddEquipmentItem(string ID, bool isNew)
    {
        // QueryDB returns a GameItem; the as cast yields null for anything that isn't an
        // EquipmentItem.
        EquipmentItem equipmentItem = QueryDB(ID) as EquipmentItem;
        AddEquipmentItem(equipmentItem, isNew);
    }
    //----------------------------------------------------------------------------------------------------------
    public void AddEquipmentItem(EquipmentItem equipmentItem, bool isNew)
    {
        // Items in category None are dropped, and no event fires for them.
        if (equipmentItem.equipmentItemCategory != EEquipmentItemCategory.None)
        {
            InventoryItem invItem = new InventoryItem();
            invItem.m_itemData = equipmentItem;
            invItem.m_isNew = isNew;
            AddEquipmentItem(invItem);
        }
    }

    //----------------------------------------------------------------------------------------------------------
    public void AddEquipmentItem(InventoryItem invItem)
    {
        // InventoryItem doesn't override equality, so Contains compares references: a fresh entry
        // with an already-owned id is still added as a separate copy.
        if (!m_equipment.Contains(invItem))
        {
            m_equipment.Add(invItem);

            // Keeps the list ordered by descending level requirement after every add, e.g.
            // requirements 3, 7, 5 end up as 7, 5, 3; equal requirements have no defined order.
            m_equipment.Sort(delegate(InventoryItem p1, InventoryItem p2)
            {
                if (p1.m_itemData.levelRequirement > p2.m_itemData.levelRequirement) return -1;
                else return 1;
            });
        }

        // The event fires even when the entry was already in the list and nothing was added.
        if (OnInventoryItemAdded != null)
        {
            OnInventoryItemAdded(invItem);
        }
    }
    //----------------------------------------------------------------------------------------------------------
    public InventoryItem GetItem(string itemName)
    {
        // Returns the first entry with this id, or null when none is owned.
        return m_equipment.Find(x => x.m_itemData.id == itemName);
    }
    //----------------------------------------------------------------------------------------------------------
    public List<InventoryItem> GetAllItems(string itemID)
    {
        // Returns a new list of every copy with this id, empty when none.
        return EquipmentItems.FindAll(x => x.m_itemData.id == itemID);
    }
    //----------------------------------------------------------------------------------------------------------
    public List<InventoryItem> GetAllItems(EEquipmentItemCategory itemCategory)
    {
        return EquipmentItems.FindAll(x => x.m_itemData.equipmentItemCategory == itemCategory);
    }
    //----------------------------------------------------------------------------------------------------------
    public bool RemoveEquipmentItem(InventoryItem item)
    {
        // The event fires only when the entry was actually in the list.
        bool result = m_equipment.Remove(item);
        if (result && OnInventoryItemRemoved != null)
        {
            OnInventoryItemRemoved(item);
        }
        return result;
    }
    //----------------------------------------------------------------------------------------------------------
    public bool RemoveEquipmentItem(string itemID)
    {
        // Removes only the first matching copy; other copies with the same id stay.
        InventoryItem item = m_equipment.Find(x => x.m_itemData.id == itemID);
        if (item != null)
        {
            return RemoveEquipmentItem(item);
        }
        return false;
    }

    //----------------------------------------------------------------------------------------------------------
    public int GetItemCount(string itemId)
    {
        // Counts copies, since each unit of an item is its own entry.
        return m_equipment.FindAll(x => x.m_itemData.id == itemId).Count;
    }
    //----------------------------------------------------------------------------------------------------------
    public EquipmentItem FindBestEquipment(EItemType type, int level)
    {
        // Starts below any real requirement so the first matching item is taken; the strict
        // greater-than keeps the earliest item among equal requirements.
        int highestRequirement = -1;
        InventoryItem highestItem = null;
        foreach (InventoryItem i in m_equipment)
        {
            // Picks the highest requirement not above level, e.g. level 5 with items needing 3, 5
            // and 7 picks the 5.
            if (i.m_itemData.type == type &&
                i.m_itemData.levelRequirement > highestRequirement &&
                i.m_itemData.levelRequirement <= level)
            {
                highestItem = i;
                highestRequirement = i.m_itemData.levelRequirement;
            }
        }

        if (highestItem != null)
        {
            // The chosen item is moved out of the inventory before its data is returned; null
            // means nothing matched and nothing was removed.
            RemoveEquipmentItem(highestItem);
        }
        else
        {
            return null;
        }
        return highestItem.m_itemData;
    }
    //----------------------------------------------------------------------------------------------------------
    public List<InventoryItem> EquipmentItems
    {
        get
        {
            // Returns the live list, so changes made through it skip sorting and events.
            return m_equipment;
        }
    }

    //----------------------------------------------------------------------------------------------------------
    public void ConsumeBlueprint(string blueprintId)
    {
        // Overload that marks the blueprint new.
        ConsumeBlueprint(blueprintId, true);
    }

    //----------------------------------------------------------------------------------------------------------
    //--------------- Blueprint Items ---------------
    //----------------------------------------------------------------------------------------------------------
    public void ConsumeBlueprint(string blueprintId, bool isNew)
    {

        InventoryBlueprint item = GetConsumedBlueprint(blueprintId);
        InventoryBlueprint newItem = new InventoryBlueprint(blueprintId);
        newItem.m_isNew = isNew;
        // Appended unconditionally, in consumption order and without sorting; the event follows.
        m_consumedBlueprints.Add(newItem);

        if (OnBlueprintConsumed != null)
        {
            OnBlueprintConsumed(newItem);
        }
    }
    //----------------------------------------------------------------------------------------------------------
    public InventoryBlueprint GetConsumedBlueprint(string blueprintId)
    {
        // Matches by exact ID; null when the blueprint hasn't been consumed.
        return m_consumedBlueprints.Find(x => x.ID.Equals(blueprintId));
    }
    //----------------------------------------------------------------------------------------------------------
    public List<InventoryBlueprint> GetConsumedBlueprints()
    {
        // Returns the live list.
        return m_consumedBlueprints;
    }
    //----------------------------------------------------------------------------------------------------------
    public bool IsBlueprintUnlocked(BuildingDescription desc)
    {
        // Uses the building name up to its first underscore plus "_00", so a name like Forge_03
        // looks up the blueprint of Forge_00; every level of a building shares the base level's
        // blueprint.
        string id = desc.name.Split('_')[0];
        string blueprintId = App.Instance.GameDB.QueryBlueprintForBuilding(id + "_00");
        return (GetConsumedBlueprint(blueprintId) != null);
    }

    //----------------------------------------------------------------------------------------------------------
    //--------------- Special powers ---------------
    //----------------------------------------------------------------------------------------------------------
    public void AddSpecialPower(string id)
    {
        AddSpecialPower(id, true);
    }

    //----------------------------------------------------------------------------------------------------------
    public void AddSpecialPower(string id, bool isNew)
    {

        // Powers are unique by ID; a repeat add does nothing and fires no event.
        InventorySpecialMove previousMove = GetSpecialPower(id);
        if (previousMove == null)
        {
            InventorySpecialMove invItem = new InventorySpecialMove(id);
            invItem.m_isNew = isNew;
            m_specialPowers.Add(invItem);

            if (OnSpecialPowerAddedToInventory != null)
            {
                OnSpecialPowerAddedToInventory(invItem);
            }
        }
    }

    //----------------------------------------------------------------------------------------------------------
    public InventorySpecialMove GetSpecialPower(string powerName)
    {
        return m_specialPowers.Find(x => x.ID.Equals(powerName));
    }
    //----------------------------------------------------------------------------------------------------------
    public List<InventorySpecialMove> GetSpecialPowers()
    {
        return m_specialPowers;
    }

    //----------------------------------------------------------------------------------------------------------
    //--------------- Research Items ---------------
    //----------------------------------------------------------------------------------------------------------
    public void SetResearchItem(ResearchItem item)
    {
        // Research is keyed by the pair of stat and class: a matching entry is replaced in place,
        // otherwise the item is appended.
        for(int i = 0; i < m_researchItems.Count; ++i)
        {
            if(m_researchItems[ i ].statModified == item.statModified && 
                m_researchItems[ i ].classId == item.classId )
            {
                m_researchItems[i] = item;
                return;
            }
        }

        m_researchItems.Add(item);
    }

    //-----------------------------------------------------------------------
    public ResearchItem GetResearchItem(EResearchStats stat, ECharacterClass charClass)
    {
        // The first entry for the stat and class wins; null when none.
        foreach (ResearchItem i in m_researchItems)
        {
            if (i.statModified == stat && i.classId == charClass)
            {
                return i;
            }
        }
        return null;
    }

    //-----------------------------------------------------------------------
    public float GetResearchStatValue(EResearchStats stat, ECharacterClass charClass)
    {
        // Returns 0 when no research covers the pair, so an unresearched stat reads as zero.
        foreach (ResearchItem i in m_researchItems)
        {
            if (i.statModified == stat && i.classId == charClass)
            {
                return i.modifier;
            }
        }
        return 0.0f;
    }

    //-----------------------------------------------------------------------
    public int MinResearchItemLevel( out int totalItems )
    {
        // totalItems is set even when the list is empty.
        totalItems = m_researchItems.Count;
        // -1 marks no minimum yet and is returned as-is for an empty list; e.g. craft levels 4, 2,
        // 6 give 2.
        int minLevel = -1;
        foreach (ResearchItem i in m_researchItems)
        {
            if (minLevel > i.craftLevel || minLevel == -1)
            {
                minLevel = i.craftLevel;
            }
        }
        return minLevel;
    }

    //-----------------------------------------------------------------------
    public int GetResearchItemFameTotal()
    {
        // Sums fame points over all research items; 0 when empty.
        int total = 0;
        foreach (ResearchItem i in m_researchItems)
        {
            total += i.famePoints;
        }
        return total;
    }

    //----------------------------------------------------------------------------------------------------------
    //--------------- Save / Load ---------------
    //----------------------------------------------------------------------------------------------------------
    public string Key
    {
        get
        {
            // Top-level save scope; the children's scopes are nested inside it.
            return "Inventory";
        }
    }
    //----------------------------------------------------------------------------------------------------------
    public void WriteSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        // Each list is written as a count followed by entries indexed 0 to count-1, which
        // ReadSaveData reads back in the same order.
        OBROFENSaveData.Dico.SetValue("NumItems", m_equipment.Count);
        for (int i = 0; i < m_equipment.Count; ++i)
        {
            InventoryItem item = m_equipment[i];
            item.WriteSaveData(item.Key, i);
        }

        OBROFENSaveData.Dico.SetValue("NumBlueprints", m_consumedBlueprints.Count);
        for (int i = 0; i < m_consumedBlueprints.Count; ++i)
        {
            InventoryBlueprint item = m_consumedBlueprints[i];
            item.WriteSaveData(item.Key, i);
        }

        OBROFENSaveData.Dico.SetValue("NumSpecialMoves", m_specialPowers.Count);
        for (int i = 0; i < m_specialPowers.Count; ++i)
        {
            InventorySpecialMove item = m_specialPowers[i];
            item.WriteSaveData(item.Key, i);
        }

        OBROFENSaveData.Dico.SetValue("NumResearch", m_researchItems.Count);
        for (int i = 0; i < m_researchItems.Count; ++i)
        {
            ResearchItem item = m_researchItems[i];
            // Research is stored only as its id, under a numbered key in the inventory scope
            // rather than in its own scope.
            OBROFENSaveData.Dico.SetValue("InventoryResearch" + i, item.id);
        }

        OBROFENSaveData.Dico.Pop();
    }
    //----------------------------------------------------------------------------------------------------------
    public void ReadSaveData(string key, int index)
    {
        // Loading appends to the current lists without clearing them.
        OBROFENSaveData.Dico.Push(key, index);

        int numItems = OBROFENSaveData.Dico.GetValue<int>("NumItems", 0);
        for (int i = 0; i < numItems; ++i)
        {
            InventoryItem item = new InventoryItem();
            item.ReadSaveData(item.Key, i);
            // Items go through AddEquipmentItem, so the list is re-sorted and OnInventoryItemAdded
            // fires once per loaded item.
            AddEquipmentItem( item );
        }
        
        int numBlueprints = OBROFENSaveData.Dico.GetValue<int>("NumBlueprints", 0);
        for (int i = 0; i < numBlueprints; ++i)
        {
            // The ID constructor marks the entry new, but ReadSaveData then overwrites both
            // fields.
            InventoryBlueprint item = new InventoryBlueprint(string.Empty);
            item.ReadSaveData(item.Key, i);
            // Blueprints and special powers are added directly, with no duplicate check and no
            // events.
            m_consumedBlueprints.Add(item);
        }

        int numSpecialMoves = OBROFENSaveData.Dico.GetValue<int>("NumSpecialMoves", 0);
        for (int i = 0; i < numSpecialMoves; ++i)
        {
            InventorySpecialMove item = new InventorySpecialMove(string.Empty);
            item.ReadSaveData(item.Key, i);
            m_specialPowers.Add(item);
        }

        int numResearch = OBROFENSaveData.Dico.GetValue<int>("NumResearch", 0);
        for (int i = 0; i < numResearch; ++i)
        {
            string researchId = OBROFENSaveData.Dico.GetValue<string>("InventoryResearch" + i, string.Empty);
            // Whatever QueryResearchItem returns is stored, and SetResearchItem's one-per-pair
            // rule isn't applied here.
            ResearchItem item = App.Instance.GameDB.QueryResearchItem(researchId);
            m_researchItems.Add(item);
        }

        OBROFENSaveData.Dico.Pop();
    }
    #endregion

    #region PRIVATE
    /// <summary>
    /// Kept sorted by descending level requirement by AddEquipmentItem.
    /// </summary>
    private List<InventoryItem> m_equipment = new List<InventoryItem>();
    private List<InventoryBlueprint> m_consumedBlueprints = new List<InventoryBlueprint>();
    /// <summary>
    /// Holds one entry per stat and class pair when filled through SetResearchItem.
    /// </summary>
    private List<ResearchItem> m_researchItems = new List<ResearchItem>();
    private List<InventorySpecialMove> m_specialPowers = new List<InventorySpecialMove>();
    //----------------------------------------------------------------------------------------------------------
    //--------------------------------- DB Query ---------------------------------
    //----------------------------------------------------------------------------------------------------------
    //pull item from db
    private GameItem QueryDB(string ID)
    {
        // Generic lookup returning the base GameItem; AddEquipmentItem(string) narrows it to
        // EquipmentItem.
        GameItem item = App.Instance.GameDB.QueryItem<GameItem>(ID);
        return item;
    }
    #endregion
}
