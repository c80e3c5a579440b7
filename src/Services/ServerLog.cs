using UnityEngine;

namespace Raiders
{
/// <summary>
/// Sends the client's error reports with the server traffic; while disabled they are only kept
/// locally.
/// </summary>
public class ServerLog : MonoBehaviour
{
	private System.Collections.Generic.List<string> m_entries = new System.Collections.Generic.List<string>();

	public System.Collections.Generic.List<string> Entries
	{
		get { return m_entries; }
	}

	public void SendLog(string title, string message)
	{
		string entry = title + ": " + message;
		m_entries.Add(entry);
		if (enabled)
		{
			Debug.Log("[ServerLog] " + entry);
		}
	}
}
}
