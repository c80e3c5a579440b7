/*
 * Works out equipment suggestions: which inventory items each character should equip, and which
 * items a weapon craft building should craft next. GetWeaponEquipSuggestions scores every usable
 * inventory item against each character's equipped primary and secondary. AssignOptimalSuggestions
 * then hands out the limited copies, tracked in an id-to-count table. GetWeaponCraftSuggestions
 * starts from GetBuildingCraftingSuggestions, which runs the equip pass first so it skips items a
 * character is already getting. It then removes suggestions already covered by queued or completed
 * crafts and puts craftable items ahead of uncraftable ones. Nothing is cached between calls:
 * every public query recomputes from the current characters, inventory and buildings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class EquipmentSuggestionsManager :  ScriptableObject
{
    /// <summary>
    /// Set the first time Instance is read and returned on every later read.
    /// </summary>
    private static EquipmentSuggestionsManager s_instance = null;

    private EquipmentSuggestionsManager() { }

    #region Properties
    public static EquipmentSuggestionsManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                // ScriptableObject instances are made through CreateInstance rather than a
                // constructor call, so this is the only place the singleton is built.
                s_instance = ScriptableObject.CreateInstance<EquipmentSuggestionsManager>();       
            }
            return s_instance;
        }
    }

    #endregion 

    #region Helper functions

    /// <summary>
    /// Pools the queued items and completed items of every WeaponCraftBuilding of the given type,
    /// so several buildings of one type count as one. Returns an empty list when the tree manager
    /// or its building graph is not available.
    /// </summary>
    private List<EquipmentItem> GetAllItemsCurrentlyBeingCrafted(Building.eBuildingType buildingType)
    {
        List<EquipmentItem> itemsCurrrentlyBeingCrafted = new List<EquipmentItem>();

        if(MonoSingleton<TreeManager>.Instance != null && MonoSingleton<TreeManager>.Instance.BuildingGraph != null)
        {
            List<WeaponCraftBuilding> etalliumForges = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetAllBuildings<WeaponCraftBuilding>();
            foreach (WeaponCraftBuilding craftBuilding in etalliumForges)
            {
                if (craftBuilding.Desc.Type == buildingType)
                {
                    foreach (CraftQueueItem item in craftBuilding.CraftQueue)
                    {
                        itemsCurrrentlyBeingCrafted.Add(item.item as EquipmentItem);
                    }

                    foreach (InventoryItem item in craftBuilding.CompletedItems)
                    {
                        itemsCurrrentlyBeingCrafted.Add(item.m_itemData);
                    }
                }
            }
        }

        return itemsCurrrentlyBeingCrafted;
    }

    /// <summary>
    /// For each character of the building's class, keeps the best craftable item per slot, starting
    /// from what is equipped. It emits a suggestion only when the winner differs from the equipped
    /// item.
    /// </summary>
    private List<EquipmentItem> GetBuildingCraftingSuggestions(WeaponCraftBuilding building)
    {
        List<EquipmentItem> buildingCraftSuggestions = new List<EquipmentItem>();
        ECharacterClass charClass = ECharacterClass.None;
        // The building type maps to one character class. A result of None means no class uses this
        // building, so no suggestions are made.
        charClass = MonoSingleton<App>.Instance.GameDB.GetCharacterClassCraftBuilding(building.Desc.Type).name;

        if (charClass == ECharacterClass.None)
        {
            return buildingCraftSuggestions;
        }

        List<Character> characters = MonoSingleton<App>.Instance.CharacterManager.ListCharactersOfClass(charClass,false);

        if (characters.Count == 0)
        {
            return buildingCraftSuggestions;
        }

        // The equip pass runs first so that items a character will already get from the inventory
        // are not suggested again as crafts.
        List<EquipmentItem> weaponSuggestions = Instance.GetWeaponEquipSuggestions();

        foreach (Character character in characters)
        {
            // These start as the equipped items and are replaced as better candidates turn up. The
            // final id is compared with the equipped id to decide whether anything changed.
            EquipmentItem currentPrimWeap = new EquipmentItem (character.CharacterData.GetPrimaryEquipment());
            EquipmentItem currentSecWeap = new EquipmentItem(character.CharacterData.GetSecondaryEquipment());

            // Every item returned by the equip pass has SuggestedCharacter set, so reading its ID
            // here does not meet a null.
            List<EquipmentItem> alreadySuggestedItems = weaponSuggestions.FindAll(x => x.SuggestedCharacter.ID == character.ID);

            // Inventory items already tagged for this character join the already-suggested list,
            // so crafting is not proposed for a slot they already fill.
            List<InventoryItem> alreadyCraftedItems = MonoSingleton<App>.Instance.PlayerInventory.EquipmentItems.Where(x => x.m_itemData.SuggestedCharacter != null && x.m_itemData.SuggestedCharacter.ID == character.ID).ToList();

            if (alreadyCraftedItems != null && alreadyCraftedItems.Count > 0)
            {
                foreach (InventoryItem item in alreadyCraftedItems)
                {
                    alreadySuggestedItems.Add(item.m_itemData);
                }
            }

            foreach (List<GameItem> items in building.CraftableItems.Values)
            {
                foreach (GameItem item in items)
                {
                    EquipmentItem itemToConsider = item as EquipmentItem;

                    bool alreadySuggested = false;

                    if (alreadySuggestedItems != null)
                    {
                        foreach (EquipmentItem suggestedItem in alreadySuggestedItems)
                        {
                            // A candidate is dropped when an item of the same type is already
                            // suggested and GetScoreDifference for the candidate against it is not
                            // positive. Only candidates that improve on the existing suggestion go
                            // on.
                            if (suggestedItem.type == itemToConsider.type && EquipmentItem.GetScoreDifference(character, itemToConsider, suggestedItem) <=0)
                            {
                                alreadySuggested = true;
                            }
                        }
                    }

                    if (alreadySuggested)
                    {
                        continue;
                    }

                    // Items above the character's level are never suggested, even if they would
                    // score higher.
                    if (itemToConsider.levelRequirement > character.CharacterData.Level)
                    {
                        continue;
                    }

                    // Type is checked against the primary slot first, so an item whose type
                    // matches both slots only competes for the primary.
                    if (itemToConsider.type == currentPrimWeap.type)
                    {
                        // Each replacement raises the bar for later items. After scanning every
                        // tier in CraftableItems, the survivor is the best item by IsScoreBetter.
                        if (EquipmentItem.IsScoreBetter(character, currentPrimWeap, itemToConsider))
                        {
                            currentPrimWeap = new EquipmentItem(itemToConsider);
                        }
                    }
                    else if (itemToConsider.type == currentSecWeap.type)
                    {
                        if (EquipmentItem.IsScoreBetter(character, currentSecWeap, itemToConsider))
                        {
                            currentSecWeap = new EquipmentItem(itemToConsider);
                        }
                    }
                }
            }

            // A primary suggestion is made only when the winner's category is Standard or the enum
            // default, and its id differs from the equipped primary.
            if (currentPrimWeap.equipmentItemCategory != EEquipmentItemCategory.Standard && currentPrimWeap.equipmentItemCategory != default(EEquipmentItemCategory))
            {

            }
            else if (currentPrimWeap.id != character.CharacterData.GetPrimaryEquipment().id)
            {
                // Tagging with the character lets GetWeaponCraftSuggestions match these
                // suggestions against in-progress crafts tied to the same character.
                currentPrimWeap.SuggestedCharacter = character;
                buildingCraftSuggestions.Add(currentPrimWeap);
            }


            // The secondary slot uses a different filter: only Master and Enchanted winners are
            // withheld, and any other category is suggested when its id differs from the equipped
            // secondary.
            if (currentSecWeap.equipmentItemCategory == EEquipmentItemCategory.Master || currentSecWeap.equipmentItemCategory == EEquipmentItemCategory.Enchanted)
            {
            }
            else if (currentSecWeap.id != character.CharacterData.GetSecondaryEquipment().id)
            {
                currentSecWeap.SuggestedCharacter = character;
                buildingCraftSuggestions.Add(currentSecWeap);
            }            
        }
        return buildingCraftSuggestions;
    }

    /// <summary>
    /// Sorts by score difference, lowest first: a lower difference means a larger gain, so the
    /// largest gain comes first.
    /// </summary>
    private int sortByBenefitDescending(Pair<float, Character> a, Pair<float, Character> b)
    {
        if (a.Key == b.Key)
        {
            return 0;
        }
        else if (a.Key < b.Key)
        {
            return -1;
        }
        else
        {
            return 1;
        }
    }

    /// <summary>
    /// Among items whose stock in itemsCountDB is above zero, picks the item with the smallest
    /// recorded score difference for c. Returns null if none qualifies.
    /// </summary>
    private EquipmentItem GetMostBeneficialItem(Character c, Dictionary<EquipmentItem, List<Pair<float, Character>>> equipmentToCharactersIndex, Dictionary<string, int> itemsCountDB)
    {
        EquipmentItem topSuggestion = null;
        float topScoreDiff = float.MaxValue;

        foreach (EquipmentItem item in equipmentToCharactersIndex.Keys)
        {
            if (itemsCountDB[item.id] > 0)
            {
                foreach (Pair<float, Character> suggestionPair in equipmentToCharactersIndex[item])
                {
                    // When a pair's difference equals the current best, GetWeaponScore for c
                    // breaks the tie and the higher score wins.
                    if (suggestionPair.Key == topScoreDiff)
                    {
                        float diff1 = EquipmentItem.GetWeaponScore(c, item);
                        float diff2 = EquipmentItem.GetWeaponScore(c,topSuggestion);

                        if (diff1 > diff2)
                        {
                            topSuggestion = item;
                            topScoreDiff = suggestionPair.Key;
                        }
                    }
                    else if (suggestionPair.Value == c && suggestionPair.Key <= topScoreDiff)
                    {
                        topSuggestion = item;
                        topScoreDiff = suggestionPair.Key;
                    }
                }
            }
        }
        return topSuggestion;
    }

    /// <summary>
    /// Retargets queued and completed items of this building's type, and of the given item type,
    /// from the old character to the new one. A null old character leaves everything unchanged.
    /// </summary>
    public void OnItemSuggestedCharacterChanged(EItemType itemType, Character oldTiedCharacter,Character newTiedCharacter, Building building)
    {
        List<EquipmentItem> inCraftingItems = GetAllItemsCurrentlyBeingCrafted(building.Desc.Type);

        foreach (EquipmentItem item in inCraftingItems)
        {
            if (item.SuggestedCharacter != null && oldTiedCharacter != null && item.SuggestedCharacter.ID == oldTiedCharacter.ID && item.type == itemType)
            {
                item.SuggestedCharacter = newTiedCharacter;
            }
        }
    }

    /// <summary>
    /// Counts the full suggestion list, including uncraftable entries, so it costs a complete equip
    /// pass and craft pass on each call.
    /// </summary>
    public int WeaponCraftSuggestionsAvailable(WeaponCraftBuilding building)
    {
        List<EquipmentItem> suggestions = GetWeaponCraftSuggestions(building);
        if (suggestions != null && suggestions.Count > 0)
        {           
            return suggestions.Count;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Returns 0 while the trading post is locked or not operational. Otherwise it sums item
    /// counts, so one suggestion needing 3 items adds 3.
    /// </summary>
    public int TradingPostCraftSuggestionsAvailable(WeaponCraftBuilding building)
    {
        if(!MonoSingleton<TreeManager>.Instance.BuildingGraph.TradingPost.IsOperational() ||
            !MonoSingleton<TreeManager>.Instance.BuildingGraph.TradingPost.IsUnlocked)
        {
            return 0;
        }

        List<TradingPostCraftingSuggestion> suggestions = GetTradingPostCraftSugestions(building);
        if(suggestions != null && suggestions.Count > 0)
        {
            int num = 0;
            foreach(TradingPostCraftingSuggestion suggestion in suggestions)
            {
                num += suggestion.itemCount;
            }
            return num;
        }
        else
        {
            return 0;
        }
    }


    /// <summary>
    /// Covers heroes in the tree plus trained villagers, skipping captured ones. The result is a
    /// set of tagged item copies, so each is listed once.
    /// </summary>
    public List<EquipmentItem> GetWeaponEquipSuggestions()
    {
        HashSet<EquipmentItem> suggestedItems = new HashSet<EquipmentItem>();

        List<Character> characters = MonoSingleton<App>.Instance.CharacterManager.ListHeroesInTree();
        characters.AddRange(MonoSingleton<App>.Instance.CharacterManager.ListTrainedVillagers());
        List<EquipmentItem> weaponsInCurrentInventory = MonoSingleton<App>.Instance.PlayerInventory.EquipmentItems.Select(x => x.m_itemData).ToList();

        // Copies are counted by id, so two inventory swords with id "sword" give count 2. The
        // assignment step decrements this count as it hands copies out.
        Dictionary<string, int> itemsCountsDB = new Dictionary<string, int>();
        foreach(EquipmentItem item in weaponsInCurrentInventory)
        {
            if (itemsCountsDB.ContainsKey(item.id))
            {
                itemsCountsDB[item.id] += 1;
            }
            else
            {
                itemsCountsDB.Add(item.id, 1);
            }
        }

        Dictionary<EquipmentItem, List<Pair<float, Character>>> primItemsToCharactersMap = new Dictionary<EquipmentItem, List<Pair<float, Character>>>();
        Dictionary<EquipmentItem, List<Pair<float, Character>>> secItemsToCharactersMap = new Dictionary<EquipmentItem, List<Pair<float, Character>>>();

        foreach (Character hero in characters)
        {
            if (hero.IsCaptured)
            {
                continue;
            }

            float weaponScoreDiff = 0; 
            // Holds the item ids already evaluated for this hero, so several copies of one item
            // are scored only once per hero.
            List<string> equippedItemIDs = new List<string>();

            foreach (EquipmentItem weapon in weaponsInCurrentInventory)
            {
                if (equippedItemIDs.Contains(weapon.id) || !hero.CanUse(weapon,false))
                {
                    continue;
                }

                equippedItemIDs.Add(weapon.id);
                // Both slots reset to the equipped items for every inventory item. Each candidate
                // is therefore judged against the equipped item alone, and a pair is recorded for
                // every usable item that beats it.
                EquipmentItem optimalPrimaryWeapon = new EquipmentItem (hero.CharacterData.GetPrimaryEquipment());
                EquipmentItem optimalSecondaryWeapon = new EquipmentItem (hero.CharacterData.GetSecondaryEquipment());

                if (weapon.levelRequirement <= hero.CharacterData.Level)
                {
                    if (weapon.type == optimalPrimaryWeapon.type)
                    {
                        if (EquipmentItem.GetMainStat(weapon) == StatType.Damage
                        ||  EquipmentItem.GetMainStat(weapon) == StatType.None)
                        {
                            // Equips the current primary, reads DPS, equips the candidate and
                            // reads DPS again. It then re-equips what the first Equip returned, so
                            // the hero ends as it started. The difference is old minus new: 120
                            // old and 150 new gives -30, and a negative result means the candidate
                            // is better.
                            EquipmentItem primEquippedItem = hero.Equip(optimalPrimaryWeapon);
                            float oldDPS = hero.CharacterData.GetStat(StatType.DPS);
                            hero.Equip(weapon);
                            float newDPS = hero.CharacterData.GetStat(StatType.DPS);
                            hero.Equip(primEquippedItem);
                            weaponScoreDiff = oldDPS - newDPS;
                        }
                        else
                        {
                            // Items whose main stat is neither Damage nor None are compared on
                            // that stat instead of DPS. The same rule applies: a negative
                            // difference favours the candidate.
                            weaponScoreDiff = EquipmentItem.GetMainStatDifference(optimalPrimaryWeapon, weapon);
                        }

                        if (weaponScoreDiff < 0)
                        {
                            optimalPrimaryWeapon = weapon;
                        }
                    }

                    else if (weapon.type == optimalSecondaryWeapon.type)
                    {

                        if (EquipmentItem.GetMainStat(weapon) == StatType.Damage
                    ||  EquipmentItem.GetMainStat(weapon) == StatType.None)
                        {
                            // Same equip, measure and restore sequence as the primary slot. The
                            // restore must come before the next candidate is measured, or the next
                            // baseline would include this candidate.
                            EquipmentItem secEquippedItem = hero.Equip(optimalSecondaryWeapon);
                            float oldDPS = hero.CharacterData.GetStat(StatType.DPS);
                            hero.Equip(weapon);
                            float newDPS = hero.CharacterData.GetStat(StatType.DPS);
                            hero.Equip(secEquippedItem);
                            weaponScoreDiff = oldDPS - newDPS;
                        }
                        else
                        {
                            weaponScoreDiff = EquipmentItem.GetMainStatDifference(optimalSecondaryWeapon, weapon);
                        }

                        if (weaponScoreDiff < 0)
                        {
                            optimalSecondaryWeapon = weapon;
                        }
                    }
                }

                // A changed id means the candidate beat the equipped primary, so the hero and
                // score difference are recorded under that item.
                if (optimalPrimaryWeapon.id != hero.CharacterData.GetPrimaryEquipment().id)
                {
                    if (primItemsToCharactersMap.ContainsKey(optimalPrimaryWeapon))
                    {
                        primItemsToCharactersMap[optimalPrimaryWeapon].Add(new Pair<float, Character>(weaponScoreDiff, hero));
                    }
                    else
                    {
                        List<Pair<float, Character>> charactersList = new List<Pair<float, Character>>();
                        charactersList.Add(new Pair<float, Character>(weaponScoreDiff, hero));
                        primItemsToCharactersMap.Add(optimalPrimaryWeapon, charactersList);
                    }
                }

                if (optimalSecondaryWeapon.id != hero.CharacterData.GetSecondaryEquipment().id)
                {
                    if (secItemsToCharactersMap.ContainsKey(optimalSecondaryWeapon))
                    {
                        secItemsToCharactersMap[optimalSecondaryWeapon].Add(new Pair<float, Character>(weaponScoreDiff, hero));
                    }
                    else
                    {
                        List<Pair<float, Character>> charactersList = new List<Pair<float, Character>>();
                        charactersList.Add(new Pair<float, Character>(weaponScoreDiff, hero));
                        secItemsToCharactersMap.Add(optimalSecondaryWeapon, charactersList);
                    }
                }
            }
        }

        // Primary suggestions are assigned first and share itemsCountsDB with the secondary pass.
        // Copies taken for a primary are not available for a secondary.
        AssignOptimalSuggestions(ref suggestedItems, ref primItemsToCharactersMap, ref itemsCountsDB);
        AssignOptimalSuggestions(ref suggestedItems, ref secItemsToCharactersMap, ref itemsCountsDB);

        return suggestedItems.ToList();
    }

    /// <summary>
    /// Ascending by score difference. Because negative means gain, -30 sorts before -5, so each
    /// character's list starts with its largest gain.
    /// </summary>
    private int SortItemsScores(Pair<EquipmentItem, float> a, Pair<EquipmentItem, float> b)
    {
        if (a.Value > b.Value)
        {
            return 1;
        }
        else if (b.Value > a.Value)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Ascending by score difference, so each item's list starts with the character who gains most
    /// from it.
    /// </summary>
    private int SortCharacterScores(Pair<float, Character> a, Pair<float, Character> b)
    {

        if (a.Key > b.Key)
        {
            return 1;
        }
        else if (b.Key > a.Key)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Inverts the item index into per-character item lists and sorts both views by score
    /// difference. It then walks each character's items from best to worst. A character gets the
    /// first in-stock item for which it comes out as the chosen candidate. Each character gets at
    /// most one item per call, since it is removed from the index once served. The ref index is
    /// replaced, so the caller's map is updated too.
    /// </summary>
    private void AssignOptimalSuggestions(ref HashSet<EquipmentItem> suggestedItems, ref Dictionary<EquipmentItem, List<Pair<float, Character>>> equipmentToCharactersIndex, ref Dictionary<string, int> itemsCountDB)
    {
        Dictionary<Character, List<Pair<EquipmentItem, float>>> characterToItemScores = new Dictionary<Character, List<Pair<EquipmentItem, float>>>();
        foreach (EquipmentItem item in equipmentToCharactersIndex.Keys)
        {
            List<Pair<float, Character>> listOfCharacterScorePair = equipmentToCharactersIndex[item];

            foreach (Pair<float, Character> characterScorePair in listOfCharacterScorePair)
            {
                if (characterToItemScores.ContainsKey(characterScorePair.Value))
                {
                    characterToItemScores[characterScorePair.Value].Add(new Pair<EquipmentItem, float>(item, characterScorePair.Key));
                }
                else
                {
                    List<Pair<EquipmentItem, float>> characterItemScorePairs = new List<Pair<EquipmentItem, float>>();
                    characterItemScorePairs.Add(new Pair<EquipmentItem, float>(item, characterScorePair.Key));
                    characterToItemScores.Add(characterScorePair.Value, characterItemScorePairs);
                }
            }
        }

        foreach (EquipmentItem item in equipmentToCharactersIndex.Keys)
        {
            List<Pair<float, Character>> suggestionsList = equipmentToCharactersIndex[item];
            suggestionsList.Sort(SortCharacterScores);
        }


        foreach (Character c in characterToItemScores.Keys)
        {
            List<Pair<EquipmentItem, float>> itemScorePairs = characterToItemScores[c];
            itemScorePairs.Sort(SortItemsScores);
        }

        Dictionary<EquipmentItem, Pair<float, Character>> suggestions = new Dictionary<EquipmentItem, Pair<float, Character>>();

        foreach (Character c in characterToItemScores.Keys)
        {
            List<Pair<EquipmentItem, float>> itemScorePairs = characterToItemScores[c];
            foreach (Pair<EquipmentItem, float> itemScore in itemScorePairs)
            {
                if (itemsCountDB[itemScore.Key.id] > 0)
                {
                    // An item already reserved in suggestions for a different character is passed
                    // over, and this character tries its next item.
                    if (suggestions.Keys.Contains(itemScore.Key) && suggestions[itemScore.Key].Value.ID != c.ID)
                        continue;

                    List<Pair<float, Character>> suggestionsForItem = equipmentToCharactersIndex[itemScore.Key];

                    int index = 0;
                    Character suggestedCharacter = null;
                    bool found;
                    // Walks the item's candidates in score order, skipping any already reserved by
                    // someone other than c. It moves past ties: with [(-30,A),(-30,B),(-10,C)] and
                    // c=B, A is passed because the next key equals -30, and B is chosen because
                    // -10 is greater.
                    do
                    {
                        Pair<float, Character> characterScoreSuggestion = suggestionsForItem[index];
                        suggestedCharacter = characterScoreSuggestion.Value;
                        index++;

                        found = true;
                        foreach (Pair<float, Character> cs in suggestions.Values)
                        {
                            if (suggestedCharacter.ID == cs.Value.ID && suggestedCharacter.ID != c.ID)
                            {
                                found = false;
                                break;
                            }
                        }

                        if (found && index < suggestionsForItem.Count)
                        {
                            found = suggestionsForItem[index].Key > characterScoreSuggestion.Key;
                        }

                    } while (index < suggestionsForItem.Count && !found);

                    // When c is the chosen candidate: its pair is removed, one copy is taken from
                    // stock, and a tagged copy is added to the result. The index is rebuilt
                    // without any of c's pairs so c cannot win a second item in this slot.
                    if (suggestedCharacter.ID == c.ID)
                    {
                        suggestionsForItem.RemoveAt(index - 1);
                        itemsCountDB[itemScore.Key.id]--;

                        EquipmentItem ei = new EquipmentItem(itemScore.Key);
                        ei.SuggestedCharacter = c;
                        suggestedItems.Add(ei);

                        Dictionary<EquipmentItem, List<Pair<float, Character>>> newDict = new Dictionary<EquipmentItem, List<Pair<float, Character>>>();

                        foreach (EquipmentItem item in equipmentToCharactersIndex.Keys)
                        {
                            // Filtering with Where keeps each list in its sorted order, so later
                            // candidate walks still see the best scores first.
                            newDict.Add(item, equipmentToCharactersIndex[item].Where(x => x.Value.ID != c.ID).ToList());
                        }
                        equipmentToCharactersIndex = newDict;
                        break;
                    }
                    else
                    {
                        Pair<EquipmentItem, float> bestItem = null;

                        // This is the other character's top item, since those lists were sorted
                        // earlier. The item is reserved for them only when that top item is this
                        // one.
                        bestItem = characterToItemScores[suggestedCharacter][0];

                        if (bestItem.Key.id == itemScore.Key.id)
                        {
                            if (suggestions.ContainsKey(itemScore.Key))
                            {
                                // An existing reservation for the same character is replaced only
                                // when the new difference is lower.
                                if (suggestions[itemScore.Key].Value.ID == suggestedCharacter.ID && suggestions[itemScore.Key].Key > bestItem.Value)
                                {
                                    suggestions.Remove(itemScore.Key);
                                    suggestions.Add(bestItem.Key, new Pair<float, Character>(bestItem.Value, suggestedCharacter));
                                }
                            }
                            else
                            {
                                suggestions.Add(itemScore.Key, new Pair<float, Character>(bestItem.Value, suggestedCharacter));
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Negative when c1 has the lower level, so sorting with this comparer puts low-level
    /// characters first.
    /// </summary>
    private int SortCharacterByLevelAscending(Character c1, Character c2)
    {
        return c1.CharacterData.Level - c2.CharacterData.Level;
    }


    public List<EquipmentItem> GetWeaponCraftSuggestions(WeaponCraftBuilding building)
    {
        // An empty candidate list returns at once, so no in-progress crafts are read.
        List<EquipmentItem> buildingCraftSuggestions = GetBuildingCraftingSuggestions(building);


        if (buildingCraftSuggestions.Count == 0)
        {
            return buildingCraftSuggestions;
        }

        List<EquipmentItem> itemsCurrrentlyBeingCrafted = GetAllItemsCurrentlyBeingCrafted(building.Desc.Type);

        List<EquipmentItem> unCraftableItems = new List<EquipmentItem>();

        foreach (EquipmentItem inCrafting in itemsCurrrentlyBeingCrafted)
        {
            // An in-progress item whose tied character already has it equipped loses its tie, so
            // the untied pass below handles it instead.
            if( inCrafting.SuggestedCharacter != null && inCrafting.SuggestedCharacter.IsAlreadyEquipping(inCrafting) )
            {
                inCrafting.SuggestedCharacter = null;
            }
            
            if (inCrafting.SuggestedCharacter != null)
            {
                // A tied in-progress item removes every suggestion with the same id for the same
                // character.
                List<EquipmentItem> toRemove = buildingCraftSuggestions.FindAll(x => x.id == inCrafting.id && x.SuggestedCharacter == inCrafting.SuggestedCharacter);
                foreach (EquipmentItem item in toRemove)
                {
                    buildingCraftSuggestions.Remove(item);
                }
            }
        }

        // Each untied in-progress copy removes one suggestion of the same id, so two untied copies
        // remove two suggestions.
        foreach (EquipmentItem inCrafting in itemsCurrrentlyBeingCrafted)
        {
            if (inCrafting.SuggestedCharacter == null)
            {
                List<EquipmentItem> itemsSuggested = buildingCraftSuggestions.FindAll(x => x.id == inCrafting.id);

                EquipmentItem toRemove = null;

                foreach (EquipmentItem item in itemsSuggested)
                {
                    if (toRemove == null)
                    {
                        toRemove = item;
                    }
                    else
                    {
                        // Removes the suggestion whose character gains most DPS from the item.
                        // Example: A gains 10 and B gains 15, so B's suggestion is removed. Ties
                        // go to the higher level, then to the one with equal or higher XP, so a
                        // later equal entry replaces an earlier one.
                        float toRemoveCharStgainWithItem = EquipmentItem.GetStatGain(toRemove.SuggestedCharacter, toRemove, StatType.DPS);
                        float inSuggestionCharStgainWithItem = EquipmentItem.GetStatGain(item.SuggestedCharacter, item, StatType.DPS);

                        if (toRemoveCharStgainWithItem < inSuggestionCharStgainWithItem)
                        {
                            toRemove = item;
                        }
                        else if (toRemoveCharStgainWithItem == inSuggestionCharStgainWithItem)
                        {
                            float classDiff = toRemove.SuggestedCharacter.CharacterData.Level - item.SuggestedCharacter.CharacterData.Level;
                            if (classDiff < 0)
                            {
                                toRemove = item;
                            }
                            else if (classDiff == 0)
                            {
                                float xpDiff = toRemove.SuggestedCharacter.CharacterData.XP - item.SuggestedCharacter.CharacterData.XP;
                                if (xpDiff <= 0)
                                {
                                    toRemove = item;
                                }
                            }
                        }
                    }
                }

                if (toRemove != null)
                {
                    buildingCraftSuggestions.Remove(toRemove);
                }
            }
        }

        // Splitting by IsItemCraftable and appending the uncraftable part after sorting puts
        // craftable suggestions first. Each part is ordered by EquipmentItem's default comparison.
        unCraftableItems = buildingCraftSuggestions.FindAll(x => !building.IsItemCraftable(x));

        buildingCraftSuggestions = buildingCraftSuggestions.FindAll(x => building.IsItemCraftable(x));

        buildingCraftSuggestions.Sort();
        unCraftableItems.Sort();

        buildingCraftSuggestions.AddRange(unCraftableItems);

        return buildingCraftSuggestions;
    }

    public List<TradingPostCraftingSuggestion> GetTradingPostCraftSugestions(WeaponCraftBuilding building)
    {
        List<TradingPostCraftingSuggestion> suggestions = new List<TradingPostCraftingSuggestion>();

        return suggestions;
    }
    #endregion
}
