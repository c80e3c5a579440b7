/*
 * Base for tutorial steps started by game events rather than a fixed order. Subclasses subscribe
 * to events in Initialise and unsubscribe in Finalise. They call TriggerStep to hand themselves to
 * the TutorialManager with ForceTrigger. IsWaitingForStart defers a trigger until OnSceneEnter
 * reports the start scene. OnEnter hooks menu-open callbacks and builds actions, and OnExit
 * unhooks them and clears the actions.
 */
namespace Tutorial
{
	public class TutorialDynamicStep : TutorialStep
	{
		public TutorialDynamicStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			IsLowPriority = false;
			IsWaitingForStart = false;
		}

		public bool Consumed { get; set; }
		public bool IsWaitingForStart { get; set; }
		public bool IsLowPriority { get; set; }

		protected bool m_forceTrigger;
		public bool ForceTrigger { get { return m_forceTrigger; } }

		public virtual void Cancel()
		{
			if (CurrentAction != null)
			{
				CurrentAction.Cancel();
			}
		}

		public override void OnEnter(OBROFENState previousState, params object[] args)
		{
			if (MenuManager.Instance != null)
			{
				MenuManager.Instance.OnMenuOpenCallback += OnMenuOpen;
			}

			// Actions are built at entry, not in the constructor, so subclasses can use state
			// gathered by their event handlers, such as a recorded character or slot.
			if (m_actionList.Count == 0)
			{
				CreateActionList();
			}

			base.OnEnter(previousState, args);
		}

		public override void OnExit(OBROFENState nextState)
		{
			if (MenuManager.Instance != null)
			{
				MenuManager.Instance.OnMenuOpenCallback -= OnMenuOpen;
			}

			ClearActions();

			base.OnExit(nextState);
		}

		public virtual void Initialise() { }

		public virtual void OnSceneEnter(string sceneName)
		{
			if (IsWaitingForStart && sceneName == m_startScene)
			{
				TriggerStep();
				// Clearing the flag after triggering stops a later entry into the same scene from
				// triggering again.
				IsWaitingForStart = false;
			}
		}

		protected virtual void CreateActionList() { }

		protected void TriggerStep()
		{
			MonoSingleton<App>.Instance.TutorialManager.TriggerDynamicStep(this, m_forceTrigger);
		}

		public virtual void Finalise() { }
	}
}
