/*
 * Plays an aftermath conversation after a reward is granted while the current quest mission's ID
 * is 20. The reward handler is added in Initialise and removed either on its first match or in
 * Finalise.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialLuciusCaptured : TutorialDynamicStep
	{
		public TutorialLuciusCaptured(string name, string [] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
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
			AddAction( new TutorialActionDialog( new TutorialDialog [] { new TutorialDialog("Turk", StringLocalisation.Localise("STRING_QUEST19_AFTERMATH_01")),
				new TutorialDialog("Emelia", StringLocalisation.Localise("STRING_QUEST19_AFTERMATH_02")),
				new TutorialDialog("Robin", StringLocalisation.Localise("STRING_QUEST19_AFTERMATH_03")),
				new TutorialDialog("Brunel", StringLocalisation.Localise("STRING_QUEST19_AFTERMATH_04")),
				new TutorialDialog("Brunel", StringLocalisation.Localise("STRING_QUEST19_AFTERMATH_05"))},
			                                    null, false, true, false, false, false ) );
		}
		
		/// <summary>
		/// The reward itself is not examined; only the current quest mission decides whether the
		/// step fires.
		/// </summary>
		private void OnRewardGranted(MissionReward reward)
		{
			// lucius capture mission
			if(MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID == 20)
			{
				// Removing the handler before triggering keeps further rewards from the same
				// mission from starting the step again.
				MissionRewardsManager.OnRewardGranted -= OnRewardGranted;
				TriggerStep();
			}
		}
	}
}
