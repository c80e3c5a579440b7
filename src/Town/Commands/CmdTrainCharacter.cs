/// <summary>
/// Starts training a villager at a training building.
/// </summary>
public class CmdTrainCharacter : Command
{
	public const string COMMAND_TYPE = "CmdTrainCharacter";

	public Character Character;
	public CraftBuilding TrainingBuilding;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
