/// <summary>
/// How a fight ended, as reported by CombatController.OnMissionFinished.
/// </summary>
public enum MissionFinishStatus
{
	Success,
	Failed,
	Dead,
	Retreat
}
