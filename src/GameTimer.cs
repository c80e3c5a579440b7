/*
 * Keeps the game clock, pause state, time scale and day/night lighting. Game time is the start
 * DateTime plus CPU seconds from TimeTicks plus an accumulated skipped span, which Update grows to
 * follow the time scale and SkipTime grows directly. Server time is the last synced server value
 * plus CPU seconds since that sync. Each frame Update advances any lighting transition, then
 * UpdateDayLight derives daylight, light mode and time of day and fires OnDaylightChanged when
 * daylight changes. Save data records the skipped span and save-time stamps, which
 * SecondsSinceLastSave uses to measure time away.
 */
using System;
using UnityEngine;

public class GameTimer: MonoBehaviour, ISavable
{  
	#region Constants

	private const float kfMinTimeScale = 0.1f;
	private const float kfMaxTimeScale = 99.0f;
    /// <summary>
    /// Dawn and dusk bounds in seconds of the day: dawn runs 05:00 to 07:00 and dusk 17:00 to
    /// 19:00, two hours each.
    /// </summary>
    public const  float kfDawnStart = 18000.0f;
    public const  float kfDawnStop = 25200.0f;
    public const  float kfDuskStart = 61200.0f;
    public const  float kfDuskStop = 68400.0f;

	#endregion
	//-------------------------------------------------
	#region Private members

    private TimeSpan m_TotalSkippedTime;

    /// <summary>
    /// Kept between kfMinTimeScale and kfMaxTimeScale. An unpause that uses the Unity timescale
    /// restores Time.timeScale to this value.
    /// </summary>
    private float m_TimeScale;  

    private DateTime m_InitTime;

    private double m_InitCPUTime;

    private DateTime m_LastSavedServerTime;
    private double m_LastSavedCPUTime;

    /// <summary>
    /// Second CPU save stamp, chosen over m_LastSavedCPUTime when m_UseLastTreeSave is set.
    /// </summary>
    private double m_LastSavedInTreeTime; // Saved per building...
    
    private DateTime m_LastServerTime; // The most recent server time.
    private double m_CPUTimeAtServerSync; // CPU time log when the server sync back was received.
    private bool m_UseLastTreeSave = false;

    /// <summary>
    /// While m_forceLight is set, CalculateDaylight returns m_forceLightVal. Transitions lerp that
    /// value between the from and to values over m_totalTransitionTime seconds.
    /// </summary>
    private float m_forceLightVal;
    private float m_transitionFromVal;
    private float m_transitionToVal;
    private bool  m_forceLight;
    private float m_transitionToRealTimer;
    private float m_totalTransitionTime;
    private bool  m_clampAtEnd;
    private float m_lastDaylight;

    private float m_lightMode;
    
    private bool m_paused = false;
    public bool IsPaused { get { return m_paused; } }
    
    private TimeOfDay m_currentTOD;
    public TimeOfDay TimeOfDay { get { return m_currentTOD; } }

    public static System.Action<bool> OnPause = null;
    
    #endregion
	//-------------------------------------------------

	#region MonoBehaviour methods

    private void FireOnPause(bool pause)
    {
       if (OnPause != null) OnPause(pause);
    }
    
    private void Awake()
    {
        // Game time starts at the local clock. UpdateServerTime then replaces the server baseline.
        m_InitTime = m_LastServerTime = DateTime.Now;
        m_InitCPUTime = TimeTicks.GetRealTime();

        m_TotalSkippedTime = new TimeSpan( 0 );  // 0
        
        m_TimeScale = 1.0f;

        UpdateServerTime();
    }

    #endregion
	//-------------------------------------------
    #region Public methods    
    public void Initialise()
    {
        m_lastDaylight = CalculateDaylight();
    }

    public void Pause(bool pause)
    {
        Pause(pause, false);
    }

