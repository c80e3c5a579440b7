/*
 * Triggers a one-line dialog step the first time TrainingBuilding reports a trained character. The
 * handler is added in Initialise and removed either by itself or in Finalise after base.Finalise.
 */
using System;
using UnityEngine;

using ExtensionMethods;

namespace Tutorial
{
    public class TutorialCharacterTrainedStep : TutorialDynamicStep
    {
        public TutorialCharacterTrainedStep(string name, string[] disableHUDs, String startScene, bool enableHUDsOnExit)
            : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
        }

        public override void Finalise()
        {
            base.Finalise();
            TrainingBuilding.OnCharacterTrained -= OnCharacterTrained;
        }

        public override void Initialise()
        {
            TrainingBuilding.OnCharacterTrained += OnCharacterTrained;
        }

        protected override void CreateActionList()
        {
            TutorialDialog[] dialogs = { new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_READY_FOR_NEXT_QUEST")) };
            AddAction(new TutorialActionDialog(dialogs));
        }

        void OnCharacterTrained(Character c)
        {
            // Any trained character qualifies, and the self-unsubscribe means one trigger even
            // when several characters finish training.
            TrainingBuilding.OnCharacterTrained -= OnCharacterTrained;
            TriggerStep();
        }
    }
}
