/// <summary>
/// A character's class. Villagers start Untrained and are trained at the academy into a fighting
/// class; the rest are the classes of heroes, enemies and animals met in combat.
/// </summary>
public enum ECharacterClass
{
	None,
	Untrained,
	Builder,
	Swordsman,
	Archer,
	Rogue,
	Heavy,
	Alchemist,
	Guardian,
	DarkKnight,
	Bomb,
	FungiBomb,
	Burrower,
	Animal,
	NPC
}
