/*
 * Represents a Facebook server operation that reports completion through a success callback and
 * shows a loading popup while connecting. A popup passed in becomes the shared popup that
 * ShowConnectionPopup then returns; otherwise a default one is built. Finalise(bool) invokes the
 * callback before the base Finalise runs.
 */
using UnityEngine;

public class ServerFacebookProcess : ServerProcess
{
	private System.Action<bool,ServerFacebookProcess> m_onFinished = null;

	/// <summary>
	/// Passes false and true as the base flags, the positions ServerUploadSaveProcess names
	/// backgroundProcess and pauseTimerOnTrigger; a null popup leaves any existing shared popup
	/// untouched.
	/// </summary>
	public ServerFacebookProcess( ServerProcessType type, System.Action<ServerProcess> function, ConfirmPopup popup, System.Action<bool,ServerFacebookProcess> onFinished ) : base( type, function, false, true )
	{
		if ( popup != null )
		{
			s_popup = popup;
		}
		m_onFinished = onFinished;
	}


	public void Finalise(bool success)
	{
		if ( m_onFinished != null )
		{
			m_onFinished(success, this);
		}

		Finalise();
	}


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

			// With both buttons hidden the user cannot dismiss this popup, so it stays until
			// closed elsewhere.
			s_popup.ShowOKButton( false );
			s_popup.ShowCancelButton( false );
			s_popup.LoadingAnimActive = true;
		}

		return s_popup;
	}

	#endregion

}
