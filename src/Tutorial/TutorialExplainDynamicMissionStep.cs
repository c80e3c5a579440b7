namespace Tutorial
{
	public class TutorialExplainDynamicMissionStep : TutorialDynamicStep
	{	
		private const int DynamicMissionObjectiveID = 1;

		public TutorialExplainDynamicMissionStep(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{

		}

		protected override void CreateActionList()
		{
			AddAction( new TutorialActionDialog( new TutorialDialog[] { new TutorialDialog( "Brunel", StringLocalisation.Localise("STRING_TUTORIAL_DYNAMIC_MISSIONS_WAKABA1")),
					new TutorialDialog( "Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_DYNAMIC_MISSIONS_WAKABA2")),
					new TutorialDialog( "Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_DYNAMIC_MISSIONS_WAKABA3")) }, null, false, false, false, false, false));
		}

		public override void Initialise()
		{
			ObjectiveManager.CurrentObjectiveChanged += OnCurrentObjectiveChanged;

			// Covers objective 1 being current when the step is set up; later switches arrive
			// through the change event.
			if(MonoSingleton<App>.Instance.ObjectiveManager.CurrentObjective.Data.ObjectiveID == DynamicMissionObjectiveID &&
			   MonoSingleton<App>.Instance.MissionManager.GetDynamicMissionAtSlot(MissionSlot.One) == null)
			{
				OnCurrentObjectiveChanged(MonoSingleton<App>.Instance.ObjectiveManager.CurrentObjective);
			}
		}

		public override void Finalise()
		{
			ObjectiveManager.CurrentObjectiveChanged -= OnCurrentObjectiveChanged;
		}

		/// <summary>
		/// Unsubscribing again on entry ensures the objective-change handler cannot create a second
		/// mission once the step is running.
		/// </summary>
		public override void OnEnter (OBROFENState previousState, params object[] args)
		{
			base.OnEnter (previousState, args);

			//make sure we initialise once.
			ObjectiveManager.CurrentObjectiveChanged -= OnCurrentObjectiveChanged;
		}

		void OnCurrentObjectiveChanged(Objective obj)
		{
			// If slot one already holds a dynamic mission, nothing happens and the handler stays
			// subscribed.
			if(obj.Data.ObjectiveID == DynamicMissionObjectiveID &&
			   MonoSingleton<App>.Instance.MissionManager.GetDynamicMissionAtSlot(MissionSlot.One) == null)
			{
				// In the start scene the step triggers now; otherwise OnSceneEnter triggers it
				// later.
				if(MonoSingleton<App>.Instance.IsInState(m_startScene))
				{
					TriggerStep();		
				}
				else
				{
					IsWaitingForStart = true;
				}

				// The reward's map section comes from the current quest mission, so
				// CurrentQuestMission must be set here.
				MissionReward reward = new MissionReward(MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.GetMapSection(),
				                                                      RewardType.Wood,
				                                                      DifficultyLevel.Easy,
				                                                      false,
				                                                      5); // the first reward you get in the game is something small
				
				// The mission is stamped with the current game time from GameTimer.
				Mission mission = new Mission( false, "2", MonoSingleton<App>.Instance.GameTimer.GetTime(), 1, reward, -1, true);
				
				MonoSingleton<App>.Instance.MissionManager.SetDynamicMission( mission,  MissionSlot.One );

				// After one mission is placed, later objective changes no longer reach this
				// handler.
				ObjectiveManager.CurrentObjectiveChanged -= OnCurrentObjectiveChanged;
			}
		}
	}
}
