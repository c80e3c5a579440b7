using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The town's jobs (3 to 10), each from a new game, driven as the player does: through the
/// commands, the building's own actions that its panel calls, and taps. Game time is moved on
/// with the game timer's time skip and a few frames.
/// </summary>
public class TownTests
{
	static BuildingGraph Graph { get { return TreeManager.Instance.BuildingGraph; } }

	/// <summary>
	/// A new game in the town. A new game's tutorial holds the player's commands for its steps and
	/// hands out the starting silver and wood on the way; the jobs here are played as after it,
	/// with the commands going to the town.
	/// </summary>
	static App StartTown()
	{
		App app = GameFixture.StartNewGame();
		app.CommandManager.HookCommands(null);
		Purse.SetCurrency(Currencies.Type.Silver, app.GameDB.InitialSilver());
		Purse.SetCurrency(Currencies.Type.Wood, app.GameDB.InitialWood());
		return app;
	}
	static Currencies Purse { get { return App.Instance.LRPlayer.Currencies; } }

	/// <summary>
	/// Lets the given game minutes pass.
	/// </summary>
	static void PassMinutes(float minutes)
	{
		App.Instance.GameTimer.SkipTime(TimeSpan.FromMinutes(minutes));
		Engine.RunFrames(3);
	}

	/// <summary>
	/// Buys a building from the builders' yard and confirms the placement the preview offers, as
	/// the tick under the preview does.
	/// </summary>
	static Building PlaceNewBuilding(string name)
	{
		BuildingDescription desc = App.Instance.GameDB.GetBuildingDescription(name);
		List<Building> before = Graph.GetBuildingsFromType(desc.Type);

		new CmdPurchaseBuilding { BuildingDesc = desc }.Execute();
		Draggable preview = Draggable.Instance;
		Assert.NotNull(preview);
		preview.m_OptionsButtonsTick.GetComponentInChildren<CommandClick>().SendMessage("OnClick");
		Engine.RunFrames(2);

		Building building = Graph.GetBuildingsFromType(desc.Type).Except(before).Single();
		return building;
	}

	/// <summary>
	/// A new building, built to the end and its ribbon collected with a tap.
	/// </summary>
	static Building BuildAndOpen(string name)
	{
		Building building = PlaceNewBuilding(name);
		PassMinutes(building.Desc.BuildTime);
		new CmdSelectBuilding { Building = building }.Execute();
		Engine.RunFrames(2);
		Assert.True(building.IsOperational());
		return building;
	}

	static Character NewVillager(App app)
	{
		Character villager = app.CharacterManager.GenerateVillager("Darkwood", 1, true);
		app.CharacterManager.AddCharacter(villager);
		villager.CreateAvatar(new HumanAvatar(villager));
		return villager;
	}

	static Character HousedVillager(App app)
	{
		House house = (House)BuildAndOpen("FlatVillagerHouse_00");
		Character villager = NewVillager(app);
		new CmdMoveInCharacter { Character = villager, House = house }.Execute();
		Engine.RunFrames(2);
		return villager;
	}

	// Job 3: the purchase charges the price, the placement ends with CmdMoveBuildingEnd, and the
	// builders finish the building as game time passes.
	[Fact]
	public void BuildABuilding()
	{
		App app = StartTown();
		int silver = Purse.Silver;

		Building bakery = PlaceNewBuilding("Bakery_00");

		Assert.Equal(silver - bakery.Desc.BuildCost, Purse.Silver);
		Assert.True(bakery.IsUnderConstruction());
		PassMinutes(bakery.Desc.BuildTime);
		Assert.False(bakery.IsHavingWorkDone());
	}

