/*
 * Runs a reconnection handshake as a chain of asynchronous callbacks: a connection and version
 * check, an optional game database download, a Facebook API login, a server user lookup or
 * guest-to-Facebook conversion, a cloud save comparison, and then permissions and friends. Each
 * step either moves to the next, finalises, or sets up the shared process popup, whose buttons
 * retry, finalise or send the app back to the connection screen. Trigger must run first because
 * every step reads m_process. m_errorSimulation forces chosen failure branches at fixed points,
 * and m_cloudData holds a downloaded save only while the player chooses between cloud and device
 * data.
 */
using UnityEngine;
using System;

public class ReconnectionProcess : MonoBehaviour
{
	/// <summary>
	/// Invoked when the player confirms the guest-to-Facebook conversion popup, just before
	/// permissions and friends are fetched.
	/// </summary>
	public static Action OnGuestAccountSwitchedToFacebook;
	
	/// <summary>
	/// Each value other than None forces one failure branch at a single point in the chain,
	/// overriding whatever the real call returned there.
	/// </summary>
	enum ESimulateError
	{
		None,
		AppVersion,
		NoInternet,
		FB_PermissionDenied,
		FB_LoginCancel,
		FB_WrongUser,
		NewCloudSave,
		Friends
	}
	
	[SerializeField]
	private ESimulateError		m_errorSimulation = ESimulateError.None;
	/// <summary>
	/// Set by Trigger through 'as', so it is null for any other process type;
	/// ShowFacebookUserAlreadyExists clears it after finalising.
	/// </summary>
	private ServerReconnectionProcess	m_process;
	
	private byte[]				m_cloudData;
	
	public void Trigger (ServerProcess process)
	{
		m_process = process as ServerReconnectionProcess;
		StartProcess();
	}
	
	/// <summary>
	/// Resets the popup to a button-less connecting state; it is also the target of the Retry
	/// button in ShowNoConnectionMessage, so the whole chain restarts from the connection check.
	/// </summary>
	private void StartProcess ()
	{
		m_process.Popup.Setup(StringLocalisation.Localise("STRING_CONNECTION_RETRY"), null, StringLocalisation.Localise("STRING_CONNECTING"), true, true);
		m_process.Popup.ShowOKButton(false);
		m_process.Popup.ShowCancelButton(false);
		RaidersServer.instance.CheckConnection((error, minimumVersion, gameDBVersion) =>
		{
			// Passing true lets ShowNoConnectionMessage finalise silently when the game is already
			// offline and no user action started this.
			if (m_errorSimulation == ESimulateError.NoInternet || error != null)
			{
				ShowNoConnectionMessage(true);
				return;
			}
			
			// The AppVersion simulation always takes the update branch, whatever minimumVersion
			// reports.
			if (m_errorSimulation != ESimulateError.AppVersion 
				&& Version.IsVersionValid(minimumVersion))
			{
				// The database is downloaded only when the server's version is newer: server 6
				// against local 5 downloads, and server 5 against local 5 goes straight to the
				// Facebook login.
				if(gameDBVersion <= RaidersServer.instance.GameDBVersion)
				{
					ConnectToFacebookAPI();
				}
				else
				{
					// Login continues whether or not the download worked; on failure GameDBVersion
					// is left unchanged, so the comparison above still sees the newer version on
					// the next check.
					RaidersServer.instance.GetComponent<DatabaseMerger>().DownloadAndWriteDBFile(gameDBVersion, (bool res) =>
					{
						if (res)
						{
							RaidersServer.instance.GameDBVersion = gameDBVersion;
							RaidersServer.instance.SaveUserID();
						}
						ConnectToFacebookAPI();
					});
				}
			}
			else
			{
				ShowNewVersionAvailable();
			}
		});
	}
	
	private void ConnectToFacebookAPI ()
	{
		SocialManager.Instance.FacebookAPILoginWithId(false, OnFacebookAPILoginComplete);
	}
	
