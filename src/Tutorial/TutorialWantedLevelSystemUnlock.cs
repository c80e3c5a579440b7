/*
 * Map step that introduces the wanted level system when the start scene is entered and the system
 * can be enabled. While it runs, map input is disabled. The actions wait one second, move to the
 * castle anchor, play a soldier line at map location 10, then a sheriff line. They unlock the
 * system, move to the Darkwood anchor and end with a three-line pausing dialog. OnExit restores
 * map input and clears the highlight.
 */
using UnityEngine;
using System;

namespace Tutorial
{
	public class TutorialWantedLevelSystemUnlock : TutorialDynamicStep
	{
		public TutorialWantedLevelSystemUnlock( string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit )
			: base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
		}

		public override void OnSceneEnter( string sceneName )
		{
			// Does not call base.OnSceneEnter, so the trigger depends only on these two checks.
			if( sceneName == m_startScene && MonoSingleton<App>.Instance.MissionManager.WantedLevelSystem.CanBeEnabled)
			{
				TriggerStep();
			}
		}

		protected override void BeginStep()
		{
			base.BeginStep();
			MapController.GetInstance().EnableInputs = false;
		}

		public override void OnExit( OBROFENState nextState )
		{
			MapController.GetInstance().EnableInputs = true;
			MonoSingleton<App>.Instance.TutorialManager.DisableHighlight(Vector3.zero);
		}

		protected override void CreateActionList()
		{
			// TimeSpan(0, 0, 1) is one second.
			AddAction( new Tutorial.TutorialActionWait( new TimeSpan( 0, 0, 1 ) ) );
			AddAction( new Tutorial.TutorialActionMapCamera( "CameraZoomAnchor_Castle" ) );

			if( MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MapLocationID.ToInt() == 10 )
			{
				AddAction( new Tutorial.TutorialActionDialog( new Tutorial.TutorialDialog[] { new Tutorial.TutorialDialog( "ui_portrait_sheriffsmen", StringLocalisation.Localise("STRING_NAME_SOLDIER"), StringLocalisation.Localise("STRING_TUTORIAL_WANTED_1")) }, null, false, false, false, false, false ));
			}
			AddAction( new Tutorial.TutorialActionDialog( new Tutorial.TutorialDialog[] { new Tutorial.TutorialDialog( "ui_portrait_sheriff", StringLocalisation.Localise("STRING_SHERIFF_BLACKTHORNE"), StringLocalisation.Localise("STRING_TUTORIAL_WANTED_2")) }, null, false, false, false, false, false ) );
			// The system is unlocked after both introduction dialogs and before the camera moves
			// on.
			AddAction( new Tutorial.TutorialActionUnlockWantedLevelSystem());
			AddAction( new Tutorial.TutorialActionMapCamera("CameraZoomAnchor_Darkwood") );
			AddAction( new Tutorial.TutorialActionDialog( new Tutorial.TutorialDialog[] 
			{ 
				new Tutorial.TutorialDialog( "Lucius", StringLocalisation.Localise("STRING_TUTORIAL_WANTED_3") ), 
				new Tutorial.TutorialDialog( "Turk", StringLocalisation.Localise("STRING_TUTORIAL_WANTED_4") ), 
				new Tutorial.TutorialDialog( "Robin", StringLocalisation.Localise("STRING_TUTORIAL_WANTED_5") )
			}, null, false, false, true, false, false ));
		}
	}
}
