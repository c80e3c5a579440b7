/*
 * Shows a three-line dialogue when the troop selection panel opens for location "4" while wood is
 * zero and fewer than three raiders are listed. Selecting a quest mission at another location
 * completes the step. Entering the step begins it immediately, and the end of the dialogue cancels
 * it, leaving the panel handler attached so a later opening can trigger it again.
 */
namespace Tutorial
{
	public class TutorialRestrictionTroopSelectionNoWood : TutorialDynamicStep
	{
		public TutorialRestrictionTroopSelectionNoWood(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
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
			// Cancels without checking the index against the list count. The list holds a single
			// dialogue action, so its first completion ends the run.
			MonoSingleton<App>.Instance.TutorialManager.CancelTutorialStep(this);
		}

		protected override void CreateActionList()
		{
			AddAction(new TutorialActionDialog(new TutorialDialog[3]
			{
				new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_VILLAGERNOWOOD1")),
				new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_VILLAGERNOWOOD2")),
				new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_VILLAGERNOWOOD3"))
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
				// Example: 0 wood with two raiders triggers the step. 0 wood with three raiders,
				// or any wood, does not.
				if (MonoSingleton<App>.Instance.LRPlayer.Currencies.Wood == 0 && MonoSingleton<App>.Instance.CharacterManager.ListRaiders(true).Count < 3)
				{
					TriggerStep();
				}
			}
			else if (MapController.GetInstance().SelectedLevel.MarkerMission.IsQuestMission)
			{
				// Non-quest missions elsewhere leave the handler attached.
				TroopsSelectionPanel.OnTroopSelectionPanelOpened -= OnTroopSelectionPanelOpened;
				MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
			}
		}
	}
}
