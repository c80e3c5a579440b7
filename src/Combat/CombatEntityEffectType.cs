/// <summary>
/// The kinds of effect an entity carries.
/// </summary>
public enum CombatEntityEffectType
{
	Buff,
	StatusEffect,
	Weapon
}
