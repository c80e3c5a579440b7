using UnityEngine;
using System;
using ex2D;

#if !UNITY_WEBPLAYER
using Ionic.Zlib;
using JsonFx.Json;
#endif

public class WantedLevelSystem : ISavable
{
    public static System.Action OnWantedLevelSystemUnlock;

    public static System.Action<int> OnWantedLevelUpdated;

    public static System.Action<int> OnWantedPointsUpdated;

    public static System.Action ResetStreakPoints;

    public static System.Action IncreaseStreakPoints;

    private int m_currentWantedPoints;

    private int m_previousWantedPoints;

    private bool m_isEnabled;

    private bool m_canbeEnabled;

    private DateTime m_appPauseStartTime = new DateTime(0L); 

    private DateTime m_wantedPointDecreaseTimerStartTime = new DateTime(0L);

    private float m_totalSecondsOutsideTheAppDuringCombat;

    #region PROPERTIES

    public bool IsEnabled
    {
        get { return m_isEnabled; }
        private set { m_isEnabled = value; }
    }

    public bool CanBeEnabled
    {
        get { return m_canbeEnabled; }
        private set { m_canbeEnabled = value; }
    }
    #endregion
    #region Public Methods

    public bool IsAtMaxLevel
    {
        get
        {
            return WantedLevel == 3;
        }
    }

    public int PreviousWantedPoints
    {
        get { return m_previousWantedPoints; }
        set { m_previousWantedPoints = value; }
    }

    public int WantedPoints
    {
        get { return m_currentWantedPoints; }
        set
        {
            if (IsEnabled)
            {
                PreviousWantedPoints = m_currentWantedPoints;
                m_currentWantedPoints = Mathf.Clamp(value, 0, 6);

                if (m_currentWantedPoints > 0)
                {
                    ResetAndStartWantedPointsDecreaseTimer();
                }

                if (PreviousWantedPoints > m_currentWantedPoints)
                {
                    if (ResetStreakPoints != null)
                        ResetStreakPoints();
                }
                else
                {
                    //Streak
                    if (IncreaseStreakPoints != null)
                        IncreaseStreakPoints();
                }

                if (PreviousWantedPoints != m_currentWantedPoints)
                {
                    if (OnWantedPointsUpdated != null)
                        OnWantedPointsUpdated(WantedPoints);
                }

                if (PreviousWantedLevel != WantedLevel)
                {
                    if (OnWantedLevelUpdated != null)
                        OnWantedLevelUpdated(WantedLevel);
                }
            }
        }
    }

    public int PreviousWantedLevel
    {
        get { return CalculateWantedLevel(PreviousWantedPoints); }
    }

    public int WantedLevel
    {
        get { return CalculateWantedLevel(WantedPoints); }
    }

    #endregion  

    #region Game Events


	public void OnMissionFinished(Mission mission, bool success)
	{	
        if (mission.DifficultyLevel == DifficultyLevel.Quest)
        {
            if(!m_canbeEnabled)
            {
                m_canbeEnabled = success && (mission.MapLocationID.ToInt() == 9) ? true : false;
            }
        }
        else
        {
            if(!m_canbeEnabled && MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MapLocationID.ToInt() > 9)
            {
                m_canbeEnabled = true;
            }
        }
   
		if (IsEnabled)
		{
            int lostWantedLevels = 0;
            if(m_totalSecondsOutsideTheAppDuringCombat > 0)
            {
                lostWantedLevels = GetNumberOfExpiredWantedPoints(RemainingDecreaseWantedPointsTimerMinutes());
                m_totalSecondsOutsideTheAppDuringCombat = 0;
                if(lostWantedLevels > 0)
                {
                    WantedPoints -= lostWantedLevels;              
                }
            }
            ResetAndStartWantedPointsDecreaseTimer();
           
            if (success)
            {
                WantedPoints += 1;
            }
            else
            {
                if (ResetStreakPoints != null)
                    ResetStreakPoints();
            }

			 
		}
	}

    public void Unlock()
    {
        IsEnabled = true;
        m_canbeEnabled = true;
        if (OnWantedLevelSystemUnlock!=null)
            OnWantedLevelSystemUnlock();
    }

