/*
 * Decides whether to show a special IAP offer, builds the list of items it contains, and grants
 * the contents once a purchase command reports success. AvailableOffer walks the offers from
 * GameDB and returns the first that has not been offered or bought and passes the spender,
 * builder, quest, amber and hero-level checks. GetOfferItems then fills one slot per offer item,
 * picking gear for a different hero for each slot without a fixed item. Init must run for
 * RewardPurchase to receive CmdSpecialOfferPurchase commands, and Remove detaches it. Offered and
 * purchased package IDs persist through save data, while the one-offer gate resets on OnEnterTree.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpecialOfferManager : ISavable
{
    #region PUBLIC
    //---------------------------------------------------------------
    public bool HasPurchased
    {
        get
        {
            // True once any package id is recorded as purchased, through SetPackageOffered or
            // loaded save data.
            return m_purchasedPackage.Count > 0;
        }
    }

    //---------------------------------------------------------------
    public void Init()
    {
        // Registers RewardPurchase for purchase commands; without this call, successful purchases
        // grant nothing through this class.
        App.Instance.CommandManager.AddCommandListener(CmdSpecialOfferPurchase.COMMAND_TYPE, RewardPurchase);
    }
    //---------------------------------------------------------------
    public void Remove()
    {
        // When App.Instance is gone, nothing is unregistered.
        if (App.Instance != null)
        {
            App.Instance.CommandManager.RemoveCommandListener(CmdSpecialOfferPurchase.COMMAND_TYPE, RewardPurchase);
        }
    }
    //---------------------------------------------------------------
    public void OnEnterTree()
    {
        // Re-arms AvailableOffer, which returns at most one offer between calls to this.
        m_shownOffer = false;
    }
    //---------------------------------------------------------------
    public void SetPackageOffered(string id, bool purchased)
    {
        // Unpurchased ids go to the offered list and purchased ids to the purchased list, each
        // without duplicates; an id offered first and bought later ends up in both.
        if (purchased == false)
        {
            if (!m_offeredPackages.Contains(id))
            {
                m_offeredPackages.Add(id);
            }
        }
        else
        {
            if (!m_purchasedPackage.Contains(id))
            {
                m_purchasedPackage.Add(id);
            }
        }
    }

    //---------------------------------------------------------------
    public bool AvailableOffer(bool hasPurchasedIAP, out string offerID, out List<EquipmentItem> pickedItems)
    {
        offerID = string.Empty;
        pickedItems = null;

        // Only one offer is returned until OnEnterTree resets the flag.
        if(m_shownOffer)
        {
            return false;
        }

        // Offers are checked in GameDB order, and the first one that passes wins.
        List<IAPSpecialPackageData> listData = new List<IAPSpecialPackageData>(App.Instance.GameDB.GetSpecialOffers());
        for (int i = 0; i < listData.Count; ++i)
        {
            // Skips offers already shown or bought; AvailableOffer doesn't add to
            // m_offeredPackages itself, only SetPackageOffered does.
            if(m_offeredPackages.Contains(listData[i].id) == true || m_purchasedPackage.Contains(listData[i].id) == true)
            {
                continue;
            }
            if (AvailableToUser(hasPurchasedIAP, listData[i].MinDaysSincePurchase, listData[i].MinQuestSincePurchase, listData[i].ValidSpenders))
            {
                if (AwardsAvailable(listData[i]))
                {
                    // Starts from swapped extremes so the loop finds the heroes' level span; with
                    // no heroes min stays 100 and max 0. E.g. heroes at 4 and 9 give min 4, max 9.
                    int maxHeroLevel = 0, minHeroLevel = 100;
                    List<Character> potentialHeroes = App.Instance.CharacterManager.ListHeroesInTree(true);
                    for(int j = 0; j < potentialHeroes.Count; ++j)
                    {
                        maxHeroLevel = Mathf.Max(potentialHeroes[j].CharacterData.Level, maxHeroLevel);
                        minHeroLevel = Mathf.Min(potentialHeroes[j].CharacterData.Level, minHeroLevel);
                    }

                    // The current quest mission ID must be above OfferStartQuest and at most
                    // OfferEndQuest, e.g. start 5 and end 8 allows 6, 7 and 8.
                    if (App.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID > listData[i].OfferStartQuest &&
                        App.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID <= listData[i].OfferEndQuest)
                    {
                        // A MaxAmber of 0 means no amber cap.
                        if(listData[i].MaxAmber == 0 || App.Instance.LRPlayer.Currencies.Amber <= listData[i].MaxAmber)
                        {
                            // Every hero must fit the offer's range: the lowest at or above
                            // MinHeroLevel and the highest at or below MaxHeroLevel.
                            if (minHeroLevel >= listData[i].MinHeroLevel &&  maxHeroLevel <= listData[i].MaxHeroLevel)
                            {
                                offerID = listData[i].id;
                                pickedItems = GetOfferItems(listData[i]);
                                m_shownOffer = true;
                                return true;
                            }
                        }
                    }
                }
            }
        }

        return false;
    }
    //---------------------------------------------------------------
    public List<EquipmentItem> GetOfferItems(IAPSpecialPackageData offer)
    {
        // we want to give hero's items that are above their level. 
        // Also make sure they don't already own it
        List<Character> potentialHeroes = App.Instance.CharacterManager.ListHeroesInTree(true);        
        // Shuffling first randomizes which hero comes first among those the comparer treats as
        // equal.
        potentialHeroes.Shuffle<Character>();
        // Heroes without enchanted or legendary gear sort first, so PickItem tries them before
        // better-equipped heroes.
        potentialHeroes.Sort(SortByEquipment);

        List<EquipmentItem> itemList = new List<EquipmentItem>();        
        // The result has one slot per offer item in the same order, so slot i lines up with item
        // i; slots that aren't gear hold null.
        for (int i = 0; i < offer.NumItems; ++i)
        {
            if (offer.ItemType(i) == SpecialOfferItemType.Enchanted || offer.ItemType(i) == SpecialOfferItemType.Legendary)
            {
                // A fixed ItemID in the offer is used instead of picking.
                if(string.IsNullOrEmpty(offer.ItemID(i)) == false)
                {
                    itemList.Add(App.Instance.GameDB.QueryItem<EquipmentItem>(offer.ItemID(i)));
                }
                else
                {
                    EEquipmentItemCategory category = (offer.ItemType(i) == SpecialOfferItemType.Enchanted) ? EEquipmentItemCategory.Enchanted : EEquipmentItemCategory.Legendary;
                    // Each PickItem call removes its hero from potentialHeroes, so items go to
                    // different heroes.
                    itemList.Add(PickItem(category, potentialHeroes));
                }
            }
            else
            {
                itemList.Add(null);
            }
        }

        return itemList;
    }
    #endregion

    #region PRIVATE
    //---------------------------------------------------------------
    private EquipmentItem PickItem(EEquipmentItemCategory itemCategory, List<Character> heros)
    {
        // Three passes over the heroes widen the search and stop at the first item found; e.g. a
        // level 10 hero is matched on levels 9 to 10 unowned, then 9 to 10 owned or not, then 11
        // to 100.
        List<EquipmentItem> itemList = App.Instance.GameDB.QueryEquipmentItemsOfCategory(itemCategory);

        EquipmentItem itemPicked = null;
        Character heroPicked = null;

        // find an item for heroes level - 1
        for (int i = 0; i < heros.Count; i++)
        {
            heroPicked = heros[i];
            // First pass: only items the player doesn't already own.
            itemPicked = FilterItem(heroPicked, heroPicked.CharacterData.Level - 1, heroPicked.CharacterData.Level, true, itemList);

            if (itemPicked != null)
            {
                break;
            }
        }

        // find any item 
        if (itemPicked == null)
        {
            for (int i = 0; i < heros.Count; i++)
            {
                heroPicked = heros[i];
                // Second pass: same range, owned items allowed.
                itemPicked = FilterItem(heroPicked, heroPicked.CharacterData.Level - 1, heroPicked.CharacterData.Level, false, itemList);

                if (itemPicked != null)
                {
                    break;
                }
            }
        }

        // find any item above that level
        if (itemPicked == null)
        {
            for (int i = 0; i < heros.Count; i++)
            {
                heroPicked = heros[i];
                // Third pass: anything above the hero's level up to 100.
                itemPicked = FilterItem(heroPicked, heroPicked.CharacterData.Level + 1, 100, false, itemList);

                if (itemPicked != null)
                {
                    break;
                }
            }
        }

        // The hero of the last attempt is removed even if no item was found, so later slots move
        // on to other heroes.
        heros.Remove(heroPicked);

        return itemPicked;
    }
    //---------------------------------------------------------------
    private EquipmentItem FilterItem(Character hero, int minLevel, int maxLevel, bool excludeOwned, List<EquipmentItem> source)
    {
        // Items qualify only when their type matches the hero's primary or secondary equipment
        // type.
        EItemType primaryType = hero.CharacterData.GetPrimaryEquipment().type;
        EItemType secondaryType = hero.CharacterData.GetSecondaryEquipment().type;

        for (int j = 0; j < source.Count; ++j)
        {
            if (source[j].type == primaryType || source[j].type == secondaryType)
            {
                if (source[j].levelRequirement >= minLevel && source[j].levelRequirement <= maxLevel)
                {
                    if (excludeOwned == false || OwnsEquipment(source[j]) == false)
                    {
                        // Returns the first match in source order, not the best one.
                        return source[j];
                    }
                }
            }
        }

        return null;
    }
    //---------------------------------------------------------------
    private bool OwnsEquipment(EquipmentItem item)
    {
        // Owned means held in the player inventory by id or equipped by any hero from ListRaiders.
        if (App.Instance.PlayerInventory.GetItem(item.id) != null)
        {
            return true;
        }

        List<Character> heroes = App.Instance.CharacterManager.ListRaiders( false );
        for (int i = 0; i < heroes.Count; ++i)
        {
            if (heroes[i].CharacterData.GetPrimaryEquipment() == item || heroes[i].CharacterData.GetSecondaryEquipment() == item)
            {
                return true;
            }
        }

        return false;
    }
    //---------------------------------------------------------------
    private int SortByEquipment( Character a, Character b )
    {
        bool aLeg = (a.CharacterData.GetPrimaryEquipment().equipmentItemCategory == EEquipmentItemCategory.Legendary ||
            a.CharacterData.GetSecondaryEquipment().equipmentItemCategory == EEquipmentItemCategory.Legendary);

        bool bLeg = (b.CharacterData.GetPrimaryEquipment().equipmentItemCategory == EEquipmentItemCategory.Legendary ||
            b.CharacterData.GetSecondaryEquipment().equipmentItemCategory == EEquipmentItemCategory.Legendary );

        bool aEnch = (a.CharacterData.GetPrimaryEquipment().equipmentItemCategory == EEquipmentItemCategory.Enchanted ||
            a.CharacterData.GetSecondaryEquipment().equipmentItemCategory == EEquipmentItemCategory.Enchanted);
        
        bool bEnch = (b.CharacterData.GetPrimaryEquipment().equipmentItemCategory == EEquipmentItemCategory.Enchanted ||
            b.CharacterData.GetSecondaryEquipment().equipmentItemCategory == EEquipmentItemCategory.Enchanted );

        // Returns -1 whenever a has no enchanted or legendary gear, checked before b, so such
        // heroes come first.
        if (aEnch == false && aLeg == false)
        {
            return -1;
        }
        if (bEnch == false && bLeg == false)
        {
            return 1;
        }
        // Among the rest, heroes without legendary gear precede those with it, e.g. enchanted-only
        // before legendary.
        if (aLeg == false && bLeg)
        {
            return -1;
        }
        if (bLeg == false && aLeg)
        {
            return 1;
        }

        // Both legendary, or both enchanted-only: left in the order the shuffle gave.
        return 0;
    }
    //---------------------------------------------------------------
    private bool AvailableToUser(bool hasPurchasedIAP, int minDaysSincePurchase, int minQuestSincePurchase, List<SpenderType> spenderType)
    {
        // isSpender means days since the last IAP reach minDaysSincePurchase; hasSpent means
        // quests since the last IAP reach minQuestSincePurchase.
        bool isSpender = App.Instance.LRPlayer.Currencies.DaysSinceLastIAP >= minDaysSincePurchase;
        bool hasSpent = App.Instance.LRPlayer.Currencies.QuestsSinceLastIAP >= minQuestSincePurchase;

        // Any one listed type that matches makes the offer available; an empty list never does.
        for (int i = 0; i < spenderType.Count; ++i)
        {
            if (spenderType[i] == SpenderType.None)
            {
                // None needs no IAP and no special package bought.
                if (hasPurchasedIAP == false && m_purchasedPackage.Count == 0)
                {
                    return true;
                }
            }
            else if (spenderType[i] == SpenderType.BargainHunter)
            {
                // BargainHunter needs no IAP but both thresholds met.
                if (hasPurchasedIAP == false && isSpender && hasSpent)
                {
                    return true;
                }
            }
            else if (spenderType[i] == SpenderType.Spender)
            {
                // Spender needs both thresholds, whatever was bought before.
                if (isSpender && hasSpent)
                {
                    return true;
                }
            }
        }

        return false;
    }
    //---------------------------------------------------------------
    private bool AwardsAvailable(IAPSpecialPackageData offer)
    {
        for(int i = 0; i < offer.NumItems; ++i)
        {
            if (offer.ItemType(i) == SpecialOfferItemType.Builder)
            {
                Building builder = TreeManager.Instance.BuildingGraph.BuildersYard;               
                // A builder slot requires the yard's UpgradeLevel to be one below the slot's
                // quantity, e.g. quantity 3 requires level 2; other slot types add no condition.
                if (builder.Desc.UpgradeLevel != offer.ItemQuantity(i) - 1)
                {
                    return false;
                }
            }
        }
        
        return true;
    }
    //---------------------------------------------------------------
    private void RewardPurchase(Command command)
    {
        CmdSpecialOfferPurchase cmdSpecialOffer = command as CmdSpecialOfferPurchase;
        // Failed purchases grant nothing.
        if (cmdSpecialOffer.Success == true)
        {            
            // Records the purchase with the currencies data; this method doesn't add the id to
            // m_purchasedPackage.
            App.Instance.LRPlayer.Currencies.SetIAPPurchaseData(cmdSpecialOffer.data.id, "1", true);

            for(int i = 0; i < cmdSpecialOffer.data.NumItems; ++i)
            {
                // Item types without a case here are ignored.
                switch(cmdSpecialOffer.data.ItemType(i))
                {
                case SpecialOfferItemType.Amber:
                    GiveCurrency(cmdSpecialOffer.data.IncomeContext, cmdSpecialOffer.data.SwrveID, Currencies.Type.Amber, cmdSpecialOffer.data.ItemQuantity(i));
                    break;
                case SpecialOfferItemType.Builder:
                    GiveBuilder(cmdSpecialOffer.data.ItemQuantity(i));
                    break;
                case SpecialOfferItemType.Enchanted:
                case SpecialOfferItemType.Legendary:
                    // Gear comes from the command's Items list at the same index as the offer
                    // slot.
                    GiveItem( cmdSpecialOffer.Items[i], cmdSpecialOffer.data.ItemQuantity(i));
                    break;
                }
            }
        }
    }
    //---------------------------------------------------------------
    void GiveCurrency(Currencies.IncomeContext incomeContext, string swrveID, Currencies.Type type, int amount)
    {
        App.Instance.LRPlayer.Currencies.GainCurrency(type, amount, incomeContext, swrveID, amount, true);
    }
    //---------------------------------------------------------------
    void GiveBuilder(int level)
    {
        Building builder = TreeManager.Instance.BuildingGraph.BuildersYard;
        // Upgrades the yard one step when it has a next level; at its last level this slot grants
        // nothing.
        if (builder.Desc.UpgradesTo != null)
        {
            builder.Upgrade(true);       
        }
    }
    //---------------------------------------------------------------
    void GiveItem( EquipmentItem item, int quantity)
    {
        // Each unit becomes its own new inventory entry; a quantity of 0 gives nothing.
        for(int i = 0; i < quantity; ++i) 
        {
            App.Instance.PlayerInventory.AddEquipmentItem(item, true);
        }
    }
    //---------------------------------------------------------------
    // ISavable
    //---------------------------------------------------------------
    public string Key
    {
        get
        {
            return "SpecialOfferManager";
        }
    }
    //---------------------------------------------------------------
    public void WriteSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);

        // A count, then each id in its own indexed scope; the scope names, spelling included, must
        // match ReadSaveData exactly.
        OBROFENSaveData.Dico.SetValue("OfferedPromotionalIAPackagesCount", m_offeredPackages.Count);
        for (int i = 0; i < m_offeredPackages.Count; ++i)
        {
            OBROFENSaveData.Dico.Push("OffferedPromotionalIAPackage", i);
            OBROFENSaveData.Dico.SetValue("id", m_offeredPackages[i]);
            OBROFENSaveData.Dico.Pop();
        }

        OBROFENSaveData.Dico.SetValue("PurchasedPromotionalIAPackagesCount", m_purchasedPackage.Count);
        for (int i = 0; i < m_purchasedPackage.Count; ++i)
        {
            OBROFENSaveData.Dico.Push("PurchasedPromotionalIAPackage", i);
            OBROFENSaveData.Dico.SetValue("id", m_purchasedPackage[i]);
            OBROFENSaveData.Dico.Pop();
        }

        OBROFENSaveData.Dico.Pop();
    }
    //---------------------------------------------------------------
    public void ReadSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);

        // Appends to the current lists without clearing or removing duplicates.
        Int32 numPackages = OBROFENSaveData.Dico.GetValue<int>("OfferedPromotionalIAPackagesCount", 0);
        for (int i = 0; i < numPackages; ++i)
        {
            OBROFENSaveData.Dico.Push("OffferedPromotionalIAPackage", i);
            m_offeredPackages.Add(OBROFENSaveData.Dico.GetValue<string>("id", string.Empty));
            OBROFENSaveData.Dico.Pop();
        }

        numPackages = OBROFENSaveData.Dico.GetValue<int>("PurchasedPromotionalIAPackagesCount", 0);
        for (int i = 0; i < numPackages; ++i)
        {
            OBROFENSaveData.Dico.Push("PurchasedPromotionalIAPackage", i);
            m_purchasedPackage.Add(OBROFENSaveData.Dico.GetValue<string>("id", string.Empty));
            OBROFENSaveData.Dico.Pop();
        }

        OBROFENSaveData.Dico.Pop();
    }

    //---------------------------------------------------------------
    bool m_shownOffer;
    /// <summary>
    /// Ids of offers shown but not bought; saved.
    /// </summary>
    List<string> m_offeredPackages = new List<string>();
    /// <summary>
    /// Ids bought; they drive HasPurchased and the None spender check.
    /// </summary>
    List<string> m_purchasedPackage = new List<string>();
    #endregion
}
