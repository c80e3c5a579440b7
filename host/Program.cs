using System;
using System.IO;
using System.Globalization;
using UnityEngine;

// Does Unity's part for the game: see README.md.
//   dotnet run --project host [-- SECONDS] [--data FOLDER]
// It points the engine stand-in at the game's data (StreamingAssets and Resources, copied beside
// the program) and at the player's folder (FOLDER, by default ~/.local/share/game-host), registers
// the scenes, loads "Bootstrap" and runs frames. On a first start it plays as a guest when the
// connection screen asks, and taps away the dialogs of the intro fight that a new game opens on,
// which then leads through the story scene to the Tree. It stops by itself after SECONDS of game
// time (120 by default: a new game's intro fight takes about 80), quitting the game as the
// player would, which saves it.
public static class Program
{
	public static int Main(string[] args)
	{
		float seconds = 120f;
		string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-host");
		for (int i = 0; i < args.Length; i++)
		{
			float value;
			if (args[i] == "--data" && i + 1 < args.Length)
			{
				dataFolder = args[++i];
			}
			else if (float.TryParse(args[i], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				seconds = value;
			}
			else
			{
				Console.Error.WriteLine("usage: Host [SECONDS] [--data FOLDER]");
				return 2;
			}
		}

		Directory.CreateDirectory(dataFolder);
		string baseDir = AppContext.BaseDirectory;
		Engine.Configure(Path.Combine(baseDir, "StreamingAssets"), Path.Combine(baseDir, "Resources"), dataFolder);
		Scenes.Register();
		Application.LoadLevel("Bootstrap");

		float end = Time.time + seconds;
		while (Time.time < end)
		{
			if (App.Instance == null || !App.Instance.IsReady)
			{
				Scenes.PlayAsGuestWhenAsked();
			}
			TapIntroDialogs();
			Engine.Step();
		}

		// Leaving the game as the player does: every object gets OnApplicationQuit.
		Application.Quit();
		Debug.Log("Host: stopped after " + seconds + " s of game time" + (App.Instance != null ? ", in state " + App.Instance.CurrentStateName : ""));
		return 0;
	}

	// The player's side of the intro fight: each dialog on screen is tapped away.
	private static void TapIntroDialogs()
	{
		CombatController combat = CombatController.GetInstance();
		if (combat != null && combat.IsIntroScene && MenuManager.Instance != null && MenuManager.Instance.DialogBoxActive)
		{
			MenuManager.Instance.CloseDialogBox();
		}
	}
}
