/*
 * Gives each collectable the food amount from the game database and makes clicking it run a pickup
 * command bound to this object.
 */
using UnityEngine;

public class TreeCollectable : MonoBehaviour
{
	public ECollectableType Type;

	public int Amount { get; set; }

	private void Awake()
	{
		Amount = MonoSingleton<App>.Instance.GameDB.TreeCollectableData.foodAmount;
			
		CmdPickupTreeCollectable cmd = new CmdPickupTreeCollectable();
		cmd.Collectable = this;
		GetComponent<CommandClick>().Command = cmd;
	}
}
