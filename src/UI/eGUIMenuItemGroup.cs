/// <summary>
/// Group of radial menu items a building offers.
/// </summary>
public enum eGUIMenuItemGroup
{
	eVillagerHouse,
}
