/*
 * Shows one mission-requirements dialog when the troop selection panel opens. Initialise
 * subscribes to the panel-opened event. Entering the step also listens for mission expiry and
 * starts the actions at once through BeginStep. If the mission marked on the selected map level
 * expires meanwhile, the dialog box is closed. OnExit and Finalise both remove the handlers.
 */
namespace Tutorial
{
	public class TutorialFirstTroopSelectionStep : TutorialDynamicStep
	{
		public TutorialFirstTroopSelectionStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base (name, disableHUDs, startScene, enableHUDsOnExit)
		{
		}

		public override void Initialise()
		{
			TroopsSelectionPanel.OnTroopSelectionPanelOpened += OnTroopSelectionPanelOpened;
		}

		public override void Finalise()
		{
			TroopsSelectionPanel.OnTroopSelectionPanelOpened -= OnTroopSelectionPanelOpened;
			MissionManager.OnMissionTimeExpired -= OnMissionTimeExpired;
		}

		public override void OnEnter(OBROFENState previousState, params object[] args)
		{
			base.OnEnter(previousState, args);

			MissionManager.OnMissionTimeExpired += OnMissionTimeExpired;
			BeginStep();
		}

		protected override void CreateActionList()
		{
			AddAction(new TutorialActionDialog(new TutorialDialog[]{new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_MISSION_REQUIREMENTS0"))}));
		}

		public override void OnExit(OBROFENState nextState)
		{
			// Dropping the panel-opened handler here means the step will not retrigger after
			// running until Initialise subscribes it again.
			TroopsSelectionPanel.OnTroopSelectionPanelOpened -= OnTroopSelectionPanelOpened;
			MissionManager.OnMissionTimeExpired -= OnMissionTimeExpired;

			base.OnExit(nextState);
		}

		void OnMissionTimeExpired(Mission m, MissionSlot slot)
		{
			// Reference comparison: only expiry of the mission shown on the selected level closes
			// the dialog.
			if(MapController.GetInstance() != null && MapController.GetInstance().SelectedLevel.MarkerMission == m)
			{
				MenuManager.Instance.CloseDialogBox();
			}
		}

		private void OnTroopSelectionPanelOpened(TroopsSelectionPanel panel)
		{
			TriggerStep();
		}
	}
}
