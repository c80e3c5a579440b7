/// <summary>
/// Finishes the item in production for amber; CollectImmediate collects it too.
/// </summary>
public class CmdHurryCrafting : Command
{
	public const string COMMAND_TYPE = "CmdHurryCrafting";

	public CraftBuilding Building;
	public bool CollectImmediate;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
