/// <summary>
/// The sound events that a sound bank maps to clips.
/// </summary>
public enum ESFXEvent
{
	None,
	Invalid,
	Alerted,
	ArmourLoss,
	Attack,
	AttackAccepted,
	AttackConnects,
	AttackMelee,
	AttackMisses,
	BuildingCraftOperating,
	Charge,
	Cheer,
	DashEnd,
	DashLoop,
	Death,
	Death2D,
	EngagingLoop,
	Feed,
	Flee,
	FollowPathLoop,
	HideInHay,
	Hit,
	MissileExplode,
	MissileFired,
	MissileFuse,
	MissileLanded,
	MoveAccepted,
	OverrideMusic,
	Regrow,
	SceneSleeping,
	SpecialMoveAoE,
	SpecialReady,
	SpecialUsing,
	UIButtonClick,
	UICancelClick,
	UIConfirmClick,
	UIDialogClose,
	UIDialogOpen,
	UIFameAwarded,
	UIItemClicked,
	UIResourceAmberCountStop,
	UIResourceAmberCountUp,
	UIResourceFoodCountStop,
	UIResourceFoodCountUp,
	UIResourceSilverCountStop,
	UIResourceSilverCountUp,
	UIResourceWoodCountStop,
	UIResourceWoodCountUp,
	UIResourceXPCountStop,
	UIResourceXPCountUp
}

/// <summary>
/// The channels sounds play on, which can be muted or played alone.
/// </summary>
public enum ESFXCategory
{
	General,
	TreeGrowthCutScene
}
