/*
 * Runs a two-line dialogue once an acorn reward is granted, pausing tree growth and reward
 * consumption while it plays. OnRewardGranted reacts to the first Acorn reward by switching those
 * systems off and triggering the step, and OnActionComplete switches them back on once the last
 * action has finished.
 */
namespace Tutorial
{
	public class TutorialAcornStep : TutorialDynamicStep
	{
		public TutorialAcornStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			m_forceTrigger = true;
		}

		public override void Initialise()
		{
			MissionRewardsManager.OnRewardGranted += OnRewardGranted;
		}

		public override void Finalise()
		{
			MissionRewardsManager.OnRewardGranted -= OnRewardGranted;
		}

		protected override void CreateActionList()
		{
			AddAction(new TutorialActionDialog(new TutorialDialog[2]
			{
				new TutorialDialog("Robin", StringLocalisation.Localise("STRING_TUTORIAL_ACORN_FOUND_ROBIN")),
				new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_ACORN_FOUND_WAKABA"))
			}));
		}

		protected override void OnActionComplete()
		{
			if (CurrentAction != null)
			{
				CurrentAction.OnExit();
			}
			m_currentActionIndex++;
			m_isComplete = (m_currentActionIndex >= m_actionList.Count);
			if (m_isComplete)
			{
				// Growth is re-enabled before GrowTree is called, undoing the EnableTreeGrow =
				// false set in OnRewardGranted.
				MonoSingleton<TreeManager>.Instance.TreeStructure.EnableTreeGrow = true;
				MonoSingleton<TreeManager>.Instance.TreeStructure.GrowTree();
				MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
				// Restores the reward consumption switched off in OnRewardGranted, then clears the
				// pending reward.
				MonoSingleton<App>.Instance.MissionRewardsManager.ConsumeReward = true;
				MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward((Mission)null);
			}
			else
			{
				CurrentAction.Start();
			}
		}

		private void OnRewardGranted(MissionReward reward)
		{
			if (reward.type == RewardType.Acorn)
			{
				MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.gameObject.SetActive(false);
				// Unsubscribing here means only the first Acorn reward triggers the step; other
				// reward types leave the handler attached.
				MissionRewardsManager.OnRewardGranted -= OnRewardGranted;
				MonoSingleton<App>.Instance.MissionRewardsManager.ConsumeReward = false;
				MonoSingleton<TreeManager>.Instance.TreeStructure.EnableTreeGrow = false;
				TriggerStep();
			}
		}
	}
}
