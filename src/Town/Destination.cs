/// <summary>
/// Where a waiting villager goes next.
/// </summary>
public enum Destination
{
	eNone,
	eHome,
	eBed,
	eBuildingSiteChoice,
	eRoamingInPathable,
	eRoamingInLocale,
	eRoamingAroundTree
}
