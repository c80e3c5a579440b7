using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The town's jobs (3 to 10), each from a new game, driven as the player does: taps on the
/// buildings, their radial buttons and their panels' buttons, and the commands where no button
/// is laid out. Game time is moved on with the game timer's time skip and a few frames.
/// </summary>
public class TownTests
{
	static BuildingGraph Graph { get { return TreeManager.Instance.BuildingGraph; } }

	/// <summary>
	/// A new game in the town. A new game's tutorial holds the player's commands for its steps and
	/// hands out the starting silver and wood on the way; the jobs here are played as after it,
	/// with the commands going to the town. The quests given are set in turn and won by play, for
	/// the blueprints they pay: quest 3 the bakery's, quest 5 the research lab's (raided with the
	/// troops that the story has brought by then).
	/// </summary>
	static App StartTown(params string[] questsWon)
	{
		App app = GameFixture.StartNewGame();
		app.CommandManager.HookCommands(null);
		foreach (string quest in questsWon)
		{
			app.MissionManager.Debug_SetQuestMission(quest);
			if (quest == "5")
			{
				MissionTests.JoinTheStorysTroops(app);
			}
			MissionTests.WinQuest(app);
		}
		Purse.SetCurrency(Currencies.Type.Silver, app.GameDB.InitialSilver());
		Purse.SetCurrency(Currencies.Type.Wood, app.GameDB.InitialWood());
		return app;
	}
	static Currencies Purse { get { return App.Instance.LRPlayer.Currencies; } }

	/// <summary>
	/// Lets the given game minutes pass.
	/// </summary>
	internal static void PassMinutes(float minutes)
	{
		App.Instance.GameTimer.SkipTime(TimeSpan.FromMinutes(minutes));
		Engine.RunFrames(3);
	}

	/// <summary>
	/// Buys a building from the builders' yard as the player does (a tap on the yard, its primary
	/// button, the building's tab, item and buy button) and confirms the placement with the tick
	/// under the preview.
	/// </summary>
	internal static Building PlaceNewBuilding(string name)
	{
		BuildingDescription desc = App.Instance.GameDB.GetBuildingDescription(name);
		List<Building> before = Graph.GetBuildingsFromType(desc.Type);

		BuyFromTheYard(desc);
		Draggable preview = Draggable.Instance;
		Assert.True(preview != null, desc.name);
		preview.m_OptionsButtonsTick.GetComponentInChildren<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(2);

		Building building = Graph.GetBuildingsFromType(desc.Type).Except(before).Single();
		return building;
	}

	// A tap on the yard, its primary button, the building's tab, item and buy button.
	static void BuyFromTheYard(BuildingDescription desc)
	{
		string name = desc.name;
		// A hero's house: the blueprint that comes with the hero, whom the tests bring themselves.
		string blueprint = App.Instance.GameDB.QueryBlueprintForBuilding(name);
		if (desc.Type == Building.eBuildingType.eHeroHouse && App.Instance.PlayerInventory.GetConsumedBlueprint(blueprint) == null)
		{
			App.Instance.PlayerInventory.ConsumeBlueprint(blueprint);
		}
		Tap(Graph.BuildersYard);
		TapRadial("BuildingPrimaryFunction");
		BuildersYardPanelContent panel = ActivePanel<BuildersYardPanelContent>();
		panel.GetComponentsInChildren<UITabButton>(true).Single(t => t.TabId == desc.Category.ToString()).SendMessage("OnClick");
		Engine.RunFrames(2);
		BuildingItemController item = panel.GetComponentsInChildren<BuildingItemController>(true).Single(i => i.Data == desc);
		item.SendMessage("OnClick");
		item.GetComponent<GridItem>().ActionButton.SendMessage("OnClick");
		Engine.RunFrames(2);
	}

	/// <summary>
	/// A new building, built to the end and its ribbon collected with a tap.
	/// </summary>
	internal static Building BuildAndOpen(string name)
	{
		Building building = PlaceNewBuilding(name);
		PassMinutes(building.Desc.BuildTime);
		new CmdSelectBuilding { Building = building }.Execute();
		Engine.RunFrames(2);
		Assert.True(building.IsOperational());
		return building;
	}

	// A new villager, or the hero of that name as the story brings him.
	static Character NewVillager(App app, string hero = null)
	{
		Character villager = hero == null ? app.CharacterManager.GenerateVillager("Darkwood", 1, true) : app.CharacterManager.GenerateCharacter(hero);
		app.CharacterManager.AddCharacter(villager);
		villager.CreateAvatar(new HumanAvatar(villager));
		return villager;
	}

	// A housed villager knocked out: in a coma.
	static Character VillagerInAComa(App app)
	{
		Character villager = HousedVillager(app);
		villager.CharacterData.CurrentHealth = 0;
		villager.PutInComa();
		Engine.RunFrames(2);
		return villager;
	}

