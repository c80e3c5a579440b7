/*
 * Completes once the objectives panel reports that it was closed. While the action runs, the
 * status bar is marked as being in the objectives tutorial.
 */
using UnityEngine;


namespace Tutorial
{
	public class TutorialActionObjectivesClosed : TutorialAction
	{
		public TutorialActionObjectivesClosed()
		{ }
		
		public override void OnStart ()
		{
			base.OnStart();
			ObjectivePanelContent.OnObjectivePanelMenuClosed += OnMenuClosed;
			MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.SetInObjectiveTutorial(true);
		}

		public override void OnExit()
		{
			base.OnExit();
			ObjectivePanelContent.OnObjectivePanelMenuClosed -= OnMenuClosed;
			// OnExit clears that mark only while the App singleton still exists.
			if(MonoSingleton<App>.Instance != null)
			{
				MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.SetInObjectiveTutorial(false);
			}
		}

		private void OnMenuClosed()
		{	
			CompleteAction();
		}
	}
}
