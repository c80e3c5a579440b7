using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine and the game keep static state: tests that start the game never run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as host/ does: the engine stand-in pointed at the game's data and at a fresh
/// player folder, the scenes registered, "Bootstrap" loaded and frames run until the town (Tree
/// scene) is up; on a first start it plays as a guest when asked.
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
	/// A new guest game in a new empty player folder, run until the town is up.
	/// </summary>
	public static App StartNewGame()
	{
		// The last new game's folder goes: each test starts from nothing.
		if (DataFolder != null && DataFolder.StartsWith(Path.Combine(Path.GetTempPath(), "game-tests-")) && Directory.Exists(DataFolder))
		{
			Engine.Reset();
			Directory.Delete(DataFolder, true);
		}
		string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return Start(folder);
	}

	/// <summary>
	/// Quits the running game as the player does (which saves it) and starts it again on the same
	/// player folder, run until the town is up.
	/// </summary>
	public static App Restart()
	{
		Application.Quit();
		return Start(DataFolder);
	}

	/// <summary>
	/// Starts the game on the given player folder.
	/// </summary>
	public static App Start(string folder)
	{
		DataFolder = folder;
		// The town of the game before is taken down as leaving it does: its buildings let go of
		// the game's static events, which outlive the engine's objects in this process.
		if (TreeManager.Instance != null)
		{
			TreeManager.Instance.Finalise();
		}
		Engine.Reset();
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
			return Scenes.InTree();
		}, kStartTimeout);
		Assert.True(started, "the game did not reach the town");
		// The town's first frames (the squad portraits render from the villagers' avatars a frame
		// after the town is up); a player cannot leave it sooner.
		Engine.RunFrames(3);
		return App.Instance;
	}
}
