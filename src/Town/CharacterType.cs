/// <summary>
/// The kind of a character in the town: a villager or a hero.
/// </summary>
public enum CharacterType
{
	Villager,
	Hero
}
