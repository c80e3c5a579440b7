using UnityEngine;


public class StoneStore : Building
{
	public StoneStore(BuildingDescription desc, string strName) : base(desc, strName)
	{}

	public override void ShowInterior(ShowInteriorReason reason)
	{
		base.ShowInterior(reason);
		
		if (Interior != null)
		{
			Interior.SendMessage("OnShow");	// Activate interior to see the next badge that's available, custom per building
		}
	}
	/// <summary>
	/// Finishing construction raises the player's stone limit.
	/// </summary>
	protected override void OnConstructionCollected()
	{
		App.Instance.LRPlayer.Currencies.UpdateMaxStoneQuantity();
	}
}
