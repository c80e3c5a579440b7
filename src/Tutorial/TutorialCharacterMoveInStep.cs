/*
 * Triggers a one-line dialog step the first time any character moves into a house, listening on
 * the static Character event between Initialise and Finalise, and turns manual camera control back
 * on when the step exits.
 */
using System;
using UnityEngine;

namespace Tutorial
{
    public class TutorialCharacterMoveInStep : TutorialDynamicStep
    {
        public TutorialCharacterMoveInStep(string name, string[] disableHUDs, String startScene, bool enableHUDsOnExit)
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
            base.OnExit(nextState);
            // This runs after base.OnExit, so manual control ends up enabled whatever the base
            // exit does. Camera.main must carry a TreeCamera, since GetComponent returns null
            // otherwise.
            Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(true);
        }


        protected override void CreateActionList()
        {
            TutorialDialog[] dialogs = { 
                new TutorialDialog("Robin", StringLocalisation.Localise("STRING_TUTORIAL_ROBIN_NOW_TRAIN_THEM"))
                };
            AddAction(new TutorialActionDialog(dialogs));
        }

        void OnCharacterMovedInToHouse(Character c)
        {
            // Any character qualifies here. Removing the handler first stops later move-ins from
            // triggering the step again.
            Character.OnCharacterMovedInToHouse -= OnCharacterMovedInToHouse;
            TriggerStep();
        }
    }
}
