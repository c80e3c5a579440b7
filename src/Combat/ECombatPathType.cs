/// <summary>
/// The kinds of path a combat page holds; Count also serves as "no type, use the path's name".
/// </summary>
public enum ECombatPathType
{
	Road,
	Bush,
	Sentry,
	Patrol,
	Refuge,
	ObjectSmall,
	ObjectLarge,
	HeroLeft,
	HeroMid,
	HeroRight,
	Player2,
	Player3,
	FAST_LEFT,
	FAST_CENTRE,
	FAST_RIGHT,
	Count
}
