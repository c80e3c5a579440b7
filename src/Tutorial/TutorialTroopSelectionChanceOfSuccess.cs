/*
 * Intercepts the raid button on the troop selection panel. When the quest's chance of success is
 * below 0.75, it runs an explanatory dialog instead of the raid. Otherwise the raid proceeds as
 * normal. The hook is reinstalled on every panel opening until the step first triggers; then both
 * hook and subscription are removed.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialTroopSelectionChanceOfSuccess : TutorialDynamicStep
	{
		public TutorialTroopSelectionChanceOfSuccess(string name, string [] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			
		}

		public override void Initialise ()
		{
			TroopsSelectionPanel.OnTroopSelectionPanelOpened += OnTroopSelectionPanelOpened;
		}

		public override void Finalise ()
		{
			TroopsSelectionPanel.OnTroopSelectionPanelOpened -= OnTroopSelectionPanelOpened;
		}
		
		private void OnTroopSelectionPanelOpened(TroopsSelectionPanel panel)
		{
			// Replaces the panel's raid handling with this step's check for this opening of the
			// panel.
			panel.HookRaidButton = OnRaidButtonClicked;
		}
		
		/// <summary>
		/// Example: a chance of 0.6 triggers the step and the raid does not start; 0.8 calls
		/// ValidateRaid and the raid goes ahead.
		/// </summary>
		private void OnRaidButtonClicked(TroopsSelectionPanel panel)
		{
			// if below 75% chance of success, trigger the tutorial
			if(MonoSingleton<App>.Instance.LRPlayer.QuestChanceOfSuccess < 0.75f)
			{
				// Clearing the hook and the subscription means later raids are never intercepted
				// again.
				panel.HookRaidButton = null;
				TroopsSelectionPanel.OnTroopSelectionPanelOpened -= OnTroopSelectionPanelOpened;
				TriggerStep();
			}
			else
			{
				// else continue with the attempt
				panel.ValidateRaid();
			}
		}

		protected override void CreateActionList ()
		{
			AddAction( new TutorialActionDialog( new TutorialDialog [] { new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_READY_BAR_WAKABA_01")),
				new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_READY_BAR_WAKABA_02")),
				new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_READY_BAR_WAKABA_03"))},
			                                    null, false));
		}
	}
}
