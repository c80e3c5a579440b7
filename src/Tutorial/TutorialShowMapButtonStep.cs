/*
 * Points an arrow at the map button while a tracked mission exists, and completes when that
 * mission completes. The tracked mission is either the current quest at m_locationId or the first
 * non-quest mission that spawns. With slot One empty at objective 1, a wood mission is also placed
 * into that slot. Each start path triggers the step when the app is in m_startScene and otherwise
 * leaves it waiting. Leaving the tree or the mission expiring cancels the step.
 */
using System;
using UnityEngine;
using ExtensionMethods;

namespace Tutorial
{
    public class TutorialShowMapButtonStep : TutorialDynamicStep
    {
        protected override bool PendingStart()
        {
            // Besides the base condition, the step stays pending while the map panel is hidden.
            return base.PendingStart() || !MenuManager.Instance.MapPanelVisible;
        }

        GameObject m_arrow = null;
        Vector3 m_arrowOffset;
        private Mission m_activeMission;
        private bool m_questMission;
        private string m_locationId;
        private GameObject m_arrowPrefab = null;
        /// <summary>
        /// BeginStep resets this flag, and it stays true until MapButtonRoot is found, so arrow
        /// setup is retried every frame.
        /// </summary>
        private bool m_firstUpdate = true;

        public TutorialShowMapButtonStep(string name, string[] disableHUDs, String startScene, bool enableHUDsOnExit, GameObject arrowPrefab, Vector3 arrowOffset, bool questMission = false, string locationId = null)
            : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
            m_arrowPrefab = arrowPrefab;
            m_arrowOffset = arrowOffset;
            m_questMission = questMission;
            m_locationId = locationId;
			IsLowPriority = true;
        }

        public override void Initialise()
        {
            MissionManager.OnMissionSpawned    += OnMissionActivated;
            MissionManager.OnMissionTimeExpired += OnMissionTimeExpired;
            MissionManager.OnMissionCompleted  += OnMissionCompleted;

            // The && short-circuits, so CurrentQuestMission is read only for quest steps. A
            // matching location means that quest is tracked at once.
            if ( m_questMission == true && App.Instance.MissionManager.CurrentQuestMission.MapLocationID == m_locationId )
            {
                m_activeMission = App.Instance.MissionManager.CurrentQuestMission;
                if ( App.Instance.IsInState(m_startScene) )
                {
                    TriggerStep();
                }
                else
                {
                    IsWaitingForStart = true;
                }

            }
            else if ( App.Instance.MissionManager.GetDynamicMissionAtSlot(MissionSlot.One) == null && App.Instance.ObjectiveManager.CurrentObjective.Data.ObjectiveID == 1 )
            {
                if (App.Instance.IsInState(m_startScene))
                {
                    TriggerStep();
                }
                else
                {
                    IsWaitingForStart = true;
                }
                // m_activeMission is not set on this path; it is set only if OnMissionActivated
                // later receives a non-quest mission, and the arrow label in OnUpdate reads it.
                MissionReward reward = new MissionReward( App.Instance.MissionManager.CurrentQuestMission.GetMapSection(), RewardType.Wood, DifficultyLevel.Easy, false, 5 );
                Mission newMission = new Mission(false, "2" , App.Instance.GameTimer.GetTime(), 1, reward, -1, true);
                App.Instance.MissionManager.SetDynamicMission(newMission, MissionSlot.One);
            }
        }

        public override void Finalise()
        {
            m_arrowPrefab = null;
            m_activeMission = null;
            MissionManager.OnMissionSpawned    -= OnMissionActivated;
            MissionManager.OnMissionTimeExpired -= OnMissionTimeExpired;
            MissionManager.OnMissionCompleted  -= OnMissionCompleted;
        }

        protected override void BeginStep()
        {
            base.BeginStep();

            m_firstUpdate = true;
            
        }
        
        public override void OnUpdate()
        {
            base.OnUpdate();

            if (m_firstUpdate)
            {
                GameObject mapButtonRoot = GameObject.Find("MapButtonRoot") as GameObject;

                if (mapButtonRoot == null)
                {
                    // Returning early skips the visibility update below for this frame, and
                    // m_firstUpdate stays true.
                    return;
                }
                m_firstUpdate = false;

                // An arrow that still exists is reused and shown. Otherwise one is built from the
                // prefab under the button root at m_arrowOffset and labelled quest or mission.
                if (m_arrow == null)
                {
                    m_arrow = UnityEngine.Object.Instantiate(m_arrowPrefab) as GameObject;
                    m_arrow.transform.parent = mapButtonRoot.transform;
                    m_arrow.transform.localPosition = m_arrowOffset;

                    m_arrow.GetComponentInChildren<UILabel>().text = m_activeMission.IsQuestMission ? StringLocalisation.Localise("STRING_QUEST") : StringLocalisation.Localise("STRING_MISSION");
                }
                else
                {
                    m_arrow.SetActive(true);
                }

                App.Instance.LRPlayer.OnPlayerReadyToLeaveTree += OnPlayerReadyToLeaveTree;

                Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(true);
            }
            if (m_arrow != null)
            {
                // Every frame the arrow is shown only while the current objective ID is 0 or 1.
                m_arrow.SetActive(App.Instance.ObjectiveManager.CurrentObjective.ID == 1 || App.Instance.ObjectiveManager.CurrentObjective.ID == 0);

            }
        }

        void OnPlayerReadyToLeaveTree()
        {
            // With a tracked mission, leaving the tree cancels the step and marks it as waiting
            // for start.
            if (m_activeMission != null)
            {
                App.Instance.TutorialManager.CancelTutorialStep(this);
                IsWaitingForStart = true;

            }
        }

        public override void OnExit(OBROFENState nextState)
        {
            App.Instance.LRPlayer.OnPlayerReadyToLeaveTree -= OnPlayerReadyToLeaveTree;
            if (m_arrow != null)
            {
                UnityEngine.Object.Destroy(m_arrow);
                m_arrow = null;
            }
            
            base.OnExit(nextState);
        }

        void OnMissionTimeExpired(Mission m, MissionSlot slot)
        {
            if (m == m_activeMission)
            {
                // Unlike leaving the tree, expiry cancels the step with the waiting flag cleared.
                IsWaitingForStart = false;
                App.Instance.TutorialManager.CancelTutorialStep(this);
            }
        }

        void OnMissionActivated(Mission m, MissionSlot slot)
        {
            // The handler re-accepts the tracked mission, or adopts a non-quest mission when
            // nothing is tracked. Quest missions are never adopted here.
            if (m == m_activeMission || (m_activeMission == null && m.IsQuestMission == false))
            {
                m_activeMission = m;
                if ( App.Instance.IsInState(m_startScene) )
                {
                    TriggerStep();
                }
                else
                {
                    IsWaitingForStart = true;
                }
            }
        }

        void OnMissionCompleted(Mission m, MissionSlot slot)
        {
            if (m == m_activeMission)
            {
                // All three mission handlers are removed before completion is reported, so no
                // later mission event reaches this step.
                MissionManager.OnMissionSpawned    -= OnMissionActivated;
                MissionManager.OnMissionTimeExpired -= OnMissionTimeExpired;
                MissionManager.OnMissionCompleted  -= OnMissionCompleted;

                App.Instance.TutorialManager.OnTutorialStepComplete(this);
            }
        }
    }
}
