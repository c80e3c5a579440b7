/*
 * Triggers a two-line dialog step when a blueprint with one specific reward ID is granted. The
 * constructor sets m_forceTrigger to true, and the reward event is watched between Initialise and
 * Finalise.
 */
using System;
using UnityEngine;

using ExtensionMethods;

namespace Tutorial
{
    public class TutorialSocialBuildingRewardStep : TutorialDynamicStep
    {
        public TutorialSocialBuildingRewardStep(string name, string[] disableHUDs, String startScene, bool enableHUDsOnExit)
            : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
            m_forceTrigger = true;
        }

        public override void Initialise()
        {
            MissionRewardsManager.OnRewardGranted += OnRewardGranted;
        }

        public override void Finalise()
        {
            MissionRewardsManager.OnRewardGranted -= OnRewardGranted;
        }

        protected override void CreateActionList()
        {
            TutorialDialog[] dialogs = { new TutorialDialog("Brunel", StringLocalisation.Localise("STRING_TUTORIAL_BRUNEL_BUILD_SOCIAL_01")), 
                                         new TutorialDialog("Brunel", StringLocalisation.Localise("STRING_TUTORIAL_BRUNEL_BUILD_SOCIAL_02"))};
            AddAction(new TutorialActionDialog(dialogs));
        }

        void OnRewardGranted(MissionReward reward)
        {
            // Both the type and the rewardID must match. The match removes the handler so the step
            // triggers once, while other rewards leave it subscribed.
            if (reward.type == RewardType.Blueprint && reward.rewardID == "Tavern1BP")
            {
                MissionRewardsManager.OnRewardGranted -= OnRewardGranted;
                TriggerStep();
            }
        }
    }
}
