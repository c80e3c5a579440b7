using System;

/// <summary>
/// The intro battle's side of the app: IntroUIDestroyed is raised once the intro's title screen
/// has gone, which is when the intro mission starts its music.
/// </summary>
public static class IntroBattleState
{
	public static Action IntroUIDestroyed;
}
