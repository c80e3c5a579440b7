/*
 * Shows a one-time special-power dialog for the hero "Emelia". OnSceneEnter triggers the step in
 * the start scene when that hero is in combat. BeginStep then waits for the next mission page to
 * start, and closing the dialog completes the step. The page-start subscription is removed when it
 * fires or on exit, whichever comes first.
 */
using UnityEngine;

namespace Tutorial
{
    public class TutorialGuardianFirstDynamicMissionStep : TutorialDynamicStep
    {
        public TutorialGuardianFirstDynamicMissionStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
            IsLowPriority = true;
            IsWaitingForStart = true;
        }

        public override void OnSceneEnter(string sceneName)
        {
            if (sceneName == m_startScene)
            {
                CombatEntity hero = CombatController.GetInstance().GetHero("Emelia");
                if (hero != null)
                {
                    TriggerStep();
                }
            }
        }

        private void OnMissionStarted()
        {
            // The handler unsubscribes before showing the dialog, so the dialog appears at most
            // once per BeginStep.
            if (HasStarted)
            {
                CombatController.OnPageMissionStarted -= OnMissionStarted;

                MenuManager.Instance.ShowDialogBox(StringLocalisation.Localise("STRING_GUARDIAN_SPECIALPOWER_TUTORIAL"), "Emelia", OnDialog1Closed, false, true, false);
            }
        }

        private void OnDialog1Closed()
        {
            App.Instance.TutorialManager.OnTutorialStepComplete(this);
        }

        public override void OnExit(OBROFENState nextState)
        {
            base.OnExit(nextState);

            CombatController.OnPageMissionStarted -= OnMissionStarted;
        }

        protected override void BeginStep()
        {
            base.BeginStep();

            CombatController.OnPageMissionStarted += OnMissionStarted;
        }
    }
}