	/// <summary>
	/// A new villager from the camp (or the given hero, into his own house; or the villager given,
	/// who waits at the camp), moved into a new house from the house's radial menu once the town
	/// has run a while: a tap on the house, its primary button, the villager's item in the panel.
	/// </summary>
	internal static Character HousedVillager(App app, string hero = null, Character villager = null)
	{
		House house = (House)BuildAndOpen(hero == null ? "FlatVillagerHouse_00" : "HeroHouse_" + hero + "_00");
		Engine.RunFor(5f);
		villager = villager ?? NewVillager(app, hero);

		List<string> exceptions = WatchExceptions();
		Tap(house);
		TapRadial("BuildingPrimaryFunction");
		VillagerSelectPanelContent panel = ActivePanel<VillagerSelectPanelContent>();
		panel.CharacterItems.Single(i => i.Character == villager && i.gameObject.activeSelf).SendMessage("OnClick");
		Engine.RunFor(5f);
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
		Assert.False(MenuManager.Instance.HasMenuActive);
		return villager;
	}

	// The exceptions that the game logs from now on (Unity logs what a message or a frame throws
	// and goes on).
	internal static List<string> WatchExceptions()
	{
		List<string> exceptions = new List<string>();
		Application.RegisterLogCallback((condition, stackTrace, type) =>
		{
			if (type == LogType.Exception)
			{
				exceptions.Add(condition + "\n" + stackTrace);
			}
		});
		return exceptions;
	}

	/// <summary>
	/// Trains the villager in the academy as the player does: a tap on the academy, its primary
	/// button, the class's item and its train button, the villager's item in the panel it opens.
	/// </summary>
	static void TrainFromTheAcademy(TrainingBuilding academy, Character villager, ECharacterClass characterClass)
	{
		Tap(academy);
		TapRadial("BuildingPrimaryFunction");
		TrainingPanelContent panel = ActivePanel<TrainingPanelContent>();
		AcademyItemController item = panel.GetComponentsInChildren<AcademyItemController>(true).Single(i => i.Data.characterClass == characterClass);
		item.SendMessage("OnClick");
		item.GetComponent<GridItem>().ActionButton.SendMessage("OnClick");
		Engine.RunFrames(5);
		ActivePanel<VillagerSelectPanelContent>().CharacterItems.Single(i => i.Character == villager).SendMessage("OnClick");
		Engine.RunFrames(5);
	}

	/// <summary>
	/// A new villager from the camp (or the one given, who waits there), housed, trained in the
	/// town's academy into the class and collected from it with a tap once the training time has
	/// passed; the academy's menu closed.
	/// </summary>
	internal static Character TrainedVillager(App app, ECharacterClass characterClass, Character villager = null)
	{
		TrainingBuilding academy = (TrainingBuilding)Graph.GetBuildingsFromCategory(BuildingCategory.Academy)[0];
		villager = HousedVillager(app, null, villager);
		TrainFromTheAcademy(academy, villager, characterClass);
		PassMinutes(academy.CurrentTraining.craftingTime);
		Tap(academy);
		Engine.RunFor(10f);
		MenuManager.Instance.Exit();
		return villager;
	}

	/// <summary>
	/// Crafts the item in the workshop as the player does: a tap on the workshop, its primary
	/// button, the item's tab, the item and its craft button. The workshop's panel stays open.
	/// </summary>
	internal static WeaponCraftPanelContent CraftFromTheWorkshop(WeaponCraftBuilding workshop, GameItem item)
	{
		Tap(workshop);
		TapRadial("BuildingPrimaryFunction");
		WeaponCraftPanelContent panel = ActivePanel<WeaponCraftPanelContent>();
		panel.GetComponentsInChildren<UITabButton>(true).Single(t => t.TabId == item.type.ToString()).SendMessage("OnClick");
		Engine.RunFrames(2);
		WeaponCraftItemController craft = panel.GetComponentsInChildren<WeaponCraftItemController>(true).First(i => i.Data != null && i.Data.id == item.id);
		craft.SendMessage("OnClick");
		craft.GetComponent<GridItem>().ActionButton.SendMessage("OnClick");
		Engine.RunFrames(2);
		return panel;
	}

	internal static void Tap(Building building)
	{
		building.UnityObject.GetComponent<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(3);
	}

	// The button of that function on the radial menu that is up.
	internal static void TapRadial(string function)
	{
		RadialMenu radial = MenuManager.Instance.ActiveMenu as RadialMenu;
		Assert.NotNull(radial);
		Enumerable.Range(0, radial.ButtonCount).Select(i => radial.GetRadialButton(i)).Single(b => b.name == function).SendMessage("OnClick");
		Engine.RunFrames(5);
	}

	internal static T ActivePanel<T>() where T : PanelContent
	{
		PanelMenu menu = MenuManager.Instance.ActiveMenu as PanelMenu;
		Assert.NotNull(menu);
		T panel = menu.Content as T;
		Assert.NotNull(panel);
		return panel;
	}

	// Job 3: the purchase from the yard's panel charges the price, the tick under the preview
	// places it, and the builders finish the building as game time passes. The yard's own upgrade,
	// from its radial, is charged and runs.
	[Fact]
	public void BuildABuilding()
	{
		App app = StartTown("3");
		int silver = Purse.Silver;

		Building bakery = PlaceNewBuilding("Bakery_00");

		Assert.Equal(silver - bakery.Desc.BuildCost, Purse.Silver);
		Assert.True(bakery.IsUnderConstruction());
		PassMinutes(bakery.Desc.BuildTime);
		Assert.False(bakery.IsHavingWorkDone());

		BuildingDescription next = Graph.BuildersYard.Desc.UpgradesTo;
		Purse.SetCurrency(Currencies.Type.Silver, next.BuildCost);
		List<string> exceptions = WatchExceptions();
		Tap(Graph.BuildersYard);
		TapRadial("UpgradeBuilder");
		ActivePanel<UpgradeMainContent>().upgradeButton.SendMessage("OnClick");
		Engine.RunFrames(2);
		Assert.True(Graph.BuildersYard.IsUpgrading());
		Assert.Equal(0, Purse.Silver);
		PassMinutes(next.BuildTime);
		Tap(Graph.BuildersYard);
		Assert.Same(next, Graph.BuildersYard.Desc);
		// The builder who upgraded the yard is back with the others.
		Assert.Equal(Graph.BuildersYard.NumBuilders, Graph.BuildersYard.NumWaiting);
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
	}

