/*
 * Completes once the player drags the main camera more than 130 units from a recorded position.
 * OnStart listens for the page mission start. That handler hooks the mission's middle-area event
 * and records the camera position. Entering the middle area pauses the game timer, shows a hand
 * prompt at the screen centre and records the position again. OnUpdate checks the distance each
 * frame, removes the prompt and unpauses, then completes. Both handlers cast the current mission
 * to QuestMissionAroundTheRock01, so the step only works in that mission.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialActionDragCamera : TutorialAction
	{	
		private GameObject m_handGO;
		private Vector3 m_camInitialPosition = Vector3.zero;
		public TutorialActionDragCamera()
		{
		}
		
		public override void OnExit()
		{
			base.OnExit();
			CombatController.OnPageMissionStarted -= OnMissionStarted;
			// The controller may already be gone when the step exits, so the mission lookup is
			// guarded.
			if(CombatController.GetInstance() != null)
			{
				QuestMissionAroundTheRock01 mission = CombatController.GetInstance().CurrentMission as QuestMissionAroundTheRock01;
				if(mission != null)
					mission.OnPlayerEnterMiddleArea -= OnPlayerEnterMiddleArea;
			}
			if(m_handGO != null)
			{
				Object.Destroy(m_handGO);
				// The timer is resumed only when the prompt exists, matching the pause that
				// created it.
				MonoSingleton<App>.Instance.GameTimer.Pause(false);
			}
			m_handGO = null;
		}

		public override void OnStart()
		{
			CombatController.OnPageMissionStarted += OnMissionStarted;
		}
		
		private void OnMissionStarted()
		{
			((QuestMissionAroundTheRock01)CombatController.GetInstance().CurrentMission).OnPlayerEnterMiddleArea += OnPlayerEnterMiddleArea;
			m_camInitialPosition = Camera.main.transform.position;
		}
		
		private void OnPlayerEnterMiddleArea()
		{
			// The game timer is paused while the hand prompt shows; it resumes when the drag
			// threshold is passed or the step exits.
			MonoSingleton<App>.Instance.GameTimer.Pause(true);
			
			m_handGO = Object.Instantiate(MonoSingleton<App>.Instance.TutorialManager.m_handUIPrefab) as GameObject;
			m_handGO.transform.parent = MenuManager.Instance.theCenterAnchor;
			m_handGO.transform.localScale = Vector3.one;
			m_handGO.transform.localPosition = Vector3.zero;
			
			m_camInitialPosition = Camera.main.transform.position;
			
			((QuestMissionAroundTheRock01)CombatController.GetInstance().CurrentMission).OnPlayerEnterMiddleArea -= OnPlayerEnterMiddleArea;
		}
		
		public override void OnUpdate()
		{
			base.OnUpdate();
			
			// Vector3.zero marks "nothing recorded yet", so no check runs before the mission
			// starts. For example, a camera recorded at (100,500,0) and dragged to (250,500,0) is
			// 150 units away, which exceeds 130 and completes the step.
			if(m_camInitialPosition != Vector3.zero && (Vector3.Distance(Camera.main.transform.position, m_camInitialPosition)) > 130)
			{
				// With no hand prompt, the player passed the threshold before reaching the middle
				// area, so the middle-area handler is unhooked instead.
				if(m_handGO != null)
				{
					Object.Destroy(m_handGO);
					MonoSingleton<App>.Instance.GameTimer.Pause(false);
				}
				else
				{
					((QuestMissionAroundTheRock01)CombatController.GetInstance().CurrentMission).OnPlayerEnterMiddleArea -= OnPlayerEnterMiddleArea;	
				}
				
				CombatController.OnPageMissionStarted -= OnMissionStarted;
				OnActionComplete();
			}
		}
	}
}
