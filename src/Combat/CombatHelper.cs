/// <summary>
/// Combat sums shared by mission scripts.
/// </summary>
public static class CombatHelper
{
	/// <summary>
	/// A unit's speed from its Movement stat: running (or fleeing) units go at the rules' running
	/// pace. The side the unit is on does not change it.
	/// </summary>
	public static float CalculateMovementSpeed(bool running, float movementStat, CombatAlliance alliance)
	{
		return running ? movementStat * MonoSingleton<App>.Instance.GameDB.Combat.Rules.RunningSpeedModifier : movementStat;
	}
}