	// Job 3: the hurry button of a building being built and the hurry panel's button finish the
	// construction at once for amber.
	[Fact]
	public void HurryABuildingForAmber()
	{
		App app = StartTown();
		Building house = PlaceNewBuilding("FlatVillagerHouse_00");
		int amber = Purse.Amber;
		int cost = app.GameDB.ConvertMinutesToAmber(house.GetBuildingWorkRemainingTime());

		Tap(house);
		TapRadial("Hurry");
		ActivePanel<HurryBuildingContent>().hurryButton.SendMessage("OnClick");
		Engine.RunFrames(2);

		Assert.False(house.IsHavingWorkDone());
		Assert.Equal(amber - cost, Purse.Amber);
	}

	// Job 3: a building the player can't pay for is not placed from the yard's buy button.
	[Fact]
	public void ABuildingTooDearIsRefused()
	{
		App app = StartTown("3");
		BuildingDescription desc = app.GameDB.GetBuildingDescription("Bakery_00");
		Purse.SetCurrency(Currencies.Type.Silver, desc.BuildCost - 1);

		BuyFromTheYard(desc);

		Assert.Null(Draggable.Instance);
		Assert.Equal(desc.BuildCost - 1, Purse.Silver);
		Assert.Empty(Graph.GetBuildingsFromType(desc.Type));
	}

	// Job 3: a hero's house is locked (as the builders' yard asks) until the hero has joined:
	// Lucius's, while quest 4's cell holds him, and open once its raid, with two archers trained,
	// has freed him.
	[Fact]
	public void AHerosHouseIsLockedUntilTheHeroHasJoined()
	{
		App app = ReturningPlayer.StartAtQuest("4");
		BuildingDescription house = app.GameDB.GetBuildingDescription("HeroHouse_Lucius_00");
		Assert.Equal(Building.BuildingFailType.Locked, BuildingFactory.CheckConstructionPossible(house));

		Purse.SetCurrency(Currencies.Type.Silver, 10000);
		Purse.SetCurrency(Currencies.Type.Wood, 10000);
		BuildAndOpen("ArcheryTraining_00");
		TrainedVillager(app, ECharacterClass.Archer);
		TrainedVillager(app, ECharacterClass.Archer);
		MissionTests.WinQuest(app);
		Assert.NotNull(app.CharacterManager.GetCharacter("Lucius"));
		Assert.NotEqual(Building.BuildingFailType.Locked, BuildingFactory.CheckConstructionPossible(house));
	}

	// Job 4: the upgrade panel's button, from the radial menu, raises the level once the upgrade
	// time has passed and the building is tapped.
	[Fact]
	public void UpgradeAHouse()
	{
		App app = StartTown();
		Building house = BuildAndOpen("FlatVillagerHouse_00");
		BuildingDescription next = house.Desc.UpgradesTo;

		Tap(house);
		TapRadial("Upgrade");
		Assert.EndsWith(" " + app.GameDB.InstantUpgradePrice(next.BuildCost, next.WoodCost, next.StoneCost, next.BuildTime), ActivePanel<UpgradeMainContent>().labelInstant.text);
		ActivePanel<UpgradeMainContent>().upgradeButton.SendMessage("OnClick");
		Engine.RunFrames(2);
		Assert.True(house.IsUpgrading());
		PassMinutes(next.BuildTime);
		Tap(house);

		Assert.Equal(next.UpgradeLevel, house.Desc.UpgradeLevel);
	}

	// Job 4: the radial menu's Move picks a building up; the tick under it puts it down elsewhere.
	[Fact]
	public void MoveABuilding()
	{
		App app = StartTown();
		Building house = BuildAndOpen("FlatVillagerHouse_00");
		MoveFromTheRadial(house);
	}

	// Job 4: Move is offered where the graph can move the building: not on the buildings that
	// stand at special positions (the town square, the builders' yard, ...); after a look at
	// them the storehouse and the bakery move.
	[Fact]
	public void MoveIsOfferedWhereTheBuildingCanMove()
	{
		App app = StartTown("3");
		Building storehouse = BuildAndOpen("Storehouse_00");
		Building bakery = BuildAndOpen("Bakery_00");
		Building[] special = { Graph.GetBuildingsFromType(Building.eBuildingType.eTownSquare).Single(), Graph.BuildersYard, Graph.Campfire, Graph.TradingPost, Graph.WishingWell, Graph.GetPlayerHouse() };

		foreach (Building building in special)
		{
			Tap(building);
			RadialMenu radial = MenuManager.Instance.ActiveMenu as RadialMenu;
			Assert.True(radial == null || Enumerable.Range(0, radial.ButtonCount).All(i => !radial.GetRadialButton(i).activeSelf || radial.GetRadialButton(i).name != "MoveBuilding"), building.Desc.name);
			MenuManager.Instance.Exit();
			Engine.RunFrames(2);
		}

		MoveFromTheRadial(storehouse);
		MoveFromTheRadial(bakery);
	}

