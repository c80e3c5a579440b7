/*
 * Step that plays a three-line pausing dialog when a page mission starts, only if the mission
 * manager has in-game reviving of raiders enabled. The event subscription is made in Initialise
 * and removed in Finalise.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialIngameReviveUnlock : TutorialDynamicStep
	{
		public TutorialIngameReviveUnlock( string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit )
			: base( name, disableHUDs, startScene, enableHUDsOnExit )
		{
		}

		public override void Initialise()
		{
			base.Initialise();
			CombatController.OnPageMissionStarted += OnPageMissionStarted;
		}

		public override void Finalise()
		{
			base.Finalise();
			CombatController.OnPageMissionStarted -= OnPageMissionStarted;
		}

		private void OnPageMissionStarted()
		{
			if( MonoSingleton<App>.Instance.MissionManager.ReviveRaidersIngameEnable )
			{
				TriggerStep();
			}
		}

		protected override void CreateActionList()
		{
	        // The arguments give no close callback, completion after the last box, no camera move
	        // to the speaker, and the game paused while shown.
	        AddAction(new Tutorial.TutorialActionDialog( new Tutorial.TutorialDialog[] 
	        { 
	            new Tutorial.TutorialDialog( "Wakaba", StringLocalisation.Localise("STRING_QUEST9_INTRO1_WAKABA1") ),
	            new Tutorial.TutorialDialog( "Wakaba", StringLocalisation.Localise("STRING_QUEST9_INTRO1_WAKABA2") ),
	            new Tutorial.TutorialDialog( "Wakaba", StringLocalisation.Localise("STRING_QUEST9_INTRO1_WAKABA3") )
	        },
	        null, false, false, true, false, false ) );
		}
	}
}
