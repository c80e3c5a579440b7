/*
 * Points at the special-power button until the first hero uses the power. Each update checks the
 * power of hero index 0 during any battle stage except NONE and CUTSCENE. A ready, inactive power
 * shows an arrow; an active one completes the step. Leaving the start scene after the step has
 * begun cancels it and re-arms it, and a finished mission cancels it. OnExit removes the handlers
 * and destroys the arrow.
 */
using UnityEngine;

namespace Tutorial
{
    public class TutorialSpecialPowerStep : TutorialDynamicStep
    {
        GameObject m_arrow = null;

        public TutorialSpecialPowerStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
            IsLowPriority = true;
            IsWaitingForStart = true;
        }

        protected override void BeginStep()
        {
            base.BeginStep();

            CombatController.OnMissionFinished += OnMissionFinished;
            CombatController.GetInstance().OnStageMissionFinished += OnStageMissionFinished;
        }

        public override void OnExit(OBROFENState nextState)
        {
            CombatController.OnMissionFinished -= OnMissionFinished;

            // The null check allows exit after the combat controller is gone.
            if (CombatController.GetInstance() != null)
            {
                CombatController.GetInstance().OnStageMissionFinished -= OnStageMissionFinished;
            }
            

            base.OnExit(nextState);

            if (m_arrow != null)
            {
                GameObject.Destroy(m_arrow);
                m_arrow = null;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // If the app is still in the start scene, or the step has not begun, the else branch
            // runs instead.
            if (!App.Instance.IsInState(m_startScene) && HasStarted)
            {
                App.Instance.TutorialManager.CancelTutorialStep(this);

                // Setting IsWaitingForStart after the cancel lets the step run again in a later
                // combat.
                IsWaitingForStart = true;                 
            }
            else
            {
                if (CombatController.GetInstance().GetBattleStage() != BattleStage.NONE && CombatController.GetInstance().GetBattleStage() != BattleStage.CUTSCENE)
                {
                    CombatEntity hero = CombatController.GetInstance().GetHero(0);

                    if (hero == null)
                    {
                        return;
                    }

                    SpecialPower power = hero.GetPower(0);
                    if (power != null && power.IsReady)
                    {
                        if (!power.IsActive)
                        {
                            // The arrow is created only once; later updates just toggle it.
                            if (m_arrow == null)
                            {
                                GameObject anchor = GameObject.Find("ButtonSpecial_Anchor");
                                Vector3 pos = anchor.transform.position;

                                m_arrow = GameObject.Instantiate(App.Instance.TutorialManager.m_arrowUIPrefab) as GameObject;
                                // The arrow sits 0.24 units above the button anchor and 0.001
                                // units back along Z.
                                m_arrow.transform.position = pos + Vector3.up * 0.24f - Vector3.forward * 0.001f;
                            }


                            // The arrow follows the HUD's special-button visibility each update.
                            m_arrow.SetActive(PlayerHUD.Instance.SpecialPowerButtonVisible);
                        }
                        else
                        {
                            // The power being both ready and active means it has been used, which
                            // completes the step.
                            App.Instance.TutorialManager.OnTutorialStepComplete(this);
                        }
                    }
                    else
                    {
                        if (m_arrow != null)
                        {
                            m_arrow.SetActive(false);
                        }
                    }
                }
            }
        }

        private void OnStageMissionFinished()
        {
            if (m_arrow != null)
            {
                // The arrow is only hidden here; it is shown again on an update where the power is
                // ready and inactive.
                m_arrow.SetActive(false);
            }
        }

        private void OnMissionFinished(MissionFinishStatus status)
        {
            App.Instance.TutorialManager.CancelTutorialStep(this);
        }
    }
}
