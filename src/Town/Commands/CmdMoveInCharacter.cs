/// <summary>
/// Houses a villager.
/// </summary>
public class CmdMoveInCharacter : Command
{
	/// <summary>
	/// CommandManager routes this command to the listeners registered under this exact string.
	/// </summary>
	public const string COMMAND_TYPE = "CmdMoveInCharacter";

	public Character Character;
	public House House;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
