/*
 * Triggers a one-line dialog step on the first wood reward from MissionRewardsManager. The handler
 * is added in Initialise and removed in Finalise or by itself.
 */
using System;
using UnityEngine;

using ExtensionMethods;

namespace Tutorial
{
    public class TutorialMaterialRewardStep : TutorialDynamicStep
    {
        public TutorialMaterialRewardStep(string name, string[] disableHUDs, String startScene, bool enableHUDsOnExit)
            : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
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
            TutorialDialog[] dialogs = { new TutorialDialog("Brunel", StringLocalisation.Localise("STRING_TUTORIAL_BRUNEL_BUILD_ANOTHER_HOUSE1")) };
            AddAction(new TutorialActionDialog(dialogs));
        }

        void OnRewardGranted(MissionReward reward)
        {
            if (reward.type == RewardType.Wood)
            {
                // Only wood rewards match, and rewards of other types keep the handler subscribed.
                // The first wood reward removes it, so the step fires once.
                MissionRewardsManager.OnRewardGranted -= OnRewardGranted;
                TriggerStep();
            }
        }
    }
}
