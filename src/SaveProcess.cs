/*
 * Uploads the savegame for a ServerUploadSaveProcess and reports the result. Fire-and-forget
 * uploads finalise at once with no callback. Background uploads stay silent on success, and also
 * on failure while offline, but a failure while connected sets m_forcePopup so that a retry shows
 * the upload popup. User uploads always end in a result popup whose buttons finalise, retry
 * through StartProcess, or switch the game offline.
 */
using UnityEngine;

public class SaveProcess : MonoBehaviour
{
	[SerializeField]
	private bool			m_simulateError = false;
	private ServerUploadSaveProcess	m_process;
	/// <summary>
	/// Reset by Trigger and set after a background failure, so a retry from the failure popup shows
	/// the upload popup even for a background process.
	/// </summary>
	private bool			m_forcePopup;
	
	public void Trigger (ServerProcess process)
	{
		m_process 	  = process as ServerUploadSaveProcess;
		m_forcePopup  = false;
		StartProcess();
	}
	
	private void StartProcess ()
	{
		// The popup is set up only when it should be visible: for user uploads, or for background
		// retries after a failure.
		if(!m_process.BackgroundProcess 
			|| m_forcePopup)
		{
			m_process.Popup.Setup(StringLocalisation.Localise("STRING_CONNECTION_RETRY"), StringLocalisation.Localise("STRING_SAVE_UPLOAD_TITLE"), StringLocalisation.Localise("STRING_SAVE_UPLOAD_MESSAGE"), false, false);
			m_process.Popup.ShowOKButton(false);
			m_process.Popup.ShowCancelButton(false);
		}
		
		if(m_process.FireAndForget)
		{
			// No callback is passed, so the result is never seen here and the process finalises
			// straight away.
			App.Instance.SavegameManager.UploadToServer(null);
			m_process.Finalise();
		}
		else
		{
			App.Instance.SavegameManager.UploadToServer( (flt) =>
			{
				if(m_simulateError)
					flt=FileTransfertResult.ErrorServerCommunication;
				
				if(m_process.BackgroundProcess)
				{
					if(flt!=FileTransfertResult.Success)
					{
						// A background failure while already offline is dropped silently and the
						// process finalised.
						if(RaidersServer.instance.Connected)
						{
							m_forcePopup = true;
							ShowSaveResult(false);
						}
						else
						{
							m_process.ClosePopup();
							m_process.Finalise();
						}
					}
					else
					{
						// The last device is recorded only after a successful upload, both here
						// and when the success popup is shown.
						RaidersServer.instance.SetLastDevice();
						m_process.ClosePopup();
						m_process.Finalise();
					}
				}
				else
				{//User process, show the upload result to the user
					// The popup shows success only for a Success result; every other value takes
					// the retry or offline branch.
					ShowSaveResult(flt==FileTransfertResult.Success);
				}
			});
		}
	}
	
	private void ShowSaveResult (bool result)
	{
		m_process.ShowConnectionPopup();
		
		if (result)
		{
			m_process.Popup.Setup(StringLocalisation.Localise("STRING_CONTINUE"), StringLocalisation.Localise("STRING_SAVE_UPLOAD_TITLE"), StringLocalisation.Localise("STRING_SAVE_UPLOAD_SUCCESS"), false, false);
			m_process.Popup.Message.text = StringLocalisation.Localise("STRING_SAVE_UPLOAD_SUCCESS");
			m_process.Popup.ShowOKButton(true, (popup) =>
			{
				m_process.ClosePopup();
				m_process.Finalise();
			});
			RaidersServer.instance.SetLastDevice();
		}
		else
		{
			m_process.Popup.Setup(StringLocalisation.Localise("STRING_CONNECTION_RETRY"), StringLocalisation.Localise("STRING_WARNING"), StringLocalisation.Localise("STRING_SWITCH_TO_OFFLINE_POPUP_MESSAGE"), false, false);
			m_process.Popup.ShowOKButton(true, (popup) =>
			{
				StartProcess();
			});
			m_process.Popup.ShowCancelButton(true, StringLocalisation.Localise("STRING_CONTINUE_OFFLINE"), (popup) =>
			{
				// Continuing offline clears Connected, so later background failures are dropped
				// silently instead of opening this popup.
				RaidersServer.instance.Connected = false;
				m_process.ClosePopup();
				m_process.Finalise();
			});
		}
		
		//Remove animation if sceen came from battle
		m_process.Popup.animation.Stop();
		// Jumping the show animation to its end makes the popup appear at once in its final pose.
		m_process.Popup.animation["ConfirmPopupShow"].time = m_process.Popup.animation["ConfirmPopupShow"].length;
		m_process.Popup.transform.localPosition = new Vector3(0f, 0f, -420f);
	}
}
