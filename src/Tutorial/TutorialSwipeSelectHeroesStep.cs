/*
 * Teaches swipe selection of several heroes at once. The step triggers in the start scene when the
 * army has more than one active squad and the "SelectHeroButton" step is consumed or absent.
 * During BATTLESTART it shows one dialog once the screen is clear. Closing the dialog puts a swipe
 * hand on hero button 1 and starts a 30 second timeout. A multi-hero selection after the dialog,
 * or the timeout, completes the step; a retreat or a finished mission or stage cancels it, and
 * both paths unregister the handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tutorial
{
    public class TutorialSwipeSelectHeroesStep : TutorialDynamicStep
    {
        /// <summary>
        /// Swipe hand created by ShowSwipeMarker and destroyed in OnExit.
        /// </summary>
        private GameObject m_handGO = null;
        DateTime m_tutorialTimeout;

        /// <summary>
        /// Set when the dialog opens. Multi-hero selections before that are ignored, and it
        /// prevents a second dialog.
        /// </summary>
        bool m_dialogueShown = false;
        bool m_startTimeoutCountdown = false;

        public TutorialSwipeSelectHeroesStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
            IsLowPriority = true;
            IsWaitingForStart = true;
        }

        public override void OnSceneEnter(string sceneName)
        {
            if (sceneName == m_startScene)
            {
                // A missing "SelectHeroButton" step is treated as consumed, so only the squad
                // count gates the trigger.
                TutorialDynamicStep step = App.Instance.TutorialManager.GetDynamicTutorialStep("SelectHeroButton");

                bool consumed = true;
                if (step != null)
                {
                    consumed = step.Consumed;
                }

                if(App.Instance.ArmyManager.Army.GetNumActiveSquads() > 1 && consumed)
                {
                    TriggerStep();
                }
            }
        }

        protected override void BeginStep()
        {
            base.BeginStep();
            CombatController.OnMissionFinished += OnMissionFinished;
            CombatController.GetInstance().OnStageMissionFinished += OnStageMissionFinished;
            PlayerHUD.OnMultipleHeroesClicked += OnSelectMultipleHeroes;
            PlayerHUD.OnRetreat += OnRetreat;
        }

        public override void OnExit(OBROFENState nextState)
        {
            base.OnExit(nextState);

            if(m_handGO != null)
            {
                GameObject.Destroy(m_handGO);
            }
            m_handGO = null;
        }

        private void OnRetreat()
        {
            App.Instance.TutorialManager.CancelTutorialStep(this);
        }

        void ShowSwipeMarker()
        {
            // The 30 second countdown starts when the marker is created, that is, after the dialog
            // closes.
            m_tutorialTimeout = App.Instance.GameTimer.GetTime();

            m_startTimeoutCountdown = true;

            m_handGO = GameObject.Instantiate(App.Instance.TutorialManager.m_swipeHandUIPrefab) as GameObject;

            GameObject heroButton = PlayerHUD.Instance.GetHeroButton(1);

            if(heroButton == null)
            {
                return;
            }
            
            // The hand is parented to the button at unit scale and moved one unit back along local
            // Z.
            m_handGO.transform.parent = heroButton.transform;
            m_handGO.transform.localScale = Vector3.one;
            m_handGO.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);

            UILabel label = m_handGO.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.text = StringLocalisation.Localise("STRING_SWIPE_TO_SELECT");
            }
        }

        void OnDialogClosed()
        {
            // Guards against a second hand if the dialog callback runs again.
            if (m_handGO == null)
            {
                ShowSwipeMarker();
            }
        }

       

        public override void OnUpdate()
        {
            base.OnUpdate();

            
            CombatController combat = CombatController.GetInstance();

            BattleStage battleStage = BattleStage.NONE;

            if (combat != null)
            {
                battleStage = combat.GetBattleStage();

                if (battleStage != BattleStage.BATTLESTART)
                {
                    return;
                }
            }

            // Reached only without a CombatController, since any other stage has already returned.
            if (battleStage == BattleStage.NONE)
            {
                return;
            }
                    
            if (m_startTimeoutCountdown)
            {
                float timeSinceStart = App.Instance.GameTimer.GetSecondsSince(m_tutorialTimeout);
                // For example, a marker shown at 50 s completes the step on the first BATTLESTART
                // update after 80 s.
                if(timeSinceStart > 30.0f)
                {
                    CompleteStep();
                }
            }

            if (m_dialogueShown == false)
            {
                bool popupClear = true;

                if (MenuManager.Instance != null)
                {
                    popupClear = !MenuManager.Instance.HasMenuActive;
                }

                // The dialog is held back while a menu or confirm popup is open.
                if (popupClear && ConfirmPopup.ActivePopup == null)
                {
                    m_dialogueShown = true;

                    MenuManager.Instance.ShowDialogBox(StringLocalisation.Localise("STRING_TUTORIAL_SELECT_ALL"), "Robin", OnDialogClosed, false, true, false);
                }
                
            }
        }

        private void OnSelectMultipleHeroes(List<CombatEntity> selected)
        {
            if (m_dialogueShown)
            {
                CompleteStep();
            }
        }

        private void UnregisterCallbacks()
        {
            CombatController.OnMissionFinished -= OnMissionFinished;
            if (CombatController.GetInstance() != null)
            {
                CombatController.GetInstance().OnStageMissionFinished -= OnStageMissionFinished;
            }
            PlayerHUD.OnMultipleHeroesClicked -= OnSelectMultipleHeroes;
            PlayerHUD.OnRetreat -= OnRetreat;
        }

        public override void Cancel()
        {
            base.Cancel();

            // Cancel closes the dialog, drops the handlers and clears both flags, so a retrigger
            // starts over with BeginStep resubscribing.
            MenuManager.Instance.CloseDialogBox();

            UnregisterCallbacks();

            m_dialogueShown = false;
            m_startTimeoutCountdown = false;
        }

        void CompleteStep()
        {
            // Handlers are removed before notifying the manager, so no further event can reach
            // this step.
            UnregisterCallbacks();

            App.Instance.TutorialManager.OnTutorialStepComplete(this);
        }

        private void OnStageMissionFinished()
        {
            // Any stage finishing cancels the step, unlike the special-power steps, which check
            // the page index or only hide their arrow.
            App.Instance.TutorialManager.CancelTutorialStep(this);
        }

        private void OnMissionFinished(MissionFinishStatus status)
        {
            App.Instance.TutorialManager.CancelTutorialStep(this);
        }
    }
}
