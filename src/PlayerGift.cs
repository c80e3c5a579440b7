/*
 * Records when the gift from one player was last collected, by the user's local time, and whether
 * another is available. A gift is available if none was ever collected. It is also available if
 * the collection time is earlier than now and falls on a different day of the month. The
 * collection time is saved as ticks.
 */
using System;

public class PlayerGift : ISavable
{
    private string m_playerId = string.Empty;

    /// <summary>
    /// MaxValue marks "never collected".
    /// </summary>
    private DateTime m_lastGiftCollected = DateTime.MaxValue;

    public PlayerGift() { }

    public PlayerGift(string playerId) : this()
    {
        m_playerId = playerId;
    }

    public string Id { get { return m_playerId; } }

    public bool GiftAvailable
    {
        get
        {
            DateTime now = App.Instance.GameTimer.GetUserLocalTime();
            // For example, a gift collected at 23:50 on the 4th becomes available at midnight on
            // the 5th.
            return ((m_lastGiftCollected.Ticks < now.Ticks && m_lastGiftCollected.Day != now.Day) ||
                m_lastGiftCollected == DateTime.MaxValue);
        }
    }

    public TimeSpan TimeUntilNextGift()
    {
        if(!GiftAvailable)
        {
            DateTime now = App.Instance.GameTimer.GetUserLocalTime();
            // Counts 24 hours from the collection time. A gift collected at 20:00 and checked at
            // 22:00 gives 22 hours.
            TimeSpan remainingTime = new TimeSpan(24, 0, 0) - (now - m_lastGiftCollected);
            return remainingTime;
        }

        return new TimeSpan(0, 0, 0);
    }

    public void ConsumeGift()
    {
        m_lastGiftCollected = App.Instance.GameTimer.GetUserLocalTime();
    }

    public string Key
    {
        get { return "PlayerGift"; }
    }

    public void WriteSaveData(string key, int index)//Save game
    {
        OBROFENSaveData.Dico.Push(key, index);

        OBROFENSaveData.Dico.SetValue("PlayerId", m_playerId);
        OBROFENSaveData.Dico.SetValue("DateCollected", m_lastGiftCollected.Ticks);

        OBROFENSaveData.Dico.Pop();
    }

    public void ReadSaveData(string key, int index) // Load game
    {
        OBROFENSaveData.Dico.Push(key, index);

        m_playerId = OBROFENSaveData.Dico.GetValue<string>("PlayerId", string.Empty);
        // A missing value loads as MaxValue, meaning never collected.
        m_lastGiftCollected = new DateTime(OBROFENSaveData.Dico.GetValue<long>("DateCollected", DateTime.MaxValue.Ticks));

        OBROFENSaveData.Dico.Pop();
    }
}
