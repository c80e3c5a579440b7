/// <summary>
/// A level marker's link to the map path that leads to it.
/// </summary>
[System.Serializable]
public class PathMarkerLink
{
	public PathMarker path;
}
