// Stand-in for the Android local-notification plug-in (Java class
// com.AndroidTools.Notification.MainActivity) that the game calls through AndroidJavaClass. The host
// registers it with AndroidJavaClass.RegisterPlugin; it keeps what is scheduled.
using System;
using System.Collections.Generic;

namespace ServiceStandIns
{
	/// <summary>
	/// Keeps scheduled notifications in memory by id, and a repeated id replaces the old one.
	/// Network and country queries get fixed answers.
	/// </summary>
	public class AndroidNotificationPlugin
	{
		public const string ClassName = "com.AndroidTools.Notification.MainActivity";

		public class Scheduled
		{
			public string Id;
			public string Title;
			public string Body;
			public DateTime FireTime;
			public string Sound;
		}

		public readonly Dictionary<string, Scheduled> Notifications = new Dictionary<string, Scheduled>();
		public int LaunchCount;

		public double getAndroidTime()
		{
			return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
		}

		public bool isConnected()
		{
			return true;
		}

		public string getCountry()
		{
			return "us";
		}

		public int getNotificationLaunchCount()
		{
			return LaunchCount;
		}

		public bool isConnectedWifi()
		{
			return true;
		}

		public bool isConnectedMobile()
		{
			return false;
		}

		public void ScheduleNotification(string id, string title, string body, int seconds, string sound)
		{
			Notifications[id] = new Scheduled { Id = id, Title = title, Body = body, FireTime = DateTime.Now.AddSeconds(seconds), Sound = sound };
		}

		public void CancelNotification(string id)
		{
			Notifications.Remove(id);
		}

		public void CancelAllNotification()
		{
			Notifications.Clear();
		}
	}
}
