/// <summary>
/// Who a special power's effects reach.
/// </summary>
public enum PowerEffectType
{
	JustLauncher,
	FriendlyGroup,
	FriendlyRange
}
