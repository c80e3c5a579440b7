/// <summary>
/// Turns selection into a toggle: selecting an item that is already selected unselects it.
/// </summary>
public class UnselectableGridItem : GridItem
{
	public override void SelectItem()
	{
		if(mIsSelected)
		{
			Unselect();
		}
		else
		{
			base.SelectItem();
		}
	}
}
