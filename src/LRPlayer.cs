using OBROFEN;
using OBROFEN.Save;
using System.Collections.Generic;
using UnityEngine;
using ex2D;
public class LRPlayer : MonoBehaviour, ISavable
{
    	private bool m_bReadyToLeaveTree;
    	private int m_fameLevel = 1;
    	private int m_overrideFameLevel = -1;
    	private int m_treeVillagers = 0;
    	private int m_emptyTreeFloorsCount;
    	private int m_treeFloors = 0;
    	private List<ECharacterClass> m_newClasses = new List<ECharacterClass>();
    	private bool m_tradingPostUnlocked = false;
   	[SerializeField]	private Currencies m_currencies;
  	private Character m_mainCharacter;
  	private int m_freeCampfireSlots;
    SpecialOfferManager m_specialOfferManager = new SpecialOfferManager();
    GUIStatusBar m_treeStatusBar;
    	
    int m_famePoints = 0;
    int m_extraFamePoints = 0;			// This is not saved, only recalculated
    int m_extraFamePointsIncrease = 0;
	int m_antiCheatPreviousFrameAmber = 0;

    int m_streakPoints = 0;
    bool m_streakPointsNeedReset = false;
    
    public System.Action OnPlayerReadyToLeaveTree;
    
    // Static events
    public static System.Action<int> OnFameLevelUp;
    public static System.Action<int, float, Transform> OnFameGained;
    public static System.Action<int> OnStreakPointsChaged;
    
    public LRPlayer()
    {
        // The constructor removes the handler before adding it, so it is never attached twice
        // here; Start adds it again, and OnDestroy removes one copy.
        WantedLevelSystem.ResetStreakPoints -= new System.Action(ResetStreakPoints);
        WantedLevelSystem.ResetStreakPoints += new System.Action(ResetStreakPoints);

    }
    // GETS AND SETS
    public SpecialOfferManager SpecialOfferManager
    {
        get { return m_specialOfferManager; }
    }
    public Currencies Currencies
    {
        get {
            return m_currencies;
        }
    }
    
    // Quest Stuff
    
    
    // Helper to get the status of the mission readout (changed when a mission is selected).
    public float QuestChanceOfSuccess { get; set; }
    
    // Keeps track of the readiness score of the mission to the next.
    public int CurrentMissionReadinessScore {get; set; }
    
    public int NumMissionsSinceAdShown {get; set; }
    
    public bool HasPurchasedEnchantedItem {get; set; }
    
    public bool TradingPostUnlocked {get { return m_tradingPostUnlocked; } set { m_tradingPostUnlocked = value; }}

    public int StreakPoints {
        get {
            return m_streakPoints;
        }
        private set {
            m_streakPoints = value;
            if (OnStreakPointsChaged != null )
                OnStreakPointsChaged(m_streakPoints);
        }
    }
	
	
	public int StreakHighestRecord
	{
		get {
			return App.Instance.Gamestats.GetStat(Gamestats.StatTotal.HighestWinningStreak);
		}
	}

    // METHODS
    
    public void SetupMainCharacter()
	{
        // Ensure that the main character is always the character with id 0/Robin.
		m_mainCharacter = App.Instance.CharacterManager.GetCharacter("Robin");
	}
    
	void Start()
    {
        m_specialOfferManager.Init();
        App.Instance.CommandManager.AddCommandListener(CmdIAPPurchase.COMMAND_TYPE, IAPPurchase);
        Character.OnCharacterMovedInToHouse += this.OnCharacterMovedInToHouse;
        TradingPost.OnTradingPostUnlocked += this.OnTradingPostUnlocked;
        WantedLevelSystem.ResetStreakPoints += new System.Action(ResetStreakPoints);
        WantedLevelSystem.IncreaseStreakPoints += new System.Action(IncreaseStreakPoints);
        InAppPurchase.Instance.OnItemPurchaseFinalised += new System.Action<string, string>(this.OnItemPurchaseFinalised);
    }