    /// <summary>
    /// Changes Time.timeScale only when useUnityTimescale is true. Otherwise the pause shows only
    /// through m_paused, GetDeltaTime and GetTimeScale.
    /// </summary>
    public void Pause(bool pause, bool useUnityTimescale)
    {
        m_paused = pause;
        
        if (useUnityTimescale)
        {
            if (pause)
            {
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = m_TimeScale;
            }
        }
        FireOnPause(pause);
    }

    public void UpdateServerTime()
    {
        m_LastServerTime = MonoSingleton<BackendSync>.Instance.ServerTime;
        
        // Get CPU Time at the moment we received the server time.
        m_CPUTimeAtServerSync = TimeTicks.GetRealTime();
    }
    
    /// <summary>
    /// Updates the game timer based on if the game is paused
    /// </summary>
    void Update()
    {
        // Time.deltaTime is already scaled, so this adds the gap between scaled and real time. At
        // scale 2, a real 0.05 s frame has deltaTime 0.1 and adds 0.05, so GetTime moves 0.1. At
        // scale 1 it adds nothing, and below 1 the addition is negative.
        m_TotalSkippedTime += TimeSpan.FromSeconds((Time.deltaTime * (1.0f - 1.0f / m_TimeScale)));

        if ( m_transitionToRealTimer > 0.0f )
        {
            // t rises from 0 at the start of the transition toward 1 as the timer counts down.
            float t = ( m_totalTransitionTime - m_transitionToRealTimer ) / m_totalTransitionTime;
            m_forceLightVal = Mathf.Lerp( m_transitionFromVal, m_transitionToVal, t );

            m_transitionToRealTimer -= GetDeltaTime();

            if ( m_transitionToRealTimer <= 0.0f )
            {
                // A transition to real daylight stops forcing at its end. TransitionToDayLight
                // keeps forcing at the last lerped value.
                if ( m_clampAtEnd == false )
                {
                    m_forceLight = false;
                }

                m_transitionToRealTimer = 0.0f;
            }
        }

        UpdateDayLight();
    }

	/// <summary>
	/// Both offsets are in seconds, so a SkipTime of one hour moves the result forward one hour at
	/// once.
	/// </summary>
	public DateTime GetTime()
	{
        double currentRealTimeSinceStart = TimeTicks.GetRealTime() - m_InitCPUTime;            
		return m_InitTime.AddSeconds( currentRealTimeSinceStart + m_TotalSkippedTime.TotalSeconds );
	}

    public DateTime GetUserLocalTime()
    {
        return DateTime.Now;
    }
	
	public float GetTimeScale()
	{
        // While paused this returns a tiny positive value instead of zero, and GetDeltaTime does
        // the same.
        if (m_paused)
        {
            return 1e-08f;
        }

		return Time.timeScale;   
	}
	
    /// <summary>
    /// Get the delta time scaled by the game pause
    /// </summary>
    /// <returns></returns>
	public float GetDeltaTime()
	{
        if (m_paused)
        {
            return 1e-08f;
        }

        return Time.deltaTime;
	}

	public float GetSecondsSince(DateTime basetime)
	{
		DateTime currentTime = GetTime();
        return (float)( currentTime - basetime).TotalSeconds;
	}

    public float GetMinsSince( DateTime basetime )
    {
        DateTime currentTime = GetTime();
        return (float)( currentTime - basetime ).TotalMinutes;
    }

    public float GetDaysSince(DateTime baseTime)
    {
        DateTime currentTime = GetTime();
        return (float)(currentTime - baseTime).TotalDays;
    }

    /// <summary>
    ///  Use to scale the time in the game, e.g. 10x time, 0.5x time.
    /// </summary>
    /// <param name="fTimeScale"></param>
	public void SetTimeScale(float fTimeScale)
	{
		// Example: 150 becomes 99 and 0 becomes 0.1. The stored scale is also pushed to
		// Time.timeScale.
		if ( fTimeScale < kfMinTimeScale )
		{
			m_TimeScale = kfMinTimeScale;
		}
		else if ( fTimeScale > kfMaxTimeScale )
		{
			m_TimeScale = kfMaxTimeScale;
		}
		else 
		{
			m_TimeScale = fTimeScale;
		}

        Time.timeScale = m_TimeScale;
	}