	// Job 3: CmdHurryBuilding finishes the construction at once for amber.
	[Fact]
	public void HurryABuildingForAmber()
	{
		App app = StartTown();
		Building bakery = PlaceNewBuilding("Bakery_00");
		int amber = Purse.Amber;
		int cost = app.GameDB.ConvertMinutesToAmber(bakery.GetBuildingWorkRemainingTime());

		new CmdHurryBuilding { Building = bakery }.Execute();
		Engine.RunFrames(2);

		Assert.False(bakery.IsHavingWorkDone());
		Assert.Equal(amber - cost, Purse.Amber);
	}

	// Job 3: a building the player can't pay for is refused.
	[Fact]
	public void ABuildingTooDearIsRefused()
	{
		App app = StartTown();
		BuildingDescription desc = app.GameDB.GetBuildingDescription("Bakery_00");
		Purse.SetCurrency(Currencies.Type.Silver, desc.BuildCost - 1);

		Building.BuildingFailType fail = BuildingFactory.CheckConstructionPossible(desc);
		Purse.SetCurrency(Currencies.Type.Silver, desc.BuildCost);
		Building.BuildingFailType failWhenAffordable = BuildingFactory.CheckConstructionPossible(desc);

		Assert.NotEqual(Building.BuildingFailType.NoProblem, fail & Building.BuildingFailType.CantAfford);
		Assert.Equal(Building.BuildingFailType.NoProblem, failWhenAffordable & Building.BuildingFailType.CantAfford);
	}

	// Job 4: CmdUpgradeBuilding raises the level once the upgrade time has passed.
	[Fact]
	public void UpgradeAHouse()
	{
		App app = StartTown();
		Building house = BuildAndOpen("FlatVillagerHouse_00");
		BuildingDescription next = house.Desc.UpgradesTo;

		new CmdUpgradeBuilding { Building = house, Instant = false }.Execute();
		Assert.True(house.IsUpgrading());
		PassMinutes(next.BuildTime);
		new CmdSelectBuilding { Building = house }.Execute();
		Engine.RunFrames(2);

		Assert.Equal(next.UpgradeLevel, house.Desc.UpgradeLevel);
	}

	// Job 4: CmdMoveBuilding picks a building up; CmdMoveBuildingEnd puts it down elsewhere.
	[Fact]
	public void MoveABuilding()
	{
		App app = StartTown();
		Building house = BuildAndOpen("FlatVillagerHouse_00");
		uint from = house.Location;
		uint to = Graph.GetFreeBuildingPosition(house.Desc.DimensionX, house.Desc.DimensionY);

		new CmdMoveBuilding { Building = house }.Execute();
		Draggable.Instance.MoveToPosition(to, false);
		new CmdMoveBuildingEnd { Draggable = Draggable.Instance, ResetToInitialPosition = false }.Execute();
		Engine.RunFrames(2);

		Assert.NotEqual(from, house.Location);
		Assert.Equal(to, house.Location);
		Assert.Same(house, Graph.GetBuildingFromPos(to));
	}

	// Job 5: a production building fills as time passes and a tap collects into the currencies.
	[Fact]
	public void ProduceAndCollectFood()
	{
		App app = StartTown();
		BuildAndOpen("Storehouse_00");
		ResourceProductionBuilding bakery = (ResourceProductionBuilding)BuildAndOpen("Bakery_00");
		ResourcesItem bread = (ResourcesItem)bakery.AvailableCraftingItems.Values.First()[0];
		int food = Purse.Food;

		bakery.EnqueueItemForCrafting(bread, false);
		PassMinutes(bread.craftingTime);
		Assert.True(bakery.IsAnythingReadyToCollect());
		new CmdSelectBuilding { Building = bakery }.Execute();

		Assert.Equal(food + bread.amount, Purse.Food);
		Assert.False(bakery.IsAnythingReadyToCollect());
	}

