/*
 * Waits for an allied entity to reach its mission's final waypoint. It then re-enables combat
 * input and manual camera control and drops a labelled world marker 300 units forward of that
 * entity. The next character destination change destroys the marker and completes the step. Powers
 * are disabled at start, and OnExit unsubscribes both events while the combat controller still
 * exists.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialActionShowCombatMovement : TutorialAction
	{
		private GameObject m_marker;
		
		public TutorialActionShowCombatMovement()
		{
		}
		
		public override void OnStart()
		{
			
			CombatController.GetInstance().CurrentMission.OnEntityReachFinalWaypoint += OnEntityReachFinalWaypoint;
			CombatController.GetInstance().OnCharacterDestinationChanged += OnCharacterDestinationChanged;
			CombatController.GetInstance().PowersDisabled = true;
		}
	
		public override void OnExit()
		{
			if(CombatController.GetInstance() != null)
			{
				CombatController.GetInstance().CurrentMission.OnEntityReachFinalWaypoint -= OnEntityReachFinalWaypoint;
				CombatController.GetInstance().OnCharacterDestinationChanged -= OnCharacterDestinationChanged;
			}
		}
		
		public override void OnUpdate()
		{
			base.OnUpdate();
		}
		
		private void OnEntityReachFinalWaypoint(CombatEntity entity)
		{
			// Only allies trigger the marker; enemies reaching a final waypoint are ignored.
			if(entity.IsPlayerAlly)
			{
				CombatController.GetInstance().InputEnabled = true;
				Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(true);
				m_marker = Object.Instantiate(MonoSingleton<App>.Instance.TutorialManager.m_arrow3DWorldPrefab) as GameObject;
				m_marker.transform.position = entity.transform.position + Vector3.forward * 300f;
				// A 90-degree turn about x sets the marker's facing.
				m_marker.transform.localRotation = Quaternion.Euler(90,0,0);
				m_marker.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_TUTORIAL_TAP_TO_MAP");
			}
		}
		
		private void OnCharacterDestinationChanged(CombatEntity entity)
		{
			Object.Destroy(m_marker);
			m_marker = null;
			CompleteAction();
		}
	}
}
