/*
 * Step that finishes either when enough rewards of one type have been collected across map
 * sections or, when a quest mission is configured, once the current quest mission has passed it.
 * Completion is reported from reward-granted and trader-item events, and is rechecked on demand
 * through StepCompleteConditionMet.
 */
using Assets.Scripts.Model.Rewards;
using OBROFEN.Save;

public class RewardStep : ObjectiveStepBase
{
    private RewardType m_type = RewardType.None;
    private string m_rewardID = string.Empty;
    /// <summary>
    /// Values below 1 mean no quest mission; above 0 the step follows quest progress instead of
    /// reward counts.
    /// </summary>
    private int m_questMission = -1;

    /// <summary>
    /// A target below 1 makes HasEnoughRewards true at once.
    /// </summary>
    private int m_targetRewards = 1;

    #region Init

    public override void Activate()
    {
        MissionRewardsManager.OnRewardGranted += OnRewardGranted;
        TraderManager.OnPendingItemAwarded += OnPendingItemAwarded;
    }

    public override void OnDestroy()
    {
        MissionRewardsManager.OnRewardGranted -= OnRewardGranted;
        TraderManager.OnPendingItemAwarded -= OnPendingItemAwarded;
    }

    public override bool StepCompleteConditionMet()
    {
        // The quest case is met once the current quest mission id is at least one past
        // m_questMission, e.g. m_questMission 4 is met when mission 5 or later is current.
        if ((m_questMission < 1 && HasEnoughRewards())
                || (m_questMission > 0 && m_questMission + 1 <= MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID))
        {
            return true;
        }

        return false;
    }

    #endregion

    #region Callbacks

    private void OnRewardGranted(MissionReward reward)
    {
        // On a quest reward the current mission id must be exactly one past the target, whereas
        // StepCompleteConditionMet accepts any later id.
        if (reward.level == DifficultyLevel.Quest && m_questMission > 0 && m_questMission + 1 == MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID)
        {
            StepFinished();
        }
        else if (reward.level != DifficultyLevel.Quest && reward.type == m_type)
        {
            // An empty m_rewardID accepts any reward id of the matching type.
            if (m_rewardID == string.Empty || m_rewardID == reward.rewardID)
            {
                if (HasEnoughRewards())
                {
                    StepFinished();
                }
            }
        }
    }

    void OnPendingItemAwarded( TraderItemType traderItem )
    {
        // Only acorns from the trader count, and only for an acorn-type step.
        if ( traderItem == TraderItemType.Acorn && m_type == RewardType.Acorn )
        {
            if ( HasEnoughRewards() )
            {
                StepFinished();
            }
        }
    }
    
    private bool HasEnoughRewards()
    {
        if (m_targetRewards < 1)
        {
            return true;
        }

        int rewardCount = 0;
        int sections = MonoSingleton<App>.Instance.GameDB.GetMapSections().Count;
        // Sections are fetched by the numbers 1 through the section count, not by list position.
        for (int i = 1; i <= sections; ++i)
        {
            MapSectionData mapData = MonoSingleton<App>.Instance.GameDB.GetMapSection(i);
            MapSectionRewards rewards = MonoSingleton<App>.Instance.MissionRewardsManager.GetMapSectionRewards(mapData.SectionID);
            // Sums the collected amount for difficulty values 0, 1 and 2, returning as soon as the
            // running total reaches the target.
            for (int j = 0; j < 3; ++j)
            {
                rewardCount += rewards.GetCollectedAmount(m_type, (DifficultyLevel)j);
                if (rewardCount >= m_targetRewards)
                {
                    return true;
                }
            }
        }

        return false;
    }

    #endregion

    #region Serialisation

    public override bool SerialiseOut(OBROFENDictionary dict, int index)
    {
        dict.SetValue("questID", m_questMission);
        dict.SetValue("rewardType", (int)m_type);
        dict.SetValue("rewardID", m_rewardID);
        dict.SetValue("targetRewards", m_targetRewards);

        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index)
    {
        base.SerialiseIn(dict, index);

        // A missing quest id defaults to 0, which, like any value below 1, turns off the quest
        // case.
        m_questMission = dict.GetValue<int>("questID", 0);
        m_type = (RewardType)dict.GetValue<int>("rewardType", 13);
        m_rewardID = dict.GetValue<string>("rewardID", string.Empty);
        m_targetRewards = dict.GetValue<int>("targetRewards", 1);
    }

    #endregion
}
