/// <summary>
/// How an entity reacts to events (see the controller's table of accepted events per state).
/// None (also Null) means no behaviour, or "keep" in the spawn and enemy configs.
/// </summary>
public enum CombatBehaviour
{
	None,
	Basic,
	Controllable,
	Aggressive,
	FocusedAggressive,
	Passive,
	Count,

	Null = None,
	Num = Count
}
