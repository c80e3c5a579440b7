/// <summary>
/// Pairs a craft building with the item it is to craft.
/// </summary>
public class TradingPostCraftData
{
	public CraftBuilding craftBuilding;
	public GameItem		 itemToCraft;
}
