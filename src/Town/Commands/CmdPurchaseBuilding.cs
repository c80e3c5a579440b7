/// <summary>
/// Starts placing a new building of the given description; it is bought when the placement ends.
/// </summary>
public class CmdPurchaseBuilding : Command
{
	public const string COMMAND_TYPE = "CmdPurchaseBuilding";

	public BuildingDescription BuildingDesc;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
