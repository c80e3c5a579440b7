/// <summary>
/// Starts moving a placed building.
/// </summary>
public class CmdMoveBuilding : Command
{
	public const string COMMAND_TYPE = "CmdMoveBuilding";

	public Building Building;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
