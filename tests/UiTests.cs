using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class UiTests
{
	// Job 27: the top bar's pause button opens the options; each page opens from its tab and its
	// switches take effect (music volume, a notification kind, the cheat page's buttons); the cancel
	// button closes the menu.
	[Fact]
	public void OptionsPagesOpenAndTheirSwitchesTakeEffect()
	{
		App app = GameFixture.StartNewGame();
		CloseWhatTheStartOpened();

		Click(StatusBarButton("Button_Pause"));
		Engine.RunFrames(3);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.ePauseMenu));
		OptionsPanelContent options = ActivePanel<OptionsPanelContent>();

		OptionsSoundSocialPage sound = options.GetComponentInChildren<OptionsSoundSocialPage>();
		Assert.NotNull(sound);
		sound.transform.Find("MusicSlider").GetComponent<UISlider>().sliderValue = 0.25f;
		Assert.Equal(0.25f, Options.Instance.MusicVolume, 3);
		sound.transform.Find("SoundFXSlider").GetComponent<UISlider>().sliderValue = 0.5f;
		Assert.Equal(0.5f, Options.Instance.MasterVolume, 3);

		OpenTab(options, "Notifications");
		OptionsNotificationsPage notifications = options.GetComponentInChildren<OptionsNotificationsPage>();
		Assert.NotNull(notifications);
		bool wasActive = app.NotificationManager.IsNotificationActive(NotificationType.TrainingComplete);
		Click(notifications.transform.Find("TrainingCompleteCheckbox").gameObject);
		Assert.Equal(!wasActive, app.NotificationManager.IsNotificationActive(NotificationType.TrainingComplete));

		OpenTab(options, "Credits");
		Assert.NotNull(options.GetComponentInChildren<OptionsCreditsPage>());
		// The Legal page's policy and support buttons open their addresses (the engine stand-in
		// prints what OpenURL is given); the legal button opens the address its label shows.
		OpenTab(options, "Legal");
		OptionsLegalPage legal = options.GetComponentInChildren<OptionsLegalPage>();
		Assert.NotNull(legal);
		List<string> exceptions = TownTests.WatchExceptions();
		System.IO.TextWriter console = System.Console.Out;
		System.IO.StringWriter opened = new System.IO.StringWriter();
		System.Console.SetOut(opened);
		Click(legal.transform.Find("PolicyButton").gameObject);
		Click(legal.transform.Find("SupportButton").gameObject);
		Click(legal.transform.Find("LegalButton").gameObject);
		System.Console.SetOut(console);
		Assert.Contains("Application.OpenURL: http://policy.example/?a=PrivacyPolicyAU", opened.ToString());
		Assert.Contains("Application.OpenURL: http://www.studio.example/support/", opened.ToString());
		UILabel legalLink = legal.transform.Find("LegalButton").GetComponentInChildren<UILabel>();
		Assert.NotNull(legalLink);
		Assert.False(string.IsNullOrEmpty(legalLink.text));
		Assert.Contains("Application.OpenURL: " + legalLink.text, opened.ToString().Split(System.Environment.NewLine));
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));

		// The cheat page's cheats button shows the town's cheats: the villager button seats a new
		// villager at the camp, the amber and silver buttons add theirs.
		OpenTab(options, "Cheats");
		OptionsCheats cheats = options.GetComponentInChildren<OptionsCheats>();
		Assert.NotNull(cheats);
		Click(cheats.transform.Find("ShowCheats").gameObject);
		Transform town = cheats.transform.Find("m_CheatsMenuTree");
		Assert.True(town.gameObject.activeInHierarchy);
		Campfire camp = TreeManager.Instance.BuildingGraph.Campfire;
		int waiting = camp.GetNumWaiting();
		Click(town.Find("ToggleVillager").gameObject);
		Assert.Equal(waiting + 1, camp.GetNumWaiting());
		// With the villagers' seats taken and the hero's free, it seats nobody.
		while (camp.GetNumWaiting() < Campfire.kHeroSeatIndex)
		{
			Click(town.Find("ToggleVillager").gameObject);
		}
		Click(town.Find("ToggleVillager").gameObject);
		Assert.Equal(Campfire.kHeroSeatIndex, camp.GetNumWaiting());
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
		int amber = app.LRPlayer.Currencies.Amber;
		Click(town.Find("Add50Gold").gameObject);
		Assert.Equal(amber + 5000, app.LRPlayer.Currencies.Amber);
		int silver = app.LRPlayer.Currencies.Silver;
		Click(town.Find("Add50Silver").gameObject);
		Assert.Equal(silver + 50000, app.LRPlayer.Currencies.Silver);

		Cancel();
		Assert.False(MenuManager.Instance.HasMenuActive);
		Assert.False(options.gameObject.activeSelf);
	}

	// Job 28: back in the town with a won mission's reward still to collect, past the prompt's
	// mission, the like-me prompt shows; its like button records the answer and the reward is
	// handed over once it closes. The rate-me prompt records each of its three answers, and gives
	// its Amber for a rating.
	[Fact]
	public void RateAndLikePromptsShowWhenDueAndRecordTheAnswer()
	{
		App app = ReturningPlayer.Start();
		LikeMe likeMe = TreeManager.Instance.ReminderPopups.OfType<LikeMe>().Single();
		RateMe rateMe = TreeManager.Instance.ReminderPopups.OfType<RateMe>().Single();
		Assert.Null(Object.FindObjectOfType<LikeMePanel>());

		// The prompt's mission (3) won, its reward waiting when the town opens again.
		app.MissionManager.Debug_SetQuestMission("3");
		app.MissionManager.Debug_CompleteCurrentQuestMission();
		app = GameFixture.Restart();
		likeMe = TreeManager.Instance.ReminderPopups.OfType<LikeMe>().Single();
		LikeMePanel likePanel = Object.FindObjectOfType<LikeMePanel>();
		Assert.NotNull(likePanel);
		Assert.False(MenuManager.Instance.m_mapPanel.activeSelf);
		Assert.True(app.MissionRewardsManager.HasPendingMissionReward());
		Click(likePanel.transform.Find("ConfirmButton").gameObject);
		Engine.RunFor(1f);
		Assert.Equal(ReminderPopupResponse.Yes, likeMe.Response);
		Assert.False(likeMe.ShouldShowPrompt());
		Assert.False(app.MissionRewardsManager.HasPendingMissionReward() && Object.FindObjectOfType<ToastPanel>() == null);

		rateMe = TreeManager.Instance.ReminderPopups.OfType<RateMe>().Single();
		int amber = app.LRPlayer.Currencies.Amber;
		// The popup's confirm button is "remind me later", its cancel button "no".
		foreach (string button in new[] { "ConfirmButton", "CancelButton", "RateButton" })
		{
			rateMe.ShowPrompt(null);
			Engine.RunFrames(2);
			Click(Object.FindObjectOfType<RateMePanel>().transform.Find(button).gameObject);
			Engine.RunFor(1f);
		}
		Assert.Equal(ReminderPopupResponse.Yes, rateMe.Response);
		Assert.Equal(amber + app.GameDB.QueryRateMeData("RateMe_Data").RewardQuantity, app.LRPlayer.Currencies.Amber);
	}

	// Job 29, the town: the top bar's panels (villager search, objectives, fame and wanted levels,
	// store), a building's radial menu and its main panel, and a villager's equipment open from
	// their buttons and close again.
	[Fact]
	public void TownPanelsOpenFromTheirButtonsAndClose()
	{
		App app = GameFixture.StartNewGame();
		CloseWhatTheStartOpened();

		// Each shows the game's data: the villagers, the objectives, the store's packages.
		OpenFromButton("Button_VillagerSearch");
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.ePopupVillagerSearchMenu));
		Assert.Equal(app.CharacterManager.GetAllTreeInhabitants(false).Count, ActivePanel<VillagerSelectPanelContent>().GetComponentsInChildren<VillagerSelectItem>().Length);
		CancelAndCheckClosed();

		OpenFromButton("Goals");
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.ePopupObjectives));
		Assert.NotEmpty(ActivePanel<ObjectivePanelContent>().GetComponentsInChildren<ObjectiveGridItem>());
		CancelAndCheckClosed();

		OpenFromButton("Button_Fame");
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eInfoMenu));
		Assert.NotNull(MenuManager.Instance.ActiveMenu.InfoPanel.Content.GetComponent<FameLevelInfoPanel>());
		CancelAndCheckClosed();

		OpenFromButton("Button_Wanted");
		Assert.NotNull(MenuManager.Instance.ActiveMenu.InfoPanel.Content.GetComponent<WantedLevelInfoPanel>());
		CancelAndCheckClosed();

		OpenFromButton("Button_IAP");
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eIAPMenu));
		Assert.Equal(app.GameDB.GetAllIAPPackages().Count, ActivePanel<InAppPurchasePanelContent>().GetComponentsInChildren<IAPItemController>().Length);
		CancelAndCheckClosed();

		// A building: its radial menu, then its main panel from the radial's button of its function.
		Building yard = TreeManager.Instance.BuildingGraph.BuildersYard;
		MenuManager.Instance.ShowBuildingMenu(yard);
		Engine.RunFrames(3);
		RadialMenu radial = MenuManager.Instance.ActiveMenu as RadialMenu;
		Assert.NotNull(radial);
		Click(Enumerable.Range(0, radial.ButtonCount).Select(i => radial.GetRadialButton(i)).First(b => b.name == "BuildingPrimaryFunction"));
		Engine.RunFrames(3);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eBuildingPrimaryMenu));
		Assert.NotEmpty(ActivePanel<BuildersYardPanelContent>().GetComponentsInChildren<BuildingItemController>(true));
		CancelAndCheckClosed();

		// A villager: its radial menu, then its equipment panel.
		Character robin = app.CharacterManager.GetCharacter("Robin");
		MenuManager.Instance.ShowVillagerRadialMenu(robin, robin.GetController().gameObject);
		Engine.RunFrames(3);
		radial = MenuManager.Instance.ActiveMenu as RadialMenu;
		radial.SendMessage("EquipCharacter");
		Engine.RunFrames(3);
		Assert.NotNull(ActivePanel<EquipPanelContent>());
		Cancel();
		Assert.False(MenuManager.Instance.HasMenuActive);

		// The same villager's special powers.
		MenuManager.Instance.ShowVillagerRadialMenu(robin, robin.GetController().gameObject);
		Engine.RunFrames(3);
		MenuManager.Instance.ActiveMenu.SendMessage("CharacterSpecialPowerSelect");
		Engine.RunFrames(3);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eCharacterSpecialPowersMenu));
		Assert.NotNull(ActivePanel<SpecialPowersPanelContent>());
		Cancel();
		Assert.False(MenuManager.Instance.HasMenuActive);
	}

	// Job 29, the map: the town's map button is not on it; the raid button of a quest marker far
	// enough on the map opens the troop selection, and its cancel button closes it; the map's tree
	// button leads back to the town.
	[Fact]
	public void MapTroopSelectionOpensFromTheRaidButtonAndCloses()
	{
		App app = GameFixture.StartNewGame();
		CloseWhatTheStartOpened();

		app.MissionManager.Debug_SetQuestMission("4");
		app.LRPlayer.NoteReadyToLeaveTree(true);
		if (!app.LRPlayer.IsReadyToLeaveTree())
		{
			Engine.Step();
			app.LRPlayer.NoteReadyToLeaveTree(true);
		}
		Assert.True(Engine.RunUntil(() => app.IsInState("Map") && MapController.GetInstance() != null, 60f), "the map did not open");
		// The map plays the step from the last completed quest marker to the current one.
		Engine.RunFor(1f);
		Assert.True(Engine.RunUntil(() => !MapController.GetInstance().HasMapAnimationRunning(), 60f), "the map's animations did not end");
		// The town's map button stayed in the town.
		Assert.Null(GameObject.Find("MapButtonRoot"));
		MenuManager.Instance.CloseDialogBox(true);
		LevelMarkerQuest marker = Object.FindObjectsOfType<LevelMarkerQuest>().First(m => m.name == "LevelMarker4");
		Vector3 screen = Camera.main.WorldToScreenPoint(marker.transform.position);
		UICamera.lastTouchPosition = new Vector2(screen.x, screen.y);
		UICamera.Notify(null, "OnClick", null);
		Engine.Step();
		Click(Object.FindObjectOfType<MapMissionInfoPanel>().RaidButtonTransform.gameObject);
		Engine.RunFrames(3);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eMapMenu));
		Assert.NotNull(ActivePanel<TroopsSelectionPanel>());
		Cancel();
		Assert.False(MenuManager.Instance.HasMenuActive);
		Click(MapController.GetInstance().transform.Find("MapTreeButton").gameObject);
		Assert.True(Engine.RunUntil(() => Scenes.InTree(), 60f), "the town did not open again");
	}

	// Job 29, the buildings of jobs 8 to 13: the main panel of the academy, a bakery, a weapon
	// workshop, the research lab, the trading post and the wishing well opens from the button of
	// the radial menu that a tap on the building opens, shows the building's items, and its cancel
	// button closes it; the trader's stall opens as its button opens it; finished buildings' radials,
	// a crafting house's Hurry while it is built, a villager's house button.
	[Fact]
	public void BuildingPanelsOpenFromTheirRadialMenusAndClose()
	{
		App app = GameFixture.StartNewGame();
		CloseWhatTheStartOpened();
		app.CommandManager.HookCommands(null);
		BuildingGraph graph = TreeManager.Instance.BuildingGraph;
		TrainingBuilding academy = (TrainingBuilding)Build(app, "ArcheryTraining_00");
		CraftBuilding bakery = (CraftBuilding)Build(app, "Bakery_00");
		CraftBuilding fletcher = (CraftBuilding)Build(app, "FletcherHouse_00");
		Building lab = Build(app, "Research_00");
		graph.TradingPost.Unlock();
		graph.WishingWell.WishingEnabled = true;
		Engine.RunFrames(2);

		// The academy's classes; the selected one's text in the academy's info box.
		TrainingPanelContent training = OpenFromRadial<TrainingPanelContent>(academy, "BuildingPrimaryFunction");
		Assert.NotEmpty(training.GetComponentsInChildren<AcademyItemController>(true));
		Assert.Equal(StringLocalisation.Localise(training.GetComponentsInChildren<AcademyItemController>(true)[0].Data.description), training.InfoPanel.Content.GetComponent<TrainingBuildingInfo>().descriptionLbl.text);
		CancelAndCheckClosed();

		FoodCraftPanelContent food = OpenFromRadial<FoodCraftPanelContent>(bakery, "BuildingPrimaryFunction");
		Assert.Equal(bakery.CraftableItems.Values.Sum(x => x.Count), food.GetComponentsInChildren<BakeryItemController>(true).Count(x => x.Data != null));
		CancelAndCheckClosed();

		WeaponCraftPanelContent weapons = OpenFromRadial<WeaponCraftPanelContent>(fletcher, "BuildingPrimaryFunction");
		Assert.Equal(fletcher.CraftableItems.Values.Sum(x => x.Count), weapons.GetComponentsInChildren<WeaponCraftItemController>(true).Count(x => x.Data != null));
		CancelAndCheckClosed();

		ResearchPanelContent research = OpenFromRadial<ResearchPanelContent>(lab, "BuildingPrimaryFunction");
		Assert.NotEmpty(research.GetComponentsInChildren<ResearchGridItem>(true));
		CancelAndCheckClosed();

		TradingPostPanelContent post = OpenFromRadial<TradingPostPanelContent>(graph.TradingPost, "BuildingPrimaryFunction");
		Assert.Equal(graph.TradingPost.GetCurrentTradeRequests().Count(x => x != null), post.GetComponentsInChildren<TradingPostItemController>(true).Count(x => x.TradeRequest != null));
		CancelAndCheckClosed();

		// The wishing well: a wish with Amber from its first button, with tokens from its second.
		MainPanelWishingWellContent well = OpenFromRadial<MainPanelWishingWellContent>(graph.WishingWell, "BuildingPrimaryFunction");
		Assert.Equal("[amber] " + graph.WishingWell.GetCachedWishCost(Currencies.Type.Amber), Field<UILabel>(well, "m_LabelCurrencyCostAmount").text);
		CancelAndCheckClosed();
		well = OpenFromRadial<MainPanelWishingWellContent>(graph.WishingWell, "BuildingSecondaryFunction");
		Assert.Equal("[token] " + graph.WishingWell.GetCachedWishCost(Currencies.Type.Tokens), Field<UILabel>(well, "m_LabelCurrencyCostAmount").text);
		CancelAndCheckClosed();

		// The trader's stall, as the trader's radial menu opens it.
		MenuData trader = new MenuData();
		trader.MenuDesc = GUIMenuDatabase.Instance.GUITraderMenu;
		MenuManager.Instance.ShowMenu(MenuManager.eMenus.eTraderMenu, trader, false);
		Engine.RunFrames(5);
		Assert.NotEmpty(ActivePanel<TraderPanelContent>().GetComponentsInChildren<TraderGridItem>(true).Where(x => x.Data != null));
		CancelAndCheckClosed();

		// The yard's, the academy's, the town square's and the player's house's radials: no Hurry
		// with nothing to hurry, and each button shown (but Move, which picks the building up) opens
		// the menu it names, which closes again, with no error.
		List<string> exceptions = TownTests.WatchExceptions();
		var named = new Dictionary<string, MenuManager.eMenus> { { "BuildingPrimaryFunction", MenuManager.eMenus.eBuildingPrimaryMenu }, { "Upgrade", MenuManager.eMenus.eUpgradeMenu }, { "UpgradeBuilder", MenuManager.eMenus.eBuildersYardUpgrade } };
		foreach (Building building in new[] { graph.BuildersYard, academy, graph.GetBuildingsFromType(Building.eBuildingType.eTownSquare).Single(), graph.GetPlayerHouse() })
		{
			new CmdSelectBuilding { Building = building }.Execute();
			Engine.RunFrames(3);
			RadialMenu radial = (RadialMenu)MenuManager.Instance.ActiveMenu;
			string[] shown = Enumerable.Range(0, radial.ButtonCount).Select(radial.GetRadialButton).Where(b => b.activeSelf && b.name != "MoveBuilding").Select(b => b.name).ToArray();
			Assert.DoesNotContain("Hurry", shown);
			CancelAndCheckClosed();
			foreach (string function in shown)
			{
				OpenFromRadial<PanelContent>(building, function);
				Assert.True(MenuManager.Instance.IsCurrentActiveMenu(named[function]), building.Desc.name + " " + function);
				CancelAndCheckClosed();
			}
		}

		// A crafting house being built is hurried from its radial.
		Building sawmill = TownTests.PlaceNewBuilding("Sawmill_00");
		Click(OpenFromRadial<HurryBuildingContent>(sawmill, "Hurry").hurryButton.gameObject);
		Engine.RunFrames(2);
		Assert.False(sawmill.IsHavingWorkDone());

		// A villager's house button sends him home, where the camera turns.
		Character robin = app.CharacterManager.GetCharacter("Robin");
		TreeCamera camera = Camera.main.GetComponent<TreeCamera>();
		Assert.False(camera.IsZoomedIn);
		robin.Avatar.Controller.GetComponent<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(3);
		RadialMenu villager = (RadialMenu)MenuManager.Instance.ActiveMenu;
		Click(Enumerable.Range(0, villager.ButtonCount).Select(villager.GetRadialButton).Single(b => b.name == "MoveCharacterIntoHouse"));
		Engine.RunFor(2f);
		Assert.Same(robin.GetHouse(), robin.Avatar.GetCurrentBuilding());
		Assert.True(camera.IsZoomedIn);
		Assert.Equal(robin.GetHouse().UnityObject.transform.position.y, camera.transform.position.y);
		Assert.False(MenuManager.Instance.HasMenuActive);
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
	}

	// A menu opened over another one freezes it; going back resumes it, and leaving closes both.
	[Fact]
	public void MenuOpenedOverAnotherGoesBackToIt()
	{
		GameFixture.StartNewGame();
		CloseWhatTheStartOpened();

		OpenFromButton("Goals");
		ObjectivePanelContent objectives = ActivePanel<ObjectivePanelContent>();
		MenuManager.Instance.OpenIAPMenu(objectives.gameObject, Currencies.ExpenditureContext.Invalid, true);
		Engine.RunFrames(3);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eIAPMenu));
		Assert.False(objectives.gameObject.activeSelf);

		Cancel();
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.ePopupObjectives));
		Assert.True(objectives.gameObject.activeSelf);

		MenuManager.Instance.OpenIAPMenu(objectives.gameObject, Currencies.ExpenditureContext.Invalid, true);
		Engine.RunFrames(3);
		MenuManager.Instance.Exit();
		Engine.RunFrames(1);
		Assert.False(MenuManager.Instance.HasMenuActive);
		Assert.False(objectives.gameObject.activeSelf);
	}

	// The dialog box pauses the game while shown and tells its caller when it is closed.
	[Fact]
	public void DialogBoxPausesAndReportsItsClosing()
	{
		App app = GameFixture.StartNewGame();
		CloseWhatTheStartOpened();
		bool closed = false;

		MenuManager.Instance.ShowDialogBox("Hello", "Robin", () => closed = true, false, true, true);
		Engine.RunFrames(1);
		Assert.True(MenuManager.Instance.DialogBoxActive);
		Assert.True(app.GameTimer.IsPaused);

		Click(Object.FindObjectOfType<DialogBox>().gameObject);
		Engine.RunFrames(1);
		Assert.True(closed);
		Assert.False(MenuManager.Instance.DialogBoxActive);
		Assert.False(app.GameTimer.IsPaused);
	}

	#region Player's hands

	// Leaves the dialogs and menus that the start of the game (its tutorial) put up, and gives
	// the player the top bar, which the tutorial keeps disabled.
	internal static void CloseWhatTheStartOpened()
	{
		MenuManager.Instance.CloseDialogBox(true);
		MenuManager.Instance.Exit();
		MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(true);
		Engine.RunFrames(2);
	}

	internal static GameObject StatusBarButton(string name)
	{
		return MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.transform.Find(name).gameObject;
	}

	internal static void Click(GameObject button)
	{
		button.SendMessage("OnClick");
	}

	static void OpenFromButton(string button)
	{
		Click(StatusBarButton(button));
		Engine.RunFrames(3);
	}

	static void CancelAndCheckClosed()
	{
		Cancel();
		Assert.False(MenuManager.Instance.HasMenuActive);
	}

	// The cancel button of the active menu's info panel.
	static void Cancel()
	{
		Menu menu = MenuManager.Instance.ActiveMenu.GetComponent<Menu>();
		Click(menu.InfoPanel.cancelBtnMsg.gameObject);
		Engine.RunFrames(2);
	}

	internal static void OpenTab(GridPanelContent panel, string tabId)
	{
		UITabButton tab = panel.GetComponentsInChildren<UITabButton>(true).First(t => t.TabId == tabId);
		Click(tab.gameObject);
		Engine.RunFrames(2);
	}

	// Buys a building, places it, lets the builders finish it and collects its ribbon.
	internal static Building Build(App app, string name)
	{
		Currencies purse = app.LRPlayer.Currencies;
		purse.SetCurrency(Currencies.Type.Silver, 100000);
		purse.SetCurrency(Currencies.Type.Wood, 100000);
		purse.SetCurrency(Currencies.Type.Stone, 100000);
		BuildingDescription desc = app.GameDB.GetBuildingDescription(name);
		System.Collections.Generic.List<Building> before = TreeManager.Instance.BuildingGraph.GetBuildingsFromType(desc.Type);
		new CmdPurchaseBuilding { BuildingDesc = desc }.Execute();
		Draggable.Instance.m_OptionsButtonsTick.GetComponentInChildren<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(2);
		Building building = TreeManager.Instance.BuildingGraph.GetBuildingsFromType(desc.Type).Except(before).Single();
		app.GameTimer.SkipTime(System.TimeSpan.FromMinutes(desc.BuildTime));
		Engine.RunFrames(3);
		new CmdSelectBuilding { Building = building }.Execute();
		Engine.RunFrames(2);
		Assert.True(building.IsOperational());
		return building;
	}

	// A tap on the building, then the radial menu's button of that function.
	static T OpenFromRadial<T>(Building building, string function) where T : PanelContent
	{
		new CmdSelectBuilding { Building = building }.Execute();
		Engine.RunFrames(3);
		RadialMenu radial = MenuManager.Instance.ActiveMenu as RadialMenu;
		Assert.NotNull(radial);
		Click(Enumerable.Range(0, radial.ButtonCount).Select(i => radial.GetRadialButton(i)).First(b => b.name == function));
		Engine.RunFrames(5);
		return ActivePanel<T>();
	}

	internal static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
	}

	internal static T ActivePanel<T>() where T : PanelContent
	{
		PanelMenu menu = MenuManager.Instance.ActiveMenu as PanelMenu;
		Assert.NotNull(menu);
		T panel = menu.Content as T;
		Assert.NotNull(panel);
		Assert.True(panel.gameObject.activeInHierarchy);
		return panel;
	}

	#endregion
}
