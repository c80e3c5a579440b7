/// <summary>
/// What a radial menu button does; RadialMenu sends each button's press to the method of the same
/// name.
/// </summary>
public enum eMenuItemFunction
{
	BuildingPrimaryFunction,
	BuildingSecondaryFunction,
	Upgrade,
	UpgradeBuilder,
	MoveBuilding,
	Hurry,
	FeedCharacter,
	EquipCharacter,
	MoveCharacterIntoHouse,
	CharacterSpecialPowerSelect,
}
