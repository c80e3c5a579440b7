/// <summary>
/// The enemies' strength for each value of ScriptableMission.GetMissionDifficulty: an easy
/// mission meets medium enemies, a hard one elite enemies.
/// </summary>
public enum EnemyDifficulty
{
	Medium = 1,
	Hard = 2,
	Elite = 3
}
