/*
 * Waits on the map until the player selects a level, highlighting the marker named by the
 * constructor's level string once that marker is unlocked. OnStart finds the marker by GameObject
 * name, locks the camera and the map's selected level, and enables map input and marker pulsing.
 * OnUpdate adds the highlight on the first frame the marker is UNLOCKED. It completes on the first
 * frame any level is selected.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialActionSelectMapMission : TutorialAction
	{
		private bool m_buttonSelected = false;
		private string m_level;
		private LevelMarker m_marker;
		private GameObject m_highlightEffect;
		
		public TutorialActionSelectMapMission(string level)
		{
			m_level = level;
		}
		
		public override void OnStart()
		{
			// The level string must name an active GameObject carrying a LevelMarker; otherwise
			// Find returns null and this line throws.
			m_marker = GameObject.Find(m_level).GetComponent<LevelMarker>();
			Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(false);
			MapController.GetInstance().LockSelectedLevel = true;
			MapController.GetInstance().EnableInputs = true;
			MapController.GetInstance().AllowMarkersToPulse(true);
		}
		
		public override void OnUpdate()
		{
			if((m_highlightEffect == null) && (m_marker != null) && m_marker.GetState() == LevelState.UNLOCKED)
			{
				m_highlightEffect = MonoSingleton<App>.Instance.TutorialManager.HighlightElement(m_marker.gameObject, -Vector3.forward, Vector3.zero, StringLocalisation.Localise("STRING_QUEST"), new Vector3(0,0,180));
			}
			
			if((!m_buttonSelected) && (MapController.GetInstance().SelectedLevel != null))
			{
				// The flag keeps completion to a single call even though OnUpdate keeps running.
				m_buttonSelected = true;
				m_highlightEffect = null;
				m_marker = null;
				MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
				CompleteAction();
			}
		}
	}
	
}