	private void OnFacebookAPILoginComplete (LoginCompleteStatus status, string facebookId)
	{
		//Perform Error Test
		switch (m_errorSimulation)
		{
		// The simulated statuses overwrite the real one before the dispatch below, so they
		// exercise the same popups as genuine failures.
		case ESimulateError.FB_LoginCancel:
			status = LoginCompleteStatus.FB_API_LoginCancelled;
			break;
		case ESimulateError.FB_PermissionDenied:
			status = LoginCompleteStatus.FB_API_PermissionDenied;
			break;
		}
		
		switch (status)
		{
		case LoginCompleteStatus.LoginSuccess:
			// An empty stored FacebookId passes any incoming id; a different non-empty one gets a
			// quit-only popup rather than a retry.
			if (m_errorSimulation == ESimulateError.FB_WrongUser || (SocialManager.Instance.FacebookId != string.Empty && (SocialManager.Instance.FacebookId != facebookId)))
			{
				ShowFacebookErrorMessage(StringLocalisation.Localise("STRING_CONNECTION_POPUP_WRONG_USER_MESSAGE"), true);
			}
			else
			{
				CheckFacebookUser();
			}
			break;
		case LoginCompleteStatus.FB_API_PermissionDenied:
			// Denied permissions and a cancelled login are retryable, so forceQuit is false and
			// the player can run the API login again.
			ShowFacebookErrorMessage(StringLocalisation.Localise("STRING_FB_PERMISSIONS_DENIED_MESSAGE"), false);
			break;
		case LoginCompleteStatus.FB_API_LoginCancelled:
			ShowFacebookErrorMessage(StringLocalisation.Localise("STRING_FACEBOOK_LOGIN_REQUIRED_MESSAGE"), false);
			break;
		case LoginCompleteStatus.FB_API_LoginFailed:
		case LoginCompleteStatus.FB_API_LoginDetailsFailed:
			// No flag is passed, so this path always shows the popup instead of finalising
			// silently.
			ShowNoConnectionMessage();
			break;
		}
	}
	
	private void CheckFacebookUser ()
	{
		// The outcomes: an error is logged and shown as no connection; an unknown user while on a
		// guest account creates a Facebook account and converts the guest save; an unknown user
		// while already on Facebook is logged and shown as no connection; a known user while on a
		// guest account gets the overwrite warning; a known user while on Facebook logs in with
		// that account.
		SocialManager.Instance.CheckForFacebookUser((error, exists) =>
		{
			if (error == null)
			{
				if (!exists)
				{
					if(!SocialManager.Instance.LoggedInWithFacebookAccount)
					{
						SocialManager.Instance.CreateAndLoginWithFacebookAccount((status, lastPlayedWithTheSaveDevice, errMsg) =>
						{
							if(status==LoginCompleteStatus.LoginSuccess)
							{
								// The guest save file is converted with the current user id and
								// Facebook id before the success popup, so the local data follows
								// the new account.
								SavegameManager.ConvertGuestFileToFacebook(RaidersServer.instance.UserID, RaidersServer.instance.FacebookID);
								ShowFacebookConversionSuccessMessage();
							}
							else
							{
								ShowNoConnectionMessage();
							}
						});
					}
					else
					{
						RaidersServer.instance.Logger.SendLog("CheckFacebookUser Failed", "Cannot reconnect. Server doesn't know this user! " + SocialManager.Instance.UserFacebookData.FacebookId);
						ShowNoConnectionMessage();
					}
				}
				else
				{
					//Check if guest overwrite
					if(!SocialManager.Instance.LoggedInWithFacebookAccount)
					{
						ShowFacebookUserAlreadyExists();
					}
					else
					{//Server user found, connect with that. This can happen in 2 Odd Ball circumstances
					//1) Guest accounts created on 2 different devices and then linked with facebook, then unlink one
						//we will find either the device 1 server account if it's the local guest account or take the new device
						//one and create a new guest account if coming from the device which already had the old device account
					//2) The facebook Id already exists but there is no device savegame. (for some reason array couldn't be removed
					//on the client only the server so we just need to sort the local client side and continue now)
						SocialManager.Instance.Login(RSLoginType.Facebook, OnFacebookLoginComplete, true, false);
					}
				}
			}
			else
			{
				RaidersServer.instance.Logger.SendLog("CheckFacebookUser Failed", error.ErrorType + " " + error.Message);			
				ShowNoConnectionMessage();		
			}
		});
	}