    void IncreaseStreakPoints()
    {
        int currentRecord = App.Instance.Gamestats.GetStat(Gamestats.StatTotal.HighestWinningStreak);
        StreakPoints++;
        // Reports to the leaderboard only when the new streak beats the stored highest; this
        // method does not update that stat.
        if( StreakPoints > currentRecord )
        {
            SocialPlatformManager.Instance.ReportScore(StreakPoints, "LEADERBOARD_ID_PLACEHOLDER");
        }
    }
    
    void ResetStreakPoints()
    {
        // Only raises a flag; the streak is zeroed in Update, outside spectator mode, so a reset
        // signalled while spectating waits until the player's own view.
        m_streakPointsNeedReset = true;
    }
    
    void Update()
    {
        // sendMessage is always true, so the check below sets the flag whenever it triggers.
        bool sendMessage = true;
        if (!SocialManager.Instance.IsSpectatorMode)
        {
            if (m_streakPointsNeedReset)
            {
                StreakPoints = 0;
                m_streakPointsNeedReset = false;
            }

            // Anti cheat check, may need to mess around with the amounts depending on level
            if (Currencies.Amber - m_antiCheatPreviousFrameAmber > 50000)
            {
                LittleRaidersAnalytics.Instance.IsPirate = (LittleRaidersAnalytics.Instance.IsPirate || sendMessage);
            }			
        }

		m_antiCheatPreviousFrameAmber = Currencies.Amber;
    }

    public void CheckForAmberCheat()
    {
      // The flag is sticky: once set it is never cleared here.
      LittleRaidersAnalytics.Instance.IsPirate = (LittleRaidersAnalytics.Instance.IsPirate || Currencies.Amber > 100000);
    }
    
	void OnDestroy()
    {
        m_specialOfferManager.Remove();
        if (App.Instance != null)
            App.Instance.CommandManager.RemoveCommandListener(CmdIAPPurchase.COMMAND_TYPE, IAPPurchase);
        Character.OnCharacterMovedInToHouse -= this.OnCharacterMovedInToHouse;
        TradingPost.OnTradingPostUnlocked -= this.OnTradingPostUnlocked;
        WantedLevelSystem.ResetStreakPoints -= new System.Action(ResetStreakPoints);
        WantedLevelSystem.IncreaseStreakPoints -= new System.Action(IncreaseStreakPoints);
        if (InAppPurchase.Instance != null)
            InAppPurchase.Instance.OnItemPurchaseFinalised -= new System.Action<string, string>(this.OnItemPurchaseFinalised);
    }

    public void InitialiseForTree()
    {
        // Ensure resources are not over the limit after changing levels
        m_currencies.UpdateMaxFoodQuantity();
        m_currencies.UpdateMaxWoodQuantity();
        m_currencies.UpdateMaxStoneQuantity();
        m_currencies.UpdateMaxSilverQuantity();

        m_treeVillagers = TreeManager.Instance.BuildingGraph.GetOccupiedHousesCount();
        m_treeFloors = TreeManager.Instance.TreeStructure.TreeLevel;
        m_tradingPostUnlocked = TreeManager.Instance.BuildingGraph.TradingPost.IsUnlocked;
        m_emptyTreeFloorsCount = TreeManager.Instance.BuildingGraph.GetEmptyFloorCount();
        SetupMainCharacter();
        
        int pointsToSubtract = 0;
        // A pending mission reward's fame bonus is held back here so it is not counted before the
        // reward is applied.
        if (App.Instance.MissionRewardsManager.PendingRewardPresent)
            pointsToSubtract = App.Instance.MissionRewardsManager.GetPendingRewardFameBonus();
        CalculateFamePoints(pointsToSubtract);
        
        if (SocialManager.Instance.IsSpectatorMode == false)
        {        
            // The status bar is only looked up and set up outside spectator mode, so code that
            // uses it later may find it null.
            AcquireStatusBar();
            m_treeStatusBar.InitialiseForTree(m_treeVillagers, m_currencies.Amber, m_currencies.Silver);
        }
        
        m_specialOfferManager.OnEnterTree();
    }
    
    public void InitialiseForMap(int completedMissions, int totalNumberOfMissions)
    {
        AcquireStatusBar();
        m_treeStatusBar.InitialiseForMap(completedMissions, totalNumberOfMissions, m_currencies.Amber, m_currencies.Silver);
    }

