/// <summary>
/// Pays for and queues an item at a craft building; AutoCollect sends it to the storehouse when done.
/// </summary>
public class CmdCraftEquipment : Command
{
	public const string COMMAND_TYPE = "CmdCraftEquipment";

	public CraftBuilding Building;
	public GameItem Item;
	public bool AutoCollect;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
