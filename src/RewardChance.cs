using System;

[Serializable]
public class RewardChance
{
    public int SectionID;
    public DifficultyLevel Difficulty;
    public float Gold = 0.0f;
    public float Silver = 0.0f;
    public float Food = 0.0f;
    public float Blueprint = 0.0f;
    public float Wood = 0.0f;
    public float Weapons = 0.0f;
    public float Refugee = 0.0f;
    public float Acorn = 0.0f;
    public float Stone = 0.0f;
    public float SpecialPower = 0.0f;

    public RewardChance() { }

    /// <summary>
    /// Maps a reward type to its configured field. Amber reads the Gold field, and types with no
    /// case (for example None) yield 0.
    /// </summary>
    private float GetChance(RewardType reward)
    {
        float retreivedChance = 0f;

        switch (reward)
        {
            case RewardType.Acorn:
                {
                    retreivedChance = Acorn;
                    break;
                }
            case RewardType.Blueprint:
                {
                    retreivedChance = Blueprint;
                    break;
                }
            case RewardType.SpecialPower:
                {
                    retreivedChance = SpecialPower;
                    break;
                }
            case RewardType.Food:
                {
                    retreivedChance = Food;
                    break;
                }
            case RewardType.Amber:
                {
                    retreivedChance = Gold;
                    break;
                }
            case RewardType.Refugee:
                {
                    retreivedChance = Refugee;
                    break;
                }
            case RewardType.Silver:
                {
                    retreivedChance = Silver;
                    break;
                }
            case RewardType.Wood:
                {
                    retreivedChance = Wood;
                    break;
                }
            case RewardType.Weapon:
                {
                    retreivedChance = Weapons;
                    break;
                }
            case RewardType.Stone:
                {
                    retreivedChance = Stone;
                    break;
                }
        }

        return retreivedChance;
    }

    /// <summary>
    /// Query whether the reward is blocked by the incoming blocking effects. Negative provided probabilities are the blocked rewards
    /// </summary>
    /// <returns>TRUE if the reward is blocked or FALSE if the reward is accessible in a normal manner.</returns>
    public bool isBlocker(RewardType reward)
    {
        // A negative value in the row marks the reward as blocked. Its size still carries the
        // chance, which GetChanceFor returns as a positive value.
        return (GetChance(reward) < 0.0f) ? true : false;
    }

    /// <summary>
    /// This method will properly and safely extract the chance from current reward.
    /// </summary>
    /// <returns>The chance for specified reward.</returns>
    public float GetChanceFor(RewardType reward)
    {
        // Strips the sign used as the block marker, so a row value of -0.3 gives a chance of 0.3
        // here and also makes isBlocker true.
        return Math.Abs(GetChance(reward));
    }  
}
