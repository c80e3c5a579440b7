/// <summary>
/// None stands for "not given": a villager generated with it gets a random gender.
/// </summary>
public enum Gender
{
	None,
	Male,
	Female
}
