/*
 * Runs a combat tutorial that teaches the special power of the hero with id "Turk" in the quest
 * mission at map location "10". OnSceneEnter triggers the step, and BeginStep subscribes to
 * combat, HUD and special-power events. Once mission page index 2 starts, OnUpdate waits for the
 * BATTLESTART stage and a clear screen, then shows two chained dialogs. The second dialog makes
 * the power ready, spawns a pointer arrow and starts a 30 second timeout. Using the power, the
 * timeout, or the end of the mission or a late stage completes or cancels the step, and OnExit or
 * Finalise removes every subscription.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tutorial
{
    public class TutorialAlchemistSpecialPowerStep : TutorialDynamicStep
    {
        /// <summary>
        /// Pointer over the special-power button. It is created once in OnDialog2Closed and shown
        /// only while that button is visible and the "Turk" hero button is selected. It is
        /// destroyed on exit or when a mission or a qualifying stage finishes.
        /// </summary>
        GameObject m_arrowGO = null;
        

        /// <summary>
        /// Game-timer time stamp taken when the arrow is spawned. OnUpdate completes the step once
        /// more than 30 seconds have passed since it.
        /// </summary>
        DateTime m_tutorialTimeout;

        /// <summary>
        /// Set when the first dialog opens. It stops the dialog from showing twice, and it decides
        /// whether a finishing mission or stage completes or cancels the step.
        /// </summary>
        bool m_dialogueShown = false;
        bool m_startTimeoutCountdown = false;
        /// <summary>
        /// Set by OnMissionStarted for page index 2. OnUpdate shows nothing until this flag is set.
        /// </summary>
        bool m_triggerTutorialStart = false;

        public TutorialAlchemistSpecialPowerStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
            IsLowPriority = true;
            IsWaitingForStart = true;
        }

        public override void OnSceneEnter(string sceneName)
        {
            // Triggers only when all of these hold: the start scene, a quest mission at map
            // location "10", and a "Turk" hero in the combat.
            if (sceneName == m_startScene)
            {
                Mission mission = CombatController.GetInstance().CurrentMission.GetMission();
                if (mission.MapLocationID == "10" && mission.IsQuestMission)
                {
                    CombatEntity hero = CombatController.GetInstance().GetHero("Turk");

                    if (hero != null)
                    {
                        TriggerStep();
                    }
                }
            }
        }

        protected override void BeginStep()
        {
            base.BeginStep();
            // These subscriptions live from BeginStep until UnregisterCallbacks runs in OnExit or
            // Finalise.
            CombatController.OnPageMissionStarted += OnMissionStarted;
            CombatController.OnMissionFinished += OnMissionFinished;
            CombatController.GetInstance().OnStageMissionFinished += OnStageMissionFinished;

            SpecialPower.OnSpecialPowerActivated += OnSpecialPowerActivated;
            PlayerHUD.OnRetreat += OnRetreat;
        }

        public override void OnExit(OBROFENState nextState)
        {
            base.OnExit(nextState);

            if (m_arrowGO != null)
            {
                GameObject.Destroy(m_arrowGO);
            }

            m_arrowGO = null;

            UnregisterCallbacks();
        }

        private void OnMissionStarted()
        {
            if (CombatController.GetInstance().CurrentMissionPageIndex == 2)
            {
                // Page starts before the step has begun are ignored, so the dialog waits for the
                // next time page index 2 starts.
                if (HasStarted)
                {
                    m_triggerTutorialStart = true;
                }
            }
        }

        private void OnRetreat()
        {
            App.Instance.TutorialManager.CancelTutorialStep(this);
        }

        void OnDialog1Closed()
        {
            MenuManager.Instance.ShowDialogBox(StringLocalisation.Localise("STRING_TUTORIAL_TURK_SPECIAL_MOVE_02"), "Turk", OnDialog2Closed, false, true, false);
        }

        void OnDialog2Closed()
        {
            CombatEntity hero = CombatController.GetInstance().GetHero("Turk");

            if(hero == null)
            {
                // If the hero has left combat between the dialogs, the step is cancelled instead
                // of pointing at a missing power.
                App.Instance.TutorialManager.CancelTutorialStep(this);
                return;
            }

            var specialPower = hero.GetPower(0);

            // The power is made ready at once, so the button the arrow points to can be used
            // straight away.
            specialPower.ForceReady();

            // This guard means a repeated dialog chain neither spawns a second arrow nor restarts
            // the timeout.
            if (m_arrowGO == null)
            {
                GameObject anchor = GameObject.Find("ButtonSpecial_Anchor");
                Vector3 spawnPos = anchor.transform.position;

                m_arrowGO = GameObject.Instantiate(App.Instance.TutorialManager.m_arrowUIPrefab) as GameObject;
                // Places the arrow 0.24 units above the button anchor and 0.001 units back along
                // Z.
                m_arrowGO.transform.position = spawnPos + Vector3.up * 0.24f - Vector3.forward * 0.001f;

                m_tutorialTimeout = App.Instance.GameTimer.GetTime();

                m_startTimeoutCountdown = true;
            }

            // Selects only the hero whose power is being taught, which is the selection the
            // arrow's visibility check requires.
            CombatController.GetInstance().SelectCharacterExclusive(hero);
        }

        private void OnSpecialPowerActivated(CombatEntity entity, SpecialPower power)
        {
            // The comparison is case-insensitive; for example, a CharId of "TURK" lowers to "turk"
            // and matches. A power used by any other entity is ignored.
            if (entity.CurrentData.CharId.ToLower() == "turk")
            {
                CompleteStep();
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (m_arrowGO != null)
            {
                // This runs before the battle-stage checks, so the arrow's visibility stays in
                // step with the HUD in every stage.
                m_arrowGO.SetActive(PlayerHUD.Instance.SpecialPowerButtonVisible && PlayerHUD.Instance.IsHeroButtonSelected("Turk"));
            }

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

            // Reached only when there is no CombatController: with a controller, every stage other
            // than BATTLESTART has already returned above.
            if (battleStage == BattleStage.NONE)
            {
                return;
            }
            

            if (m_startTimeoutCountdown)
            {
                float timeSinceStart = App.Instance.GameTimer.GetSecondsSince(m_tutorialTimeout);
                // For example, with the arrow spawned at time 100 s, the step completes on the
                // first BATTLESTART update after 130 s.
                if(timeSinceStart > 30.0f)
                {
                    CompleteStep();
                }
            }

            if (m_triggerTutorialStart && !m_dialogueShown)
            {
                bool popupClear = true;

                if (MenuManager.Instance != null)
                {
                    popupClear = !MenuManager.Instance.HasMenuActive;
                }
                
                // The first dialog waits until no menu and no confirm popup is open, so it never
                // stacks on top of one.
                if (popupClear && ConfirmPopup.ActivePopup == null)
                {
                    m_dialogueShown = true;
                    MenuManager.Instance.ShowDialogBox(StringLocalisation.Localise("STRING_TUTORIAL_TURK_SPECIAL_MOVE_01"), "Turk", OnDialog1Closed, false, true, false);
                }
            }
        }

        private void OnSelectMultipleHeroes(List<CombatEntity> selected)
        {
            CompleteStep();
        }

        private void UnregisterCallbacks()
        {
            CombatController.OnMissionFinished -= OnMissionFinished;
            CombatController.OnPageMissionStarted -= OnMissionStarted;
            if (CombatController.GetInstance() != null)
            {
                CombatController.GetInstance().OnStageMissionFinished -= OnStageMissionFinished;
            }
            PlayerHUD.OnMultipleHeroesClicked -= OnSelectMultipleHeroes;
            SpecialPower.OnSpecialPowerActivated -= OnSpecialPowerActivated;
            PlayerHUD.OnRetreat -= OnRetreat;
        }


        public override void Cancel()
        {
            base.Cancel();

            // Closes any open tutorial dialog and clears all three flags, so a later trigger
            // starts the dialog sequence afresh.
            MenuManager.Instance.CloseDialogBox();

            m_dialogueShown = false;
            m_startTimeoutCountdown = false;
            m_triggerTutorialStart = false;
        }

        void CompleteStep()
        {
            App.Instance.TutorialManager.OnTutorialStepComplete(this);
        }

        public override void Finalise()
        {
            base.Finalise();

            UnregisterCallbacks();
        }

        private void OnStageMissionFinished()
        {
            // Any stage finishing from page index 2 onward ends the step, but only after the step
            // has begun.
            if (CombatController.GetInstance().CurrentMissionPageIndex >= 2)
            {
                if (HasStarted)
                {
                    if (m_arrowGO != null)
                    {
                        GameObject.Destroy(m_arrowGO);
                    }

                    // Once the first dialog has been shown, the step counts as done; otherwise it
                    // is cancelled.
                    if (m_dialogueShown)
                    {
                        CompleteStep();
                    }
                    else
                    {
                        App.Instance.TutorialManager.CancelTutorialStep(this);
                    }
                }
            }
        }

        private void OnMissionFinished(MissionFinishStatus status)
        {
            if (m_arrowGO != null)
            {
                GameObject.Destroy(m_arrowGO);
            }

            // Unlike OnStageMissionFinished, this applies to any mission end, with no page check
            // and no HasStarted check.
            if (m_dialogueShown)
            {
                CompleteStep();
            }
            else
            {
                App.Instance.TutorialManager.CancelTutorialStep(this);
            }
        }
    }
}
