/*
 * Highlights the map marker of a tracked mission and, once that marker is selected, the raid
 * button of the mission info panel. A quest step tracks the current quest in Initialise; other
 * steps adopt a spawned non-quest mission. OnMissionDisplayed captures the marker and triggers the
 * step, or leaves it waiting outside m_startScene. OnUpdate builds and toggles the highlights and
 * cancels the step when the scene is left. Opening troop selection cancels the step, backing out
 * triggers it again, and completing the mission completes it.
 */
using System;
using UnityEngine;
using ExtensionMethods;

namespace Tutorial
{
    public class TutorialShowMapMissionStep : TutorialDynamicStep
    {
        /// <summary>
        /// Set by OnMissionDisplayed and cleared on exit or when the scene is left. OnUpdate reads
        /// it whenever m_arrow exists.
        /// </summary>
        LevelMarker m_levelMarker = null;
        /// <summary>
        /// Holds the last seen selection state, so the anchor and the raid highlight change only
        /// when the selection flips.
        /// </summary>
        bool m_levelMarkerWasSelected = false;
        GameObject m_arrow = null;
        GameObject m_raidHighlight = null;
        Vector3 m_originalArrowPosition;
        private bool m_questMission;
        private string m_locationId;
        private Mission m_activeMission;

        public TutorialShowMapMissionStep(string name, string[] disableHUDs, String startScene, bool enableHUDsOnExit, bool questMission = false, string locationId = null)
            : base(name, disableHUDs, startScene, enableHUDsOnExit)
        {
            m_questMission = questMission;
            m_locationId = locationId;
        }

        public override void Initialise()
        {
            base.Initialise();

            MissionManager.OnMissionSpawned    += OnMissionActivated;
            MissionManager.OnMissionTimeExpired += OnMissionTimeExpired;
            MissionManager.OnMissionCompleted  += OnMissionCompleted;
            LevelMarkerQuest.OnMissionDisplayed += OnMissionDisplayed;

            TroopsSelectionPanel.OnTroopSelectionPanelOpened    += OnTroopSelectionPanelOpened;
            TroopsSelectionPanel.OnTroopSelectionPanelCancelled += OnTroopSelectionPanelCancelled;

            // Only a quest step at the current quest's location tracks a mission here; other steps
            // rely on OnMissionActivated.
            if ( m_questMission == true && App.Instance.MissionManager.CurrentQuestMission.MapLocationID == m_locationId )
            {
                m_activeMission = App.Instance.MissionManager.CurrentQuestMission;
            }
        }

        public override void Finalise()
        {
            m_activeMission = null;

            MissionManager.OnMissionSpawned    -= OnMissionActivated;
            MissionManager.OnMissionTimeExpired -= OnMissionTimeExpired;
            MissionManager.OnMissionCompleted  -= OnMissionCompleted;
            LevelMarkerQuest.OnMissionDisplayed -= OnMissionDisplayed;

            TroopsSelectionPanel.OnTroopSelectionPanelOpened    -= OnTroopSelectionPanelOpened;
            TroopsSelectionPanel.OnTroopSelectionPanelCancelled -= OnTroopSelectionPanelCancelled;
        }

        public override void OnEnter(OBROFENState previousState, params object[] args)
        {
            base.OnEnter(previousState, args);

            // OnUpdate then sets both objects from the marker and objective state.
            if (m_arrow != null)
            {
                m_arrow.SetActive(true);
            }

            if ( m_raidHighlight != null )
            {
                m_raidHighlight.SetActive(false);
            }
        }

        public override void OnExit(OBROFENState nextState)
        {
            base.OnExit(nextState);

            // On exit the marker is dropped and both highlight objects are destroyed, so a later
            // run rebuilds them from OnMissionDisplayed and OnUpdate.
            m_levelMarker = null;

            UnityEngine.Object.Destroy(m_arrow);
            m_arrow = null;

            UnityEngine.Object.Destroy(m_raidHighlight);
            m_raidHighlight = null;
        }

        void OnMissionTimeExpired(Mission m, MissionSlot slot)
        {
            if (m == m_activeMission)
            {
                IsWaitingForStart = false;
                App.Instance.TutorialManager.CancelTutorialStep(this);
            }
        }

