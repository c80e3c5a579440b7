/// <summary>
/// The states a CombatEntity swaps between. Values 1 to 23 each have a state object that
/// CombatEntity.Awake registers under the value's name; Invalid (0) means no state.
/// </summary>
public enum CombatState
{
	Invalid,
	Idle,
	FollowPath,
	GotoPos,
	Engaging,
	Attacking,
	Aware,
	Search,
	Fleeing,
	Dying,
	Dazed,
	Hiding,
	EscapeArea,
	FireAtPoint,
	UseSpecial,
	Dash,
	UseObject,
	JumpAttack,
	Repulse,
	Captured,
	SimpleJumpAttack,
	Pounce,
	Animation,
	WaitForLeader,
	Guard,
	Discarded
}
