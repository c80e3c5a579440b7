using System;

/// <summary>
/// The device's local notifications and the device facts that go with them.
/// </summary>
public interface INotificationPlatform
{
	double getTime();
	bool isConnected();
	string getCountry();
	int getNotificationLaunchCount();
	bool isDeviceWifiUsed();
	bool isDeviceDataUsed();
	void PushNotification(int id, string body, DateTime date);
	int GetLatestReceivedNotificationTime();
	bool ClearNotification(int id);
	void ClearAllNotifications();
	void ClearRecievedNotifications();
	bool EnableNotificationSound { get; set; }
	string DebugDump();
}
