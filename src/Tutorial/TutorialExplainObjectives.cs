/*
 * Shows a one-line objectives dialog while the missions sub-button on the status bar is
 * highlighted. The status bar and its pause button are disabled while the step runs. The step
 * triggers at once if Initialise runs in the start scene; otherwise it waits for that scene.
 * OnExit undoes the highlight and re-enables both controls.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialExplainObjectives : TutorialDynamicStep
	{
		public TutorialExplainObjectives(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit):base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
		}

		public override void Initialise ()
		{
			if(MonoSingleton<App>.Instance.IsInState(m_startScene))
			{
				TriggerStep();
			}
			else
			{
				IsWaitingForStart = true;
			}
		}

		protected override void BeginStep ()
		{
			base.BeginStep ();
			// Finds the button by its path under the status bar; if that child is missing, Find
			// returns null and the .gameObject access throws.
			GameObject missionHighlight = MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.gameObject.transform.Find("Objectives/MissionsSub").gameObject;
			// highlight mission sub button
			MonoSingleton<App>.Instance.TutorialManager.HighlightUIElement(missionHighlight,new Vector3(140f, 0f, 0f),new Vector3(0f, 80f, -40f), new Vector3(0f, 0f, 180f));
			// The bar is disabled after the highlight is placed, so the only input left is the
			// tutorial dialog.
			MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(false);
			MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.EnablePauseButton(false);
		}

		public override void OnExit (OBROFENState nextState)
		{
			base.OnExit (nextState);
			// Restores in OnExit what BeginStep changed, after the base exit has run.
			MonoSingleton<App>.Instance.TutorialManager.DisableHighlight();
			MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(true);
			MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.EnablePauseButton(true);
		}

		protected override void CreateActionList ()
		{
			AddAction( new TutorialActionDialog( new TutorialDialog [] { new TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_TUTORIAL_OBJECTIVES")) },
		                                    	null, false, true, false, false, true ) );
		}
	}
}
