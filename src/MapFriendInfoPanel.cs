/*
 * Shows a selected friend's portrait, name, best streak and gift marker, and runs the visit flow.
 * VisitFriend reconnects first and, on success, triggers a ServerVisitFriendProcess whose callback
 * stores the process and starts the visit. StartVisit saves locally and then downloads the
 * friend's save data. On success the friend is stored for visiting, analytics are recorded, any
 * available gift is generated, and the game returns to the connection screen. On failure the popup
 * offers retry or offline play. Setup must run before a visit, because m_marker supplies the
 * friend.
 */
using UnityEngine;

public class MapFriendInfoPanel : InfoContent
{
	[SerializeField]
    private UITexture m_portrait = null;
    [SerializeField]
    private UILabel m_friendName = null;
    [SerializeField]
    private GameObject m_giftSprite = null;
    [SerializeField]
    private UILabel m_bestStreakLabel = null;
    /// <summary>
    /// When set, forces the failure branch even if the friend's save data arrived.
    /// </summary>
    [SerializeField]
    private bool m_simulateError;
    
    private MapFriendMarker m_marker;
    private ConfirmPopup m_friendDownloadPopup;

    /// <summary>
    /// Set in StartProcess and used by every later step for its popup, friend and finalisation.
    /// </summary>
    private ServerVisitFriendProcess m_serverProcess;

    private void VisitFriend()
    {
        MonoSingleton<App>.Instance.TriggerReconnectionProcess(
        	true,
        	(result)=>
	        {
	            if (result)
	            {
	                MonoSingleton<App>.Instance.TriggerProcess(new ServerVisitFriendProcess(StartProcess,m_marker.SelectedFriend));
	            }
	        });
    }
    
    private void StartProcess(ServerProcess process)
    {
    	m_serverProcess = process as ServerVisitFriendProcess;
    	
    	StartVisit();
    }
    
    private void StartVisit()
    {
    	m_serverProcess.Popup.Message.text = StringLocalisation.Localise("STRING_MESSAGE_DOWNLOAD_FRIEND_DATA");
        m_serverProcess.Popup.ShowOKButton(false);
        m_serverProcess.Popup.ShowCancelButton(false);
        
        // The local save happens before the download, and so before the game leaves for the
        // connection screen.
        MonoSingleton<App>.Instance.SavegameManager.SaveLocal(true);
        
        DownloadFriendData();
    }
    
    private void DownloadFriendData()
    {
        // Rewrites the waiting text and hides both buttons again, because a retry re-enters here
        // from the error popup.
        m_serverProcess.Popup.Message.text = StringLocalisation.Localise("STRING_MESSAGE_DOWNLOAD_FRIEND_DATA");
        m_serverProcess.Popup.ShowOKButton(false);
        m_serverProcess.Popup.ShowCancelButton(false);
        
        m_serverProcess.Friend.DownloadSavedata(
        	(friend)=>
	        {
	        	if (friend.SavedFile != null && !m_simulateError)
	            {
	                SocialManager.Instance.FriendToBeVisited = friend;
	                LittleRaidersAnalytics.Instance.LR_VisitFriend();
	                
	                // A gift is generated only if the gift manager reports one available for this
	                // friend.
	                if (MonoSingleton<App>.Instance.PlayerGiftManager.IsGiftAvailableForPlayer(friend.UserId))
	                    MonoSingleton<App>.Instance.PlayerGiftManager.GenerateGiftForPlayer(friend.UserId);
	                
	                m_serverProcess.ClosePopup();
	                MonoSingleton<App>.Instance.GoBackToConnectionScreen();
	            }
	            else
	            {
	                //error while downloading data.
	                //ask if retry or switch to offline
	                m_serverProcess.Popup.Setup(StringLocalisation.Localise("STRING_CONNECTION_RETRY"), StringLocalisation.Localise("STRING_CONNECTION"), StringLocalisation.Localise("STRING_SWITCH_TO_OFFLINE_POPUP_MESSAGE"), false, false);
	                m_serverProcess.Popup.ShowOKButton(true, (popup) =>
	                {
	                    DownloadFriendData();
	                });
	
	                m_serverProcess.Popup.ShowCancelButton(true, StringLocalisation.Localise("STRING_CONTINUE_OFFLINE"), (popup) =>
	                {
	                    // Choosing offline marks the server disconnected, then closes and
	                    // finalises the process without visiting.
	                    RaidersServer.instance.Connected = false;
	                    
	                    m_serverProcess.ClosePopup();
                        m_serverProcess.Finalise();
	                });
	            }
	        });
    }

    public void Setup(MapFriendMarker marker)
    {
        m_marker = marker;
        // The friend's picture, name, streak and gift state are all read from the marker's
        // selected friend.
        m_portrait.mainTexture = m_marker.SelectedFriend.Picture;
        m_friendName.text = m_marker.SelectedFriend.Name;

        m_bestStreakLabel.text = string.Format(StringLocalisation.Localise("STRING_WANTED_LEVEL_STREAK_MAX"), m_marker.SelectedFriend.Streak);

        bool hasGift = MonoSingleton<App>.Instance.PlayerGiftManager.IsGiftAvailableForPlayer(m_marker.SelectedFriend.UserId);
        m_giftSprite.SetActive(hasGift);
    }

    public override void PlayShowAnimation()
    {
    	
        // Plays the clip forward at 1.5x from its start.
        animation["InfoPanelShow"].speed = 1.5f;
        animation["InfoPanelShow"].time = 0f;
        animation.Play("InfoPanelShow");
    }

    public override void PlayHideAnimation()
    {
        // Hiding plays the same clip backward at 1.5x from its end, so one clip serves both
        // directions.
        animation["InfoPanelShow"].speed = -1.5f;
        animation["InfoPanelShow"].time = animation["InfoPanelShow"].length;
        animation.Play("InfoPanelShow");
    }
}
