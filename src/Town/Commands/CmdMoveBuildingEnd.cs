/// <summary>
/// Ends a placement or move: kept where the preview stands, or reset (cancelled).
/// </summary>
public class CmdMoveBuildingEnd : Command
{
	public const string COMMAND_TYPE = "CmdMoveBuildingEnd";

	public Draggable Draggable;
	public bool ResetToInitialPosition;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
