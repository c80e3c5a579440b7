/*
 * Waits for objective 0 to complete, then shows a dialog, highlights the Goals element on the
 * objectives popup and waits for the objectives menu to close. If rewards are already waiting at
 * Initialise, or the objective completes outside the start scene, IsWaitingForStart defers the
 * trigger to OnSceneEnter. In the start scene the step triggers at once.
 */
namespace Tutorial
{
	public class TutorialCollectObjectiveStep : TutorialDynamicStep
	{
		private const int FirstObjectiveID = 0;

		public TutorialCollectObjectiveStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
		}

		protected override void CreateActionList()
		{
			AddAction(new TutorialActionDialog(new TutorialDialog[] {new TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_OBJECTIVES_COLLECT"))}, null, false, true, false, false, false));
			AddAction(new TutorialActionHighlightUIElement("Goals", MenuManager.eMenus.ePopupObjectives, new UnityEngine.Vector3(0, 0, 180)));
			AddAction(new TutorialActionObjectivesClosed());
		}

		public override void Initialise()
		{
			ObjectiveManager.OnObjectiveCompleted += OnObjectiveCompleted;

			if(MonoSingleton<App>.Instance.ObjectiveManager.GetNumberOfRewardsToCollect() > 0)
			{
				IsWaitingForStart = true;
			}
		}

		public override void Finalise()
		{
			ObjectiveManager.OnObjectiveCompleted -= OnObjectiveCompleted;
		}

		private void OnObjectiveCompleted(Objective obj, int step)
		{
			if (obj.ID == FirstObjectiveID)
			{
				// Outside the start scene the trigger is left to OnSceneEnter, which fires it on
				// entering m_startScene.
				if(!MonoSingleton<App>.Instance.IsInState(m_startScene))
				{
					IsWaitingForStart = true;
				}
				else
				{
					TriggerStep();
				}
			}
		}
	}
}
