/*
 * Plays a four-line outro dialogue when a quest-level reward is granted while the current quest
 * mission's ID is 31. The reward handler is attached in Initialise and removed only in Finalise.
 */
namespace Tutorial
{
	public class TutorialEndOfQuest30Dialougue : TutorialDynamicStep
	{
		public TutorialEndOfQuest30Dialougue(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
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
			AddAction(new TutorialActionDialog(new TutorialDialog[4]
			{
				new TutorialDialog("Lucius", StringLocalisation.Localise("STRING_QUEST30_PAGE5_OUTRO_01")),
				new TutorialDialog("Emelia", StringLocalisation.Localise("STRING_QUEST30_PAGE5_OUTRO_02")),
				new TutorialDialog("Robin", StringLocalisation.Localise("STRING_QUEST30_PAGE5_OUTRO_03")),
				new TutorialDialog("Sara", StringLocalisation.Localise("STRING_QUEST30_PAGE5_OUTRO_04"))
			}, null, false, true, false, false, true));
		}

		private void OnRewardGranted(MissionReward reward)
		{
			// Rewards of other difficulty levels, or rewards during any other current quest
			// mission, leave the step waiting.
			if (reward.level == DifficultyLevel.Quest && MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID == 31)
			{
				TriggerStep();
			}
		}
	}
}