    // Needed to update when changing sections
    public void UpdateStatusBarLevelProgress(int completedMissions, int totalNumberOfMissions)
    {
        m_treeStatusBar.UpdateLevelProgress(completedMissions, totalNumberOfMissions);
    }
    
    /// <summary>
    /// Finds the bar once and caches it; returns without doing so in spectator mode.
    /// </summary>
    private void AcquireStatusBar()
    {
        if(SocialManager.Instance.IsSpectatorMode)
        return;
        
        if (m_treeStatusBar == null)
        {
            m_treeStatusBar = FindObjectOfType(typeof(GUIStatusBar)) as GUIStatusBar;
        }
    }
    
    
    public void NoteReadyToLeaveTree(bool bReady)
	{
        // In spectator mode being ready returns to the connection screen, at the frame's end,
        // instead of setting the ready state.
        if (bReady && SocialManager.Instance.IsSpectatorMode)
        {
            StartCoroutine(LeaveTreeAtFrameEnd());
        }
        else
        {
            // Leaving while ready first tries a promo popup; if one is shown, the ready state and
            // event are skipped. Passing false always clears the ready state.
            if (!(bReady && ShowPromo()))
            {
                m_bReadyToLeaveTree = bReady;
                if (bReady && OnPlayerReadyToLeaveTree != null)
	                OnPlayerReadyToLeaveTree();
                // The town is left for the map once every handler has run: a tutorial step takes
                // the readiness back to keep the player in the town. It is left at the frame's end,
                // as Unity loads a level asked for in a frame: the town's objects update until then.
                if (IsReadyToLeaveTree())
                    StartCoroutine(LeaveTreeAtFrameEnd());
            }
        }
	}

    private System.Collections.IEnumerator LeaveTreeAtFrameEnd()
    {
        yield return new WaitForEndOfFrame();
        if (SocialManager.Instance.IsSpectatorMode)
        {
            SocialManager.Instance.FriendToBeVisited = null;
            SocialManager.Instance.ReturningFromVisitingFriend = true;
            // A gift left in the friend's town is dropped: the next friend's town does not offer it.
            if (!SocialManager.Instance.ConsumeGiftWhenBackOnTree)
                SocialManager.Instance.PendingFriendGiftData = null;
            App.Instance.GoBackToConnectionScreen();
        }
        else if (IsReadyToLeaveTree() && App.Instance.IsInState("Tree"))
            App.Instance.SwitchScene("Map");
    }
	
	public bool IsReadyToLeaveTree()
	{
		return m_bReadyToLeaveTree;
	}

