/*
 * Wraps a request to download a Facebook friend's data as a VisitFriend server process, keeping
 * the friend for the handler to read through Friend. Its connection popup uses the same text and
 * settings as ServerFacebookProcess.
 */
using UnityEngine;

public class ServerVisitFriendProcess : ServerProcess 
{
	private FacebookFriend m_friend;

	/// <summary>
	/// Passes false for both base flags, unlike ServerFacebookProcess, which passes true for the
	/// second.
	/// </summary>
	public ServerVisitFriendProcess( System.Action<ServerProcess> function, FacebookFriend friend ) : base( ServerProcessType.VisitFriend, function, false, false )
	{
		m_friend = friend;
	}


	public FacebookFriend Friend{ get{	return m_friend; } }



	#region ShowConnectionPopup
	
	public override ConfirmPopup ShowConnectionPopup()
	{
		if ( s_popup == null )
		{
			s_popup = ConfirmPopup.ShowDefaultPopup( StringLocalisation.Localise( "STRING_CONTINUE" ), 
			                                         StringLocalisation.Localise( "STRING_CONNECTION" ), 
			                                         StringLocalisation.Localise( "STRING_MESSAGE_DOWNLOAD_FRIEND_DATA" ),
			                                         null, 
			                                         null,
			                                         false, 
			                                         true,
			                                         false );

			s_popup.ShowOKButton( false );
			s_popup.ShowCancelButton( false );
			s_popup.LoadingAnimActive = true;
		}
		
		return s_popup;
	}
	#endregion
}
