/// <summary>
/// Splits an hours-plus-seconds TimeCounter into day, hour, minute, second and millisecond fields,
/// then formats them as zero-padded text. The text can hold every field or only those picked by the
/// Elements flags. SetTime must run first, because the string methods only read the five public int
/// fields it fills. The float constants are unit conversions for the arithmetic.
/// </summary>
public struct ClockTime
{
	public const float kfMillisPerSec = 1000.0f;
    public const float kfSecsPerMin = 60.0f;
    public const float kfMinsPerHour = 60.0f;
    public const float kfHoursPerDay = 24.0f;
    public const float kfSecsPerHour = 3600.0f;  // kfSecsPerMin * kfMinsPerHour
    public const float kfSecsPerDay = 86400.0f;  // kfSecsPerHour * kfHoursPerDay
    public const float kfMinsPerDay = 1440; // kfMinsPerHour * kfHoursPerDay
    
    public const float kfSecsPerMilli = 1.0f / kfMillisPerSec;
    public const float kfMinsPerSec = 1.0f / kfSecsPerMin;
    public const float kfHoursPerMin = 1.0f / kfMinsPerHour;
    public const float kfDaysPerHour = 1.0f / kfHoursPerDay;
    public const float kfHoursPerSec = 1.0f / kfSecsPerHour;
    public const float kfDaysPerSec = 1.0f / kfSecsPerDay;
    public const float kfDaysPerMin = 1.0f / kfMinsPerDay;
    
    /// <summary>
    /// Integer hours per day, so SetTime can split days from hours using only integer division.
    /// </summary>
    public const int   kIntHoursPerDay = 24;

    public int Days;
    public int Hours;
    public int Mins;
    public int Secs;
    public int Millis;

    /// <summary>
    /// Bit flags that pick which fields the flag-taking GetString writes. Named combinations such
    /// as All are ORs of the single bits.
    /// </summary>
    [System.Flags]
    public enum Elements
    {
        None    = 0,
        Millis  = 0x1, 
        Secs    = 0x2, 
        Mins    = 0x4, 
        Hours   = 0x8, 
        Days    = 0x10,

        SecsMillis = Mins | Secs,
        MinsSecs = Mins | Secs,
        HoursMins = Hours | Mins,
        DaysHours = Days | Hours,

        HoursMinsSecs = Hours | Mins | Secs,
        DaysHoursMins = Days | Hours | Mins,

        NotMillis = Days |  Hours | Mins | Secs,
        NotDays = Hours | Mins | Secs | Millis,

        All = Days |  Hours | Mins | Secs | Millis,
    }
    
    /// <summary>
    /// Fills every field from rTime. Example: Hours 50 and Secs 125.5 give Days 2, Hours 2, Mins 2,
    /// Secs 5 and Millis 500. Secs is first reduced below a day and then below an hour, so only the
    /// part under one hour reaches Mins.
    /// </summary>
    public void SetTime( ref TimeCounter rTime )
    {
        Hours = (int)rTime.Hours;
        Days = Hours / kIntHoursPerDay;

        Hours -= Days * kIntHoursPerDay;


        float Seconds = rTime.Secs;
        while ( Seconds > kfSecsPerDay )
            Seconds -= kfSecsPerDay;



        while ( Seconds > kfSecsPerHour )
            Seconds -= kfSecsPerHour;

        Mins = (int)(Seconds * kfMinsPerSec);

        // Leaves the seconds within the current minute, fraction included.
        Seconds -= Mins * kfSecsPerMin;

        // Clamp Secs to int
        Secs = (int)Seconds;

        // Get remainder from Seconds (after clamping) and convert to milliseconds.
        Seconds -= Secs;


        // Clamp milliseconds to int
        Millis = (int)( Seconds * kfMillisPerSec ); 

    }

    /// <summary>
    /// Writes all five fields at fixed widths, 17 characters while each value fits its width. A
    /// Days value above 999 makes the text longer.
    /// </summary>
    public void GetString( out string strTime )
    {

        strTime = Days.ToString( "d3" ) + ": "                    // 3  Chars
                    + Hours.ToString( "d2" ) + ": "                   //     + 2 + 2  = 7
                    + Mins.ToString( "d2" ) + ": "                    //     + 2 + 2  = 11
                    + Secs.ToString( "d2" ) + '.'                 //     + 2 + 1  = 14
                    + Millis.ToString( "d3" );                           //     + 3   = 17
 
    }

    /// <summary>
    /// True when any bit of testflags is present in elements, not only when all of them are.
    /// </summary>
    private static bool IsElementFlagSet( Elements elements, Elements testflags )
    {
        return 0 != ( elements & testflags );
    }

    /// <summary>
    /// Appends each selected field in day-to-millisecond order, each followed by its own separator,
    /// so the result can end in ': ' when a later field is not selected. Elements.None yields an
    /// empty string.
    /// </summary>
    public void GetString( out string strTime, Elements elementflags  )
    {

        strTime = string.Empty;

        if ( IsElementFlagSet( elementflags, Elements.Days ) )
        {
            strTime += Days.ToString( "d3" ) + ": ";  // 3  Chars
        }

        if ( IsElementFlagSet( elementflags, Elements.Hours ) )
        {
            strTime += Hours.ToString( "d2" ) + ": "; //     + 2 + 2  = 7            
        }

        if ( IsElementFlagSet( elementflags, Elements.Mins ) )
        {
            strTime += Mins.ToString( "d2" ) + ": ";  //     + 2 + 2  = 11            
        }

        if ( IsElementFlagSet( elementflags, Elements.Secs ) )
        {
            strTime += Secs.ToString( "d2" ) ;        //                   2    = 13            
        }

        if ( IsElementFlagSet( elementflags, Elements.Millis ) )
        {
            strTime += '.' + Millis.ToString( "d3" ); //                   + 4   = 17 (incl "."))            
        }


    }

}
