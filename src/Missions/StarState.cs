/// <summary>
/// The special power star over a hero in combat: none, rising while the power gets ready,
/// floating when ready to tap, and in use.
/// </summary>
public enum StarState
{
	NONE,
	RISING,
	FLOATING,
	USING
}
