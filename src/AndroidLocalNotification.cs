/*
 * Wraps static methods of one Android Java class to read device time, connectivity and country,
 * and to schedule or cancel local notifications. The constructor fills the shared static class
 * handle, so an instance must exist before any method runs, and each new instance replaces that
 * handle. Ids travel to Java as strings, and scheduling first cancels the same id, so reusing an
 * id replaces the pending notification. Sound is attached only when enabled and the target hour is
 * daytime.
 */
using UnityEngine;
using System;



/// <summary>
/// Beware, there is a lot of risk of collision. Generate your ids statically !
/// </summary>
public class AndroidLocalNotification: INotificationPlatform
{

	/// <summary>
	/// Shared by all instances and null until a constructor runs, so any call made before then
	/// throws a NullReferenceException.
	/// </summary>
	private static AndroidJavaClass jc = null;
	
	/// <summary>
	/// Specifies whether notification sound is enabled.
	/// </summary>
	private bool m_soundEnabled = false;

	

	public AndroidLocalNotification() {
		jc = new AndroidJavaClass("com.AndroidTools.Notification.MainActivity");
	}

	public double getTime() {
		return jc.CallStatic<double>("getAndroidTime");
	}

    /// <summary>
    /// Gets a value indicating whether the device is connected to the internet.
    /// </summary>
	public bool isConnected() {
		return jc.CallStatic<bool>("isConnected");
	}

    /// <summary>
    /// Gets a string with the country code of the device (us, uk, se, etc)
    /// </summary>
    public string getCountry() {
		return jc.CallStatic<string>("getCountry");
	} 
	public int getNotificationLaunchCount() {
		return jc.CallStatic<int>("getNotificationLaunchCount");
	}

    /// <summary>
    /// Gets a value indicating whether the device is connected to a Wi-Fi network.
    /// </summary>
	public bool isDeviceWifiUsed() {
		return jc.CallStatic<bool>("isConnectedWifi");
	}

    /// <summary>
    /// Gets a value indicating whether the device is using a cellular network.
    /// </summary>
	public bool isDeviceDataUsed() {
		return jc.CallStatic<bool>("isConnectedMobile");
	}

    /// <summary>
    /// Schedules a local notification on the device.
    /// </summary>
    public void PushNotification(int id, string body, System.DateTime date)
	{
		// Cancelling first means that a second PushNotification with the same id replaces the
		// earlier one instead of adding another.
		jc.CallStatic("CancelNotification",id.ToString());
		// The delay is measured from local now; for example, a date ten minutes ahead gives 600
		// seconds, and a past date gives a negative span.
		TimeSpan time = (date - System.DateTime.Now);

        string Title = "Little Raiders";
        // The cast truncates toward zero, so 90.9 seconds becomes 90; the sound argument is null
        // when SoundName rejects the time.
        jc.CallStatic("ScheduleNotification", id.ToString(), Title, body, (int)time.TotalSeconds, SoundName(date));

	}

    /// <summary>
    /// Gets the time of the latest received notification.
    /// </summary>
    public int GetLatestReceivedNotificationTime() {
		return 0;
	}

	/// <summary>
	/// Cancels a pending notification using the specified id.
	/// </summary>
	public bool ClearNotification(int id) {

		jc.CallStatic("CancelNotification",id.ToString());
		// Returns true whether or not a notification with this id was pending.
		return true;

	}

    /// <summary>
    /// Cancels all the pending notifications.
    /// </summary>
    public void ClearAllNotifications() {
        jc.CallStatic("CancelAllNotification");
        return;
    }

    /// <summary>
    /// Clears the notifications that are currently in the notification tray. Clears
    /// the badge number off the notification icon.
    /// </summary>
    public void ClearRecievedNotifications() {

    }

    /// <summary>
    /// Gets or sets a value indicating whether notification sound effect is enabled.
    /// </summary>
    public bool EnableNotificationSound
    {
        get { return m_soundEnabled; }
        set { m_soundEnabled = value; }
    }

    private string SoundName(DateTime date)
    {
        // Checks the notification's own hour, not the current hour: with sound enabled, hours 8
        // through 22 give "Default", while 7 or 23 give null.
        if (m_soundEnabled && (date.Hour >= 8 && date.Hour < 23))
        {
            return "Default";
        }
        return null;
    }

	public string DebugDump() {

		return null;
	}
}
