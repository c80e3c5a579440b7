/*
 * Keeps the player's six balances (Amber, Silver, Wood, Food, Tokens, Stone) in arrays indexed by
 * the Type enum, with a per-type cap where a cap of zero means unlimited. On their normal paths,
 * GainCurrency and SpendCurrency both go through the private AddCurrency, which clamps the
 * balance, adds to the lifetime stat and fires the per-type change callback; the caller then
 * refreshes the amber/silver display. Spends and gains carry a context that the constructor's
 * lookup tables resolve into a channel and item type, and most paths also send analytics events.
 * The class records first and latest in-app purchase data, and WriteSaveData/ReadSaveData persist
 * balances, caps and that purchase data in a shared key-value save store. Caps for Food, Wood,
 * Stone and Silver only change through the UpdateMax* methods, SetMaxQuantity or a load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using levelLauncher;

/// <summary>
/// [Serializable] lets Unity store this object inside a serialized owner, which is how the two
/// [SerializeField] FX prefabs get assigned. The balances, caps and tables are private fields
/// without SerializeField, so Unity does not serialize them.
/// </summary>
[Serializable]
public class Currencies
{
    public const int INVALID_ARG = -1;// used when a specific channel is not relevant and need to be ignored or validated.
    public const string INVALID_ITEMID = "n/a";// used when a itemid is not relevant and need to be ignored or validated.

	/// <summary>
	/// When true, CanAffordToSpend always passes and SpendCurrency deducts nothing. Only
	/// ToggleIgnoreCost changes it, and it is not saved.
	/// </summary>
	private bool m_ignoreCosts;

	/// <summary>
	/// Prefabs that GainCurrency instantiates under the matching HUD label when Amber or Silver is
	/// gained.
	/// </summary>
	[SerializeField]
	private GameObject m_gainGoldFX;
	[SerializeField]
	private GameObject m_gainSilverFX;
    
	/// <summary>
	/// Public handlers receive the new stored balance after SetCurrency or AddCurrency. They are
	/// reached through m_currenciesChangeCallbacks, and OnGoldChanged is the one wired to
	/// Type.Amber.
	/// </summary>
	public Action<int> OnTokensChanged;
	public Action<int> OnGoldChanged;
	public Action<int> OnSilverChanged;
	public Action<int> OnWoodChanged;
	public Action<int> OnFoodChanged;
    public Action<int> OnStoneChanged;
	/// <summary>
	/// Values 0 to 5 index m_currencies, m_maxCurrencies and m_currenciesChangeCallbacks, and Count
	/// (6) matches their hard-coded length. Adding a type therefore means enlarging those arrays,
	/// and Invalid (-1) can never be used as an index.
	/// </summary>
	public enum Type
	{
        Invalid = -1,
		Amber,
		Silver,
		Wood,
		Food,
		Tokens,
        Stone,

		Count
	}
    /// <summary>
    /// Coarse grouping that each ExpenditureContext resolves to through
    /// m_expenditureChannelPerContext. GoldConversion is not mapped from any context; the
    /// mixed-payment path passes it directly.
    /// </summary>
    public enum ExpenditureChannel
    {
        Invalid = -1,
        Cheat = 0,// from debug menu
        SkipTime,
        Trader,
        CraftingSlot,
        BuildingProgression,
        Training,
        Feeding,
        Crafting,
        Combat,
        GoldConversion,
        WishingWell,
        Research,
        SpecialPower
    }
    /// <summary>
    /// Passed by every spending caller. Each value except Invalid has an entry in both expenditure
    /// tables. Members after an explicit value take implicit increasing numbers, so inserting one
    /// in the middle renumbers all that follow.
    /// </summary>
    public enum ExpenditureContext
    {
        Invalid = -1,

        Cheat = 0,// from debug panel

        // FeedCharacter
        FeedCharacter = 1,

        // Upgrade / construction
        BuildingConstruction,
        BuildingUpgrade,

        // Crafting Slots
        CraftingSlot,

        // TimeSkipHeal
        TimeSkipHealTree,
        TimeSkipHealTroopPanel,

        // Training
        RetrainCharacter,
        TrainCharacter,

        // TimeSkip equipment
        TimeSkipCraftingEquipment,

        // Training timeSkip
        TimeSkipTraining,

        // Building timeSkip
        TimeSkipUpgrade,

        // Food timeSkip
        TimeSkipCraftingFood,

        // Wood timeSkip
        TimeSkipCraftingWood,

        // Building Skip
        TimeSkipBuilding,

        // Trader
        TraderMasteredEquipment,
        TraderEnchantedEquipment,
        TraderAcorn,
        TraderMercenary,
        TraderFoodRefill,
        TraderWoodRefill,
        TraderStoneRefill,

        // Crafting
        CraftingEquipment,
        CraftingFood,
        CraftingWood,

        // Power
        FeedSpecialPower,

        // Well
        WellPremium,
        WellSocial,

        // Research
        ResearchItem,

        // TimeSkip research
        TimeSkipResearch,

        CraftingStone,
        TimeSkipCraftingStone,

        InstantUpgradeBuilding,

        TroopSelectFeedAll,

        SpecialPowerUnlock,

        IngameRaiderRevive
    }
    /// <summary>
    /// Item category recorded for a spend, resolved per context through
    /// m_expenditureItemTypePerContext.
    /// </summary>
    public enum ExpenditureItemType
    {
        Invalid = -1,

        Cheat = 0, // from debug panel
        Character,
        Building,
        Equipment,
        Food,
        Wood,
        Acorn,
        Training,
        Research,

        Stone,

        SpecialPowerUnlock,
        Revive
    }
    /// <summary>
    /// Source grouping for income. IAPPackPurchase and all four pack contexts resolve to IAP here.
    /// </summary>
    public enum IncomeChannel
    {
        Invalid = -1,

        Cheat = 0,// from debug menu
        Tutorial,
        Donation,
        TreeCollectable,
        Crafting,
        MissionLoot,
        MissionReward,
        Objectives,
        Achievements,
        IAP,
        Trader,
        DailyReward,
        Social,
        RateMe,
        LikeMe,
        TradingPost
    }
    /// <summary>
    /// Passed by every gaining caller. Each value except Invalid has an entry in both income
    /// tables.
    /// </summary>
    public enum IncomeContext
    {
        Invalid = -1,

        Cheat = 0,// from debug panel
        Donation,
        TreeCollectable,
        CraftingCollect,

        // Tutorial
        Tutorial,

        // Missions
        QuestMissionLoot,//quest
        DynamicMissionLoot,//missions

        QuestMissionReward,//quest
        DynamicMissionReward,//missions

        ObjectiveReward,
        AchievementReward,
        IAPPackPurchase,
        Trader,

        DailyReward,
        Social,
        RateMe,
        //Pack types added to ease the Pack detectioN
        ExplorerPack,
        WarriorPack,
        GladiatorPack,
        MasterBuilderPack,
        LikeMe,

        TradingPostReward
    }
    /// <summary>
    /// Item category recorded for income, resolved per context through m_incomeItemTypePerContext.
    /// </summary>
    public enum IncomeItemType
    {
        Invalid = -1,

        Cheat = 0, // from debug panel
        Tutorial,
        Building,
        
        TreeCollectable,

        Mission, // used for all sort of missions and quest

        Objectives,
        Achievements,
        IAPPackage,
        Trader,

        DailyReward,
        Social,
        RateMe,
        LikeMe,

        TradingPost
    }
	/// <summary>
	/// Balance per Type. SetCurrency and AddCurrency keep it at zero or above for capped types, but
	/// the mixed-payment path subtracts from Amber without any floor.
	/// </summary>
	private int[] m_currencies = new int[6];
	/// <summary>
	/// Cap per Type, where 0 means SetCurrency and AddCurrency do not clamp. Only Silver, Food,
	/// Wood and Stone are set by the UpdateMax* methods and written to the save.
	/// </summary>
	private int[] m_maxCurrencies = new int[6];
    /// <summary>
    /// All four tables are filled once in the constructor and only read by the public
    /// Get*Channel/Get*ItemType methods.
    /// </summary>
    private Dictionary<ExpenditureContext,ExpenditureChannel> m_expenditureChannelPerContext = new Dictionary<ExpenditureContext, ExpenditureChannel>();
    private Dictionary<ExpenditureContext, ExpenditureItemType> m_expenditureItemTypePerContext = new Dictionary<ExpenditureContext, ExpenditureItemType>(); 
    private Dictionary<IncomeContext,IncomeChannel> m_incomeChannelPerContext = new Dictionary<IncomeContext, IncomeChannel>();
    private Dictionary<IncomeContext, IncomeItemType> m_incomeItemTypePerContext = new Dictionary<IncomeContext, IncomeItemType>();

    /// <summary>
    /// One slot per Type, all six filled in the constructor, so the null checks in SetCurrency and
    /// AddCurrency pass for every valid type.
    /// </summary>
    private Action<int>[] m_currenciesChangeCallbacks = new Action<int>[6];

    //IAP DATA
    private bool m_hasPurchasedSpecialIAP = false;
    private bool m_hasPurchasedIAP = false;

    /// <summary>
    /// Overwritten on every purchase and read by DaysSinceLastIAP and QuestsSinceLastIAP.
    /// </summary>
    private DateTime m_dateOfLastIAP;
    private int m_questOfLastIAP;

    /// <summary>
    /// Starts true and is cleared the first time Amber is spent after a non-special purchase, so
    /// LR_FirstCurrencySpent is sent at most once. It is saved, so the once-only rule survives
    /// reloads.
    /// </summary>
    private bool m_pendingPurchaseWithIAPPackage = true; // only return 1 action if it was pack

    /// <summary>
    /// Captured only on the very first purchase of either kind, and reported with that first Amber
    /// spend.
    /// </summary>
    private string m_firstIAPPackId = string.Empty;
    private string m_firstIAPPackValue = string.Empty;

    public Currencies()
    {
        // Each slot reads its public field when called, so handlers added later are reached.
        m_currenciesChangeCallbacks[(int)Type.Tokens] = value => { if (OnTokensChanged != null) OnTokensChanged(value); };
        m_currenciesChangeCallbacks[(int)Type.Amber] = value => { if (OnGoldChanged != null) OnGoldChanged(value); };
        m_currenciesChangeCallbacks[(int)Type.Silver] = value => { if (OnSilverChanged != null) OnSilverChanged(value); };
        m_currenciesChangeCallbacks[(int)Type.Wood] = value => { if (OnWoodChanged != null) OnWoodChanged(value); };
        m_currenciesChangeCallbacks[(int)Type.Food] = value => { if (OnFoodChanged != null) OnFoodChanged(value); };
        m_currenciesChangeCallbacks[(int)Type.Stone] = value => { if (OnStoneChanged != null) OnStoneChanged(value); };

        // The expenditure tables cover every ExpenditureContext except Invalid. Several contexts
        // share a channel, for example all TimeSkip* contexts map to SkipTime.
        m_expenditureChannelPerContext[ExpenditureContext.Cheat] = ExpenditureChannel.Cheat;
        m_expenditureChannelPerContext[ExpenditureContext.FeedCharacter] = ExpenditureChannel.Feeding;
        m_expenditureChannelPerContext[ExpenditureContext.BuildingConstruction] = ExpenditureChannel.BuildingProgression;
        m_expenditureChannelPerContext[ExpenditureContext.BuildingUpgrade] = ExpenditureChannel.BuildingProgression;
        m_expenditureChannelPerContext[ExpenditureContext.CraftingSlot] = ExpenditureChannel.CraftingSlot;
        m_expenditureChannelPerContext[ExpenditureContext.TimeSkipHealTree] = ExpenditureChannel.SkipTime;
        m_expenditureChannelPerContext[ExpenditureContext.TimeSkipHealTroopPanel] = ExpenditureChannel.SkipTime;
        m_expenditureChannelPerContext[ExpenditureContext.RetrainCharacter] = ExpenditureChannel.Training;
        m_expenditureChannelPerContext[ExpenditureContext.TrainCharacter] = ExpenditureChannel.Training;
        m_expenditureChannelPerContext[ExpenditureContext.TimeSkipCraftingEquipment] = ExpenditureChannel.SkipTime;
        m_expenditureChannelPerContext[ExpenditureContext.TimeSkipTraining] = ExpenditureChannel.SkipTime;
        m_expenditureChannelPerContext[ExpenditureContext.TimeSkipUpgrade] = ExpenditureChannel.SkipTime;
        m_expenditureChannelPerContext[ExpenditureContext.TimeSkipCraftingFood] = ExpenditureChannel.SkipTime;
        m_expenditureChannelPerContext[ExpenditureContext.TimeSkipCraftingWood] = ExpenditureChannel.SkipTime;
        m_expenditureChannelPerContext[ExpenditureContext.TimeSkipCraftingStone] = ExpenditureChannel.SkipTime;
        m_expenditureChannelPerContext[ExpenditureContext.TimeSkipBuilding] = ExpenditureChannel.SkipTime;
        m_expenditureChannelPerContext[ExpenditureContext.TraderMasteredEquipment] = ExpenditureChannel.Trader;
        m_expenditureChannelPerContext[ExpenditureContext.TraderEnchantedEquipment] = ExpenditureChannel.Trader;
        m_expenditureChannelPerContext[ExpenditureContext.TraderAcorn] = ExpenditureChannel.Trader;
        m_expenditureChannelPerContext[ExpenditureContext.TraderMercenary] = ExpenditureChannel.Trader;
        m_expenditureChannelPerContext[ExpenditureContext.TraderFoodRefill] = ExpenditureChannel.Trader;
        m_expenditureChannelPerContext[ExpenditureContext.TraderWoodRefill] = ExpenditureChannel.Trader;
        m_expenditureChannelPerContext[ExpenditureContext.TraderStoneRefill] = ExpenditureChannel.Trader;
        m_expenditureChannelPerContext[ExpenditureContext.CraftingEquipment] = ExpenditureChannel.Crafting;
        m_expenditureChannelPerContext[ExpenditureContext.CraftingFood] = ExpenditureChannel.Crafting;
        m_expenditureChannelPerContext[ExpenditureContext.CraftingWood] = ExpenditureChannel.Crafting;
        m_expenditureChannelPerContext[ExpenditureContext.CraftingStone] = ExpenditureChannel.Crafting;
        // FeedSpecialPower resolves to the Combat channel but to the Food item type (see the item
        // table below).
        m_expenditureChannelPerContext[ExpenditureContext.FeedSpecialPower] = ExpenditureChannel.Combat;
        m_expenditureChannelPerContext[ExpenditureContext.WellPremium] = ExpenditureChannel.WishingWell;
        m_expenditureChannelPerContext[ExpenditureContext.WellSocial] = ExpenditureChannel.WishingWell;
        m_expenditureChannelPerContext[ExpenditureContext.ResearchItem] = ExpenditureChannel.Research;
        m_expenditureChannelPerContext[ExpenditureContext.TimeSkipResearch] = ExpenditureChannel.SkipTime;
        m_expenditureChannelPerContext[ExpenditureContext.InstantUpgradeBuilding] = ExpenditureChannel.BuildingProgression;
        m_expenditureChannelPerContext[ExpenditureContext.TroopSelectFeedAll] = ExpenditureChannel.Feeding;
        m_expenditureChannelPerContext[ExpenditureContext.SpecialPowerUnlock] = ExpenditureChannel.SpecialPower;
        m_expenditureChannelPerContext[ExpenditureContext.IngameRaiderRevive] = ExpenditureChannel.Combat;

        m_expenditureItemTypePerContext[ExpenditureContext.Cheat] = ExpenditureItemType.Cheat;
        m_expenditureItemTypePerContext[ExpenditureContext.FeedCharacter] = ExpenditureItemType.Character;
        m_expenditureItemTypePerContext[ExpenditureContext.BuildingConstruction] = ExpenditureItemType.Building;
        m_expenditureItemTypePerContext[ExpenditureContext.BuildingUpgrade] = ExpenditureItemType.Building;
        m_expenditureItemTypePerContext[ExpenditureContext.CraftingSlot] = ExpenditureItemType.Building;
        m_expenditureItemTypePerContext[ExpenditureContext.TimeSkipHealTree] = ExpenditureItemType.Character;
        m_expenditureItemTypePerContext[ExpenditureContext.TimeSkipHealTroopPanel] = ExpenditureItemType.Character;
        m_expenditureItemTypePerContext[ExpenditureContext.RetrainCharacter] = ExpenditureItemType.Training;
        m_expenditureItemTypePerContext[ExpenditureContext.TrainCharacter] = ExpenditureItemType.Training;
        m_expenditureItemTypePerContext[ExpenditureContext.TimeSkipCraftingEquipment] = ExpenditureItemType.Equipment;
        m_expenditureItemTypePerContext[ExpenditureContext.TimeSkipTraining] = ExpenditureItemType.Training;
        m_expenditureItemTypePerContext[ExpenditureContext.TimeSkipUpgrade] = ExpenditureItemType.Building;
        m_expenditureItemTypePerContext[ExpenditureContext.TimeSkipCraftingFood] = ExpenditureItemType.Food;
        m_expenditureItemTypePerContext[ExpenditureContext.TimeSkipCraftingWood] = ExpenditureItemType.Wood;
        m_expenditureItemTypePerContext[ExpenditureContext.TimeSkipCraftingStone] = ExpenditureItemType.Stone;
        m_expenditureItemTypePerContext[ExpenditureContext.TimeSkipBuilding] = ExpenditureItemType.Building;
        m_expenditureItemTypePerContext[ExpenditureContext.TraderMasteredEquipment] = ExpenditureItemType.Equipment;
        m_expenditureItemTypePerContext[ExpenditureContext.TraderEnchantedEquipment] = ExpenditureItemType.Equipment;
        m_expenditureItemTypePerContext[ExpenditureContext.TraderAcorn] = ExpenditureItemType.Acorn;
        m_expenditureItemTypePerContext[ExpenditureContext.TraderMercenary] = ExpenditureItemType.Character;
        m_expenditureItemTypePerContext[ExpenditureContext.TraderFoodRefill] = ExpenditureItemType.Food;
        m_expenditureItemTypePerContext[ExpenditureContext.TraderWoodRefill] = ExpenditureItemType.Wood;
        m_expenditureItemTypePerContext[ExpenditureContext.TraderStoneRefill] = ExpenditureItemType.Stone;
        m_expenditureItemTypePerContext[ExpenditureContext.CraftingEquipment] = ExpenditureItemType.Equipment;
        m_expenditureItemTypePerContext[ExpenditureContext.CraftingFood] = ExpenditureItemType.Food;
        m_expenditureItemTypePerContext[ExpenditureContext.CraftingWood] = ExpenditureItemType.Wood;
        m_expenditureItemTypePerContext[ExpenditureContext.CraftingStone] = ExpenditureItemType.Stone;
        m_expenditureItemTypePerContext[ExpenditureContext.FeedSpecialPower] = ExpenditureItemType.Food;
        m_expenditureItemTypePerContext[ExpenditureContext.WellPremium] = ExpenditureItemType.Equipment;
        m_expenditureItemTypePerContext[ExpenditureContext.WellSocial] = ExpenditureItemType.Equipment;
        m_expenditureItemTypePerContext[ExpenditureContext.ResearchItem] = ExpenditureItemType.Research;
        m_expenditureItemTypePerContext[ExpenditureContext.TimeSkipResearch] = ExpenditureItemType.Research;
        m_expenditureItemTypePerContext[ExpenditureContext.InstantUpgradeBuilding] = ExpenditureItemType.Building;
        m_expenditureItemTypePerContext[ExpenditureContext.TroopSelectFeedAll] = ExpenditureItemType.Food;
        m_expenditureItemTypePerContext[ExpenditureContext.SpecialPowerUnlock] = ExpenditureItemType.SpecialPowerUnlock;
        m_expenditureItemTypePerContext[ExpenditureContext.IngameRaiderRevive] = ExpenditureItemType.Revive;

        // The income tables cover every IncomeContext except Invalid.
        m_incomeChannelPerContext[IncomeContext.Cheat] = IncomeChannel.Cheat;
        m_incomeChannelPerContext[IncomeContext.Donation] = IncomeChannel.Donation;
        m_incomeChannelPerContext[IncomeContext.TreeCollectable] = IncomeChannel.TreeCollectable;
        m_incomeChannelPerContext[IncomeContext.CraftingCollect] = IncomeChannel.Crafting;
        m_incomeChannelPerContext[IncomeContext.Tutorial] = IncomeChannel.Tutorial;
        m_incomeChannelPerContext[IncomeContext.QuestMissionLoot] = IncomeChannel.MissionLoot;
        m_incomeChannelPerContext[IncomeContext.DynamicMissionLoot] = IncomeChannel.MissionLoot;
        m_incomeChannelPerContext[IncomeContext.QuestMissionReward] = IncomeChannel.MissionReward;
        m_incomeChannelPerContext[IncomeContext.DynamicMissionReward] = IncomeChannel.MissionReward;
        m_incomeChannelPerContext[IncomeContext.ObjectiveReward] = IncomeChannel.Objectives;
        m_incomeChannelPerContext[IncomeContext.AchievementReward] = IncomeChannel.Achievements;
        m_incomeChannelPerContext[IncomeContext.IAPPackPurchase] = IncomeChannel.IAP;
        m_incomeChannelPerContext[IncomeContext.Trader] = IncomeChannel.Trader;
        m_incomeChannelPerContext[IncomeContext.DailyReward] = IncomeChannel.DailyReward;
        m_incomeChannelPerContext[IncomeContext.Social] = IncomeChannel.Social;
        m_incomeChannelPerContext[IncomeContext.RateMe] = IncomeChannel.RateMe;
        m_incomeChannelPerContext[IncomeContext.LikeMe] = IncomeChannel.LikeMe;
        m_incomeChannelPerContext[IncomeContext.ExplorerPack] = IncomeChannel.IAP;
        m_incomeChannelPerContext[IncomeContext.WarriorPack] = IncomeChannel.IAP;
        m_incomeChannelPerContext[IncomeContext.GladiatorPack] = IncomeChannel.IAP;
        m_incomeChannelPerContext[IncomeContext.MasterBuilderPack] = IncomeChannel.IAP;
        m_incomeChannelPerContext[IncomeContext.TradingPostReward] = IncomeChannel.TradingPost;

        m_incomeItemTypePerContext[IncomeContext.Cheat] = IncomeItemType.Cheat;
        // Donation and CraftingCollect both record Building as their item type.
        m_incomeItemTypePerContext[IncomeContext.Donation] = IncomeItemType.Building;
        m_incomeItemTypePerContext[IncomeContext.TreeCollectable] = IncomeItemType.TreeCollectable;
        m_incomeItemTypePerContext[IncomeContext.CraftingCollect] = IncomeItemType.Building;
        m_incomeItemTypePerContext[IncomeContext.Tutorial] = IncomeItemType.Tutorial;
        m_incomeItemTypePerContext[IncomeContext.QuestMissionLoot] = IncomeItemType.Mission;
        m_incomeItemTypePerContext[IncomeContext.DynamicMissionLoot] = IncomeItemType.Mission;
        m_incomeItemTypePerContext[IncomeContext.QuestMissionReward] = IncomeItemType.Mission;
        m_incomeItemTypePerContext[IncomeContext.DynamicMissionReward] = IncomeItemType.Mission;
        m_incomeItemTypePerContext[IncomeContext.ObjectiveReward] = IncomeItemType.Objectives;
        m_incomeItemTypePerContext[IncomeContext.AchievementReward] = IncomeItemType.Achievements;
        m_incomeItemTypePerContext[IncomeContext.IAPPackPurchase] = IncomeItemType.IAPPackage;
        m_incomeItemTypePerContext[IncomeContext.Trader] = IncomeItemType.Trader;
        m_incomeItemTypePerContext[IncomeContext.DailyReward] = IncomeItemType.DailyReward;
        m_incomeItemTypePerContext[IncomeContext.Social] = IncomeItemType.Social;
        m_incomeItemTypePerContext[IncomeContext.RateMe] = IncomeItemType.RateMe;
        m_incomeItemTypePerContext[IncomeContext.LikeMe] = IncomeItemType.LikeMe;
        m_incomeItemTypePerContext[IncomeContext.TradingPostReward] = IncomeItemType.TradingPost;
        m_incomeItemTypePerContext[IncomeContext.ExplorerPack] = IncomeItemType.IAPPackage;
        m_incomeItemTypePerContext[IncomeContext.WarriorPack] = IncomeItemType.IAPPackage;
        m_incomeItemTypePerContext[IncomeContext.GladiatorPack] = IncomeItemType.IAPPackage;
        m_incomeItemTypePerContext[IncomeContext.MasterBuilderPack] = IncomeItemType.IAPPackage;
    }

    public bool HasPurchasedIAP { get { return m_hasPurchasedIAP; } }
    public bool HasPurchasedSpecialIAP { get { return m_hasPurchasedSpecialIAP; } }
    /// <summary>
    /// True once either a special or a regular purchase has been recorded or loaded.
    /// </summary>
    public bool HasSpentMoney { get { return HasPurchasedSpecialIAP || HasPurchasedIAP; } }

    /// <summary>
    /// Subtracts the stored purchase date from the game timer's clock and keeps whole days. For
    /// example, 2 days 20 hours gives 2. Until SetIAPPurchaseData or ReadSaveData assigns the date,
    /// it holds default(DateTime), which gives a very large count.
    /// </summary>
    public int DaysSinceLastIAP {
        get{
            TimeSpan timeSpan = MonoSingleton<App>.Instance.GameTimer.GetTime().Subtract(m_dateOfLastIAP);
            return timeSpan.Days;
        }
    }
    /// <summary>
    /// Subtracts the stored quest ID from the current quest mission ID, for example 12 - 9 = 3.
    /// Before any purchase the stored value is 0, so this returns the current ID itself.
    /// </summary>
    public int QuestsSinceLastIAP
    {
        get
        {
            return MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID - m_questOfLastIAP;
        }
    }

    /// <summary>
    /// Writes 0 regardless of cap. It refreshes the purse display but does not call the change
    /// handler.
    /// </summary>
    public void ClearCurrency(Type type) 
    {
        m_currencies[(int)type] = 0 ;
        UpdatePurseDisplay();
    }
    /// <summary>
    /// Zeroes all Count slots and refreshes the display once. No change handlers are called and
    /// caps are left alone.
    /// </summary>
    public void Clear()
    {
        //clear all currencies
        for (int i = 0; i < (int)Type.Count; i++)
            m_currencies[i] = 0;

        UpdatePurseDisplay();
    }

    /// <summary>
    /// Raw reads of the balance array; there is no clamping on read.
    /// </summary>
    public int Tokens { get { return m_currencies[(int)Type.Tokens]; } }
    public int Silver { get { return m_currencies[(int)Type.Silver]; } }
    public int Amber { get { return m_currencies[(int)Type.Amber]; } }
    public int Wood { get { return m_currencies[(int)Type.Wood]; } }
    public int Food { get { return m_currencies[(int)Type.Food]; } }
    public int Stone { get { return m_currencies[(int)Type.Stone]; } }

    /// <summary>
    /// These read 0 when no cap has been set or loaded, which also means uncapped.
    /// </summary>
    public int MaxWood { get { return m_maxCurrencies[(int)Type.Wood]; } }
    public int MaxFood { get { return m_maxCurrencies[(int)Type.Food]; } }
    public int MaxStone { get { return m_maxCurrencies[(int)Type.Stone]; } }
    public int MaxSilver { get { return m_maxCurrencies[(int)Type.Silver]; } }

    /// <summary>
    /// Fraction of the cap still empty: Food 75 with MaxFood 100 gives 1 - 0.75 = 0.25. A balance
    /// above the cap goes negative, and with MaxFood 0 float division yields Infinity or NaN
    /// instead of throwing.
    /// </summary>
    public float PercentageFoodMissing {
        get {
            return 1f - ((float)Food / (float)MaxFood);
        }
    }
    public float PercentageWoodMissing
    {
        get
        {
            return 1f - ((float)Wood / (float)MaxWood);
        }
    }
    public float PercentageStoneMissing
    {
        get
        {
            return 1f - ((float)Stone / (float)MaxStone);
        }
    }
    public float PercentageSilverMissing
    {
        get
        {
            return 1f - ((float)Silver / (float)MaxSilver);
        }
    }

    /// <summary>
    /// True when the missing fraction is under float.Epsilon, that is, at or above the cap. With a
    /// zero cap, a positive balance gives -Infinity and passes, while 0/0 gives NaN and fails.
    /// Reward types other than these four always return false.
    /// </summary>
    public bool AtMaxCurrency(RewardType type) 
    {
        switch (type)
        {
            case RewardType.Food:
                return PercentageFoodMissing < float.Epsilon;
            case RewardType.Wood:
                return PercentageWoodMissing < float.Epsilon;
            case RewardType.Stone:
                return PercentageStoneMissing < float.Epsilon;
            case RewardType.Silver:
                return PercentageSilverMissing < float.Epsilon;
        }
        return false;
    } 

    /// <summary>
    /// Plain dictionary indexers: Invalid, or any value missing from the tables, throws
    /// KeyNotFoundException.
    /// </summary>
    public ExpenditureChannel GetExpenditureChannel(ExpenditureContext context) { return m_expenditureChannelPerContext[context]; }
    public ExpenditureItemType GetExpenditureItemType (ExpenditureContext context) { return m_expenditureItemTypePerContext[context]; }
    public IncomeChannel GetIncomeChannel(IncomeContext context) {return m_incomeChannelPerContext[context]; }
    public IncomeItemType GetIncomeItemType(IncomeContext context) {return m_incomeItemTypePerContext[context]; }

    /// <summary>
    /// When true, a spend the player can't afford has its shortfall charged in Amber instead of
    /// being refused. It is an auto-property that defaults to false and is not saved.
    /// </summary>
    public bool AutorizeMixedPayment {get;set;}
	/// <summary>
	/// Writes raw values with no clamping to caps, no change handlers, no stats and no display
	/// refresh. Tokens comes last in the parameters even though it is stored first.
	/// </summary>
	public void SetInitialCurrency (int gold, int silver, int wood, int food, int stone, int tokens ) 
	{
		m_currencies[(int)Type.Tokens] = tokens;
		m_currencies[(int)Type.Amber] = gold;
		m_currencies[(int)Type.Silver] = silver;
		m_currencies[(int)Type.Wood] = wood;
		m_currencies[(int)Type.Food] = food;
        m_currencies[(int)Type.Stone] = stone;
	}

    /// <summary>
    /// With a cap, the amount is clamped to [0, cap]: with cap 100, 150 becomes 100 and -5 becomes
    /// 0. Without a cap it is stored as given, negatives included. The change handler fires, but
    /// the display and stats are not touched.
    /// </summary>
    public void SetCurrency(Type type, int amount)
    {
        if(m_maxCurrencies[(int)type] != 0)
        {
            m_currencies[(int)type] = Mathf.Clamp(amount, 0, m_maxCurrencies[(int)type]); 
        }
        else
        {
            m_currencies[(int)type] = amount;
        }
        
        if (m_currenciesChangeCallbacks[(int)type] != null)
        {
            m_currenciesChangeCallbacks[(int)type](m_currencies[(int)type]);
        }
    }

    public int GetCurrency(Type type)
    {
        return m_currencies[(int)type];
    }
    public int GetMaxCurrency(Type type)
    {
        return m_maxCurrencies[(int)type];
    }

	/// <summary>
	/// With a cap, the new balance is clamped to [0, max(current, cap)]. With cap 100: 40 + 80
	/// gives 100; 120 + 10 stays 120; 120 - 30 gives 90. So a balance already over the cap is never
	/// trimmed by a gain, but it cannot grow further.
	/// </summary>
	private void AddCurrency (Type type, int amount ) 
	{
        if (m_maxCurrencies[(int)type] != 0)
        {
            m_currencies[(int)type] = Mathf.Clamp(m_currencies[(int)type] + amount, 0, Mathf.Max(m_currencies[(int)type], m_maxCurrencies[(int)type]));
        }
        else
        {
            m_currencies[(int)type] += amount;
        }

        // The stat receives the requested amount, not the clamped change. SpendCurrency passes a
        // negative amount here, so spends add negative values to these totals.
        switch (type)
	   	{
	    	case Type.Amber: MonoSingleton<App>.Instance.Gamestats.IncrementStat(Gamestats.StatTotal.TotalGoldCollected, amount); break;
	   	    case Type.Food: MonoSingleton<App>.Instance.Gamestats.IncrementStat(Gamestats.StatTotal.TotalFoodCollected, amount); break;
	   	    case Type.Silver: MonoSingleton<App>.Instance.Gamestats.IncrementStat(Gamestats.StatTotal.TotalSilverCollected, amount); break;
	   	    case Type.Wood: MonoSingleton<App>.Instance.Gamestats.IncrementStat(Gamestats.StatTotal.TotalWoodCollected, amount); break;
	   	    case Type.Stone: MonoSingleton<App>.Instance.Gamestats.IncrementStat(Gamestats.StatTotal.TotalStoneCollected, amount); break;
	   	    case Type.Tokens: MonoSingleton<App>.Instance.Gamestats.IncrementStat(Gamestats.StatTotal.TotalTokensCollected, amount); break;
	   	}

        // The handler gets the stored, post-clamp balance.
        if (m_currenciesChangeCallbacks[(int)type] != null)
        {
            m_currenciesChangeCallbacks[(int)type](m_currencies[(int)type]);
        }
	}

	/// <summary>
	/// Equal counts as affordable: a balance of 50 and a cost of 50 returns true. The ignore-costs
	/// flag bypasses the comparison entirely.
	/// </summary>
	public bool CanAffordToSpend (Type currencyType, int cost)
	{
		return m_currencies[(int)currencyType] >= cost || m_ignoreCosts;
	}

	/// <summary>
	/// Both short overloads forward to the full one with specificArg2 = INVALID_ARG and no spending
	/// tip; this one passes timeSkipped 0, the next passes the given value.
	/// </summary>
	public void SpendCurrency (Type currencyType, int amount, ExpenditureContext context, string itemID, int specificArg = INVALID_ARG )
	{
        SpendCurrency(currencyType, amount, context, itemID, specificArg, INVALID_ARG, false, 0.0f);
	}
    public void SpendCurrency(Type currencyType, int amount, ExpenditureContext context, string itemID, int specificArg, float timeSkipped)
    {
        SpendCurrency(currencyType, amount, context, itemID, specificArg, INVALID_ARG, false, timeSkipped);
    }
    /// <summary>
    /// There are three outcomes. If unaffordable with mixed payment off, nothing happens. If
    /// unaffordable with mixed payment on, the resource is zeroed and the shortfall is charged in
    /// Amber. If affordable, the amount is deducted through AddCurrency unless costs are ignored.
    /// </summary>
    public void SpendCurrency(Type currencyType, int amount, ExpenditureContext context, string itemID, int specificArg, int specificArg2, bool hasDisplayedSpendingTip, float timeSkipped = 0.0f)
	{
	    if (!CanAffordToSpend(currencyType, amount))
        {
            if (AutorizeMixedPayment)
            {
                // We try to spend a mix of gold and resource

                if (m_currencies[(int)Type.Silver] >= 0)
                {
                    // Send event wich will track how much of the resource was bought with Coins
                    LittleRaidersAnalytics.Instance.LR_CurrencySpent(itemID, currencyType, m_currencies[(int)currencyType], context, specificArg, specificArg2, hasDisplayedSpendingTip, timeSkipped);
                }

                // The shortfall is converted by the game database. For example, a cost of 300 Wood
                // with 120 held converts 180 Wood to Amber. This path writes the arrays directly,
                // so no change handler or stat update runs, and Amber is reduced without checking
                // it can cover the charge.
                int goldToCharge = MonoSingleton<App>.Instance.GameDB.ConvertResourceToAmber(currencyType, amount - m_currencies[(int)currencyType]);

                // Convert and charge remaining resources with gold
                m_currencies[(int)currencyType] = 0;
                m_currencies[(int)Type.Amber] -= goldToCharge;

                // Send event wich will track how much of the resource was bought with Gold
                LittleRaidersAnalytics.Instance.LR_CurrencySpent(itemID, Type.Amber, goldToCharge, context, ExpenditureChannel.GoldConversion, specificArg, specificArg2, hasDisplayedSpendingTip, timeSkipped);
                UpdatePurseDisplay();

                return;
            }
            else
            {
                // Refused spend: balances, display and analytics are all left untouched.
                return;
            }
        }

        // With costs ignored, execution falls through: no deduction, no animation, no display
        // refresh and no analytics.
        if (!m_ignoreCosts)
        {
            // The affordability check already guaranteed balance >= amount, so this negative add
            // cannot take the balance below zero even for an uncapped type.
            AddCurrency(currencyType, -amount);

            switch (currencyType)
            {
                case Type.Amber:
                    // Only the five contexts listed in HasToPlayWakabaEatCoinsAnim trigger the
                    // coin animation.
                    if (HasToPlayWakabaEatCoinsAnim(context))
                    {
                        PlayWakabaEatCoinsAnim();
                    }

                    // Only a regular purchase arms this; a special purchase alone never does. The
                    // flag is cleared before sending, so a later Amber spend cannot report it
                    // again.
                    if (m_hasPurchasedIAP && m_pendingPurchaseWithIAPPackage && LittleRaidersAnalytics.Instance != null)
                    {
                        m_pendingPurchaseWithIAPPackage = false;
                        LittleRaidersAnalytics.Instance.LR_FirstCurrencySpent(m_firstIAPPackId, m_firstIAPPackValue, itemID, currencyType, amount, context, specificArg, specificArg2, timeSkipped);
                    }

                    break;
            }

            UpdatePurseDisplay();

            if (LittleRaidersAnalytics.Instance != null && !MonoSingleton<App>.Instance.InLevelLauncher) // we don't know how to log money-spending for level-launcher atm.
            {
                LittleRaidersAnalytics.Instance.LR_CurrencySpent(itemID, currencyType, amount, context, specificArg, specificArg2, hasDisplayedSpendingTip, timeSkipped);
            }
        }
	}

    /// <summary>
    /// Every call overwrites the quest and date of the latest purchase. The pack id and value are
    /// kept only while both flags are still false, so the first purchase of either kind wins. It
    /// needs a current quest mission and the game timer to be available.
    /// </summary>
    public void SetIAPPurchaseData(string packId, string packValue, bool isSpecialOffer)
    {
        m_questOfLastIAP = MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID;
        m_dateOfLastIAP = MonoSingleton<App>.Instance.GameTimer.GetTime();

        if (m_hasPurchasedIAP == false && m_hasPurchasedSpecialIAP == false)
        {
            m_firstIAPPackId = packId;
            m_firstIAPPackValue = packValue;    
        }

        if (isSpecialOffer)
        {
            m_hasPurchasedSpecialIAP = true;
        }
        else
        {
            m_hasPurchasedIAP = true;
        }
    }

    /// <summary>
    /// Amounts of zero or less are ignored entirely. Spends go through SpendCurrency, not negative
    /// gains.
    /// </summary>
    public void GainCurrency(Type currencyType, int amount, IncomeContext context, string itemID, int specificArg = INVALID_ARG, bool sendAnalyticEvent = true)
	{
        if (amount > 0)
        {
            GameObject goldLabelGameObject = null;
            GameObject fxGameObject = null;

            AddCurrency(currencyType, amount);

            // Analytics are skipped when the caller opts out or when the app's default state
            // string is "LevelLauncher". The spend path checks InLevelLauncher instead.
            if (sendAnalyticEvent && MonoSingleton<App>.Instance.m_defaultState != "LevelLauncher")
            {
                LittleRaidersAnalytics.Instance.LR_CurrencyEarnt(itemID, currencyType, amount, context, specificArg);
            }

            // Only Amber and Silver have a label and FX; for other types the label stays null and
            // no effect is spawned.
            switch (currencyType)
            {
                case Type.Amber:
                    goldLabelGameObject = GameObject.Find("Label_GoldValue");
                    fxGameObject = m_gainGoldFX;
                    break;
                case Type.Silver:
                    goldLabelGameObject = GameObject.Find("Label_SilverValue");
                    fxGameObject = m_gainSilverFX;
                    break;
            }

            // GameObject.Find only returns active objects, so no effect appears if the label isn't
            // active in the scene. The effect is parented to the label, centred on it and
            // destroyed after one second.
            if (goldLabelGameObject != null)
            {
                GameObject fxObject = UnityEngine.Object.Instantiate(fxGameObject) as GameObject;
                fxObject.transform.parent = goldLabelGameObject.transform;
                fxObject.transform.localPosition = Vector3.zero;
                UnityEngine.Object.Destroy(fxObject, 1f);
            }

            UpdatePurseDisplay();
        }
	}

	/// <summary>
	/// Flips the flag and returns its new value, so callers can show the resulting state.
	/// </summary>
	public bool ToggleIgnoreCost()
	{
		m_ignoreCosts = !m_ignoreCosts;
		return m_ignoreCosts;
	}

	/// <summary>
	/// Each of these four copies the total storehouse capacity from the building graph into the
	/// cap. Existing balances are not clamped down when the cap shrinks.
	/// </summary>
	public void UpdateMaxFoodQuantity () 
	{
		SetMaxQuantity(Type.Food, MonoSingleton<TreeManager>.Instance.BuildingGraph.GetStorehousesFoodTotalCapacity());
	}
	public void UpdateMaxWoodQuantity () 
	{
		SetMaxQuantity(Type.Wood, MonoSingleton<TreeManager>.Instance.BuildingGraph.GetStorehousesWoodTotalCapacity());
	}
	public void UpdateMaxStoneQuantity () 
	{
		SetMaxQuantity(Type.Stone, MonoSingleton<TreeManager>.Instance.BuildingGraph.GetStorehousesStoneTotalCapacity());
	}
	public void UpdateMaxSilverQuantity () 
	{
		SetMaxQuantity(Type.Silver, MonoSingleton<TreeManager>.Instance.BuildingGraph.GetStorehouseSilverTotalCapacity());
	}

	/// <summary>
	/// Stores the cap only, with no re-clamp of the current balance. A value of 0 removes the cap.
	/// </summary>
	public void SetMaxQuantity (Type currencyType , int amount)
	{
		m_maxCurrencies[(int)currencyType] = amount;
	}

    /// <summary>
    /// Returns the Amber needed to cover a Silver shortfall; missingSilver comes back negative when
    /// the player holds more than the price.
    /// </summary>
    public int GetRequiredGoldToBuy(int totalSilverPrice, out int missingSilver)
    {
        int goldNeeded = 0;

        goldNeeded = ConvertCurrencyToAmber(Type.Silver, totalSilverPrice, out missingSilver);

        return goldNeeded;
    }
    /// <summary>
    /// Sums three independent conversions. Each one yields Amber only for a positive shortfall, so
    /// a surplus in one resource does not offset a shortfall in another.
    /// </summary>
    public int GetRequiredGoldToBuy(int totalSilverPrice, int totalWoodPrice, int totalStonePrice, out int missingSilver, out int missingWood, out int missingStone)
    {

		int goldNeeded = 0;

        goldNeeded += ConvertCurrencyToAmber(Type.Silver, totalSilverPrice, out missingSilver);
        goldNeeded += ConvertCurrencyToAmber(Type.Wood, totalWoodPrice, out missingWood);
        goldNeeded += ConvertCurrencyToAmber(Type.Stone, totalStonePrice, out missingStone);

		return goldNeeded;
    }

	/// <summary>
	/// missing = total - balance. A total of 500 against 350 held gives 150, which is converted. A
	/// total of 500 against 600 held gives -100, and the method returns 0.
	/// </summary>
	private int ConvertCurrencyToAmber (Type currencyType, int total, out int missing )
	{
		missing = total - m_currencies[(int)currencyType];

		if (missing > 0)
			return MonoSingleton<App>.Instance.GameDB.ConvertResourceToAmber(currencyType, missing);

		return 0;
	}
	public int GetCurrentAmberCount ()
	{
		return m_currencies[(int)Type.Amber];
	}

	/// <summary>
	/// Prefers the status bar, which shows Amber and Silver. Failing that, the in-game HUD shows
	/// Amber only when in the "InGame" state. Otherwise nothing is updated, so the other types rely
	/// on their change handlers.
	/// </summary>
	private void UpdatePurseDisplay ()
	{
        if (MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar != null)
            MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.SetCurrencies(m_currencies[(int)Type.Amber], m_currencies[(int)Type.Silver]);
        else if (MonoSingleton<App>.Instance.IsInState("InGame"))
            PlayerHUD.Instance.SetAmber(m_currencies[(int)Type.Amber]);
	}

    /// <summary>
    /// Timed skips on training, upgrades and buildings, plus construction and upgrade spends,
    /// trigger the animation when paid in Amber.
    /// </summary>
    private bool HasToPlayWakabaEatCoinsAnim(ExpenditureContext context)
	{
		switch(context)
		{
		case ExpenditureContext.TimeSkipTraining:
		case ExpenditureContext.TimeSkipUpgrade:
		case ExpenditureContext.TimeSkipBuilding:
        case ExpenditureContext.BuildingConstruction:
        case ExpenditureContext.BuildingUpgrade:
			return true;
		}

		return false;
	}

	/// <summary>
	/// Creates an empty holder 400 units ahead of the main camera in its local space and parents
	/// the FX instance under it. Destroying the holder after 1.25 s removes the effect with it.
	/// Camera.main must exist when this runs.
	/// </summary>
	private void PlayWakabaEatCoinsAnim()
	{
		GameObject FXCameraGO = new GameObject();
		FXCameraGO.transform.parent = Camera.main.transform;
		FXCameraGO.transform.localPosition = Vector3.forward*400.0f;

		GameObject wakabaAnimGO = UnityEngine.Object.Instantiate(FxManager.Instance.m_wakabaEatCoinsFX) as GameObject;
		wakabaAnimGO.transform.parent = FXCameraGO.transform;

		UnityEngine.Object.Destroy(FXCameraGO, 1.25f);
	}

	/// <summary>
	/// Silver is read through its property, which returns the same array slot. Caps are written for
	/// Silver, Food, Wood and Stone only; Amber and Tokens have none saved.
	/// </summary>
	public void WriteSaveData () 
	{
		OBROFENSaveData.Dico.SetValue("Gold", m_currencies[(int)Type.Amber]);
		OBROFENSaveData.Dico.SetValue("Tokens", m_currencies[(int)Type.Tokens]);
		OBROFENSaveData.Dico.SetValue("Silver", Silver);
		OBROFENSaveData.Dico.SetValue("FoodPoints", m_currencies[(int)Type.Food]);
		OBROFENSaveData.Dico.SetValue("WoodPoints", m_currencies[(int)Type.Wood]);
        OBROFENSaveData.Dico.SetValue("StonePoints", m_currencies[(int)Type.Stone]);
		OBROFENSaveData.Dico.SetValue("MaxSilverPoints", m_maxCurrencies[(int)Type.Silver]);
		OBROFENSaveData.Dico.SetValue("MaxFoodPoints", m_maxCurrencies[(int)Type.Food]);
		OBROFENSaveData.Dico.SetValue("MaxWoodPoints", m_maxCurrencies[(int)Type.Wood]);
        OBROFENSaveData.Dico.SetValue("MaxStonePoints", m_maxCurrencies[(int)Type.Stone]);

        OBROFENSaveData.Dico.SetValue("HasPurchasedIAP", m_hasPurchasedIAP);
        OBROFENSaveData.Dico.SetValue("HasPurchasedSpecialIAP", m_hasPurchasedSpecialIAP);

        OBROFENSaveData.Dico.SetValue("PendingPurchasedWithIAP", m_pendingPurchaseWithIAPPackage);
        OBROFENSaveData.Dico.SetValue("FirstIAPPackId", m_firstIAPPackId);
        OBROFENSaveData.Dico.SetValue("FirstIAPPackValue", m_firstIAPPackValue);
        OBROFENSaveData.Dico.SetValue("QuestOfLastIAPPurchase", m_questOfLastIAP);
        OBROFENSaveHelper.WriteElapsedTimeData("TimeSinceLastIAP", m_dateOfLastIAP);
    }

    /// <summary>
    /// Balances and caps fall back to 0 when absent, which leaves those types uncapped until an
    /// UpdateMax* call. The purchase fields fall back to their current values. Everything is
    /// assigned directly: no clamping, no change handlers and no display refresh.
    /// </summary>
    public void ReadSaveData () 
	{
		m_currencies[(int)Type.Amber] = OBROFENSaveData.Dico.GetValue<int>("Gold", 0);
		m_currencies[(int)Type.Tokens] = OBROFENSaveData.Dico.GetValue<int>("Tokens", 0);
		m_currencies[(int)Type.Silver] = OBROFENSaveData.Dico.GetValue<int>("Silver", 0);
		m_currencies[(int)Type.Food] = OBROFENSaveData.Dico.GetValue<int>("FoodPoints", 0);
		m_currencies[(int)Type.Wood] = OBROFENSaveData.Dico.GetValue<int>("WoodPoints", 0);
        m_currencies[(int)Type.Stone] = OBROFENSaveData.Dico.GetValue<int>("StonePoints", 0);

		m_maxCurrencies[(int)Type.Silver] = OBROFENSaveData.Dico.GetValue<int>("MaxSilverPoints", 0);
		m_maxCurrencies[(int)Type.Food] = OBROFENSaveData.Dico.GetValue<int>("MaxFoodPoints", 0);
		m_maxCurrencies[(int)Type.Wood] = OBROFENSaveData.Dico.GetValue<int>("MaxWoodPoints", 0);
        m_maxCurrencies[(int)Type.Stone] = OBROFENSaveData.Dico.GetValue<int>("MaxStonePoints", 0);

        m_hasPurchasedIAP = OBROFENSaveData.Dico.GetValue<bool>("HasPurchasedIAP", m_hasPurchasedIAP);
        m_hasPurchasedSpecialIAP = OBROFENSaveData.Dico.GetValue<bool>("HasPurchasedSpecialIAP", m_hasPurchasedSpecialIAP);

        m_pendingPurchaseWithIAPPackage = OBROFENSaveData.Dico.GetValue<bool>("PendingPurchasedWithIAP", m_pendingPurchaseWithIAPPackage);
        m_firstIAPPackId = OBROFENSaveData.Dico.GetValue<string>("FirstIAPPackId", m_firstIAPPackId);
        m_firstIAPPackValue = OBROFENSaveData.Dico.GetValue<string>("FirstIAPPackValue", m_firstIAPPackValue);
        m_questOfLastIAP = OBROFENSaveData.Dico.GetValue<int>("QuestOfLastIAPPurchase", 0);
        // The purchase date is read back through the same helper family that WriteSaveData uses,
        // with the extra key and flag passed as-is.
        m_dateOfLastIAP = OBROFENSaveHelper.ReadElapsedTimeData("TimeSinceLastIAP", "DateOfLastIAPPurchase", true);
    }
}
