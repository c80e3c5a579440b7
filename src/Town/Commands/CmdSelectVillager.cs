/// <summary>
/// Taps a villager; ForceRadialMenu opens its menu whatever it is doing.
/// </summary>
public class CmdSelectVillager : Command
{
	public const string COMMAND_TYPE = "CmdSelectVillager";

	public Character Character;
	public bool ForceRadialMenu;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
