// Stand-in for the Google Play games services plug-in (sign-in, achievements, leaderboards). Nobody
// is signed in: authentication fails, so nothing is loaded, reported or shown.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform s_instance;

		private bool m_authenticated;

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new PlayGamesPlatform();
				}
				return s_instance;
			}
		}

		public static bool DebugLogEnabled;

		/// <summary>
		/// Makes this the platform the game's social calls go to.
		/// </summary>
		public static PlayGamesPlatform Activate()
		{
			return Instance;
		}

		public int AuthenticationAttempts { get; private set; }
		public int LeaderboardShows { get; private set; }
		public int AchievementShows { get; private set; }

		public bool IsAuthenticated()
		{
			return m_authenticated;
		}

		public void Authenticate(Action<bool> callback)
		{
			AuthenticationAttempts++;
			m_authenticated = false;
			if (callback != null)
			{
				callback(m_authenticated);
			}
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			if (callback != null)
			{
				callback(new IAchievement[0]);
			}
		}

		public void ReportProgress(string achievementId, double progress, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(m_authenticated);
			}
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(m_authenticated);
			}
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
			if (m_authenticated)
			{
				LeaderboardShows++;
			}
		}

		public void ShowAchievementsUI()
		{
			if (m_authenticated)
			{
				AchievementShows++;
			}
		}
	}
}
