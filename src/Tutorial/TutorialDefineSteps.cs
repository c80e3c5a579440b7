/*
 * Defines two dynamic tutorial steps. TutorialBigTrunkFailed watches mission results and, after a
 * failed quest mission at map location "4", arms a three-line dialog. TutorialRetreat runs in the
 * quest mission at map location "3". After ten seconds without a retreat, it shows an arrow at the
 * "FlagTree" object and a dialog with combat input disabled. The step then completes or cancels
 * depending on whether the player retreats, and its event subscriptions are removed in CleanUp on
 * exit.
 */
using UnityEngine;
using System;

namespace Tutorial
{
    #region Dynamic

    public class TutorialBigTrunkFailed : TutorialDynamicStep
    {
        public TutorialBigTrunkFailed(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
        }

        public override void Initialise()
        {
            // The subscription lasts from Initialise until the first qualifying failure or
            // Finalise. Removing it twice is harmless, because C# event removal of an absent
            // handler does nothing.
            CombatController.OnMissionFinished += OnMissionFinished;
        }

        public override void Finalise()
        {
            CombatController.OnMissionFinished -= OnMissionFinished;
        }

        protected override void CreateActionList()
        {
            // The dialog lines play in array order, and each is localised at the moment the list
            // is built.
            AddAction(new TutorialActionDialog(new TutorialDialog[]
                                                { new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_FAILED_BIG_TRUNK1")),
                                                  new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_FAILED_BIG_TRUNK3")),
                                                  new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_FAILED_BIG_TRUNK4"))}));
         }

        private void OnMissionFinished(MissionFinishStatus status)
        {
            Mission mission = CombatController.GetInstance().CurrentMission.GetMission();

            // A successful mission, a non-quest mission or any other map location leaves the step
            // waiting, and the next mission end is checked again.
            if (status != MissionFinishStatus.Success && mission.IsQuestMission && mission.MapLocationID == "4")
            {
                CombatController.OnMissionFinished -= OnMissionFinished;

                // The handler unsubscribes itself first, so only the first qualifying failure arms
                // the step.
                IsWaitingForStart = true;
            }
        }
    }
    #endregion

    #region War Tutorial

    public class TutorialRetreat : TutorialDynamicStep
    {
        /// <summary>
        /// Arrow created by SpawnArrow when the dialog appears; CleanUp destroys it on exit.
        /// </summary>
        private GameObject m_arrow = null;

        /// <summary>
        /// Reference time for the ten-second delay before the dialog. It is set on scene entry and
        /// backdated when a retreat is cancelled.
        /// </summary>
        private DateTime m_missionStartTime;
        private bool m_dialogueShown = false;
        /// <summary>
        /// True between a retreat click and either the retreat itself or its cancellation. While it
        /// is set, the dialog is held back, and closing the dialog or ending the mission does not
        /// complete the step.
        /// </summary>
        private bool m_retreating = false;
        

        public TutorialRetreat(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
        }

        public override void Initialise()
        {
           
            IsWaitingForStart = false;
            IsLowPriority = true;
        }

        public override void OnSceneEnter(string sceneName)
        {
            if (sceneName == m_startScene)
            {
                Mission mission = CombatController.GetInstance().CurrentMission.GetMission();

                // Subscriptions are made only for the matching mission, and CleanUp removes all
                // five of them on exit.
                if (mission.IsQuestMission && mission.MapLocationID == "3")
                {
                    m_missionStartTime = App.Instance.GameTimer.GetTime();

                    CombatController.OnMissionFinished += OnMissionFinished;
                    CombatController.GetInstance().OnStageMissionFinished += StepComplete;
                    PlayerHUD.OnRetreatClicked += OnRetreatClicked;
                    PlayerHUD.OnRetreat += OnRetreat;
                    PlayerHUD.OnRetreatCancelled += OnRetreatCancelled;

                    m_retreating = false;

                    TriggerStep();
                }
            }
        }

        private void OnRetreatClicked()
        {
            m_retreating = true;
        }

        private void OnRetreat()
        {
            App.Instance.TutorialManager.CancelTutorialStep(this);
            // Cancelling and then setting IsWaitingForStart leaves the step able to run again
            // later.
            IsWaitingForStart = true;
        }

        private void OnRetreatCancelled()
        {
            m_retreating = false;
            m_missionStartTime = App.Instance.GameTimer.GetTime();
            // Backdates the start by 7 seconds, so the ten-second check passes about 3 seconds
            // after the cancel, provided the dialog has not yet been shown.
            m_missionStartTime -= TimeSpan.FromSeconds(7);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // The timer keeps running while a menu or popup is open, so the dialog can appear as
            // soon as it closes.
            if (MenuManager.Instance.HasMenuActive || ConfirmPopup.ActivePopup != null)
            {
                return;
            }

            float timeSinceStart = App.Instance.GameTimer.GetSecondsSince(m_missionStartTime);
            // Example: a mission entered at time 0 with no retreat click shows the dialog on the
            // first clear update after 10 s. m_dialogueShown limits it to one showing.
            if (m_retreating == false && timeSinceStart > 10.0f && m_dialogueShown == false)
            {
                m_dialogueShown = true;
                
                SpawnArrow();
                                
                CombatController.GetInstance().ResetFastInputCheck();
                MenuManager.Instance.ShowDialogBox(StringLocalisation.Localise("STRING_TUTORIAL_RETREAT_TEXT2"), "Robin", OnDialogClosed, false, true, false);
                // Combat input stays off until OnDialogClosed turns it back on.
                CombatController.GetInstance().InputEnabled = false;
            }
        }

        /// <summary>
        /// Removes only the mission-finish handlers; the HUD retreat handlers are removed in
        /// CleanUp.
        /// </summary>
        public override void Finalise()
        {
            CombatController.OnMissionFinished -= OnMissionFinished;

            if (CombatController.GetInstance() != null)
            {
                CombatController.GetInstance().OnStageMissionFinished -= StepComplete;
            }
            
        }

        public override void OnExit(OBROFENState nextState)
        {
            base.OnExit(nextState);
            CleanUp();
        }

        void SpawnArrow()
        {
            m_arrow = GameObject.Instantiate(App.Instance.TutorialManager.m_arrowUIPrefab) as GameObject;

            GameObject arrowBarrierObject = GameObject.Find("FlagTree");

            // The arrow is parented to the flag tree, so the offsets, rotation and scale below are
            // relative to that object.
            m_arrow.transform.parent = arrowBarrierObject.transform;

            m_arrow.transform.localPosition = Vector3.back + (Vector3.up * 100.0f);

            Vector3 scale = m_arrow.transform.localScale;
            // Only the Z scale is forced to 1; the prefab's X and Y scale are kept.
            scale.z = 1.0f;
            m_arrow.transform.localScale = scale;

            // Swings the arrow 135 degrees about the world Z axis around the flag tree's position.
            m_arrow.transform.RotateAround(arrowBarrierObject.transform.position, Vector3.forward, 135.0f);

            Transform anchor = m_arrow.transform.Find("Scaler");
            // Turns the "Scaler" child 225 degrees about its own forward axis, then shifts it 0.15
            // units down in its rotated frame.
            anchor.Rotate(Vector3.forward, 225.0f);
            anchor.Translate(Vector3.down * 0.15f);

            UILabel label = m_arrow.GetComponentInChildren<UILabel>();

            label.text = StringLocalisation.Localise("STRING_TUTORIAL_TAP_TO_RETREAT");
        }

        void OnDialogClosed()
        {
            if (!m_retreating)
            {
                StepComplete();
            }
            // Input is re-enabled whether or not the step completes.
            CombatController.GetInstance().InputEnabled = true;
        }

        private void OnMissionFinished(MissionFinishStatus status)
        {
            // A retreat in progress keeps the step open, and OnRetreat cancels it instead.
            if (!m_retreating)
            {
                StepComplete();
            }
            
        }

        private void CleanUp()
        {
            if (m_arrow != null)
            {
                GameObject.Destroy(m_arrow);
            }

            m_arrow = null;

            CombatController.OnMissionFinished -= OnMissionFinished;

            if (CombatController.GetInstance() != null)
            {
                CombatController.GetInstance().OnStageMissionFinished -= StepComplete;
            }
            PlayerHUD.OnRetreat -= OnRetreat;
            PlayerHUD.OnRetreatClicked -= OnRetreatClicked;
            PlayerHUD.OnRetreatCancelled -= OnRetreatCancelled;
        }


        void StepComplete()
        {
            App.Instance.TutorialManager.OnTutorialStepComplete(this);
        }
    }
    #endregion
}
