/*
 * Shows the mission-requirements dialog each time the troop selection panel opens while
 * subscribed, with no further condition. Initialise subscribes, and OnExit and Finalise
 * unsubscribe. After running once, the step does not retrigger until Initialise is called again.
 */
namespace Tutorial
{
	public class TutorialTroopSelectionStep : TutorialDynamicStep
	{
		public TutorialTroopSelectionStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base (name, disableHUDs, startScene, enableHUDsOnExit)
		{
		}

		public override void Initialise()
		{
			TroopsSelectionPanel.OnTroopSelectionPanelOpened += OnTroopSelectionPanelOpened;
		}

		public override void Finalise()
		{
			TroopsSelectionPanel.OnTroopSelectionPanelOpened -= OnTroopSelectionPanelOpened;
		}

		protected override void CreateActionList()
		{
			AddAction(new TutorialActionDialog(new TutorialDialog[]{new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_MISSION_REQUIREMENTS0"))}));
		}

		public override void OnExit(OBROFENState nextState)
		{
			TroopsSelectionPanel.OnTroopSelectionPanelOpened -= OnTroopSelectionPanelOpened;

			base.OnExit(nextState);
		}

		private void OnTroopSelectionPanelOpened(TroopsSelectionPanel panel)
		{
			TriggerStep();
		}
	}
}
