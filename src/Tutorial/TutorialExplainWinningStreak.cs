/*
 * Step that explains the winning streak. It listens to wanted-level updates and marks itself
 * waiting for start whenever the level is 3, or already at initialisation if the wanted level is
 * at its maximum. It then plays a four-line dialog without moving the camera to the speaker.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialExplainWinningStreak : TutorialDynamicStep
	{
		public TutorialExplainWinningStreak( string name, string[] disableHUDs, string startScene, bool enableHUDsOnExit )
			: base(name, disableHUDs, startScene, enableHUDsOnExit)
		{
		}

		public override void Initialise()
		{
			base.Initialise();
			WantedLevelSystem.OnWantedLevelUpdated += OnWantedLevelUpdated;

			if( MonoSingleton<App>.Instance.MissionManager.WantedLevelSystem.IsAtMaxLevel )
			{
				IsWaitingForStart = true;
			}
		}

		public override void Finalise()
		{
			base.Finalise();
			WantedLevelSystem.OnWantedLevelUpdated -= OnWantedLevelUpdated;
		}


		protected override void CreateActionList()
		{
			base.CreateActionList();
	        AddAction( new Tutorial.TutorialActionDialog( new Tutorial.TutorialDialog[]
			{ 
				new Tutorial.TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_WANTED_STREAK_1")),
				new Tutorial.TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_WANTED_STREAK_2")),
				new Tutorial.TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_WANTED_STREAK_3")),
				new Tutorial.TutorialDialog("Wakaba", StringLocalisation.Localise("STRING_TUTORIAL_WANTED_STREAK_4"))
			}, false, false ) );
		}

		private void OnWantedLevelUpdated(int level)
		{
			if( level == 3 )
			{
				IsWaitingForStart = true;
			}
			else
			{
				// Any other level clears the flag, so a level that leaves 3 before the step starts
				// withdraws the pending start.
				IsWaitingForStart = false;
			}
		}
	}
}
