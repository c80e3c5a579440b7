/*
 * Step that finishes when a named character exists or, with no name set, when the villager count
 * reaches m_totalVillager. It listens for granted rewards. On Activate it checks at once, so an
 * already-met condition completes the step without waiting for the next reward.
 */
using OBROFEN.Save;
using Assets.Scripts.Model.Rewards;

public class RescueRefugeeStep : ObjectiveStepBase
{
    /// <summary>
    /// -1 means no villager count is configured.
    /// </summary>
    private int m_totalVillager = -1;
    private string m_name = string.Empty;

    #region Init

    public override void Activate()
    {
        MissionRewardsManager.OnRewardGranted += OnRewardGranted;

        if (m_name != string.Empty)
        {
            if (MonoSingleton<App>.Instance.CharacterManager.GetCharacter(m_name) != null)
            {
                // The named character is already present, so the step finishes on activation.
                StepFinished();
            }
        }
        else if (m_totalVillager != -1 && m_name == string.Empty)
        {
            // Builds a refugee reward and passes it to OnRewardGranted, so the villager count is
            // checked through the same path as a real grant.
            MissionReward reward = new MissionReward(0, RewardType.Refugee, DifficultyLevel.Easy, false, 1);
            OnRewardGranted(reward);
        }

    }

    public override void OnDestroy()
    {
        MissionRewardsManager.OnRewardGranted -= OnRewardGranted;
    }

    public override bool StepCompleteConditionMet()
    {
        if (m_name != string.Empty)
        {
            if (MonoSingleton<App>.Instance.CharacterManager.GetCharacter(m_name) != null)
            {
                return true;
            }
        }
        else
        {
            int numVillagers = 0;
            // Counts every character whose IsVillager is true; e.g. a target of 5 with 5 villagers
            // completes.
            foreach (Character character in MonoSingleton<App>.Instance.CharacterManager.Characters.Values)
            {
                if (character.IsVillager())
                {
                    ++numVillagers;
                }
            }

            if (numVillagers >= m_totalVillager)
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region Callbacks

    private void OnRewardGranted(MissionReward reward)
    {
        // Refugee rewards only; with a name set the reward id must match it, otherwise any refugee
        // reward triggers a recheck.
        if (reward.type == RewardType.Refugee && ((m_name != string.Empty && reward.rewardID == m_name) || m_name == string.Empty))
        {
            if (StepCompleteConditionMet())
            {
                StepFinished();
            }
        }
    }

    #endregion

    #region Serialisation

    public override bool SerialiseOut(OBROFENDictionary dict, int index)
    {
        dict.SetValue("name", m_name);
        dict.SetValue("totalVillager", m_totalVillager);

        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index)
    {
        base.SerialiseIn(dict, index);

        m_name = dict.GetValue<string>("name", string.Empty);
        // Default -1 matches the field's initial value.
        m_totalVillager = dict.GetValue<int>("totalVillager", -1);
    }

    #endregion
}