    /// <summary>
    ///  Skips time - used for training troops off screen.
    /// </summary>
    /// <param name="time"></param>
    public void SkipTime(TimeSpan time)
    {
        m_TotalSkippedTime = m_TotalSkippedTime.Add(time);
    }

    /// <summary>
    /// Returns seconds since the last save from one of three baselines: the legacy save timestamp
    /// against server time, the stored server save time, or the CPU clock. isLegacySave only
    /// matters when userServerTime is true.
    /// </summary>
    public double SecondsSinceLastSave(bool isLegacySave, bool userServerTime)
    {
        double fSeconds = 0;

        if (isLegacySave && userServerTime)
        {
            //Coming from a legacy save...
            TimeSpan timeSinceLastSave = GetServerTime() - OBROFENSaveData.TimeStamp;
            fSeconds = timeSinceLastSave.TotalSeconds;
        }
        else if ( userServerTime )
        {
            TimeSpan timeSinceLastSave = GetServerTime() - m_LastSavedServerTime;
            fSeconds = timeSinceLastSave.TotalSeconds;
        }
        else
        {

            var realTime = TimeTicks.GetRealTime();

            // A CPU time below the saved one is taken to mean the counter started over, so the
            // whole current CPU time counts as elapsed.
            if ( realTime < GetLastSavedCPUTime() )
            {
                // We must have restarted.
                fSeconds = realTime;
            }
            else
            {
                fSeconds = realTime - GetLastSavedCPUTime();
            }
        }

        return fSeconds;
    }

    public void UseLastTreeSave( bool v )
    {
        m_UseLastTreeSave = v;
    }
    #endregion
	//-------------------------------------------------
	#region Private methods
    /// <summary>
    /// Gets the current server time
    /// </summary>
    /// <returns></returns>
    private DateTime GetServerTime()
    {
        // Server time advances by CPU seconds since the last sync, so it moves forward between
        // UpdateServerTime calls.
        double currentRealTimeSinceServerSync = TimeTicks.GetRealTime() - m_CPUTimeAtServerSync;
        return m_LastServerTime.AddSeconds(currentRealTimeSinceServerSync);
    }
    
    /// <summary>
    /// Gets the last saved cpu time
    /// </summary>
    /// <returns></returns>
    private double GetLastSavedCPUTime( )
    {
        // Which stamp SecondsSinceLastSave compares against depends on the last UseLastTreeSave
        // call.
        return m_UseLastTreeSave ? m_LastSavedInTreeTime : m_LastSavedCPUTime;
    }

    /// <summary>
    /// Gets the current the duration of the twilight period
    /// </summary>
    /// <returns></returns>
    public float GetDawnDuration()
    {
        return (kfDawnStop - kfDawnStart);
    }

    /// <summary>
    /// Gets the current the duration of the dusk period
    /// </summary>
    /// <returns></returns>
    public float GetDuskDuration()
    {
        return (kfDuskStop - kfDuskStart);
    }
    #endregion
    //------------------------------------------------

    #region Day/Night Cycle

    public float DayLight { get { return m_lastDaylight; } }

    public float LightMode { get { return m_lightMode; } }

    public void StopForcingDayLight()
    {
        m_forceLight = false;
    }

    public void ForceDayLight( float val )
    {
        m_forceLight = true;
        m_forceLightVal = val;
    }

    /// <summary>
    /// Starts a lerp from the current forced value to the real daylight computed now. The target is
    /// fixed at this moment and does not follow the clock during the transition.
    /// </summary>
    public void TransitionToRealDayLight( float time )
    {
        m_forceLight = true;
        m_transitionToRealTimer = time;
        m_totalTransitionTime = time;
        m_transitionFromVal = m_forceLightVal;
        m_transitionToVal = CalculateDaylightInternal();
        m_clampAtEnd = false;
    }

