/*
 * Triggers a one-line dialog step when a hero character moves into a house, and re-enables manual
 * camera control on exit. The static move-in event is watched between Initialise and Finalise.
 */
using System;
using UnityEngine;

namespace Tutorial
{
    public class TutorialNewClassStep : TutorialDynamicStep
    {
        public TutorialNewClassStep(string name, string[] disableHUDs, String startScene, bool enableHUDsOnExit)
            : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
        }

        public override void Initialise()
        {
            Character.OnCharacterMovedInToHouse += OnCharacterMovedInToHouse;
        }

        public override void Finalise()
        {
            Character.OnCharacterMovedInToHouse -= OnCharacterMovedInToHouse;
        }

        public override void OnExit(OBROFENState nextState)
        {
            Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(true);
        }

        protected override void CreateActionList()
        {
            TutorialDialog[] dialogs = { new TutorialDialog("Lucius", StringLocalisation.Localise("STRING_TUTORIAL_TRAIN_SWORDSMEN1")) };
            AddAction(new TutorialActionDialog(dialogs, true, true));
        }

        void OnCharacterMovedInToHouse(Character c)
        {
            // Move-ins by non-heroes are ignored and keep the subscription. The first hero removes
            // it, so the step triggers once.
            if (c.IsHero())
            {
                Character.OnCharacterMovedInToHouse -= OnCharacterMovedInToHouse;
                TriggerStep();
            }
        }
    }
}
