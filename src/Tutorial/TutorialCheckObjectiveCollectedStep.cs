/*
 * Reminds the player about objective 1000 when they try to leave the tree while it is still
 * current. It does this by dropping the leave request and triggering a forced step that frames the
 * Fletcher building and shows one reminder dialog. When the actions end, the step completes and
 * unhooks its handlers only if objective 1000 is no longer current. Otherwise it pulses the
 * objectives indicator, cancels itself and rewinds so it can fire again. Completing objective 1000
 * also completes the step and stops the pulse.
 */
namespace Tutorial
{
	public class TutorialCheckObjectiveCollectedStep : TutorialDynamicStep
	{
		private const int PreparationObjectiveID = 1000;

		public TutorialCheckObjectiveCollectedStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			// TriggerStep passes this flag to TutorialManager.TriggerDynamicStep.
			m_forceTrigger = true;
		}

		public override void Initialise()
		{
			base.Initialise();

			// These handlers stay attached across the rewind in OnActionComplete, so the step can
			// retrigger; only the completed branch there removes them.
			MonoSingleton<App>.Instance.LRPlayer.OnPlayerReadyToLeaveTree += OnPlayerReadyToLeaveTree;
			ObjectiveManager.OnObjectiveCompleted += OnObjectiveCompleted;
		}

		public override void Finalise()
		{
			base.Finalise();

			if(MonoSingleton<App>.Instance != null && MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar != null)
			{
				MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.StopLoopingObjectivesPulsingAnimation();
			}
		}

		void OnPlayerReadyToLeaveTree()
		{
			if(MonoSingleton<App>.Instance.ObjectiveManager.CurrentObjective != null && MonoSingleton<App>.Instance.ObjectiveManager.CurrentObjective.ID == PreparationObjectiveID)
			{
				// The leave request is answered with false before the reminder runs.
				MonoSingleton<App>.Instance.LRPlayer.NoteReadyToLeaveTree(false);

				TriggerStep();
			}
		}

		void OnObjectiveCompleted(Objective obj, int step)
		{
			// Completion by objective ID alone, whether or not the actions are running; stopping
			// the pulse undoes the animation started in the rewind branch below.
			if(obj.ID == PreparationObjectiveID)
			{
				MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
				MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.StopLoopingObjectivesPulsingAnimation();
			}
		}

		protected override void CreateActionList()
		{
			AddAction(new TutorialActionBuildingCamera(Building.eBuildingType.eFletcher));
			AddAction(new TutorialActionDialog(new TutorialDialog[]{new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_WAKABA_LEVELUP2_REMIND"))}, null, false, false, false, false, false));
		}

		protected override void OnActionComplete ()
		{
			base.OnActionComplete ();

			//Have we passed all the actions?
			if(CurrentAction == null)
			{
				// A null current objective counts as no longer on objective 1000, so the step
				// completes.
				if(MonoSingleton<App>.Instance.ObjectiveManager.CurrentObjective == null || MonoSingleton<App>.Instance.ObjectiveManager.CurrentObjective.ID != PreparationObjectiveID)
				{
					MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
					
					if(MonoSingleton<App>.Instance != null)
						MonoSingleton<App>.Instance.LRPlayer.OnPlayerReadyToLeaveTree -= OnPlayerReadyToLeaveTree;

					ObjectiveManager.OnObjectiveCompleted -= OnObjectiveCompleted;
				}
				else
				{
					MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.PlayLoopingObjectivesPulsingAnimation();

					//Skip this step and allow it to begin again..
					MonoSingleton<App>.Instance.TutorialManager.CancelTutorialStep(this);

					// Clearing these flags and setting the action index to 0 lets the next trigger
					// replay the actions from the first one.
					m_isComplete = false;
					Consumed = false;
					m_currentActionIndex = 0;
				}
			}
		}
	}
}
