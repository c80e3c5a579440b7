/// <summary>
/// The layered sprite parts of a character, in the order of OscarCharacterController's tables
/// (which are indexed by it); END is their count.
/// </summary>
public enum BodyPart
{
	PrimaryWeapon,
	SecondaryWeapon,
	Limbs,
	Hair,
	Face,
	Clothes,
	Body,
	Pouch,
	Armour,
	END
}
