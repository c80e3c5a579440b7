using Stopwatch = System.Diagnostics.Stopwatch;

using System.Runtime.InteropServices;

public static class TimeTicks
{
#if !UNITY_EDITOR && UNITY_ANDROID
    [DllImport("CpuTime")]
    private static extern double getRealTime();
#endif

    /// <summary>
    /// Gets CPU time since boot, does not take into account the sleep time!
    /// </summary>
    /// <returns></returns>
    public static double GetRealTime()
    {
        double realtime = 0;
#if UNITY_EDITOR || UNITY_STANDALONE
        // Do nothing. OnApplicationsPause does not exists on advanced secutiry builds.
#elif ( UNITY_IPHONE || UNITY_ANDROID ) || UNITY_WP8 || UNITY_WP_8_1 || UNITY_WSA
        // This is to make sure it is not calling again from RealTimeRestoration
        if ( App.Instance != null )
        {
            if(App.Instance.NotificationManager.IsNotificationPlaform())
                realtime = App.Instance.NotificationManager.getTime();
        } 
        else
        {
            AndroidLocalNotification androidNotification = new AndroidLocalNotification ();
            realtime = androidNotification.getTime ();
        }
#endif 

        return realtime;
    }
}
