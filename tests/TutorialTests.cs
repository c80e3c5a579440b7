using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The guided tutorial (job 20): a new game, played by doing what each step's prompt asks, walks
/// every step in order to the last.
/// </summary>
public class TutorialTests
{
	// Game seconds the player may take over one action of a step (a fight included).
	private const float kActionTimeout = 300f;

	// The guided steps in their order. FeedRobin passes at once: Robin is fed in SelectRobin;
	// HurryCraftBow too: the bow is hurried and collected in CraftBow; and Rent, which asks nothing.
	private static readonly string[] kSteps = {
		"DialogIntro", "BuildStorehouse", "CollectStorehouse", "CongratsStorehouse", "Pickup1", "SelectRobin", "GoToMap_01",
		"FirstMission", "FirstCombat", "CampfireStep", "BuildHouse", "HurryHouse", "CollectHouse", "MoveInHouse", "BuildAcademy",
		"CollectAcademy", "TrainVillager", "CollectTrainning", "GoToMap_02", "SecondMission", "SecondCombat",
		"SelectRobinLevelUp", "NewWeapon", "BuildFletchery", "HurryFletchery", "CollectFletchery", "CraftBow",
		"EquipBow", "EquipCongrats", "EndTuto" };

	[Fact]
	public void NewGameWalksTheTutorialStepsInOrder()
	{
		App app = GameFixture.StartNewGame();

		List<string> walked = PlayTutorial(app.TutorialManager, "GoToMap_02");
		// The town as the steps leave it before the second fight: the storehouse, the house with
		// its villager, the academy and the archer it trained; the first quest won.
		List<Building> town = TreeManager.Instance.BuildingGraph.GetAllBuildings();
		Assert.True(town.Single(b => b.Desc.name == "Storehouse_00").IsOperational());
		Assert.Contains(town.OfType<House>(), h => h.Desc.Type == Building.eBuildingType.eDwelling && h.IsOccupied);
		Assert.True(town.Single(b => b.Desc.name == "ArcheryTraining_00").IsOperational());
		Assert.NotEmpty(app.CharacterManager.ListCharactersOfClass(ECharacterClass.Archer, false).Where(c => c.CharacterData.CharId != "Robin"));
		Assert.Equal(2, app.MissionManager.CurrentQuestMission.MissionData.MissionID);
		walked.AddRange(PlayTutorial(app.TutorialManager, "HurryFletchery"));
		// The second quest won, around the rock, and the fletchery being built.
		Assert.Equal(3, app.MissionManager.CurrentQuestMission.MissionData.MissionID);
		Assert.True(TreeManager.Instance.BuildingGraph.GetAllBuildings().Single(b => b.Desc.name == "FletcherHouse_00").IsHavingWorkDone());
		walked.AddRange(PlayTutorial(app.TutorialManager, null));

		Assert.Equal(kSteps, walked);
		Assert.True(app.TutorialManager.IsTutorialCompleted());
		// Robin carries the bow made in the fletchery. The objectives run from the first, the next
		// quest; the dynamic missions wait for the one after it.
		Assert.Equal("CableBack", app.CharacterManager.GetCharacter("Robin").CharacterData.GetPrimaryEquipment().id);
		Assert.True(app.ObjectiveManager.ObjectivesActive);
		Assert.Equal(0, app.ObjectiveManager.CurrentObjective.ID);
		Assert.False(app.MissionManager.EnableDynamicMissions);
	}

	// A step left with its scene (the player goes to the map from the builders' yard step) starts
	// again when the player comes back, and leaves the storehouse its building time when it is
	// done.
	[Fact]
	public void AStepLeftWithItsSceneStartsAgainOnReturn()
	{
		App app = GameFixture.StartNewGame();
		BuildingDescription storehouse = app.GameDB.GetBuildingDescription("Storehouse_00");
		float buildTime = storehouse.BuildTime;
		PlayTutorial(app.TutorialManager, "BuildStorehouse");
		Engine.RunUntil(() => app.TutorialManager.CurrentStep.CurrentAction is Tutorial.TutorialActionSelectBuilding, 10f);

		// Away to the map and back, as its tree button goes.
		app.SwitchScene("Map");
		Assert.True(Engine.RunUntil(() => app.IsInState("Map"), 60f), "the map did not open");
		app.SwitchScene("Tree");
		Assert.True(Engine.RunUntil(() => app.IsInState("Tree"), 60f), "the town did not open");

		Assert.Equal(new string[] { "BuildStorehouse" }, PlayTutorial(app.TutorialManager, "CollectStorehouse"));
		Assert.Equal(buildTime, storehouse.BuildTime);
	}

