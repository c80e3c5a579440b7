using UnityEngine;

/// <summary>
/// Feeds a villager from the stored food.
/// </summary>
public class CmdFeedVillager : Command
{
	public const string COMMAND_TYPE = "CmdFeedVillager";

	public Character Character;
	public GameObject TriggerGameObject;

	public override string GetCommandType()
	{
		return COMMAND_TYPE;
	}
}
