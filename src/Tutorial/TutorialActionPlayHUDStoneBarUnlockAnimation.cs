/*
 * Shows the HUD stone bar only when the player's maximum stone is above zero, then plays its
 * unlock effect and completes when that effect's callback fires.
 */
namespace Tutorial
{
	public class TutorialActionPlayHUDStoneBarUnlockAnimation : TutorialAction
	{
		public TutorialActionPlayHUDStoneBarUnlockAnimation()
		{
		}

		public override void OnStart ()
		{
			base.OnStart ();
			MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.ShowStoneBar (MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxStone > 0);
			MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.PlayStoneBarUnlockFX (OnAnimationComplete);
		}

		void OnAnimationComplete ()
		{
			CompleteAction ();
		}
}
}
