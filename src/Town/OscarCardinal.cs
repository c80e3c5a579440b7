/// <summary>
/// Four facings of the sprite animations, indexing the direction strings of the skeleton data.
/// </summary>
public enum OscarCardinal
{
	INVALID = -1,
	N,
	E,
	S,
	W
}
