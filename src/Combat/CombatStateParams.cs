/// <summary>
/// Base of the arguments handed to a combat state when it is pushed or swapped in.
/// </summary>
public class CombatStateParams
{
}
