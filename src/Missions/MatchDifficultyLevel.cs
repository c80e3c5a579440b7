/// <summary>
/// A mission's difficulty as ScriptableMission.GetMissionDifficulty gives it: one more than its
/// DifficultyLevel.
/// </summary>
public enum MatchDifficultyLevel
{
	Easy = 1,
	Medium = 2,
	Hard = 3
}
