/// <summary>
/// Where the player sends a villager from the menus; Character maps it onto a Destination.
/// </summary>
public enum InputDestination
{
	Bed,
	Home,
}
