/// <summary>
/// Starts the mission of the selected map level.
/// </summary>
public class CmdGoToCombat : Command
{
	public const string COMMAND_TYPE = "CmdGoToCombat";

	public LevelMarker SelectedLevel;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
