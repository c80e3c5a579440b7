/*
 * Keeps the latest server time reported by heartbeats; ServerTime stays at DateTime(0) until
 * UpdateHeartbeat is first called.
 */
using System;

public class BackendSync : MonoSingleton<BackendSync> {

	DateTime m_serverTime = new DateTime(0);
	
	public DateTime ServerTime
	{
		get { return m_serverTime; }
	}
	
	protected override void Awake()
	{
		base.Awake();
	}

	public override bool InitialiseMonoSingleton()
	{
		base.InitialiseMonoSingleton();

		return true;
	}
	
	public void UpdateHeartbeat( long serverTimestamp )
	{
		// The timestamp is read as milliseconds since the Unix epoch in UTC, so 86400000 gives
		// midnight UTC on 2 January 1970.
		m_serverTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		m_serverTime = m_serverTime.AddMilliseconds(serverTimestamp);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

}
