/*
 * Plays a four-line dialogue when a quest-level reward is granted while the current quest mission
 * has ID 34. The handler is added in Initialise and removed in Finalise, and stays attached
 * between those calls.
 */
namespace Tutorial
{
	public class TutorialEndOfQuest33Dialougue : TutorialDynamicStep
	{
		public TutorialEndOfQuest33Dialougue(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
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
				new TutorialDialog("Emelia", StringLocalisation.Localise("STRING_QUEST33_OLDOAK_01")),
				new TutorialDialog("Emelia", StringLocalisation.Localise("STRING_QUEST33_OLDOAK_02")),
				new TutorialDialog("Turk", StringLocalisation.Localise("STRING_QUEST33_OLDOAK_03")),
				new TutorialDialog("Robin", StringLocalisation.Localise("STRING_QUEST33_OLDOAK_04"))
			}, null, false, true, false, false, true));
		}

		private void OnRewardGranted(MissionReward reward)
		{
			// Rewards at other difficulty levels, or during other quest missions, are ignored.
			if (reward.level == DifficultyLevel.Quest && MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID == 34)
			{
				TriggerStep();
			}
		}
	}
}
