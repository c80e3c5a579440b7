/// <summary>
/// Offered on leaving a weapon craft building whose queue is full while it still has locked slots.
/// </summary>
public class WeaponCraftTip : CraftTipBase
{
	public WeaponCraftTip(string key) : base(key)
	{
	}

	protected override bool CanTrigger(object dataObject)
	{
		CraftBuilding building = dataObject as CraftBuilding;

		return building.lockedProductionSlots > 0 && !building.CanCraftNewItem();
	}
}
