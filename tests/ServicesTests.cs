using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ServiceStandIns;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>
/// The game server client, social, purchases and notifications (jobs 23 to 26), driven from the
/// program's start against the service stand-ins.
/// </summary>
public class ServicesTests
{
	private const string kPlayerFacebookId = "1001";
	private const string kFriendId = "FB_2002";
	private const string kSecondFriendId = "FB_3003";

	/// <summary>
	/// A new game whose player signs in with Facebook on the connection screen; the game server
	/// already knows two friends of the player.
	/// </summary>
	internal static App StartFacebookGame()
	{
		SeedServer();
		return StartFacebookGame(kPlayerFacebookId, "Player");
	}

	private static void SeedServer()
	{
		LocalGameServer.Reset();
		LocalGameServer server = LocalGameServer.Instance;
		server.CreatePlayer("FB_" + kPlayerFacebookId, "FB_" + kPlayerFacebookId, "Player");
		server.CreatePlayer(kFriendId, kFriendId, "Friend");
		server.CreatePlayer(kSecondFriendId, kSecondFriendId, "Second friend");
		server.AddFriends("FB_" + kPlayerFacebookId, kFriendId);
		server.AddFriends("FB_" + kPlayerFacebookId, kSecondFriendId);
		server.SetGameInfo(kFriendId, 3, 2);
		server.SetGameInfo(kSecondFriendId, 5, 7);
	}

	/// <summary>
	/// A new game in a new player folder, signed in with Facebook as the given user.
	/// </summary>
	private static App StartFacebookGame(string facebookId, string name)
	{
		FacebookSignIn.Reset();
		FacebookSignIn.SignInForTest(facebookId, name, "public_profile", "user_friends");
		// The town of the game before lets go of the game's static events.
		if (TreeManager.Instance != null)
		{
			TreeManager.Instance.Finalise();
		}

		string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		GameFixture.DataFolder = folder;
		Engine.Reset();
		string baseDir = AppContext.BaseDirectory;
		Engine.Configure(Path.Combine(baseDir, "StreamingAssets"), Path.Combine(baseDir, "Resources"), folder);
		Scenes.Register();
		Application.LoadLevel("Bootstrap");

		bool started = Engine.RunUntil(() =>
		{
			ConnectionScreenNew screen = UnityEngine.Object.FindObjectOfType(typeof(ConnectionScreenNew)) as ConnectionScreenNew;
			if (screen != null)
			{
				Transform start = screen.transform.Find("StartButton");
				Transform facebook = screen.transform.Find("AccountCreationPopup/FacebookButton");
				if (start != null && start.gameObject.activeInHierarchy)
				{
					start.gameObject.SendMessage("OnClick");
				}
				else if (facebook != null && facebook.gameObject.activeInHierarchy)
				{
					facebook.gameObject.SendMessage("OnClick");
				}
			}
			return Scenes.InTree() || GameFixture.InTheIntro();
		}, 120f);
		Assert.True(started, "the Facebook game did not reach the town");
		// A new game opens on the intro fight, which the player skips.
		return GameFixture.InTheIntro() ? GameFixture.SkipTheIntro() : App.Instance;
	}

