/// <summary>
/// Finishes a building's construction or upgrade for amber; AutoCollect selects it afterwards.
/// </summary>
public class CmdHurryBuilding : Command
{
	public const string COMMAND_TYPE = "CmdHurryBuilding";

	public Building Building;
	public bool AutoCollect;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
