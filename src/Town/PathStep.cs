/// <summary>
/// One leg of a route inside a building: the path that ends at Location, walked from its hub to
/// Location, or backwards from Location to its hub when Reverse.
/// </summary>
public class PathStep
{
	public PathLocation Location;
	public bool Reverse;

	public PathStep(PathLocation location, bool reverse)
	{
		Location = location;
		Reverse = reverse;
	}
}
