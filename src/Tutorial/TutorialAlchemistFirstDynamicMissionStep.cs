/*
 * Shows one dialog at the first page mission start after the step has been triggered on its start
 * scene with a "Turk" hero present in combat. OnSceneEnter decides whether to trigger, BeginStep
 * subscribes to the mission-start event, and closing the dialog completes the step. OnExit drops
 * the subscription so it never outlives the step.
 */
namespace Tutorial
{
	public class TutorialAlchemistFirstDynamicMissionStep : TutorialDynamicStep
	{
		public TutorialAlchemistFirstDynamicMissionStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
			IsLowPriority = true;
			IsWaitingForStart = true;
		}

		public override void OnSceneEnter(string sceneName)
		{
			if (sceneName == m_startScene)
			{
				Mission lastStartedMission = MonoSingleton<App>.Instance.MissionManager.LastStartedMission;
				// A quest mission at map location "10" suppresses the trigger for this scene.
				bool isLocationQuestMission = lastStartedMission.MapLocationID == "10" && lastStartedMission.IsQuestMission;
				if (!isLocationQuestMission)
				{
					CombatController combatController = CombatController.GetInstance();
					if (combatController.GetHero("Turk") != null)
					{
						TriggerStep();
					}
				}
			}
		}

		private void OnMissionStarted()
		{
			// Events that arrive before the step has started are ignored, and the handler stays
			// attached.
			if (!HasStarted)
			{
				return;
			}
			CombatController.OnPageMissionStarted -= OnMissionStarted;
			MenuManager.Instance.ShowDialogBox(StringLocalisation.Localise("STRING_TUTORIAL_TURK_DYNAMIC_HEAL"), "Turk", OnDialog1Closed, false, true, false, false, false);
		}

		private void OnDialog1Closed()
		{
			MonoSingleton<App>.Instance.TutorialManager.OnTutorialStepComplete(this);
		}

		public override void OnExit(OBROFENState nextState)
		{
			base.OnExit(nextState);
			CombatController.OnPageMissionStarted -= OnMissionStarted;
		}

		protected override void BeginStep()
		{
			base.BeginStep();
			CombatController.OnPageMissionStarted += OnMissionStarted;
		}
	}
}
