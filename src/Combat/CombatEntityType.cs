/// <summary>
/// What an entity is; the controller keeps one list per type. Humans are listed once, whether the
/// data calls them characters or enemies.
/// </summary>
public enum CombatEntityType
{
	Human,
	Animal,
	Cart,
	Tower,
	DestroyableObject,
	Hideout,
	UseableObject,
	Count,

	Character = Human,
	Enemy = Human,
	NumTypes = Count
}
