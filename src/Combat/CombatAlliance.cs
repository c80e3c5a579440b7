/// <summary>
/// The side an entity fights for. None (0) is every side at once: the controller's enemies list
/// for None holds every entity. Null and Control are the "keep what the data says" values of the
/// spawn and enemy configs.
/// </summary>
public enum CombatAlliance
{
	None,
	Ally,
	Enemy,
	AggressiveAnimals,
	Neutral,
	PassiveAnimals,
	Count,

	Null = None,
	Control = None,
	Enemy_Type1 = Enemy,
	Enemy_Type2 = AggressiveAnimals,
	ThirdParty_Neutral = PassiveAnimals,
	Num = Count
}
