/// <summary>
/// Upgrades a building, at once when Instant.
/// </summary>
public class CmdUpgradeBuilding : Command
{
	public const string COMMAND_TYPE = "CmdUpgradeBuilding";

	public Building Building;
	public bool Instant;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
