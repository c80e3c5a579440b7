/// <summary>
/// Four phases of a day, declared in order from dawn to night.
/// </summary>
public enum TimeOfDay
{
	Dawn,
	Day,
	Dusk,
	Night
}
