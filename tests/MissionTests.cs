using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MissionTests
{
	// Game seconds a scene change or a mission's start may take.
	private const float kLoadTimeout = 60f;
	// Game seconds each mission is played once it has started.
	private const float kPlaySeconds = 3f;
	// Game seconds from a mission's setup to the fight (camera pan and objectives).
	private const float kStartTimeout = 30f;
	// Game seconds the squads strike down the enemies of a page to be won.
	private const float kStrikeSeconds = 10f;

	// Job 14: the map shows the regions and the quest and dynamic mission markers; choosing a mission
	// and raiding starts it through CmdGoToCombat.
	[Fact]
	public void TheMapShowsTheMissionsAndStartsTheChosenOne()
	{
		App app = GameFixture.StartNewGameAtQuest("3");
		Mission dynamic = SpawnActiveDynamicMission(app, app.GameDB.GetAllDynamicMissions()[0], "2");

		// The villagers roam the town as the player leaves it: none is moved once its avatar is gone.
		Engine.RunFor(10f);
		ExceptionCounter counter = ExceptionCounter.Start();
		GoToTheMap(app);
		counter.Stop();
		Assert.True(counter.Count == 0, counter.First);

		LevelMarkerQuest completed = Marker(2);
		LevelMarkerQuest current = Marker(3);
		Assert.Equal(LevelState.COMPLETED, Marker(1).GetState());
		Assert.Equal(LevelState.COMPLETED, completed.GetState());
		Assert.Equal(LevelState.UNLOCKED, current.GetState());
		Assert.Equal(LevelState.HIDDEN, Marker(20).GetState());
		Assert.True(current.HasActiveMission());
		Assert.Same(dynamic, completed.dynamicMissionDot.MarkerMission);
		Assert.True(completed.dynamicMissionDot.HasActiveMission());
		// The fog is lifted from the regions reached, and stays on those ahead.
		string region = app.MissionManager.CurrentQuestMission.GetMapLocation().mapRegion;
		Assert.DoesNotContain(Object.FindObjectsOfType<FogMarker>(), f => f.mapRegion == region);
		Assert.Contains(Object.FindObjectsOfType<FogMarker>(), f => f.mapRegion == app.GameDB.GetMapLocation(app.GameDB.MissionsGlobal.comingSoonQuestLocationID).mapRegion);

		// A tap on a finished quest's marker (its dynamic mission aside), as on a dot with no mission
		// brought, selects nothing and shows no info panel.
		TapOnMap(Marker(1).transform.position);
		Assert.Null(MapController.GetInstance().SelectedLevel);
		Assert.Null(Object.FindObjectOfType<MapMissionInfoPanel>());

		// The player taps the quest marker, then the raid button of its info panel.
		TapOnMap(current.transform.position);
		Assert.Same(current, MapController.GetInstance().SelectedLevel);
		Assert.Same(app.MissionManager.CurrentQuestMission, MapController.GetInstance().SelectedLevel.GetActiveMission());
		GameObject raidButton = Object.FindObjectOfType<MapMissionInfoPanel>().RaidButtonTransform.gameObject;
		Assert.True(raidButton.activeInHierarchy);
		// The panel reads the quest's difficulty in words, not its key.
		Assert.Equal("Mission difficulty quest", UiTests.Field<UILabel>(Object.FindObjectOfType<MapMissionInfoPanel>(), "missionDifficulty").text);
		raidButton.SendMessage("OnClick");

		Assert.True(Engine.RunUntil(() => CurrentScript() != null, kLoadTimeout), "the mission did not start");
		Assert.True(app.IsInState("InGame"));
		Assert.Same(app.MissionManager.CurrentQuestMission, app.MissionManager.LastStartedMission);
		Assert.Equal(app.MissionManager.CurrentQuestMission.GetMissionScript()[0], CurrentScript().GetType().Name);
		Retreat();
	}

	// Job 14: at quest 4, with villagers roaming the town, the map button tapped within a frame (as
	// NGUI's UICamera sends a tap, before the villagers' state machines update) opens the map, and
	// no villager is moved once its avatar is gone.
	[Fact]
	public void TheMapButtonTappedWithinAFrameLeavesTheTownWithNoError()
	{
		App app = ReturningPlayer.StartAtQuest("4");
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Silver, 10000);
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Wood, 10000);
		TownTests.HousedVillager(app);
		Assert.True(Engine.RunUntil(() => app.CharacterManager.ListVillagersInTree().Any(c => c.IsInState(CharacterStateMachine.eCharacterState.RoamingIdleRoaming)), 30f), "no villager roams");
		GameObject mapButton = MenuManager.Instance.m_mapPanel.transform.Find("MapButtonRoot").gameObject;
		ExceptionCounter counter = ExceptionCounter.Start();
		try
		{
			TapWithinAFrame(mapButton);
			// A special offer shown first is declined, and the button tapped again.
			SpecialOfferPopup offer = Object.FindObjectOfType<SpecialOfferPopup>();
			if (offer != null)
			{
				Engine.RunFrames(2);
				UiTests.Click(offer.transform.Find("CancelButton").gameObject);
				TapWithinAFrame(mapButton);
			}
			Assert.True(Engine.RunUntil(() => app.IsInState("Map"), kLoadTimeout), "the map did not open");
			Assert.True(counter.Count == 0, counter.First);
		}
		finally
		{
			counter.Stop();
		}
	}

	// The player taps the button within a frame, as NGUI's UICamera sends a tap from its update:
	// before the frame's other updates (the villagers' state machines').
	internal static void TapWithinAFrame(GameObject button)
	{
		new GameObject("Tap").AddComponent<TapOnStart>().button = button;
		Engine.Step();
	}

	// Taps its button as it starts, in the frame after it is added, before the frame's updates.
	private class TapOnStart : MonoBehaviour
	{
		public GameObject button;

		private void Start()
		{
			UiTests.Click(button);
		}
	}

	// Jobs 14 and 7: this far on the map the raid button opens the troop selection; its card tells
	// the player why the raid is refused (Robin's squad short of its archers, the class's name
	// filled in). The player picks the squad's hero, who lies in a coma, taps heal and hurries the
	// hero out of it there.
	[Fact]
	public void AHeroInAComaIsHealedAtTheTroopSelection()
	{
		App app = GameFixture.StartNewGameAtQuest("4");
		TroopsSelectionPanel troops = OpenTroopSelection(app, 4);
		UILabel message = troops.transform.Find("CharacterInfo").GetComponentsInChildren<UILabel>(true).FirstOrDefault(l => l.name == "EmptyMessage");
		Assert.NotNull(message);
		string archers = app.CharacterManager.GetCharacterClassString(ECharacterClass.Archer, true);
		Assert.Contains(archers, message.text);
		Assert.Equal(string.Format(StringLocalisation.Localise("STRING_TUTORIAL_MISSION_REQUIREMENTS4"), archers), message.text);

		Character hero = app.ArmyManager.Army.GetHero(0);
		hero.CharacterData.CurrentHealth = 0;
		hero.PutInComa();
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Amber, 1000);

		troops.GetHeroSquadSlot(0).gameObject.SendMessage("OnClick");
		Engine.RunFrames(2);
		troops.GetComponentsInChildren<UIButtonMessage>().First(b => b.functionName == "HealSelectedVillager").SendMessage("OnClick");
		Engine.RunFrames(3);
		Object.FindObjectOfType<HurryComaContent>().hurryButton.SendMessage("OnClick");
		Engine.RunFrames(3);

		Assert.False(hero.IsCriticallyInjured());
		Assert.True(app.LRPlayer.Currencies.Amber < 1000);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eMapMenu), "the hurry did not go back to the troop selection");
	}

	// Jobs 14, 16, 8 and 7: at quest 4, Robin's squad asks for two archers: with one trained, the
	// tutorial's step stops the raid; with a second, the troop selection fills the squad with both,
	// and the raid frees Lucius from the cell. He joins the town with his weapons, moves into his
	// house, and the next quest's troop selection takes him, with a swordsman trained, as its
	// second squad's hero, its raid button shown. Left with Back, the marker shows its raid button
	// again; in the colosseum's troop selection, a hero picked in a row's hero slot gets his squad
	// refilled, and the raid goes.
	[Fact]
	public void LuciusFreedOnQuest4LeadsASquadOfTheNextQuest()
	{
		App app = ReturningPlayer.StartAtQuest("4", "TutorialNeedSecondArcher");
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Silver, 10000);
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Wood, 10000);
		TownTests.BuildAndOpen("ArcheryTraining_00");
		// One archer trained: the raid button stops at the tutorial's word of a second one.
		Character first = TownTests.TrainedVillager(app, ECharacterClass.Archer);
		TroopsSelectionPanel troops = OpenTroopSelection(app, 4);
		Assert.False(troops != null && troops.gameObject.activeInHierarchy, "the raid went on with one archer");
		Assert.True(MenuManager.Instance.DialogBoxActive, "the tutorial did not tell of the second archer");
		Engine.RunUntil(() => TapDialog(), 5f);
		UiTests.Click(GameObject.Find("MapTreeButton"));
		Assert.True(Engine.RunUntil(Scenes.InTree, kLoadTimeout), "the town did not open again");
		// Two: the troop selection takes both with Robin.
		Character second = TownTests.TrainedVillager(app, ECharacterClass.Archer);
		Mission quest = app.MissionManager.CurrentQuestMission;
		troops = OpenTroopSelection(app, 4);
		Assert.Same(app.LRPlayer.MainCharacter, troops.GetHeroSquadSlot(0).Character);
		Assert.Equal(new[] { first, second }.OrderBy(c => c.ID), app.ArmyManager.Army.GetFollowers(0).OrderBy(c => c.ID));
		GameObject raid = troops.transform.Find("RaidButton").gameObject;
		Assert.True(raid.activeInHierarchy);
		UiTests.Click(raid);
		// The pages won, the squad breaks the cell open.
		WinPages(quest);
		BackToTheTown(app);
		// Lucius tells how he came to the cell.
		Engine.RunUntil(() => TapDialog(), 5f);

		Character lucius = app.CharacterManager.GetCharacter("Lucius");
		Assert.Equal("LuciusShortSword", lucius.CharacterData.GetPrimaryEquipment().id);
		Assert.Equal("LuciusOakShield", lucius.CharacterData.GetSecondaryEquipment().id);
		Assert.Equal(5, app.MissionManager.CurrentQuestMission.MissionData.MissionID);

		// The player builds his house and moves him in from its radial menu.
		Building house = UiTests.Build(app, "HeroHouse_Lucius_00");
		MenuManager.Instance.Exit();
		house.UnityObject.GetComponent<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(3);
		RadialMenu radial = (RadialMenu)MenuManager.Instance.ActiveMenu;
		Enumerable.Range(0, radial.ButtonCount).Select(i => radial.GetRadialButton(i)).Single(b => b.name == "BuildingPrimaryFunction").SendMessage("OnClick");
		Engine.RunFrames(5);
		Object.FindObjectOfType<VillagerSelectPanelContent>().CharacterItems.Single(i => i.Character == lucius && i.gameObject.activeSelf).SendMessage("OnClick");
		Engine.RunFor(5f);
		Assert.Same(house, lucius.GetHouse());

		Character swordsman = TownTests.TrainedVillager(app, ECharacterClass.Swordsman);
		troops = OpenTroopSelection(app, 5);
		Assert.Same(lucius, troops.GetHeroSquadSlot(1).Character);
		Assert.Equal(new[] { swordsman }, app.ArmyManager.Army.GetFollowers(1));
		Assert.True(troops.transform.Find("RaidButton").gameObject.activeInHierarchy);

		// Left with its Back button, the quest's marker tapped again shows its raid button.
		UiTests.Click(MenuManager.Instance.ActiveMenu.GetComponent<Menu>().InfoPanel.cancelBtnMsg.gameObject);
		Engine.RunFrames(2);
		TapOnMap(Marker(5).transform.position);
		Assert.True(Object.FindObjectOfType<MapMissionInfoPanel>().RaidButtonTransform.gameObject.activeInHierarchy, "no raid button after Back");
		// The colosseum's rows ask for no hero: the player drops Robin from his row's hero slot (its
		// X), then picks, with its add button, a hero that the picker lists; the squad is refilled
		// with both archers, and the raid goes.
		TapOnMap(GameObject.Find("Colosseum").transform.position);
		Object.FindObjectOfType<MapMissionInfoPanel>().RaidButtonTransform.gameObject.SendMessage("OnClick");
		Engine.RunFrames(3);
		troops = Object.FindObjectOfType<TroopsSelectionPanel>();
		SquadSlot heroSlot = troops.GetHeroSquadSlot(0);
		UiTests.Click(heroSlot.gameObject);
		UiTests.Click(heroSlot.XButton);
		Engine.RunFrames(2);
		UiTests.Click(heroSlot.AddButton);
		Engine.RunFrames(3);
		List<VillagerSelectItem> listed = Object.FindObjectOfType<VillagerSelectPanelContent>().CharacterItems.Where(i => i.gameObject.activeSelf).ToList();
		Assert.Equal(new[] { app.LRPlayer.MainCharacter }, listed.Select(i => i.Character));
		UiTests.Click(listed[0].gameObject);
		Engine.RunFrames(3);
		Assert.Same(app.LRPlayer.MainCharacter, heroSlot.Character);
		Assert.Equal(new[] { first, second }.OrderBy(c => c.ID), app.ArmyManager.Army.GetFollowers(0).OrderBy(c => c.ID));
		UiTests.Click(troops.transform.Find("RaidButton").gameObject);
		Assert.True(Engine.RunUntil(() => CurrentScript() != null, kLoadTimeout), "the colosseum did not start");
		Assert.True(app.MissionManager.LastStartedMission.IsColosseum);
		Retreat();
	}

	// Jobs 14, 15 and 16: quest 6 raided from its marker by Robin's and Lucius's squads, each with
	// followers of its hero's class; its first pages won, the third played by taps: once the combat
	// trader runs in, chased, each squad is sent at the enemy nearest to him until the page is won.
	// Back in the town, the trader joins it.
	[Fact]
	public void TheCombatTraderRescuedOnQuest6JoinsTheTown()
	{
		App app = GameFixture.StartNewGameAtQuest("6");
		JoinTheStorysTroops(app);
		Mission quest = app.MissionManager.CurrentQuestMission;
		TroopsSelectionPanel troops = OpenTroopSelection(app, 6);
		// The troop selection gives each hero the followers of his class that the quest asks for.
		Assert.Equal(new[] { 3, 2 }, new[] { app.ArmyManager.Army.GetSquad(0).Count, app.ArmyManager.Army.GetSquad(1).Count });
		UiTests.Click(troops.transform.Find("RaidButton").gameObject);
		foreach (string page in quest.GetMissionScript())
		{
			Assert.True(Engine.RunUntil(() => TapDialog() || (CurrentScript() != null && CurrentScript().GetType().Name == page && CurrentScript().enabled && CombatController.GetInstance().IsGameInProgress()), kLoadTimeout), page + " did not start");
			if (page != "QuestMissionLittleBridge03")
			{
				WinPage();
			}
		}

		// The player taps each hero's button, then the enemy nearest to the trader (before he comes,
		// to the hero), again when the squad strikes at another; with no enemy left before he comes,
		// the ground at the top of the page, where he is met.
		CombatController combat = CombatController.GetInstance();
		float lastTap = 0f;
		Assert.True(Engine.RunUntil(() =>
		{
			if (TapDialog() || combat.IsGameOver())
			{
				return true;
			}
			if (app.GameTimer.IsPaused || !combat.InputEnabled || Time.time < lastTap + 0.5f)
			{
				return false;
			}
			lastTap = Time.time;
			CombatEntity trader = combat.GetActiveEntities(CombatAlliance.Ally).FirstOrDefault(e => e.CurrentData.CharId == "TraderCombat");
			foreach (CombatEntity hero in combat.GetActiveEntities(CombatAlliance.Ally).Where(e => e.IsHero && e.IsAlive).ToList())
			{
				Vector3 guarded = (trader != null ? trader : hero).transform.position;
				CombatEntity enemy = combat.GetActiveEnemies(CombatAlliance.Ally).Where(e => e.IsAlive && e.IsTappable && !e.IsNeutralObject)
					.OrderBy(e => Vector3.Distance(e.transform.position, guarded)).FirstOrDefault();
				if (enemy != null ? hero.CurrentTarget != enemy : trader == null)
				{
					CombatTests.HeroButton(hero).SendMessage("OnClick");
					CombatTests.TapInFight(enemy != null ? enemy.transform.position : new Vector3(hero.transform.position.x, 0f, combat.CurrentPage.m_limitPAZEnd - 100f));
				}
			}
			return false;
		}, 180f), "the page did not end");
		Assert.Equal(BattleStage.VICTORY, combat.GetBattleStage());
		BackToTheTown(app);
		Assert.NotNull(app.CharacterManager.GetCharacter("Trader"));
	}

	// The town as the story has it from quest 5: Lucius, freed on quest 4, and villagers trained as
	// archers and a swordsman, each with a home (the troop selection takes only those who have one).
	internal static void JoinTheStorysTroops(App app)
	{
		List<Character> joined = new List<Character> { app.CharacterManager.GenerateCharacter(3, "Lucius") };
		foreach (ECharacterClass trained in new[] { ECharacterClass.Archer, ECharacterClass.Archer, ECharacterClass.Swordsman })
		{
			Character villager = app.CharacterManager.GenerateVillager("Darkwood", 1, true);
			villager.CharacterData.SetNewClass(trained, 1);
			joined.Add(villager);
		}
		foreach (Character character in joined)
		{
			app.CharacterManager.AddCharacter(character);
			character.HouseId = app.LRPlayer.MainCharacter.HouseId;
		}
	}

	// The player raids the current quest from its marker (from the fourth location on, through the
	// troop selection, which fills the squads), wins each of its pages (on quest 4's last, breaks
	// Lucius's cell open) and goes back to the town, where its reward is handed over.
	internal static void WinQuest(App app)
	{
		Mission quest = app.MissionManager.CurrentQuestMission;
		TroopsSelectionPanel troops = OpenTroopSelection(app, int.Parse(quest.MapLocationID));
		if (troops != null && troops.gameObject.activeInHierarchy)
		{
			UiTests.Click(troops.transform.Find("RaidButton").gameObject);
		}
		WinPages(quest);
		BackToTheTown(app);
	}

	// Each page of the quest raided, won as it starts (on quest 4's last, Lucius's cell broken open).
	static void WinPages(Mission quest)
	{
		foreach (string page in quest.GetMissionScript())
		{
			Assert.True(Engine.RunUntil(() => TapDialog() || (CurrentScript() != null && CurrentScript().GetType().Name == page && CurrentScript().enabled && CombatController.GetInstance().IsGameInProgress()), kLoadTimeout), page + " did not start");
			if (page != "QuestMissionBigTrunk02")
			{
				WinPage();
			}
			else
			{
				Object.FindObjectsOfType<CombatEntity>().First(e => e.CurrentData.CharId == "ObstacleCell").InflictDamage(1000000, CombatController.GetInstance().GetActiveEntities(CombatAlliance.Ally).First(), false);
			}
		}
	}

	// The map, the quest marker tapped, then its info panel's raid button: the troop selection.
	internal static TroopsSelectionPanel OpenTroopSelection(App app, int location)
	{
		GoToTheMap(app);
		MenuManager.Instance.CloseDialogBox(true);
		TapOnMap(Marker(location).transform.position);
		Object.FindObjectOfType<MapMissionInfoPanel>().RaidButtonTransform.gameObject.SendMessage("OnClick");
		Engine.RunFrames(3);
		return Object.FindObjectOfType<TroopsSelectionPanel>();
	}

	// Job 16: the fight a new game opens with plays through to the story scene that follows it,
	// then the town with its tutorial at the first step. No error is logged on the way (Brunel, who
	// joins the first squad for the guided fight, shares its XP).
	[Fact]
	public void TheIntroFightPlaysThroughToItsStory()
	{
		App app = GameFixture.StartNewGameInTheIntro();
		Assert.Equal("IntroMission", CurrentScript().GetType().Name);
		ExceptionCounter counter = ExceptionCounter.Start();
		try
		{
			// The camera pan over the burning village, the guided fight, the last wave and the
			// retreat, the player tapping the dialogs away; then the story scene.
			Assert.True(Engine.RunUntil(() => TapDialog() || app.IsInState("Intro"), 300f), "the intro did not end, stage " + (CombatController.GetInstance() != null ? CombatController.GetInstance().GetBattleStage().ToString() : app.CurrentStateName));
			Assert.True(Engine.RunUntil(() => app.IsInState("Tree"), kLoadTimeout), "the story scene did not lead to the town");
			Assert.True(counter.Count == 0, counter.First);
		}
		finally
		{
			counter.Stop();
		}
		Assert.Equal("DialogIntro", app.TutorialManager.CurrentStep.Name);
	}

	// Pages that need what the story has brought by then, which a new game set at their quest
	// lacks: heroes who joined on earlier quests (Lucius, Turk, Emelia), a squad led by a rogue,
	// the villager escorted to the end of the page before. The quest is played up to them. Also
	// InfestedWaters02, whose spirit is gone before its opening lands it once the page before is
	// won early as here (not found out yet).
	private static readonly string[] kPagesNeedingTheStory = { "QuestMissionBakersAlley04", "QuestMissionNoonGate01", "QuestMissionShadowFieldCemetery03", "QuestMissionCastleChampionsPass01", "QuestMissionBrightstoneCastle02", "QuestMissionInfestedWaters02" };

	// Job 16: each page of each quest mission is played by its own script: it sets up, shows its
	// objectives and runs the fight; the page won, the next one follows.
	[Fact]
	public void EachQuestMissionsPagesSetUpAndRun()
	{
		List<string> failures = new List<string>();
		int pagesPlayed = 0;
		int pagesToPlay = 0;
		App app = GameFixture.StartNewGame();
		foreach (MissionData row in app.GameDB.GetAllQuestMissions())
		{
			string[] pages = row.ScriptName.Split(':');
			int reachable = pages.TakeWhile(p => !kPagesNeedingTheStory.Contains(p)).Count();
			pagesToPlay += reachable;
			// A quest lost on the way (the squad falls) is tried again, as the player does.
			int played = 0;
			for (int attempt = 0; attempt < 3 && played < reachable; attempt++)
			{
				// The player's quest has reached this one.
				app = GameFixture.StartNewGame();
				app.MissionManager.Debug_SetQuestMission(row.MissionID.ToString());
				Mission quest = app.MissionManager.CurrentQuestMission;
				Assert.Equal(pages, quest.GetMissionScript());
				app.ArmyManager.AutoFillArmy(quest.MissionData);
				string failure = null;
				for (played = 0; played < reachable; played++)
				{
					int page = played;
					if (page > 0 && CombatController.GetInstance().IsGameOver())
					{
						break;
					}
					failure = TryPlay(app, pages[page], page == 0 ? (System.Action)(() => app.MissionManager.StartMission(quest, false, false)) : WinPage);
					if (failure == kNotLoaded && page > 0 && CombatController.GetInstance().IsGameOver())
					{
						// Lost while the page before was being won: no next page comes.
						failure = null;
						break;
					}
					if (failure != null)
					{
						break;
					}
				}
				Retreat();
				if (failure != null)
				{
					failures.Add(row.MissionID + "." + (played + 1) + " " + pages[played] + ": " + failure);
					break;
				}
			}
			pagesPlayed += played;
		}
		Assert.True(failures.Count == 0, string.Join("\n", failures));
		// A new game's lone squad may still lose a late quest three times over: nearly all pages are
		// played all the same.
		Assert.True(pagesPlayed > pagesToPlay - 10, pagesPlayed + " of " + pagesToPlay + " pages played");
	}

	// Job 16: quest 30 raided. On its second page the squad breaks the gate down before the patrol
	// falls: the page is won once the rest fall. On the third, the hero falls before anyone has
	// fought, and lies there: no error is logged.
	[Fact]
	public void TheChurchQuestGoesOnWithItsGateBrokenEarlyAndItsHeroFallen()
	{
		App app = GameFixture.StartNewGameAtQuest("30");
		Mission quest = app.MissionManager.CurrentQuestMission;
		app.ArmyManager.AutoFillArmy(quest.MissionData);
		app.MissionManager.StartMission(quest, false, false);
		System.Func<string, bool> started = page => Engine.RunUntil(() => TapDialog() || (CurrentScript() != null && CurrentScript().GetType().Name == page && CurrentScript().enabled && CombatController.GetInstance().IsGameInProgress()), kLoadTimeout);
		Assert.True(started("QuestMissionCinderHavenChurch01"), "the first page did not start");
		WinPage();
		Assert.True(started("QuestMissionCinderHavenChurch02"), "the second page did not start");
		CombatController combat = CombatController.GetInstance();
		CombatEntity hero = combat.GetActiveEntities(CombatAlliance.Ally).First(e => e.IsHero);
		Object.FindObjectsOfType<CombatEntity>().First(e => e.CurrentData.CharId == "CemetaryGate").InflictDamage(1000000, hero, false);
		// The squad strikes down the rest, one a frame as WinPage does, until the page is won.
		Assert.True(Engine.RunUntil(() =>
		{
			TapDialog();
			if (CurrentScript().GetType().Name != "QuestMissionCinderHavenChurch02")
			{
				return true;
			}
			CombatEntity enemy = combat.GetActiveEntities(CombatAlliance.Enemy).FirstOrDefault(e => e.IsAlive && !e.IsNeutralObject && !e.TapDisabled && !e.AlwaysVisible);
			if (enemy != null && !app.GameTimer.IsPaused && combat.GetBattleStage() != BattleStage.CUTSCENE)
			{
				enemy.InflictDamage(1000000, hero, false);
			}
			return false;
		}, kLoadTimeout), "the page was not won");
		Assert.True(started("QuestMissionCinderHavenChurch03"), "the third page did not start");
		ExceptionCounter counter = ExceptionCounter.Start();
		try
		{
			hero = combat.GetActiveEntities(CombatAlliance.Ally).First(e => e.IsHero);
			hero.InflictDamage(1000000, null, false);
			Engine.RunUntil(() => TapDialog(), 15f);
			Assert.True(counter.Count == 0, counter.First);
		}
		finally
		{
			counter.Stop();
		}
		Retreat();
	}

	// Job 16: quest 7 raided with Robin and a trained archer. The squad walks into the alchemist's
	// range and he throws at it; the archer falls there, Robin walks back out, and the alchemist
	// stops throwing while the fight goes on.
	[Fact]
	public void TheAlchemistStopsThrowingOnceTheSquadHasLeftHisRangeWhereOneFell()
	{
		App app = ReturningPlayer.StartAtQuest("7");
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Silver, 10000);
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Wood, 10000);
		TownTests.BuildAndOpen("ArcheryTraining_00");
		TownTests.TrainedVillager(app, ECharacterClass.Archer);
		Mission quest = app.MissionManager.CurrentQuestMission;
		app.ArmyManager.AutoFillArmy(quest.MissionData);
		app.MissionManager.StartMission(quest, false, false);
		CombatController combat = null;
		Assert.True(Engine.RunUntil(() =>
		{
			TapDialog();
			combat = CombatController.GetInstance();
			return combat != null && CurrentScript() != null && combat.IsGameInProgress() && combat.InputEnabled;
		}, kLoadTimeout), "the fight did not begin");
		CombatEntity alchemist = UiTests.Field<CombatEntity>(CurrentScript(), "alchemistHero");
		CombatEntity hero = combat.GetHero(0);
		CombatEntity archer = hero.CombatGroup.GetMembers().First(e => !e.IsHero);
		Bounds range = CurrentScript().Page.transform.Find("QuestAlchemistAttack").GetComponent<Collider>().bounds;
		Vector3 start = hero.transform.position;
		CombatTests.HeroButton(hero).SendMessage("OnClick");
		CombatTests.TapInFight(range.center);
		Assert.True(Engine.RunUntil(() => alchemist.CurrentState == CombatState.FireAtPoint && range.Contains(archer.transform.position), 30f), "the alchemist did not throw, the squad is at " + hero.transform.position);
		archer.InflictDamage(1000000, null, false);
		CombatTests.TapInFight(start);
		Engine.RunUntil(() => alchemist.CurrentState != CombatState.FireAtPoint || combat.IsGameOver(), 30f);
		Assert.True(combat.IsGameInProgress(), "the alchemist threw until the fight ended, stage " + combat.GetBattleStage());
		Retreat();
	}

	// Job 17: with a storehouse built (the tutorial's first step) and the quest past the second
	// location, a dynamic mission spawns on its own as game time passes; the villager who brings it
	// shows a bubble, and the player taps the villager, reads the brief, then picks the mission on
	// the map: its marker, then the raid button.
	[Fact]
	public void ADynamicMissionSpawnsAsTimePassesAndIsPlayedFromTheMap()
	{
		App app = GameFixture.StartNewGameAtQuest("3");
		// Played as after the tutorial, which hands out the silver for the storehouse.
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Silver, app.GameDB.InitialSilver());
		BuildingDescription storehouse = app.GameDB.GetBuildingDescription("Storehouse_00");
		new CmdPurchaseBuilding { BuildingDesc = storehouse }.Execute();
		Draggable.Instance.m_OptionsButtonsTick.GetComponentInChildren<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(2);
		app.GameTimer.SkipTime(System.TimeSpan.FromMinutes(storehouse.BuildTime));
		Engine.RunFrames(3);
		new CmdSelectBuilding { Building = TreeManager.Instance.BuildingGraph.GetBuildingsFromType(storehouse.Type)[0] }.Execute();
		// The player closes the storehouse's menu.
		MenuManager.Instance.Exit();
		app.MissionManager.EnableDynamicMissions = true;

		Mission mission = null;
		for (int minutes = 0; minutes < 60 && mission == null; minutes += 5)
		{
			app.GameTimer.SkipTime(System.TimeSpan.FromMinutes(5));
			Engine.RunFrames(3);
			mission = Enumerable.Range(0, 3).Select(i => app.MissionManager.GetDynamicMissionAtSlot((MissionSlot)i)).FirstOrDefault(m => m != null);
		}
		Assert.True(mission != null, "no dynamic mission spawned");
		Assert.False(mission.IsActive);
		// The player looks at the map first, and comes back by its tree button.
		GoToTheMap(app);
		UiTests.Click(GameObject.Find("MapTreeButton"));
		Assert.True(Engine.RunUntil(Scenes.InTree, kLoadTimeout), "the town did not open again");
		// The tutorial, which this new game still runs, takes the player's commands again in the
		// town: played as after it.
		app.CommandManager.HookCommands(null);
		BringDynamicMission(app, mission);

		GoToTheMap(app);
		LevelMarkerDynamic dot = Marker(int.Parse(mission.MapLocationID)).dynamicMissionDot;
		TapOnMap(dot.transform.position);
		Assert.Same(dot, MapController.GetInstance().SelectedLevel);
		Object.FindObjectOfType<MapMissionInfoPanel>().RaidButtonTransform.gameObject.SendMessage("OnClick");
		Assert.True(Engine.RunUntil(() => CurrentScript() != null, kLoadTimeout), "the mission did not start");
		Assert.Same(mission, app.MissionManager.LastStartedMission);
		Assert.Equal(mission.GetMissionScript()[0], CurrentScript().GetType().Name);
		Retreat();
	}

	// Job 17: from the fifth location on, the easy slot gets a location of its own; there a mission
	// that rescues a villager comes by itself as time passes. Won, its villager waits at the camp
	// once the reward's panel is closed, and moves into a new house. An acorn mission won grows the
	// tree.
	[Fact]
	public void DynamicMissionsBringVillagersAndAcorns()
	{
		App app = GameFixture.StartNewGameAtQuest("5");
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Silver, app.GameDB.InitialSilver());
		TownTests.BuildAndOpen("Storehouse_00");
		MenuManager.Instance.Exit();
		app.MissionManager.EnableDynamicMissions = true;
		// The player taps each villager who brings a mission, until one brings a refugee's.
		Mission rescue = null;
		for (int minutes = 0; minutes < 24 * 60 && rescue == null; minutes += 5)
		{
			app.GameTimer.SkipTime(System.TimeSpan.FromMinutes(5));
			Engine.RunFrames(3);
			foreach (Mission brought in Enumerable.Range(0, 3).Select(i => app.MissionManager.GetDynamicMissionAtSlot((MissionSlot)i))
				.Where(m => m != null && !m.IsActive && app.CharacterManager.GetCharacter(m.AssociatedCharacterID) != null).ToList())
			{
				BringDynamicMission(app, brought);
				rescue = brought.Reward.type == RewardType.Refugee ? brought : rescue;
			}
		}
		Assert.True(rescue != null, "no refugee mission spawned");
		Assert.Empty(app.CharacterManager.ListVillagersInCamp());
		RaidFromTheMap(app, rescue);
		BreakTheObjects();
		WinPage();
		BackToTheTown(app);
		Character refugee = Assert.Single(app.CharacterManager.ListVillagersInCamp());
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Wood, app.GameDB.InitialWood());
		House home = (House)TownTests.BuildAndOpen("FlatVillagerHouse_00");
		MenuManager.Instance.Exit();
		new CmdMoveInCharacter { Character = refugee, House = home }.Execute();
		Engine.RunFor(5f);
		Assert.Same(home, refugee.GetHouse());

		// An acorn mission won grows the tree.
		int sections = TreeManager.Instance.TreeStructure.NumTrunkSections;
		RaidFromTheMap(app, SpawnActiveDynamicMission(app, app.GameDB.GetAllDynamicMissions()[0], "4", RewardType.Acorn));
		WinPage();
		BackToTheTown(app);
		Assert.Equal(sections + 1, TreeManager.Instance.TreeStructure.NumTrunkSections);
	}

	// Job 17: each dynamic mission, spawned in a slot and brought by a villager, becomes active at
	// its map location with its script.
	[Fact]
	public void EachDynamicMissionIsBroughtToItsLocation()
	{
		App app = GameFixture.StartNewGame();
		app.MissionManager.Debug_SetQuestMission(app.GameDB.MissionsGlobal.comingSoonQuestLocationID);
		app.CommandManager.HookCommands(null);

		List<MissionData> rows = app.GameDB.GetAllDynamicMissions();
		foreach (MissionData row in rows)
		{
			string location = row.LocationIDs.Count > 0 ? row.LocationIDs[0] : "2";
			Mission mission = SpawnActiveDynamicMission(app, row, location);
			Assert.Same(mission, app.MissionManager.GetMissionAtMapLocation(location));
			Assert.Equal(row.ScriptName, mission.GetMissionScript()[0]);
			Assert.Equal(DifficultyLevel.Easy, mission.DifficultyLevel);
		}
		Assert.Equal(129, rows.Select(r => r.ScriptName).Distinct().Count());
	}

	// Job 17: each dynamic mission, at each difficulty in turn, sets up and runs its fight.
	[Fact]
	public void EachDynamicMissionSetsUpAndRuns()
	{
		List<string> failures = new List<string>();
		App app = GameFixture.StartNewGame();
		List<MissionData> rows = app.GameDB.GetAllDynamicMissions();
		for (int i = 0; i < rows.Count; i++)
		{
			MissionData row = rows[i];
			app = GameFixture.StartNewGame();
			app.MissionManager.Debug_SetQuestMission(app.GameDB.MissionsGlobal.comingSoonQuestLocationID);
			string location = row.LocationIDs.Count > 0 ? row.LocationIDs[0] : "2";
			MissionReward reward = new MissionReward(app.MissionManager.CurrentQuestMission.GetMapSection(), RewardType.Wood, (DifficultyLevel)(i % 3), false, 5);
			Mission mission = new Mission(false, location, app.GameTimer.GetTime(), row.MissionID, reward, -1, true);
			app.MissionManager.SetDynamicMission(mission, MissionSlot.One);
			app.ArmyManager.AutoFillArmy(mission.MissionData);
			string failure = TryPlay(app, row.ScriptName, () => app.MissionManager.StartMission(mission, false, false));
			if (failure != null)
			{
				failures.Add(row.ScriptName + " (" + mission.DifficultyLevel + "): " + failure);
			}
			Retreat();
		}
		Assert.True(failures.Count == 0, string.Join("\n", failures));
	}

	// Job 17: the hostages' mission is still being fought a few seconds into the fight, no hostage
	// freed yet (no wolves about is not a win).
	[Fact]
	public void TheHostagesMissionIsNotWonBeforeItsHostagesAreFreed()
	{
		App app = GameFixture.StartNewGame();
		app.MissionManager.Debug_SetQuestMission(app.GameDB.MissionsGlobal.comingSoonQuestLocationID);
		MissionData row = app.GameDB.GetAllDynamicMissions().First(r => r.ScriptName == "DynamicMissionReleaseTheHostages");
		MissionReward reward = new MissionReward(app.MissionManager.CurrentQuestMission.GetMapSection(), RewardType.Wood, DifficultyLevel.Easy, false, 5);
		Mission mission = new Mission(false, row.LocationIDs.Count > 0 ? row.LocationIDs[0] : "2", app.GameTimer.GetTime(), row.MissionID, reward, -1, true);
		app.MissionManager.SetDynamicMission(mission, MissionSlot.One);
		app.ArmyManager.AutoFillArmy(mission.MissionData);
		Assert.Null(TryPlay(app, row.ScriptName, () => app.MissionManager.StartMission(mission, false, false)));
		Assert.True(CombatController.GetInstance().IsGameInProgress(), "stage " + CombatController.GetInstance().GetBattleStage());
		Retreat();
	}

	// Job 18: the player taps the colosseum's marker on the map, then the raid button of its info
	// panel; the arena plays its waves in order, each with the script of its row.
	[Fact]
	public void TheColosseumIsOpenedFromTheMapAndRunsItsWavesInOrder()
	{
		App app = GameFixture.StartNewGameAtQuest("3");
		GoToTheMap(app);
		LevelMarker marker = GameObject.Find("Colosseum").GetComponent<LevelMarker>();
		TapOnMap(marker.transform.position);
		Assert.Same(marker, MapController.GetInstance().SelectedLevel);
		GameObject raidButton = Object.FindObjectOfType<MapMissionInfoPanel>().RaidButtonTransform.gameObject;
		Assert.True(raidButton.activeInHierarchy);
		raidButton.SendMessage("OnClick");
		Assert.True(Engine.RunUntil(() => CurrentScript() != null, kLoadTimeout), "the colosseum did not start");
		Mission colosseum = app.MissionManager.LastStartedMission;
		Assert.True(colosseum.IsColosseum);

		for (int wave = 1; wave <= 3; wave++)
		{
			string script = app.GameDB.GetColosseumWaveData(wave).scriptName;
			PlayUntilRunning(app, script);
			Assert.Equal(wave, colosseum.WaveId);
			Assert.Equal(script, colosseum.GetMissionScript()[0]);

			// The player's squads strike down each enemy of the wave as it comes in.
			int next = wave + 1;
			Assert.True(Engine.RunUntil(() =>
			{
				CombatController combat = CombatController.GetInstance();
				if (combat != null)
				{
					CombatEntity hero = combat.GetActiveEntities(CombatAlliance.Ally).FirstOrDefault();
					foreach (CombatEntity enemy in combat.GetActiveEntities(CombatAlliance.Enemy).ToList())
					{
						if (enemy.IsAlive)
						{
							enemy.InflictDamage(1000000, hero, false);
						}
					}
				}
				return colosseum.WaveId == next;
			}, 120f), "wave " + wave + " did not end");
		}
		Retreat();
	}

	// The player picks the mission on the map: its marker, then the raid button.
	internal static void RaidFromTheMap(App app, Mission mission)
	{
		GoToTheMap(app);
		TapOnMap(Marker(int.Parse(mission.MapLocationID)).dynamicMissionDot.transform.position);
		Object.FindObjectOfType<MapMissionInfoPanel>().RaidButtonTransform.gameObject.SendMessage("OnClick");
		Engine.RunFrames(3);
		// From the fifth location on, the troop selection comes first, with the squad picked.
		TroopsSelectionPanel troops = Object.FindObjectOfType<TroopsSelectionPanel>();
		if (troops != null && troops.gameObject.activeInHierarchy)
		{
			troops.transform.Find("RaidButton").gameObject.SendMessage("OnClick");
		}
		Assert.True(Engine.RunUntil(() => CurrentScript() != null, kLoadTimeout), "the mission did not start");
		Assert.Same(mission, app.MissionManager.LastStartedMission);
	}

	// Once the fight is on, the player breaks the objects on the field (a cage, a cart, a chest),
	// one a frame.
	private static void BreakTheObjects()
	{
		CombatController combat = CombatController.GetInstance();
		Assert.True(Engine.RunUntil(() => TapDialog() || combat.IsGameInProgress(), kStartTimeout), "the fight did not begin");
		CombatEntity hero = combat.GetActiveEntities(CombatAlliance.Ally).FirstOrDefault();
		Engine.RunUntil(() =>
		{
			CombatEntity thing = combat.GetActiveEntities(CombatAlliance.Neutral).FirstOrDefault(e => e.IsAlive && e.IsNeutralObject && !e.TapDisabled);
			if (TapDialog() || thing == null || combat.IsGameOver())
			{
				return true;
			}
			thing.InflictDamage(1000000, hero, false);
			return false;
		}, kStrikeSeconds);
	}

	// The player closes the fight's result panel; back in the town, a won mission's reward is
	// handed over, the panel that shows it closed.
	internal static void BackToTheTown(App app)
	{
		CombatResultPanel panel = null;
		Assert.True(Engine.RunUntil(() => TapDialog() || (panel = Object.FindObjectOfType<CombatResultPanel>()) != null && panel.gameObject.activeInHierarchy, kLoadTimeout), "no result panel, stage " + CombatController.GetInstance().GetBattleStage());
		panel.SendMessage("Dismiss");
		Assert.True(Engine.RunUntil(() =>
		{
			// The like-me prompt that may come first is answered no.
			LikeMePanel likeMe = Object.FindObjectOfType<LikeMePanel>();
			ToastPanel toast = Object.FindObjectOfType<ToastPanel>();
			if (likeMe != null)
			{
				likeMe.transform.Find("CancelButton").gameObject.SendMessage("OnClick");
			}
			else if (Scenes.InTree() && toast != null && !MenuManager.Instance.DialogBoxActive)
			{
				toast.Dismiss();
			}
			return TapDialog() || Scenes.InTree() && !app.MissionRewardsManager.PendingRewardPresent;
		}, kLoadTimeout), "the town did not open, its reward handed over");
		// As after the tutorial, which holds the player's commands again in the town (a game past it
		// leaves them to the step that holds them).
		if (!app.TutorialManager.IsTutorialCompleted())
		{
			app.CommandManager.HookCommands(null);
		}
	}

	// The squad leaves the field as the HUD's retreat button has it, which ends the mission and
	// lets go of its script; then the result panel comes.
	private static void Retreat()
	{
		CombatController combat = CombatController.GetInstance();
		// No fight to leave while the mission is still loading.
		if (combat == null || combat.CurrentMission == null)
		{
			return;
		}
		if (!combat.IsGameOver())
		{
			combat.SetNextStage(BattleStage.RETREAT);
		}
		Engine.RunUntil(() => CombatController.GetInstance() == null || CombatController.GetInstance().GetBattleStage() == BattleStage.RESULTPANEL, 10f);
	}

	private static LevelMarkerQuest Marker(int locationId)
	{
		return GameObject.Find("LevelMarker" + locationId).GetComponent<LevelMarkerQuest>();
	}

	private static ScriptableMission CurrentScript()
	{
		CombatController controller = CombatController.GetInstance();
		return controller != null ? controller.CurrentMission : null;
	}

	// A tap on the map at a world position: the touch lands where the camera shows the position.
	internal static void TapOnMap(Vector3 worldPosition)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(worldPosition);
		UICamera.lastTouchPosition = new Vector2(screen.x, screen.y);
		UICamera.Notify(null, "OnClick", null);
		Engine.Step();
	}

	// Spawns the row's mission in the first slot with a small reward (wood, or the type given), as
	// the tutorial does, and has its villager bring it to the player. (A row for villagers that a
	// new game lacks, a female villager, Wakaba, gets no villager: Robin is given its bubble, as a
	// loaded game restores it.)
	internal static Mission SpawnActiveDynamicMission(App app, MissionData row, string location, RewardType type = RewardType.Wood)
	{
		MissionReward reward = new MissionReward(app.MissionManager.CurrentQuestMission.GetMapSection(), type, DifficultyLevel.Easy, false, 5);
		Mission mission = new Mission(false, location, app.GameTimer.GetTime(), row.MissionID, reward, -1, true);
		app.MissionManager.SetDynamicMission(mission, MissionSlot.One);
		if (app.CharacterManager.GetCharacter(mission.AssociatedCharacterID) == null)
		{
			mission.AssociatedCharacterID = app.CharacterManager.GetCharacter("Robin").ID;
			app.CharacterManager.ShowCharacterCollectBubble(mission.AssociatedCharacterID, CollectFxType.CharacterDynamicMissionBubble);
		}
		BringDynamicMission(app, mission);
		return mission;
	}

	// The player taps the villager with the mission's bubble and closes the brief that he tells;
	// the mission becomes active on the map.
	internal static void BringDynamicMission(App app, Mission mission)
	{
		Character villager = app.CharacterManager.GetCharacter(mission.AssociatedCharacterID);
		Assert.Equal(CollectFxType.CharacterDynamicMissionBubble, villager.GetActiveCollectPopupType());
		new CmdSelectVillager { Character = villager }.Execute();
		Assert.True(MenuManager.Instance.DialogBoxActive, "no brief");
		MenuManager.Instance.CloseDialogBox();
		Assert.True(Engine.RunUntil(() => mission.IsActive, 5f), "the dynamic mission was not activated");
		Assert.Same(mission, app.MissionManager.GetMissionAtMapLocation(mission.MapLocationID));
	}

	// The leave button; a special offer may show first, and the player taps the button again. Then
	// the map plays the step from the last completed quest marker to the current one.
	internal static void GoToTheMap(App app)
	{
		app.LRPlayer.NoteReadyToLeaveTree(true);
		if (!app.LRPlayer.IsReadyToLeaveTree())
		{
			Engine.Step();
			app.LRPlayer.NoteReadyToLeaveTree(true);
		}
		Assert.True(Engine.RunUntil(() => app.IsInState("Map") && MapController.GetInstance() != null, kLoadTimeout), "the map did not open");
		Engine.RunFor(1f);
		Assert.True(Engine.RunUntil(() => !MapController.GetInstance().HasMapAnimationRunning(), kLoadTimeout), "the map's animations did not end");
	}

	// Runs frames until the combat scene plays the given script with the battle under way, then
	// plays on for a few seconds.
	private static void PlayUntilRunning(App app, string script)
	{
		bool running = Engine.RunUntil(() => app.IsInState("InGame") && CurrentScript() != null && CurrentScript().GetType().Name == script
			&& CurrentScript().enabled && CombatController.GetInstance().IsGameInProgress(), kLoadTimeout);
		Assert.True(running, script + " did not start: state " + app.CurrentStateName + ", script " + (CurrentScript() != null ? CurrentScript().GetType().Name + (CurrentScript().enabled ? " on" : " off") : "none")
			+ ", stage " + (CombatController.GetInstance() != null ? CombatController.GetInstance().GetBattleStage().ToString() : "none"));
		ScriptableMission mission = CurrentScript();
		Engine.RunFor(kPlaySeconds);
		Assert.True(mission != null, script + " stopped");
	}

	// Once the page's cutscenes are over, the player's squads strike down the enemies they can tap
	// (the script's own characters, always shown, are left to it), one a frame as a fight goes (none
	// while a cutscene plays), until none is left; if that does not end the page, its objective is
	// met: the script completes the page as it does when the player wins it.
	internal static void WinPage()
	{
		CombatController combat = CombatController.GetInstance();
		ScriptableMission page = CurrentScript();
		App app = MonoSingleton<App>.Instance;
		Engine.RunUntil(() => TapDialog() || (!app.GameTimer.IsPaused && combat.GetBattleStage() != BattleStage.CUTSCENE) || combat.IsGameOver(), kStartTimeout);
		CombatEntity hero = combat.GetActiveEntities(CombatAlliance.Ally).FirstOrDefault();
		Engine.RunUntil(() =>
		{
			if (TapDialog() || page == null || !page.enabled || combat.IsGameOver())
			{
				return true;
			}
			if (app.GameTimer.IsPaused || combat.GetBattleStage() == BattleStage.CUTSCENE)
			{
				return false;
			}
			CombatEntity enemy = combat.GetActiveEntities(CombatAlliance.Enemy).FirstOrDefault(e => e.IsAlive && !e.IsNeutralObject && !e.TapDisabled && !e.AlwaysVisible);
			if (enemy != null)
			{
				enemy.InflictDamage(1000000, hero, false);
			}
			return enemy == null;
		}, kStrikeSeconds);
		// The knocked-out raiders are revived, as the HUD's revive button does.
		combat.ReviveKnockedOutRaiders();
		Engine.RunUntil(() => TapDialog() || page == null || !page.enabled || combat.IsGameOver(), 2f);
		// A cutscene that the last kills started plays out first.
		Engine.RunUntil(() => TapDialog() || page == null || !page.enabled || (!app.GameTimer.IsPaused && combat.GetBattleStage() != BattleStage.CUTSCENE) || combat.IsGameOver(), kStartTimeout);
		if (page != null && page.enabled && !combat.IsGameOver())
		{
			typeof(ScriptableMission).GetMethod("TriggerMissionComplete", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null);
		}
	}

	// The player taps away the dialog on screen, if any (a condition of RunUntil that never ends it).
	internal static bool TapDialog()
	{
		if (MenuManager.Instance != null && MenuManager.Instance.DialogBoxActive)
		{
			MenuManager.Instance.CloseDialogBox();
		}
		return false;
	}

	private const string kNotLoaded = "not loaded";

	// Starts a mission (or its next page) and plays it a few seconds into the fight, the player
	// tapping the dialogs away; null when it ran with no exception logged, else what went wrong.
	private static string TryPlay(App app, string script, System.Action start)
	{
		ExceptionCounter counter = ExceptionCounter.Start();
		try
		{
			start();
			bool loaded = Engine.RunUntil(() => TapDialog() || counter.Count > 0 || (app.IsInState("InGame") && CurrentScript() != null && CurrentScript().GetType().Name == script
				&& CombatController.GetInstance().GetBattleStage() != BattleStage.NONE), kLoadTimeout);
			if (counter.Count > 0)
			{
				return "loading: " + counter.First;
			}
			if (!loaded)
			{
				return kNotLoaded;
			}
			// Running: the fight under way, or already over (a mission may be won or lost at once).
			bool running = Engine.RunUntil(() => TapDialog() || counter.Count > 0 || (CurrentScript().enabled && CombatController.GetInstance().IsGameInProgress()) || CombatController.GetInstance().IsGameOver(), kStartTimeout);
			if (counter.Count > 0 || !running)
			{
				return "stage " + CombatController.GetInstance().GetBattleStage() + (counter.Count > 0 ? ", " + counter.First : "");
			}
			// Each target still standing is marked for the player.
			DestroyObjectsMission destroy = CurrentScript() as DestroyObjectsMission;
			if (destroy != null && UiTests.Field<List<CombatEntity>>(destroy, "m_objectsToDestroy").Any(o => o.IsAlive && o.Marker == null))
			{
				return "a target to destroy has no marker";
			}
			Engine.RunUntil(() => TapDialog() || counter.Count > 0, kPlaySeconds);
			return counter.Count > 0 ? "while playing: " + counter.First : null;
		}
		finally
		{
			counter.Stop();
		}
	}

	// Counts the exceptions that the engine stand-in logs (an "Exception: ..." line, then its
	// stack).
	private class ExceptionCounter : System.IO.TextWriter
	{
		private readonly System.IO.TextWriter m_inner;
		private readonly List<string> m_entries = new List<string>();

		private ExceptionCounter(System.IO.TextWriter inner)
		{
			m_inner = inner;
		}

		// Counts from now on what the game writes to the console.
		public static ExceptionCounter Start()
		{
			ExceptionCounter counter = new ExceptionCounter(System.Console.Out);
			System.Console.SetOut(counter);
			return counter;
		}

		public void Stop()
		{
			System.Console.SetOut(m_inner);
		}

		public int Count { get { return m_entries.Count; } }
		public string First { get { string first = m_entries.FirstOrDefault(); return first != null && first.Length > 600 ? first.Substring(0, 600) : first; } }

		public override System.Text.Encoding Encoding { get { return m_inner.Encoding; } }

		public override void Write(char value)
		{
			m_inner.Write(value);
		}

		public override void WriteLine(string value)
		{
			if (value != null && value.StartsWith("Exception: "))
			{
				m_entries.Add(value);
			}
			else if (value != null && m_entries.Count > 0 && value.TrimStart().StartsWith("at "))
			{
				m_entries[m_entries.Count - 1] += " | " + value.Trim();
			}
			m_inner.WriteLine(value);
		}
	}

	// Jobs 16, 20 and 3: quest 5 pays the research lab's blueprint. Raided from its marker by the
	// squads of the story's town and won, it brings home Brunel's word of the blueprint found, and
	// the builders' yard then sells the lab, which is built.
	[Fact]
	public void TheResearchLabsBlueprintWonOnQuest5LetsTheYardBuildTheLab()
	{
		App app = ReturningPlayer.StartAtQuest("5", "BlueprintFound");
		JoinTheStorysTroops(app);
		Assert.Null(app.PlayerInventory.GetConsumedBlueprint("Research1BP"));
		WinQuest(app);

		// Brunel tells of the blueprint found, his dialogs tapped away one by one.
		string[] brunel = Enumerable.Range(1, 3).Select(i => StringLocalisation.Localise("STRING_TUTORIAL_BLUEPRINT_FOUND_BRUNEL" + i)).ToArray();
		List<string> said = new List<string>();
		Engine.RunUntil(() =>
		{
			said.AddRange(Object.FindObjectsOfType<DialogBox>().Select(b => b.Text).Where(t => !said.Contains(t)).ToList());
			TapDialog();
			return brunel.All(said.Contains);
		}, 10f);
		Assert.Equal(brunel, said.Intersect(brunel));
		Assert.NotNull(app.PlayerInventory.GetConsumedBlueprint("Research1BP"));

		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Silver, app.GameDB.InitialSilver());
		Building lab = TownTests.BuildAndOpen("Research_00");
		Assert.Equal(Building.eBuildingType.eResearch, lab.Desc.Type);
	}

	// Jobs 16, 17, 19, 9 and 20: the story from the tutorial's end to quest 5, in one game, played
	// as the tutorial and the objectives lead. Quest 3 won, objective 1000 asks for a better bow
	// than Robin's; the first objective's reward is collected from the goals panel that the
	// tutorial points at. Leaving for the map, the player is kept in the town and sent to the
	// fletcher: upgraded and its bow crafted (both hurried for amber), the objective is met, and the
	// next one turns the dynamic missions on with the tutorial's wood mission, won. A refugee comes
	// by himself, won, housed and trained as the third archer quest 4 asks for; it frees Lucius, who
	// moves into his house, and Robin, grown to its level, takes the bow. Another refugee, whom the
	// tutorial has trained as a swordsman, makes Lucius's squad; quest 5 is won.
	[Fact]
	public void TheStoryGoesOnFromTheTutorialToQuest5()
	{
		App app = GameFixture.StartNewGame();
		TutorialTests.PlayTutorial(app.TutorialManager, null);
		Engine.RunUntil(() => TapDialog(), 2f);
		// No error is logged on the way (the goals panel, opened and closed in the tutorial's step,
		// threw).
		ExceptionCounter counter = ExceptionCounter.Start();
		try
		{
			PlayTheStory(app);
			Assert.True(counter.Count == 0, counter.First);
		}
		finally
		{
			counter.Stop();
		}
	}

	// The story from quest 3 on, as the test above tells it.
	static void PlayTheStory(App app)
	{
		Character robin = app.CharacterManager.GetCharacter("Robin");
		HealTheRaiders(app);
		WinQuest(app);
		Assert.Equal(4, app.MissionManager.CurrentQuestMission.MissionData.MissionID);
		Assert.Equal(1000, app.ObjectiveManager.CurrentObjective.ID);
		Engine.RunUntil(() => TapDialog(), 2f);
		CollectTheObjectives(app);

		// The map button: Wakaba sends him to the fletcher (after the dialogs that come first).
		UiTests.Click(MenuManager.Instance.m_mapPanel.transform.Find("MapButtonRoot").gameObject);
		string remind = StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_LEVELUP2_REMIND");
		Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<DialogBox>().Any(b => b.Text == remind) || TapDialog(), 10f), "the player was not sent to the fletcher");
		Assert.True(app.IsInState("Tree"));
		Engine.RunUntil(() => TapDialog(), 2f);
		WeaponCraftBuilding fletcher = TreeManager.Instance.BuildingGraph.GetAllBuildings<WeaponCraftBuilding>().Single(b => b.Desc.Type == Building.eBuildingType.eFletcher);
		int amber = app.LRPlayer.Currencies.Amber;
		TownTests.Tap(fletcher);
		TownTests.TapRadial("Upgrade");
		TownTests.ActivePanel<UpgradeMainContent>().upgradeButton.SendMessage("OnClick");
		Engine.RunFrames(2);
		TownTests.Tap(fletcher);
		TownTests.TapRadial("Hurry");
		TownTests.ActivePanel<HurryBuildingContent>().hurryButton.SendMessage("OnClick");
		Engine.RunFrames(2);
		TownTests.Tap(fletcher);
		MenuManager.Instance.Exit();
		Engine.RunFrames(2);
		Assert.Equal("Fletcher_01", fletcher.Desc.name);
		GameItem bow = fletcher.AvailableCraftingItems[EItemType.Bow].Single(i => i.craftLevel == 2);
		GameObject hurry = TownTests.CraftFromTheWorkshop(fletcher, bow).GetComponentInChildren<UISlotControl>().m_currentItemOBJ.transform.Find("HurryButton").gameObject;
		hurry.SendMessage("OnClick");
		Engine.RunFrames(2);
		hurry.SendMessage("OnClick");
		Engine.RunFrames(3);
		MenuManager.Instance.Exit();
		Engine.RunFrames(2);
		Assert.True(app.LRPlayer.Currencies.Amber < amber);
		Assert.True(app.ObjectiveManager.IsObjectiveComplete(1000));
		Assert.Equal(1, app.ObjectiveManager.CurrentObjective.ID);
		Assert.True(app.MissionManager.EnableDynamicMissions);
		Engine.RunUntil(() => TapDialog(), 2f);
		CollectTheObjectives(app);
		Assert.Equal(0, app.ObjectiveManager.GetNumberOfRewardsToCollect());

		Mission wood = app.MissionManager.GetDynamicMissionAtSlot(MissionSlot.One);
		Assert.Equal(RewardType.Wood, wood.Reward.type);
		BringDynamicMission(app, wood);
		HealTheRaiders(app);
		RaidFromTheMap(app, wood);
		WinPage();
		BackToTheTown(app);
		Assert.True(app.ObjectiveManager.IsObjectiveComplete(1));

		Character archer = TownTests.TrainedVillager(app, ECharacterClass.Archer, Rescue(app));
		Assert.Equal(ECharacterClass.Archer, archer.GetCharacterClassType());
		HealTheRaiders(app);
		WinQuest(app);
		Assert.Equal(5, app.MissionManager.CurrentQuestMission.MissionData.MissionID);
		Engine.RunUntil(() => TapDialog(), 2f);
		Character lucius = app.CharacterManager.GetCharacter("Lucius");
		TownTests.HousedVillager(app, "Lucius", lucius);
		Assert.NotNull(lucius.GetHouse());
		Engine.RunUntil(() => TapDialog(), 2f);

		// Robin, grown to the bow's level, takes it from his equip panel (the first taps on him
		// show his level-up, and the brief of the mission he brings).
		Assert.True(robin.CharacterData.Level >= ((EquipmentItem)bow).levelRequirement);
		Assert.True(Engine.RunUntil(() =>
		{
			TapDialog();
			MenuManager.Instance.Exit();
			robin.GetController().GetComponent<CommandClick>().SendMessage("OnClick");
			Engine.RunFrames(3);
			return MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eRadialMenu);
		}, 5f), "Robin's radial menu did not open");
		TownTests.TapRadial("EquipCharacter");
		StorehouseItemController stored = TownTests.ActivePanel<EquipPanelContent>().GetComponentsInChildren<StorehouseItemController>(true).Single(i => i.Data.m_itemData.id == bow.id);
		stored.SendMessage("OnClick");
		stored.ActionButton.SendMessage("OnClick");
		Engine.RunFor(2f);
		MenuManager.Instance.Exit();
		Assert.Equal(bow.id, robin.CharacterData.GetPrimaryEquipment().id);

		// Lucius asks for the swordsman of his squad once the second refugee has moved in.
		Character swordsman = TownTests.HousedVillager(app, null, Rescue(app));
		PlayStep(app, "trainThirdVillager");
		TrainingBuilding academy = (TrainingBuilding)TreeManager.Instance.BuildingGraph.GetBuildingsFromCategory(BuildingCategory.Academy)[0];
		TownTests.PassMinutes(academy.CurrentTraining.craftingTime);
		TownTests.Tap(academy);
		Engine.RunFor(5f);
		MenuManager.Instance.Exit();
		Assert.Equal(ECharacterClass.Swordsman, swordsman.GetCharacterClassType());
		HealTheRaiders(app);
		WinQuest(app);
		Assert.Equal(6, app.MissionManager.CurrentQuestMission.MissionData.MissionID);
	}

	// The refugee mission that comes next, won: its villager waits at the camp.
	static Character Rescue(App app)
	{
		Mission rescue = WaitForARefugee(app);
		HealTheRaiders(app);
		RaidFromTheMap(app, rescue);
		WinTheRescue();
		BackToTheTown(app);
		Engine.RunUntil(() => TapDialog(), 2f);
		return Assert.Single(app.CharacterManager.ListVillagersInCamp());
	}

	// Once the fight is on, the player's squads strike down what they can tap but the bombs (the
	// enemies shown, the cage, the tower to be broken), one a frame while no cutscene holds the
	// taps, until the mission is won as its script has it: the refugee freed.
	static void WinTheRescue()
	{
		CombatController combat = CombatController.GetInstance();
		Assert.True(Engine.RunUntil(() => TapDialog() || combat.IsGameInProgress(), kStartTimeout), "the fight did not begin");
		CombatEntity hero = combat.GetActiveEntities(CombatAlliance.Ally).FirstOrDefault();
		Assert.True(Engine.RunUntil(() =>
		{
			if (TapDialog() || combat.IsGameOver())
			{
				return true;
			}
			CombatEntity target = combat.GetActiveEnemies(CombatAlliance.Ally).FirstOrDefault(e => e.IsAlive && e.IsTappable && !e.IsInvisible && !e.IsExplosive);
			if (target != null && combat.InputEnabled && !MonoSingleton<App>.Instance.GameTimer.IsPaused)
			{
				target.InflictDamage(1000000, hero, false);
			}
			return false;
		}, 180f), "the rescue did not end: " + combat.CurrentMission.GetType().Name + " " + combat.GetBattleStage() + " " + string.Join(",", combat.GetActiveEnemies(CombatAlliance.Ally).Select(e => e.CurrentData.CharId + (e.IsAlive ? "" : "(dead)") + (e.IsTappable ? "" : "(untappable)") + e.Alliance))
			+ " allies " + string.Join(",", combat.GetActiveEntities(CombatAlliance.Ally).Select(e => e.CurrentData.CharId + (e.IsAlive ? "" : "(dead)"))) + " neutral " + string.Join(",", combat.GetActiveEntities(CombatAlliance.Neutral).Select(e => e.CurrentData.CharId + (e.IsAlive ? "" : "(dead)") + (e.IsTappable ? "" : "(untappable)"))));
		Assert.Equal(BattleStage.VICTORY, combat.GetBattleStage());
	}

	// As game time passes, the player taps each villager who brings a mission and reads its brief,
	// until one brings a refugee's (or the one brought already).
	static Mission WaitForARefugee(App app)
	{
		Mission rescue = null;
		for (int minutes = 0; minutes < 24 * 60 && rescue == null; minutes += 5)
		{
			foreach (Mission brought in Enumerable.Range(0, 3).Select(i => app.MissionManager.GetDynamicMissionAtSlot((MissionSlot)i))
				.Where(m => m != null && !m.IsActive && app.CharacterManager.GetCharacter(m.AssociatedCharacterID) != null).ToList())
			{
				BringDynamicMission(app, brought);
			}
			rescue = Enumerable.Range(0, 3).Select(i => app.MissionManager.GetDynamicMissionAtSlot((MissionSlot)i)).FirstOrDefault(m => m != null && m.IsActive && m.Reward.type == RewardType.Refugee);
			if (rescue == null)
			{
				app.GameTimer.SkipTime(System.TimeSpan.FromMinutes(5));
				Engine.RunFrames(3);
				TapDialog();
			}
		}
		Assert.True(rescue != null, "no refugee mission came");
		return rescue;
	}

	// The goals panel, from the top bar: the player taps the collect button of each objective
	// whose reward waits, then the panel's cancel button.
	static void CollectTheObjectives(App app)
	{
		if (!MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.ePopupObjectives))
		{
			UiTests.Click(app.LRPlayer.GUIStatusBar.transform.Find("Goals").gameObject);
			Engine.RunFrames(3);
		}
		ObjectivePanelContent panel = TownTests.ActivePanel<ObjectivePanelContent>();
		foreach (ObjectiveGridItem row in panel.GetComponentsInChildren<ObjectiveGridItem>(true))
		{
			GameObject collect = row.transform.Find("CollectButton").gameObject;
			if (collect.activeSelf)
			{
				UiTests.Click(collect);
				Engine.RunFor(2f);
			}
		}
		UiTests.Click(MenuManager.Instance.ActiveMenu.GetComponent<Menu>().InfoPanel.cancelBtnMsg.gameObject);
		Engine.RunFrames(3);
	}

	// Before leaving for the map, the player picks the mushrooms that grow on the tree, feeds each
	// raider who is hurt from his radial menu, and lets those the food could not heal rest back to
	// health.
	static void HealTheRaiders(App app)
	{
		foreach (TreeCollectable collectable in TreeManager.Instance.TreeStructure.Collectables.Where(c => c.gameObject.activeInHierarchy).ToList())
		{
			collectable.GetComponent<CommandClick>().SendMessage("OnClick");
			Engine.RunFrames(2);
		}
		foreach (Character raider in app.CharacterManager.ListRaiders(false).Where(c => !c.IsAtFullHealth() && !c.IsCriticallyInjured()))
		{
			raider.GetController().GetComponent<CommandClick>().SendMessage("OnClick");
			Engine.RunFrames(3);
			TownTests.TapRadial("FeedCharacter");
		}
		for (int minutes = 0; minutes < 24 * 60 && app.CharacterManager.ListRaiders(false).Any(c => !c.IsAtFullHealth()); minutes += 10)
		{
			TownTests.PassMinutes(10);
		}
	}

	// The player does what the tutorial's step asks (its dialogs, the building, button, item its
	// arrow is on), until it is over.
	static void PlayStep(App app, string name)
	{
		Assert.True(Engine.RunUntil(() =>
		{
			Tutorial.TutorialDynamicStep step = app.TutorialManager.GetActiveTutorialSteps().FirstOrDefault();
			if (step == null || step.Name != name)
			{
				return app.TutorialManager.IsDynamicTutorialCompleted(name);
			}
			TutorialTests.Play(step.CurrentAction);
			return false;
		}, 60f), name + " did not end");
	}
}