	static void MoveFromTheRadial(Building building)
	{
		uint from = building.Location;
		uint to = Graph.GetFreeBuildingPosition(building.Desc.DimensionX, building.Desc.DimensionY);

		Tap(building);
		TapRadial("MoveBuilding");
		Draggable.Instance.MoveToPosition(to, false);
		Draggable.Instance.m_OptionsButtonsTick.GetComponentInChildren<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(2);

		Assert.NotEqual(from, building.Location);
		Assert.Equal(to, building.Location);
		Assert.Same(building, Graph.GetBuildingFromPos(to));
	}

	// Job 5: what the craft panel's button starts is made as time passes, and a tap on the building
	// collects it into the currencies.
	[Fact]
	public void ProduceAndCollectFood()
	{
		App app = StartTown("3");
		BuildAndOpen("Storehouse_00");
		ResourceProductionBuilding bakery = (ResourceProductionBuilding)BuildAndOpen("Bakery_00");
		ResourcesItem bread = (ResourcesItem)bakery.AvailableCraftingItems.Values.First()[0];
		int food = Purse.Food;

		Tap(bakery);
		TapRadial("BuildingPrimaryFunction");
		ActivePanel<FoodCraftPanelContent>().GetComponentsInChildren<BakeryItemController>(true).First(i => i.Data.id == bread.id).m_buttonCraftOBJ.SendMessage("OnClick");
		Engine.RunFrames(2);
		MenuManager.Instance.Exit();
		PassMinutes(bread.craftingTime);
		Assert.True(bakery.IsAnythingReadyToCollect());
		Tap(bakery);

		Assert.Equal(food + bread.amount, Purse.Food);
		Assert.False(bakery.IsAnythingReadyToCollect());
	}

	// Job 5: what the storehouses hold caps what is collected; the rest stays in the building.
	[Fact]
	public void TheStorehouseCapsTheFood()
	{
		App app = StartTown("3");
		Building storehouse = BuildAndOpen("Storehouse_00");
		ResourceProductionBuilding bakery = (ResourceProductionBuilding)BuildAndOpen("Bakery_00");
		ResourcesItem bread = (ResourcesItem)bakery.AvailableCraftingItems.Values.First()[0];
		int room = 10;
		Purse.SetCurrency(Currencies.Type.Food, storehouse.Desc.FoodUnitCapacity - room);

		bakery.EnqueueItemForCrafting(bread, false);
		PassMinutes(bread.craftingTime);
		new CmdSelectBuilding { Building = bakery }.Execute();

		Assert.Equal(storehouse.Desc.FoodUnitCapacity, Purse.MaxFood);
		Assert.Equal(storehouse.Desc.FoodUnitCapacity, Purse.Food);
		Assert.True(bakery.HasResourceOverflow);
		// With the food the bakery holds back the stock is past the storehouse's room, and the
		// trading post's customers offer no food.
		Assert.Equal(0f, app.GameDB.QueryTradingPostRewardChance(DifficultyLevel.Easy, 1).GetChanceFor(RewardType.Food));
	}

	// Job 5: a house's rent builds up over time and a tap collects it into the silver the
	// storehouse holds.
	[Fact]
	public void HouseRentIsCollected()
	{
		App app = StartTown();
		BuildAndOpen("Storehouse_00");
		Character villager = HousedVillager(app);
		House house = villager.GetHouse();
		int silver = Purse.Silver;

		PassMinutes(house.Desc.TimeToRent * 2);
		new CmdSelectBuilding { Building = house }.Execute();

		Assert.True(Purse.Silver > silver);

		// The minutes past a credited interval count towards the next: 1.75 and then 0.5
		// intervals pay two rents.
		silver = Purse.Silver;
		PassMinutes(house.Desc.TimeToRent * 1.75f);
		PassMinutes(house.Desc.TimeToRent * 0.5f);
		new CmdSelectBuilding { Building = house }.Execute();
		Assert.Equal(silver + 2 * house.Desc.RentAmount, Purse.Silver);
	}

	// Job 6: picking up a tree collectable gives its food and takes it off the tree.
	[Fact]
	public void PickUpATreeCollectable()
	{
		App app = StartTown();
		TreeCollectable collectable = TreeManager.Instance.TreeStructure.SpawnCollectable(ECollectableType.None, 1).Single();
		int food = Purse.Food;

		collectable.GetComponent<CommandClick>().SendMessage("OnClick");

		Assert.Equal(food + collectable.Amount, Purse.Food);
		Assert.False(collectable.gameObject.activeSelf);
	}

	// Job 6: an acorn given to the tree is eaten by Wakaba and the trunk grows a floor.
	[Fact]
	public void AnAcornGrowsTheTree()
	{
		App app = StartTown();
		TreeStructure tree = TreeManager.Instance.TreeStructure;
		int sections = tree.NumTrunkSections;
		int floors = Graph.GetNumFloors();

		tree.GrowTree();
		Engine.RunFor(30f);

		Assert.Equal(sections + 1, tree.NumTrunkSections);
		Assert.Equal(floors + 1, Graph.GetNumFloors());
	}

