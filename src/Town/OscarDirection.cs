/// <summary>
/// Eight compass directions, 45 degrees apart clockwise from N (a direction's value times 45
/// gives its angle).
/// </summary>
public enum OscarDirection
{
	INVALID = -1,
	N,
	NE,
	E,
	SE,
	S,
	SW,
	W,
	NW
}
