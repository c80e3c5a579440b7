using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the game of a returning player who is past the guided tutorial and its reminders (while
/// the tutorial runs, it takes every command for itself), but the one named stepToCome.
/// </summary>
internal static class ReturningPlayer
{
	public static App Start(Func<App> newGame = null, string stepToCome = null)
	{
		App app = newGame != null ? newGame() : GameFixture.StartNewGame();
		TutorialManager tutorial = app.TutorialManager;
		BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
		IList steps = (IList)typeof(TutorialManager).GetField("m_tutorialSteps", flags).GetValue(tutorial);
		typeof(TutorialManager).GetField("m_currentStepIndex", flags).SetValue(tutorial, steps.Count);
		foreach (Tutorial.TutorialDynamicStep step in (IList)typeof(TutorialManager).GetField("m_dynamicTutorialSteps", flags).GetValue(tutorial))
		{
			step.Consumed = step.Name != stepToCome;
		}
		app = GameFixture.Restart();
		Assert.True(app.TutorialManager.IsTutorialCompleted());
		return app;
	}

	// A returning player's game set at the given quest.
	public static App StartAtQuest(string quest, string stepToCome = null)
	{
		return Start(() =>
		{
			App newGame = GameFixture.StartNewGame();
			newGame.MissionManager.Debug_SetQuestMission(quest);
			return newGame;
		}, stepToCome);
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

	// A tap on the building, then the button of the radial menu it opens.
	private static T OpenFromRadial<T>(Building building, string function) where T : PanelContent
	{
		MenuManager.Instance.CloseDialogBox(true);
		MenuManager.Instance.Exit();
		building.UnityObject.GetComponent<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(3);
		RadialMenu radial = MenuManager.Instance.ActiveMenu as RadialMenu;
		Assert.NotNull(radial);
		GameObject button = null;
		for (int i = 0; i < radial.ButtonCount; i++)
		{
			if (radial.GetRadialButton(i).name == function)
			{
				button = radial.GetRadialButton(i);
			}
		}
		Assert.NotNull(button);
		button.SendMessage("OnClick");
		Engine.RunFrames(5);
		PanelMenu menu = MenuManager.Instance.ActiveMenu as PanelMenu;
		Assert.NotNull(menu);
		Assert.IsType<T>(menu.Content);
		return (T)menu.Content;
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

		// The acorn, in stock, is tapped and bought with its buy button for amber; it is sold out
		// until the next restock.
		TraderGridItem acorn = Array.Find(stall, x => x.Data != null && x.Data.itemType == TraderItemType.Acorn);
		Assert.NotNull(acorn);
		Assert.True(acorn.IsInStock);
		acorn.SendMessage("OnClick");
		Assert.True(acorn.ActionButton.activeInHierarchy);
		int price = acorn.Price;
		Assert.Equal(app.GameDB.TraderAcornPrice(0), price);
		acorn.ActionButton.SendMessage("OnClick");
		Engine.RunFrames(2);
		Assert.Equal(100 - price, currencies.Amber);
		Assert.True(acorn.Data.purchased);
		Assert.False(trader.ItemInStock(acorn.Data));

		// A master bow is in stock too: its button compares it on the villagers who can use it, and
		// the buy button of the hero's row equips him for silver.
		TraderGridItem bow = Array.Find(stall, x => x.Data != null && x.Data.itemType == TraderItemType.Master);
		EquipmentItem item = (EquipmentItem)bow.Data.gameItem;
		currencies.SetCurrency(Currencies.Type.Silver, bow.Price);
		bow.SendMessage("OnClick");
		bow.ActionButton.SendMessage("OnClick");
		Engine.RunFrames(3);
		EquipCompareMenuItem hero = Array.Find(UnityEngine.Object.FindObjectsOfType<EquipCompareMenuItem>(), x => x.Character.IsHero());
		hero.transform.Find("BuyButton").gameObject.SendMessage("OnClick");
		Engine.RunFor(2f);
		Assert.Equal(0, currencies.Silver);
		Assert.Same(item, hero.Character.CharacterData.GetPrimaryEquipment());

		trader.ForceRestock();
		trader.CheckStock();
		Assert.False(acorn.Data.purchased);
	}

	// The leave button of the town shows the special offer first, if one is available.
	private static SpecialOfferPopup LeaveTheTown(App app)
	{
		app.LRPlayer.NoteReadyToLeaveTree(true);
		return UnityEngine.Object.FindObjectOfType(typeof(SpecialOfferPopup)) as SpecialOfferPopup;
	}

	private static void Tap(Component popup, string button)
	{
		Engine.RunFrames(2);
		popup.transform.Find(button).gameObject.SendMessage("OnClick");
		Engine.RunFrames(2);
	}

	[Fact]
	public void SpecialOfferIsDeliveredOnlyWhenPaidAndShownOnce()
	{
		// A declined offer does not come back on the next visit.
		App app = ReturningPlayer.Start();
		SpecialOfferPopup popup = LeaveTheTown(app);
		Assert.NotNull(popup);
		Assert.False(app.LRPlayer.IsReadyToLeaveTree());
		Tap(popup, "CancelButton");
		app = GameFixture.Restart();
		Assert.Null(LeaveTheTown(app));

		app = ReturningPlayer.Start();
		int amber = app.LRPlayer.Currencies.Amber;
		BuildersYard yard = TreeManager.Instance.BuildingGraph.BuildersYard;
		int builders = yard.NumBuilders;
		popup = LeaveTheTown(app);
		IAPSpecialPackageData offer = popup.Data;

		// The store refuses the unpaid purchase: nothing is delivered.
		Tap(popup, "ConfirmButton");
		Assert.Equal(amber, app.LRPlayer.Currencies.Amber);
		Assert.False(app.LRPlayer.SpecialOfferManager.HasPurchased);

		// Paid, the offer gives its amber and its builder (the builders' yard one level up).
		ServiceStandIns.BillingStore.SetPaymentsAccepted(true);
		try
		{
			Tap(popup, "ConfirmButton");
		}
		finally
		{
			ServiceStandIns.BillingStore.SetPaymentsAccepted(false);
		}
		Assert.Equal(amber + offer.Quantity1, app.LRPlayer.Currencies.Amber);
		Assert.Equal(1, yard.Desc.UpgradeLevel);
		Assert.Equal(builders + 1, yard.NumBuilders);
		Assert.True(app.LRPlayer.Currencies.HasPurchasedSpecialIAP);
		app = GameFixture.Restart();
		Assert.True(app.LRPlayer.SpecialOfferManager.HasPurchased);
	}

	[Fact]
	public void TradingPostPaysForASubmittedRequest()
	{
		App app = ReturningPlayer.Start();
		BuildingGraph graph = TreeManager.Instance.BuildingGraph;
		currenciesForBuilding(app);

		// A weapon workshop makes the goods the customers ask for.
		BuildingDescription desc = app.GameDB.GetBuildingDescription("FletcherHouse_00");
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
		// A tap on the post, its panel, the request's send button.
		TradingPostPanelContent panel = OpenFromRadial<TradingPostPanelContent>(post, "BuildingPrimaryFunction");
		TradingPostItemController row = Array.Find(panel.GetComponentsInChildren<TradingPostItemController>(true), x => x.TradeRequest == request);
		Assert.NotNull(row);
		GameObject send = row.transform.Find("SendButton").gameObject;
		Assert.True(send.activeSelf);
		send.SendMessage("OnClick");
		Engine.RunFor(3f);
		Assert.Equal(before + reward, app.LRPlayer.Currencies.GetCurrency(currency));
		Assert.True(request.hasBeenSubmitted);

		// Expired requests are renewed, before the last region is reached as at the last map
		// section, and ask for what the town makes.
		MenuManager.Instance.Exit();
		foreach (string quest in new[] { "14", app.GameDB.GetMapLocationCount().ToString() })
		{
			app.MissionManager.Debug_SetQuestMission(quest);
			TradeRequest[] earlier = (TradeRequest[])post.GetCurrentTradeRequests().Clone();
			app.GameTimer.SkipTime(TimeSpan.FromDays(1));
			Engine.RunFrames(2);
			foreach (TradeRequest next in post.GetCurrentTradeRequests())
			{
				Assert.DoesNotContain(next, earlier);
				Assert.NotEmpty(next.requestItems);
				Assert.All(next.requestItems, x => Assert.Contains(x.itemID, ((CraftBuilding)fletcher).CraftableItems.Values.SelectMany(l => l).Select(i => i.id)));
			}
		}

		// With the workshop working, a requested item's craft button opens its craft panel on that
		// item; the first craft for the post is confirmed, and the item is collected when done, with
		// no collect icon left on the workshop to take its next tap.
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Silver, 100000);
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Wood, 100000);
		List<string> exceptions = TownTests.WatchExceptions();
		CraftBuilding workshop = (CraftBuilding)fletcher;
		panel = OpenFromRadial<TradingPostPanelContent>(post, "BuildingPrimaryFunction");
		row = Array.Find(panel.GetComponentsInChildren<TradingPostItemController>(true), x => x.TradeRequest != null && x.TradeRequest.requestItems.Exists(i => workshop.IsItemCraftable(i.GameItem)));
		int index = row.TradeRequest.requestItems.FindIndex(i => workshop.IsItemCraftable(i.GameItem));
		GameItem wanted = row.TradeRequest.requestItems[index].GameItem;
		int count = app.PlayerInventory.GetItemCount(wanted.id);
		row.transform.Find("RequestItem" + index + "/CraftButton").gameObject.SendMessage("OnClick");
		Engine.RunFrames(5);
		WeaponCraftItemController craft = TownTests.ActivePanel<WeaponCraftPanelContent>().GetComponentsInChildren<WeaponCraftItemController>(true).Single(i => i.Data != null && i.Data.id == wanted.id);
		Assert.True(craft.IsCraftingButtonSelected);
		craft.GetComponent<GridItem>().ActionButton.SendMessage("OnClick");
		Assert.Equal(StringLocalisation.Localise("STRING_OK"), ConfirmPopup.ActivePopup.ButtonConfirmText);
		ConfirmPopup.ActivePopup.transform.Find("ConfirmButton").gameObject.SendMessage("OnClick");
		TownTests.PassMinutes(wanted.craftingTime);
		Assert.Equal(count + 1, app.PlayerInventory.GetItemCount(wanted.id));
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
		MenuManager.Instance.Exit();
		Engine.RunFrames(2);

		// With the workshop being upgraded, a requested item's craft button opens the builders-busy
		// popup, whose message reads its text.
		TownTests.Tap(fletcher);
		TownTests.TapRadial("Upgrade");
		TownTests.ActivePanel<UpgradeMainContent>().upgradeButton.SendMessage("OnClick");
		Engine.RunFrames(2);
		Assert.False(fletcher.IsOperational());
		panel = OpenFromRadial<TradingPostPanelContent>(post, "BuildingPrimaryFunction");
		row = Array.Find(panel.GetComponentsInChildren<TradingPostItemController>(true), x => x.TradeRequest != null && x.TradeRequest.requestItems.Count > 0);
		row.transform.Find("RequestItem0/CraftButton").gameObject.SendMessage("OnClick");
		Engine.RunFrames(2);
		BuildersBusyPopupContent busy = UnityEngine.Object.FindObjectsOfType<BuildersBusyPopupContent>().Single(x => x.HurryBuilding == fletcher);
		string message = Field<UILabel>(busy, "m_messageLabel").text;
		Assert.Equal(StringLocalisation.Localise("STRING_BUILDERS_BUSY_DESCRIPTION_CRAFT"), message);
		Assert.NotEqual("STRING_BUILDERS_BUSY_DESCRIPTION_CRAFT", message);
	}

	private static void currenciesForBuilding(App app)
	{
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Silver, app.GameDB.InitialSilver());
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Wood, app.GameDB.InitialWood());
	}

	[Fact]
	public void WishFromTheWellCostsItsPriceAndGivesAnItemFromTheTable()
	{
		App app = ReturningPlayer.Start();
		// A player far enough on the map to have the well, opened (by the cheat page's switch here).
		app.MissionManager.Debug_SetQuestMission("8");
		OpenCheatsPage().SendMessage("ToggleWishingWell");
		WishingWell well = TreeManager.Instance.BuildingGraph.WishingWell;
		Assert.True(well.WishingEnabled);
		Currencies currencies = app.LRPlayer.Currencies;
		currencies.SetCurrency(Currencies.Type.Tokens, 25);
		currencies.SetCurrency(Currencies.Type.Amber, 30);

		// The well's second button: its panel shows the price of a wish with tokens, and the wish
		// button takes it and draws an item from the table.
		int cost = app.GameDB.WishWithTokensCost();
		MainPanelWishingWellContent panel = OpenFromRadial<MainPanelWishingWellContent>(well, "BuildingSecondaryFunction");
		Assert.Equal("[token] " + cost, Field<UILabel>(panel, "m_LabelCurrencyCostAmount").text);
		Field<GameObject>(panel, "m_wishButton").SendMessage("OnClick");
		Assert.Equal(25 - cost, currencies.Tokens);
		EquipmentItem item = well.PendingWishItem;
		Assert.Contains(item.equipmentItemCategory, new[] { EEquipmentItemCategory.Master, EEquipmentItemCategory.Enchanted });

		// After the wish's animation, its reward panel sends the item to the storehouse.
		Engine.RunFor(4f);
		PanelMenu menu = MenuManager.Instance.ActiveMenu as PanelMenu;
		Assert.IsType<MainPanelWishingWellReward>(menu.Content);
		menu.Content.transform.Find("StorehouseButton").gameObject.SendMessage("OnClick");
		Engine.RunFrames(2);
		Assert.Null(well.PendingWishItem);
		Assert.NotNull(app.PlayerInventory.GetItem(item.id));

		// The first button: a wish with amber, at its price.
		cost = app.GameDB.WishWithAmberCost();
		panel = OpenFromRadial<MainPanelWishingWellContent>(well, "BuildingPrimaryFunction");
		Assert.Equal("[amber] " + cost, Field<UILabel>(panel, "m_LabelCurrencyCostAmount").text);
		Field<GameObject>(panel, "m_wishButton").SendMessage("OnClick");
		Assert.Equal(30 - cost, currencies.Amber);
		Assert.Equal(EEquipmentItemCategory.Enchanted, well.PendingWishItem.equipmentItemCategory);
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
		// Past the guided tutorial and the third quest, which the first objective asks for; the
		// next, a dynamic mission's, comes with the tutorial's step that brings the first one.
		App app = ReturningPlayer.Start(() =>
		{
			App newGame = GameFixture.StartNewGame();
			newGame.MissionManager.Debug_SetQuestMission("4");
			newGame.ObjectiveManager.Activate();
			return newGame;
		}, "ExplainDynamicMission");
		Currencies currencies = app.LRPlayer.Currencies;
		ObjectiveManager objectives = app.ObjectiveManager;
		Assert.Equal(1, objectives.CurrentObjective.ID);
		Assert.False(objectives.IsObjectiveComplete(133));

		// The tutorial's Wood mission, brought by its villager and won from the map (its wood kept
		// in a storehouse), completes it.
		Engine.RunUntil(() => MissionTests.TapDialog() || app.TutorialManager.IsDynamicTutorialCompleted("ExplainDynamicMission"), 10f);
		Mission wood = app.MissionManager.GetDynamicMissionAtSlot(MissionSlot.One);
		Assert.Equal(RewardType.Wood, wood.Reward.type);
		currenciesForBuilding(app);
		TownTests.BuildAndOpen("Storehouse_00");
		MenuManager.Instance.Exit();
		Assert.False(objectives.IsObjectiveComplete(1));
		MissionTests.BringDynamicMission(app, wood);
		MissionTests.RaidFromTheMap(app, wood);
		MissionTests.WinPage();
		MissionTests.BackToTheTown(app);
		Assert.True(objectives.IsObjectiveComplete(1));
		int toCollect = objectives.GetNumberOfRewardsToCollect();

		// Liking the game's page completes the objective that asks for it.
		SocialManager.Instance.LikeFacebook();
		Assert.True(objectives.IsObjectiveComplete(133));
		Assert.Equal(toCollect + 1, objectives.GetNumberOfRewardsToCollect());

		// Collecting amber counts toward the amber achievement, whose first tier then unlocks.
		LRAchievement amberAchievement = app.LRAchievementManager.GetAchievement(0);
		int reached = -1;
		LRAchievementManager.OnAchievementComplete += (a, n) => reached = a.Data.id;
		int toFirstTier = Math.Max(1, amberAchievement.StepTarget(0) - app.Gamestats.GetStat(Gamestats.StatTotal.TotalGoldCollected));
		currencies.GainCurrency(Currencies.Type.Amber, toFirstTier, Currencies.IncomeContext.Cheat, "Test");
		Assert.Equal(0, reached);
		Assert.True(amberAchievement.HasNewAchievementCompleted);
		Assert.Equal(1, app.LRAchievementManager.GetNumberOfAchievementsToCollect(AchievementCategory.Combat));

		// A wish made reaches the first tier of the wish achievement.
		LRAchievement wishAchievement = app.LRAchievementManager.GetAchievement(1);
		app.Gamestats.IncrementStat(Gamestats.StatTotal.WishAmberCompleted, wishAchievement.StepTarget(0));

		// The goals panel, from the top bar: the mission's objective shows its step ticked; each
		// objective's reward is collected with its row's button.
		int amber = currencies.Amber;
		app.LRPlayer.GUIStatusBar.transform.Find("Goals").gameObject.SendMessage("OnClick");
		Engine.RunFrames(3);
		ObjectivePanelContent panel = (ObjectivePanelContent)((PanelMenu)MenuManager.Instance.ActiveMenu).Content;
		foreach (int id in new[] { 1, 133 })
		{
			ObjectiveGridItem objectiveRow = Array.Find(panel.GetComponentsInChildren<ObjectiveGridItem>(true), x => Field<Objective>(x, "m_objective").ID == id);
			UICheckbox step = Field<UICheckbox[]>(objectiveRow, "m_steps")[0];
			Assert.True(step.isChecked);
			Assert.Equal(Field<Objective>(objectiveRow, "m_objective").Steps[0].Description, step.transform.Find("Label").GetComponent<UILabel>().text);
			objectiveRow.transform.Find("CollectButton").gameObject.SendMessage("OnClick");
			Engine.RunFor(2f);
			amber += app.GameDB.QueryMainObjectiveReward(id).RewardAmount;
			Assert.Equal(amber, currencies.Amber);
		}
		Assert.Equal(toCollect - 1, objectives.GetNumberOfRewardsToCollect());

		// The achievements' tab: the first tier's reward is collected with the row's button, and the
		// row moves on to the next tier.
		currencies.SetCurrency(Currencies.Type.Silver, 0);
		Array.Find(panel.GetComponentsInChildren<UITabButton>(true), t => t.TabId == "Achievements0").SendMessage("OnClick");
		Engine.RunFrames(2);
		AchievementGridItem achievementRow = Array.Find(panel.GetComponentsInChildren<AchievementGridItem>(true), x => x.AchievementID == 0);
		Assert.Equal(RewardType.Silver, amberAchievement.RewardType);
		int reward = amberAchievement.RewardAmount;
		achievementRow.transform.Find("CollectButton").gameObject.SendMessage("OnClick");
		Engine.RunFor(2f);
		Assert.Equal(reward, currencies.Silver);
		Assert.Equal(1, amberAchievement.StepCollected);
		Assert.False(amberAchievement.HasNewAchievementCompleted);
		Assert.EndsWith("/" + amberAchievement.StepTarget(1), Field<UILabel>(achievementRow, "m_progressLabel").text);

		// The map achievements' tab: the wish achievement's reward is paid too.
		Array.Find(panel.GetComponentsInChildren<UITabButton>(true), t => t.TabId == "Achievements1").SendMessage("OnClick");
		Engine.RunFrames(2);
		reward += wishAchievement.RewardAmount;
		Array.Find(panel.GetComponentsInChildren<AchievementGridItem>(true), x => x.AchievementID == 1).transform.Find("CollectButton").gameObject.SendMessage("OnClick");
		Engine.RunFor(2f);
		Assert.Equal(reward, currencies.Silver);
		Assert.Equal(1, wishAchievement.StepCollected);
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
	public void FirstStartOfADayGivesThatDaysReward()
	{
		// Past the guided tutorial, with its step of the first daily reward to come.
		App app = ReturningPlayer.Start(null, "FirstDailyReward");
		Currencies currencies = app.LRPlayer.Currencies;
		int tokens = currencies.Tokens;
		int given = 0;
		Action onReward = () => given++;
		DailyRewardsManager.OnDailyReward += onReward;
		try
		{
			// The first daily reward comes home with the first dynamic mission won past the eighth
			// location.
			app.MissionManager.Debug_SetQuestMission("9");
			Mission mission = MissionTests.SpawnActiveDynamicMission(app, app.GameDB.GetAllDynamicMissions()[0], "2");
			MissionTests.RaidFromTheMap(app, mission);
			MissionTests.WinPage();
			MissionTests.BackToTheTown(app);
			Assert.Equal(1, given);
			Assert.True(TreeManager.Instance.DailyRewardManager.FirstDailyRewardGiven);

			// The tutorial's step: the well opens. The player quits there and comes back, to the step
			// again: the well opens, the player taps it, then its token wish; the item wished goes
			// to the storehouse.
			WishingWell well = TreeManager.Instance.BuildingGraph.WishingWell;
			Assert.True(Engine.RunUntil(() => well.WishingEnabled, 30f), "the well did not open");
			List<string> exceptions = TownTests.WatchExceptions();
			app = GameFixture.Restart();
			Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
			currencies = app.LRPlayer.Currencies;
			Tutorial.TutorialStep step = app.TutorialManager.GetDynamicTutorialStep("FirstDailyReward");
			Assert.True(Engine.RunUntil(() => TutorialTests.Play(step.CurrentAction) || app.TutorialManager.IsDynamicTutorialCompleted("FirstDailyReward"), 60f),
				"stuck at " + (step.CurrentAction != null ? step.CurrentAction.GetType().Name : "-"));
			well = TreeManager.Instance.BuildingGraph.WishingWell;
			Assert.True(well.WishingEnabled);
			Assert.Equal(tokens + app.GameDB.DailyRewardTokens() - app.GameDB.WishWithTokensCost(), currencies.Tokens);
			Assert.Null(well.PendingWishItem);
			// The commands and the panels are back: the well's radial opens its wish panel.
			Assert.True(MenuManager.Instance.MapPanelVisible);
			Assert.True(app.LRPlayer.GUIStatusBar.gameObject.activeSelf);
			OpenFromRadial<MainPanelWishingWellContent>(well, "BuildingSecondaryFunction");

			// A day later, the first start gives that day's reward; another start on the same day
			// gives nothing more.
			tokens = currencies.Tokens;
			SetField(TreeManager.Instance.DailyRewardManager, "m_lastDailyRewardTime", app.GameTimer.GetUserLocalTime().AddDays(-1));
			app = GameFixture.Restart();
			Assert.Equal(2, given);
			Assert.Equal(tokens + app.GameDB.DailyRewardTokens(), app.LRPlayer.Currencies.Tokens);
			TreeManager.Instance.DailyRewardManager.Initialise();
			Assert.Equal(2, given);
		}
		finally
		{
			DailyRewardsManager.OnDailyReward -= onReward;
		}
	}

	// Buys a building, places it, lets the builders finish it and collects its ribbon.
	private static Building Build(App app, string name)
	{
		currenciesForBuilding(app);
		BuildingDescription desc = app.GameDB.GetBuildingDescription(name);
		int count = TreeManager.Instance.BuildingGraph.GetNumBuildingsOfType(desc.Type);
		new CmdPurchaseBuilding { BuildingDesc = desc }.Execute();
		Draggable.Instance.m_OptionsButtonsTick.GetComponentInChildren<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(2);
		List<Building> buildings = TreeManager.Instance.BuildingGraph.GetBuildingsFromType(desc.Type);
		Assert.Equal(count + 1, buildings.Count);
		Building building = buildings[count];
		app.GameTimer.SkipTime(TimeSpan.FromMinutes(desc.BuildTime));
		Engine.RunFrames(3);
		new CmdSelectBuilding { Building = building }.Execute();
		Engine.RunFrames(2);
		Assert.True(building.IsOperational());
		return building;
	}

	// Whether the builders' yard panel, opened from the yard, lets the player buy the building.
	private static bool YardOffers(string name)
	{
		BuildersYardPanelContent panel = OpenFromRadial<BuildersYardPanelContent>(TreeManager.Instance.BuildingGraph.BuildersYard, "BuildingPrimaryFunction");
		BuildingItemController row = Array.Find(panel.GetComponentsInChildren<BuildingItemController>(true), x => x.Data != null && x.Data.name == name);
		Assert.NotNull(row);
		bool offered = row.GetComponent<GridItem>().ActionEnabled;
		MenuManager.Instance.Exit();
		Engine.RunFrames(2);
		return offered;
	}

	[Fact]
	public void NewBuildingsRaiseTheFameLevelWhichUnlocksBuildings()
	{
		App app = ReturningPlayer.StartAtQuest("3");
		app.CommandManager.HookCommands(null);
		LRPlayer player = app.LRPlayer;
		Assert.Equal(1, player.FameLevel);
		Assert.Empty(app.GameDB.ListBuildingUnlockedByFameLevel(1));
		int newLevel = -1;
		Action<int> onLevelUp = l => newLevel = l;
		LRPlayer.OnFameLevelUp += onLevelUp;
		try
		{
			// A second bakery (its blueprint won on quest 3) waits for the next fame level, which new
			// buildings bring.
			MissionTests.WinQuest(app);
			Build(app, "Bakery_00");
			Assert.False(YardOffers("Bakery_00"));
			int points = player.FamePoints;
			Build(app, "ArcheryTraining_00");
			Assert.Equal(points + app.GameDB.GetBuildingDescription("ArcheryTraining_00").famePoints, player.FamePoints);
			Build(app, "FletcherHouse_00");
			Assert.Equal(2, player.FameLevel);
			Assert.Equal(2, newLevel);
			Assert.Contains(app.GameDB.ListBuildingUnlockedByFameLevel(2), d => d.Type == Building.eBuildingType.eBakery);
			Assert.True(YardOffers("Bakery_00"));
		}
		finally
		{
			LRPlayer.OnFameLevelUp -= onLevelUp;
		}
	}

	[Fact]
	public void WantedLevelRisesWithWinsAndFallsWithTime()
	{
		App app = ReturningPlayer.Start(null, "wantedLevelSystemUnlock");
		// The quest that unlocks the wanted level won: the map opens on its unlock step, whose
		// dialogs are tapped away, and which gives the first point; the map's tree button leads home.
		WantedLevelSystem wanted = app.MissionManager.WantedLevelSystem;
		app.MissionManager.Debug_SetQuestMission("9");
		wanted.OnMissionFinished(app.MissionManager.CurrentQuestMission, true);
		app.MissionManager.Debug_SetQuestMission("10");
		List<string> exceptions = TownTests.WatchExceptions();
		UiTests.Click(MenuManager.Instance.m_mapPanel.transform.Find("MapButtonRoot").gameObject);
		// A special offer shown first is declined, and the button tapped again.
		SpecialOfferPopup offer = UnityEngine.Object.FindObjectOfType<SpecialOfferPopup>();
		if (offer != null)
		{
			Engine.RunFrames(2);
			UiTests.Click(offer.transform.Find("CancelButton").gameObject);
			UiTests.Click(MenuManager.Instance.m_mapPanel.transform.Find("MapButtonRoot").gameObject);
		}
		Assert.True(Engine.RunUntil(() =>
		{
			// The step waits on the game's clock, which runs on a device: here it follows the frames.
			app.GameTimer.SkipTime(TimeSpan.FromSeconds(Time.deltaTime));
			MenuManager.Instance.CloseDialogBox();
			return app.TutorialManager.IsDynamicTutorialCompleted("wantedLevelSystemUnlock");
		}, 60f), "the wanted level's step did not end");
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
		Assert.True(wanted.IsEnabled);
		Assert.Equal(1, wanted.WantedPoints);
		UiTests.Click(MapController.GetInstance().transform.Find("MapTreeButton").gameObject);
		Assert.True(Engine.RunUntil(() => Scenes.InTree(), 60f), "the town did not open again");
		Mission mission = app.MissionManager.CurrentQuestMission;
		for (int i = 0; i < 3; i++)
		{
			wanted.OnMissionFinished(mission, true);
		}
		Assert.Equal(4, wanted.WantedPoints);
		Assert.Equal(1, wanted.WantedLevel);

		// Each decrease period without a win takes a point away, in the town's frames.
		app.GameTimer.SkipTime(TimeSpan.FromMinutes(app.GameDB.MissionsGlobal.wantedPointsDecreaseFrequency * 2 + 1));
		Engine.RunFrames(3);
		Assert.Equal(2, wanted.WantedPoints);
		Assert.Equal(0, wanted.WantedLevel);

		// The points and their decrease timer are kept across a restart.
		app = GameFixture.Restart();
		Assert.Equal(2, app.MissionManager.WantedLevelSystem.WantedPoints);
		float frequency = app.GameDB.MissionsGlobal.wantedPointsDecreaseFrequency;
		Assert.InRange(app.MissionManager.WantedLevelSystem.RemainingDecreaseWantedPointsTimerMinutes(), frequency - 1f, frequency);
	}
}