    public void Update()
    {
        if (!IsEnabled)
            return;

        if (WantedPoints > 0 && RemainingDecreaseWantedPointsTimerMinutes() <= 0f)
        {
            WantedPoints -= GetNumberOfExpiredWantedPoints(RemainingDecreaseWantedPointsTimerMinutes());
            ResetAndStartWantedPointsDecreaseTimer();
        }

        // for Debug
        if(Input.GetKeyDown(KeyCode.W))
        {
            WantedPoints += 1;
        }   
        if(Input.GetKeyDown(KeyCode.R))
        {
            WantedPoints -= 1;            
        }
    }

    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            m_appPauseStartTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
        }
        else
        {
            float decreaseWantedTimerTmp = MonoSingleton<App>.Instance.GameTimer.GetSecondsSince(m_appPauseStartTime);

            if(decreaseWantedTimerTmp > 0)
            {
                m_totalSecondsOutsideTheAppDuringCombat += decreaseWantedTimerTmp;
            }
        }
    }
    #endregion Game Events

    #region   Helpers

    private int CalculateWantedLevel(int wantedPoints)
    {
        if (wantedPoints >= 0 && wantedPoints < 3)
            return 0;
        else if (wantedPoints >= 3 && wantedPoints < 5)
            return 1;
        else if (wantedPoints >= 5 && wantedPoints < 6)
            return 2;
        else
            return 3;

    }

    private int GetMaxWantedPointsForWantedLevel(int level)
    {
        if(level == 0)
            return 2;
        else if(level == 1)
            return 4;
        else if(level == 2)
            return 5;
        else
            return 6;
    }

    private void ResetAndStartWantedPointsDecreaseTimer()
    {
        m_wantedPointDecreaseTimerStartTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
    }

    public int GetNumberOfExpiredWantedPoints(float remainingTime)
    {
        int numExpiredWantedPoints = 0;
        float decreaseFrequency = (float)MonoSingleton<App>.Instance.GameDB.MissionsGlobal.wantedPointsDecreaseFrequency;

        while( numExpiredWantedPoints < WantedPoints &&
               ( remainingTime + decreaseFrequency <= decreaseFrequency ) )
        {
            remainingTime += decreaseFrequency;
            numExpiredWantedPoints++;
        }
        return numExpiredWantedPoints;
    }

    public float GetRemainingDecreaseWantedLevelTimerMinutes()
    {
        if (WantedLevel == 0)
        {
            return 0;    
        }

        return RemainingMinsToWantedPoints(GetMaxWantedPointsForWantedLevel(WantedLevel - 1));
    }

    public float RemainingDecreaseWantedPointsTimerMinutes()
    {
        float remainingTime = ((float)MonoSingleton<App>.Instance.GameDB.MissionsGlobal.wantedPointsDecreaseFrequency) - MonoSingleton<App>.Instance.GameTimer.GetMinsSince(m_wantedPointDecreaseTimerStartTime);        
        return remainingTime;
    }

    public float RemainingMinsToWantedPoints(int toPoints)
    {
        if(toPoints >= WantedPoints || (int)WantedPoints == 0)
        {
            return 0f;
        }

        return (WantedPoints - toPoints - 1) * ((float)MonoSingleton<App>.Instance.GameDB.MissionsGlobal.wantedPointsDecreaseFrequency) + RemainingDecreaseWantedPointsTimerMinutes();
    }

   #endregion 

    public string Key
    {
        get { return "WantedLevelSystem"; }
    }

    public void WriteSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        OBROFENSaveData.Dico.SetValue("previousWantedPoints", m_previousWantedPoints); 
        OBROFENSaveData.Dico.SetValue("currentWantedPoints", m_currentWantedPoints);
        OBROFENSaveData.Dico.SetValue("isEnabled", m_isEnabled);
        OBROFENSaveData.Dico.SetValue("canBeEnabled", m_canbeEnabled);
        OBROFENSaveHelper.WriteElapsedTimeData("WantedTimerLapsed", m_wantedPointDecreaseTimerStartTime);
        OBROFENSaveData.Dico.Pop();
    }
    public void ReadSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);
        m_currentWantedPoints = OBROFENSaveData.Dico.GetValue<int>("currentWantedPoints", 0);
        m_previousWantedPoints = OBROFENSaveData.Dico.GetValue<int>("previousWantedPoints", m_currentWantedPoints); 
        m_canbeEnabled = OBROFENSaveData.Dico.GetValue<bool>("canBeEnabled", false);
        m_isEnabled = OBROFENSaveData.Dico.GetValue<bool>("isEnabled", false);

        DateTime date = OBROFENSaveHelper.ReadElapsedTimeData("WantedTimerLapsed", "WantedPointTimerStartTime", false);
        if (date.Ticks > 0 && (date.Ticks < DateTime.MaxValue.Ticks))
        {
            m_wantedPointDecreaseTimerStartTime = date;
        }

        OBROFENSaveData.Dico.Pop();
    }
}
