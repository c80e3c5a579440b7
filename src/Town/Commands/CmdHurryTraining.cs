/// <summary>
/// Finishes the current training for amber.
/// </summary>
public class CmdHurryTraining : Command
{
	public const string COMMAND_TYPE = "CmdHurryTraining";

	public CraftBuilding Building;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
