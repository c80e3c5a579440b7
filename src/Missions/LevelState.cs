/// <summary>
/// State of a map marker. NUM counts the states and marks "no state".
/// </summary>
public enum LevelState
{
	HIDDEN,
	LOCKED,
	UNLOCKED,
	COMPLETED,
	DYNAMIC_UNLOCKED,
	COMINGSOON,
	HIDDEN_UNTIL_UNLOCKED,
	NUM
}
