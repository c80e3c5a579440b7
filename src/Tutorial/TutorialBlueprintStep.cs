/*
 * Waits for the first blueprint reward from MissionRewardsManager, then triggers a step whose only
 * action is a three-line dialog. Initialise subscribes to the static reward event and Finalise
 * unsubscribes; the handler also unsubscribes itself when it finds a match.
 */
using System;
using UnityEngine;

using ExtensionMethods;

namespace Tutorial
{
    public class TutorialBlueprintStep : TutorialDynamicStep
    {
        public TutorialBlueprintStep(string name, string[] disableHUDs, String startScene, bool enableHUDsOnExit)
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
            TutorialDialog[] dialogs = { 
                                         new TutorialDialog("Brunel", StringLocalisation.Localise("STRING_TUTORIAL_BLUEPRINT_FOUND_BRUNEL1")), 
                                         new TutorialDialog("Brunel", StringLocalisation.Localise("STRING_TUTORIAL_BLUEPRINT_FOUND_BRUNEL2")),
                                         new TutorialDialog("Brunel", StringLocalisation.Localise("STRING_TUTORIAL_BLUEPRINT_FOUND_BRUNEL3"))
                                       };
            AddAction(new TutorialActionDialog(dialogs, true));
        }

        void OnRewardGranted(MissionReward reward)
        {
            if (reward.type == RewardType.Blueprint)
            {
                // The handler is removed before TriggerStep, so only the first blueprint reward
                // fires the step. Rewards of any other type leave the subscription in place.
                MissionRewardsManager.OnRewardGranted -= OnRewardGranted;

                TriggerStep();
            }
        }
    }
}