	// Job 7: CmdMoveInCharacter houses a villager from the camp; a villager who joins after the
	// move-in panel was first opened is listed in the next house's.
	[Fact]
	public void AVillagerMovesIntoAHouse()
	{
		App app = StartTown();
		Character villager = HousedVillager(app);
		Character later = HousedVillager(app);

		Assert.NotNull(villager.GetHouse());
		Assert.True(villager.GetHouse().IsOccupied);
		Assert.True(villager.IsInTree());
		Assert.NotEqual(villager.GetHouse(), later.GetHouse());
	}

	// Job 7: the feed button of a villager's radial menu heals it with the stored food.
	[Fact]
	public void FeedAVillager()
	{
		App app = StartTown();
		Character villager = HousedVillager(app);
		villager.CharacterData.CurrentHealth = villager.CharacterData.MaxHealth / 2;
		int missing = villager.GetMissingHealth();
		Purse.SetCurrency(Currencies.Type.Food, missing + 10);

		villager.GetController().GetComponent<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(3);
		TapRadial("FeedCharacter");

		Assert.Equal(0, villager.GetMissingHealth());
		Assert.Equal(10, Purse.Food);
	}

	// Job 7: the feed button of a villager in a coma opens the coma's hurry panel, whose button
	// heals it at once for amber.
	[Fact]
	public void HurryAVillagerOutOfAComa()
	{
		App app = StartTown();
		Character villager = VillagerInAComa(app);
		Assert.True(villager.IsCriticallyInjured());
		int amber = Purse.Amber;

		villager.GetController().GetComponent<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(3);
		TapRadial("FeedCharacter");
		ActivePanel<HurryComaContent>().hurryButton.SendMessage("OnClick");
		Engine.RunFrames(2);

		Assert.False(villager.IsCriticallyInjured());
		Assert.True(Purse.Amber < amber);
	}

	// Job 7: a villager knocked out stays in a coma when the player comes back to the game (which
	// enters the town again), comes out of it and rests back to full health in its house as time
	// passes.
	[Fact]
	public void AKnockedOutVillagerRestsBackToHealth()
	{
		App app = StartTown();
		Character villager = VillagerInAComa(app);

		List<string> exceptions = WatchExceptions();
		Engine.Pause(true);
		Engine.Pause(false);
		Engine.RunUntil(() => Scenes.InTree(), 60f);
		Engine.RunFor(2f);
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
		Assert.True(villager.IsCriticallyInjured());
		PassMinutes(villager.GetTotalRecoveryTimeRemaining() + 1);
		Engine.RunFor(2f);

		Assert.False(villager.IsCriticallyInjured());
		Assert.True(villager.IsAtFullHealth());
	}

