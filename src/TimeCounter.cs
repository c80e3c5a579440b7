/*
 * Holds a duration as whole hours plus seconds within the hour. Its operators carry or borrow
 * whole hours to keep Secs in 0..3600. Set splits a total of seconds, GetAsSeconds rejoins it, and
 * GetAsSpan converts to a TimeSpan with the fraction dropped.
 */
using System;

public struct TimeCounter
{
    public int   Hours;
    public float Secs;
    
    #region Mutators

    /// <summary>
    /// Example: 7384.5 s gives Hours 2 and Secs 184.5.
    /// </summary>
    public void Set( float fSeconds )
    {
        // Seconds per hour
        const float fH = 3600.0f;

        Hours = (int) (fSeconds * (1.0f / fH) );

        Secs  = fSeconds - (Hours * fH);

    }

    public void Reset()
    {
        Hours = 0;
        Secs = 0.0f;
    }
    #endregion
 
    #region Retreivers

    public TimeSpan GetAsSpan()
    {

        const float kfSecondsPerMin = 60.0f;
        // Example: Secs 184.5 gives 3 minutes and 4 seconds, dropping the fraction.
        var intMins  = (int)( Secs * ( 1.0f / kfSecondsPerMin ) );
        var intSecs  = (int)( Secs - ( intMins * kfSecondsPerMin ) );

        return new TimeSpan( Hours, intMins, intSecs );
    }

    public float GetAsSeconds()
    {
        const float fH = 3600.0f;
        float fHoursAsSecs = Hours * ( fH );

        return fHoursAsSecs + Secs;
    }
    #endregion

    #region Operators

    /// <summary>
    /// Normalises both ways. Hours 1, Secs 3590 plus 20 gives Hours 2, Secs 10. Adding -20 to Hours
    /// 1, Secs 10 borrows to Hours 0, Secs 3590.
    /// </summary>
    public static TimeCounter operator + ( TimeCounter t, float fSecs )
    {

        TimeCounter sum = t;

        sum.Secs += fSecs;

        while ( sum.Secs >= 3600.0f )
        {
            sum.Secs -= 3600.0f;
            sum.Hours++;
        }


        while ( sum.Secs < 0.0f )
        {
            sum.Secs += 3600.0f;
            sum.Hours--;
        }


        return sum;

    }



    /// <summary>
    /// Only carries upward, which keeps Secs in range when both inputs already are.
    /// </summary>
    public static TimeCounter operator + ( TimeCounter t0, TimeCounter t1 )
    {

        TimeCounter sum = t0;

        sum.Hours += t1.Hours;

        sum.Secs += t1.Secs;

        while ( sum.Secs >= 3600.0f )
        {
            sum.Secs -= 3600.0f;
            sum.Hours++;
        }

        return sum;

    }

    /// <summary>
    /// Only borrows downward, so a larger t1 leaves Hours negative.
    /// </summary>
    public static TimeCounter operator - ( TimeCounter t0, TimeCounter t1 )
    {

        TimeCounter Return = t0;

        Return.Hours -= t1.Hours;

        Return.Secs -= t1.Secs;

        while ( Return.Secs < 0.0f )
        {
            Return.Secs += 3600.0f;
            Return.Hours--;
        }

        return Return;

    }

    /// <summary>
    /// Compares hours first and looks at seconds only when hours are equal, which orders normalised
    /// values by total time.
    /// </summary>
    public static bool operator > ( TimeCounter t0, TimeCounter t1 )
    {
        bool bGreaterThan;
        if ( t0.Hours == t1.Hours )
        {
            bGreaterThan =( t0.Secs > t1.Secs );        
        }
        else
        {
            bGreaterThan = ( t0.Hours > t1.Hours );
        }

        return bGreaterThan;
    }

    public static bool operator < ( TimeCounter t0, TimeCounter t1 )
    {
        bool bLessThan;


        if ( t0.Hours == t1.Hours )
        {
            bLessThan = ( t0.Secs < t1.Secs );       
        }
        else
        {
            bLessThan = ( t0.Hours < t1.Hours );
        }

        return bLessThan;
    }
    #endregion
}
