/*
 * Holds trading post settings: the quest after which it unlocks, and one silver reward modifier
 * per difficulty, which GetRewardSilverAmountModifier selects by DifficultyLevel.
 */
using System;

[Serializable]
public class TradingPostData
{
    public float ERewardSilverAmountModifier;
    public float MRewardSilverAmountModifier;
    public float HRewardSilverAmountModifier;
    public int UnlockAfterQuest;

    public float GetRewardSilverAmountModifier(DifficultyLevel level)
    {
        switch (level)
        {
            case DifficultyLevel.Easy:
                return ERewardSilverAmountModifier;
            case DifficultyLevel.Medium:
                return MRewardSilverAmountModifier;
            case DifficultyLevel.Hard:
                return HRewardSilverAmountModifier;
            // Any level other than Easy, Medium or Hard yields 0, so multiplying by the result
            // gives 0.
            default:
                return 0;
        }
    }
}
