/*
 * Splash screen that starts the splash animations, limits rotation and scales the UI by screen
 * width over 640. When gameplay is allowed, GoToConnectionScreen starts one additive load of the
 * ConnectionScreen scene. Update waits for that load to finish, then destroys the splash GUI and
 * unloads unused assets. The localization download stores the text in StringDB and enables
 * gameplay on success, or sets a retry flag on failure.
 */
using UnityEngine;

public class SplashScreenUI : MonoBehaviour {
	public const float kReferenceScreenWidth = 640;
	
	[SerializeField] private GameObject m_scaleRoot = null;
	[SerializeField] private GameObject m_GUIObject = null;
	[SerializeField] private GameObject m_splashSprite1 = null;
	[SerializeField] private GameObject m_splashSprite2 = null;
	[SerializeField] private UILabel m_labelError = null;
	[SerializeField] private UILabel m_labelErrorLink = null;

	/// <summary>
	/// Non-null only while the ConnectionScreen load is running.
	/// </summary>
	AsyncOperation m_ConnectionScreenLoading = null;
	private Animation m_splashAnim1;
	private Animation m_splashAnim2;
	private bool m_showRetryLocalizationFiledDownload;
	private bool m_displayLocalizationWindow = true;
	private bool allowGameplay = true;
	private string errorURL = string.Empty;

	/// <summary>
	/// Both animations play or stop, but only the first one's enabled flag and sprite are toggled.
	/// </summary>
	void EnableSplahAnim(bool enable)
	{
		if (enable)
		{
			m_splashAnim1.Play();
			m_splashAnim2.Play();
		}
		else
		{
			m_splashAnim1.Stop();
			m_splashAnim2.Stop();
		}
		
		m_splashAnim1.enabled = enable;
		m_splashSprite1.SetActive(enable);
	}
	
	void Awake()
	{
		SocialManager.Instance.Init();
		// Auto rotation with both landscape sides turned off leaves rotation to portrait
		// orientations only.
		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToLandscapeLeft = false;

		//Scale our screen		
		float newScale = 0.0015625f * OBROFENScreen.width;
		m_scaleRoot.transform.localScale = new Vector3(newScale,newScale,newScale);

		m_splashAnim1 = m_splashSprite1.GetComponent<Animation>();
		m_splashAnim2 = m_splashSprite2.GetComponent<Animation>();
		EnableSplahAnim(true);

		bool deviceIsSupported = true;
		if (deviceIsSupported)
		{
			allowGameplay = true;
			m_labelError.gameObject.SetActive(false);

			EnableSplahAnim(true);
		}
		else
		{
			m_labelError.gameObject.SetActive(true);
			m_labelError.text = StringLocalisation.Localise("STRING_DEVICE_UNSUPPORTED");

			m_labelErrorLink.gameObject.SetActive(true);
			m_labelErrorLink.text = StringLocalisation.Localise("STRING_DEVICE_UNSUPPORTED_LINK");
			
			allowGameplay = false;
		}
	}

	void DownloadLocalizationFile()
	{
		fsrvS3Request request = new fsrvS3Request();

		string filename = "Localization.txt";
		request.DownloadFile(filename, OnLocalizationFileDlownloaded, null);
	}
	
	void OnLocalizationFileDlownloaded(bool success, BestHTTP.HTTPResponse res, params object[] args)
	{
		if(success)
		{
			StringDB.s_onlineLocalizationData = res.DataAsText;
			allowGameplay = true;
			m_labelError.gameObject.SetActive(false);
			
			EnableSplahAnim(true);
		}
		else
		{
			m_showRetryLocalizationFiledDownload = true;
		}
	}

	public void GotoErrorLink()
	{
		Application.OpenURL(StringLocalisation.Localise(errorURL));
	}

	public void GoToConnectionScreen()
	{
		// Ignored while gameplay is blocked or a load is already running.
		if (allowGameplay && m_ConnectionScreenLoading == null)
		{
			m_ConnectionScreenLoading = Application.LoadLevelAdditiveAsync("ConnectionScreen");
		}
	}

	void Update()
	{
		if(m_ConnectionScreenLoading != null && m_ConnectionScreenLoading.isDone)
		{
			// Clearing the reference makes this cleanup run only once per load.
			m_ConnectionScreenLoading = null;
			Destroy(m_GUIObject);
			Resources.UnloadUnusedAssets();
		}
	}
}
