/*
 * Shows a two-line dialogue when the troop selection panel opens for location "4" while any
 * untrained character exists. Selecting a quest mission at another location detaches the handler
 * and completes the step. OnEnter begins the step straight away and the end of the dialogue
 * cancels it, so the still-attached handler can trigger it again on a later panel opening.
 */
namespace Tutorial
{
	public class TutorialRestrictionTroopSelectionNotTrainedStep : TutorialDynamicStep
	{
		public TutorialRestrictionTroopSelectionNotTrainedStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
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
			// The index is not compared with the list count; the single dialogue action finishing
			// is enough to cancel.
			MonoSingleton<App>.Instance.TutorialManager.CancelTutorialStep(this);
		}

		protected override void CreateActionList()
		{
			AddAction(new TutorialActionDialog(new TutorialDialog[2]
			{
				new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_VILLAGERNEEDSTRAINING1")),
				new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_VILLAGERNEEDSTRAINING2"))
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
				// Raider count and wood are not consulted here, only whether the untrained list is
				// non-empty.
				if (MonoSingleton<App>.Instance.CharacterManager.ListUntrainedCharacters().Count > 0)
				{
					TriggerStep();
				}
			}
			else if (MapController.GetInstance().SelectedLevel.MarkerMission.IsQuestMission)
			{
				TroopsSelectionPanel.OnTroopSelectionPanelOpened -= OnTroopSelectionPanelOpened;
				MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
			}
		}
	}
}
