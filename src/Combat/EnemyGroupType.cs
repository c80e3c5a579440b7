/// <summary>
/// Normal groups are named by the spawner; the animal kinds take a group from the map region's
/// lists.
/// </summary>
public enum EnemyGroupType
{
	Normal,
	AnimalAggressiveEasy,
	AnimalAggressiveMedium,
	AnimalAggressiveHard,
	AnimalPassiveEasy,
	AnimalPassiveHard
}