    /// <summary>
    /// Same lerp toward a fixed target. Forcing stays on at the end, so the light holds that value
    /// until StopForcingDayLight.
    /// </summary>
    public void TransitionToDayLight( float time, float targetDaylight )
    {
        m_forceLight = true;
        m_transitionToRealTimer = time;
        m_totalTransitionTime = time;
        m_transitionFromVal = m_forceLightVal;
        m_transitionToVal = targetDaylight;
        m_clampAtEnd = true;
    }

    /// <summary>
    /// Maps the game time of day to 0..1. It is 0 at or before dawn start and at or after dusk end,
    /// 1 from dawn end to dusk start, and an S-curve in between. Example: 06:00 is 21600 s, so t is
    /// 3600 / 7200 = 0.5.
    /// </summary>
    private float CalculateDaylightInternal()
    {
        float daylight = 1.0f;

        DateTime currentTime = GetTime();

        float secondsOfDay = (float)currentTime.TimeOfDay.TotalSeconds;

        // if between peak night time
        if ( secondsOfDay <= kfDawnStart
            || secondsOfDay >= kfDuskStop )
        {
            daylight = 0.0f;
        }
        // if between peak day time
        else if ( secondsOfDay >= kfDawnStop
                && secondsOfDay <= kfDuskStart )
        {
            daylight = 1.0f;
        }
        // if between dawn
        else if ( secondsOfDay > kfDawnStart
                && secondsOfDay <= kfDawnStop )
        {
            // Dawn time to Dawn End time
            float t = ( secondsOfDay - kfDawnStart ) / ( kfDawnStop - kfDawnStart );

            // S curve t between [0..1]
            daylight = MathsUtility.SmoothInOut( t );
        }
        else if ( secondsOfDay > kfDuskStart
                && secondsOfDay <= kfDuskStop )
        {
            float t = ( secondsOfDay - kfDuskStart ) / ( kfDuskStop - kfDuskStart );

            // Dusk reverses t, so daylight falls from 1 to 0.
            daylight = MathsUtility.SmoothInOut( 1.0f - t );
        }

        return daylight;
    }

    private float CalculateDaylight()
    {
        if ( m_forceLight )
        {
            return m_forceLightVal;
        }

        return CalculateDaylightInternal();
    }

    /// <summary>
    /// Minutes before full daylight at dawn, or after it at dusk, when the lights switch, and the
    /// seconds over which they fade. Both are public fields, so Unity serialises them.
    /// </summary>
    public int m_minuteFromFullDaylightToBegin = 30;
    public int m_secondsForLightsOn = 5;

