/*
 * Represents a save upload whose background and timer-pause flags come from the caller and go
 * straight to the base, plus a fire-and-forget flag exposed to callers. While connecting it shows
 * a save-upload loading popup with its buttons hidden.
 */
using UnityEngine;

public class ServerUploadSaveProcess : ServerProcess 
{
	private bool m_fireAndForget;


	public ServerUploadSaveProcess( ServerProcessType type, System.Action<ServerProcess> function, bool backgroundProcess, bool pauseTimerOnTrigger, bool fireAndForget ) : base( type, function, backgroundProcess, pauseTimerOnTrigger )
	{
		m_fireAndForget = fireAndForget;
	}
	
	public bool FireAndForget {	get{ return m_fireAndForget;	} }


	#region ShowConnectionPopup
	/// <summary>
	/// Reuses the shared popup if one already exists, so the text shown may belong to another
	/// process type.
	/// </summary>
	public override ConfirmPopup ShowConnectionPopup()
	{
		if ( s_popup == null )
		{
			s_popup = ConfirmPopup.ShowDefaultPopup( StringLocalisation.Localise( "STRING_CONTINUE" ), 
			                                         StringLocalisation.Localise( "STRING_SAVE_UPLOAD_TITLE" ), 
			                                         StringLocalisation.Localise( "STRING_SAVE_UPLOAD_MESSAGE" ),
			                                         null, 
			                                         null,
			                                         true, 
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
