/// <summary>
/// A character stat that equipment, buffs and powers change. Invalid (also None) is "no stat".
/// </summary>
public enum StatType
{
	Invalid = -1,
	Health,
	Damage,
	DPS,
	Defense,
	AttackSpeed,
	AttackRegen,
	HPRegen,
	Movement,
	Range,
	Accuracy,
	Dexterity,
	CriticalModifier,
	Nerve,
	Perception,

	None = Invalid
}