	private void OnFacebookLoginComplete (LoginCompleteStatus status, bool lastPlayedWithTheSaveDevice, string errMsg)
	{
		switch (status)
		{
			case LoginCompleteStatus.LoginSuccess:
				// If this device did not play the save last, the cloud copy is downloaded for
				// comparison; otherwise the chain skips straight to permissions.
				if (!lastPlayedWithTheSaveDevice)
				{
					RaidersServer.instance.DownloadSaveData(OnFacebookSaveDataDownloaded);
				}
				else
				{
					GetPermissionsAndFriends();
				}
				break;
			default:
			{
				ShowNoConnectionMessage();
				break;
			}
		}
	}
	
	private void OnFacebookSaveDataDownloaded (bool success, int status, byte[] data, params object[] args)
	{
		// A 404 is treated as having no cloud save, so the chain carries on; any other failure
		// shows the no-connection popup.
		if (success || status == 404)
		{
			if (success)
			{
				CheckCloudSave(data);
			}
			else
			{
				GetPermissionsAndFriends();
			}
		}
		else
		{
            ShowNoConnectionMessage();
		}
	}
	
	private void CheckCloudSave (byte[] cloudData)
	{
		//If the cloud save has been modified by an Admin user, we'll need to force the game to quit and query the server once again
		if(RaidersServer.instance.SaveLastModifiedByAdmin)
		{
			// The analytics object is destroyed before each return to the connection screen in
			// this class.
			GameObject.Destroy(LittleRaidersAnalytics.Instance.gameObject);
			App.Instance.GoBackToConnectionScreen(); 
		}
		else
		{
			string filename      = SavegameManager.UserFilename(RaidersServer.instance.FacebookID);
			SavedFile deviceSave = new SavedFile();
			// Only the headers are read so the two saves' tick counts can be compared.
			deviceSave.RetrieveFileHeader(filename);
			SavedFile cloudSave = new SavedFile();
			cloudSave.RetrieveFileHeader(cloudData);
			// The cloud save wins only if its version is valid and its tick count is newer, for
			// example cloud 1200 against device 1000; with equal counts the device save is kept.
			// The NewCloudSave simulation suppresses the prompt.
			if (cloudSave.IsVersionValid && m_errorSimulation != ESimulateError.NewCloudSave && cloudSave.VariableSizeHeader.TickCount > deviceSave.VariableSizeHeader.TickCount)
			{
				// Kept for the cloud-save button in ShowNewCloudSaveAvailableMessage, which reads
				// and then clears it.
				m_cloudData = cloudData;
				ShowNewCloudSaveAvailableMessage();		
			}
			else
			{
				GetPermissionsAndFriends();
			}
		}
	}
	
	private void GetPermissionsAndFriends ()
	{
		SocialManager.Instance.GetFacebookPermissions((value) =>
		{
			if (value == true)
			{
				SocialManager.Instance.InitFriends((success) =>
				{
					// The Friends simulation turns a successful friends load into the
					// no-connection popup.
					if (success && (m_errorSimulation != ESimulateError.Friends))
					{
						FinalizeProcess(true);
					}
					else
					{
						ShowNoConnectionMessage();
					}
				});
			}
			else
			{
				ShowNoConnectionMessage();
			}
		});
	}
	
	private void FinalizeProcess (bool success)
	{
		// Connected follows the outcome, and the popup is closed only if it still exists, since it
		// is a static shared by all processes and may already be gone.
		RaidersServer.instance.Connected = success;
		m_cloudData                   = null;
		if (m_process.Popup != null)
		{
			m_process.ClosePopup();
		}
		// Calls the base Finalise, which re-enables the game timer and fires the global finish
		// callback, and then passes success to the reconnection callback.
		m_process.Finalise(success);
	}
	
