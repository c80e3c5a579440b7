/// <summary>
/// The counters a battle keeps for its result panel and rewards.
/// </summary>
public enum CombatStatType
{
	KILLS,
	ANIMALKILLS,
	DAMAGE_TAKEN,
	HEALING,
	NUMKNOCKOUTS,
	XPGAINED,
	XPBONUS,
	FAMEBONUS,
	GOLDEARNED,
	SILVEREARNED,
	FOOD_FOUND,
	WOOD_FOUND,
	WEAPONS_FOUND
}
