/// <summary>
/// How an avatar moves along a path segment; None leaves it as it is.
/// </summary>
public enum LocomotionType
{
	None,
	Walk,
	Climb
}
