/*
 * Shows one leaderboard row with rank, name and streak, filled either from plain values or from a
 * friend whose picture is requested and set when its callback runs.
 */
using UnityEngine;

public class LeaderboardGridItem : GridItem {
    [SerializeField]
    private UILabel m_rankLabel;
    [SerializeField]
    private UILabel m_nameLabel;
    [SerializeField]
    private UILabel m_streakLabel;
    [SerializeField]
    private UITexture m_portrait;

    public void Setup(int rank, string name, int streak) {
        m_rankLabel.text = rank.ToString();
        m_nameLabel.text = name;
        m_streakLabel.text = streak.ToString();
        // Clears any earlier portrait; plain entries get none.
        m_portrait.mainTexture = null;
    }

    public void Setup(int rank, FacebookFriend friend) {
        m_rankLabel.text = rank.ToString();
        m_nameLabel.text = friend.Name;
        m_streakLabel.text = friend.Streak.ToString();
        // The portrait stays empty until OnFriendPictureDownloaded assigns the friend's picture.
        m_portrait.mainTexture = null;
        friend.GetPicture(OnFriendPictureDownloaded);
    }

    private void OnFriendPictureDownloaded(FacebookFriend friend) {
        m_portrait.mainTexture = friend.Picture;
    }
}
