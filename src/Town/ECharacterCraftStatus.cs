/// <summary>
/// What an item row of the craft and storehouse panels offers the selected villager.
/// </summary>
public enum ECharacterCraftStatus
{
	Craft,
	Equip,
	UpgradeBuilding,
	QueueFull,
	BuildingUpgradeNotPossible
}
