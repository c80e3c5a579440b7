/*
 * Base for states that last a set time. OnEnter takes the duration from args[0] and restarts a
 * Timer. Each OnUpdate advances the timer and notes the drop in remaining time, which lets the
 * state machine pass leftover frame time on to the next state.
 */
using UnityEngine;

public abstract class CharacterStateTimed : CharacterState
{
    Timer m_Timer = new Timer();
    
    protected CharacterStateTimed() {}

    public override void OnEnter( OBROFENState previousState, params object[] args )
    {
        base.OnEnter( previousState, args );

        // The first entry argument must be a boxed float; a boxed int or double throws an
        // InvalidCastException here.
        float fDur = (float) args[0];
        m_Timer.Duration = fDur;
        m_Timer.Reset();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        float pre = GetTimeRemaining();
        m_Timer.Update();
        float post = GetTimeRemaining();

        // For example, if the remaining time goes from 0.5 to 0.4, 0.1 is noted as consumed.
        NoteTimeConsumed(pre - post);
    }

    protected bool HasTimerExpired()
    {
        return m_Timer.IsFinished();
    }

    protected void ResetTimer()
    {
        m_Timer.Reset();
    }

    protected float GetProgress()
    {
        return m_Timer.Progress;
    }

    protected float GetTimeRemaining()
    {
        return m_Timer.TimeRemaining;
    }

    protected void ChangeDuration( float fDur )
    {
        // Changes only the duration; the timer is not restarted.
        m_Timer.Duration = fDur;
    }
}
