/// <summary>
/// Flags for picking a random path location: ExcludeReferencePoint leaves out the location asked
/// from; the other bits leave out the locations that carry them (see NavigationPath).
/// </summary>
[System.Flags]
public enum PathFlags
{
	None = 0,
	ExcludeReferencePoint = 1 << 0,
	Trunk = 1 << 1
}
