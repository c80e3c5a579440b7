/*
 * Implements INotificationPlatform by keeping scheduled notifications in an in-memory dictionary
 * keyed by notification id. PushNotification reuses the entry for an id that is already stored and
 * overwrites its body and date. Clearing removes entries, and DebugDump lists every stored entry
 * with its time remaining. The device, network and time queries return fixed values, and clearing
 * received notifications does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EditorNotifications : INotificationPlatform
{
    private bool m_soundEnabled = false;

    private Dictionary<int, LocalNotif> m_localNotifications = new Dictionary<int, LocalNotif>();
    
    public EditorNotifications()
    {

    }

    /// <summary>
    /// Keeps at most one entry per id: a second push with the same id changes the stored entry in
    /// place rather than adding another.
    /// </summary>
    public void PushNotification(int id, string body, DateTime date)
    {
        LocalNotif previousNotif = GetCurrentNotification(id);  //Check if id exists
        if (previousNotif == null)
        {
            previousNotif = new LocalNotif();
            m_localNotifications.Add(id, previousNotif);
        }
        
        previousNotif.body = body;
        previousNotif.date = date;
    }

    public double getTime()
    {
        // Always reports zero rather than reading a clock.
        double unixTimestamp = 0;
        return unixTimestamp;
    }

    public string getCountry()
    {
        return "US";
    }

    public int getNotificationLaunchCount()
    {
        return 0;
    }

    public bool isConnected()
    {
        return true;
    }

    public bool isDeviceWifiUsed()
    {
        return true;
    }

    public bool isDeviceDataUsed()
    {
        return true;
    }

    public int GetLatestReceivedNotificationTime()
    {
        // Returns -1, the same value NotificationManager starts its latest notification time with.
        return -1;
    }

    public bool ClearNotification(int id)
    {
        // Returns false when the id was never stored, because Dictionary.Remove reports whether a
        // key was found.
        return m_localNotifications.Remove(id);
    }

    public void ClearAllNotifications()
    {
        m_localNotifications.Clear();
    }

    public void ClearRecievedNotifications()
    {

    }

    private LocalNotif GetCurrentNotification(int id)
    {
        if (m_localNotifications.ContainsKey(id))
        {
            return m_localNotifications[id];    
        }
        return null;
    }

    public bool EnableNotificationSound
    {
        get
        {
            return m_soundEnabled;
        }
        set
        {
            m_soundEnabled = value;
        }
    }


    public string DebugDump()
    {
        string outString = "Notifications\n";

        foreach (KeyValuePair<int, LocalNotif> pair in m_localNotifications)
        {
            outString += pair.Value.body + " - ";
            outString += pair.Value.date.ToString() + " - ";

            // The span is negative once the date has passed, and the custom format has no sign, so
            // a past date prints like a future one at the same distance.
            TimeSpan timeLeft = pair.Value.date.Subtract(DateTime.Now);
            outString += String.Format("{0:dd\\.hh\\:mm\\:ss}\n", timeLeft); 
        }

        return outString;
    }

    /// <summary>
    /// Stored by reference, so PushNotification updates an entry by editing this object directly.
    /// </summary>
    private class LocalNotif
    {
        public string body;
        public DateTime date;
    }

}
