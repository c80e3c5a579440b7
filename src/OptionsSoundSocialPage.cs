/*
 * Drives the sound and social options page. Two sliders write music and effects volume into the
 * game options. Buttons handle login and logout of the social account, cloud save upload,
 * achievements and the external community pages. Login, logout and upload each start App's
 * reconnection process and act only in its success callback. The slider callbacks write to
 * m_options, which Start replaces with App's game options object.
 */
using UnityEngine;

public class OptionsSoundSocialPage : MonoBehaviour
{
	[SerializeField]
	private GameObject m_socialPanelObj;
	[SerializeField]
	private UILabel m_socialButtonLabel;
	[SerializeField]
	private UISlider m_musicSlider;
	[SerializeField]
	private UISlider m_soundFXSlider;
	[SerializeField]
	private BoxCollider m_facebookLikeCollider;
	[SerializeField]
	private UISlicedSprite m_facebookLikeButtonBG;
	[SerializeField]
	private GameObject m_facebookLikeShine;
	[SerializeField]
	private Options m_options;

	private void Start()
	{
		m_options = App.Instance.GameOptions;

		// The sliders start from the stored option values, and the effects slider maps to
		// MasterVolume.
		m_musicSlider.sliderValue = m_options.MusicVolume;
		m_soundFXSlider.sliderValue = m_options.MasterVolume;
	}

	private void OnEnable()
	{
		if (m_socialPanelObj != null)
		{
			m_socialPanelObj.SetActive(!App.Instance.IsInState("InGame") && !App.Instance.IsInState("Map"));//disabled if it is not in the main menu (map or ingame)
			
			if (m_facebookLikeButtonBG != null)
			{
				// The like button's collider, background sprite and shine all follow the login
				// state, so the button can be pressed only while logged in.
				m_facebookLikeCollider.enabled = SocialManager.Instance.LoggedInWithFacebookAccount;
				m_facebookLikeButtonBG.spriteName = (SocialManager.Instance.LoggedInWithFacebookAccount)? "ui_itemButtBuy" : "ui_itemButtOff";
				m_facebookLikeShine.SetActive(SocialManager.Instance.LoggedInWithFacebookAccount);
			}

			if(SocialManager.Instance.LoggedInWithFacebookAccount)
			{
				m_socialButtonLabel.text = StringLocalisation.Localise("STRING_OPTIONS_FACEBOOK_LOGOUT");
			}
			else
			{
				m_socialButtonLabel.text = StringLocalisation.Localise("STRING_OPTIONS_FACEBOOK_LOGIN");
			}
		}
	}

	private void OnDisable()
	{
		// Stop the test sfx on panel closed
		if(SFXPlayer.Instance != null)
		{
			SFXPlayer.Instance.StopSFX();
		}
	}

	/// <summary>
	/// Force login or logout depending on current status
	/// </summary>
	private void OnSocialButtonPress()
	{
		// When logged in, logout asks for confirmation and continues in OnFacebookLogoutConfirm.
		// When logged out, reconnection runs, and the label switches to the logout text only on
		// success.
		if(SocialManager.Instance.LoggedInWithFacebookAccount)
		{
			string extraMessage = StringLocalisation.Localise("STRING_FACEBOOK_WARNING_LOGOUT_TO_GUEST");
			
			ConfirmPopup.ShowDefaultPopup(StringLocalisation.Localise("STRING_OPTIONS_FACEBOOK_LOGOUT"), StringLocalisation.Localise("STRING_LOGOUT_POPUP_TITLE"), extraMessage, OnFacebookLogoutConfirm);
		}
		else
		{
			App.Instance.TriggerReconnectionProcess(true, delegate(bool result)
			{
				if(result)
				{
					m_socialButtonLabel.text = StringLocalisation.Localise("STRING_OPTIONS_FACEBOOK_LOGOUT");
				}
			});
		}
	}

	private void OnLikeButtonPressed()
	{
		SocialManager.Instance.LikeFacebook();
	}

	private void OnPlayGamesButtonPressed()
	{
		// An unauthenticated press starts authentication; only an authenticated press shows
		// achievements.
		if(GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated() == false)
		{
			SocialPlatformManager.Instance.AuthenticateLocalPlayer();
		}
		else
		{
			SocialPlatformManager.Instance.ShowGCAchievement();
		}
	}

	private void OnFacebookLogoutConfirm(ConfirmPopup popup)
	{
		App.Instance.TriggerReconnectionProcess(true, delegate(bool result)
		{
			if(result)
			{
				// The local save is written after reconnecting and before the logout process
				// starts. That process receives the confirm popup and closes its own popup through
				// OnFacebookLogoutFinished.
				App.Instance.SavegameManager.SaveLocal();
				App.Instance.TriggerFacebookLogoutProcess(popup, OnFacebookLogoutFinished);
			}
		});
	}

	private void OnFacebookLogoutFinished(bool success, ServerFacebookProcess process)
	{
		process.ClosePopup();
	}

	private void OnMusicSliderChange()
	{
		// The music player volume changes only when the slider differs from the stored value, but
		// the stored value is written in either case.
		if(m_options.MusicVolume != m_musicSlider.sliderValue)
		{
			SFXPlayer.Instance.m_musicPlayer.volume = m_musicSlider.sliderValue;
		}
		
		m_options.MusicVolume = m_musicSlider.sliderValue;
	}

	private void OnSoundFXSliderChange()
	{
		if(m_options.MasterVolume != m_soundFXSlider.sliderValue)
		{
		}
		
		m_options.MasterVolume = m_soundFXSlider.sliderValue;
	}

	private void OnOpenFacebookPage()
	{
		Application.OpenURL("https://social.example/GameCommunity?ref=ts&fref=ts");
		LittleRaidersAnalytics.Instance.LR_SocialInteraction("SI_FBCommunityPage");
	}

	private void OnOpenForumPage() 
	{
		Application.OpenURL("http://forums.example/forumdisplay.php/730");
		LittleRaidersAnalytics.Instance.LR_SocialInteraction("SI_Forum");
	}

	private void UploadSaveToCloud()
	{
		// Without a logged-in account, the player is first offered to connect; the popup's confirm
		// callback connects and uploads.
		if(!SocialManager.Instance.LoggedInWithFacebookAccount)
		{
			ConfirmPopup.ShowDefaultPopup(StringLocalisation.Localise("STRING_CONTINUE"), StringLocalisation.Localise("STRING_CONNECTION_REQUIRED"), StringLocalisation.Localise("STRING_CONNECT_TO_FACEBOOK"), ConnectAndUploadSaveToCloud);
		}
		else
		{
			App.Instance.SavegameManager.SaveLocal();
			App.Instance.ReconnectAndUploadSaveGame();
		}
	}

	private void ConnectAndUploadSaveToCloud(ConfirmPopup popup)
	{
		//Close facebook popup
		if(popup != null)
		{
			popup.Close();
		}
		
		App.Instance.TriggerReconnectionProcess(true, delegate(bool succes)
		                                        {
			if(succes)
			{
				// As in the other upload path, the local save is written before the upload starts.
				App.Instance.SavegameManager.SaveLocal();
				App.Instance.FireAndForgetUploadSaveGame();
			}
		});
	}
} 