        void OnMissionActivated(Mission m, MissionSlot slot)
        {
            if (m == m_activeMission || (m_activeMission == null && m.IsQuestMission == false))
            {
                // Unlike the map button step, a spawn here only records the mission; the marker
                // being displayed is what triggers the step.
                m_activeMission = m;
            }
        }

        void OnMissionCompleted(Mission m, MissionSlot slot)
        {
            if (m == m_activeMission)
            {
                App.Instance.TutorialManager.OnTutorialStepComplete(this);
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // The arrow is created lazily, once the marker exists and is no longer hidden.
            if (m_arrow == null && m_levelMarker != null && m_levelMarker.GetState() != LevelState.HIDDEN)
            {
                // The label comes from m_activeMission, which must be set at this point. Resetting
                // the flag to false makes the next block run this same frame when the marker is
                // already selected.
                m_arrow = App.Instance.TutorialManager.HighlightElement(m_levelMarker.gameObject, -Vector3.forward, Vector3.zero, m_activeMission.IsQuestMission ? StringLocalisation.Localise("STRING_QUEST") : StringLocalisation.Localise("STRING_MISSION"), new Vector3(0, 0, 180));
                
                m_levelMarkerWasSelected = false;
            }

            // This block runs only on a selection change. It hides the arrow's Anchor child while
            // the marker is selected. On the first change it also creates the raid highlight with
            // an empty label, parented to the raid button at local y 120.
            if (m_arrow != null && m_levelMarker.IsSelected != m_levelMarkerWasSelected)
            {
                m_levelMarkerWasSelected = m_levelMarker.IsSelected;

                Transform anchorTransform = m_arrow.transform.Find("Anchor");
                GameObject anchor = anchorTransform.gameObject;
                anchor.SetActive(!m_levelMarker.IsSelected);

                if ( m_raidHighlight == null )
                {
                    m_raidHighlight = UnityEngine.Object.Instantiate(App.Instance.TutorialManager.m_arrowUIPrefab) as GameObject;
                    MapMissionInfoPanel missionInfoPanel = UnityEngine.Object.FindObjectOfType(typeof(MapMissionInfoPanel)) as MapMissionInfoPanel;

                    m_raidHighlight.GetComponentInChildren<UILabel>().text = string.Empty;
                    m_raidHighlight.transform.parent = missionInfoPanel.RaidButtonTransform;
                    m_raidHighlight.transform.localPosition = new Vector3(0f, 120f, 0);
                }
                m_raidHighlight.SetActive(m_levelMarker.IsSelected);
            }

            if (m_arrow != null)
            {
                // Applied every frame after the selection logic, so the objective ID check decides
                // the arrow's final visibility, including over OnEnter.
                m_arrow.SetActive(App.Instance.ObjectiveManager.CurrentObjective.ID == 1 || App.Instance.ObjectiveManager.CurrentObjective.ID == 0);
            }

            // Once the app is outside m_startScene with a mission tracked, the marker is dropped
            // and the step is cancelled, and OnMissionDisplayed must capture the marker again.
            if ( !App.Instance.IsInState( m_startScene ) && m_activeMission != null )
            {
                m_levelMarker = null;
                App.Instance.TutorialManager.CancelTutorialStep(this);
            }
        }

        void OnMissionDisplayed(LevelMarker levelMarker)
        {
            // Only the first displayed marker for the tracked mission is taken. Later displays are
            // ignored until the marker is cleared.
            if ( m_levelMarker == null && levelMarker.MarkerMission == m_activeMission )
            {
                m_levelMarker = levelMarker;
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

        void OnTroopSelectionPanelCancelled(TroopsSelectionPanel troopPanel)
        {
            // Backing out of troop selection triggers the step again, but only while both a marker
            // and a mission are still known.
            if (m_levelMarker != null && m_activeMission != null)
            {
                TriggerStep();
            }         
        }

        void OnTroopSelectionPanelOpened(TroopsSelectionPanel troopPanel)
        {
            if( m_activeMission != null )
            {
                App.Instance.TutorialManager.CancelTutorialStep(this);
            }
        }
    }
}
