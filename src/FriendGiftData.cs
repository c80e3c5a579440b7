/// <summary>
/// Pending gift: reward type, amount and the giving player's id.
/// </summary>
public class FriendGiftData
{
    public RewardType reward;
    public int amount;
    public string playerId;
}