	private void ShowFacebookConversionSuccessMessage ()
	{
		// The reconnection override creates the popup only when none is open, so an existing one
		// is reused and relabelled.
		m_process.ShowConnectionPopup();
		m_process.Popup.Setup(StringLocalisation.Localise("STRING_CONTINUE"), StringLocalisation.Localise("STRING_FACEBOOK_LOGIN"), StringLocalisation.Localise("STRING_FACEBOOK_CONFIRM_LOGIN"), true, true);
		m_process.Popup.ShowFrame = true;
		m_process.Popup.ShowOKButton(true, (popup) =>
		{
			// The popup returns to a loading state while permissions and friends are fetched;
			// that fetch finalises the process.
			popup.ShowOKButton(false);
			popup.ShowCancelButton(false);
			popup.LoadingAnimActive = true;
			popup.ShowFrame = false;
			popup.Message.text = StringLocalisation.Localise("STRING_CONNECTING");
			if (OnGuestAccountSwitchedToFacebook != null)
			{
				OnGuestAccountSwitchedToFacebook();
			}
			GetPermissionsAndFriends();
		});
	}
	
	private void ShowFacebookUserAlreadyExists ()
	{
        
		m_process.ShowConnectionPopup();
		m_process.Popup.Setup(StringLocalisation.Localise("STRING_CONTINUE"), StringLocalisation.Localise("STRING_FACEBOOK_LOGIN"), StringLocalisation.Localise("STRING_FACEBOOK_WARNING_LOGIN"), true, true);
		m_process.Popup.ShowFrame = true;
		m_process.Popup.ShowOKButton(true, (popup) =>
		{
			//Erase last saved local file
			//As the user could have canceled the login process on the menu scene,
			//we may have a local savegame left over and we need to remove it
			if (System.IO.File.Exists(SavegameManager.UserFilename(SocialManager.Instance.FacebookId)))
			{
				SavegameManager.DeleteSavedFile(SocialManager.Instance.FacebookId);
			}
			
			//Erase old guest userid, Save facebook userid as the current user
			if(RaidersServer.instance.LoginType == RSLoginType.Guest)
			{
				//First we need to get rid of the existing guest account, to be sure no inaccessible guest accounts
				//Are left behind from having tried to log in (like previously)
				App.Instance.SavegameManager.SaveLocal(false); 
			}
			// The stored account becomes Facebook and is saved before the restart, so the
			// connection screen logs in with it.
			RaidersServer.instance.ResetFacebookAccount();
			RaidersServer.instance.LoginType = RSLoginType.Facebook;
			RaidersServer.instance.SaveUserID();

			//Shutdown the app and go back to menu
			m_process.Finalise();
			m_process = null;
			GameObject.Destroy(LittleRaidersAnalytics.Instance.gameObject);
			App.Instance.GoBackToConnectionScreen();
		});
	}
	
	private void ShowNoConnectionMessage (bool bNoInternetConnection=false)
	{
		// When there is no internet, the game is already offline and nothing the user did started
		// this, the process ends silently with success false.
		if(bNoInternetConnection && RaidersServer.instance.Connected == false && m_process.TriggeredByAUserAction == false)
		{
			FinalizeProcess(false);
			return;
		}
		
		//Show No Connection message
		string okTxt  = string.Empty;
		string msgTxt = string.Empty;
		// Losing a working connection offers an offline switch and makes sure the popup exists;
		// otherwise the popup is relabelled as it stands to say a connection is required.
		if (RaidersServer.instance.Connected)
		{
			okTxt = "STRING_CONTINUE_OFFLINE";
			msgTxt = "STRING_SWITCH_TO_OFFLINE_POPUP_MESSAGE";
			m_process.ShowConnectionPopup();
		}
		else
		{
			okTxt = "STRING_CONTINUE";
			msgTxt = "STRING_CONNECTION_POPUP_CON_REQUIRED_MESSAGE";
		}
		m_process.Popup.Setup(StringLocalisation.Localise(okTxt), StringLocalisation.Localise("STRING_INTERNET_CONNECTION"), StringLocalisation.Localise(msgTxt), true, true);
		m_process.Popup.ShowFrame = true;
		// OK ends the process unsuccessfully; the Cancel button is relabelled Retry and restarts
		// the whole chain.
		m_process.Popup.ShowOKButton(true, (popup) =>
		{								
			FinalizeProcess(false);
		});
		m_process.Popup.ShowCancelButton(true, StringLocalisation.Localise("STRING_CONNECTION_RETRY"), (popup) =>
		{
			StartProcess();
		});
	}
	
