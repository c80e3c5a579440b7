/*
 * Unlocks the wanted level system, highlights the wanted bar, sets one wanted point, and completes
 * a little over a second after the bar's fill animation ends. The unlock event is subscribed in
 * the constructor, so the handler is in place before OnStart calls Unlock. The UI camera component
 * stays disabled from OnStart until completion.
 */
using UnityEngine;
using System;

namespace Tutorial
{
	public class TutorialActionUnlockWantedLevelSystem: TutorialAction
	{
		private bool 				shouldCompleteAction = false;
		private DateTime            completeActionTimerStartTime;
		
		
		public TutorialActionUnlockWantedLevelSystem()
		{
			WantedLevelSystem.OnWantedLevelSystemUnlock += OnWantedLevelSystemUnlock;
		}
		
		~TutorialActionUnlockWantedLevelSystem()
		{
			WantedLevelSystem.OnWantedLevelSystemUnlock -= OnWantedLevelSystemUnlock;
		}
		
		public override void OnExit ()
		{
			base.OnExit ();
			MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
		}
		
		public override void OnStart()
		{
			base.OnStart();
			
			TreeCamera treeCam =  Camera.main.GetComponent<TreeCamera>();
			treeCam.EnableUICam(false);
			
			MonoSingleton<App>.Instance.MissionManager.WantedLevelSystem.Unlock();
			
			
			UICamera uiCam = MenuManager.Instance.GUICamera.GetComponent<UICamera>();
			uiCam.enabled = false;
		}
		
		private void OnWantedLevelSystemUnlock()
		{
			WantedLevelSystem.OnWantedLevelSystemUnlock -= OnWantedLevelSystemUnlock;
			
			GameObject wantedBar = GameObject.Find("wantedBar");
			
			MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(wantedBar, Vector3.zero, Vector3.zero, new Vector3(0, 70, 0), Vector3.zero);
			
			MonoSingleton<App>.Instance.MissionManager.WantedLevelSystem.WantedPoints = 1;
			
			WantedLevelBar.OnBarFillAnimationFinished += OnBarFillAnimationFinished;
		}
		
		private void OnBarFillAnimationFinished()
		{
			WantedLevelBar.OnBarFillAnimationFinished -= OnBarFillAnimationFinished;
			
			// The flag and start time let OnUpdate wait more than 1.0 second of game time before
			// re-enabling the UI camera and completing. For example, a fill ending at t=10
			// completes on the first update after t=11.
			shouldCompleteAction = true;
			completeActionTimerStartTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
		}
		
		public override void OnUpdate( )
		{
			base.OnUpdate();
			
			if(
				shouldCompleteAction
				&& MonoSingleton<App>.Instance.GameTimer.GetSecondsSince(completeActionTimerStartTime) > 1.0f
			) 
			{
				UICamera uiCam = MenuManager.Instance.GUICamera.GetComponent<UICamera>();
				uiCam.enabled = true;
				CompleteAction();
			}
		}
	}
}