    private void UpdateDayLight()
    {

        float daylight = CalculateDaylight();
        
        // Default light mode is the inverse of daylight. The dawn and dusk branches below override
        // it.
        m_lightMode = 1.0f - daylight;
        if ( daylight > 0.0f && daylight < 1.0f )
        {
            // Rising daylight means dawn. An unchanged value inside 0..1 counts as dusk.
            bool dawn = daylight > m_lastDaylight;
            if ( dawn )
            {
                m_currentTOD = TimeOfDay.Dawn;
                float totalDuration = App.Instance.GameTimer.GetDawnDuration();
                // With the defaults (30 minutes, 5 seconds) and a 7200 s dawn, lights stay on
                // until daylight * 7200 reaches 5400. They fade over 5400..5405 and are then off;
                // for example, 5402.5 gives light mode 0.5.
                float timeRemaining = daylight * totalDuration;

                float kfLightsTime = totalDuration - m_minuteFromFullDaylightToBegin * 60;
                float kfExtinguishTime = kfLightsTime + m_secondsForLightsOn;

                m_lightMode = 1.0f;

                if ( timeRemaining >= kfExtinguishTime )
                {
                    m_lightMode = 0.0f;
                }
                else if ( timeRemaining >= kfLightsTime )
                {
                    m_lightMode = 1.0f - (timeRemaining - kfLightsTime) / (float)m_secondsForLightsOn;
                }
            }
            else
            {
                m_currentTOD = TimeOfDay.Dusk;
                float totalDuration = App.Instance.GameTimer.GetDuskDuration();
                // Mirror of dawn: with the defaults, lights are off until (1 - daylight) * 7200
                // reaches 1800 and fully on from 1805.
                float timeRemaining = (1.0f - daylight) * totalDuration;

                float kfLightsTime = m_minuteFromFullDaylightToBegin * 60;
                float kfExtinguishTime = kfLightsTime + m_secondsForLightsOn;

                m_lightMode = 0.0f;

                if ( timeRemaining >= kfExtinguishTime)
                {
                    m_lightMode = 1.0f;
                }
                else if ( timeRemaining >= kfLightsTime)
                {
                    m_lightMode = (timeRemaining - kfLightsTime) / (float)m_secondsForLightsOn;
                }
            }
        }
        else if ( daylight == 0.0f )
        {
            m_currentTOD = TimeOfDay.Night;
        }
        else
        {
            m_currentTOD = TimeOfDay.Day;
        }

        // OnDaylightChanged fires only when the value changes, not every frame.
        if ( m_lastDaylight != daylight )
        {
            m_lastDaylight = daylight;
            if ( OnDaylightChanged != null ) OnDaylightChanged(m_lastDaylight);
        }
    }
    public System.Action<float> OnDaylightChanged = null;

    #endregion

    /******************************** ISavable functionality ********************************/
    public string Key { get { return "GameTimer"; } }

    /// <summary>
    /// Stamps the current server and CPU times before writing. During this session they are also
    /// the baselines SecondsSinceLastSave compares against.
    /// </summary>
    public void WriteSaveData(string key, int index)
    {
        m_LastSavedServerTime = GetServerTime();
        m_LastSavedCPUTime = TimeTicks.GetRealTime();
        
        OBROFENSaveData.Dico.Push( key, index );
        OBROFENSaveData.Dico.SetValue("TotalSkippedTime", m_TotalSkippedTime.Ticks);
        OBROFENSaveData.Dico.SetValue("LastSavedServerTime", m_LastSavedServerTime.Ticks);    
        OBROFENSaveData.Dico.SetValue("LastSavedCPUTime", m_LastSavedCPUTime );
        OBROFENSaveData.Dico.Pop();
    }

    public void ReadSaveData(string key, int index )
    {
        OBROFENSaveData.Dico.Push( key, index );
        m_TotalSkippedTime = new TimeSpan(OBROFENSaveData.Dico.GetValue<long>("TotalSkippedTime", 0));
        // Missing keys default to zero ticks and zero CPU time.
        m_LastSavedServerTime = new DateTime(OBROFENSaveData.Dico.GetValue<long>("LastSavedServerTime", 0));
        m_LastSavedCPUTime = OBROFENSaveData.Dico.GetValue<double>("LastSavedCPUTime", 0);
        OBROFENSaveData.Dico.Pop();
    }

    /// <summary>
    /// Tree saves record only their own CPU stamp, which is used once UseLastTreeSave(true) is set.
    /// </summary>
    public void WriteTreeSaveData( string key, int index)
    {
        m_LastSavedInTreeTime = TimeTicks.GetRealTime();

        OBROFENSaveData.Dico.Push( key, index );
        OBROFENSaveData.Dico.SetValue("LastSavedInTreeTime", m_LastSavedInTreeTime );
        OBROFENSaveData.Dico.Pop();
    }

    public void ReadTreeSaveData( string key, int index )
    {
        OBROFENSaveData.Dico.Push( key, index );
        m_LastSavedInTreeTime = OBROFENSaveData.Dico.GetValue<double>("LastSavedInTreeTime", 0);
        OBROFENSaveData.Dico.Pop();

    }
}
