using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine and the game keep static state: tests that start the game never run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as host/ does: the engine stand-in pointed at the game's data and at a fresh
/// player folder, the scenes registered, "Bootstrap" loaded and frames run until the town (Tree
/// scene) is up; on a first start it plays as a guest when asked, and skips the intro fight that
/// a new game opens on with its button.
/// </summary>
public static class GameFixture
{
	// Game seconds allowed for the start, from Bootstrap to the set-up town.
	private const float kStartTimeout = 120f;

	/// <summary>
	/// The player's folder of the current game (save, account, preferences, database copy).
	/// </summary>
	public static string DataFolder { get; internal set; }

	/// <summary>
	/// A new guest game in a new empty player folder, run through the intro (skipped) until the
	/// town is up.
	/// </summary>
	public static App StartNewGame()
	{
		StartNewGameInTheIntro();
		return SkipTheIntro();
	}

	/// <summary>
	/// A new game set at the given quest, played as after the tutorial, which holds the player's
	/// commands for its steps.
	/// </summary>
	public static App StartNewGameAtQuest(string quest)
	{
		App app = StartNewGame();
		app.MissionManager.Debug_SetQuestMission(quest);
		app.CommandManager.HookCommands(null);
		return app;
	}

	/// <summary>
	/// A new guest game in a new empty player folder, run until its intro fight has set up.
	/// </summary>
	public static App StartNewGameInTheIntro()
	{
		// The last new game's folder goes: each test starts from nothing.
		if (DataFolder != null && DataFolder.StartsWith(Path.Combine(Path.GetTempPath(), "game-tests-")) && Directory.Exists(DataFolder))
		{
			Engine.Reset();
			Directory.Delete(DataFolder, true);
		}
		string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		App app = Launch(folder);
		Assert.True(InTheIntro(), "a new game did not open on the intro fight");
		return app;
	}

	/// <summary>
	/// The intro fight has set up: its script is on the combat scene.
	/// </summary>
	public static bool InTheIntro()
	{
		CombatController combat = CombatController.GetInstance();
		return combat != null && combat.IsIntroScene && combat.CurrentMission != null;
	}

	/// <summary>
	/// The player taps away the intro's opening dialogs (a dialog on screen takes every tap) until
	/// its camera pan starts, then taps its skip button, which leads straight to the town (not
	/// through the story scene); run until the town is up.
	/// </summary>
	public static App SkipTheIntro()
	{
		Assert.True(Engine.RunUntil(() =>
		{
			if (MenuManager.Instance.DialogBoxActive)
			{
				MenuManager.Instance.CloseDialogBox();
			}
			return CombatController.GetInstance().GetBattleStage() == BattleStage.STAGEINTRO;
		}, kStartTimeout), "the intro's camera pan did not start");
		GameObject.Find("SkipIntroButton").SendMessage("OnClick");
		Assert.True(Engine.RunUntil(() => App.Instance.CurrentStateName != "InGame", kStartTimeout), "the intro was not left");
		Assert.Equal("Tree", App.Instance.CurrentStateName);
		return RunUntilTheTown();
	}

	/// <summary>
	/// Quits the running game as the player does (which saves it) and starts it again on the same
	/// player folder, run until the town is up.
	/// </summary>
	public static App Restart()
	{
		Application.Quit();
		Launch(DataFolder);
		Assert.False(InTheIntro(), "a resumed game opened on the intro fight");
		return RunUntilTheTown();
	}

	/// <summary>
	/// Starts the game on the given player folder (skipping the intro of a new game).
	/// </summary>
	public static App Start(string folder)
	{
		Launch(folder);
		return InTheIntro() ? SkipTheIntro() : RunUntilTheTown();
	}

	/// <summary>
	/// Starts the game on the given player folder and runs it until it is up: on the town, or a new
	/// game in its intro fight.
	/// </summary>
	public static App Launch(string folder)
	{
		DataFolder = folder;
		Engine.Reset();
		// The chances of each game are drawn from one seed, so that a run plays as the last one did.
		UnityEngine.Random.seed = 1;
		string baseDir = AppContext.BaseDirectory;
		Engine.Configure(Path.Combine(baseDir, "StreamingAssets"), Path.Combine(baseDir, "Resources"), folder);
		Scenes.Register();
		Application.LoadLevel("Bootstrap");

		bool started = Engine.RunUntil(() =>
		{
			if (App.Instance == null || !App.Instance.IsReady)
			{
				Scenes.PlayAsGuestWhenAsked();
			}
			return Scenes.InTree() || InTheIntro();
		}, kStartTimeout);
		Assert.True(started, "the game did not start");
		return App.Instance;
	}

	private static App RunUntilTheTown()
	{
		Assert.True(Engine.RunUntil(Scenes.InTree, kStartTimeout), "the game did not reach the town");
		// The town's first frames (the squad portraits render from the villagers' avatars a frame
		// after the town is up); a player cannot leave it sooner.
		Engine.RunFrames(3);
		return App.Instance;
	}
}
