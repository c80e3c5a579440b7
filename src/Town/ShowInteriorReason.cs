/// <summary>
/// Reasons for a building to show its interior; each is a bit of the building's interior mask,
/// and the interior shows while any is set.
/// </summary>
public enum ShowInteriorReason
{
	Selected,
	Occupied,
	Forced
}
