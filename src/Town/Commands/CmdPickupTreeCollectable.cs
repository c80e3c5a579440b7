/// <summary>
/// Picks up a collectable of the tree.
/// </summary>
public class CmdPickupTreeCollectable : Command
{
	public const string COMMAND_TYPE = "CmdPickupTreeCollectable";

	public TreeCollectable Collectable;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
