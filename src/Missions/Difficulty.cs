/// <summary>
/// A mission's difficulty as ScriptableMission.GetMissionDifficulty gives it: one more than its
/// DifficultyLevel.
/// </summary>
public enum Difficulty
{
	Easy = 1,
	Medium = 2,
	Hard = 3
}