    private void IAPPurchase(Command command)
    {
        CmdIAPPurchase checkoutCommand = command as CmdIAPPurchase;
        IAPPackageData packageData = App.Instance.GameDB.GetIAPackage(checkoutCommand.PackageId);
        if (packageData != null)
        {
            // Currency is granted on the command for the package found in the database; an unknown
            // package id grants nothing.
            App.Instance.LRPlayer.Currencies.SetIAPPurchaseData(checkoutCommand.PackageId, packageData.virtualAmount.ToString(), false);

            App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Amber, packageData.virtualAmount, Currencies.IncomeContext.IAPPackPurchase, packageData.SwrveID, packageData.virtualAmount, false);
        }
    }

    bool ShowPromo()
    {
        string id;
        List<EquipmentItem> specialOffer;
        if (m_specialOfferManager.AvailableOffer(m_currencies.HasPurchasedIAP, out id, out specialOffer))
        {
            LittleRaidersAnalytics.Instance.LR_PromoPackOffered(id);
            ConfirmPopup.ShowSpecialOfferPopup(id, specialOffer);
            return true;
        }
        return false;
    }

    private void OnItemPurchaseFinalised(string packageID, string transactionReceipt)
    {
        // Analytics only; currency is granted by IAPPurchase.
        if (LittleRaidersAnalytics.Instance != null)
        {
            // If it's a promo pack 
            IAPPackageBase packBase = App.Instance.GameDB.GetSpecialOfferData(packageID);
            if (packBase == null)
            {
                // If it's a normal IAP
                packBase = App.Instance.GameDB.GetIAPackage(packageID);
            }
            if (packBase != null)
            {
                int amber = 0;
                // Promo packs report the quantity of the first slot holding amber, checked in slot
                // order 1, 2, 3; packs without amber report 0 and skip the currency-earned event.
                if (packBase is IAPSpecialPackageData)
                {
                    IAPSpecialPackageData promoPack = packBase as IAPSpecialPackageData;
                    if (promoPack.ItemType1 == SpecialOfferItemType.Amber)
                    {
                        amber = promoPack.Quantity1;
                    }
                    else
                        if (promoPack.ItemType2 == SpecialOfferItemType.Amber)
                    {
                        amber = promoPack.Quantity2;
                    }
                    else
                        if (promoPack.ItemType3 == SpecialOfferItemType.Amber)
                    {
                        amber = promoPack.Quantity3;
                    }
                }
                else
                {
                    IAPPackageData package = packBase as IAPPackageData;
                    amber = package.virtualAmount;
                }

                LittleRaidersAnalytics.Instance.LR_PurchaseIAP(1, packageID, packBase.priceUSD, amber,
                transactionReceipt, MenuManager.s_IAPExpenditureContext, IAPCompletionStatus.IAP_PurchasedSuccess);
                if (amber > 0)
                {
                    LittleRaidersAnalytics.Instance.LR_CurrencyEarnt(packBase.SwrveID, Currencies.Type.Amber, amber,
                    Currencies.IncomeContext.IAPPackPurchase, amber);
                }
            }
        }
    }

    public SpenderType UserSpending()
    {
        // A real IAP outranks a special offer purchase when classifying the player.
        if (m_currencies.HasPurchasedIAP)
            return SpenderType.Spender;
        if (m_specialOfferManager.HasPurchased)
            return SpenderType.BargainHunter;

        return SpenderType.NonSpender;
    }

    public GUIStatusBar GUIStatusBar
    {
		get { return m_treeStatusBar; }
	}
	
   	public void SetStatusBarVibisle( bool visible )
	{
		m_treeStatusBar.SetVisible(visible);
	}
	
	public bool IsStatusBarVisible()
	{
		return m_treeStatusBar.IsVisible();
	}

    
	
	public int FamePoints
	{
		get { return m_famePoints + m_extraFamePoints; }
	}

	public int FameLevel
	{
		get
		{
			// -1 means no override; any other value, clamped to 0..999, replaces the computed
			// level for display and comparisons.
			if( m_overrideFameLevel != -1 )
				return m_overrideFameLevel;

			return m_fameLevel;
		}
	}

    // Returns percentage progress towards next level
    public float FameProgress
    {
        get
        {
            // Uses the stored level only to detect the cap, then recomputes the level from points,
            // since points may have changed without a recalculation. Example: 150 points between
            // thresholds 100 and 200 gives 0.5.
            if (m_fameLevel < App.Instance.GameDB.FameMaxLevel)
            {
                // Need to refind level as it's possible FamePoints has changed and the FameLevel has not been updated
                int level = App.Instance.GameDB.FameLevelFromPoints(FamePoints);
                float current = App.Instance.GameDB.FameRequiredPoints(level);
                float next = App.Instance.GameDB.FameRequiredPoints(level + 1);

                // If two consecutive thresholds were equal this would divide by zero in float and
                // yield a non-finite value.
                return (FamePoints - current) / (next - current);
            }
            else
            {
                return 1.0f;
            }
        }
    }

	public bool IncreaseFamePoints(Transform instigatorTransform)
	{
		// The old level is read through FameLevel, like the comparisons below, so it returns the
		// override when one is set.
		int oldFameLevel = FameLevel;

		int pointsEarnt = CalculateFamePoints();
        // Don't show the popups of points if overridden or 0.
		if( pointsEarnt != 0 && !IsFameOverridden)
		{
			// Play sfx
            SFXPlayer.Instance.PlaySFX(ESFXEvent.UIFameAwarded);
            
            // Send to event UI event system;
            if (OnFameGained != null)
                OnFameGained(FameLevel, FameProgress, instigatorTransform);
            
			if( instigatorTransform != null )
			{					
				GameObject popUp = FxManager.Instance.CreateCollectPopFx(CollectFxType.FamePoints,pointsEarnt);
				popUp.transform.position = instigatorTransform.position;
			}
		}

		if( FameLevel > oldFameLevel )
		{
            LittleRaidersAnalytics.Instance.LR_FameLevelUp();
            SFXPlayer.Instance.PlaySting("FameLevelUpSting", "TreeMusic", true);
            if( OnFameLevelUp != null )	
                OnFameLevelUp(FameLevel);
        }
        // Returns true only when this call raised the visible fame level.
        return FameLevel > oldFameLevel;
    }

    public int CalculateFamePoints()
    {
        return CalculateFamePoints(0);
    }

    public void AddExtraFamePoints(int extraFame)
    {
        m_extraFamePointsIncrease += extraFame;
    }

    // We calculate fame points and return the increase compared to the last calculation
    int CalculateFamePoints(int pointsToSubtract)
    {
        int oldPoints = FamePoints;
        
        m_famePoints = 0;
        
        // Traininers who do not have an outline icon.
		List<Character> raiders = App.Instance.CharacterManager.ListRaiders(true);
        foreach (Character c in raiders)
        {
            // Untrained raiders count only if they previously had a class, so a demoted raider
            // still contributes fame. A builder is listed only while at work (housed in the
            // building he builds) and earns none.
            if (!c.IsBuilder() && (!c.IsUntrained() || c.PreviousClass != ECharacterClass.Untrained))	
            {
                // Recalculate fame points without taking level ups into account (in case of downgrading)
                // This means that fame points is usually lower than it should be later on in the game, but
                // only if the player doesnt upgrade the training hall
                if (c.LevelUps > 0)
                {
                    // For a raider with level ups, fame comes from the level before them. Example:
                    // level 5 with 2 level ups uses the stats of level 3.
                    int initialLevel = c.CharacterData.Level - c.LevelUps;
                    CharacterLevelStatsData stats = App.Instance.GameDB.QueryCharacterLevelStats(initialLevel);
                    m_famePoints += stats.famePoints;
                }
                else
                    m_famePoints += c.CharacterData.LevelStatsData.famePoints;
            }        
        }
        
        // Get the buildings
        List<Building> buildings = TreeManager.Instance.BuildingGraph.GetAllBuildings();
        // Trading post not in list. Just add manually
        if(TreeManager.Instance.BuildingGraph.TradingPost != null && TreeManager.Instance.BuildingGraph.TradingPost.IsUnlocked)
            buildings.Add(TreeManager.Instance.BuildingGraph.TradingPost);
        
        // A building is either constructed or upgrading. If not constructed, award previous level's fame points
        foreach (Building building in buildings)
        {
            // An upgrading building already counts at its new level; a waiting building above
            // level 0 counts at its previous description's value, unless it waits for its first
            // collection (its previous description is then its own).
            if (building.IsOperational() || building.IsUpgrading())
            {
                m_famePoints += building.Desc.famePoints;
            }
            else
                if (building.IsWaiting() && building.Desc.UpgradeLevel > 0 && building.PreviousBuildingDescription != building.Desc)
                {
                    m_famePoints += building.PreviousBuildingDescription.famePoints;
                }
        }
        
        // Add points for research upgrades
        m_famePoints += App.Instance.PlayerInventory.GetResearchItemFameTotal();
        
        // Add famepoints for cleared mapsections
        m_famePoints += App.Instance.MissionRewardsManager.GetTotalSectionsFamePoints();
        
        // Do the extra subtraction for leaving the current point in the tree without saving
        // if we are about to level up. This prevents awarding too many points when the 
        // user leaves the key point in the tree
        m_famePoints -= pointsToSubtract;

        // Calculate the extra points
        m_extraFamePoints += m_extraFamePointsIncrease;
        m_extraFamePointsIncrease = 0;

        // Calculate the fame level
        int actualLevel = App.Instance.GameDB.FameLevelFromPoints(FamePoints);
        // Fame level only ever rises here; if the recalculated points fall (a downgrade or a
        // subtraction), m_fameLevel keeps its old value.
        if (actualLevel >= m_fameLevel)
        {
            // Level up
            m_fameLevel = actualLevel;
        }

        int pointsIncrease = FamePoints - oldPoints;
        return pointsIncrease;
	}

	// Also limits Fame Levels to 999.
	public void OverrideFameLevel(int level)
	{
		m_overrideFameLevel = Mathf.Clamp( level, 0, 999 );

		GUIStatusBar.RefreshFameDisplay();
	}

	public void ResetFameOverride()
	{
		m_overrideFameLevel = -1;
        CalculateFamePoints();
		GUIStatusBar.RefreshFameDisplay();
	}

	public bool IsFameOverridden
	{
		get { return m_overrideFameLevel != -1; }
	}

	public int TreeVillagerCount
	{
		get { return m_treeVillagers; }
	}
	
	public void AddNewVillager()
	{
		m_treeVillagers++;
		m_treeStatusBar.SetVillagerCount(m_treeVillagers);
	}
	
	// Clear any flags onver over characters who are newly arrived in the tree
	public void ClearNewClass(ECharacterClass charClass)
	{
		m_newClasses.Remove(charClass);
	}	
	
	public bool IsNewClass(ECharacterClass charClass)
	{
		return m_newClasses.Contains(charClass);
	}
	
	// Keep track of new classes arriving at tree
	void OnCharacterMovedInToHouse(Character c)
	{
		if (c.IsHero())
		{
			m_newClasses.Add(c.GetCharacterClassType());
		}
	}

	void OnTradingPostUnlocked()
	{
        m_tradingPostUnlocked = true;
	}

	public int TreeNumFloors
	{
		get { return m_treeFloors; }
	}

	public int EmptyTreeFloorsCount
	{
		get { return m_emptyTreeFloorsCount; }
	}

	public void AddTreeFloor()
	{
		m_treeFloors++;
	}

	public Character MainCharacter
	{
		get { return m_mainCharacter; }
	}

	public void UpdateRewardIndicator()
	{
		if(m_treeStatusBar!=null)
			m_treeStatusBar.UpdateRewardIndicator();	
	}
	
	/// <summary>
	/// Builds first and then spends cost, wood and stone; affordability is not checked here, so
	/// callers must check before calling.
	/// </summary>
	public Building PurchaseBuilding(BuildingDescription desc, uint PosID)
	{
		// Create building in the building hierarchy
		Building building = TreeManager.Instance.BuildingFactory.CreateBuilding(desc,desc.name+"@"+PosID,PosID);
		building.Initialise();
		building.Build();
		
		// Spend resources
		m_currencies.SpendCurrency(desc.CostType,desc.BuildCost, Currencies.ExpenditureContext.BuildingConstruction, desc.SwrveID,0);
		m_currencies.SpendCurrency(Currencies.Type.Wood,desc.WoodCost, Currencies.ExpenditureContext.BuildingConstruction, desc.SwrveID,0);
		m_currencies.SpendCurrency(Currencies.Type.Stone,desc.StoneCost, Currencies.ExpenditureContext.BuildingConstruction, desc.SwrveID,0);	
		
		return building;
	}

	public void PurchaseBuildingUpgrade(Building building, bool instant)
	{
        // The target description is read before Upgrade, which may change building.Desc.
        BuildingDescription upgradeToDescription = building.Desc.UpgradesTo;
        building.Upgrade(instant);
		// An instant upgrade charges only amber priced from the target's costs and build time;
		// otherwise cost, wood and stone are spent separately.
		if (instant)
		{
			int amberCost = App.Instance.GameDB.InstantUpgradePrice(upgradeToDescription.BuildCost, upgradeToDescription.WoodCost, upgradeToDescription.StoneCost, upgradeToDescription.BuildTime);
            m_currencies.SpendCurrency(Currencies.Type.Amber, amberCost, Currencies.ExpenditureContext.InstantUpgradeBuilding, upgradeToDescription.SwrveID, upgradeToDescription.UpgradeLevel);
        }
		else
		{
            // The builder yard upgrade also passes whether the extra builder tip was shown, for
            // the spending record.
            if (building.Desc.Type == Building.eBuildingType.eBuilderYard)
            {
                m_currencies.SpendCurrency(upgradeToDescription.CostType, upgradeToDescription.BuildCost, Currencies.ExpenditureContext.BuildingUpgrade, upgradeToDescription.SwrveID, upgradeToDescription.UpgradeLevel, -1, TreeManager.Instance.SpendingTipsManager.HasTipBeenDisplayed("ExtraBuilderTip"), 0f);
            }
            else
            {
                m_currencies.SpendCurrency(upgradeToDescription.CostType, upgradeToDescription.BuildCost, Currencies.ExpenditureContext.BuildingUpgrade, upgradeToDescription.SwrveID, upgradeToDescription.UpgradeLevel);
            }
            m_currencies.SpendCurrency(Currencies.Type.Wood, upgradeToDescription.WoodCost, Currencies.ExpenditureContext.BuildingUpgrade, upgradeToDescription.SwrveID, upgradeToDescription.UpgradeLevel);
            m_currencies.SpendCurrency(Currencies.Type.Stone, upgradeToDescription.StoneCost, Currencies.ExpenditureContext.BuildingUpgrade, upgradeToDescription.SwrveID, upgradeToDescription.UpgradeLevel);
        }
	}
	
	/// <summary>
	/// Spends and hurries only if the amber for the remaining time is affordable; returns false and
	/// changes nothing otherwise.
	/// </summary>
	public bool HurryBuildingWork(Building building)
	{
		bool hurried = false;
		
		// Calculate how much amber a user will need for the hurry
		float remainingTime = building.GetBuildingWorkRemainingTime();

		int amberCost = App.Instance.GameDB.ConvertMinutesToAmber(remainingTime);
		if( m_currencies.CanAffordToSpend(Currencies.Type.Amber, amberCost) )
		{            
			// Level 0 means first construction; higher levels are upgrades, which decides the
			// spending context.
			Currencies.ExpenditureContext context = building.Desc.UpgradeLevel == 0
				? Currencies.ExpenditureContext.TimeSkipBuilding
				: Currencies.ExpenditureContext.TimeSkipUpgrade;

			m_currencies.SpendCurrency(Currencies.Type.Amber, amberCost, context, building.Desc.SwrveID, 
				building.Desc.UpgradeLevel, remainingTime);
			building.HurryBuildingWork();
			hurried = true;
		}
		
		return hurried;
	}
	
	/// <summary>
	/// False for any character not critically injured, whatever the amber balance.
	/// </summary>
	public bool CanHurryInjuryRecovery(Character c)
	{
		if (c.IsCriticallyInjured())
		{
			// Calculate how much amber a user will need for the hurry
			float remainingTime = c.ComaRecoveryTime;
			int amberCost = App.Instance.GameDB.ConvertMinutesToAmber(remainingTime);
			return m_currencies.CanAffordToSpend(Currencies.Type.Amber, amberCost);
		}
		
		return false;
	}
	
	// Set by quests
	public void SetFreeCampfireSlots(int num)
	{
		m_freeCampfireSlots = num;
	}
	
	// Get by campfire
	public int GetFreeCampfireSlots()
	{
		return m_freeCampfireSlots;
	}
	
    public string Key { get { return "Player"; } }

    /// <summary>
    /// Values are written inside the Push and Pop scope named by key and index; ReadSaveData must
    /// read the same names in the same scope.
    /// </summary>
    public void WriteSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        
        // Write Character ID instead of serialising the character class, since we need to
        // load in the main character first
        OBROFENSaveData.Dico.SetValue("MaincharacterID", m_mainCharacter != null ? m_mainCharacter.ID : 0);

	    OBROFENSaveData.Dico.SetValue("TreeVillagerCount", m_treeVillagers);
	    OBROFENSaveData.Dico.SetValue("TradingPostUnlocked", m_tradingPostUnlocked);

        OBROFENSaveData.Dico.SetValue("FameLevel", m_fameLevel);
	    // Only base and extra points are saved; the override level is not saved, so it is always
	    // cleared on load.
	    OBROFENSaveData.Dico.SetValue("FamePoints", m_famePoints);
	    OBROFENSaveData.Dico.SetValue("ExtraFamePoints", m_extraFamePoints);
        OBROFENSaveData.Dico.SetValue("ExtraFamePointsIncrease", m_extraFamePointsIncrease);

        OBROFENSaveData.Dico.SetValue("streakPoints", m_streakPoints);

        OBROFENSaveData.Dico.SetValue("NumMissionsSinceAdShown", NumMissionsSinceAdShown);
        OBROFENSaveData.Dico.SetValue("HasPurchasedEnchantedItem", HasPurchasedEnchantedItem);

        m_currencies.WriteSaveData();

        // The count is written before the entries, and each class is stored in its own indexed
        // NewClass scope.
        OBROFENSaveData.Dico.SetValue("NewClassesCount", m_newClasses.Count);
		for( int nc = 0; nc < m_newClasses.Count; nc++ )
		{
			OBROFENSaveData.Dico.Push("NewClass", nc);
			OBROFENSaveData.Dico.SetValue("Type", (int)m_newClasses[nc]);
			OBROFENSaveData.Dico.Pop();
		}

        m_specialOfferManager.WriteSaveData(m_specialOfferManager.Key, -1);

        OBROFENSaveData.Dico.Pop();
    }

    public void ReadSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        
        // Need to set the character id so that we can resolved character pointers from other saved data
        m_mainCharacter = App.Instance.CharacterManager.GetCharacter(OBROFENSaveData.Dico.GetValue<uint>("MaincharacterID", 0));
        
		m_treeVillagers = OBROFENSaveData.Dico.GetValue<int>("TreeVillagerCount", 0);

        m_tradingPostUnlocked = OBROFENSaveData.Dico.GetValue<bool>("TradingPostUnlocked", false);

        m_fameLevel = OBROFENSaveData.Dico.GetValue<int>("FameLevel", 1);
		m_famePoints = OBROFENSaveData.Dico.GetValue<int>("FamePoints", 0);
		m_extraFamePoints = OBROFENSaveData.Dico.GetValue<int>("ExtraFamePoints", 0);
        m_extraFamePointsIncrease = OBROFENSaveData.Dico.GetValue<int>("ExtraFamePointsIncrease", 0);
        m_streakPoints = OBROFENSaveData.Dico.GetValue<int>("streakPoints", 0);

        NumMissionsSinceAdShown = OBROFENSaveData.Dico.GetValue<int>("NumMissionsSinceAdShown", 0);
        HasPurchasedEnchantedItem = OBROFENSaveData.Dico.GetValue<bool>("HasPurchasedEnchantedItem", false);

        m_currencies.ReadSaveData();

        // special loads for promo packs
        int promoCount = OBROFENSaveData.Dico.GetValue<int>("PurchasedPromotionalIAPackagesCount", 0);
        for (int index1 = 0; index1 < promoCount; index1++)
        {
            OBROFENSaveData.Dico.Push("PurchasedPromotionalIAPackage", index1);
            m_specialOfferManager.SetPackageOffered(OBROFENSaveData.Dico.GetValue<string>("id", string.Empty), false);
            OBROFENSaveData.Dico.Pop();
        }

		int numNewClasses = OBROFENSaveData.Dico.GetValue<int>("NewClassesCount", 0);
		for( int nc = 0; nc < numNewClasses; nc++ )
		{
			OBROFENSaveData.Dico.Push("NewClass", nc);
			// Entries are appended to the existing list, so loading twice without clearing
			// duplicates them.
			m_newClasses.Add( (ECharacterClass)OBROFENSaveData.Dico.GetValue<int>( "Type", 0 ) );
			OBROFENSaveData.Dico.Pop();
		}


        m_specialOfferManager.ReadSaveData(m_specialOfferManager.Key, -1);
        OBROFENSaveData.Dico.Pop();

        // Resets the per-frame baseline so the loaded amber total does not trip the jump check in
        // Update.
        m_antiCheatPreviousFrameAmber = Currencies.Amber;
    }
}
