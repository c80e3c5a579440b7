/*
 * Shows a social building's gift percentage and the count of raiding friends. The count is
 * refreshed whenever the server's game-mode connection changes. Handlers are added in Awake and
 * removed in OnDestroy, so the static event does not keep calling a destroyed object.
 */
using UnityEngine;

public class SocialBuildingInfoContent : InfoBoxBuilding
{
    [SerializeField]
    UpgradableLabel giftPercentageLabel;

    [SerializeField]
    GameObject m_numRaidersGO;

    [SerializeField]
    UILabel m_numRaidersLabel;

    void Awake()
    {
        RaidersServer.OnGameModeConnectionChanged += OnGameModeConnectionChanged;
    }

    void OnDestroy()
    {
        RaidersServer.OnGameModeConnectionChanged -= OnGameModeConnectionChanged;
    }

    /// <summary>
    /// A friend counts as raiding when their QuestProgress is above 0. While disconnected the label
    /// shows "0".
    /// </summary>
    void OnGameModeConnectionChanged(bool connected)
    {
        if (connected)
        {
            var RaidingFriends = SocialManager.Instance.FacebookFriends.FindAll(x => x.QuestProgress > 0);
            m_numRaidersLabel.text = RaidingFriends.Count.ToString();
        }
        else
        {
            m_numRaidersLabel.text = "0";
        }
    }

    protected override void ShowConstructionInfo(BuildingDescription desc)
    {
        m_numRaidersGO.SetActive(true);

        // The fraction becomes a percentage, for example 0.05 shows 5. "%" is appended after Setup
        // because Setup writes the label text.
        giftPercentageLabel.Setup(desc.GiftPercentage*100);
        giftPercentageLabel.baseStatLabel.text += "%";
        var RaidingFriends = SocialManager.Instance.FacebookFriends.FindAll(x => x.QuestProgress > 0);
        m_numRaidersLabel.text = RaidingFriends.Count.ToString();
    }

    /// <summary>
    /// The upgrade view hides the raiders row and requires desc.UpgradesTo. Both labels get "%"
    /// appended after Setup.
    /// </summary>
    protected override void ShowUpgradeInfo(BuildingDescription desc)
    {
        m_numRaidersGO.SetActive(false);

        float giftPercentage = desc.GiftPercentage*100;
        float newgiftPercentage = desc.UpgradesTo.GiftPercentage*100;
        giftPercentageLabel.Setup(giftPercentage, newgiftPercentage-giftPercentage);
        giftPercentageLabel.baseStatLabel.text += "%";
        giftPercentageLabel.UpgradeInfoLabel.text += "%";
    }
    /// <summary>
    /// The info view reuses the construction view, so no live building data is read.
    /// </summary>
    protected override void ShowInfo(Building building)
    {
        ShowConstructionInfo(building.Desc);
    }
}
