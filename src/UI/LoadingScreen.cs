using UnityEngine;

/// <summary>
/// The loading screen kept over scene loads until the game is ready; DestroyInstance takes it
/// down.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	private static LoadingScreen s_instance;

	public static LoadingScreen Instance
	{
		get { return s_instance; }
	}

	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	public static void DestroyInstance()
	{
		if (s_instance != null)
		{
			Destroy(s_instance.gameObject);
			s_instance = null;
		}
	}
}
