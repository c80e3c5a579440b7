/*
 * Grants a daily token reward when the player's local date changes, using Unity Invoke to run
 * CheckForDailyReward at the next local midnight. Initialise decides whether to reward now or to
 * schedule, CheckForDailyReward pays out and reschedules, and Finalise cancels the pending Invoke.
 * The last reward time and the first-reward flag go into save data. The static actions tell
 * listeners when a reward is paid and when a trigger is scheduled.
 */
using System;
using UnityEngine;

public class DailyRewardsManager : MonoBehaviour, ISavable
{
    public static System.Action OnDailyRewardScheduled = null;
    public static System.Action OnDailyReward = null;
    
    private bool m_firstDailyRewardGiven = false;

    public bool FirstDailyRewardGiven 
    {
        get { return m_firstDailyRewardGiven; } 
        private set { m_firstDailyRewardGiven = value; } 
    }
    
    /// <summary>
    /// DateTime.MaxValue marks a reward time that was never set. ReadSaveData also falls back to it
    /// when the save has no value.
    /// </summary>
    private DateTime m_lastDailyRewardTime = DateTime.MaxValue;
    
    public void Initialise()
    {   
        InitDailyRewardTimer();
    }
    
    public void Finalise()
    {
        CancelInvoke("CheckForDailyReward");
    }
    
    /// <summary>
    /// Gives daily rewards as and when appropriate.
    /// </summary>
    void InitDailyRewardTimer()
    {
        // Pays out immediately only when the stored time is earlier than now and its day-of-month
        // differs. Otherwise it waits for the next midnight.
        if (FirstDailyRewardGiven)
        {
            DateTime currentTime = App.Instance.GameTimer.GetUserLocalTime();
            // A never-set time is replaced by now, so this check schedules a trigger instead of
            // paying out.
            if (m_lastDailyRewardTime == DateTime.MaxValue)
                m_lastDailyRewardTime = currentTime;
            
            if (m_lastDailyRewardTime.Ticks < currentTime.Ticks && m_lastDailyRewardTime.Day != currentTime.Day)
            {
                CheckForDailyReward();
            }
            else
            {
                ScheduleDailyRewardTrigger();
            }
        }
        else if (App.Instance.MissionManager.CurrentQuestMission.MapLocationID.ToInt() > 8 &&
                    App.Instance.MissionManager.LastStartedMission != null && 
                    App.Instance.MissionManager.LastStartedMission.IsQuestMission == false && 
                    App.Instance.MissionManager.LastStartedMission.Completed == true && 
                    !FirstDailyRewardGiven)
        {
            //First daily reward on first day.
            CheckForDailyReward();            
        }
    }    
    
    /// <summary>
    /// Cancels any pending trigger first, so the forced reward does not also fire from the old
    /// schedule.
    /// </summary>
    public void Debug_TriggerDailyReward()
    {
        CancelInvoke("CheckForDailyReward");
        CheckForDailyReward(true);        
    }

    void CheckForDailyReward() { CheckForDailyReward(false); }
    /// <summary>
    /// When cheating is false and the wishing well is not operational, no reward is given and no
    /// new trigger is scheduled from here.
    /// </summary>
    void CheckForDailyReward(bool cheating)
    {
        // Must be in tree for wishing well, cheats for not.
        if (cheating || MonoSingleton<TreeManager>.Instance.BuildingGraph.WishingWell.IsOperational())
        {
            // Give a daily reward to the user.
            App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Tokens, App.Instance.GameDB.DailyRewardTokens(), Currencies.IncomeContext.DailyReward, string.Format("{0}_DailyReward", Currencies.Type.Tokens.ToString()), -1, true);
            FirstDailyRewardGiven = true;

            if (OnDailyReward != null) OnDailyReward();
                        
            //reset timer...
            m_lastDailyRewardTime = App.Instance.GameTimer.GetUserLocalTime();
            // Runs after the time is updated, which keeps one pending trigger aimed at the next
            // midnight.
            ScheduleDailyRewardTrigger();
        }
    }
    
    void ScheduleDailyRewardTrigger()
    {
        // Cancelling first keeps at most one pending trigger.
        CancelInvoke("CheckForDailyReward");

        // Example: at 22:30 local time the next midnight is 1 h 30 min away, so Invoke waits 5400
        // seconds.
        DateTime currentUserTime = App.Instance.GameTimer.GetUserLocalTime();

        // time remaining until midnight tonight...
        TimeSpan timeToNextReward = (new DateTime(currentUserTime.Year, currentUserTime.Month, currentUserTime.Day, 0, 0, 0) +
                                     new TimeSpan(1, 0, 0, 0)) - currentUserTime;

        Invoke("CheckForDailyReward", (float)timeToNextReward.TotalSeconds);

        if (OnDailyRewardScheduled != null) OnDailyRewardScheduled();
    }

    /******************************** ISavable functionality ********************************/
    
    public string Key { get { return "DailyRewardsManager"; } }

    /// <summary>
    /// Stores the reward time as ticks, so ReadSaveData can rebuild the exact DateTime.
    /// </summary>
    public void WriteSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push( key, index );
        OBROFENSaveData.Dico.SetValue("LastDailyRewardTime", m_lastDailyRewardTime.Ticks);
        OBROFENSaveData.Dico.SetValue("FirstDailyRewardGiven", FirstDailyRewardGiven);
        OBROFENSaveData.Dico.Pop();
    }
    
    public void ReadSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push( key, index );
        m_lastDailyRewardTime = new DateTime(OBROFENSaveData.Dico.GetValue<long>("LastDailyRewardTime", DateTime.MaxValue.Ticks));
        FirstDailyRewardGiven = OBROFENSaveData.Dico.GetValue<bool>("FirstDailyRewardGiven", false);
        OBROFENSaveData.Dico.Pop();

    }
}
