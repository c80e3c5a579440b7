/*
 * A lazily created singleton that builds a UnitySocialAndroid platform in Awake and finalises it
 * in OnDestroy. Score, leaderboard and achievement requests are dropped silently unless
 * IsAuthenticated is true, while AuthenticateLocalPlayer is always passed on.
 */
using UnityEngine;

/// <summary>
/// Holds the platform's game service (Google Play games) and passes the game's requests to it once
/// the player is signed in.
/// </summary>
public class SocialPlatformManager : MonoBehaviour
{
	private static SocialPlatformManager s_instance;

	private SocialPlatform m_platform;

	public static SocialPlatformManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("SocialPlatformManager");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<SocialPlatformManager>();
			}
			return s_instance;
		}
	}

	void Awake()
	{
		// Awake does not set s_instance; only the Instance getter does, so a component placed in a
		// scene by hand is not the one Instance returns.
		m_platform = new UnitySocialAndroid();
		m_platform.Initialise();
	}

	void OnDestroy()
	{
		if (m_platform != null)
		{
			m_platform.Finalise();
		}
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	public bool IsAuthenticated
	{
		get { return m_platform.IsPlayerAuthenticated(); }
	}

	public void AuthenticateLocalPlayer()
	{
		m_platform.AuthenticateLocalPlayer();
	}

	public void ReportScore(long score, string leaderboardId)
	{
		// Scores reported before sign-in are discarded, not queued.
		if (IsAuthenticated)
		{
			m_platform.ReportScore(score, leaderboardId);
		}
	}

	public void ShowGCLeaderboard()
	{
		if (IsAuthenticated)
		{
			m_platform.ShowLeaderboardUI();
		}
	}

	public void ShowGCAchievement()
	{
		if (IsAuthenticated)
		{
			m_platform.ShowAchievementUI();
		}
	}
}
