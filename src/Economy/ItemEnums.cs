/// <summary>
/// What an item is: equipment types by weapon pair, training, and the goods each production
/// building makes.
/// </summary>
public enum EItemType
{
	Undefined,
	Sword,
	Shield,
	Bow,
	Arrow,
	Hammer,
	Armor,
	Grenades,
	Pouch,
	Dagger,
	Fist,
	TwoHandedSword,
	Trap,
	TrainingArcher,
	BakeryFood,
	BrewerFood,
	ButcherFood,
	SawmillWood,
	StonemasonStone,
	ResearchItem,
	TrainingSwordsman,
	TrainingRogue,
	TrainingHeavy,
	TrainingAlchemist,
}

public enum EItemCategory
{
	None,
	Equipment,
	Training,
	Food,
	Wood,
	Stone,
	Research,
}

/// <summary>
/// Where an item's design comes from; enemies prefer items of their origin.
/// </summary>
public enum EItemOrigin
{
	None,
	Imperiale,
}

/// <summary>
/// Quality of an equipment item. Default (0) and Standard are the plain ones.
/// </summary>
public enum EEquipmentItemCategory
{
	Default,
	None,
	Standard,
	Master,
	Enchanted,
	Legendary,
	Loot,
}

/// <summary>
/// The stats research raises; the first eight are indexed 0 to 7, All stands for every one.
/// </summary>
public enum EResearchStats
{
	healthPoints,
	attackSpeed,
	movementSpeed,
	range,
	damageRadius,
	defenseModifier,
	specialMoveChargeRate,
	xpEarnRate,
	All,
}

/// <summary>
/// A tree collectable's kind; None picks one from the collectable table.
/// </summary>
public enum ECollectableType
{
	None,
	Mushroom,
}

public enum RewardType
{
	None,
	Amber,
	Silver,
	Wood,
	Food,
	Stone,
	Token,
	Acorn,
	Health,
	Refugee,
	Blueprint,
	Special,
	SpecialPower,
	Weapon,
	Trader,
}

/// <summary>
/// How a player has spent real money, as special offers are aimed.
/// </summary>
public enum SpenderType
{
	None,
	NonSpender,
	BargainHunter,
	Spender,
}

public enum SpecialOfferItemType
{
	None,
	Amber,
	Builder,
	Enchanted,
	Legendary,
}

/// <summary>
/// What the trader sells; Max marks no type.
/// </summary>
public enum TraderItemType
{
	Food,
	Wood,
	Stone,
	Acorn,
	Mercenary,
	Common,
	Master,
	Enchanted,
	Max,
}

public enum TraderRestockType
{
	None,
	Restocked,
	RestartSale,
}
