/// <summary>
/// When a special power shows its range finder.
/// </summary>
public enum ShowRangeMode
{
	None,
	ShowOnUs,
}
