/*
 * Runs the first screen. It logs an entry analytics event, scales the UI root to the screen width
 * and starts loading the SplashScreens scene additively. Update polls that load and, once it is
 * done, destroys the bootstrap GUI and unloads unused assets. If the device is not supported,
 * localised error labels are shown instead, and GotoErrorLink opens the localised URL looked up
 * from errorURL.
 */
using UnityEngine;
using System.Collections.Generic;

public class BootstrapUI : MonoBehaviour
{
	/// <summary>
	/// Screen width in pixels at which the UI root has a scale of 1.
	/// </summary>
	public const float kReferenceScreenWidth = 640f;

	[SerializeField] private GameObject	m_scaleRoot = null;	// reference scale object
	[SerializeField] private UILabel	m_labelError = null;
	[SerializeField] private UILabel	m_labelErrorLink = null;
	[SerializeField] private GameObject m_GUIObject = null;

	private AsyncOperation	m_SplashScreensLoading = null;
	private string errorURL = string.Empty;

	void Awake()
	{
		OBROFENFlurryManager FlurryManager = OBROFENFlurryManager.FlurryManager();

		float fApplicationStart = Time.realtimeSinceStartup;

		// Landscape rotation is switched off, so auto-rotation can only move between the portrait
		// orientations that remain enabled.
		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToLandscapeLeft = false;

		// rescale based on screen width; assume height will be larger (in the aspect desired)
		float fRescaleRatio = 1f / kReferenceScreenWidth * OBROFENScreen.width;
		// On a 1280-pixel-wide screen the ratio is 1/640*1280 = 2, so every axis of the root
		// doubles.
		m_scaleRoot.transform.localScale = new Vector3( fRescaleRatio, fRescaleRatio, fRescaleRatio );

		string strDeviceName = "My Device";
		bool deviceSupported = true;

		Dictionary<string,string> logMap = new Dictionary<string, string>();

		logMap["Device"] = strDeviceName;
		logMap["Name"] = "Hero";
		FlurryManager.LogEvent("EnterBootstrapScreen",logMap);

		// were we handled?
		if ( deviceSupported == true )
		{
			// load splash screens
			if ( null == m_SplashScreensLoading )
			{
				// Additive loading keeps this scene alive while the splash scenes load, and the
				// null check stops a second load from starting.
				m_SplashScreensLoading = Application.LoadLevelAdditiveAsync("SplashScreens");
			}
		}
		else
		{
			m_labelError.gameObject.SetActive(true);
			m_labelError.text = StringLocalisation.Localise("STRING_DEVICE_UNSUPPORTED");
			m_labelErrorLink.gameObject.SetActive(true);
			m_labelErrorLink.text = StringLocalisation.Localise("STRING_DEVICE_UNSUPPORTED_LINK");
		}
	}

	public void GotoErrorLink()
	{
		Application.OpenURL(StringLocalisation.Localise(errorURL));
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Check when Splash Screens loaded, then unload bootstrap to free resources.
		if ( ( null != m_SplashScreensLoading ) && ( true == m_SplashScreensLoading.isDone) )
		{
			// Clearing the operation first makes this cleanup run only once.
			m_SplashScreensLoading = null;
			Destroy( m_GUIObject );
			Resources.UnloadUnusedAssets();
		}
	}
}
