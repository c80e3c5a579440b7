/*
 * Runs the startup connection flow and ends by loading the Master scene additively. Start scales
 * the UI, then either jumps straight to Master for a friend visit, or loads the account, refreshes
 * the local game database file and lets StartGame set m_bNewGame, m_bOpenStartPopup and
 * m_bForceFBLogin. Launching checks the server's minimum version and database version. It then
 * continues offline as a guest, or goes through Facebook API login, server login or account
 * creation, an optional cloud save choice, and permission and friend loading. On failure a popup
 * opens whose handlers retry a step, continue offline or return to the start button, and Fade
 * separately animates m_fader's alpha.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class ConnectionScreenNew : MonoBehaviour
{
	/// <summary>
	/// Start's factor 0.0015625 equals 1 divided by this width.
	/// </summary>
	private const float kReferenceScreenWidth = 640;

	[SerializeField] private GameObject m_scaleRoot = null;
	[SerializeField] private UIPanel m_fader = null;
    [SerializeField] private GameObject m_startButton = null;
    [SerializeField] private GameObject m_startButtonLabel = null;
	[SerializeField] private GameObject m_accountCreationPopup = null;
	
	[SerializeField] private GameObject m_messageBox = null;
	[SerializeField] private UILabel m_messageBoxLabel = null;
	[SerializeField] private GameObject m_popupNoConnectionOneButton = null;
	[SerializeField] private GameObject m_popupNoConnectionTwoButtons = null;
    [SerializeField] private GameObject m_popupFacebookPermissionDenied = null;
    [SerializeField] private GameObject m_popupCloudSave = null;

    /// <summary>
    /// Incremented for each server login of an existing Facebook user, but only when the analytics
    /// manager exists; it is sent as NumAttempts and never reset.
    /// </summary>
    private int m_analyticsConnectionAttempts = 0;
    /// <summary>
    /// True when there is no account yet; the guest path then creates a guest account in
    /// OnVersionChecked.
    /// </summary>
    private bool m_bNewGame;
    /// <summary>
    /// When true, StartGame shows the start button instead of continuing with the saved login type.
    /// </summary>
    private bool m_bOpenStartPopup;
    /// <summary>
    /// Passed to the Facebook API login. It also forces a cloud save download for existing users
    /// and makes failures show the one-button popup.
    /// </summary>
    private bool m_bForceFBLogin;
	private bool m_newUser;
	/// <summary>
	/// Holds the downloaded cloud save while the cloud save popup waits for a choice; it is cleared
	/// after the cloud copy is written.
	/// </summary>
	private byte[] m_cloudData;

    /// <summary>
    /// Chooses between the offline guest path and the Facebook path in OnVersionChecked.
    /// </summary>
    private bool m_playWithFacebook = true;
	
	void Start()
	{
		Time.timeScale = 1.0f;
		
		//Scale our screen		
		float newScale = 0.0015625f * OBROFENScreen.width;
		
		// The uniform scale is screen width over 640, so a screen 1280 pixels wide gets a scale of
		// 2.
		m_scaleRoot.transform.localScale = new Vector3(newScale,newScale,newScale);
		UIRoot uiRoot = GetComponentInChildren<UIRoot>();
		uiRoot.manualHeight = OBROFENScreen.height;
		uiRoot.minimumHeight = OBROFENScreen.height;

        // A friend visit, or a return from one, skips the account and database checks and loads
        // Master as connected. The two messages differ only by a trailing " ...".
        if (SocialManager.Instance.FriendToBeVisited != null || SocialManager.Instance.ReturningFromVisitingFriend)
        {
            GoToMasterScene(true, SocialManager.Instance.FriendToBeVisited != null ? StringLocalisation.Localise("STRING_LOADING") : StringLocalisation.Localise("STRING_LOADING") + " ...");
        }
        else
        {
            CheckLocalDBVersion();
        }
	}


    public void CheckLocalDBVersion()
    {
        // The account loads synchronously, and its result is carried through the database copy
        // coroutine to StartGame.
        LoadAccountResult loadAccountRes = RaidersServer.instance.LoadAccount();
        StartCoroutine(CopyBundledDatabaseFile((LoadAccountResult res) =>
        {
            StartGame(res);
	    }, loadAccountRes));
    }

    private void StartGame(LoadAccountResult res)
    {
        if (OBROFENFlurryManager.FlurryManager() != null)
        {
            OBROFENFlurryManager.FlurryManager().LogEvent("EnterConnectionScreen");
        }

        // A missing account file means a new game, the start button, and a forced Facebook login.
        if (res == LoadAccountResult.AccountFileMissing)
        {
            m_bNewGame = true;
            m_bOpenStartPopup = true;
            m_bForceFBLogin = true;
        }
        else
        {
            // Port the 1.46 guest and facebook dumps if they exist
            string filepath = "dmpGuest";
            filepath = Application.persistentDataPath + "/" + filepath;
            if (File.Exists(filepath))
            {
                // InitCryptoSource is given the ID whose save file the conversion writes next.
                OBROFENSaveData.InitCryptoSource(RaidersServer.instance.UserID);
                SavegameManager.ConvertSaveFileToNewFormat(filepath, SavegameManager.UserFilename(RaidersServer.instance.UserID));
            }

            filepath = "dmpFacebook";
            filepath = Application.persistentDataPath + "/" + filepath;
            if (File.Exists(filepath))
            {
                OBROFENSaveData.InitCryptoSource(RaidersServer.instance.FacebookID);
                SavegameManager.ConvertSaveFileToNewFormat(filepath, SavegameManager.UserFilename(RaidersServer.instance.FacebookID));
            }
            // After any conversion the file version is set to 2, the database version is raised to
            // at least the client version, and then SaveUserID is called.
            RaidersServer.instance.SavedFileVersion = 2;
            if (RaidersServer.instance.GameDBVersion < Version.Instance.ClientVersion)
            {
                RaidersServer.instance.GameDBVersion = Version.Instance.ClientVersion;
            }
            RaidersServer.instance.SaveUserID();

            // EmptyUserID changes the flags only for the Facebook login type. Otherwise they keep
            // their false defaults, and the saved login type continues without the start button.
            if (res == LoadAccountResult.EmptyUserID)
            {
                if (RaidersServer.instance.LoginType == RSLoginType.Facebook)
                {
                    m_bNewGame = false;
                    m_bOpenStartPopup = false;
                    m_bForceFBLogin = true;
                }
            }
            else
            {
                // fallback if login type is none
                if (RaidersServer.instance.LoginType == RSLoginType.None)
                {
                    // With login type None the start button is always shown, and the game counts
                    // as new only when no user ID is stored.
                    if (RaidersServer.instance.UserID != string.Empty)
                    {
                        m_bNewGame = false;
                    }
                    else
                    {
                        m_bNewGame = true;
                    }
                    m_bOpenStartPopup = true;
                    m_bForceFBLogin = true;
                }
                else
                {
                    m_bNewGame = false;
                    m_bOpenStartPopup = false;
                    m_bForceFBLogin = false;
                }
            }
        }

        SocialManager.Instance.TavernLevel = -1;

        if (m_bOpenStartPopup)
        {
            ShowStartButton();
        }
        else
        {
            ContinuePlaying(RaidersServer.instance.LoginType);
        }
    }
	
    private IEnumerator CopyBundledDatabaseFile(System.Action<LoadAccountResult> cbFn, LoadAccountResult res)
    {
        // Copying is skipped only when the local file exists and its recorded version is at least
        // the client version. In that case the callback runs before StartCoroutine returns.
        if (File.Exists(Application.persistentDataPath + GameDatabase.s_dbFile) &&
            RaidersServer.instance.GameDBVersion >= Version.Instance.ClientVersion)
        {
            cbFn(res);
			yield break;
        }

        string fname = Application.streamingAssetsPath + GameDatabase.s_dbFile;
        // The bundled database is read from streaming assets through WWW and written over the
        // local copy with FileMode.Create.
        WWW www = new WWW(fname);
        yield return www;

        using (MemoryStream ms = new MemoryStream(www.bytes))
        {
            using (FileStream stream = new FileStream(Application.persistentDataPath + GameDatabase.s_dbFile, FileMode.Create, FileAccess.Write, FileShare.Write))
            {
                ms.WriteTo(stream);
            }
        }

        RaidersServer.instance.GameDBVersion = Version.Instance.ClientVersion;
        if (res != LoadAccountResult.AccountFileMissing)
        {
            RaidersServer.instance.SaveUserID();
        }

        cbFn(res);
    }

    private void ShowStartButton()
    {
        string  loginPlayServicesXString = PlayerPrefs.GetString("LoginPlayServices");

        // An empty string also passes the second test. So this authenticates whenever the stored
        // value is anything other than "Cancelled", including when the key is absent.
        if (loginPlayServicesXString.Equals(string.Empty) || !loginPlayServicesXString.Equals("Cancelled"))
        {
            SocialPlatformManager.Instance.AuthenticateLocalPlayer();
        }

        // OnButtonShowPlayButtonsClicked later hides this button and shows the account creation
        // popup.
        m_startButton.SetActive(true);
		m_messageBox.SetActive(false);
    }

    private void ContinuePlaying(RSLoginType loginType)
    {
        m_playWithFacebook = loginType == RSLoginType.Facebook ? true : false;

        LaunchGame();
    }

    private void OnButtonPlayWithFacebookClicked()
    {
        m_playWithFacebook = true;

        LaunchGame();
    }

    private void OnButtonPlayAsGuestClicked()
    {
        m_playWithFacebook = false;
        // For an existing account the Guest login type is saved now. A new game has no account
        // yet, and OnVersionChecked creates it.
        if (!m_bNewGame)
        {
            RaidersServer.instance.LoginType = RSLoginType.Guest;
            RaidersServer.instance.SaveUserID();
        }

        LaunchGame();
    }

    private void LaunchGame()
    {
        if (m_bForceFBLogin || m_bNewGame)
        {
            m_accountCreationPopup.SetActive(false);
        }

        CheckVersionAndServerDB();
    }
	
	private void CheckVersionAndServerDB()
	{
		SetMessage(StringLocalisation.Localise("STRING_RETRIEVE_DATA_SERVER"));
        // A connection error goes to OnVersionChecked(false). That still lets a guest continue
        // offline, but on the Facebook path it shows a failure popup.
        RaidersServer.instance.CheckConnection(delegate (fsrvError connectionError, string minimumVersion, int gameDBVersion)
        {
            if (connectionError != null)
            {
                OnVersionChecked(false);
                return;
            }
            if (Version.IsVersionValid(minimumVersion))
            {
                // A newer server database is downloaded first. Its version is stored only if the
                // download succeeds, and the result is passed on either way.
                if (gameDBVersion > RaidersServer.instance.GameDBVersion)
                {
                    RaidersServer.instance.GetComponent<DatabaseMerger>().DownloadAndWriteDBFile(gameDBVersion, delegate(bool res)
                    {
                        if (res)
                        {
                            RaidersServer.instance.GameDBVersion = gameDBVersion;
                            RaidersServer.instance.SaveUserID();
                        }
                        OnVersionChecked(res);
                    });
                    return;
                }
                OnVersionChecked(true);
            }
            else
            {
                // An invalid minimum version stops the flow at the update popup.
                ShowNewVersionAvailable();
            }
        });
    }
	
    private void OnVersionChecked(bool res)
	{
		if (!m_playWithFacebook)
		{
			// Guests go to Master unconnected, whatever the version check returned.
			RaidersServer.instance.Connected = false;
			
			if (m_bNewGame)
			{
				// Runs before InitCryptoSource reads UserID.
				RaidersServer.instance.CreateGuestAccount();
			}

            OBROFENSaveData.InitCryptoSource(RaidersServer.instance.UserID);

			GoToMasterScene(false, StringLocalisation.Localise("STRING_LOADING") + " ...");
		}
		else
		{
			if (!res)
			{
				ShowNoConnectionMessage("Version failed");
			}
			else
			{
                ConnectToFacebookAPI();
			}
		}
	}

    private void ConnectToFacebookAPI()
    {
        if (OBROFENFlurryManager.FlurryManager() != null)
        {
            OBROFENFlurryManager.FlurryManager().LogEvent("ConnectToFacebookAPI");
        }

        SocialManager.Instance.FacebookAPILoginWithId(m_bForceFBLogin, OnFacebookAPILoginComplete);
    }

    private void OnFacebookAPILoginComplete(LoginCompleteStatus status, string facebookId)
    {
        if (OBROFENFlurryManager.FlurryManager() != null)
        {
            Dictionary<string, string> LogParams = new Dictionary<string, string>();
            LogParams.Add("Result", status.ToString()); 
            OBROFENFlurryManager.FlurryManager().LogEvent("ConnectToFacebookAPIResult", LogParams);
        }

        // Statuses not listed here leave the screen as it is.
        switch (status)
        {
            case LoginCompleteStatus.LoginSuccess:
                {
                    CheckFacebookUser();
                }
                break;
            case LoginCompleteStatus.FB_API_PermissionDenied:
                {
                    ShowFacebookPermissionDeniedMessage();
                }
                break;
            case LoginCompleteStatus.FB_API_LoginCancelled:
                {
                    // Setting the flag makes ShowNoConnectionMessage pick the one-button popup.
                    m_bForceFBLogin = true;

                    ShowNoConnectionMessage("FB_API_LoginCancelled");
                }
                break;
            case LoginCompleteStatus.FB_API_LoginFailed:
            case LoginCompleteStatus.FB_API_LoginDetailsFailed:
                {
                    ShowNoConnectionMessage("FB_API_LoginFailed");
                }
                break;
        }
    }

	private void CheckFacebookUser()
	{
        // An unknown Facebook user gets a new account and an existing one logs in; both paths end
        // in OnFacebookLoginComplete.
        SocialManager.Instance.CheckForFacebookUser(delegate(fsrvError error, bool exists)
        {
			if (error == null)
			{
				m_newUser = !exists;
				
				if (m_newUser)
				{
                    if (OBROFENFlurryManager.FlurryManager() != null)
                    {
                        OBROFENFlurryManager.FlurryManager().LogEvent("CreateFacebookAccount");
                    }

                    SocialManager.Instance.CreateAndLoginWithFacebookAccount(OnFacebookLoginComplete);
				}
				else
				{
                    if (OBROFENFlurryManager.FlurryManager() != null)
                    {
                        Dictionary<string, string> LogParams = new Dictionary<string, string>();
                        LogParams.Add("NumAttempts", (++m_analyticsConnectionAttempts).ToString());
                        OBROFENFlurryManager.FlurryManager().LogEvent("LoginToServerWithFacebook", LogParams);
                    }

                    SocialManager.Instance.Login(RSLoginType.Facebook, OnFacebookLoginComplete, true, false);
                }
			}
			else
			{
				RaidersServer.instance.Logger.SendLog("CheckFacebookUser Failed", error.ErrorType.ToString() + " " + error.Message);
                ShowNoConnectionMessage("Server Facebook User check Failed");
			}
		});
	}
	
	private void OnFacebookLoginComplete(LoginCompleteStatus status, bool lastPlayedWithTheSaveDevice, string errMsg)
	{
        if (OBROFENFlurryManager.FlurryManager() != null)
        {
            Dictionary<string, string> LogParams = new Dictionary<string, string>();
            LogParams.Add("Result", status.ToString()); 
            LogParams.Add("NumAttempts", m_analyticsConnectionAttempts.ToString());
            OBROFENFlurryManager.FlurryManager().LogEvent("LoginToServerResult", LogParams);
        }

        switch (status)
		{
		case LoginCompleteStatus.LoginSuccess:
			{
                OBROFENSaveData.InitCryptoSource(RaidersServer.instance.FacebookID);

				// A new user goes straight to permissions. An existing user downloads the cloud
				// save when lastPlayedWithTheSaveDevice is false or login was forced.
				if (m_newUser)
				{
					GetPermissionsAndFriends();
				}
				else 
				{
					if (!lastPlayedWithTheSaveDevice || m_bForceFBLogin)
					{
						RaidersServer.instance.DownloadSaveData(OnFacebookSaveDataDownloaded);
					}
					else
					{
						GetPermissionsAndFriends();
					}
				}
			}
			break;
		default:
			{
				ShowNoConnectionMessage("Server Facebook Login Failed: " + errMsg);
			}
			break;
		}
	}
	
	private void OnFacebookSaveDataDownloaded(bool success, int status, byte[] data, params object[] args)
	{
		// A failed download does not stop the flow; the local save file is left untouched.
		if (success)
		{
			CheckCloudSaveData(data);
		}
		else
		{
			GetPermissionsAndFriends();
		}
	}

	private void CheckCloudSaveData(byte[] cloudData)
	{
		string saveFilePath = SavegameManager.UserFilename(RaidersServer.instance.FacebookID);

		SavedFile cloudFile = new SavedFile();
		// Only the headers are read at first, to decide which copy is kept.
		cloudFile.RetrieveFileHeader(cloudData);

        SavedFile localFile = null;
		if (File.Exists(saveFilePath))
		{
            localFile = new SavedFile();
            localFile.RetrieveFileHeader(saveFilePath);
		}

        // With no local file, or when the save was last modified by an admin, the cloud copy
        // overwrites the local file without asking. SetLastDevice is called only in the admin
        // case.
        if (localFile == null || RaidersServer.instance.SaveLastModifiedByAdmin)
        {
            if (RaidersServer.instance.SaveLastModifiedByAdmin)
            {
                RaidersServer.instance.SetLastDevice();
            }

			cloudFile.ReadFromNonEncryptedBuffer(cloudData);
			// An invalid version gets its headers reset to the current version. Either way
			// FromCloud is true before saving.
			if (!cloudFile.IsVersionValid)
			{
				cloudFile.ResetHeadersToCurrentVersion();
				cloudFile.VariableSizeHeader.FromCloud  = true;
			}
			else
			{
				if (!cloudFile.VariableSizeHeader.FromCloud)
				{
					cloudFile.VariableSizeHeader.FromCloud  = true;
				}
			}

			SavegameManager.SaveFile(cloudFile, saveFilePath, true);

			GetPermissionsAndFriends();
		}
		else
		{
			// Otherwise TickCount decides. Cloud 500 against local 500 keeps the local copy; cloud
			// 501 against local 500 asks the player through the cloud save popup.
			if (!cloudFile.IsVersionValid || cloudFile.VariableSizeHeader.TickCount <= localFile.VariableSizeHeader.TickCount)
			{
				GetPermissionsAndFriends();
			}
			else
			{
				m_cloudData = cloudData;
				m_popupCloudSave.SetActive(true);
			}
		}
	}
	
	private void GetPermissionsAndFriends()
	{
		// Loads permissions, then friends, then Master as connected; a failure at either step
		// opens the no-connection popup.
		SocialManager.Instance.GetFacebookPermissions(delegate(bool value)
		{
			if (value)
			{
				SocialManager.Instance.InitFriends(delegate(bool success)
				{
					if (success)
					{
						GoToMasterScene(true, StringLocalisation.Localise("STRING_LOADING") + " ...");
					}
					else
					{
						ShowNoConnectionMessage("Friends download failed");
					}
				});
			}
			else
			{
				ShowNoConnectionMessage("Get user permissions failed");
			}
		});
    }
	
	private void ShowNewVersionAvailable()
	{
		m_messageBox.SetActive(false);
		m_popupNoConnectionOneButton.SetActive(true);
		
		// The one-button popup is reused here. Its action button is rewired by name to
		// OnButtonGoToAppStoreClicked and both labels are replaced, so the children
		// GameObject/ActionButton and GameObject/Label must exist.
		Transform buttonTransform = m_popupNoConnectionOneButton.transform.FindChild("GameObject/ActionButton");
		buttonTransform.GetComponent<UIButtonMessage>().functionName = "OnButtonGoToAppStoreClicked";
		buttonTransform.GetComponentInChildren<UILabel>().text = StringLocalisation.Localise("STRING_APP_UPDATE");
		
		Transform messageTransform = m_popupNoConnectionOneButton.transform.FindChild("GameObject/Label");
		
		messageTransform.GetComponent<UILabel>().text = StringLocalisation.Localise("STRING_MIN_VERSION_FAIL");
	}
    private void ShowNoConnectionMessage(string error)
	{
		// Forced-login flows get the one-button popup, others the two-button one. The handlers
		// that close the two-button popup either retry from CheckVersionAndServerDB or continue
		// offline.
		if (m_bForceFBLogin)
		{
			m_popupNoConnectionOneButton.SetActive(true);
		}
		else
		{
			m_popupNoConnectionTwoButtons.SetActive(true);
		}
	}

    private void ShowFacebookPermissionDeniedMessage()
    {
        // Logs out of the Facebook API before the popup, so the retry handler runs
        // ConnectToFacebookAPI again after a logout.
        SocialManager.Instance.FacebookAPILogout();

        m_popupFacebookPermissionDenied.SetActive(true);
    }

	private void OnButtonShowPlayButtonsClicked()
	{
		m_startButton.SetActive(false);
		m_accountCreationPopup.SetActive(true);
	}

    private void OnButtonContinueFacebookOfflineClicked()
    {
        m_popupNoConnectionTwoButtons.SetActive(false);

        // Offline continuation still uses the Facebook ID for the save crypto source, and it loads
        // Master unconnected.
        OBROFENSaveData.InitCryptoSource(RaidersServer.instance.FacebookID);

        GoToMasterScene(false, StringLocalisation.Localise("STRING_LOADING") + " ...");
    }

    private void OnButtonRetryContinueWithFacebookClicked()
    {
        m_popupNoConnectionTwoButtons.SetActive(false);

        CheckVersionAndServerDB();
    }

    private void OnButtonRetryConnectToFacebookAPI()
    {
        m_popupFacebookPermissionDenied.SetActive(false);

        ConnectToFacebookAPI();
    }

    private void OnButtonCancelConnectToFacebookAPI()
    {
        m_popupFacebookPermissionDenied.SetActive(false);
        m_popupNoConnectionOneButton.SetActive(false);
        // Cancelling returns to the start button with login forced, so a later failure shows the
        // one-button popup.
        m_bForceFBLogin = true;

        ShowStartButton();
    }

	private void OnButtonUseLocalSaveDataClicked()
	{
		m_popupCloudSave.SetActive(false);

		SetMessage(StringLocalisation.Localise("STRING_LOADING") + " ...");
		
		// The local save file is left as is.
		GetPermissionsAndFriends();
	}

	private void OnButtonUseCloudSaveDataClicked()
	{
		m_popupCloudSave.SetActive(false);
		
		SetMessage(StringLocalisation.Localise("STRING_RETRIEVE_DATA_SERVER") + " ...");

		string saveFilePath = SavegameManager.UserFilename(RaidersServer.instance.FacebookID);

		SavedFile savedFile = new SavedFile();
		// The kept buffer is read as unencrypted data, written over the local save file, and then
		// released.
		savedFile.ReadFromNonEncryptedBuffer(m_cloudData);
		
		SavegameManager.SaveFile(savedFile, saveFilePath, true);

		m_cloudData = null;
		
		GetPermissionsAndFriends();
	}
		
	private void OnButtonGoToAppStoreClicked()
	{
		Application.OpenURL("https://itunes.apple.com/app/little-raiders/idAPP_STORE_ID_PLACEHOLDER?mt=8");
	}
		
	private void PrivatePolicy()
	{
		Application.OpenURL("http://privacy.example/?a=PrivacyPolicyAU");
	}

	private void SetMessage(string message)
	{
		m_messageBox.SetActive(true);
		m_messageBoxLabel.text = message;
	}
	
	private void GoToMasterScene(bool connected, string message)
	{
		System.DateTime timeNow = System.DateTime.Now;

		// Both keys get the same current time string, formatted by DateTime.ToString with the
		// current culture.
		PlayerPrefs.SetString("SESSION_STARTED", timeNow.ToString());
		
		PlayerPrefs.SetString("SESSION_DURATION", timeNow.ToString());
		
		PlayerPrefs.Save();


		if (message != null)
		{
			SetMessage(message);
		}
		
		RaidersServer.instance.Connected = connected;
		// The additive load keeps this scene alive alongside Master.
		Application.LoadLevelAdditiveAsync("Master");
	}
	
	public void FadeScreen(bool fadeIn, float time, System.Action onFinished)
	{
		StartCoroutine(Fade(fadeIn, time, onFinished));
	}
	
	/// <summary>
	/// Waits one frame, then changes alpha linearly over time seconds; for example, time 0.5 at 60
	/// frames per second takes about 30 frames. A fade-out ends once alpha drops below
	/// float.Epsilon, and onFinished runs one frame after the loop ends.
	/// </summary>
	private IEnumerator Fade(bool fadeIn, float time, System.Action onFinished)
	{
		yield return null;
		
		float t = 0.0f;
		while (true)
		{
			if (fadeIn)
			{
				m_fader.alpha = t / time;
				
				if (m_fader.alpha>= 1.0f)
				{
					break;
				}
			}
			else
			{
				m_fader.alpha = 1.0f - t / time;
				
				if (m_fader.alpha < float.Epsilon)
				{
					break;
				}
			}
			
			t += Time.deltaTime;
			
			yield return null;
		}
		
		yield return null;
		
		if (onFinished != null)
		{
			onFinished();
		}
		
		yield return null;
    }

}
