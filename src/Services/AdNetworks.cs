using UnityEngine;
using ServiceStandIns;

public enum AdStatus
{
	notAttempted,
	notAvailable,
	shown,
}

/// <summary>
/// Where in the game an ad is asked for.
/// </summary>
public enum AdLocation
{
	endMission,
}

/// <summary>
/// Asks the ad networks for an ad at a place in the game, at most once per minute.
/// </summary>
public class AdNetworks : MonoBehaviour
{
	private const float kMinSecondsBetweenAds = 60.0f;

	private static AdNetworks s_instance;

	private float m_lastAdTime = float.MinValue;

	public static AdNetworks Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("AdNetworks");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<AdNetworks>();
			}
			return s_instance;
		}
	}

	void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	public AdStatus ShowAd(AdLocation location)
	{
		if (Time.realtimeSinceStartup - m_lastAdTime < kMinSecondsBetweenAds)
		{
			return AdStatus.notAttempted;
		}
		m_lastAdTime = Time.realtimeSinceStartup;
		return AdService.Show(location.ToString()) ? AdStatus.shown : AdStatus.notAvailable;
	}
}
