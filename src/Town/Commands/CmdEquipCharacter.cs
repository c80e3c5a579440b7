/// <summary>
/// Equips a villager with an item.
/// </summary>
public class CmdEquipCharacter : Command
{
	public const string COMMAND_TYPE = "CmdEquipCharacter";

	public Character Character;
	public InventoryItem Item;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
