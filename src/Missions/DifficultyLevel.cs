/// <summary>
/// Easy, Medium and Hard share their numbers with the dynamic mission slots.
/// </summary>
public enum DifficultyLevel
{
	Easy,
	Medium,
	Hard,
	Quest,
	Undefined
}