	// Job 7: the villager's states run as time passes, and a tap on it selects it; levelled up, a
	// tap shows his level-up once, and the next his radial menu.
	[Fact]
	public void AVillagerLivesInTheTown()
	{
		App app = StartTown();
		Character villager = HousedVillager(app);

		Engine.RunFor(20f);
		Assert.False(villager.m_StateMachine.IsStateless());

		villager.GetController().GetComponent<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(2);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eRadialMenu));
		MenuManager.Instance.Exit();
		Engine.RunFrames(2);

		// Levelled up (the cheats' level-up, as a fight leaves him), a tap shows his level-up once;
		// the next tap opens his radial menu.
		List<string> exceptions = WatchExceptions();
		villager.Debug_LevelUp();
		villager.GetController().GetComponent<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(2);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eInfoMenu));
		Assert.True(MenuManager.Instance.ActiveMenu.InfoPanel.Content.GetComponent<CharacterStatsBox>().upgradeStats.activeSelf);
		MenuManager.Instance.Exit();
		Engine.RunFrames(2);
		villager.GetController().GetComponent<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(2);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eRadialMenu));
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
	}

	// Job 8: a villager trained from the academy's panel, in the second class it offers, has the
	// class once the training time has passed and the academy is tapped, and goes on with its
	// town life.
	[Fact]
	public void TrainAVillager()
	{
		App app = StartTown();
		TrainingBuilding academy = (TrainingBuilding)BuildAndOpen("ArcheryTraining_00");
		Character villager = HousedVillager(app);
		int silver = Purse.Silver;

		TrainFromTheAcademy(academy, villager, ECharacterClass.Swordsman);
		TrainingItem training = academy.CurrentTraining;
		Assert.True(villager.IsTraining());
		Assert.Equal(ECharacterClass.Swordsman, training.characterClass);
		Assert.Equal(silver - training.craftingCost, Purse.Silver);

		PassMinutes(training.craftingTime);
		Tap(academy);
		Engine.RunFor(10f);

		Assert.Equal(ECharacterClass.Swordsman, villager.GetCharacterClassType());
		Assert.Equal(training.amount, villager.CharacterData.Level);
		Assert.False(villager.m_StateMachine.IsStateless());
	}

	// Job 8: while a villager trains, a tap on the academy offers to hurry it; its hurry button (the
	// academy's own function in that menu) and the hurry panel's button end the training at once
	// for amber.
	[Fact]
	public void HurryTraining()
	{
		App app = StartTown();
		TrainingBuilding academy = (TrainingBuilding)BuildAndOpen("ArcheryTraining_00");
		Character villager = HousedVillager(app);
		TrainFromTheAcademy(academy, villager, ECharacterClass.Archer);
		int amber = Purse.Amber;

		Tap(academy);
		TapRadial("BuildingPrimaryFunction");
		ActivePanel<HurryTrainingContent>().hurryButton.SendMessage("OnClick");
		Engine.RunFrames(3);
		Tap(academy);

		Assert.True(Purse.Amber < amber);
		Assert.Equal(ECharacterClass.Archer, villager.GetCharacterClassType());
	}

	// The academy's panel shows each class it trains in its own item.
	[Fact]
	public void TheAcademyOffersEachClass()
	{
		App app = StartTown();
		TrainingBuilding academy = (TrainingBuilding)BuildAndOpen("ArcheryTraining_00");

		Tap(academy);
		TapRadial("BuildingPrimaryFunction");
		AcademyItemController[] items = ActivePanel<TrainingPanelContent>().GetComponentsInChildren<AcademyItemController>(true);

		Assert.Equal(academy.CraftableItems.Values.Sum(x => x.Count), items.Length);
		Assert.Equal(items.Length, items.Select(i => i.Data.characterClass).Distinct().Count());
	}

	// Job 9: the weapon panel's craft button makes the item after its time; a tap on the workshop
	// collects it, and its equip button and the villager's item equip it: the attack changes. The
	// storehouse lists the default it replaced, and the equip button of Robin's own equip panel
	// gives it back. A hammer from the heavy weaponsmith replaces the primary of a Heavy trained at
	// the academy.
	[Fact]
	public void CraftAndEquipABow()
	{
		App app = StartTown();
		Character robin = app.CharacterManager.GetCharacter("Robin");
		WeaponCraftBuilding fletcher = (WeaponCraftBuilding)BuildAndOpen("FletcherHouse_00");
		GameItem bow = CraftAndEquip(fletcher, robin, true);
		Assert.Equal(bow.id, robin.CharacterData.GetPrimaryEquipment().id);

		// His default bow went to the store. The storehouse's weapons list it once, beside the
		// defaults of the heroes in the town (Lucius and Turk share their Hands); its equip button
		// offers it to the villagers. The heroes' houses stand on spots of their own.
		Building luciusHouse = HousedVillager(app, "Lucius").GetHouse();
		Assert.NotEqual(luciusHouse.Location, HousedVillager(app, "Turk").GetHouse().Location);
		List<string> exceptions = WatchExceptions();
		Tap(BuildAndOpen("Storehouse_00"));
		TapRadial("BuildingPrimaryFunction");
		StorehousePanelContent store = ActivePanel<StorehousePanelContent>();
		store.GetComponentsInChildren<UITabButton>(true).Single(t => t.TabId == "weapons").SendMessage("OnClick");
		Engine.RunFrames(2);
		StorehouseItemController[] stored = store.GetComponentsInChildren<StorehouseItemController>(true);
		Assert.Single(stored, i => i.Data.m_itemData.id == "Hands");
		StorehouseItemController defaultBow = stored.Single(i => i.Data.m_itemData.id == "Bow_Default");
		defaultBow.SendMessage("OnClick");
		defaultBow.ActionButton.SendMessage("OnClick");
		Engine.RunFrames(3);
		Assert.Contains(ActivePanel<VillagerSelectPanelContent>().CharacterItems, i => i.Character == robin && i.gameObject.activeSelf);
		MenuManager.Instance.Exit();
		Engine.RunFrames(2);

		// Robin's own equip panel, from his radial menu: the default bow's equip button gives it
		// back to him.
		robin.GetController().GetComponent<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(3);
		TapRadial("EquipCharacter");
		StorehouseItemController own = ActivePanel<EquipPanelContent>().GetComponentsInChildren<StorehouseItemController>(true).Single(i => i.Data.m_itemData.id == "Bow_Default");
		own.SendMessage("OnClick");
		own.ActionButton.SendMessage("OnClick");
		Engine.RunFor(2f);
		MenuManager.Instance.Exit();
		Engine.RunFrames(2);
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
		Assert.Equal("Bow_Default", robin.CharacterData.GetPrimaryEquipment().id);

		Character heavy = HeavyFromTheAcademy(app);
		string hands = heavy.CharacterData.GetSecondaryEquipment().id;
		GameItem hammer = CraftAndEquip((WeaponCraftBuilding)BuildAndOpen("HeavyWeaponsmith_00"), heavy);
		Assert.Equal(hammer.id, heavy.CharacterData.GetPrimaryEquipment().id);
		Assert.Equal(hands, heavy.CharacterData.GetSecondaryEquipment().id);
	}

	// A villager housed and trained as a Heavy at a new academy, collected with a tap on it.
	static Character HeavyFromTheAcademy(App app)
	{
		TrainingBuilding academy = (TrainingBuilding)BuildAndOpen("ArcheryTraining_00");
		Character heavy = HousedVillager(app);
		TrainFromTheAcademy(academy, heavy, ECharacterClass.Heavy);
		PassMinutes(academy.CurrentTraining.craftingTime);
		Tap(academy);
		Assert.Equal(ECharacterClass.Heavy, heavy.GetCharacterClassType());
		return heavy;
	}

	// The workshop's first item, crafted, collected and equipped on the villager from the
	// workshop's panels, the villagers' panel closed at once or left to close itself; the
	// villager's attack changes.
	static GameItem CraftAndEquip(WeaponCraftBuilding workshop, Character villager, bool closeAtOnce = false)
	{
		GameItem weapon = workshop.AvailableCraftingItems.Values.First()[0];
		int silver = Purse.Silver;
		float attack = villager.CharacterData.GetStat(StatType.Damage);

		CraftFromTheWorkshop(workshop, weapon);
		MenuManager.Instance.Exit();
		Engine.RunFrames(2);
		Assert.Equal(silver - weapon.craftingCost, Purse.Silver);
		PassMinutes(weapon.craftingTime);
		Assert.Single(workshop.CompletedItems);

		List<string> exceptions = WatchExceptions();
		Tap(workshop);
		StorehouseItemController made = ActivePanel<WeaponCollectPanelContent>().GetComponentsInChildren<StorehouseItemController>(true).Single(i => i.Data != null && i.Data.m_itemData.id == weapon.id);
		made.SendMessage("OnClick");
		made.ActionButton.SendMessage("OnClick");
		Engine.RunFrames(3);
		ActivePanel<VillagerSelectPanelContent>().CharacterItems.Single(i => i.Character == villager && i.gameObject.activeSelf).SendMessage("OnClick");
		if (closeAtOnce)
		{
			MenuManager.Instance.Exit();
		}
		Engine.RunFor(6f);

		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
		Assert.NotEqual(attack, villager.CharacterData.GetStat(StatType.Damage));
		return weapon;
	}

	// Job 9: the hurry button of the item being made, in the workshop's panel, finishes it at once
	// for amber.
	[Fact]
	public void HurryCrafting()
	{
		App app = StartTown();
		WeaponCraftBuilding fletcher = (WeaponCraftBuilding)BuildAndOpen("FletcherHouse_00");
		GameItem bow = fletcher.AvailableCraftingItems.Values.First()[0];
		WeaponCraftPanelContent panel = CraftFromTheWorkshop(fletcher, bow);
		int amber = Purse.Amber;
		GameObject hurry = panel.GetComponentInChildren<UISlotControl>().m_currentItemOBJ.transform.Find("HurryButton").gameObject;

		hurry.SendMessage("OnClick");
		Engine.RunFrames(2);
		Assert.True(Purse.Amber < amber);
		Assert.Single(fletcher.CompletedItems);

		// The same button then collects it: the workshop's collect panel shows it.
		hurry.SendMessage("OnClick");
		Engine.RunFrames(3);
		Assert.Contains(ActivePanel<WeaponCollectPanelContent>().GetComponentsInChildren<StorehouseItemController>(true), i => i.Data != null && i.Data.m_itemData.id == bow.id);
		MenuManager.Instance.Exit();
		Engine.RunFrames(2);
	}

	// Job 10: a research started from the lab's panel, for a Heavy trained at the academy,
	// completes over time and, once a tap on the lab collects it, raises its stat.
	[Fact]
	public void ResearchRaisesAStat()
	{
		App app = StartTown("5");
		Character heavy = HeavyFromTheAcademy(app);
		ResearchCraftBuilding lab = (ResearchCraftBuilding)BuildAndOpen("Research_00");
		ResearchItem research = lab.AvailableCraftingItems.Values.First().Cast<ResearchItem>().Single(r => r.classId == ECharacterClass.Heavy);
		float before = app.PlayerInventory.GetResearchStatValue(research.statModified, research.classId);

		Tap(lab);
		TapRadial("BuildingPrimaryFunction");
		ResearchPanelContent panel = ActivePanel<ResearchPanelContent>();
		panel.GetComponentsInChildren<UITabButton>(true).Single(t => t.TabId == research.classId.ToString()).SendMessage("OnClick");
		Engine.RunFrames(2);
		ResearchGridItem item = panel.GetComponentsInChildren<ResearchGridItem>(true).First(i => i.data != null && i.data.id == research.id);
		item.SendMessage("OnClick");
		item.ActionButton.SendMessage("OnClick");
		Engine.RunFrames(2);
		MenuManager.Instance.Exit();
		Engine.RunFrames(2);
		PassMinutes(research.craftingTime);
		Assert.True(lab.IsAnythingReadyToCollect());
		Tap(lab);
		ToastPanel toast = UnityEngine.Object.FindObjectOfType(typeof(ToastPanel)) as ToastPanel;
		toast.Dismiss();
		Engine.RunFrames(2);

		Assert.NotEqual(before, app.PlayerInventory.GetResearchStatValue(research.statModified, research.classId));
		Assert.False(lab.IsAnythingReadyToCollect());
	}

	// Every building type of the data that the builders' yard sells is bought, placed and built;
	// what a production or weapon building makes is made and collected; each is upgraded where
	// the data says.
	[Fact]
	public void EveryBuildingTypeIsBuiltWorkedAndUpgraded()
	{
		App app = StartTown("3", "5");
		BuildAndOpen("Storehouse_00");
		List<string> exceptions = WatchExceptions();
		for (Building.eBuildingType type = Building.eBuildingType.eDwelling; type < Building.eBuildingType.NumBuildingTypes; ++type)
		{
			List<BuildingDescription> levels = app.GameDB.GetBuildingsOfType(type);
			BuildingDescription desc = levels.FirstOrDefault(d => d.BuildCost > 0 && !levels.Any(l => l.NextUpgrade == d.name));
			if (desc != null)
			{
				Purse.SetCurrency(Currencies.Type.Silver, Purse.MaxSilver);
				Purse.SetCurrency(Currencies.Type.Wood, Purse.MaxWood);
				Purse.SetCurrency(Currencies.Type.Stone, Purse.MaxStone);
				// The tree grows a floor when the trunk is full, as an acorn given to it does.
				for (int floors = 0; floors < 5 && (BuildingFactory.CheckConstructionPossible(desc) & Building.BuildingFailType.NoSpace) != 0; floors++)
				{
					TreeManager.Instance.TreeStructure.GrowTree();
					Engine.RunFor(30f);
				}
				// One of a type the town has already (the storehouse, the academy) is worked and
				// upgraded as it is.
				Building building = Graph.GetBuildingsFromType(type).FirstOrDefault(b => b.IsOperational()) ?? BuildAndOpen(desc.name);

				CraftBuilding crafts = building as CraftBuilding;
				if (crafts is ResourceProductionBuilding || crafts is WeaponCraftBuilding)
				{
					GameItem item = crafts.AvailableCraftingItems.Values.First()[0];
					new CmdCraftEquipment { Building = crafts, Item = item }.Execute();
					PassMinutes(item.craftingTime);
					Assert.True(crafts.IsAnythingReadyToCollect(), building.Desc.name);
					Tap(building);
					MenuManager.Instance.Exit();
					Engine.RunFrames(2);
				}

				BuildingDescription next = building.Desc.UpgradesTo;
				if (next != null)
				{
					new CmdUpgradeBuilding { Building = building, Instant = false }.Execute();
					PassMinutes(next.BuildTime);
					Tap(building);
					Assert.Equal(next.name, building.Desc.name);
				}
			}
		}
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
	}

	// The commands go nowhere while they are disabled, and to the hook alone while one is set.
	[Fact]
	public void CommandsCanBeDisabledOrHooked()
	{
		App app = StartTown();
		TreeCollectable collectable = TreeManager.Instance.TreeStructure.SpawnCollectable(ECollectableType.None, 1).Single();
		int food = Purse.Food;
		List<Command> hooked = new List<Command>();

		app.CommandManager.EnableCommands = false;
		new CmdPickupTreeCollectable { Collectable = collectable }.Execute();
		app.CommandManager.EnableCommands = true;
		app.CommandManager.HookCommands(hooked.Add);
		new CmdPickupTreeCollectable { Collectable = collectable }.Execute();
		app.CommandManager.HookCommands(null);

		Assert.Equal(food, Purse.Food);
		Assert.Single(hooked);
		new CmdPickupTreeCollectable { Collectable = collectable }.Execute();
		Assert.Equal(food + collectable.Amount, Purse.Food);
	}

	// A construction's remaining time runs down with game time.
	[Fact]
	public void ConstructionTimeRunsDown()
	{
		App app = StartTown();
		Building house = PlaceNewBuilding("FlatVillagerHouse_00");
		float total = house.Desc.BuildTime;

		Assert.Equal(total, house.GetBuildingWorkRemainingTime(), 2);
		app.GameTimer.SkipTime(TimeSpan.FromMinutes(total / 2));
		Assert.Equal(total / 2, house.GetBuildingWorkRemainingTime(), 2);
	}

	// The one builder works on one building at a time.
	[Fact]
	public void OneBuilderBuildsOneBuildingAtATime()
	{
		App app = StartTown();
		PlaceNewBuilding("FlatVillagerHouse_00");

		Building.BuildingFailType fail = BuildingFactory.CheckConstructionPossible(app.GameDB.GetBuildingDescription("Bakery_00"));

		Assert.NotEqual(Building.BuildingFailType.NoProblem, fail & Building.BuildingFailType.NoBuilder);
	}

	// Training is not started when the silver for it is missing: the class's train button in the
	// academy's panel offers the gold exchange instead of the villagers.
	[Fact]
	public void TrainingTooDearIsNotStarted()
	{
		App app = StartTown();
		TrainingBuilding academy = (TrainingBuilding)BuildAndOpen("ArcheryTraining_00");
		TrainingItem archer = (TrainingItem)academy.AvailableCraftingItems.Values.First()[0];
		Purse.SetCurrency(Currencies.Type.Silver, archer.craftingCost - 1);

		Tap(academy);
		TapRadial("BuildingPrimaryFunction");
		AcademyItemController item = ActivePanel<TrainingPanelContent>().GetComponentsInChildren<AcademyItemController>(true).Single(i => i.Data.characterClass == archer.characterClass);
		item.SendMessage("OnClick");
		item.GetComponent<GridItem>().ActionButton.SendMessage("OnClick");
		Engine.RunFrames(5);

		Assert.NotNull(UnityEngine.Object.FindObjectOfType<GoldExchangePopupContent>());
		Assert.False(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.ePopupMenu));
		Assert.False(academy.IsTraining());
		Assert.Equal(archer.craftingCost - 1, Purse.Silver);
	}
}
