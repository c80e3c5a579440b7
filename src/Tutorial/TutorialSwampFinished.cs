/*
 * Plays a five-line conversation after a quest-level reward is granted while the current quest
 * mission's ID is 25. The reward handler is added in Initialise and removed in Finalise.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialSwampFinished : TutorialDynamicStep
	{
		public TutorialSwampFinished (string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{

		}

		public override void Initialise ()
		{
			MissionRewardsManager.OnRewardGranted += OnRewardGranted;
		}

		public override void Finalise ()
		{
			MissionRewardsManager.OnRewardGranted -= OnRewardGranted;
		}

		protected override void CreateActionList ()
		{
			AddAction( new TutorialActionDialog( new TutorialDialog [] {
				new TutorialDialog("Robin",StringLocalisation.Localise("STRING_QUEST24_OLDOAK_ROBIN1")),
				new TutorialDialog("Wakaba",StringLocalisation.Localise("STRING_QUEST24_OLDOAK_WAKABA1")),
				new TutorialDialog("Emelia",StringLocalisation.Localise("STRING_QUEST24_OLDOAK_EMELIA1")),
				new TutorialDialog("Lucius",StringLocalisation.Localise("STRING_QUEST24_OLDOAK_LUCIUS1")),
				new TutorialDialog("Turk",StringLocalisation.Localise("STRING_QUEST24_OLDOAK_TURK1"))
            },
            null, false, true, false, false, true));
		}

		void OnRewardGranted(MissionReward reward)
		{
			// Both conditions are needed: rewards at other difficulty levels, or during other
			// quest missions, are ignored.
			if(reward.level == DifficultyLevel.Quest && MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID == 25)
			{
				// The handler stays subscribed until Finalise, so each qualifying reward calls
				// TriggerStep again.
				TriggerStep();
			}
		}
	}
}
