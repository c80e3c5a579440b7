/// <summary>
/// The stages of a battle that CombatController walks through, page by page.
/// </summary>
public enum BattleStage
{
	NONE,
	INACTIVE,
	CUTSCENE,
	INITSTAGE,
	INTROINTRO,
	STAGEINTRO,
	SHOWOBJECTIVES,
	BATTLESTART,
	ATTACKING,
	STAGEVICTORY,
	VICTORY,
	DEFEAT,
	PLAYERDEAD,
	RETREAT,
	RESULTPANEL,
	BACKTOTREE
}
