/// <summary>
/// Taps a building.
/// </summary>
public class CmdSelectBuilding : Command
{
	public const string COMMAND_TYPE = "CmdSelectBuilding";

	public Building Building;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
