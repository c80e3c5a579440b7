/// <summary>
/// How a generated character is named: from the random forename and surname lists, or from the
/// general's names.
/// </summary>
public enum NamePolicy
{
	Random,
	GreekGeneral
}