	// Plays the tutorial as the player does, from its current step to the given one (or to its
	// end); the steps walked.
	internal static List<string> PlayTutorial(TutorialManager tutorial, string until)
	{
		List<string> walked = new List<string>();
		while (!tutorial.IsTutorialCompleted() && tutorial.CurrentStep.Name != until)
		{
			Tutorial.TutorialStep step = tutorial.CurrentStep;
			if (walked.Count == 0 || walked[walked.Count - 1] != step.Name)
			{
				walked.Add(step.Name);
			}
			Tutorial.TutorialAction action = step.CurrentAction;
			bool done = Engine.RunUntil(() => Play(action) || tutorial.CurrentStep != step || step.CurrentAction != action, kActionTimeout);
			Assert.True(done, "stuck at " + step.Name + " " + (action != null ? action.GetType().Name : "-"));
		}
		return walked;
	}

	// Does, once, what the running action asks of the player (taps the dialog away, the highlighted
	// building, villager or button, ...); false while the action is not over.
	internal static bool Play(Tutorial.TutorialAction action)
	{
		MissionTests.TapDialog();
		// A fight that the steps are done with is played to its end, and its result panel closed.
		CombatResultPanel result = Object.FindObjectOfType<CombatResultPanel>();
		if (result != null && result.gameObject.activeInHierarchy)
		{
			result.SendMessage("Dismiss");
			return false;
		}
		RadialMenu radial = MenuManager.Instance.ActiveMenu as RadialMenu;
		if (radial != null && !(action is Tutorial.TutorialActionSelectRadial))
		{
			// A menu that the step does not ask for is closed.
			radial.GetComponent<Menu>().InfoPanel.cancelBtnMsg.SendMessage("OnClick");
			return false;
		}
		switch (action != null ? action.GetType().Name : "")
		{
			case "TutorialActionSelectBuilding":
				Building building = HighlightedBuilding();
				if (building != null && !(App.Instance.TutorialManager.CurrentStep is Tutorial.TutorialHurryBuildingStep)
					&& (building.IsHavingWorkDone() || (building is TrainingBuilding && ((TrainingBuilding)building).IsTraining() && !((TrainingBuilding)building).IsAnythingReadyToCollect())))
				{
					// The player waits for the builders or the trainers to finish what is to be
					// collected.
					App.Instance.GameTimer.SkipTime(System.TimeSpan.FromMinutes(1));
				}
				else if (building != null && !MenuManager.Instance.HasMenuActive)
				{
					building.UnityObject.GetComponent<CommandClick>().SendMessage("OnClick");
				}
				else if (building != null && MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eInfoMenu))
				{
					// The villager's panel that the last step left open is closed.
					MenuManager.Instance.ActiveMenu.GetComponent<Menu>().InfoPanel.cancelBtnMsg.SendMessage("OnClick");
				}
				break;
			case "TutorialActionSelectVillager":
				GameObject arrow = App.Instance.TutorialManager.HighlightItem;
				if (arrow != null && arrow.activeInHierarchy && arrow.transform.parent != null && !MenuManager.Instance.HasMenuActive)
				{
					GameObject tapped = arrow.transform.parent.gameObject;
					new CmdSelectVillager { Character = App.Instance.CharacterManager.GetAllTreeInhabitants(true).Single(c => c.GetController().gameObject == tapped) }.Execute();
				}
				break;
			case "TutorialActionSelectRadial":
			case "TutorialActionFeedVillager":
				// The one button the step leaves usable.
				if (radial != null)
				{
					Enumerable.Range(0, radial.ButtonCount).Select(i => radial.GetRadialButton(i)).Single(b => b.collider.enabled).SendMessage("OnClick");
				}
				break;
			case "TutorialActionPurchaseBuilding":
				// The item the step keeps selected, then its buy button.
				GridItem item = Object.FindObjectsOfType<GridItem>().FirstOrDefault(i => i.IsSelected && i.GetComponent<BuildingItemController>() != null);
				if (item != null)
				{
					item.SendMessage("BuyItem");
				}
				break;
			case "TutorialActionPlaceBuilding":
				if (Draggable.Instance != null)
				{
					Draggable.Instance.m_OptionsButtonsTick.GetComponentInChildren<CommandClick>().SendMessage("OnClick");
				}
				break;
			case "TutorialActionPickupCollectable":
				TreeCollectable collectable = TreeManager.Instance.TreeStructure.Collectables.FirstOrDefault(c => c.gameObject.activeInHierarchy);
				if (collectable != null)
				{
					collectable.GetComponent<CommandClick>().SendMessage("OnClick");
				}
				break;
			case "TutorialActionSelectMapButton":
				GameObject mapButton = GameObject.Find("MapButtonRoot");
				if (mapButton != null && !App.Instance.LRPlayer.IsReadyToLeaveTree())
				{
					mapButton.SendMessage("OnClick");
				}
				break;
			case "TutorialActionSelectMapMission":
				// The marker under the step's arrow.
				GameObject marker = App.Instance.TutorialManager.HighlightItem;
				if (marker != null && marker.activeInHierarchy && marker.transform.parent != null)
				{
					Vector3 screen = Camera.main.WorldToScreenPoint(marker.transform.parent.position);
					UICamera.lastTouchPosition = new Vector2(screen.x, screen.y);
					UICamera.Notify(null, "OnClick", null);
				}
				break;
			case "TutorialActionSelectRaidButton":
				MapMissionInfoPanel info = Object.FindObjectOfType<MapMissionInfoPanel>();
				if (info != null)
				{
					info.RaidButtonTransform.gameObject.SendMessage("OnClick");
				}
				break;
			case "TutorialActionSelectPanelVillager":
				// The first villager of the panel, which the step's arrow points at.
				PanelMenu villagers = MenuManager.Instance.ActiveMenu as PanelMenu;
				if (villagers != null && villagers.Content is VillagerSelectPanelContent && villagers.Content.gameObject.activeInHierarchy && ((VillagerSelectPanelContent)villagers.Content).CharacterItems.Count > 0)
				{
					((VillagerSelectPanelContent)villagers.Content).CharacterItems[0].SendMessage("OnClick");
				}
				break;
			case "TutorialActionSelectTrainingType":
				// The class under the step's arrow, then its train button.
				TapHighlightedItem<AcademyItemController>();
				break;
			case "TutorialActionHurryBuilding":
			case "TutorialActionHighlightUIElement":
				// The button under the step's arrow.
				GameObject button = HighlightedUIElement();
				if (button != null && button.GetComponent<RadialButton>() == null)
				{
					button.SendMessage("OnClick");
				}
				break;
			case "TutorialActionCraftItem":
				// Robin's suggestion, which the step's arrow points at, then the hurry button of the
				// item being made, and the same button to collect it.
				PanelMenu craft = MenuManager.Instance.ActiveMenu as PanelMenu;
				if (craft != null && craft.Content is WeaponCraftPanelContent && Time.frameCount % 10 == 0)
				{
					CraftBuilding fletcher = (CraftBuilding)craft.Content.DataObject;
					if (fletcher.CraftQueue.Count > 0 || fletcher.IsAnythingReadyToCollect())
					{
						craft.Content.GetComponentInChildren<UISlotControl>().m_currentItemOBJ.transform.Find("HurryButton").SendMessage("OnClick");
					}
					else
					{
						craft.Content.GetComponentsInChildren<CharacterCraftItemController>().Single(i => i.Character != null && i.Character.CharacterData.CharId == "Robin").ActionButton.SendMessage("OnClick");
					}
				}
				break;
			case "TutorialActionWaitForWishingWellRewardPanelExit":
				// The wish's reward panel sends the item to the storehouse.
				MainPanelWishingWellReward reward = Object.FindObjectOfType<MainPanelWishingWellReward>();
				if (reward != null && reward.gameObject.activeInHierarchy)
				{
					reward.transform.Find("StorehouseButton").SendMessage("OnClick");
				}
				break;
			case "TutorialActionEquipFromCraftBuilding":
				// The bow under the step's arrow, then its equip button.
				TapHighlightedItem<StorehouseItemController>();
				break;
			case "TutorialActionShowCombatMovement":
				TapArrowInFight("STRING_TUTORIAL_TAP_TO_MAP");
				break;
			case "TutorialActionKillEnemy":
				TapArrowInFight("STRING_TUTORIAL_TAP_TO_ATTACK");
				break;
			case "TutorialActionLootObject":
				TapArrowInFight("STRING_TUTORIAL_MOVE_TO_LOOT");
				break;
			case "TutorialActionDragCamera":
				// The player walks the party to the middle of the area fought in, then drags the view
				// as the hand shows.
				string hand = App.Instance.TutorialManager.m_handUIPrefab.name;
				Transform middle = CombatController.GetInstance() != null && CombatController.GetInstance().CurrentPage != null ? CombatController.GetInstance().CurrentPage.transform.Find("Middle") : null;
				if (Object.FindObjectsOfType<Transform>().Any(t => t.name.StartsWith(hand) && t.gameObject.activeInHierarchy))
				{
					UICamera.Notify(null, "OnDrag", new Vector2(0f, -40f));
				}
				else if (middle != null && Time.frameCount % 30 == 0)
				{
					TapInFight(middle.position);
				}
				break;
			case "TutorialActionCompleteMission":
				// The player taps the special power that the step's arrow points at, and the cage to
				// break it.
				string pointer = App.Instance.TutorialManager.m_arrowUIPrefab.name;
				GameObject power = GameObject.Find("SpecialPower");
				CombatEntity cage = Object.FindObjectsOfType<CombatEntity>().FirstOrDefault(e => e.IsAlive && !e.IsPlayerAlly && !e.IsMobile);
				if (Time.frameCount % 30 != 0)
				{
					break;
				}
				if (power != null && Object.FindObjectsOfType<Transform>().Any(t => t.name.StartsWith(pointer) && t.gameObject.activeInHierarchy))
				{
					power.SendMessage("OnClick");
				}
				else if (cage != null)
				{
					TapInFight(cage.transform.position);
				}
				break;
		}
		return false;
	}

	// The player taps the panel's item of the given kind under the step's arrow, if one shows, then
	// its action button.
	private static void TapHighlightedItem<T>() where T : Component
	{
		GameObject item = HighlightedUIElement();
		if (item != null && item.GetComponent<T>() != null)
		{
			item.SendMessage("OnClick");
			item.GetComponent<GridItem>().ActionButton.SendMessage("OnClick");
		}
	}

	// In a fight, the player taps the ground where the arrow with the given prompt stands, if one
	// shows.
	private static void TapArrowInFight(string prompt)
	{
		string text = StringLocalisation.Localise(prompt);
		UILabel label = Object.FindObjectsOfType<UILabel>().FirstOrDefault(l => l.text == text && l.gameObject.activeInHierarchy);
		if (label == null || CombatController.GetInstance() == null || !CombatController.GetInstance().InputEnabled)
		{
			return;
		}
		Transform arrow = label.transform;
		while (arrow.parent != null && arrow.parent.GetComponentInChildren<UILabel>() == label && arrow.parent.GetComponent<CombatEntity>() == null && arrow.parent.GetComponent<LootObject>() == null)
		{
			arrow = arrow.parent;
		}
		TapInFight(arrow.parent != null ? arrow.parent.position : arrow.position);
	}

	// In a fight, the player taps the ground at the given point.
	private static void TapInFight(Vector3 at)
	{
		if (CombatController.GetInstance() == null || !CombatController.GetInstance().InputEnabled)
		{
			return;
		}
		Vector3 screen = Camera.main.WorldToScreenPoint(at);
		UICamera.lastTouchPosition = new Vector2(screen.x, screen.y);
		CombatController.GetInstance().OnClick();
	}

	// The element of a menu that the step's arrow is on, if one is shown.
	private static GameObject HighlightedUIElement()
	{
		string name = App.Instance.TutorialManager.HighlightUIPrefab.name;
		Transform arrow = Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name.StartsWith(name) && t.gameObject.activeInHierarchy && t.parent != null && t.parent.GetComponent<Collider>() != null);
		return arrow != null ? arrow.parent.gameObject : null;
	}

	// The building under the step's arrow, if one is shown.
	private static Building HighlightedBuilding()
	{
		GameObject arrow = App.Instance.TutorialManager.HighlightItem;
		if (arrow == null || !arrow.activeInHierarchy)
		{
			return null;
		}
		Vector3 at = arrow.transform.position;
		BuildingGraph graph = TreeManager.Instance.BuildingGraph;
		return graph.GetAllBuildings().Concat(new Building[] { graph.BuildersYard, graph.WishingWell }).OrderBy(b => (new Vector2(b.UnityObject.transform.position.x, b.UnityObject.transform.position.y) - new Vector2(at.x, at.y)).sqrMagnitude).First();
	}

	// At quest 3 with Robin hurt, the map button keeps the player in the town while Wakaba reminds
	// him to feed his raiders; once he is fed from his radial, the button leads to the map.
	[Fact]
	public void TheHealthReminderKeepsThePlayerInTheTownUntilTheRaidersAreFed()
	{
		App app = ReturningPlayer.StartAtQuest("3", "CheckVillagersHealth");
		Character robin = app.LRPlayer.MainCharacter;
		robin.CharacterData.CurrentHealth = robin.CharacterData.MaxHealth / 2;
		app.LRPlayer.Currencies.SetCurrency(Currencies.Type.Food, robin.GetMissingHealth());
		GameObject mapButton = MenuManager.Instance.m_mapPanel.transform.Find("MapButtonRoot").gameObject;
		List<string> exceptions = TownTests.WatchExceptions();

		UiTests.Click(mapButton);
		// A special offer shown first is declined, and the button tapped again.
		SpecialOfferPopup offer = Object.FindObjectOfType<SpecialOfferPopup>();
		if (offer != null)
		{
			Engine.RunFrames(2);
			UiTests.Click(offer.transform.Find("CancelButton").gameObject);
			UiTests.Click(mapButton);
		}
		Engine.RunFrames(3);
		Assert.True(app.IsInState("Tree"), "the map button left the town");
		Assert.True(MenuManager.Instance.DialogBoxActive, "no reminder");
		Assert.Equal(StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_EAT_REMINDER1"), Object.FindObjectOfType<DialogBox>().Text);
		// The reminder tapped away, the camera goes to Robin and the map button comes back.
		Assert.True(Engine.RunUntil(() => MissionTests.TapDialog() || mapButton.activeInHierarchy, 10f), "the reminder did not end");
		robin.GetController().GetComponent<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(3);
		TownTests.TapRadial("FeedCharacter");
		Assert.True(robin.IsAtFullHealth());
		// The map button comes back once he has eaten.
		Assert.True(Engine.RunUntil(() => mapButton.activeInHierarchy, 10f), "the map button did not come back");
		UiTests.Click(mapButton);
		Assert.True(Engine.RunUntil(() => app.IsInState("Map"), 60f), "the map did not open");
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
	}

	// The first troop selection opened after the guided steps, quest 4's, plays the
	// tutorial's TroopSelection step, which hides the menu's Back button while Wakaba speaks.
	[Fact]
	public void TheTroopSelectionStepHidesBack()
	{
		App app = ReturningPlayer.StartAtQuest("4", "TroopSelection");
		TroopsSelectionPanel troops = MissionTests.OpenTroopSelection(app, 4);
		Assert.True(troops != null && troops.gameObject.activeInHierarchy, "no troop selection");
		Assert.True(Engine.RunUntil(() => MenuManager.Instance.DialogBoxActive, 5f), "the step did not start");
		Assert.Equal(StringLocalisation.Localise("STRING_TUTORIAL_MISSION_REQUIREMENTS0"), Object.FindObjectOfType<DialogBox>().Text);
		Assert.False(MenuManager.Instance.ActiveMenu.GetComponent<Menu>().InfoPanel.CancelButton.activeSelf, "Back shows during the step");
	}
}
