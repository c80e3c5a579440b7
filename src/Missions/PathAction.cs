/// <summary>
/// What a unit following a combat path does on reaching a node.
/// </summary>
public enum PathAction
{
	None,
	LookAround,
	LookAt,
	Wait,
	Breath,
	Cull,
	Discard
}
