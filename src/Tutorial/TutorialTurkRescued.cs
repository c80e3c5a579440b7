/*
 * Plays a short conversation after the reward with ID "Turk" is granted. The handler unsubscribes
 * on its first match, so the step triggers only once. If the character "Turk" already exists at
 * Initialise, the step is flagged to wait for its start scene.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialTurkRescued : TutorialDynamicStep
	{
		public TutorialTurkRescued(string name, string [] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			m_forceTrigger = true;
		}
		
		public override void Initialise ()
		{
			MissionRewardsManager.OnRewardGranted += OnRefugeeRewardGranted;
			// only starts when Turk has been resued, to prevent the tutorial triggering even when the player doesn't have Turk
			if(MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Turk") != null)
			{
				// The event subscription above is made either way, so the reward can still trigger
				// the step.
				IsWaitingForStart = true;
			}
		}
		
		public override void Finalise ()
		{
			MissionRewardsManager.OnRewardGranted -= OnRefugeeRewardGranted;
		}
		
		protected override void CreateActionList ()
		{
			AddAction( new TutorialActionDialog( new TutorialDialog [] { new TutorialDialog("Turk", StringLocalisation.Localise("STRING_ALCHEMIST_SURRENDER_3")),
				new TutorialDialog("Brunel", StringLocalisation.Localise("STRING_ALCHEMIST_SURRENDER_4"))},
			                                    null, false, true, false, false, true ) );
			
		}

		public override void OnExit (OBROFENState nextState)
		{
			base.OnExit (nextState);
		}
		
		private void OnRefugeeRewardGranted(MissionReward reward)
		{
			if(reward.rewardID == "Turk")
			{
				// Unsubscribing before triggering stops a repeated grant from starting the step
				// twice.
				MissionRewardsManager.OnRewardGranted -= OnRefugeeRewardGranted;
				TriggerStep();
			}
		}
	}
}
