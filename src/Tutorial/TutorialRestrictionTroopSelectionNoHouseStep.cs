/*
 * Shows a two-line dialogue when the troop selection panel opens for location "4" with fewer than
 * three raiders and some wood, and completes itself once a quest mission elsewhere is selected.
 * Entering the step starts it at once. Finishing the dialogue cancels rather than completes it, so
 * the panel handler stays attached and can trigger it again.
 */
namespace Tutorial
{
	public class TutorialRestrictionTroopSelectionNoHouseStep : TutorialDynamicStep
	{
		public TutorialRestrictionTroopSelectionNoHouseStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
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

		public override void OnEnter(OBROFENState previousState, params object[] args)
		{
			base.OnEnter(previousState, args);
			BeginStep();
		}

		protected override void OnActionComplete()
		{
			if (CurrentAction != null)
			{
				CurrentAction.OnExit();
			}
			m_currentActionIndex++;
			MonoSingleton<App>.Instance.TutorialManager.CancelTutorialStep(this);
		}

		protected override void CreateActionList()
		{
			AddAction(new TutorialActionDialog(new TutorialDialog[2]
			{
				new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_VILLAGERHOUSEMOVEINANDTRAIN1")),
				new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_VILLAGERHOUSEMOVEINANDTRAIN2"))
			}));
		}

		public override void OnExit(OBROFENState nextState)
		{
			base.OnExit(nextState);
		}

		private void OnTroopSelectionPanelOpened(TroopsSelectionPanel panel)
		{
			if (MapController.GetInstance().SelectedLevel.MarkerMission.MapLocationID == "4")
			{
				// Example: two raiders and 5 wood trigger this step. Two raiders and 0 wood do
				// not, and match the check in TutorialRestrictionTroopSelectionNoWood instead.
				if (MonoSingleton<App>.Instance.CharacterManager.ListRaiders(true).Count < 3 && MonoSingleton<App>.Instance.LRPlayer.Currencies.Wood != 0)
				{
					TriggerStep();
				}
			}
			else if (MapController.GetInstance().SelectedLevel.MarkerMission.IsQuestMission)
			{
				// Choosing a quest mission elsewhere detaches the handler and completes the step.
				TroopsSelectionPanel.OnTroopSelectionPanelOpened -= OnTroopSelectionPanelOpened;
				MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
			}
		}
	}
}
