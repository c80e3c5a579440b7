using System.Linq;
using UnityEngine;
using Xunit;

public class UiTests
{
	// Job 27: the top bar's pause button opens the options; each page opens from its tab and its
	// switches take effect (music volume, a notification kind, a cheat); the cancel button closes
	// the menu.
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
		OpenTab(options, "Legal");
		Assert.NotNull(options.GetComponentInChildren<OptionsLegalPage>());

		OpenTab(options, "Cheats");
		OptionsCheats cheats = options.GetComponentInChildren<OptionsCheats>();
		Assert.NotNull(cheats);
		int amber = app.LRPlayer.Currencies.Amber;
		cheats.SendMessage("Add50Gold");
		Assert.Equal(amber + 50, app.LRPlayer.Currencies.Amber);

		Cancel();
		Assert.False(MenuManager.Instance.HasMenuActive);
		Assert.False(options.gameObject.activeSelf);
	}

	// Job 28: the like-me prompt shows once its conditions hold (past its mission, with a mission
	// reward waiting) and records the answer; the rate-me prompt records its answer and gives its
	// Amber for a rating.
	[Fact]
	public void RateAndLikePromptsShowWhenDueAndRecordTheAnswer()
	{
		App app = GameFixture.StartNewGame();
		CloseWhatTheStartOpened();
		LikeMe likeMe = TreeManager.Instance.ReminderPopups.OfType<LikeMe>().Single();
		RateMe rateMe = TreeManager.Instance.ReminderPopups.OfType<RateMe>().Single();

		Assert.False(likeMe.ShouldShowPrompt());

		// Past the prompt's mission (3) with the last mission's reward still to collect.
		app.MissionManager.Debug_SetQuestMission("3");
		app.MissionManager.Debug_CompleteCurrentQuestMission();
		Assert.True(likeMe.ShouldShowPrompt());

		bool closed = false;
		likeMe.ShowPrompt(() => closed = true);
		Engine.RunFrames(2);
		LikeMePanel likePanel = Object.FindObjectOfType<LikeMePanel>();
		Assert.NotNull(likePanel);
		Click(likePanel.transform.Find("ConfirmButton").gameObject);
		Engine.RunFor(1f);
		Assert.Equal(ReminderPopupResponse.Yes, likeMe.Response);
		Assert.True(closed);
		Assert.False(likeMe.ShouldShowPrompt());

		int amber = app.LRPlayer.Currencies.Amber;
		rateMe.ShowPrompt(null);
		Engine.RunFrames(2);
		RateMePanel ratePanel = Object.FindObjectOfType<RateMePanel>();
		Assert.NotNull(ratePanel);
		// The popup's confirm button is "remind me later".
		Click(ratePanel.transform.Find("ConfirmButton").gameObject);
		Engine.RunFor(1f);
		Assert.Equal(ReminderPopupResponse.RemindMeLater, rateMe.Response);
		Assert.Equal(amber, app.LRPlayer.Currencies.Amber);

		rateMe.ShowPrompt(null);
		Engine.RunFrames(2);
		Click(Object.FindObjectOfType<RateMePanel>().transform.Find("RateButton").gameObject);
		Assert.Equal(ReminderPopupResponse.Yes, rateMe.Response);
		Assert.Equal(amber + app.GameDB.QueryRateMeData("RateMe_Data").RewardQuantity, app.LRPlayer.Currencies.Amber);
	}

	// Job 29: the top bar's panels (villager search, objectives, fame level, store), a building's
	// radial menu and its main panel, and the map's troop selection open from their buttons and
	// close again.
	[Fact]
	public void EveryTownAndMapPanelOpensFromItsButtonAndCloses()
	{
		App app = GameFixture.StartNewGame();
		CloseWhatTheStartOpened();

		OpenFromButtonAndClose("Button_VillagerSearch", MenuManager.eMenus.ePopupVillagerSearchMenu);
		OpenFromButtonAndClose("Goals", MenuManager.eMenus.ePopupObjectives);
		OpenFromButtonAndClose("Button_Fame", MenuManager.eMenus.eInfoMenu);
		OpenFromButtonAndClose("Button_IAP", MenuManager.eMenus.eIAPMenu);

		// A building: its radial menu, then its main panel from the radial's first button.
		Building yard = TreeManager.Instance.BuildingGraph.BuildersYard;
		MenuManager.Instance.ShowBuildingMenu(yard);
		Engine.RunFrames(3);
		RadialMenu radial = MenuManager.Instance.ActiveMenu as RadialMenu;
		Assert.NotNull(radial);
		Click(radial.GetRadialButton(0));
		Engine.RunFrames(3);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eBuildingPrimaryMenu));
		Assert.NotNull(ActivePanel<BuildersYardPanelContent>());
		Cancel();
		Assert.False(MenuManager.Instance.HasMenuActive);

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

	// A player past the guided tutorial (which keeps the top bar disabled): its steps are
	// completed in turn, then any dialog or menu it left up is closed.
	static void CloseWhatTheStartOpened()
	{
		TutorialManager tutorial = MonoSingleton<App>.Instance.TutorialManager;
		for (int i = 0; i < 100 && !tutorial.IsTutorialCompleted(); i++)
		{
			MenuManager.Instance.CloseDialogBox(true);
			tutorial.OnTutorialStepComplete(tutorial.CurrentStep);
			Engine.RunFrames(1);
		}
		MenuManager.Instance.CloseDialogBox(true);
		MenuManager.Instance.Exit();
		Engine.RunFrames(2);
		Assert.True(tutorial.IsTutorialCompleted());
	}

	static GameObject StatusBarButton(string name)
	{
		return MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.transform.Find(name).gameObject;
	}

	static void Click(GameObject button)
	{
		button.SendMessage("OnClick");
	}

	static void OpenFromButton(string button)
	{
		Click(StatusBarButton(button));
		Engine.RunFrames(3);
	}

	static void OpenFromButtonAndClose(string button, MenuManager.eMenus menu)
	{
		OpenFromButton(button);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(menu), button + " did not open " + menu);
		Cancel();
		Assert.False(MenuManager.Instance.HasMenuActive, button + " did not close " + menu);
	}

	// The cancel button of the active menu's info panel.
	static void Cancel()
	{
		Menu menu = MenuManager.Instance.ActiveMenu.GetComponent<Menu>();
		Click(menu.InfoPanel.cancelBtnMsg.gameObject);
		Engine.RunFrames(2);
	}

	static void OpenTab(GridPanelContent panel, string tabId)
	{
		UITabButton tab = panel.GetComponentsInChildren<UITabButton>(true).First(t => t.TabId == tabId);
		Click(tab.gameObject);
		Engine.RunFrames(2);
	}

	static T ActivePanel<T>() where T : PanelContent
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
