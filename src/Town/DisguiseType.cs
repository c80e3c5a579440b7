/// <summary>
/// Indexes OscarCharacterController's disguise tables: leaves or wood. The hiding disguises of
/// the combat hide state are the same two looks.
/// </summary>
public enum DisguiseType
{
	NONE,
	LEAVES,
	Wood,

	HIDING_MALE = LEAVES,
	HIDING_FEMALE = Wood
}
