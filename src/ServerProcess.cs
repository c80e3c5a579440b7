using UnityEngine;
using System;

/// <summary>
/// Base for server steps: holds one popup shared by all processes and optionally pauses the game
/// timer while running.
/// </summary>
public class ServerProcess
{
	/// <summary>
	/// Static, so a popup opened by one process stays in use by the next until ClosePopup clears
	/// it.
	/// </summary>
	protected static ConfirmPopup			s_popup;	// Popup used for the Handshake process
	private ServerProcessType				m_processType;
	private Action<ServerProcess>			m_processCallback;
	private bool							m_backgroundProcess;
	private bool							m_pauseTimerOnTrigger;
	
	private static Action<ServerProcess>	s_onProcessFinishedCallback;	// Callback that is fired always at the end of a process
																			// Meant to be used for running commands at the end of each server communication without using
																			// this object as its owner
	
	/*
	 * For possible immediate calls.
	 * If we need to receive data from the server, we'll have to wait for the result 
	 * before calling the next server event handler
	 */
	public ServerProcess (ServerProcessType type, Action<ServerProcess> function, bool backgroundProcess, bool pauseTimerOnTrigger)
	{
		m_pauseTimerOnTrigger = pauseTimerOnTrigger;
		m_backgroundProcess   = backgroundProcess;
		m_processType		  = type;
		m_processCallback	  = function;
	}
	
	/*
	 * Sets the process finish callback
	 */
	public static void SetProcessFinishCallback (Action<ServerProcess> callback)
	{
		s_onProcessFinishedCallback = callback;
	}
	
	public ConfirmPopup Popup
	{
		get
		{
			return s_popup;
		}
	}
	/*
	 * Pending Started flag
	 */
	public virtual bool PendingStart
	{
		get
		{
			return false;
		}
	}
	
	public ServerProcessType Type
	{
		get
		{
			return m_processType;
		}
	}
	
	public bool BackgroundProcess
	{
		get
		{
			return m_backgroundProcess;
		}
	}
	
	/*
	 * Immediate Trigger
	 */
	public virtual void Trigger()
	{
		if(m_pauseTimerOnTrigger)
		{
			App.Instance.GameTimer.enabled = false;	
		}
		
		// A popup is created only for foreground processes and only when none is open yet.
		if (!PendingStart && Popup == null && !this.BackgroundProcess)
		{
			ShowConnectionPopup();
		}
		
		// The callback runs after the popup exists so the handler can configure it right away.
		m_processCallback(this);
	}
	
	/*
	 * Force to stop the process
	 */
	public virtual void Finalise()
	{
		// The timer is enabled again only if Trigger disabled it.
		if(m_pauseTimerOnTrigger)
		{
			App.Instance.GameTimer.enabled = true;
		}
		
		if (s_onProcessFinishedCallback != null)
		{
			s_onProcessFinishedCallback(this);
		}
		// Dropped so a finished process can't be triggered again; Trigger after Finalise throws.
		m_processCallback = null;
	}
	
	/*
	 * Show or create a popup with the given values
	 */
	public virtual ConfirmPopup ShowConnectionPopup ()
	{
		if (s_popup == null)
		{
			s_popup = ConfirmPopup.ShowDefaultOneButtonPopup(StringLocalisation.Localise("STRING_CONNECTION_RETRY"), StringLocalisation.Localise("STRING_CONNECTION"), StringLocalisation.Localise("STRING_CONNECTING"), null, null, true, true, true);
			s_popup.ShowOKButton(false);
			s_popup.ShowCancelButton(false);
			s_popup.LoadingAnimActive = true;
		}
		return s_popup;
	}
	
	/*
	 * Close the popup
	 */
	public void ClosePopup ()
	{
		if (s_popup != null)
		{
			s_popup.Close();
			s_popup = null;
		}
	}
	
	public void DisplayPopup (string text, string okBtnText, bool enableCancelBtn, bool enableAnim)
	{
		DisplayPopup(text, okBtnText, enableCancelBtn, enableAnim, null, null);
	}

	public void DisplayPopup (string text, string okBtnText, bool enableCancelBtn, bool enableAnim, Action<ConfirmPopup> onConfirm, Action<ConfirmPopup> onCancel)
	{
		if (s_popup == null)
		{
			ShowConnectionPopup();
		}
		s_popup.Message.text		= text;
		s_popup.ButtonConfirmText	= okBtnText;
		// An empty OK text hides the OK button.
		s_popup.ShowOKButton(okBtnText != string.Empty, onConfirm);
		s_popup.ShowCancelButton(enableCancelBtn);
		s_popup.LoadingAnimActive	= enableAnim;
		s_popup.OnCancel = onCancel;
	}
}

/// <summary>
/// Reconnection always runs in the foreground with the game timer paused, and reports success to
/// its caller after base finalising.
/// </summary>
public class ServerReconnectionProcess : ServerProcess
{
	private Action<bool>	m_callback;
	private bool			m_bTriggeredByAUserAction = false;
	
	public ServerReconnectionProcess (ServerProcessType type, Action<ServerProcess> function, ConfirmPopup popup, bool bTriggeredByAUserAction, Action<bool> callback)
		: base(type, function, false, true)
	{
		m_callback				  = callback;
		m_bTriggeredByAUserAction = bTriggeredByAUserAction;
	}
	
	public bool TriggeredByAUserAction
	{
		get
		{
			return m_bTriggeredByAUserAction;
		}
	}
	
	public void Finalise (bool success)
	{
		base.Finalise();
		
		if (m_callback != null)
		{
			m_callback(success);
		}
	}
	
	public override ConfirmPopup ShowConnectionPopup ()
	{
		if (ServerProcess.s_popup == null)
		{
			// Uses the reconnection-specific popup, but shares the same static slot as other
			// processes.
			ServerProcess.s_popup = ConfirmPopup.ShowReconnectionPopup();
		}
		return ServerProcess.s_popup;
	}
}
