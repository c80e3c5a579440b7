/// <summary>
/// When an entity effect starts: as soon as it is created, or when its carrier hits.
/// </summary>
public enum CombatEntityEffectActivateMode
{
	OnCreate,
	OnHit
}