	// Job 5: what the storehouses hold caps what is collected; the rest stays in the building.
	[Fact]
	public void TheStorehouseCapsTheFood()
	{
		App app = StartTown();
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

	// Job 7: CmdMoveInCharacter houses a villager from the camp.
	[Fact]
	public void AVillagerMovesIntoAHouse()
	{
		App app = StartTown();
		Character villager = HousedVillager(app);

		Assert.NotNull(villager.GetHouse());
		Assert.True(villager.GetHouse().IsOccupied);
		Assert.True(villager.IsInTree());
	}

	// Job 7: CmdFeedVillager heals a villager with the stored food.
	[Fact]
	public void FeedAVillager()
	{
		App app = StartTown();
		Character villager = HousedVillager(app);
		villager.CharacterData.CurrentHealth = villager.CharacterData.MaxHealth / 2;
		int missing = villager.GetMissingHealth();
		Purse.SetCurrency(Currencies.Type.Food, missing + 10);

		new CmdFeedVillager { Character = villager }.Execute();

		Assert.Equal(0, villager.GetMissingHealth());
		Assert.Equal(10, Purse.Food);
	}

	// Job 7: a villager in a coma is healed at once with CmdHurryComa, for amber.
	[Fact]
	public void HurryAVillagerOutOfAComa()
	{
		App app = StartTown();
		Character villager = HousedVillager(app);
		villager.CharacterData.CurrentHealth = 0;
		villager.PutInComa();
		Engine.RunFrames(2);
		Assert.True(villager.IsCriticallyInjured());

		new CmdHurryComa { character = villager }.Execute();
		Engine.RunFrames(2);

		Assert.False(villager.IsCriticallyInjured());
	}

	// Job 7: the villager's states run as time passes, and CmdSelectVillager selects it.
	[Fact]
	public void AVillagerLivesInTheTown()
	{
		App app = StartTown();
		Character villager = HousedVillager(app);

		Engine.RunFor(20f);
		Assert.False(villager.m_StateMachine.IsStateless());

		new CmdSelectVillager { Character = villager }.Execute();
		Engine.RunFrames(2);
		Assert.True(MenuManager.Instance.IsCurrentActiveMenu(MenuManager.eMenus.eRadialMenu));
	}

	// Job 8: CmdTrainCharacter, then after the training time and a tap the villager has the class.
	[Fact]
	public void TrainAVillager()
	{
		App app = StartTown();
		TrainingBuilding academy = (TrainingBuilding)BuildAndOpen("Academy_00");
		Character villager = HousedVillager(app);
		TrainingItem archer = (TrainingItem)academy.AvailableCraftingItems.Values.First()[0];
		int silver = Purse.Silver;

		academy.SetTrainingType(archer);
		new CmdTrainCharacter { Character = villager, TrainingBuilding = academy }.Execute();
		Assert.True(villager.IsTraining());
		Assert.Equal(silver - archer.craftingCost, Purse.Silver);

		PassMinutes(archer.craftingTime);
		new CmdSelectBuilding { Building = academy }.Execute();
		Engine.RunFrames(2);

		Assert.Equal(ECharacterClass.Archer, villager.GetCharacterClassType());
		Assert.Equal(archer.amount, villager.CharacterData.Level);
	}

	// Job 8: CmdHurryTraining ends the training at once for amber.
	[Fact]
	public void HurryTraining()
	{
		App app = StartTown();
		TrainingBuilding academy = (TrainingBuilding)BuildAndOpen("Academy_00");
		Character villager = HousedVillager(app);
		academy.SetTrainingType((TrainingItem)academy.AvailableCraftingItems.Values.First()[0]);
		new CmdTrainCharacter { Character = villager, TrainingBuilding = academy }.Execute();
		int amber = Purse.Amber;

		new CmdHurryTraining { Building = academy }.Execute();
		new CmdSelectBuilding { Building = academy }.Execute();
		Engine.RunFrames(2);

		Assert.True(Purse.Amber < amber);
		Assert.Equal(ECharacterClass.Archer, villager.GetCharacterClassType());
	}

	// Job 9: CmdCraftEquipment makes the item after its time; CmdEquipCharacter equips it and
	// the villager's attack changes.
	[Fact]
	public void CraftAndEquipABow()
	{
		App app = StartTown();
		Character robin = app.CharacterManager.GetCharacter("Robin");
		WeaponCraftBuilding fletcher = (WeaponCraftBuilding)BuildAndOpen("Fletcher_00");
		GameItem bow = fletcher.AvailableCraftingItems.Values.First()[0];
		int silver = Purse.Silver;
		float attack = robin.CharacterData.GetStat(StatType.Damage);

		new CmdCraftEquipment { Building = fletcher, Item = bow }.Execute();
		Assert.Equal(silver - bow.craftingCost, Purse.Silver);
		PassMinutes(bow.craftingTime);
		Assert.Single(fletcher.CompletedItems);
		fletcher.SendCompletedItemsToStorehouse();

		InventoryItem item = app.PlayerInventory.EquipmentItems.Single(i => i.m_itemData.id == bow.id);
		new CmdEquipCharacter { Character = robin, Item = item }.Execute();

		Assert.Equal(bow.id, robin.CharacterData.GetPrimaryEquipment().id);
		Assert.NotEqual(attack, robin.CharacterData.GetStat(StatType.Damage));
	}

	// Job 9: CmdHurryCrafting finishes the item in production for amber.
	[Fact]
	public void HurryCrafting()
	{
		App app = StartTown();
		WeaponCraftBuilding fletcher = (WeaponCraftBuilding)BuildAndOpen("Fletcher_00");
		GameItem bow = fletcher.AvailableCraftingItems.Values.First()[0];
		new CmdCraftEquipment { Building = fletcher, Item = bow }.Execute();
		int amber = Purse.Amber;

		new CmdHurryCrafting { Building = fletcher, CollectImmediate = false }.Execute();

		Assert.True(Purse.Amber < amber);
		Assert.Single(fletcher.CompletedItems);
	}

	// Job 10: a research item completes over time and, once collected, raises its stat.
	[Fact]
	public void ResearchRaisesAStat()
	{
		App app = StartTown();
		ResearchCraftBuilding lab = (ResearchCraftBuilding)BuildAndOpen("Research_00");
		ResearchItem research = (ResearchItem)lab.AvailableCraftingItems.Values.First()[0];
		float before = app.PlayerInventory.GetResearchStatValue(research.statModified, research.classId);

		Purse.SpendCurrency(research.currency, research.craftingCost, Currencies.ExpenditureContext.ResearchItem, research.SwrveID, research.craftLevel);
		lab.StartResearch(research);
		PassMinutes(research.craftingTime);
		Assert.True(lab.IsAnythingReadyToCollect());
		new CmdSelectBuilding { Building = lab }.Execute();
		Engine.RunFrames(2);
		ToastPanel toast = UnityEngine.Object.FindObjectOfType(typeof(ToastPanel)) as ToastPanel;
		toast.Dismiss();
		Engine.RunFrames(2);

		Assert.NotEqual(before, app.PlayerInventory.GetResearchStatValue(research.statModified, research.classId));
		Assert.False(lab.IsAnythingReadyToCollect());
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

	// Training is not started when the silver for it is missing.
	[Fact]
	public void TrainingTooDearIsNotStarted()
	{
		App app = StartTown();
		TrainingBuilding academy = (TrainingBuilding)BuildAndOpen("Academy_00");
		Character villager = HousedVillager(app);
		TrainingItem archer = (TrainingItem)academy.AvailableCraftingItems.Values.First()[0];
		Purse.SetCurrency(Currencies.Type.Silver, archer.craftingCost - 1);

		academy.SetTrainingType(archer);
		new CmdTrainCharacter { Character = villager, TrainingBuilding = academy }.Execute();

		Assert.False(academy.IsTraining());
		Assert.False(villager.IsTraining());
		Assert.Equal(archer.craftingCost - 1, Purse.Silver);
	}
}