	// Job 23: the friend plays first (going to the map sends the friend's town and progress to the
	// server). A friend's gift mail reaches the player's mailbox; the player builds the tavern, sees
	// the friend's marker where the friend's game is, taps it and the visit button, taps the
	// villager holding the gift in the friend's town and leaves it: back home (the tavern still
	// standing) the gift is paid and the friend thanked by mail, and a friend's visit mail gives a
	// token at the tavern. The second friend's gift is left in his town: visited again, the first
	// friend has no gift left and none of the second's is offered there; the player goes home by
	// the map button, tapped within the town's first frame as NGUI's UICamera sends a tap from its
	// update, with no error logged.
	[Fact]
	public void AFriendsTownIsVisitedAndItsGiftCollected()
	{
		SeedServer();
		App friendGame = StartFacebookGame(kFriendId.Substring("FB_".Length), "Friend");
		int friendProgress = friendGame.MissionManager.CurrentQuestMission.MissionData.MissionID;
		GoToMap(friendGame);
		LocalGameServer.Instance.UploadSave(kSecondFriendId, LocalGameServer.Instance.DownloadSave(kFriendId));

		App app = ReturningPlayer.Start(() => StartFacebookGame(kPlayerFacebookId, "Player"));
		UiTests.CloseWhatTheStartOpened();
		Assert.True(RaidersServer.instance.Connected);

		LocalGameServer.Instance.SendMail(kFriendId, "FB_" + kPlayerFacebookId, MailType.None.ToString(), new Hashtable());
		app.MailBox.CheckMails();
		Assert.Equal(kFriendId, Assert.Single(app.MailBox.GetMails(MailType.None)).From);
		// Read mails are deleted on the server.
		Assert.Empty(LocalGameServer.Instance.GetMails("FB_" + kPlayerFacebookId));

		UiTests.Build(app, "Tavern_00");
		Assert.Equal(1, SocialManager.Instance.TavernLevel);
		Dictionary<Currencies.Type, int> purse = new Dictionary<Currencies.Type, int>();
		foreach (Currencies.Type type in new[] { Currencies.Type.Amber, Currencies.Type.Silver, Currencies.Type.Food, Currencies.Type.Wood, Currencies.Type.Stone, Currencies.Type.Tokens })
		{
			purse[type] = app.LRPlayer.Currencies.GetCurrency(type);
		}
		GoToMap(app);
		Assert.Equal(app.MissionManager.CurrentQuestMission.MissionData.MissionID, LocalGameServer.Instance.GetPlayer("FB_" + kPlayerFacebookId).QuestProgress);
		Assert.Equal(friendProgress, Object.FindObjectsOfType<MapFriendMarker>().Single(m => m.SelectedFriend.UserId == kFriendId).SelectedFriend.QuestProgress);
		List<string> exceptions = TownTests.WatchExceptions();
		// With the server out of reach the friend's town can't be downloaded: the player goes on
		// offline from the popup and stays home; the next visit reconnects.
		LocalGameServer.Instance.Online = false;
		UiTests.Click(Object.FindObjectsOfType<MapFriendMarker>().Single(m => m.SelectedFriend.UserId == kFriendId).gameObject);
		Engine.RunFrames(2);
		UiTests.Click(Object.FindObjectOfType<MapFriendInfoPanel>().transform.Find("VisitButton").gameObject);
		UiTests.Click(ConfirmPopup.ActivePopup.transform.Find("CancelButton").gameObject);
		LocalGameServer.Instance.Online = true;
		Assert.Null(ConfirmPopup.ActivePopup);
		Assert.False(RaidersServer.instance.Connected);
		app = VisitFriend(app, kFriendId);
		Assert.Empty(TreeManager.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eTavern));

		Character giver = app.CharacterManager.ListRaiders(false).Single(c => c.GetActiveCollectPopupType() == CollectFxType.CharacterGift);
		new CmdSelectVillager { Character = giver }.Execute();
		Engine.RunFrames(2);
		UiTests.Click(Object.FindObjectOfType<DialogBox>().gameObject);
		Engine.RunFrames(2);
		UiTests.Click(Object.FindObjectOfType<ToastPanel>().gameObject);
		FriendGiftData gift = SocialManager.Instance.PendingFriendGiftData;

		app.LRPlayer.NoteReadyToLeaveTree(true);
		// The player's town opens as a return from a friend's (its mission timers and trader see it),
		// once.
		bool returning = false;
		Assert.True(Engine.RunUntil(() => (returning |= App.Instance != app && TreeManager.Instance != null && SocialManager.Instance.ReturningFromVisitingFriend) && Scenes.InTree(), 60f), "the player's town did not open again as a return from a friend's");
		Assert.False(SocialManager.Instance.ReturningFromVisitingFriend);
		app = App.Instance;
		Assert.False(SocialManager.Instance.IsSpectatorMode);
		Assert.Equal(1, app.Gamestats.GetStat(Gamestats.StatTotal.GiftCollected));
		Assert.False(app.PlayerGiftManager.IsGiftAvailableForPlayer(kFriendId));
		Assert.Equal(MailType.TreeVisit.ToString(), Assert.Single(LocalGameServer.Instance.GetMails(kFriendId)).Type);
		Currencies.Type paid = gift.reward == RewardType.Token ? Currencies.Type.Tokens : (Currencies.Type)Enum.Parse(typeof(Currencies.Type), gift.reward.ToString());
		Assert.True(gift.amount > 0);
		Assert.Equal(purse[paid] + gift.amount, app.LRPlayer.Currencies.GetCurrency(paid));

