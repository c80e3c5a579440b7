/// <summary>
/// What a hero button input was: a click, or a finger press, slide over or release of a swipe.
/// </summary>
public enum HeroButtonTrigger
{
	OnClick,
	OnFingerPress,
	OnFingerOver,
	OnFingerRelease,
}
