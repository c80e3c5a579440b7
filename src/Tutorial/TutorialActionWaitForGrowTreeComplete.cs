/*
 * Completes at once unless the pending reward is an acorn; otherwise it waits for the tree to
 * start growing and then to stop.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialActionWaitForGrowTreeComplete: TutorialAction
	{
		private bool m_waitingForTreeGrowthStart = true;

		public TutorialActionWaitForGrowTreeComplete()
		{}
		
		public override void OnStart()
		{
			if(MonoSingleton<App>.Instance.MissionRewardsManager.PendingRewardType != RewardType.Acorn)
			{
				CompleteAction();
			}
		}
		
		public override void OnUpdate()
		{
			base.OnUpdate();

			if(m_waitingForTreeGrowthStart)
			{
				// The first phase ends on the first update in which IsGrowing is true.
				m_waitingForTreeGrowthStart = !MonoSingleton<TreeManager>.Instance.TreeStructure.IsGrowing;
			}
			else if(!MonoSingleton<TreeManager>.Instance.TreeStructure.IsGrowing)
			{
					CompleteAction();
			}
		}
	}
}
