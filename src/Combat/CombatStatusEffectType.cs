/// <summary>
/// Status effects an entity can receive.
/// </summary>
public enum CombatStatusEffectType
{
	Daze
}
