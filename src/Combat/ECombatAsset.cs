/// <summary>
/// Props that mission scripts place on the battlefield; CombatLoader.GetPrefab hands out their
/// prefabs.
/// </summary>
public enum ECombatAsset
{
	Campfire,
	TraderCart,
	Meat,
	SwampSwordInStone
}
