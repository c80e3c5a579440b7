using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the game of a returning player who is past the guided tutorial and its reminders (while
/// the tutorial runs, it takes every command for itself).
/// </summary>
internal static class ReturningPlayer
{
	public static App Start(Func<App> newGame = null)
	{
		App app = newGame != null ? newGame() : GameFixture.StartNewGame();
		TutorialManager tutorial = app.TutorialManager;
		BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
		IList steps = (IList)typeof(TutorialManager).GetField("m_tutorialSteps", flags).GetValue(tutorial);
		typeof(TutorialManager).GetField("m_currentStepIndex", flags).SetValue(tutorial, steps.Count);
		foreach (Tutorial.TutorialDynamicStep step in (IList)typeof(TutorialManager).GetField("m_dynamicTutorialSteps", flags).GetValue(tutorial))
		{
			step.Consumed = true;
		}
		app = GameFixture.Restart();
		Assert.True(app.TutorialManager.IsTutorialCompleted());
		return app;
	}
}

/// <summary>
/// Trader, trading post, wishing well, objectives, achievements, tutorial, daily rewards, fame and
/// wanted levels (jobs 11, 12, 13, 19 to 22), driven from the program's start.
/// </summary>
public class EconomyTests
{
	private static T Field<T>(object owner, string name)
	{
		FieldInfo info = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		return (T)info.GetValue(owner);
	}

	private static void SetField(object owner, string name, object value)
	{
		FieldInfo info = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		info.SetValue(owner, value);
	}

	private static void OpenMenu(MenuManager.eMenus menu, GUIMenuDescription desc)
	{
		MenuData data = new MenuData();
		data.MenuDesc = desc;
		MenuManager.Instance.ShowMenu(menu, data, false);
		Engine.RunFrames(5);
	}

	// The options' cheat page, opened from the top bar's pause button.
	private static OptionsCheats OpenCheatsPage()
	{
		MenuManager.Instance.CloseDialogBox(true);
		MenuManager.Instance.Exit();
		MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.transform.Find("Button_Pause").gameObject.SendMessage("OnClick");
		Engine.RunFrames(3);
		OptionsPanelContent options = (OptionsPanelContent)((PanelMenu)MenuManager.Instance.ActiveMenu).Content;
		UITabButton tab = Array.Find(options.GetComponentsInChildren<UITabButton>(true), t => t.TabId == "Cheats");
		tab.SendMessage("OnClick");
		Engine.RunFrames(2);
		return options.GetComponentInChildren<OptionsCheats>();
	}

	[Fact]
	public void TraderSellsForCurrencyAndRestocks()
	{
		// Past the guided tutorial, which takes the taps on the town for itself.
		App app = ReturningPlayer.Start();
		Currencies currencies = app.LRPlayer.Currencies;
		currencies.SetCurrency(Currencies.Type.Amber, 100);
		TraderManager trader = TreeManager.Instance.TraderManager;

		// A restock is due once its time has come, and not again right after.
		trader.ForceRestock();
		Assert.Equal(TraderRestockType.Restocked, trader.CheckStock());
		Assert.Equal(TraderRestockType.None, trader.CheckStock());

		// The trader is in the town (the cheat page adds it as a rescue does); a tap on the
		// trader, then its radial button, opens the stall.
		OpenCheatsPage().SendMessage("AddTrader");
		MenuManager.Instance.Exit();
		Engine.RunFrames(2);
		Character character = app.CharacterManager.GetCharacter("Trader");
		Assert.NotNull(character);
		character.GetController().gameObject.GetComponent<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(3);
		RadialMenu radial = MenuManager.Instance.ActiveMenu as RadialMenu;
		Assert.NotNull(radial);
		GameObject stallButton = null;
		for (int i = 0; i < radial.ButtonCount; i++)
		{
			if (radial.GetRadialButton(i).name == "BuildingPrimaryFunction")
			{
				stallButton = radial.GetRadialButton(i);
			}
		}
		Assert.NotNull(stallButton);
		stallButton.SendMessage("OnClick");
		Engine.RunFrames(5);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eTraderMenu));
		TraderGridItem[] stall = (TraderGridItem[])UnityEngine.Object.FindObjectsOfType<TraderGridItem>();

		// The acorn is bought with amber and sold out until the next restock.
		TraderGridItem acorn = Array.Find(stall, x => x.Data != null && x.Data.itemType == TraderItemType.Acorn);
		Assert.NotNull(acorn);
		int price = acorn.Price;
		Assert.True(price > 0);
		acorn.OnBuy();
		Engine.RunFrames(2);
		Assert.Equal(100 - price, currencies.Amber);
		Assert.True(acorn.Data.purchased);

		trader.ForceRestock();
		trader.CheckStock();
		Assert.False(acorn.Data.purchased);
	}

	[Fact]
	public void SpecialOfferIsDeliveredOnlyWhenPaid()
	{
		App app = ReturningPlayer.Start();
		IAPSpecialPackageData offer = app.GameDB.GetSpecialOffers()[0];
		int amber = app.LRPlayer.Currencies.Amber;

		// The store refuses the unpaid purchase: nothing is delivered.
		ConfirmPopup popup = ConfirmPopup.ShowSpecialOfferPopup(offer.id, new List<EquipmentItem> { null, null, null });
		Engine.RunFrames(2);
		popup.OnConfirm(popup);
		Engine.RunFrames(2);
		Assert.Equal(amber, app.LRPlayer.Currencies.Amber);
		Assert.False(app.LRPlayer.Currencies.HasPurchasedSpecialIAP);

		ServiceStandIns.BillingStore.SetPaymentsAccepted(true);
		try
		{
			popup.OnConfirm(popup);
			Engine.RunFrames(2);
		}
		finally
		{
			ServiceStandIns.BillingStore.SetPaymentsAccepted(false);
		}
		Assert.Equal(amber + offer.Quantity1, app.LRPlayer.Currencies.Amber);
		Assert.True(app.LRPlayer.Currencies.HasPurchasedSpecialIAP);
	}

	[Fact]
	public void TradingPostPaysForASubmittedRequest()
	{
		App app = ReturningPlayer.Start();
		BuildingGraph graph = TreeManager.Instance.BuildingGraph;
		currenciesForBuilding(app);

		// A weapon workshop makes the goods the customers ask for.
		BuildingDescription desc = app.GameDB.GetBuildingDescription("Fletcher_00");
		new CmdPurchaseBuilding { BuildingDesc = desc }.Execute();
		Draggable.Instance.m_OptionsButtonsTick.GetComponentInChildren<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(2);
		Building fletcher = graph.GetBuildingsFromType(desc.Type)[0];
		app.GameTimer.SkipTime(TimeSpan.FromMinutes(desc.BuildTime));
		Engine.RunFrames(3);
		new CmdSelectBuilding { Building = fletcher }.Execute();
		Engine.RunFrames(2);
		Assert.True(fletcher.IsOperational());

		TradingPost post = graph.TradingPost;
		post.Unlock();
		Engine.RunFrames(2);
		TradeRequest request = Array.Find(post.GetCurrentTradeRequests(), x => x != null && x.requestItems.Count > 0);
		Assert.NotNull(request);
		Assert.False(request.CanBeSubmitted);

		// The goods crafted, the request is handed in for its reward.
		foreach (TradeRequestItem item in request.requestItems)
		{
			for (int i = 0; i < item.requiredAmount; i++)
			{
				app.PlayerInventory.AddEquipmentItem(item.itemID, true);
			}
		}
		Assert.True(request.CanBeSubmitted);
		Currencies.Type currency = MissionReward.CurrencyTypeFromRewarType(request.reward);
		int before = app.LRPlayer.Currencies.GetCurrency(currency);
		int reward = request.RewardAmount;
		OpenMenu(MenuManager.eMenus.ePopupMenu, GUIMenuDatabase.Instance.GUITradingPostMenu);
		TradingPostItemController row = Array.Find((TradingPostItemController[])UnityEngine.Object.FindObjectsOfType<TradingPostItemController>(), x => x.TradeRequest == request);
		Assert.NotNull(row);
		row.SendMessage("MainButtonPressed");
		Engine.RunFor(3f);
		Assert.Equal(before + reward, app.LRPlayer.Currencies.GetCurrency(currency));
		Assert.True(request.hasBeenSubmitted);
	}

	private static void currenciesForBuilding(App app)
	{
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Silver, app.GameDB.InitialSilver());
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Wood, app.GameDB.InitialWood());
	}

	[Fact]
	public void WishCostsItsPriceAndGivesAnItemFromTheTable()
	{
		App app = GameFixture.StartNewGame();
		WishingWell well = TreeManager.Instance.BuildingGraph.WishingWell;
		Assert.NotNull(well);
		Currencies currencies = app.LRPlayer.Currencies;
		currencies.SetCurrency(Currencies.Type.Tokens, 100);
		int cost = well.GetWishCost(Currencies.Type.Tokens);
		Assert.Equal(app.GameDB.WishWithTokensCost(), cost);

		EquipmentItem item = well.MakeAWish(Currencies.Type.Tokens);
		currencies.SpendCurrency(Currencies.Type.Tokens, cost, Currencies.ExpenditureContext.WellSocial, item.SwrveID, 1);
		well.SetPendingWishItem(item);
		well.SendPendingWishItemToStorehouse();

		Assert.Equal(100 - cost, currencies.Tokens);
		Assert.Contains(item.equipmentItemCategory, new[] { EEquipmentItemCategory.Master, EEquipmentItemCategory.Enchanted });
		Assert.Null(well.PendingWishItem);
	}

	[Fact]
	public void WishDrawsEveryCategoryOfItsTable()
	{
		App app = GameFixture.StartNewGame();
		WishingWell well = TreeManager.Instance.BuildingGraph.WishingWell;
		HashSet<EEquipmentItemCategory> drawn = new HashSet<EEquipmentItemCategory>();
		for (int i = 0; i < 200; i++)
		{
			drawn.Add(well.MakeAWish(Currencies.Type.Tokens).equipmentItemCategory);
		}
		Assert.Equal(new HashSet<EEquipmentItemCategory> { EEquipmentItemCategory.Master, EEquipmentItemCategory.Enchanted }, drawn);

		// A forced category is used for the next wish only.
		well.ForceNextWishItemCategory(EEquipmentItemCategory.Enchanted);
		Assert.Equal(EEquipmentItemCategory.Enchanted, well.MakeAWish(Currencies.Type.Amber).equipmentItemCategory);
	}

	[Fact]
	public void ObjectiveStepsTrackThePlayerAndAchievementsUnlock()
	{
		App app = GameFixture.StartNewGame();
		ObjectiveManager objectives = app.ObjectiveManager;
		objectives.Activate();
		Assert.False(objectives.IsObjectiveComplete(1));

		// Liking the game's page completes the objective that asks for it.
		SocialManager.Instance.LikeFacebook();
		Assert.True(objectives.IsObjectiveComplete(1));
		Assert.Equal(1, objectives.GetNumberOfRewardsToCollect());

		Objective liked = null;
		for (int i = 0; i < objectives.NumObjectives; i++)
		{
			if (objectives.GetObjectiveByIndex(i).ID == 1)
			{
				liked = objectives.GetObjectiveByIndex(i);
			}
		}
		objectives.RewardCollected(liked);
		Assert.True(liked.IsRewardCollected);
		Assert.Equal(0, objectives.GetNumberOfRewardsToCollect());

		// Collecting amber counts toward the amber achievement, whose first tier then unlocks.
		LRAchievement amberAchievement = app.LRAchievementManager.GetAchievement(0);
		int reached = -1;
		LRAchievementManager.OnAchievementComplete += (a, n) => reached = a.Data.id;
		int toFirstTier = Math.Max(1, amberAchievement.StepTarget(0) - app.Gamestats.GetStat(Gamestats.StatTotal.TotalGoldCollected));
		app.LRPlayer.Currencies.GainCurrency(Currencies.Type.Amber, toFirstTier, Currencies.IncomeContext.Cheat, "Test");
		Assert.Equal(0, reached);
		Assert.True(amberAchievement.HasNewAchievementCompleted);
		Assert.Equal(1, app.LRAchievementManager.GetNumberOfAchievementsToCollect(AchievementCategory.Combat));

		RewardType rewardType = amberAchievement.RewardType;
		amberAchievement.ConsumeStep();
		Assert.Equal(1, amberAchievement.StepCollected);
		Assert.False(amberAchievement.HasNewAchievementCompleted);
		Assert.Equal(RewardType.Silver, rewardType);
	}

	[Fact]
	public void AchievementTiersFollowTheirStat()
	{
		App app = GameFixture.StartNewGame();
		LRAchievement wish = app.LRAchievementManager.GetAchievement(1);
		int target;
		Assert.Equal(0, wish.GetCompletionLevel(out target));
		Assert.Equal(wish.StepTarget(0), target);

		app.Gamestats.IncrementStat(Gamestats.StatTotal.WishAmberCompleted, wish.StepTarget(1));
		Assert.Equal(2, wish.GetCompletionLevel(out target));
		Assert.Equal(wish.StepTarget(2), target);
		// Tiers are collected one at a time.
		wish.ConsumeStep();
		Assert.True(wish.HasNewAchievementCompleted);
		wish.ConsumeStep();
		Assert.False(wish.HasNewAchievementCompleted);
		Assert.Equal(2, wish.StepCollected);
	}

	[Fact]
	public void NewGameWalksTheTutorialStepsInOrder()
	{
		App app = GameFixture.StartNewGame();
		TutorialManager tutorial = app.TutorialManager;
		Assert.Equal("DialogIntro", tutorial.CurrentStep.Name);
		Assert.False(tutorial.IsTutorialCompleted());

		// The player reads the intro dialogs, one tap each; the next step asks for the storehouse.
		for (int i = 0; i < 60 && tutorial.CurrentStep.Name == "DialogIntro"; i++)
		{
			Engine.RunFor(0.5f);
			if (MenuManager.Instance.DialogBoxActive)
			{
				MenuManager.Instance.CloseDialogBox();
			}
		}
		Assert.Equal("BuildStorehouse", tutorial.CurrentStep.Name);
		Assert.Equal("BuildStorehouse", tutorial.currentTutorialStep);
	}

	[Fact]
	public void FirstStartOfADayGivesThatDaysReward()
	{
		App app = GameFixture.StartNewGame();
		// A player far enough on the map to have the wishing well, last rewarded yesterday.
		app.MissionManager.Debug_SetQuestMission("8");
		DailyRewardsManager daily = TreeManager.Instance.DailyRewardManager;
		SetField(daily, "m_firstDailyRewardGiven", true);
		SetField(daily, "m_lastDailyRewardTime", app.GameTimer.GetUserLocalTime().AddDays(-1));
		int tokens = app.LRPlayer.Currencies.Tokens;
		int given = 0;
		Action onReward = () => given++;
		DailyRewardsManager.OnDailyReward += onReward;
		try
		{
			app = GameFixture.Restart();
			Assert.Equal(1, given);
			Assert.Equal(tokens + app.GameDB.DailyRewardTokens(), app.LRPlayer.Currencies.Tokens);

			// Another start on the same day gives nothing more.
			TreeManager.Instance.DailyRewardManager.Initialise();
			Assert.Equal(1, given);
		}
		finally
		{
			DailyRewardsManager.OnDailyReward -= onReward;
		}
	}

	[Fact]
	public void FamePointsRaiseTheFameLevel()
	{
		App app = GameFixture.StartNewGame();
		LRPlayer player = app.LRPlayer;
		int level = player.FameLevel;
		int needed = app.GameDB.FameRequiredPoints(level + 1) - player.FamePoints;
		int newLevel = -1;
		LRPlayer.OnFameLevelUp += l => newLevel = l;

		player.AddExtraFamePoints(needed);
		Assert.True(player.IncreaseFamePoints(null));
		Assert.Equal(level + 1, player.FameLevel);
		Assert.Equal(level + 1, newLevel);
		Assert.NotNull(app.GameDB.ListBuildingUnlockedByFameLevel(player.FameLevel));
	}

	[Fact]
	public void WantedLevelRisesWithWinsAndFallsWithTime()
	{
		App app = GameFixture.StartNewGame();
		WantedLevelSystem wanted = app.MissionManager.WantedLevelSystem;
		wanted.Unlock();
		Mission mission = app.MissionManager.CurrentQuestMission;
		for (int i = 0; i < 3; i++)
		{
			wanted.OnMissionFinished(mission, true);
		}
		Assert.Equal(3, wanted.WantedPoints);
		Assert.Equal(1, wanted.WantedLevel);

		// Each decrease period without a win takes a point away.
		app.GameTimer.SkipTime(TimeSpan.FromMinutes(app.GameDB.MissionsGlobal.wantedPointsDecreaseFrequency * 2 + 1));
		wanted.Update();
		Assert.Equal(1, wanted.WantedPoints);
		Assert.Equal(0, wanted.WantedLevel);
	}
}
