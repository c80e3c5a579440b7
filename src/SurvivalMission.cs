/*
 * Runs a countdown mission. OnMissionSetup asks the subclass for a medium-difficulty duration,
 * scales it by the Easy or Hard factor from the survival mission spec, and copies it into
 * m_timeLeft. Update counts m_timeLeft down by the game timer's delta only after
 * StartSurvivalTimer has run. At zero it completes or fails the mission depending on
 * SucceedOnTimeOut, and it can also make all player groups visible when the timer starts.
 */
using System;
using UnityEngine;

public abstract class SurvivalMission : ScriptableMission
{
    protected SurvivalMission()
    {
    }

    public bool TimerStarted
    {
        get
        {
            return m_timerStarted;
        }
    }


    protected override MissionType GetMissionType()
    {
        return MissionType.Survival;
    }

    protected TimeSpan TotalSurvivalTime
    {
        get
        {
            return m_survivalTime;
        }
        // Stores the value first and then scales it. Easy and Hard apply their factors, and any
        // other level keeps the value as given.
        private set
        {
            m_survivalTime = value;

            MissionsSpec missionsSpec = App.Instance.GameDB.GetMissionSpecFor(MissionType.Survival);
            switch (this.GetMission().DifficultyLevel)
            {
                case DifficultyLevel.Easy:
                    m_survivalTime = TimeSpan.FromMinutes(m_survivalTime.TotalMinutes * missionsSpec.EasyDifficultyFactor);
                    break;
                    
                case DifficultyLevel.Hard:
                    m_survivalTime = TimeSpan.FromMinutes(m_survivalTime.TotalMinutes * missionsSpec.HardDifficultyFactor);
                    break;
            }
            // Rebuilds the span from its hours, minutes and seconds only, dropping days and
            // fractions of a second. Example: 50 minutes with a factor of 1.5 becomes 75 minutes,
            // stored as 1:15:00; a 25-hour result would keep only 1 hour.
            m_survivalTime = new TimeSpan(m_survivalTime.Hours, m_survivalTime.Minutes, m_survivalTime.Seconds);
        }
    }

    void DoSetSurvivalTime()
    {
        TotalSurvivalTime = SetMediumDifficultySurvivalTime();
    }

    protected override bool ShouldMakeAllPlayerGroupsVisible()
    {
        return true;
    }

    protected virtual bool SucceedOnTimeOut()
    {
        return true;
    }

    protected void StartSurvivalTimer()
    {
        m_timerStarted = true;
        if (ShouldMakeAllPlayerGroupsVisible())
        {
            SetAllPlayerGroupsVisible(true);
        }
    }

    public override void OnMissionSuccess()
    {
        SetAllPlayerGroupsVisible(false);

        base.OnMissionSuccess();
    }

    protected override string GetMissionObjectivesDescription()
    {
        // Built once and cached, so later calls keep the first text.
        if(m_objStr == null)
        {
            string timeString = TimeString.GetFormatedTimeString(m_survivalTime.TotalMinutes);
            m_objStr = StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVAL_DESC") + " " + timeString;
        }
        return m_objStr;
    }

    protected override string GetAreaProgress()
    {
        // Rebuilds the localised text only when the seconds component changes, not on every call.
        if (m_progStr == null || m_lastTime != m_timeLeft.Seconds)
        {
            m_progStr = StringLocalisation.Localise("STRING_MISSIONTYPE_SURVIVE") + " " + TimeString.GetFormatedTimeString(m_timeLeft.TotalMinutes);
            m_lastTime = m_timeLeft.Seconds;
        }
        return m_progStr;
    }

    protected override void OnMissionSetup()
    {
        DoSetSurvivalTime();
        m_timeLeft = m_survivalTime;
    }

    protected virtual void Update()
    {
        // Once m_timeLeft is set to zero its Ticks are 0, so the countdown stops and completion or
        // failure is triggered only once.
        if (m_timeLeft.Ticks != 0 && m_timerStarted)
        {
            m_timeLeft = m_timeLeft.Subtract(TimeSpan.FromSeconds(App.Instance.GameTimer.GetDeltaTime()));

            if (m_timeLeft.TotalSeconds <= 0.0)
            {
                m_timeLeft = TimeSpan.Zero;

                if (SucceedOnTimeOut())
                {
                    TriggerMissionComplete();
                }
                else
                {
                    TriggerMissionFailed();
                }
            }
        }
    }

    protected abstract TimeSpan SetMediumDifficultySurvivalTime();

    /// <summary>
    /// Counts down from the scaled total; UseObjectMission also reads it for its progress text.
    /// </summary>
    protected TimeSpan m_timeLeft;

    protected bool m_timerStarted = false;
    private TimeSpan m_survivalTime;
    string m_objStr;
    string m_progStr;
    int m_lastTime = -1;
}
