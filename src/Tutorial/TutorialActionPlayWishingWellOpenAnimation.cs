/*
 * Plays the wishing well opening animation while player input is shut off, and completes when the
 * well signals that the animation has ended. OnStart subscribes to the end event before starting
 * the animation, then disables tree camera control, commands, the status bar and the map panel.
 * OnCallback unsubscribes, restores each of these and then completes.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialActionPlayWishingWellOpenAnimation : TutorialAction
	{	
		WishingWell m_wishingWell;

		public TutorialActionPlayWishingWellOpenAnimation()
		{}
		
		public override void OnStart()
		{
			base.OnStart();

			m_wishingWell = MonoSingleton<TreeManager>.Instance.BuildingGraph.WishingWell;
			m_wishingWell.OnOpeningAnimationEndEvent += OnCallback;

			// Disable manual control of tree camera
			TreeCamera treeCam =  Camera.main.GetComponent<TreeCamera>();
			treeCam.AllowManualcontrol(false);

			// Disable Gui
			MonoSingleton<App>.Instance.CommandManager.EnableCommands = false;
			MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.gameObject.SetActive(false);
			MenuManager.Instance.ShowMapPanel(false);

			m_wishingWell.PlayWishingWellOpeningAnimation();
		}

		private void OnCallback()
		{
			m_wishingWell.OnOpeningAnimationEndEvent -= OnCallback;

			// Re-enable manual control of tree camera
			TreeCamera treeCam =  Camera.main.GetComponent<TreeCamera>();
			treeCam.AllowManualcontrol(true);

			// Re-enable Gui
			MonoSingleton<App>.Instance.CommandManager.EnableCommands = true;
			MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.gameObject.SetActive(true);
			MenuManager.Instance.ShowMapPanel(true);

			CompleteAction();
		}

	}
}