	private void ShowNewVersionAvailable ()
	{
		m_process.ShowConnectionPopup();
		m_process.Popup.Setup(StringLocalisation.Localise("STRING_APP_UPDATE"), StringLocalisation.Localise("STRING_VERSION_UPDATE_REQUIRED_TITLE"), StringLocalisation.Localise("STRING_MIN_VERSION_FAIL"), true, true);
		m_process.Popup.ShowFrame = true;
		// The OK button leaves the handshake, returning to the connection screen and opening the
		// store page.
		m_process.Popup.ShowOKButton(true, (popup) =>
		{
			GameObject.Destroy(LittleRaidersAnalytics.Instance.gameObject);
			App.Instance.GoBackToConnectionScreen();
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.obrofen.LittleRaiders");
		});
	}
	
	private void ShowFacebookErrorMessage (string errorMessage, bool forceQuit)
	{
		m_process.ShowConnectionPopup();
		// forceQuit relabels OK as Quit and drops the Cancel button; otherwise OK retries and
		// Cancel quits.
		m_process.Popup.Setup(forceQuit ? StringLocalisation.Localise("STRING_QUIT") : StringLocalisation.Localise("STRING_CONNECTION_RETRY"), StringLocalisation.Localise("STRING_FACEBOOK_LOGIN"), errorMessage, true, true);
		m_process.Popup.ShowFrame = true;
		m_process.Popup.ShowOKButton(true, (popup) =>
		{
			if (forceQuit)
			{
				GameObject.Destroy(LittleRaidersAnalytics.Instance.gameObject);
				App.Instance.GoBackToConnectionScreen();
			}
			else
			{
				// A retry returns the popup to its loading state and repeats only the Facebook API
				// login, not the version check.
				popup.ShowOKButton(false);
				popup.ShowCancelButton(false);
				popup.LoadingAnimActive = true;
				popup.ShowFrame = false;
				popup.Message.text = StringLocalisation.Localise("STRING_CONNECTING");
				ConnectToFacebookAPI();
			}
		});
		if (!forceQuit)
		{
			m_process.Popup.ShowCancelButton(true, StringLocalisation.Localise("STRING_QUIT"), (popup) =>
			{
				GameObject.Destroy(LittleRaidersAnalytics.Instance.gameObject);
				App.Instance.GoBackToConnectionScreen();
			});
		}
	}
	
	private void ShowNewCloudSaveAvailableMessage ()
	{
		m_process.ShowConnectionPopup();
		m_process.Popup.Setup(StringLocalisation.Localise("STRING_USE_DEVICE_SAVED_DATA"), StringLocalisation.Localise("STRING_WARNING"), StringLocalisation.Localise("STRING_CLOUD_SAVE_POPUP_MESSAGE"), true, true);
		m_process.Popup.ShowFrame = true;
		// OK keeps the device save and continues; the Cancel button, labelled for cloud data,
		// writes the cloud save over the local file and restarts.
		m_process.Popup.ShowOKButton(true, (popup) =>
		{
			GetPermissionsAndFriends();
		});
		m_process.Popup.ShowCancelButton(true, StringLocalisation.Localise("STRING_USE_CLOUD_SAVED_DATA"), (popup) =>
		{
			string filename      = SavegameManager.UserFilename(RaidersServer.instance.FacebookID);
			SavedFile cloudSave = new SavedFile();
			// The downloaded bytes are parsed as an unencrypted buffer and written to the Facebook
			// user's file, and m_cloudData is released before the restart.
			cloudSave.ReadFromNonEncryptedBuffer(m_cloudData);
			m_cloudData         = null;
			SavegameManager.SaveFile(cloudSave, filename, true); 
			GameObject.Destroy(LittleRaidersAnalytics.Instance.gameObject);
			App.Instance.GoBackToConnectionScreen();
		});
	}
}
