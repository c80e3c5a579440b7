/// <summary>
/// What a mission objective marker points at.
/// </summary>
public enum ObjectiveType
{
	None,
	kill,
	DestroyObject,
	UseObject,
	Waypoint,
	Beast,
	Blueprint,
	Cart,
	Cell,
	Crate,
	DarkKnight,
	DarkKnightBronze,
	HidingSpot,
	Shinkin,
	Tent,
	Tower,
}

/// <summary>
/// Main objectives lead the story; sub objectives run beside them.
/// </summary>
public enum ObjectiveCategory
{
	Main,
	Sub,
}

/// <summary>
/// A step is Incomplete until its goal is met, then Completed once its reward is collected.
/// </summary>
public enum ObjectiveStepState
{
	Incomplete,
	GoalMet,
	Completed,
}

/// <summary>
/// What a villager does at a spot in the tree; None is no action.
/// </summary>
public enum ActionType
{
	None,
	Idle,
	Hammer,
	Saw,
	Drink,
	Sleep,
	Coma,
	Operate,
	Sit,
	Eat,
	Salute,
	GiveAcorn,
	Dance,
	BadDance,
}

/// <summary>
/// The achievement tabs, in panel order.
/// </summary>
public enum AchievementCategory
{
	Combat,
	Map,
	Social,
}

public enum PackageCategory
{
	None,
}

public enum PromotionType
{
	None,
}
