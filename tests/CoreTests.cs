using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CoreTests
{
	// Job 1: from Bootstrap through the splash and connection screens to a new guest game, with the
	// database loaded from the bundled file. It opens on the intro fight (the intro mission, no place
	// on the map, Robin the hero of its squad); the player taps its skip button and the town follows,
	// its tutorial at the first step.
	[Fact]
	public void ANewGuestGameOpensOnTheIntroThenTheTown()
	{
		App app = GameFixture.StartNewGameInTheIntro();

		Assert.True(app.IsInState("InGame"));
		Assert.Equal(RSLoginType.Guest, RaidersServer.instance.LoginType);
		Assert.True(System.IO.File.Exists(Application.persistentDataPath + GameDatabase.s_dbFile));
		Mission intro = app.MissionManager.LastStartedMission;
		Assert.True(intro.IsIntroMission);
		Assert.Null(intro.GetMapLocation());
		Assert.Equal("IntroMission", CombatController.GetInstance().CurrentMission.GetType().Name);
		Assert.Same(app.CharacterManager.GetCharacter("Robin"), CombatController.GetInstance().GetHero(0).TreeCharacter);

		app = GameFixture.SkipTheIntro();

		Currencies currencies = app.LRPlayer.Currencies;
		Assert.Equal(app.GameDB.InitialGold(), currencies.Amber);
		Assert.Equal(app.GameDB.InitialTokens(), currencies.Tokens);
		Assert.True(TreeManager.Instance.BuildingGraph.NumBuildings > 0);
		Assert.Same(app.CharacterManager.GetCharacter("Robin"), app.LRPlayer.MainCharacter);
		Assert.Equal("DialogIntro", app.TutorialManager.CurrentStep.Name);
	}

	// Job 2: the game saves when the player quits; the next start restores currencies, buildings,
	// villagers, mission progress and fame, which a building still being built or waiting for its
	// collection doesn't raise.
	[Fact]
	public void QuitAndStartAgainRestoresTheGame()
	{
		App app = GameFixture.StartNewGame();
		app.LRPlayer.Currencies.GainCurrency(Currencies.Type.Silver, 723, Currencies.IncomeContext.TreeCollectable, "Silver_Test");
		app.LRPlayer.Currencies.GainCurrency(Currencies.Type.Amber, 7, Currencies.IncomeContext.TreeCollectable, "Amber_Test");
		// A bakery (its blueprint paid by quest 3, won by play) built and waiting for its
		// collection, a stonemason's still being built.
		app.CommandManager.HookCommands(null);
		app.MissionManager.Debug_SetQuestMission("3");
		MissionTests.WinQuest(app);
		TownTests.PassMinutes(TownTests.PlaceNewBuilding("Bakery_00").Desc.BuildTime);
		TownTests.PlaceNewBuilding("Stonemason_00");
		Engine.RunFor(1f);
		int fame = app.LRPlayer.FamePoints;

		int amber = app.LRPlayer.Currencies.Amber;
		int silver = app.LRPlayer.Currencies.Silver;
		List<string> buildings = TreeManager.Instance.BuildingGraph.GetAllBuildings().Select(b => b.Desc.name).OrderBy(n => n).ToList();
		List<string> villagers = app.CharacterManager.Characters.Values.Select(c => c.CharacterData.Data.charId).OrderBy(n => n).ToList();
		string questLocation = app.MissionManager.CurrentQuestMission.MapLocationID;
		string userId = RaidersServer.instance.UserID;

		app = GameFixture.Restart();

		Assert.True(app.SavegameManager.IsOperational());
		Assert.Equal(userId, RaidersServer.instance.UserID);
		Assert.Equal(amber, app.LRPlayer.Currencies.Amber);
		Assert.Equal(silver, app.LRPlayer.Currencies.Silver);
		Assert.Equal(buildings, TreeManager.Instance.BuildingGraph.GetAllBuildings().Select(b => b.Desc.name).OrderBy(n => n).ToList());
		Assert.Equal(villagers, app.CharacterManager.Characters.Values.Select(c => c.CharacterData.Data.charId).OrderBy(n => n).ToList());
		Assert.Equal(questLocation, app.MissionManager.CurrentQuestMission.MapLocationID);
		Assert.True(TreeManager.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eBakery).Single().IsWaiting());
		Assert.True(TreeManager.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eStonemason).Single().IsUnderConstruction());
		Assert.Equal(fame, app.LRPlayer.FamePoints);
	}

	// A save that can't be read (damaged, or written under another key) leaves a new game: it
	// opens on the intro fight and the first-start setup runs again instead of the game stopping.
	[Fact]
	public void UnreadableSaveStartsANewGame()
	{
		App app = GameFixture.StartNewGame();
		string savePath = SavegameManager.CurrentUserFilename;
		Application.Quit();
		Assert.True(System.IO.File.Exists(savePath));
		byte[] bytes = System.IO.File.ReadAllBytes(savePath);
		// Past the file's header the game data is garbled.
		for (int i = 40; i < bytes.Length; i++)
		{
			bytes[i] ^= 0x5A;
		}
		System.IO.File.WriteAllBytes(savePath, bytes);

		app = GameFixture.Launch(GameFixture.DataFolder);

		Assert.False(app.SavegameManager.IsOperational());
		Assert.True(GameFixture.InTheIntro());
		app = GameFixture.SkipTheIntro();
		Assert.Equal(app.GameDB.InitialGold(), app.LRPlayer.Currencies.Amber);
		Assert.NotNull(app.CharacterManager.GetCharacter("Robin"));
	}

	// Leaving the town for the map and coming back (as the map's tree button does) keeps the
	// town as it was: the tree writes itself into the save when left and reads it back.
	[Fact]
	public void LeavingForTheMapAndComingBackKeepsTheTown()
	{
		App app = GameFixture.StartNewGame();
		List<string> buildings = TreeManager.Instance.BuildingGraph.GetAllBuildings().Select(b => b.Desc.name).OrderBy(n => n).ToList();
		int villagers = app.CharacterManager.Characters.Count;

		app.SwitchScene("Map");
		Assert.True(Engine.RunUntil(() => app.IsInState("Map"), 60f));
		Assert.False(app.IsInState("Tree"));

		app.SwitchScene("Tree");
		Assert.True(Engine.RunUntil(() => app.IsInState("Tree"), 60f));

		Assert.Equal(buildings, TreeManager.Instance.BuildingGraph.GetAllBuildings().Select(b => b.Desc.name).OrderBy(n => n).ToList());
		Assert.Equal(villagers, app.CharacterManager.Characters.Count);
		Assert.Same(app.CharacterManager.GetCharacter("Robin"), app.LRPlayer.MainCharacter);
	}

	// The first visit to the map plays its opening: the first region's fog lifts and its name
	// shows; the town's tutorial step waits meanwhile and the town comes back as it was.
	[Fact]
	public void TheFirstVisitToTheMapPlaysItsOpening()
	{
		App app = GameFixture.StartNewGame();
		string step = app.TutorialManager.CurrentStep.Name;

		app.SwitchScene("Map");
		Assert.True(Engine.RunUntil(() => app.IsInState("Map") && MapController.GetInstance() != null, 60f));
		Engine.RunFor(1f);
		Assert.True(Engine.RunUntil(() => !MapController.GetInstance().HasMapAnimationRunning(), 60f));

		GameObject regionName = GameObject.FindGameObjectsWithTag("RegionNames").First(g => g.name == "Darkwood");
		Assert.True(regionName.GetComponent<exSprite>().enabled);
		Assert.DoesNotContain(Object.FindObjectsOfType<FogMarker>(), f => f.mapRegion == "Darkwood");

		app.SwitchScene("Tree");
		Assert.True(Engine.RunUntil(() => app.IsInState("Tree"), 60f));
		Assert.Equal(step, app.TutorialManager.CurrentStep.Name);
	}
}
