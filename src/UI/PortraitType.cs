/// <summary>
/// Which portrait sprite of the info panel a portrait id goes to.
/// </summary>
public enum PortraitType
{
	Default,
	Weapon,
	Other,
}
