/*
 * Shows the player's current and best streak and, while the wanted level is above zero, the time
 * left until it decreases. Update refreshes the countdown every frame. When Update sees the wanted
 * level differ from the cached value, OnWantedLevelUpdated recaches it and refreshes the streak
 * labels and the wanted-level portrait. The leaderboard flow asks the player to connect to
 * Facebook if they are not logged in, reconnects when the server is not connected, and then opens
 * the leaderboard popup.
 */
using UnityEngine;

public class WantedLevelInfoPanel : MonoBehaviour
{
	[SerializeField]
	private UILabel m_currentStreak;

	[SerializeField]
	private UILabel m_highestStreak;

	[SerializeField]
	private UILabel m_labelDecrease;

	[SerializeField]
	private DialogBox m_infobox;

	[SerializeField]
	private GameObject m_facebookLeaderboardButton;

	/// <summary>
	/// Wanted level cached in Start and compared against the live value every frame.
	/// </summary>
	private int m_currentWantedLevel;

	private void Start()
	{
		m_currentStreak.text = string.Format(StringLocalisation.Localise("STRING_WANTED_LEVEL_STREAK_CURRENT"), App.Instance.LRPlayer.StreakPoints);
		m_highestStreak.text = string.Format(StringLocalisation.Localise("STRING_WANTED_LEVEL_STREAK_MAX"), App.Instance.LRPlayer.StreakHighestRecord);
		m_currentWantedLevel = App.Instance.MissionManager.WantedLevelSystem.WantedLevel;
		// The leaderboard button is shown only when the Facebook user_friends permission has been
		// granted.
		m_facebookLeaderboardButton.SetActive(SocialManager.Instance.HasFacebookPermission("user_friends"));
	}

	private void Update()
	{
		// At wanted level 0 the text stays empty, which clears the decrease label.
		string text = string.Empty;
		if (App.Instance.MissionManager.WantedLevelSystem.WantedLevel > 0)
		{
			double remainingDecreaseWantedLevelTimerMinutes = App.Instance.MissionManager.WantedLevelSystem.GetRemainingDecreaseWantedLevelTimerMinutes();
			string formatedTimeString = TimeString.GetFormatedTimeString(remainingDecreaseWantedLevelTimerMinutes);
			text = string.Format(StringLocalisation.Localise("STRING_WANTED_LEVEL_DECREASE_TIME"), formatedTimeString);
		}
		if (m_currentWantedLevel != App.Instance.MissionManager.WantedLevelSystem.WantedLevel)
		{
			this.OnWantedLevelUpdated();
		}
		m_labelDecrease.text = text;
	}

	private void OnWantedLevelUpdated()
	{
		m_currentWantedLevel = App.Instance.MissionManager.WantedLevelSystem.WantedLevel;
		m_currentStreak.text = string.Format(StringLocalisation.Localise("STRING_WANTED_LEVEL_STREAK_CURRENT"), App.Instance.LRPlayer.StreakPoints);
		m_highestStreak.text = string.Format(StringLocalisation.Localise("STRING_WANTED_LEVEL_STREAK_MAX"), App.Instance.LRPlayer.StreakHighestRecord);
		if (m_infobox != null)
		{
			// The portrait id is the prefix plus the level, so level 2 gives
			// "ui_portrait_wanted2". Without its own dialog box, the panel sets the portrait on
			// the active menu's info panel instead.
			m_infobox.SetPortraitId("ui_portrait_wanted" + App.Instance.MissionManager.WantedLevelSystem.WantedLevel);
		}
		else
		{
			EntityMenu activeMenu = MenuManager.Instance.ActiveMenu;
			activeMenu.InfoPanel.SetPortraitId("ui_portrait_wanted" + App.Instance.MissionManager.WantedLevelSystem.WantedLevel);
		}
	}

	private void ShowLeaderBoard()
	{
		// There are three cases. Not logged in opens a popup whose confirm action runs
		// ConnectAndShowLeaderBoard. Connected opens the leaderboard directly. Otherwise it
		// reconnects with no popup.
		if (!SocialManager.Instance.LoggedInWithFacebookAccount)
		{
			ConfirmPopup.ShowDefaultPopup(StringLocalisation.Localise("STRING_CONTINUE"), StringLocalisation.Localise("STRING_CONNECTION_REQUIRED"), StringLocalisation.Localise("STRING_CONNECT_TO_FACEBOOK"), this.ConnectAndShowLeaderBoard, null, true, true, false);
		}
		else if (RaidersServer.instance.Connected)
		{
			this.ShowFacebookLeaderBoard();
		}
		else
		{
			this.ConnectAndShowLeaderBoard(null);
		}
	}

	private void ConnectAndShowLeaderBoard(ConfirmPopup popup)
	{
		// A failed reconnection does nothing. On success the popup, if there is one, is closed
		// before the leaderboard opens.
		App.Instance.TriggerReconnectionProcess(true, delegate(bool succes)
		{
			if (succes)
			{
				if (popup != null)
				{
					popup.Close();
				}
				this.ShowFacebookLeaderBoard();
			}
		});
	}

	private void ShowFacebookLeaderBoard()
	{
		// The panel's own dialog box is closed first, and the panel is passed as the leaderboard
		// menu's data object.
		if (m_infobox != null)
		{
			m_infobox.Close();
		}
		MenuData menuData = new MenuData();
		menuData.MenuDesc = GUIMenuDatabase.Instance.GUILeaderboardMenu;
		menuData.TriggerGameObject = base.gameObject;
		menuData.DataObject = this;
		MenuManager.Instance.ShowMenu(MenuManager.eMenus.ePopupLeaderboards, menuData, false);
	}

	private void ShowGCLeaderboard()
	{
		// When the player is not authenticated, this call only starts authentication, and the
		// leaderboard opens on a later call.
		if (!GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
		{
			SocialPlatformManager.Instance.AuthenticateLocalPlayer();
		}
		else
		{
			SocialPlatformManager.Instance.ShowGCLeaderboard();
		}
	}
}
