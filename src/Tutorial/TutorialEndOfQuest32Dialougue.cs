/*
 * Plays a four-line dialogue and, once the step is recorded as completed, marks the "Emelia"
 * character captured and refreshes the training classes of every TrainingBuilding. No events are
 * hooked. The step is set to wait for start when a scene is entered while the current quest
 * mission has ID 33.
 */
using System.Collections.Generic;

namespace Tutorial
{
	public class TutorialEndOfQuest32Dialougue : TutorialDynamicStep
	{
		public TutorialEndOfQuest32Dialougue(string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit) : base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
		}

		public override void Initialise()
		{
		}

		public override void Finalise()
		{
		}

		protected override void CreateActionList()
		{
			AddAction(new TutorialActionDialog(new TutorialDialog[4]
			{
				new TutorialDialog("Sara", StringLocalisation.Localise("STRING_QUEST32_OLDOAK_01")),
				new TutorialDialog("Emelia", StringLocalisation.Localise("STRING_QUEST32_OLDOAK_02")),
				new TutorialDialog("Robin", StringLocalisation.Localise("STRING_QUEST32_OLDOAK_03")),
				new TutorialDialog("Emelia", StringLocalisation.Localise("STRING_QUEST32_OLDOAK_04"))
			}, null, false, true, false, false, true));
		}

		public override void OnSceneEnter(string sceneName)
		{
			if (MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID == 33)
			{
				// Set before base.OnSceneEnter so the base logic already sees the flag; for any
				// other mission ID the flag is left as it was.
				IsWaitingForStart = true;
			}
			base.OnSceneEnter(sceneName);
		}

		public override void OnExit(OBROFENState nextState)
		{
			base.OnExit(nextState);
			// Checked after base.OnExit, so leaving the step without it being recorded as
			// completed leaves the character and buildings unchanged.
			if (MonoSingleton<App>.Instance.TutorialManager.IsDynamicTutorialCompleted(name))
			{
				MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Emelia").IsCaptured = true;
				MonoSingleton<App>.Instance.CharacterManager.GetCharacter("Emelia").m_StateMachine.GotoCapturedState();
				List<TrainingBuilding> allBuildings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetAllBuildings<TrainingBuilding>();
				for (int i = 0; i < allBuildings.Count; i++)
				{
					allBuildings[i].UpdateAvailableTrainingClasses();
				}
			}
		}
	}
}
