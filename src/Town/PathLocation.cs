/// <summary>
/// The named spots of a building's walkable paths. Each PathDefinition ends at one of them; the
/// centre hub is where a building's paths meet, the trunk spot leads off to the tree's trunk, and
/// the sides and roof spots are where bridges and the canopy connect.
/// </summary>
public enum PathLocation
{
	None,
	CentreHub,
	Trunk,
	Left,
	Right,
	RoofTopLeft,
	RoofTopCentre,
	RoofTopRight,
	RoofBottomLeft,
	RoofBottomCentre,
	RoofBottomRight,
	BalconyBottomRight,
	Bed,
	Saw,
	Saw1,
	Hammer,
	Hammer1,
	Hammer2,
	Hammer3
}
