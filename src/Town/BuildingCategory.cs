/// <summary>
/// What a building is for, as the database's BuildingDescription.Category names it; None for the
/// buildings in none of these groups (storehouse, builders' yard, campfire...).
/// </summary>
public enum BuildingCategory
{
	None,
	Home,
	FoodProduction,
	WoodProduction,
	StoneProduction,
	WeaponProduction,
	Academy,
	Research,
	Monument
}
