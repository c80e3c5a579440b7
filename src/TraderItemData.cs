/// <summary>
/// Describes one item offered by a trader: its price, currency, purchase state and text keys, plus
/// an optional linked game item that decides its ID and icon. It saves and restores itself through
/// the shared save dictionary by pushing a scope from the key and index, writing or reading tid_
/// fields, then popping. ReadSaveData must receive the same key and index that WriteSaveData used.
/// </summary>
public class TraderItemData : ISavable
{
    public float price;
    public bool purchased;
    public UIAtlas atlas;

    public TraderItemType itemType = TraderItemType.Max;
    public Currencies.Type currency = Currencies.Type.Silver;

    public string name;
    public string description;
    public string soldoutDescription;

    public GameItem gameItem;

    public TraderItemData()
    {
        name = string.Empty;
        description = string.Empty;
        soldoutDescription = string.Empty;
    }

    public string Description(bool instock)
    {
        // Shows the sold-out text only when out of stock and one is set, otherwise the normal
        // description; both are keys passed through localisation.
        return (!instock && !string.IsNullOrEmpty(soldoutDescription)) 
            ? StringLocalisation.Localise(soldoutDescription) 
            : StringLocalisation.Localise(description);
    }

    /// <summary>
    /// Uses the linked item's id when there is one, otherwise the type name, so unlinked items of
    /// the same type share an ID.
    /// </summary>
    public string ID { get { return gameItem == null ? itemType.ToString() : gameItem.id; } }

    public string Icon
    {
        get
        {
            // The default sprite name comes from the lower-cased type, so Mercenary gives
            // ui_map_miss_mercenary; only Master and Enchanted with a linked item switch to its
            // hi-res picture.
            string pic = "ui_map_miss_" + itemType.ToString().ToLower();

            switch (itemType)
            {
                case TraderItemType.Mercenary:
                    break;
                case TraderItemType.Master:
                case TraderItemType.Enchanted:
                    if (gameItem != null) pic = gameItem.hiResPicture;
                    break;
            }
            return pic;
        }
    }
             
    public string QuantityIcon
    {
        get
        {
            if (itemType == TraderItemType.Master || itemType == TraderItemType.Enchanted)
            {
                EquipmentItem equipmentItem = gameItem as EquipmentItem;

                // Picks a class tab icon from the equipment kind, tested in this order; anything
                // unmatched gets the rogue tab.
                if (equipmentItem.IsBow || equipmentItem.IsArrow) return "ui_tab_class_archer";
                else if (equipmentItem.IsSword || equipmentItem.IsShield) return "ui_tab_class_swordsman";
                else if (equipmentItem.IsGrenade || equipmentItem.IsPouch) return "ui_tab_class_alchemist";
                else if (equipmentItem.IsArmor || equipmentItem.IsHammer) return "ui_tab_class_guardian";
                else return "ui_tab_class_rogue";
            }
            return "ui_map_miss_" + itemType.ToString().ToLower();
        }
    }

    public UIAtlas IconAtlas { get { return atlas; } }

    public string Key { get { return "TraderItemData"; } }

    public void WriteSaveData(string key, int index)
    {
        // Push scopes the following keys under this key and index; the Pop at the end restores the
        // outer scope.
        OBROFENSaveData.Dico.Push(key, index);
        OBROFENSaveData.Dico.SetValue("tid_name", name);
        OBROFENSaveData.Dico.SetValue("tid_description", description);
        OBROFENSaveData.Dico.SetValue("tid_soldoutDescription", soldoutDescription);
        OBROFENSaveData.Dico.SetValue("tid_purchased", purchased);
        OBROFENSaveData.Dico.SetValue("tid_price", price);
        if (gameItem != null)
        {
            // Only the id is saved; ReadSaveData looks the item up again in the game database.
            OBROFENSaveData.Dico.SetValue("tid_gameItemID", gameItem.id);
        }
        // Enums are stored as integers, so reordering their members changes what existing saves
        // mean.
        int itemid = (int) this.itemType;
        OBROFENSaveData.Dico.SetValue("tid_itemtype", itemid);
        int currency = (int) this.currency;
        OBROFENSaveData.Dico.SetValue("tid_currency", currency);
        OBROFENSaveData.Dico.Pop();
    }

    public void ReadSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        name = OBROFENSaveData.Dico.GetValue<string>("tid_name", string.Empty);
        description = OBROFENSaveData.Dico.GetValue<string>("tid_description", string.Empty);
        soldoutDescription = OBROFENSaveData.Dico.GetValue<string>("tid_soldoutDescription", string.Empty);
        purchased = OBROFENSaveData.Dico.GetValue<bool>("tid_purchased", false);
        price = OBROFENSaveData.Dico.GetValue<float>("tid_price", 0f);
        string gameitemid = OBROFENSaveData.Dico.GetValue<string>("tid_gameItemID", string.Empty);
        // An empty id means none was saved, and gameItem keeps its current value.
        if (gameitemid != string.Empty)
        {
            gameItem = MonoSingleton<App>.Instance.GameDB.QueryItem<GameItem>(gameitemid);
        }
        // A missing type falls back to 6 and a missing currency to -1, each cast directly to its
        // enum.
        int itemid = OBROFENSaveData.Dico.GetValue<int>("tid_itemtype", 6);
        this.itemType = (TraderItemType) itemid;
        int currency = OBROFENSaveData.Dico.GetValue<int>("tid_currency", -1);
        this.currency = (Currencies.Type) currency;
        OBROFENSaveData.Dico.Pop();
    }
}
