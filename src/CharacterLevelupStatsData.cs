/// <summary>
/// Pairs a character with the number of level ups it has just gained.
/// </summary>
public class CharacterLevelupStatsData
{
    public Character character;
    public int levelUps;
}
