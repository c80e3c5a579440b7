using System;

/// <summary>
/// The platform's game service (sign-in, achievements, leaderboards), one implementation per
/// platform.
/// </summary>
public abstract class SocialPlatform
{
	public Action playerAuthenticated;
	public Action<string> playerFailedToAuthenticate;

	public abstract void Initialise();
	public abstract void Finalise();
	public abstract void AuthenticateLocalPlayer();
	public abstract bool IsPlayerAuthenticated();
	public abstract void ReportAchievement(string identifier, float percent);
	public abstract void ShowLeaderboardUI();
	public abstract void ShowAchievementUI();
	public abstract void ReportScore(long score, string leaderboardID);
}