		// A friend who visited the town mails it: a token at the tavern, once the wishing well is open.
		TreeManager.Instance.BuildingGraph.WishingWell.WishingEnabled = true;
		LocalGameServer.Instance.SendMail(kFriendId, "FB_" + kPlayerFacebookId, MailType.TreeVisit.ToString(), new Hashtable());
		app.MailBox.CheckMails();
		int tokens = app.LRPlayer.Currencies.Tokens;
		Building tavern = TreeManager.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eTavern).Single();
		new CmdSelectBuilding { Building = tavern }.Execute();
		Engine.RunFrames(2);
		UiTests.Click(Object.FindObjectOfType<ToastPanel>().gameObject);
		Assert.Equal(tokens + app.GameDB.TreeCollectableData.tokenGiftAmount, app.LRPlayer.Currencies.Tokens);
		// So does the visit mail of a player who is not among the friends.
		LocalGameServer.Instance.SendMail("FB_Stranger", "FB_" + kPlayerFacebookId, MailType.TreeVisit.ToString(), new Hashtable());
		app.MailBox.CheckMails();
		tokens = app.LRPlayer.Currencies.Tokens;
		new CmdSelectBuilding { Building = tavern }.Execute();
		Engine.RunFrames(2);
		UiTests.Click(Object.FindObjectOfType<ToastPanel>().gameObject);
		Assert.Equal(tokens + app.GameDB.TreeCollectableData.tokenGiftAmount, app.LRPlayer.Currencies.Tokens);

		// A tap on the tavern and its own radial button invite the player's friends: Facebook's
		// invite dialog comes up and the radial closes.
		int posts = FacebookSignIn.Posts.Count;
		UiTests.Click(tavern.UnityObject.GetComponent<CommandClick>().gameObject);
		Engine.RunFrames(3);
		RadialMenu radial = MenuManager.Instance.ActiveMenu as RadialMenu;
		UiTests.Click(Enumerable.Range(0, radial.ButtonCount).Select(i => radial.GetRadialButton(i)).Single(b => b.name == "BuildingPrimaryFunction"));
		Engine.RunFrames(2);
		Assert.Equal(posts + 1, FacebookSignIn.Posts.Count);
		Assert.Equal("invite", FacebookSignIn.Posts.Last());
		Assert.False(MenuManager.Instance.HasMenuActive);

		// The second friend's gift is left in his town. The first friend has no gift left for the
		// player, and no villager of his offers the second's: the friend's town shows its map
		// button, labelled Back, which leads back home.
		GoToMap(app);
		app = VisitFriend(app, kSecondFriendId);
		Assert.Equal(kSecondFriendId, SocialManager.Instance.PendingFriendGiftData.playerId);
		app = GoBack(app);
		GoToMap(app);
		app = VisitFriend(app, kFriendId);
		Assert.Null(SocialManager.Instance.PendingFriendGiftData);
		Assert.DoesNotContain(app.CharacterManager.ListRaiders(false), c => c.GetActiveCollectPopupType() == CollectFxType.CharacterGift);
		Assert.Equal(StringLocalisation.Localise("STRING_BACK"), MenuManager.Instance.m_mapPanel.transform.Find("MapButtonRoot/Label").GetComponent<UILabel>().text);
		GoBack(app);
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
	}

	// The friend's town's map button, tapped within the town's first frame: the player's town opens.
	private static App GoBack(App app)
	{
		MissionTests.TapWithinAFrame(MenuManager.Instance.m_mapPanel.transform.Find("MapButtonRoot").gameObject);
		Assert.True(Engine.RunUntil(() => App.Instance != app && Scenes.InTree() && !SocialManager.Instance.IsSpectatorMode, 60f), "the player's town did not open again");
		return App.Instance;
	}

	// Taps the friend's marker on the map and its visit button: the friend's town opens, the
	// download popup gone and the map button shown.
	private static App VisitFriend(App app, string friendId)
	{
		UiTests.Click(Object.FindObjectsOfType<MapFriendMarker>().Single(m => m.SelectedFriend.UserId == friendId).gameObject);
		Engine.RunFrames(2);
		UiTests.Click(Object.FindObjectOfType<MapFriendInfoPanel>().transform.Find("VisitButton").gameObject);
		Assert.True(Engine.RunUntil(() => App.Instance != app && Scenes.InTree(), 60f), "the friend's town did not open");
		Assert.Equal(friendId, SocialManager.Instance.FriendToBeVisited.UserId);
		Assert.Null(ConfirmPopup.ActivePopup);
		Assert.True(MenuManager.Instance.MapPanelVisible);
		return App.Instance;
	}

	// Job 24: the top bar's wanted level button opens its panel, whose leaderboard button opens
	// the friends' leaderboard.
	[Fact]
	public void LeaderboardListsTheServersPlayersByStreak()
	{
		App app = StartFacebookGame();
		UiTests.CloseWhatTheStartOpened();

		UiTests.Click(UiTests.StatusBarButton("Button_Wanted"));
		Engine.RunFrames(3);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eInfoMenu));
		WantedLevelInfoPanel wanted = MenuManager.Instance.ActiveMenu.InfoPanel.Content.GetComponent<WantedLevelInfoPanel>();
		UiTests.Click(wanted.transform.Find("LeaderboardButton").gameObject);
		Engine.RunFrames(5);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.ePopupLeaderboards));
		LeaderboardPanelContent panel = Object.FindObjectOfType(typeof(LeaderboardPanelContent)) as LeaderboardPanelContent;
		Assert.NotNull(panel);

		// Rows by rank: the friends as the server ranks them, then the player with no streak yet.
		SortedDictionary<int, string> rows = new SortedDictionary<int, string>();
		foreach (LeaderboardGridItem row in Object.FindObjectsOfType(typeof(LeaderboardGridItem)))
		{
			rows[int.Parse(Label(row, "m_rankLabel"))] = Label(row, "m_nameLabel");
		}
		Assert.Equal(new[] { "Second friend", "Friend", "Player" }, new List<string>(rows.Values).ToArray());
	}

	// Jobs 1 and 23: the wanted level's leaderboard button, tapped offline, reconnects; the server
	// asks for a newer version, whose popup's button leaves for the connection screen. The game
	// starts again with none of the last one's menus and popups open, and nothing thrown.
	[Fact]
	public void LeavingForTheConnectionScreenTakesTheOpenMenusAway()
	{
		App app = StartFacebookGame();
		UiTests.CloseWhatTheStartOpened();
		RaidersServer.instance.Connected = false;
		LocalGameServer.Instance.MinimumClientVersion = "999.0.0";
		UiTests.Click(UiTests.StatusBarButton("Button_Wanted"));
		Engine.RunFrames(3);
		UiTests.Click(MenuManager.Instance.ActiveMenu.InfoPanel.Content.transform.Find("LeaderboardButton").gameObject);
		Engine.RunFrames(3);
		List<string> exceptions = TownTests.WatchExceptions();
		LocalGameServer.Instance.MinimumClientVersion = "0.0.0";
		UiTests.Click(ConfirmPopup.ActivePopup.transform.Find("ConfirmButton").gameObject);
		Assert.True(Engine.RunUntil(() => App.Instance != app && Scenes.InTree(), 60f), "the game did not start again");
		Assert.True(ConfirmPopup.ActivePopup == null);
		Assert.False(MenuManager.Instance.HasMenuActive);
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
	}

	// The map button, once the radial menu left open is closed (the button shows only without a
	// menu); a special offer shown first is declined and the button tapped again.
	private static void GoToMap(App app)
	{
		MenuManager.Instance.Exit();
		app.LRPlayer.NoteReadyToLeaveTree(true);
		SpecialOfferPopup offer = Object.FindObjectOfType<SpecialOfferPopup>();
		if (offer != null)
		{
			Engine.RunFrames(2);
			UiTests.Click(offer.transform.Find("CancelButton").gameObject);
			app.LRPlayer.NoteReadyToLeaveTree(true);
		}
		Assert.True(Engine.RunUntil(() => app.IsInState("Map") && MapController.GetInstance() != null, 60f), "the map did not open");
	}

	private static string Label(LeaderboardGridItem row, string field)
	{
		System.Reflection.FieldInfo info = typeof(LeaderboardGridItem).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		return ((UILabel)info.GetValue(row)).text;
	}

	[Fact]
	public void StoreListsPackagesAndTheUnpaidPurchaseIsRefused()
	{
		App app = GameFixture.StartNewGame();
		List<IAPPackageData> packagesData = app.GameDB.GetAllIAPPackages();

		MenuManager.Instance.OpenIAPMenu(null, Currencies.ExpenditureContext.Invalid);
		Engine.RunFrames(5);
		IAPItemController[] items = (IAPItemController[])UnityEngine.Object.FindObjectsOfType<IAPItemController>();
		Assert.Equal(packagesData.Count, Array.FindAll(items, x => x.gameObject.activeInHierarchy && !string.IsNullOrEmpty(x.Id)).Length);

		int amber = app.LRPlayer.Currencies.Amber;
		string failure = null;
		bool paid = false;
		InAppPurchase.Instance.OnItemPurchaseFail += error => failure = error;
		InAppPurchase.Instance.OnItemPurchaseSuccessful += (id, receipt) => paid = true;
		IAPItemController first = Array.Find(items, x => x.Id == packagesData[0].id);
		first.BuyItem();
		Engine.RunFrames(5);
		Assert.Equal("unpaid", failure);
		Assert.False(paid);
		Assert.Equal(amber, app.LRPlayer.Currencies.Amber);
	}

	[Fact]
	public void GoldPaysForMissingSilver()
	{
		App app = GameFixture.StartNewGame();
		Currencies currencies = app.LRPlayer.Currencies;
		currencies.SetCurrency(Currencies.Type.Silver, 100);
		currencies.SetCurrency(Currencies.Type.Amber, 1000);

		int missing;
		int gold = currencies.GetRequiredGoldToBuy(150, out missing);
		Assert.Equal(50, missing);
		Assert.True(gold > 0);

		currencies.AutorizeMixedPayment = true;
		currencies.SpendCurrency(Currencies.Type.Silver, 150, Currencies.ExpenditureContext.TraderFoodRefill, "Food_Trader");
		Assert.Equal(0, currencies.Silver);
		Assert.Equal(1000 - gold, currencies.Amber);
	}

	[Fact]
	public void PaidPurchaseGrantsItsAmber()
	{
		App app = ReturningPlayer.Start();
		IAPPackageData package = app.GameDB.GetAllIAPPackages()[0];
		int amber = app.LRPlayer.Currencies.Amber;

		BillingStore.SetPaymentsAccepted(true);
		try
		{
			CmdIAPPurchase granted = null;
			InAppPurchase.Instance.OnItemPurchaseSuccessful += (id, receipt) =>
			{
				granted = new CmdIAPPurchase();
				granted.PackageId = id;
				granted.TransactionReceipt = receipt;
				granted.Execute();
			};
			app.TriggerProcess(new ServerIAPProcess(InAppPurchase.Instance.ProcessPurchase, package.id, 1, null));
			Assert.NotNull(granted);
		}
		finally
		{
			BillingStore.SetPaymentsAccepted(false);
		}
		Assert.Equal(amber + package.virtualAmount, app.LRPlayer.Currencies.Amber);
		Assert.True(app.LRPlayer.Currencies.HasPurchasedIAP);
	}

	[Fact]
	public void LeavingTheGameKeepsTheTownsNotificationsScheduled()
	{
		App app = ReturningPlayer.Start();
		Dictionary<string, AndroidNotificationPlugin.Scheduled> scheduled = Scenes.NotificationPlugin.Notifications;
		string sevenDays = ((int)NotificationType.SevenDays).ToString();
		string construction = ((int)NotificationType.ConstructionComplete).ToString();
		Assert.False(scheduled.ContainsKey(construction));

		// A building under construction calls for a reminder when its works end.
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Silver, app.GameDB.InitialSilver());
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Wood, app.GameDB.InitialWood());
		BuildingDescription desc = app.GameDB.GetBuildingDescription("FletcherHouse_00");
		new CmdPurchaseBuilding { BuildingDesc = desc }.Execute();
		Draggable.Instance.m_OptionsButtonsTick.GetComponentInChildren<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(2);

		app.SendMessage("OnApplicationPause", true);
		Assert.True(scheduled.ContainsKey(sevenDays));
		Assert.True(scheduled[sevenDays].FireTime > DateTime.Now.AddDays(6));
		Assert.True(scheduled.ContainsKey(construction));
		Assert.True(scheduled[construction].FireTime > DateTime.Now);
		Assert.True(scheduled[construction].FireTime <= DateTime.Now.AddMinutes(desc.BuildTime + 1));
	}

	// The rent reminder, switched on from the options' Notifications page, is scheduled
	// on the next entry into the town for when the homes' rent is full, and nothing is thrown.
	[Fact]
	public void TheRentReminderSwitchedOnIsScheduledOnEnteringTheTown()
	{
		App app = ReturningPlayer.Start();
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Silver, app.GameDB.InitialSilver());
		TownTests.HousedVillager(app);
		Dictionary<string, AndroidNotificationPlugin.Scheduled> scheduled = Scenes.NotificationPlugin.Notifications;
		string rent = ((int)NotificationType.CollectRent).ToString();
		List<string> exceptions = TownTests.WatchExceptions();

		UiTests.Click(UiTests.StatusBarButton("Button_Pause"));
		Engine.RunFrames(3);
		OptionsPanelContent options = UiTests.ActivePanel<OptionsPanelContent>();
		UiTests.OpenTab(options, "Notifications");
		UiTests.Click(options.GetComponentInChildren<OptionsNotificationsPage>().transform.Find("CollectRentCheckbox").gameObject);
		MenuManager.Instance.Exit();
		Assert.True(app.NotificationManager.IsNotificationActive(NotificationType.CollectRent));

		// Back from the background, the game enters the town again.
		scheduled.Clear();
		app.SendMessage("OnApplicationPause", true);
		app.SendMessage("OnApplicationPause", false);
		Assert.True(Engine.RunUntil(Scenes.InTree, 60f));
		Engine.RunFrames(3);
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
		BuildingDescription home = app.GameDB.GetBuildingDescription("FlatVillagerHouse_00");
		Assert.True(scheduled.ContainsKey(rent));
		Assert.True(scheduled[rent].FireTime > DateTime.Now);
		Assert.True(scheduled[rent].FireTime <= DateTime.Now.AddMinutes(home.TimeToRent * home.RentCapacity / home.RentAmount + 1));
	}

	[Fact]
	public void TheTutorialHoldsTheTownsRemindersBack()
	{
		App app = GameFixture.StartNewGame();
		app.SendMessage("OnApplicationPause", true);
		// Only the seven days reminder is set while the guided tutorial runs.
		Assert.Single(Scenes.NotificationPlugin.Notifications);
		Assert.True(Scenes.NotificationPlugin.Notifications.ContainsKey(((int)NotificationType.SevenDays).ToString()));
	}

	[Fact]
	public void GuestStartsOfflineAndKeepsItsAccount()
	{
		App app = GameFixture.StartNewGame();
		Assert.Equal(RSLoginType.Guest, RaidersServer.instance.LoginType);
		Assert.False(RaidersServer.instance.Connected);
		string userId = RaidersServer.instance.UserID;
		Assert.False(string.IsNullOrEmpty(userId));

		GameFixture.Restart();
		Assert.Equal(userId, RaidersServer.instance.UserID);
		Assert.Equal(RSLoginType.Guest, RaidersServer.instance.LoginType);
	}

	// Job 23: a reconnection that finds the signed-in player unknown to the server offers to go on
	// offline, and its button ends the reconnection.
	[Fact]
	public void ReconnectingAPlayerTheServerLostGoesOnOffline()
	{
		App app = StartFacebookGame();
		UiTests.CloseWhatTheStartOpened();
		RaidersServer.instance.Connected = false;
		LocalGameServer.Reset();
		bool? connected = null;
		app.TriggerReconnectionProcess(true, ok => connected = ok);
		UiTests.Click(ConfirmPopup.ActivePopup.transform.Find("ConfirmButton").gameObject);
		Assert.False(connected);
		Assert.Null(ConfirmPopup.ActivePopup);
	}

	[Fact]
	public void OfflineMailWaitsForTheNextSend()
	{
		App app = StartFacebookGame();
		RaidersServer.instance.Connected = false;
		app.MailBox.SendMail(new Mail(kFriendId, MailType.TreeVisit, null));
		Assert.Empty(LocalGameServer.Instance.GetMails(kFriendId));

		RaidersServer.instance.Connected = true;
		app.MailBox.SendMessage("ResendPendingMails");
		Assert.Single(LocalGameServer.Instance.GetMails(kFriendId));
	}

	[Fact]
	public void FacebookSignInWithoutAUserFailsAndPlayServicesStaySignedOut()
	{
		FacebookSignIn.Reset();
		GameFixture.StartNewGame();
		// The start screen tried Play services sign-in once, and the refusal is remembered.
		Assert.Equal("Cancelled", PlayerPrefs.GetString("LoginPlayServices"));

		LoginCompleteStatus status = LoginCompleteStatus.LoginSuccess;
		SocialManager.Instance.FacebookAPILoginWithId(true, (s, id) => status = s);
		Assert.Equal(LoginCompleteStatus.FB_API_LoginFailed, status);

		SocialPlatformManager.Instance.AuthenticateLocalPlayer();
		Assert.False(SocialPlatformManager.Instance.IsAuthenticated);
		Assert.Equal("Cancelled", PlayerPrefs.GetString("LoginPlayServices"));
	}
}
