/*
 * Completes once the game timer shows at least the given delay since OnStart. The TimeSpan is kept
 * as float seconds, so a 1.5 s delay waits for GetSecondsSince to reach 1.5.
 */
using System;

namespace Tutorial
{
	public class TutorialActionWait : TutorialAction
	{
		float delayTotalSeconds;

		System.DateTime startTime;

		public TutorialActionWait (TimeSpan delay)
		{
			delayTotalSeconds = (float)delay.TotalSeconds;
		}

		public override void OnStart ()
		{
			base.OnStart ();
			startTime = MonoSingleton<App>.Instance.GameTimer.GetTime ();
		}

		public override void OnUpdate ()
		{
			base.OnUpdate ();
			if(MonoSingleton<App>.Instance.GameTimer.GetSecondsSince (startTime) >= delayTotalSeconds)
			{
				CompleteAction ();
			}
		}
	}
}
