/// <summary>
/// The kinds of collect icons shown over buildings and characters, and of "+N" pops.
/// </summary>
public enum CollectFxType
{
	None,
	BuildersYardIdle,
	CharacterDynamicMissionBubble,
	CharacterFeed,
	CharacterGift,
	CharacterLevelUp,
	FamePoints,
	FoodCraft,
	HouseIdle,
	Loot,
	Rent,
	Research,
	StoneCraft,
	TavernToken,
	TraderOnSaleActive,
	TraderRestock,
	TradingPost,
	WishingWellPromoShiney,
	WishingWellShiney,
	WoodCraft
}
