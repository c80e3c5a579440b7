/// <summary>
/// What a building is for, as the database's BuildingDescription.Category names it.
/// </summary>
public enum BuildingCategory
{
	Home,
	FoodProduction,
	WoodProduction,
	StoneProduction,
	WeaponProduction,
	Academy,
	Research,
	Monument
}
