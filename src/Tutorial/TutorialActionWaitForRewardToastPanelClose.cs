/*
 * Completes when the next mission reward is granted, or at once if no reward is pending at start.
 * The handler unsubscribes itself, so it completes only once.
 */
namespace Tutorial
{
	public class TutorialActionWaitForRewardToastPanelClose : TutorialAction
	{
		public TutorialActionWaitForRewardToastPanelClose ()
		{
		}

		public override void OnStart ()
		{
			base.OnStart ();
			if(MonoSingleton<App>.Instance.MissionRewardsManager.PendingRewardPresent)
			{
				MissionRewardsManager.OnRewardGranted += OnToastPanelDismiss;
			}
			else 
			{
				CompleteAction ();
			}
		}

		void OnToastPanelDismiss (MissionReward reward)
		{
			MissionRewardsManager.OnRewardGranted -= OnToastPanelDismiss;
			CompleteAction ();
		}
	}
}
