/*
 * Plays a fixed set of dialogs passed in at construction as a forced dynamic step. The constructor
 * registers the step with the TutorialManager under its name, so the App instance and its manager
 * must exist when it is built.
 */
namespace Tutorial
{
	public class TutorialDynamicTreeDialogStep : TutorialDynamicStep
	{
		TutorialDialog[] m_dialogs;

		public TutorialDynamicTreeDialogStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit, TutorialDialog[] dialogs) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			m_dialogs = dialogs;
			m_forceTrigger = true;

			MonoSingleton<App>.Instance.TutorialManager.AddState(Name, this);
		}

		public override void OnExit(OBROFENState nextState)
		{
			base.OnExit(nextState);
		}

		protected override void CreateActionList()
		{
			base.CreateActionList();

			TutorialActionDialog dialogAction = new TutorialActionDialog(m_dialogs);
			dialogAction.PreLocalized = false;
			AddAction(dialogAction);
		}
	}
}
