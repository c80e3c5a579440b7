/// <summary>
/// Heals a villager out of a coma for amber, or free when FreeCost.
/// </summary>
public class CmdHurryComa : Command
{
	public const string COMMAND_TYPE = "CmdHurryComa";

	public Character character;
	public bool FreeCost;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
