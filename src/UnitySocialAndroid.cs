/*
 * Adapts the SocialPlatform base to Google Play Games. Authentication runs asynchronously: its
 * callback sets m_isAuthenticated, saves "Accepted" or "Cancelled" under the "LoginPlayServices"
 * preference key, raises playerAuthenticated or playerFailedToAuthenticate, and after success
 * loads achievements into ProcessAchievements. The reporting and UI methods forward straight to
 * PlayGamesPlatform.Instance without checking the flag. Finalise clears only the local flag.
 */
using System;
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

public class UnitySocialAndroid : SocialPlatform
{
    private bool m_isAuthenticated;

	public UnitySocialAndroid () 
	{
	}
	public override void Initialise()
	{
	}
	
	public override void Finalise()
	{
		// Resets the local flag, so IsPlayerAuthenticated reports false until a later
		// authentication succeeds.
		m_isAuthenticated = false;
	}

    /// <summary>
    /// Records the same Accepted or Cancelled preference as the authentication callback, but
    /// touches no instance state and raises no events.
    /// </summary>
    static Action<bool> uf = (bool success) =>
    {
        if (success)
        {
            PlayerPrefs.SetString("LoginPlayServices", "Accepted");
            
            PlayerPrefs.Save();
        }
        else
        {
            PlayerPrefs.SetString("LoginPlayServices", "Cancelled");
            PlayerPrefs.Save();
        }

    };
    public override void AuthenticateLocalPlayer()
    {  
        // Returns at once; the lambda runs later, so IsPlayerAuthenticated stays at its previous
        // value until the result arrives.
        GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool success) =>
                                                                    {
            // Continue with Play Games Services
                                                                        if (success)
                                                                        {
                                                                            PlayerPrefs.SetString("LoginPlayServices", "Accepted");

                                                                            // Save writes the preference to storage now, so the
                                                                            // outcome persists even if the app stops before
                                                                            // PlayerPrefs would otherwise be saved.
                                                                            PlayerPrefs.Save();
                                                                            m_isAuthenticated = true;
                                                                            // The event is raised only if it has subscribers,
                                                                            // which avoids a NullReferenceException when none
                                                                            // are attached.
                                                                            if (playerAuthenticated != null)
                                                                                playerAuthenticated();
                                                                        }
                                                     
                                                                        else
                                                                        {
                                                                            PlayerPrefs.SetString("LoginPlayServices", "Cancelled");
                                                                            PlayerPrefs.Save();
                                                                            m_isAuthenticated = false;
                                                                            // Subscribers always receive the fixed text
                                                                            // "AuthError", not a reason supplied by Play Games.
                                                                            if (playerFailedToAuthenticate != null)
                                                                              playerFailedToAuthenticate("AuthError");
                                                                        }
                                                                        // The flag was just set in this callback, so
                                                                        // achievements load only after a successful sign-in.
                                                                        if (m_isAuthenticated)
                                                                        {
                                                                            GooglePlayGames.PlayGamesPlatform.Instance.LoadAchievements(
                                                                                       ProcessAchievements);
                                                                        }
                                                                   

        });
    }
	
	public override bool IsPlayerAuthenticated()
	{
		// Reflects the most recent authentication callback or Finalise call, whichever came last.
		return m_isAuthenticated;
	}
	
	public override void ReportAchievement(string identifier, float percent)
	{
        // The identifier and percent are passed on unchanged, and the callback takes no action on
        // either outcome.
        GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(identifier,percent,(bool success) =>
                                                                   {
            // handle success or failure
                                                                       if (success)
                                                                       {
                                                                       }
                                                                       else
                                                                       {
                                                                       }
                                                                                  
        });
    }
    private void ProcessAchievements(IAchievement[] cache)
    {
        foreach (var achievement in cache)
        {

        }
    }

    public override void ShowLeaderboardUI()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
    }

    public override void ShowAchievementUI()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    public override void ReportScore(long score, string leaderboardID)
    {
        // The score goes to the caller's leaderboard id, and the empty callback discards the
        // result.
        GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(score, leaderboardID, (bool success) => {
        });
        
    }
}
