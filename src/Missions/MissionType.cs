/// <summary>
/// The kind of objective a mission script plays; the mission tables list allowed kinds by these
/// names. None is the default and means no kind.
/// </summary>
public enum MissionType
{
	None,
	KillEnemies,
	KillEnemy,
	DestroyObjects,
	DefendArea,
	Survival,
	ReachWaypoint,
	Rescue,
	Cart,
	Training
}
