/// <summary>
/// An item the wishing well may give, with its weight and its chance within its category.
/// </summary>
public class WishItem
{
	public EquipmentItem item;
	public float weightFactor;
	public float awardChance;

	public WishItem(EquipmentItem item)
	{
		this.item = item;
	}
}

/// <summary>
/// A quality of item the wishing well draws from, with its chance to be picked and the average
/// value of a drop from it.
/// </summary>
public class WishCategory
{
	public EEquipmentItemCategory itemCategory;
	public float dropChance;
	public float weightedAverageValue;

	public WishCategory(EEquipmentItemCategory itemCategory)
	{
		this.itemCategory = itemCategory;
	}
}

/// <summary>
/// A hint shown on the loading screen.
/// </summary>
[System.Serializable]
public class LoadingTipData
{
	public int tipID;
}
