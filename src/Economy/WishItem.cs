/// <summary>
/// An item the wishing well may give, with its weight and its chance within its category; items
/// sort by chance.
/// </summary>
public class WishItem : System.IComparable<WishItem>
{
	public EquipmentItem item;
	public float weightFactor;
	public float awardChance;

	public WishItem(EquipmentItem item)
	{
		this.item = item;
	}

	public int CompareTo(WishItem other)
	{
		return awardChance.CompareTo(other.awardChance);
	}
}

/// <summary>
/// A quality of item the wishing well draws from, with its chance to be picked and the average
/// value of a drop from it; categories sort by chance.
/// </summary>
public class WishCategory : System.IComparable<WishCategory>
{
	public EEquipmentItemCategory itemCategory;
	public float dropChance;
	public float weightedAverageValue;

	public WishCategory(EEquipmentItemCategory itemCategory)
	{
		this.itemCategory = itemCategory;
	}

	public int CompareTo(WishCategory other)
	{
		return dropChance.CompareTo(other.dropChance);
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
