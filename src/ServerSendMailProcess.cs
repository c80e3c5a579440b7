/*
 * Holds the recipient, mail type and Hashtable body of an outgoing mail as a SendMail server
 * process, without overriding ShowConnectionPopup.
 */
using UnityEngine;
using System.Collections;

public class ServerSendMailProcess : ServerProcess 
{
	private string m_recipient;
	private MailType m_mailType;
	private Hashtable m_body;

	public ServerSendMailProcess( System.Action<ServerProcess> function, string recipient, MailType type, Hashtable body ) : base( ServerProcessType.SendMail, function, false, false )
	{
		m_recipient = recipient;
		m_mailType = type;
		m_body = body;
	}

	public string Recipient{ get{ return m_recipient; } }
	public MailType  MailType{ get{ return m_mailType; } }
	public Hashtable Body{ get{ return m_body; } }
}
