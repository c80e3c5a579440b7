/// <summary>
/// The kinds of CombatEvent; Params carries arguments to a state rather than news.
/// </summary>
public enum CombatEventType
{
	Params,
	EnemySpotted,
	EnemyAcquired,
	EnemyLost,
	TargetLost,
	EnterAggressiveRange,
	ReceivedDamage,
	ComradeHurt,
	BombSpotted,
	MissileClose,
	StatusEffectReceived,
	Repulse,
	MovementOrderReceived,
	AttackOrderReceived,
	HideOrderReceived,
	UseOrderReceived,
	FleeOrderReceived
}
