/// <summary>
/// How a locale connection joins two buildings: not at all, in its own direction or reversed.
/// </summary>
public enum ConnectionType
{
	None,
	Forwards,
	Reversed,
}
