/*
 * Runs the quest mission chain and up to three dynamic missions. Per-slot arrays hold each dynamic
 * mission, its completion deadline, its next spawn time and its remaining-time counter, all
 * indexed by the integer value of MissionSlot. Update polls every frame once the quest location
 * passes a configured minimum. On each poll it applies wanted-level changes, expires missions
 * whose deadline has passed, and in the Tree state spawns a mission into an empty slot when that
 * slot's ticker is due and its try-to-spawn flag is set. Spawning picks a reward, a map location
 * behind the quest and a mission weighted against play frequency; starting, completing and failing
 * missions move the quest, the frequencies and the wanted level, and static events tell listeners.
 * State goes through the save dictionary inside a push/pop scope, and a load flag makes the next
 * timer reset derive from the saved values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;

public class MissionManager : MonoBehaviour, ISavable
{
    /// <summary>
    /// Static events shared by every instance. Handlers get the mission and its slot; the quest
    /// mission is reported with MissionSlot.None.
    /// </summary>
    public static Action<Mission, MissionSlot> OnMissionTimeExpired;
    public static Action<Mission, MissionSlot> OnMissionSpawned;
    public static Action<Mission, MissionSlot> OnMissionActivated;
    public static Action<Mission, MissionSlot> OnMissionCompleted;
    public static Action<Mission, MissionSlot> OnMissionFailed;

    /// <summary>
    /// Backing flag for EnableDynamicMissions. It is written into each slot's save scope, and on
    /// load it defaults to true when absent.
    /// </summary>
    private bool m_enableDynamicMissions = false;

    /// <summary>
    /// Set by the wanted level event. UpdateMissions consumes it in the Tree state to respawn slots
    /// whose difficulty no longer matches, then clears it.
    /// </summary>
    private bool m_wantedLevelHasUpdated = false;

    /// <summary>
    /// Cached by Initialise. Update reads the mission globals through it, so Initialise must have
    /// run before Update reaches that check.
    /// </summary>
    private App m_appInstance;

    /// <summary>
    /// Set at the end of ReadSaveData and consumed by the first SetTickerNextTick call afterwards,
    /// which derives its time from the saved value instead of from now.
    /// </summary>
    private bool mRecalculateTickersAfterLoad = false;

    /// <summary>
    /// Forced reward per difficulty index 0 to 2, which is also the slot index; None means no
    /// forcing. SpawnDynamicMission uses a set entry instead of a random reward, and
    /// FinishLastStartedMission clears it when a dynamic mission of that difficulty completes.
    /// </summary>
    private RewardType[] m_forcedDynamicMissionsRewards = new RewardType[]
	{
		RewardType.None,
		RewardType.None,
		RewardType.None
	};

    /// <summary>
    /// Per-slot gates. Update spawns into an empty slot only while its gate is open and closes it
    /// after the attempt, so a failed spawn is not retried every frame. New characters, completion,
    /// ResetDynamicMissions and expiry reopen the gates.
    /// </summary>
    private bool m_tryToSpawnSlotOneMission = true;
    private bool m_tryToSpawnSlotTwoMission = true;
    private bool m_tryToSpawnSlotThreeMission = true;

    /// <summary>
    /// Owned by this manager; it is updated each poll in Tree or Map, notified on mission finish
    /// and saved inside this manager's scope.
    /// </summary>
    private WantedLevelSystem m_wantedLevelSystem = new WantedLevelSystem();

    private Mission m_currentQuestMission = null;

    private Mission m_lastStartedMission = null;

    /// <summary>
    /// Null means an empty slot. The length of three is also assumed by the fixed loops in Start,
    /// the save code and Update's 2-to-0 loop.
    /// </summary>
    private Mission[] m_currentDynamicMissions = new Mission[3];

    /// <summary>
    /// Per-slot time from which an empty slot may spawn again. new DateTime(0) equals
    /// DateTime.MinValue, which SetTickerNextTick treats as never set.
    /// </summary>
    private DateTime[] mTickersNextTick = new DateTime[] {new DateTime(0), new DateTime(0), new DateTime(0)};
    /// <summary>
    /// Per-slot completion deadline, set relative to game time when a timer starts.
    /// </summary>
    private DateTime[] mTimesToComplete = new DateTime[] {new DateTime(0), new DateTime(0), new DateTime(0)};
    /// <summary>
    /// Per-slot remaining time, recomputed in UpdateMissions as deadline minus game time and read
    /// by GetTimeLeftForCurrentMission.
    /// </summary>
    private TimeSpan[] mCounters = new TimeSpan[] { new TimeSpan(0), new TimeSpan(0), new TimeSpan(0) };

    /// <summary>
    /// Play counters per dynamic mission ID; this stays null until Start or ReadSaveData fills it.
    /// freqency lowers a mission's weight, and a non-zero playedHistory keeps it out of the first
    /// selection filter.
    /// </summary>
    List<MFPair> m_missionFrequencies = null;
    /// <summary>
    /// Cleared whenever the quest advances, set by OnLastCompletedMissionShownOnTheMap, and saved.
    /// </summary>
    bool m_hasLastCompletedMissionBeenShownOnTheMap = false;

    /// <summary>
    /// The static wanted level subscription made here is removed in OnDestroy.
    /// </summary>
    public MissionManager()
    {
        WantedLevelSystem.OnWantedLevelUpdated += new Action<int>(OnWantedLevelUpdated);
    }
    
    public bool EnableDynamicMissions
    {
        get
        {
            // Counts as enabled only outside the InGame state, so no dynamic mission expires or
            // spawns during combat even when the flag is set.
            return (this.m_enableDynamicMissions && !MonoSingleton<App>.Instance.IsInState("InGame"));
        }
        set
        {
            this.m_enableDynamicMissions = value;
        }
    }

    /// <summary>
    /// Difficulty whose slot index UpdateMissions skips entirely: no counter update, expiry or
    /// spawn. Awake and mission activation reset it to Undefined.
    /// </summary>
    public DifficultyLevel PauseTimerForMissionOfDifficultyLevel
    {
        get;
        set;
    }

    #region Raiders
    public bool ReviveRaidersIngameEnable
    {
        get 
        {
            // True once the quest mission ID is above 9. On mission 9 itself it is true only if
            // the last started mission is a quest mission with a non-zero attempt count. Requires
            // a current quest mission, and LastStartedMission when the ID is exactly 9.
            return (CurrentQuestMission != null
                    && (CurrentQuestMission.MissionData.MissionID > 9
                    || (CurrentQuestMission.MissionData.MissionID == 9 && this.LastStartedMission.IsQuestMission
                        && this.LastStartedMission.NumAttempts > 0)));
        }
    }
    
    public bool AllowInjuredVillager
    {
        get
        {
            // Compares the quest mission ID against a combat rule threshold; CurrentQuestMission
            // must be set.
            return (CurrentQuestMission.MissionData.MissionID >= MonoSingleton<App>.Instance.GameDB.Combat.Rules.QuestMissionIdBeforeInjure);
        }
    }
    #endregion

    #region Mission Events

    /// <summary>
    /// Each Fire helper checks for null so an event with no subscribers is not invoked.
    /// </summary>
    void FireOnMissionTimeExpired(Mission m, MissionSlot slot)
    {
        if (MissionManager.OnMissionTimeExpired != null)
            MissionManager.OnMissionTimeExpired(m, slot);
    }
    void FireOnMissionSpawned(Mission m, MissionSlot slot)
    {
        if (MissionManager.OnMissionSpawned != null)
            MissionManager.OnMissionSpawned(m, slot);
    }

    void FireOnMissionActivated(Mission m, MissionSlot slot)
    {
        if (MissionManager.OnMissionActivated != null)
            MissionManager.OnMissionActivated(m, slot);
    }
    #endregion

    #region Quest Queries

    public int CurrentSectionId
    {
        get
        {
            // When the quest sits on the first node of its section, the section before it is
            // returned. For example, the first node of section 3 yields 2.
            // CreateDynamicMissionFromReward and the spawn-time lookups apply the same adjustment.
            int sectionId = MonoSingleton<App>.Instance.GameDB.GetSectionFromMapLocation(CurrentQuestMission.GetMapLocation().id);
            if(MonoSingleton<App>.Instance.GameDB.IsMapSectionFirstNode(CurrentQuestMission.MapLocationID))
            {
                sectionId--;
            }
            return sectionId;
        }
    }

    #endregion

    #region Wanted Level
    public WantedLevelSystem WantedLevelSystem
    {
        get { return m_wantedLevelSystem;}
    }
    #endregion

    #region Monobehaviour

    /// <summary>
    /// Subscriptions made here are removed in OnDisable, so a disabled manager reacts neither to
    /// character activation nor to new special powers.
    /// </summary>
    void OnEnable()
    {
        Character.OnDynamicMissionEnable += OnDynamicMissionEnable;
        PlayerInventory.OnSpecialPowerAddedToInventory += OnSpecialPowerAddedToInventory;
    }

    void OnDisable()
    {
        Character.OnDynamicMissionEnable -= OnDynamicMissionEnable;
        PlayerInventory.OnSpecialPowerAddedToInventory -= OnSpecialPowerAddedToInventory;

    }

    /// <summary>
    /// Clears any timer pause, listens for characters joining the tree until OnDestroy, and opens
    /// every spawn gate.
    /// </summary>
    void Awake()
    {
        PauseTimerForMissionOfDifficultyLevel = DifficultyLevel.Undefined;
        TrainingBuilding.OnCharacterTrained += OnNewCharacterInTree;
        Character.OnCharacterMovedInToHouse += OnNewCharacterInTree;
        this.AllowDynamicMissionSpawingAttempt();

    }

    void OnDestroy()
    {
        TrainingBuilding.OnCharacterTrained -= OnNewCharacterInTree;
        Character.OnCharacterMovedInToHouse -= OnNewCharacterInTree;
        WantedLevelSystem.OnWantedLevelUpdated -= OnWantedLevelUpdated;
    }

    /// <summary>
    /// Only raises the flag; the respawn work waits for the next UpdateMissions in the Tree state.
    /// </summary>
    void OnWantedLevelUpdated(int newWantedLevel)
    {
        m_wantedLevelHasUpdated = true;
    }

    /// <summary>
    /// FilterMissions takes the hero and villager counts, so a new character may allow missions
    /// that failed before; every gate is reopened.
    /// </summary>
    void OnNewCharacterInTree(Character c)
    {
        this.AllowDynamicMissionSpawingAttempt();
    }

    /// <summary>
    /// In spectator mode nothing is initialised; Initialise and Update return early in the same
    /// way.
    /// </summary>
    void Start()
    {
        if(SocialManager.Instance.IsSpectatorMode)
        {
            return;
        }
        // initialize first quest mission
        if (m_currentQuestMission == null)
        {
            // Only when no quest was loaded from a save: the quest starts at the configured first
            // location with that location's quest mission.
            MapLocation before = MonoSingleton<App>.Instance.GameDB.GetMapLocation(MonoSingleton<App>.Instance.GameDB.MissionsGlobal.firstQuestMapLocationID);
            m_currentQuestMission = new Mission(true, before.id, MonoSingleton<App>.Instance.GameTimer.GetTime(), before.questMissionId, null);
        }

        // Initialize the missions frequencies and the pity timers
        List<MissionData> allDynamicMissions = MonoSingleton<App>.Instance.GameDB.GetAllDynamicMissions();
        // A list read from a save is kept. Otherwise one entry per database dynamic mission is
        // created with zero counters.
        if(m_missionFrequencies == null)
        {
            m_missionFrequencies = new List<MFPair>(allDynamicMissions.Count);
            foreach (MissionData missionDataPair in allDynamicMissions)
            {
                m_missionFrequencies.Add(new MFPair(missionDataPair.MissionID, 0));
            }
        }

        // When the counts differ, each database mission ID missing from the list is appended with
        // zero counters. Entries whose IDs are not in the database stay.
        if(allDynamicMissions.Count != m_missionFrequencies.Count)
        {
            foreach(MissionData missionDataPair in allDynamicMissions)
            {
                // Copies the loop variable into a local that the anonymous delegate captures.
                MissionData dmd = missionDataPair;
                if(m_missionFrequencies.Find(delegate(MFPair x) { return x.missionID == dmd.MissionID; }) == null)
                {
                    m_missionFrequencies.Add(new MFPair(missionDataPair.MissionID, 0));
                }
            }
        }

        // Restore CollectBubble for inactive mission
        for (int i = 0; i < 3; ++i)
        {
            // A spawned but inactive mission waits for its associated character, so that
            // character's collect bubble is shown again; OnDynamicMissionEnable activates the
            // mission later.
            Mission m = m_currentDynamicMissions[i];
            if (m != null)
            {
                if (!m.IsActive)
                {
                    MonoSingleton<App>.Instance.CharacterManager.ShowCharacterCollectBubble(m.AssociatedCharacterID, CollectFxType.CharacterDynamicMissionBubble);
                }
            }
        }

        // just in case the mission reward was removed
        MonoSingleton<App>.Instance.MissionRewardsManager.ForceCompleteOldWeaponRewards();
    }

    /// <summary>
    /// Caches the app, runs one UpdateMissions pass when past the minimum level, then replays
    /// spawned and activated events for loaded missions and activation for the quest, so listeners
    /// can rebuild their state.
    /// </summary>
    public void Initialise()
    {
        if(SocialManager.Instance.IsSpectatorMode)
        {
            return;
        }
        App app = MonoSingleton<App>.Instance;
        this.m_appInstance = app;

        // int.Parse needs a numeric location ID. Dynamic missions only run after the quest passes
        // minMissionLevelToSpawnDynamicMissions.
        if (m_currentQuestMission != null && int.Parse(m_currentQuestMission.MapLocationID) > MonoSingleton<App>.Instance.GameDB.MissionsGlobal.minMissionLevelToSpawnDynamicMissions)
            UpdateMissions();

        for(int i = 0; i < 3; ++i)
        {
            if(m_currentDynamicMissions[i] != null)
            {
                this.FireOnMissionSpawned(m_currentDynamicMissions[i], (MissionSlot)i);
                
                if(m_currentDynamicMissions[i].IsActive)
                {
                    this.FireOnMissionActivated(m_currentDynamicMissions[i], (MissionSlot)i);
                }
            }
        }

        //Init current quest mission also 
        if(m_currentQuestMission != null)
        {
            this.FireOnMissionActivated(m_currentQuestMission, MissionSlot.None);
        }
    }

    #endregion

    #region Dynamic Missions
    /// <summary>
    /// Without a quest mission this falls back to the mission ID of the configured first quest
    /// location.
    /// </summary>
    public int GetActiveQuestNumber()
    {
        if (CurrentQuestMission == null)
            return MonoSingleton<App>.Instance.GameDB.GetMapLocation(MonoSingleton<App>.Instance.GameDB.MissionsGlobal.firstQuestMapLocationID).questMissionId;

        return CurrentQuestMission.MissionData.MissionID;
    }

    /// <summary>
    /// Returns the first slot whose mission waits on this character, or null. Activation clears the
    /// association to 0, so activated missions stop matching.
    /// </summary>
    public Pair<Mission, MissionSlot> GetDynamicMissionAssociateWithCharacter(uint CharacterID)
    {
        for (int i = 0; i < m_currentDynamicMissions.Length; i++)
        {
            Mission dynM = m_currentDynamicMissions[i];
            if (dynM == null)
                continue;

            if (dynM.AssociatedCharacterID == CharacterID)
            {
                return new Pair<Mission, MissionSlot>(dynM, (MissionSlot)i);
            }
        }

        return null;
    }

    /// <summary>
    /// After a 0.3-second delay the waiting mission is activated and its association cleared, so
    /// the character cannot activate it again. Its deadline restarts from now, the activation event
    /// fires, and the timer pause is lifted.
    /// </summary>
    public IEnumerator DelayedDynamicMissionEnable(Character c)
    {
        yield return new WaitForSeconds(0.3f);

        Pair<Mission, MissionSlot> dynM = GetDynamicMissionAssociateWithCharacter(c.ID);
        if (dynM != null)
        {
            dynM.Key.IsActive = true;
            dynM.Key.AssociatedCharacterID = 0;
            // The completion deadline counts from activation, not from spawn.
            this.ResetAndStartMissionTimer(dynM.Value);
            
            FireOnMissionActivated(dynM.Key, dynM.Value);
            this.PauseTimerForMissionOfDifficultyLevel = DifficultyLevel.Undefined;
        }
        yield return null;
    }

    /// <summary>
    /// Handler for the character event; activation runs in a coroutine so it can wait for the
    /// delay.
    /// </summary>
    public void OnDynamicMissionEnable(Character c)
    {
        this.StartCoroutine(DelayedDynamicMissionEnable(c));
    }

    /// <summary>
    /// Any slot whose reward ID equals the added power's ID is emptied without an expiry event and
    /// refilled at once through SpawnDynamicMission.
    /// </summary>
    public void OnSpecialPowerAddedToInventory(InventorySpecialMove specialPower)
    {
        for (int i = 0; i < m_currentDynamicMissions.Length; i++)
        {
            if (m_currentDynamicMissions[i] != null
                && m_currentDynamicMissions[i].Reward.rewardID == specialPower.ID)
            {
                m_currentDynamicMissions[i] = null;
                SpawnDynamicMission((MissionSlot)i);
            }
        }
    }

    #endregion

    /// <summary>
    /// Set by StartMission, SetIntroMission and DebugCompleteDynamicMission; the completion and
    /// failure methods act on it.
    /// </summary>
    public Mission LastStartedMission
    {
        get { return m_lastStartedMission; }
        set { m_lastStartedMission = value; }
    }

    /// <summary>
    /// Starts the requested mission.
    /// </summary>
    public void StartMission(string mapLocationID)
    {
        // GetMissionAtMapLocation returns null for an unknown location, and StartMission then
        // dereferences that value, so the location must hold the quest, the Colosseum or an active
        // dynamic mission.
        this.StartMission(this.GetMissionAtMapLocation(mapLocationID));
    }

    /// <summary>
    /// The attempt is counted on the current quest object, not on the mission passed in. The scene
    /// then switches to InGame with the mission's combat scene.
    /// </summary>
    public void StartMission(Mission mission, bool showTips, bool requireUserInputToStartMission)
    {
        LastStartedMission = mission;

        if (LastStartedMission.IsQuestMission && m_currentQuestMission != null)
            m_currentQuestMission.NumAttempts++;
        MonoSingleton<App>.Instance.SwitchScene("InGame", LastStartedMission.GetCombatScene(), showTips, requireUserInputToStartMission);
    }

    /// <summary>
    /// Records the mission without switching scene or counting an attempt.
    /// </summary>
    public void SetIntroMission(Mission mission)
    {
        LastStartedMission = mission;
    }

    public void StartMission(Mission mission)
    {
        StartMission(mission, true, true);   
    }

    /// <summary>
    /// Debug path that mirrors a dynamic completion: reward award, a generated villager as pending
    /// reward for refugee rewards, the mission itself as pending reward, frequency update, finish
    /// and wanted level. It fires no OnMissionCompleted.
    /// </summary>
    public void DebugCompleteDynamicMission(Mission m)
    {
        this.AllowDynamicMissionSpawingAttempt(); 
        LastStartedMission = m;
        
        MonoSingleton<App>.Instance.MissionRewardsManager.AwardLastMissionRewardIfNecessary();

        if (LastStartedMission.Reward.type == RewardType.Refugee)
        {
            MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward(MonoSingleton<App>.Instance.CharacterManager.GenerateVillager(m.GetMapLocation().mapRegion, 1, true, Gender.None));
        }
        MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward(LastStartedMission);
        m.Reward.MarkAsUsed();
        this.UpdateMissionFrequencies();

        FinishLastStartedMission(true);
        m_wantedLevelSystem.OnMissionFinished(LastStartedMission, true);
    }

    /// <summary>
    /// Flags the last started mission as having been completed.  This should be called
    /// when the player successfully completes a mission
    /// </summary>
    public void CompleteStartedMission()
    {
        // The slot is captured first because finishing calls ResetDynamicMissions, after which
        // GetMissionSlot would return None for this mission.
        Mission temp = LastStartedMission;
        MissionSlot tempSlot = this.GetMissionSlot(temp);
        if (LastStartedMission.Reward != null)
        {
            LastStartedMission.Reward.MarkAsUsed();
            MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward(LastStartedMission);
        }
        // A quest mission advances the quest chain, which also resets the dynamic slots.
        // FinishLastStartedMission is not called on that path, so the quest mission's Completed
        // flag and the forced rewards stay as they were.
        if (LastStartedMission.IsQuestMission)
            this.CompleteCurrentQuestMission();
        else
        {
            this.UpdateMissionFrequencies();
            FinishLastStartedMission(true);
        }
        // Runs after the slots are cleared; OnMissionCompleted still receives the original mission
        // and the slot captured above.
        m_wantedLevelSystem.OnMissionFinished(LastStartedMission, true);
        if (MissionManager.OnMissionCompleted != null)
            MissionManager.OnMissionCompleted(temp, tempSlot);

        // All gates reopen so emptied slots can refill once their spawn tickers come due.
        this.AllowDynamicMissionSpawingAttempt();
    }

    /// <summary>
    /// Called only for dynamic completions here; it reads m_lastStartedMission, so
    /// LastStartedMission must be set.
    /// </summary>
    public void UpdateMissionFrequencies()
    {
        MFPair missionPair = m_missionFrequencies.Find(delegate(MFPair x) { return x.missionID.Equals(m_lastStartedMission.MissionData.MissionID); });
        if(missionPair != null)
        {
            missionPair.freqency++;
            missionPair.playedHistory++;
        }

        // Every other mission with non-zero history advances by one, mod 3. Example: A completes
        // (A history 1); B completes (B 1, A 2); C completes (C 1, B 2, A 0). A mission therefore
        // stays out of the first filter for the next two completions of other missions.
        m_missionFrequencies.ForEach(delegate(MFPair x)
		 {
		     if(x.playedHistory > 0 && x.missionID != missionPair.missionID)
		     {
		         x.playedHistory = (x.playedHistory + 1) % 3;
		     }
		 });
    }

    /// <summary>
    /// Flags the last started mission as having been failed.  This should be called
    /// when the player fails a mission, presses the back button mid-mission or the app
    /// is closed while the player is in mission.
    /// </summary>
    public void FailStartedMission()
    {
        FinishLastStartedMission(false);
        m_wantedLevelSystem.OnMissionFinished(LastStartedMission, false);
    }

    /// <summary>
    /// Empties all three slots and deadlines but leaves spawn tickers and counters, so refill
    /// timing still follows mTickersNextTick once the gates reopen.
    /// </summary>
    public void ResetDynamicMissions()
    {
        for (int i = 0; i < m_currentDynamicMissions.Length; ++i)
        {
            mTimesToComplete[i] = new DateTime(0);
            m_currentDynamicMissions[i] = null;
        }

        AllowDynamicMissionSpawingAttempt();
    }

    /// <summary>
    /// The stored entry makes later SpawnDynamicMission calls on that slot reuse this reward until
    /// a dynamic mission of that difficulty completes. The immediate spawn is forced and has
    /// infinite time.
    /// </summary>
    public void ForceDynamicMissionReward(DifficultyLevel level, RewardType reward)
    {
        m_forcedDynamicMissionsRewards[(int)level] = reward;

        SpawnDynamicMissionFromReward(reward, level, true, true);
    }

    /// <summary>
    /// Difficulty table by wanted level. At 0 each slot gets the difficulty with its own index. At
    /// 1 slot One becomes Medium and the others keep their index. At 2 slot One is Medium and the
    /// rest Hard. Any other level gives Hard. bypassWantedLevel always returns the slot index.
    /// </summary>
    public DifficultyLevel GetDifficultylevelForMissionSlot(MissionSlot missionSlot, bool bypassWantedLevel = false)
    {
        if(bypassWantedLevel)
        {
            return (DifficultyLevel)((int)missionSlot);
        }
        switch (m_wantedLevelSystem.WantedLevel)
        {
            case 1:
            {
                if (missionSlot == MissionSlot.One)
                    return DifficultyLevel.Medium;

                return (DifficultyLevel)((int)missionSlot);
            }
            case 2:
            {
                if (missionSlot == MissionSlot.One)
                    return DifficultyLevel.Medium;

                return DifficultyLevel.Hard;
            }
            case 0:
                return (DifficultyLevel)((int)missionSlot);
        }

        return DifficultyLevel.Hard;
    }

    /// <summary>
    /// Distinct difficulties in slot order; for example, wanted level 2 yields Medium then Hard.
    /// </summary>
    public List<DifficultyLevel> GetAllowedMissionDifficulties()
    {
        List<DifficultyLevel> result = new List<DifficultyLevel>();

        for (int i = 0; i < m_currentDynamicMissions.Length; ++i)
        {
            DifficultyLevel level = GetDifficultylevelForMissionSlot((MissionSlot)i);

            if (!result.Contains(level))
                result.Add(level);
        }

        return result;
    }

    /// <summary>
    /// Matches by reference. Returns None for null, for the quest mission and for a mission no
    /// longer held in a slot.
    /// </summary>
    public MissionSlot GetMissionSlot(Mission m)
    {
        if (m == null)
            return MissionSlot.None;

        for (int i = 0; i < m_currentDynamicMissions.Length; ++i)
        {
            if (m_currentDynamicMissions[i] == m)
                return (MissionSlot)i;
        }

        return MissionSlot.None;
    }
    #region private functions

    /// <summary>
    /// On completion of a dynamic mission the forced reward for its difficulty is cleared; the
    /// length check guards difficulties outside 0 to 2. Every slot is then emptied. On failure only
    /// the Completed flag changes.
    /// </summary>
    private void FinishLastStartedMission(bool completed)
    {
        LastStartedMission.Completed = completed;
        if (completed)
        {
            if (!LastStartedMission.IsQuestMission)
            {
                // reset the forced reward because we've finished the forced mission
                int difficulty = (int)LastStartedMission.DifficultyLevel;
                if (difficulty < m_forcedDynamicMissionsRewards.Length)
                {
                    m_forcedDynamicMissionsRewards[difficulty] = RewardType.None;
                }
            }

            this.ResetDynamicMissions();
        }
    }

    /// <summary>
    /// Gets the mission at the requested map location.
    /// </summary>
    public Mission GetMissionAtMapLocation(string mapLocationID)
    {
        // current quest mission?
        if (m_currentQuestMission.MapLocationID == mapLocationID)
            return m_currentQuestMission;

        // Each call builds a new Colosseum mission that is never stored: not a quest, deadline at
        // DateTime.MaxValue, mission ID 0, and a fixed script name on a fresh MissionData.
        if(mapLocationID == "Colosseum")
        {
            // The reward's section is the current quest's: the map's info panel reads it, as for a dynamic mission.
            Mission colosseumMission = new Mission(false, mapLocationID, DateTime.MaxValue, 0,new MissionReward(m_currentQuestMission.GetMapSection(), RewardType.None, DifficultyLevel.Undefined, false));
            colosseumMission.MissionStartPage = 1;
            colosseumMission.MissionData = new MissionData();
            colosseumMission.MissionData.ScriptName = "ColosseumTest";
            return colosseumMission;
        }
        // dynamic mission?
        foreach (Mission m in m_currentDynamicMissions)
        {
            // Only active dynamic missions match; an inactive mission at this location gives null.
            if (m != null && m.MapLocationID == mapLocationID && m.IsActive)
                return m;
        }

        // no mission found
        return null;
    }

    #endregion

    public Mission CurrentQuestMission
    {
        get { return m_currentQuestMission; }
    }


    /// <summary>
    /// Determines if the input MapRegion exists before (in order) the final mapregion of the current quest mission 
    /// </summary>
    public bool IsMapRegionUnlocked(string mapRegionId)
    {
        // A region with the same order as the quest's region counts as unlocked.
        MapRegionData regionData = MonoSingleton<App>.Instance.GameDB.GetMapRegion(mapRegionId);
        MapRegionData currentQuestMapRegion = CurrentQuestMission.GetMapRegion();
        return regionData.order <= currentQuestMapRegion.order;
    }

    #region quest functions
    /// <summary>
    /// Debug: steps the quest back one location with a new Mission object, so its attempt count
    /// starts again.
    /// </summary>
    public void Debug_ResetLastQuestMission()
    {
        MapLocation before = MonoSingleton<App>.Instance.GameDB.GetPreviousMapLocation(m_currentQuestMission.MapLocationID);

        m_currentQuestMission = new Mission(true, before.id, MonoSingleton<App>.Instance.GameTimer.GetTime(), before.questMissionId, null);
    }

    /// <summary>
    /// Debug: queues a generated villager for a refugee reward, then the quest mission as pending
    /// reward, then advances the quest and reopens the gates.
    /// </summary>
    public void Debug_CompleteCurrentQuestMission()
    {
        if (m_currentQuestMission.Reward.type == RewardType.Refugee)
        {
            MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward(MonoSingleton<App>.Instance.CharacterManager.GenerateVillager(m_currentQuestMission.GetMapLocation().mapRegion, 1, true, Gender.None));
        }
        MonoSingleton<App>.Instance.MissionRewardsManager.SetPendingReward(m_currentQuestMission);

        this.CompleteCurrentQuestMission();
        this.AllowDynamicMissionSpawingAttempt();
    }

    /// <summary>
    /// Debug: jumps the quest to any location and sends the quest-spawned analytics event outside
    /// the level launcher. Dynamic slots and activation events are left untouched.
    /// </summary>
    public void Debug_SetQuestMission(string mapLocationId)
    {
        MapLocation before = MonoSingleton<App>.Instance.GameDB.GetMapLocation(mapLocationId);
        m_currentQuestMission = new Mission(true, before.id, MonoSingleton<App>.Instance.GameTimer.GetTime(), before.questMissionId, null);

        // Spawn analytics event
        if (LittleRaidersAnalytics.Instance != null && !MonoSingleton<App>.Instance.InLevelLauncher)
        {
            LittleRaidersAnalytics.Instance.LR_QuestMissionSpawned(
                            m_currentQuestMission.MissionData.MissionID,
                            MonoSingleton<App>.Instance.LRPlayer.Currencies.Food,
                            MonoSingleton<App>.Instance.LRPlayer.Currencies.Silver,
                            MonoSingleton<App>.Instance.LRPlayer.Currencies.Amber,
                            MonoSingleton<App>.Instance.LRPlayer.Currencies.Wood,
                            MonoSingleton<App>.Instance.LRPlayer.Currencies.Stone);
        }
    }

    /// <summary>
    /// Advances the quest to the next map location with a fresh Mission object. It then sends
    /// analytics, clears the shown-on-map flag, fires activation with slot None, completes old
    /// weapon rewards and empties every dynamic slot.
    /// </summary>
    private void CompleteCurrentQuestMission()
    {
        MapLocation before = MonoSingleton<App>.Instance.GameDB.GetNextMapLocation(m_currentQuestMission.MapLocationID);

        m_currentQuestMission = new Mission(true, before.id, MonoSingleton<App>.Instance.GameTimer.GetTime(), before.questMissionId, null);

        // Spawn analytics event
        if (LittleRaidersAnalytics.Instance != null && !MonoSingleton<App>.Instance.InLevelLauncher)
        {
            LittleRaidersAnalytics.Instance.LR_QuestMissionSpawned(
                            m_currentQuestMission.MissionData.MissionID, 
                            MonoSingleton<App>.Instance.LRPlayer.Currencies.Food,
                            MonoSingleton<App>.Instance.LRPlayer.Currencies.Silver,
                            MonoSingleton<App>.Instance.LRPlayer.Currencies.Amber,
                            MonoSingleton<App>.Instance.LRPlayer.Currencies.Wood,
                            MonoSingleton<App>.Instance.LRPlayer.Currencies.Stone);
        }
        
        m_hasLastCompletedMissionBeenShownOnTheMap = false;
        if(m_currentQuestMission != null)
        {
            this.FireOnMissionActivated(m_currentQuestMission, MissionSlot.None);
        }

        // just in case the mission reward was removed
        MonoSingleton<App>.Instance.MissionRewardsManager.ForceCompleteOldWeaponRewards();

        this.ResetDynamicMissions();
    }
    #endregion

    #region new map functions

    public bool HasLastCompletedMissionBeenShownOnTheMap
    {
        get { return m_hasLastCompletedMissionBeenShownOnTheMap; }
    }


    public void OnLastCompletedMissionShownOnTheMap()
    {
        m_hasLastCompletedMissionBeenShownOnTheMap = true;
    }

    #endregion

    #region Dynamic Mission Generation

    /// <summary>
    /// The full reward set, minus SpecialPower until the special power selection tutorial is done.
    /// </summary>
    Mission GenerateDynamicMission(MissionSlot missionSlot, DifficultyLevel level, float timeToComplete, string mapLocationID)
    {
        List<RewardType> allowedRewards = GameDatabase.EnumValues<RewardType>();

        if (!MonoSingleton<App>.Instance.TutorialManager.IsDynamicTutorialCompleted("TutorialSpecialPowerSelectMenu"))
        {
            allowedRewards.Remove(RewardType.SpecialPower);
        }

        return GenerateDynamicMission(missionSlot, level, timeToComplete, mapLocationID, allowedRewards);
    }

    /// <summary>
    /// Returns null when no reward, location or mission fits, and the caller then leaves the slot
    /// empty. The steps are: narrow the reward types, draw a reward, choose a location, filter
    /// missions there, then make a frequency-weighted pick.
    /// </summary>
    Mission GenerateDynamicMission(MissionSlot missionSlot, DifficultyLevel level, float timeToComplete, string mapLocationID, List<RewardType> allowedRewards)
    {
        List<MissionData> availableMissions = new List<MissionData>();
        MissionReward reward = null;

        List<Character> heroes = MonoSingleton<App>.Instance.CharacterManager.ListHeroesInTree();
        List<Character> villagers = MonoSingleton<App>.Instance.CharacterManager.ListTrainedVillagers();

        //Let's not give away free character.
        if(MonoSingleton<App>.Instance.CharacterManager.ListHeroesInCamp().Count > 0
            || MonoSingleton<App>.Instance.CharacterManager.ListVillagersInCamp().Count > 0)
        {
            allowedRewards = allowedRewards.Where(x => !x.Equals(RewardType.Refugee)).ToList();
        }

        //Let's not give away free trees.
        if(MonoSingleton<App>.Instance.LRPlayer.EmptyTreeFloorsCount >0 
            || MonoSingleton<App>.Instance.MissionRewardsManager.PendingRewardType == RewardType.Acorn
            || MonoSingleton<TreeManager>.Instance.TreeStructure.IsGrowing)
        {
            allowedRewards = allowedRewards.Where(x => !x.Equals(RewardType.Acorn)).ToList();
        }

        // Stone is excluded while the stone cap is zero.
        if(MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxStone == 0)
        {
            allowedRewards = allowedRewards.Where(x => !x.Equals(RewardType.Stone)).ToList();
        }

        List<string> usedRewardIds = new List<string>();

        // Other occupied slots' reward types and reward IDs are excluded so the three slots
        // differ. The slot being filled is skipped, so its current mission does not block
        // anything.
        for (int i = 0; i < m_currentDynamicMissions.Length; i++)
        {
            if (m_currentDynamicMissions[i] != null && (int)missionSlot != i)
            {
                allowedRewards.Remove(m_currentDynamicMissions[i].Reward.type);
                usedRewardIds.Add(m_currentDynamicMissions[i].Reward.rewardID);
            }
        }
        
        //get a random reward
        reward = MonoSingleton<App>.Instance.MissionRewardsManager.CalculateMissionReward(level, allowedRewards, usedRewardIds);

        // When no reward is left, the types of every occupied slot are added back for a second
        // draw. The reward IDs of the other slots stay excluded.
        if (reward == null)
        {
            for (int i = 0; i < m_currentDynamicMissions.Length; i++)
            {
                if (m_currentDynamicMissions[i] != null)
                {
                    allowedRewards.Add(m_currentDynamicMissions[i].Reward.type);
                }
            }

            reward = MonoSingleton<App>.Instance.MissionRewardsManager.CalculateMissionReward(level, allowedRewards, usedRewardIds);
        }

        string mapLocation = String.Empty;

        if (reward != null)
        {
            // An empty location ID means choose one behind the quest; any other value forces that
            // location.
            if (mapLocationID == String.Empty)
                mapLocation = SelectDynamicMissionMapLocation(reward.type, heroes.Count, villagers.Count, MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MapLocationID);
            else
                mapLocation = mapLocationID;

            // No location suits the drawn reward. The loop discards that type and redraws until a
            // location is found, the list runs out, or no reward is returned.
            if (mapLocation == null)
            {
                for (int i = 0; i < m_currentDynamicMissions.Length; i++)
                {
                    if (m_currentDynamicMissions[i] != null)
                    {
                        allowedRewards.Add(reward.type);
                    }
                }

                while (allowedRewards.Count > 0 && mapLocation == null && reward != null)
                {
                    // RemoveAll drops every copy of the failed type, including the copies added
                    // just above, so it is never redrawn.
                    allowedRewards.RemoveAll(x => x == reward.type);
                    reward = MonoSingleton<App>.Instance.MissionRewardsManager.CalculateMissionReward(level, allowedRewards, usedRewardIds);

                    if (reward != null)
                    {
                        if (mapLocationID == String.Empty)
                            mapLocation = SelectDynamicMissionMapLocation(reward.type, heroes.Count, villagers.Count, MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MapLocationID);
                        else
                            mapLocation = mapLocationID;
                    }
                }

                // Either value null means nothing fitted, and no mission is created.
                if (mapLocation == null || reward == null)
                    return null;
            }

            // Missions at the chosen location for this reward, minus those already in slots;
            // RemoveActiveMissions always leaves at least one.
            availableMissions = MonoSingleton<App>.Instance.GameDB.FilterMissions(mapLocation, reward.type, heroes.Count, villagers.Count, MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MapLocationID);
            RemoveActiveMissions(ref availableMissions);
        }

        // if there isn't any mission for this reward and no mission location was selected, it means that there isn't any mission that will produce that reward, so cancel the script creation
        if (availableMissions.Count == 0)
            return null;

        // filter on mission actually available

        List<MFPair> filteredMissionFrequencies = (m_missionFrequencies.Where(delegate(MFPair x)
                                                                 {
                                                                     // Keeps frequency entries whose ID is among the
                                                                     // available missions and whose playedHistory is
                                                                     // zero, sorted by freqency from most played down, so
                                                                     // element 0 holds the maximum.
                                                                     return availableMissions.Find(delegate(MissionData y)
                                                                                                   {
                                                                                                       return y.MissionID.Equals(
                                                                                                           x.missionID) &&
                                                                                                              x.
                                                                                                                  playedHistory
                                                                                                              == 0;
                                                                                                   }) != null;
                                                                 })).
            OrderByDescending(delegate(MFPair x) { return x.freqency; }).ToList();

        //prevent empty filter
        if (filteredMissionFrequencies.Count == 0)
        {
            // Fallback that ignores playedHistory, so recently played missions can still be chosen
            // when nothing else is available.
            filteredMissionFrequencies = (m_missionFrequencies.Where(delegate(MFPair x)
                                                                     {
                                                                         return availableMissions.Find(
                                                                             delegate(MissionData y)
                                                                             {
                                                                                 return y.MissionID.Equals(x.missionID);
                                                                             }) != null;
                                                                     })).
                OrderByDescending(delegate(MFPair x) { return x.freqency; }).ToList();
        }

        //calculate chance to be had at each step
        int mostFrequent = filteredMissionFrequencies.ElementAt(0).freqency;

        //prevent dividing by zero
        if (mostFrequent == 0) mostFrequent = 1;

        // One weight per candidate, index-aligned with the sorted list.
        float[] chances = new float[filteredMissionFrequencies.Count];
        int chancesIndex = 0;

        // Configured fraction by which the most played candidate's weight is cut.
        float maxChanceModifier = MonoSingleton<App>.Instance.GameDB.MissionsGlobal.dynamicMissionsFrequencyModifier;
        float baseChance = 1.0f/filteredMissionFrequencies.Count;

        filteredMissionFrequencies.ForEach(delegate(MFPair x)
                                           {
                                               chances[chancesIndex] = baseChance;
                                               chancesIndex++;
                                           });

        chancesIndex = 0;
        filteredMissionFrequencies.ForEach(delegate(MFPair x)
                                           {
                                               // weight = base * (1 - modifier * freq /
                                               // mostFrequent). Example with frequencies 4, 2 and 0
                                               // and modifier 0.5: base is 1/3, giving weights
                                               // 0.167, 0.25 and 0.333. A modifier of 1 zeroes the
                                               // weight of the most played mission.
                                               float proportionalMaxChance = maxChanceModifier*x.freqency/mostFrequent;
                                               chances[chancesIndex] = chances[chancesIndex] -
                                                                       (proportionalMaxChance*chances[chancesIndex]);
                                               chancesIndex++;
                                           });

        //step through the chances

        float totalChance = 0f;

        chancesIndex = 0;
        filteredMissionFrequencies.ForEach(delegate(MFPair x)
                                           {
                                               totalChance += chances[chancesIndex];
                                               chancesIndex++;
                                           });

        if (totalChance == 0f) //this could happen if frrequency is 0 for everything. assume that all freqency is 0
            chancesIndex = UnityEngine.Random.Range(0, filteredMissionFrequencies.Count);
        else
        {
            // Subtracts weights from the front until the roll is at least the remaining sum.
            // Example with weights 0.167, 0.25 and 0.333 (total 0.75) and a roll of 0.5: the sums
            // run 0.75, 0.583, then 0.333, so index 2 is chosen. A roll below the last weight ends
            // at the list length and falls to the check below.
            float randomRoll = UnityEngine.Random.Range(0f, totalChance);
            chancesIndex = 0;
            while (chancesIndex < filteredMissionFrequencies.Count)
            {
                if (randomRoll >= totalChance)
                {
                    break;
                }
                totalChance -= chances[chancesIndex];
                chancesIndex++;
            }
        }

        //last check
        if (filteredMissionFrequencies.Count <= chancesIndex)
            chancesIndex = UnityEngine.Random.Range(0, filteredMissionFrequencies.Count);

        // Only the ID comes from the frequency entry; the location and reward come from the steps
        // above.
        int selectedMissionID = filteredMissionFrequencies.ElementAt(chancesIndex).missionID;

        // create the mission instance
        Mission newMission = new Mission(false, mapLocation, MonoSingleton<App>.Instance.GameTimer.GetTime(), selectedMissionID, reward, timeToComplete);


        #region DEBUG_MISSION_HISTORY
        // With the cheats options present, the new mission is shown in a debug popup.
        if (MonoSingleton<App>.Instance.OptionsCheats != null)
        {
            MonoSingleton<App>.Instance.OptionsCheats.ShowMissionsDebugPopup(newMission);
        }
        #endregion

        return newMission;
    }

    /// <summary>
    /// Walks sections from the quest's section (minus one on a first node) down to 1. In each
    /// section whose rewards offer this type at this level, it scans location IDs from the
    /// section's levelMax down to 1, skipping the quest location. It returns a reward for the first
    /// location with a filtered mission, or null with an empty location ID.
    /// </summary>
    private MissionReward CreateDynamicMissionFromReward(RewardType type, int numHero, int numVillager, DifficultyLevel level, out string mapLocationID, out List<MissionData> availableMissions)
    {
        mapLocationID = String.Empty;
        availableMissions = new List<MissionData>();

        int currentSection = MonoSingleton<App>.Instance.GameDB.GetSectionFromMapLocation(m_currentQuestMission.MapLocationID);
        if (MonoSingleton<App>.Instance.GameDB.IsMapSectionFirstNode(m_currentQuestMission.MapLocationID))
        {
            currentSection -= 1;
        }
        while (currentSection > 0)
        {
            MapSectionRewards section = MonoSingleton<App>.Instance.MissionRewardsManager.GetMapSectionRewards(currentSection);
            MapSectionData msd = MonoSingleton<App>.Instance.GameDB.GetMapSection(currentSection);
            // An empty list means no reward ID is excluded when checking the section.
            DynamicMissionRCPair rewardPair = section.GetRewardChance(type, level, new List<string>());
            if (rewardPair != null)
            {
                for (int i = msd.levelMax; i >= 1; i--)
                {
                    if (i != int.Parse(m_currentQuestMission.MapLocationID))
                    {
                        availableMissions = MonoSingleton<App>.Instance.GameDB.FilterMissions(i.ToString(), type, numHero, numVillager, MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MapLocationID);
                        if (availableMissions.Count > 0)
                        {
                            mapLocationID = i.ToString();
                            MissionReward reward = new MissionReward(currentSection, type, level, false, 0);
                            reward.Init();
                            return reward;
                        }
                    }
                }
            }
            currentSection--;
        }

        return null;
    }
    #endregion
    

	
    /// <summary>
    /// Sums readiness over squads and maps it linearly between minMissionScore and missionScore.
    /// Below the minimum the result is 0, and it is not capped at 1. Example: min 100, score 300,
    /// readiness 250 gives 0.75, and 400 gives 1.5.
    /// </summary>
    public float CalculateMissionSuccessChance(MissionData missionData, bool useMaxHealth)
    {
        float result = 0.0f;

        CharacterArmy playerArmy = MonoSingleton<App>.Instance.ArmyManager.Army;

        float dps = 0.0f;
        float health = 0.0f;
        float defense = 0.0f;
        float squadPenalty = 0.0f;
        float factor = 0.0f;

        //calculate score for each character in each squad
        for (int i = 0; i < playerArmy.GetNumSquads(); i++)
        {
            List<Character> squad = playerArmy.GetSquad(i);

            float squadReadiness = 0.0f;

            foreach (Character character in squad)
            {
                float characterReadiness = 0.0f;
                // Critically injured characters add nothing.
                if (!character.IsCriticallyInjured())
                {
                    factor = character.CharacterData.ClassData.questClassModifier;

                    defense = character.CharacterData.GetStat(StatType.Defense);
                    if (useMaxHealth)
                        health = character.CharacterData.MaxHealth;
                    else
                        health = character.CharacterData.CurrentHealth;
                    dps = character.CharacterData.DPS;

                    // Health is scaled up by defense before being added to DPS. Example: DPS 10,
                    // health 200, defense 0.5, factor 1 gives 10 + 200/0.5/10 = 50.
                    characterReadiness = (dps + (health / (1.0f - defense) / 10.0f)) * factor;

                    squadReadiness += characterReadiness;

                }
            }





            // apply squad readiness to army
            Character squadHeroCharacter = playerArmy.GetHero(i);

            // A squad counts only when it has a hero. Its total is reduced when the hero's class
            // is not in the mission's recommended army.
            if (squadHeroCharacter != null)
            {
                if (!missionData.GetRecommendedArmy().Contains(squadHeroCharacter.GetCharacterClassType()))
                {
                    // Penalty as a fraction of the squad total; for example, 0.25 turns 120 into
                    // 90.
                    squadPenalty = squadReadiness * MonoSingleton<App>.Instance.GameDB.MissionsGlobal.squadQuestScorePenalty;
                    squadReadiness = squadReadiness - squadPenalty;
                }

                result += squadReadiness;

            }

        }

        // Stored truncated to an int before the minimum check, so a score under the minimum is
        // still recorded.
        MonoSingleton<App>.Instance.LRPlayer.CurrentMissionReadinessScore = (int)result;

        if (result < missionData.minMissionScore)
        {
            return 0.0f;
        }

        return ((result - missionData.minMissionScore)
            / (missionData.missionScore - missionData.minMissionScore));
    }
	
    /// <summary>
    /// Uses current rather than maximum health.
    /// </summary>
    public float CalculateMissionSuccessChance(MissionData missionData)
    {
        return CalculateMissionSuccessChance(missionData, false);
    }

	public string Key 
    {
		get { return "MissionManager"; }
	}
	
	/// <summary>
	/// Writes inside a scope pushed for key and index and popped at the end, so pushes and pops
	/// must balance. ReadSaveData reads the same keys in the same nesting, so both methods must
	/// change together.
	/// </summary>
	public void WriteSaveData(string key, int index)
    {
		OBROFENSaveData.Dico.Push(key,index);

        // Requires a current quest mission; only its location and attempt count are saved, not its
        // start time.
        OBROFENSaveData.Dico.SetValue("QuestMapLocationId", m_currentQuestMission.MapLocationID);
        OBROFENSaveData.Dico.SetValue("QuestNumAttempts", m_currentQuestMission.NumAttempts);
        
        OBROFENSaveData.Dico.SetValue("CompletedMissionBeenShownOnTheMap", m_hasLastCompletedMissionBeenShownOnTheMap);
		
        for (int i = 0; i < 3;++i)
        {
            Mission m = m_currentDynamicMissions[i];
            // One MissionTime scope per slot holds the ticker, the deadline as elapsed times, an
            // availability flag, the enable flag and, when present, the nested mission data.
            OBROFENSaveData.Dico.Push("MissionTime",i);
            OBROFENSaveHelper.WriteElapsedTimeData("NextTickElapsed",mTickersNextTick[i]);
            OBROFENSaveHelper.WriteElapsedTimeData("TimeToCompleteElapsed", mTimesToComplete[i]);
            OBROFENSaveData.Dico.SetValue("Available", !(m == null));
            OBROFENSaveData.Dico.SetValue("EnableDynamicMissions", m_enableDynamicMissions);
            
            if (m != null)
            {
                m.WriteSaveData(m.Key, -1);
            }
            OBROFENSaveData.Dico.Pop();

            OBROFENSaveData.Dico.Push("ForcedReward", i);
            // The forced reward is stored by enum name and parsed back by name on load.
            OBROFENSaveData.Dico.SetValue("ForcedRewardType", m_forcedDynamicMissionsRewards[i].ToString());
            OBROFENSaveData.Dico.Pop();
        }

        
        // A null list is saved as count 0, so after loading it stays null and Start rebuilds it
        // with zero counters.
        int missionFrequenciesCount = (m_missionFrequencies != null) ? m_missionFrequencies.Count : 0;

        OBROFENSaveData.Dico.SetValue("missionFrequenciesCount", missionFrequenciesCount);
        for (int i = 0; i < missionFrequenciesCount; ++i)
        {
            m_missionFrequencies[i].WriteSaveData(m_missionFrequencies[i].Key, i);
        }

        
        m_wantedLevelSystem.WriteSaveData(m_wantedLevelSystem.Key, -1);

		OBROFENSaveData.Dico.Pop();
	}
	
	/// <summary>
	/// Rebuilds the quest from its saved location (default "1") with a fresh start time and the
	/// saved attempts, then the slots, forced rewards, frequencies and wanted level. It finally
	/// flags the tickers for recalculation.
	/// </summary>
	public void ReadSaveData(string key, int index)
    {
		OBROFENSaveData.Dico.Push(key,index);


        #region CurrentQuestMissionData
        MapLocation before = MonoSingleton<App>.Instance.GameDB.GetMapLocation(OBROFENSaveData.Dico.GetValue("QuestMapLocationId", "1"));
        m_currentQuestMission = new Mission(true, before.id, MonoSingleton<App>.Instance.GameTimer.GetTime(), before.questMissionId, null);

        m_currentQuestMission.NumAttempts = OBROFENSaveData.Dico.GetValue("QuestNumAttempts", 0);
        #endregion

        m_hasLastCompletedMissionBeenShownOnTheMap = OBROFENSaveData.Dico.GetValue("CompletedMissionBeenShownOnTheMap", false);


        for (int i = 0; i < 3;++i)
        {
            OBROFENSaveData.Dico.Push("MissionTime", i);
            mTickersNextTick[i] = OBROFENSaveHelper.ReadElapsedTimeData("NextTickElapsed","NextTick",false);
            mTimesToComplete[i] = OBROFENSaveHelper.ReadElapsedTimeData("TimeToCompleteElapsed", "TimeToComplete", false);
            bool available = OBROFENSaveData.Dico.GetValue("Available", false);
            // A slot not flagged available keeps whatever it already held; it is not cleared.
            if (available)
            {
                Mission m = new Mission();
                m.ReadSaveData(m.Key, -1);
                m_currentDynamicMissions[i] = m;    
            }
            // Written the same way in each slot scope, so the value read last, from slot three, is
            // the one kept.
            this.m_enableDynamicMissions = OBROFENSaveData.Dico.GetValue("EnableDynamicMissions", true);
            OBROFENSaveData.Dico.Pop();

            OBROFENSaveData.Dico.Push("ForcedReward", i);
            string rewardAsString = OBROFENSaveData.Dico.GetValue("ForcedRewardType", RewardType.None.ToString());
            // Enum.Parse throws ArgumentException when the saved name is not a RewardType member.
            this.m_forcedDynamicMissionsRewards[i] = (RewardType)(int)System.Enum.Parse(typeof(RewardType), rewardAsString);
            OBROFENSaveData.Dico.Pop();
        }

        #region MissionFrequencies
        int missionFrequenciesCount = OBROFENSaveData.Dico.GetValue("missionFrequenciesCount", 0);

        // A count of zero leaves the list unchanged; Start then builds it if it is still null.
        if(missionFrequenciesCount > 0)
        {
            
            this.m_missionFrequencies = new List<MFPair>(missionFrequenciesCount);
            for (int i = 0; i < missionFrequenciesCount; ++i)
            {
                // Each entry reads its own fields at index i, matching the write order.
                MFPair temp = new MFPair(0, 0);
                temp.ReadSaveData(temp.Key, i);
                this.m_missionFrequencies.Add(temp);
            }
        }
        
        #endregion
        

        m_wantedLevelSystem.ReadSaveData(m_wantedLevelSystem.Key, -1);

		OBROFENSaveData.Dico.Pop();

        // The next timer reset uses the saved values instead of the current time; see
        // SetTickerNextTick.
        mRecalculateTickersAfterLoad = true;
    }
  
    #region Mission Spawning Control

    /// <summary>
    /// Opens the gate of all three slots.
    /// </summary>
    private void AllowDynamicMissionSpawingAttempt()
    {
        m_tryToSpawnSlotOneMission = true;
        m_tryToSpawnSlotThreeMission = true;
        m_tryToSpawnSlotTwoMission = true;
    }

    /// <summary>
    /// Slots other than One, Two and Three are ignored.
    /// </summary>
    private void AllowDynamicMissionSpawingAttempt(MissionSlot slot, bool allow)
    {
        switch (slot)
        {
            case MissionSlot.One:
                m_tryToSpawnSlotOneMission = allow;
                break;
            case MissionSlot.Two:
                m_tryToSpawnSlotTwoMission = allow;
                break;
            case MissionSlot.Three:
                m_tryToSpawnSlotThreeMission = allow;
                break;
        }
    }

    /// <summary>
    /// Any slot outside the three, such as None, may never spawn.
    /// </summary>
    private bool CanTryToSpwanDynamicMission(MissionSlot slot)
    {
        switch (slot)
        {
            case MissionSlot.One:
                return m_tryToSpawnSlotOneMission;
            case MissionSlot.Two:
                return m_tryToSpawnSlotTwoMission;
            case MissionSlot.Three:
                return m_tryToSpawnSlotThreeMission;
            default:
                return false;
        }
    }

    #endregion
    #region spawn functions

    /// <summary>
    /// A location is free only if neither the quest nor any slot uses it. The slot being refilled
    /// still counts, since its mission is still stored.
    /// </summary>
    private bool IsMapLocationAvailable(string mapLocID)
    {
        if (m_currentQuestMission.MapLocationID.Equals(mapLocID))
            return false;

        foreach (Mission m in m_currentDynamicMissions)
        {
            if (m == null)
                continue;

            if (m.MapLocationID.Equals(mapLocID))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Removes missions already in slots by ID, but never the last entry. Example: for [A] with A
    /// in a slot, the list stays [A].
    /// </summary>
    public void RemoveActiveMissions(ref List<MissionData> missionList)
    {
        foreach (Mission m in m_currentDynamicMissions)
        {
            if (m != null)
            {
                MissionData mission = missionList.Find(x => x.MissionID == m.MissionData.MissionID);
                if (mission != null && missionList.Count > 1)
                    missionList.Remove(mission);
            }
        }
    }

    /// <summary>
    /// Returns a random location behind the quest that is free and has a matching mission, or null.
    /// </summary>
    private string SelectDynamicMissionMapLocation(RewardType rewardType, int numHeroes, int numVillagers, string currentQuestLocationID)
    {
        List<string> availableLockationIDs = new List<string>();
        string locID = CurrentQuestMission.MapLocationID;
        MapLocation location = null;

        //move to the first dynamic mission location
        location = MonoSingleton<App>.Instance.GameDB.GetPreviousMapLocation(locID);
        locID = location.id;

        // Candidates start two steps behind the quest, because the step above moves one back
        // before the loop steps again. Example: quest at 10 yields candidates 8 down to the first
        // location.
        do
        {
            location = MonoSingleton<App>.Instance.GameDB.GetPreviousMapLocation(locID);
            if (location != null)
            {
                if (IsMapLocationAvailable(location.id))
                {
                    List<MissionData> availableMissions = MonoSingleton<App>.Instance.GameDB.FilterMissions(location.id, rewardType, numHeroes, numVillagers, currentQuestLocationID);
                    RemoveActiveMissions(ref availableMissions);
                    if (availableMissions.Count > 0)
                        availableLockationIDs.Add(location.id);
                }

                locID = location.id;
            }

        } while (location != null);

        if (availableLockationIDs.Count < 1)
            return null;

        int randomResult = UnityEngine.Random.Range(0, availableLockationIDs.Count);

        return availableLockationIDs[randomResult];
    }

    /// <summary>
    /// Indexes the array directly by the slot's integer value.
    /// </summary>
    public Mission GetDynamicMissionAtSlot(MissionSlot slot)
    {
        return m_currentDynamicMissions[(int)slot];
    }

    /// <summary>
    /// Always returns at least one element: when no slot has this difficulty, the single element is
    /// null.
    /// </summary>
    public List<Mission> GetDynamicMissionsOfDifficultyLevel(DifficultyLevel level)
    {
        List<Mission> missions = new List<Mission>();

        for (int i = 0; i < m_currentDynamicMissions.Length; i++)
        {
            if (m_currentDynamicMissions[i] != null && m_currentDynamicMissions[i].DifficultyLevel == level)
                missions.Add(m_currentDynamicMissions[i]);
        }

        if (missions.Count == 0)
            missions.Add(null); // for null mission

        return missions;
    }

    #endregion

    /// <summary>
    /// Acorn total across the game: each quest mission ID from 1 to the location count whose reward
    /// is Acorn, plus every section's easy, medium and hard acorn counts.
    /// </summary>
    public int MaxAcorns
    {
        get
        {
            int numFoundAcorns = 0;
            // Count questMissions with reward-acorns:
            int numQuestMissions = MonoSingleton<App>.Instance.GameDB.GetMapLocationCount();
            for (int i = 1; i <= numQuestMissions; i++)
            {
                MissionData missionData = MonoSingleton<App>.Instance.GameDB.GetQuestMission(i);
                if (missionData.Reward == RewardType.Acorn)
                    numFoundAcorns++;
            }
            // Count dynamic missions with rewarded acorn
            List<MapSectionData> sectionList = MonoSingleton<App>.Instance.GameDB.GetMapSections();
            foreach (MapSectionData section in sectionList)
            {
                numFoundAcorns += (section.EAcorn + section.MAcorn + section.HAcorn);
            }

            return numFoundAcorns;
        }
    }

    /// <summary>
    /// Acorn count based on the amount that has been found on all the quest missions 
    /// that has already been completed
    /// as well as the amount of acorns available on all the dynamic 
    /// missions in earlier sections.
    /// </summary>
    public int MaxAvailableAcorns
    {
        // Quest IDs strictly below the current one are counted, and sections from 1 up to and
        // including the quest's section, without the first-node adjustment. Example: current quest
        // mission ID 5 checks IDs 1 to 4.
        get
        {
            int numPossibleAcorns = 0;
            Mission lastCompleted = MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission;
            // Count questMissions with reward-acorns:
            int last_id = lastCompleted.MissionData.MissionID;
            for (int i = 1; i < last_id; i++)
            {
                MissionData missionData = MonoSingleton<App>.Instance.GameDB.GetQuestMission(i);
                if (missionData.Reward == RewardType.Acorn)
                    numPossibleAcorns++;
            }

            int lastSection = MonoSingleton<App>.Instance.GameDB.GetSectionFromMapLocation(lastCompleted.MapLocationID);
            for (int c = 1; c <= lastSection; c++)
            {
                MapSectionData section = MonoSingleton<App>.Instance.GameDB.GetMapSection(c);
                numPossibleAcorns += (section.EAcorn + section.MAcorn + section.HAcorn);
            }

            return numPossibleAcorns;
        }
    }

    /// <summary>
    /// Counts slots holding an acorn reward, active or not.
    /// </summary>
    public int CurrentDynamicMissionAcorns
    {
        get
        {
            int rewardAcornCounter = 0;
            foreach (Mission mission in m_currentDynamicMissions)
            {
                if (mission != null)
                {
                    if (mission.Reward.type == RewardType.Acorn)
                        rewardAcornCounter++;
                }
            }

            return rewardAcornCounter;
        }
    }

    /// <summary>
    /// Zero for None, for an empty or inactive slot, and in spectator mode. An active NoExpire
    /// mission reports a fixed one day; otherwise this is the counter computed in the latest
    /// UpdateMissions.
    /// </summary>
    public TimeSpan GetTimeLeftForCurrentMission(MissionSlot slot)
    {
        if(slot == MissionSlot.None)
        {
            return new TimeSpan(0);
        }
        if (m_currentDynamicMissions[(int)slot] != null 
            && m_currentDynamicMissions[(int)slot].IsActive 
            && !SocialManager.Instance.IsSpectatorMode)
        {
            return m_currentDynamicMissions[(int)slot].NoExpire ? new TimeSpan(1,0,0,0) : mCounters[(int)slot];
        }
        else
        {
            return new TimeSpan(0);
        }
    }
   

    #region monobehaviour

    void Update()
    {
        if(SocialManager.Instance.IsSpectatorMode)
        {
            return;
        }
        // Dynamic missions run only after the quest location passes the configured minimum;
        // int.Parse needs a numeric location ID.
        if (m_currentQuestMission != null && int.Parse(m_currentQuestMission.MapLocationID) > m_appInstance.GameDB.MissionsGlobal.minMissionLevelToSpawnDynamicMissions)
            this.UpdateMissions();
    }

    /// <summary>
    /// In Tree or Map the wanted level updates first. A pending wanted-level change in Tree
    /// replaces that frame's timer pass. Otherwise, each slot from 2 to 0 updates its counter,
    /// expires an overdue mission, or spawns into an empty slot.
    /// </summary>
    private void UpdateMissions()
    {
        if (MonoSingleton<App>.Instance.IsInState("Tree") || MonoSingleton<App>.Instance.IsInState("Map"))
        {
            this.m_wantedLevelSystem.Update();
            if (MonoSingleton<App>.Instance.IsInState("Tree") && this.m_wantedLevelHasUpdated)
            {
                // Empty slots, and slots whose difficulty no longer matches the wanted level, are
                // refilled at once, ignoring spawn tickers and gates. A change seen in Map waits
                // until Tree.
                for (int i = 0; i < this.m_currentDynamicMissions.Length; i++)
                {
                    if (this.m_currentDynamicMissions[i] == null
                        || this.m_currentDynamicMissions[i].DifficultyLevel != GetDifficultylevelForMissionSlot((MissionSlot)i))
                    {
                        this.RemoveDynamicMission(this.m_currentDynamicMissions[i]);
                        this.m_currentDynamicMissions[i] = null;
                        this.SpawnDynamicMission((MissionSlot)i);
                    }
                }
                this.m_wantedLevelHasUpdated = false;
                return;
            }
        }

        for (int i = 2; i >= 0; --i)
		{
            // Compares the paused difficulty to the slot index, so pausing difficulty 1 freezes
            // slot Two's counter.
            if((int)PauseTimerForMissionOfDifficultyLevel == i)
            {
                continue;
            }
            mCounters[i] = mTimesToComplete[i] - MonoSingleton<App>.Instance.GameTimer.GetTime();
            // After returning from a friend's visit, an overdue slot restarts its timer instead of
            // expiring. ResetAndStartMissionTimer does nothing for an empty slot.
            if(mCounters[i].TotalMilliseconds <= 0 && SocialManager.Instance.ReturningFromVisitingFriend)
            {
                // Spectator mode return
                ResetAndStartMissionTimer((MissionSlot)i);
                mCounters[i] = mTimesToComplete[i] - MonoSingleton<App>.Instance.GameTimer.GetTime();
            }
            // While disabled, which includes the InGame state, counters still update but nothing
            // expires or spawns.
            if (!this.EnableDynamicMissions)
            {
                continue;
            }
			if (m_currentDynamicMissions[i] != null)
			{
			    // NoExpire missions never expire here. The slot is emptied before the event fires,
			    // so handlers see it empty, and its gate then reopens.
			    if (mCounters[i].TotalMilliseconds <=0 && !m_currentDynamicMissions[i].NoExpire)
                {
			        mCounters[i] = new TimeSpan(0);
					Mission m = m_currentDynamicMissions[i];
					m_currentDynamicMissions[i] = null;
					FireOnMissionTimeExpired(m, (MissionSlot)i);
                    
                    this.AllowDynamicMissionSpawingAttempt((MissionSlot)i, true);
				}
			}
			else
			{
				if(MonoSingleton<App>.Instance.IsInState("Tree"))
				{
					// Spawning happens only in Tree, once the slot's ticker is due and its gate is
					// open. The gate closes whether the spawn succeeded or not, so a retry waits
					// for some other code to reopen it.
					if ((mTickersNextTick[i] - MonoSingleton<App>.Instance.GameTimer.GetTime()).TotalMinutes <= 0 && this.CanTryToSpwanDynamicMission((MissionSlot)i))
					{
						SpawnDynamicMission((MissionSlot)i);
                        this.AllowDynamicMissionSpawingAttempt((MissionSlot)i, false);
                    }
				}
			}
		}
    }

    /// <summary>
    /// The wanted level system hears about pauses only during combat.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (MonoSingleton<App>.Instance.IsInState("InGame") && m_wantedLevelSystem != null)
        {
            m_wantedLevelSystem.OnApplicationPause(pause);
        }
    }


    #endregion

    /// <summary>
    /// Debug. With an empty location ID, the slot is emptied with an expiry event and refilled
    /// normally, with events. With a location ID, a mission is generated there and overwrites the
    /// slot, and only the spawn event fires.
    /// </summary>
    public void Debug_SpawnDynamicMission(MissionSlot slot, string MapLocationID)
    {
        if (MapLocationID == String.Empty)
        {
            this.RemoveDynamicMission(m_currentDynamicMissions[ (int) slot ]);
            m_currentDynamicMissions[(int)slot] = null;
            this.SpawnDynamicMission(slot);
        }
        else
        {
            Mission newM = SpawnDynamicMission(slot, MapLocationID);
            if (newM != null)
            {
                this.FireOnMissionSpawned(newM, slot);
            }
        }
    }

    /// <summary>
    /// Debug: always fills slot One, expiring any mission there first, with the given mission ID at
    /// a random allowed location.
    /// </summary>
    public void Debug_SpawnDynamicMission(int id, RewardType rewardType)
    {
        MissionData mission = MonoSingleton<App>.Instance.GameDB.GetDynamicMission(id);
        MissionSlot selectedSlot = MissionSlot.One;
        if(m_currentDynamicMissions[(int)selectedSlot] != null)
        {
            Mission expired = m_currentDynamicMissions[(int)selectedSlot];
            FireOnMissionTimeExpired(expired, selectedSlot);
            m_currentDynamicMissions[(int)selectedSlot] = null;
        }
        string selectedLocationID = "1"; 

        int excludeCount = mission.ExcludedLocationIDs.Count;
        int locationCount = mission.LocationIDs.Count;

        List<string> availableLocations;

        // Locations follow the mission's rules: every location from 1 to the count minus the
        // excluded ones, else its explicit list, else every location.
        if (excludeCount > 0)
        {
            availableLocations = new List<string>();
            int locCount = MonoSingleton<App>.Instance.GameDB.GetMapLocationCount();
            for (int i = 0; i < locCount; ++i)
            {
                if (!mission.ExcludedLocationIDs.Contains((i + 1).ToString()))
                    availableLocations.Add((i + 1).ToString());
            }
        }
        else if (locationCount > 0)
        {
            availableLocations = mission.LocationIDs;
        }
        else
        {
            availableLocations = new List<string>();
            int locCount = MonoSingleton<App>.Instance.GameDB.GetMapLocationCount();
            for (int i = 0; i < locCount; ++i)
            {
                availableLocations.Add((i + 1).ToString());
            }
        }

        selectedLocationID = availableLocations[UnityEngine.Random.Range(0, availableLocations.Count)];

        List<RewardType> allowedRewards = new List<RewardType>(mission.AllowedRewards);
        
        // A reward type the mission does not allow is replaced by a random allowed one.
        if (!allowedRewards.Contains(rewardType))
        {
            rewardType = allowedRewards[UnityEngine.Random.Range(0, allowedRewards.Count)];
        }

        // The difficulty is the slot's index, not the wanted-level difficulty.
        MissionReward reward = new MissionReward(this.CurrentSectionId, rewardType, (DifficultyLevel)selectedSlot, false, 0);

        if(rewardType == RewardType.Refugee)
        {
            reward.rewardID = "None";
        }
        Mission newMission = new Mission(false, selectedLocationID, MonoSingleton<App>.Instance.GameTimer.GetTime(), id, reward, this.GetNextTimeToComplete(selectedSlot) * 60f, true);
        m_currentDynamicMissions[(int)selectedSlot] = newMission;
        ResetAndStartMissionTimer(selectedSlot);
        FireOnMissionSpawned(newMission, selectedSlot);
    }

    /// <summary>
    /// A given level selects the slot with the same index. Undefined tries indices 2 down to 0 and
    /// takes the first that yields a reward. The spawn proceeds when forced or when that slot is
    /// empty.
    /// </summary>
    public void SpawnDynamicMissionFromReward(RewardType type, DifficultyLevel level = DifficultyLevel.Undefined, bool force = true, bool infiniteTime = false)
    {
        List<Character> heroes = MonoSingleton<App>.Instance.CharacterManager.ListHeroesInTree();
        List<Character> villagers = MonoSingleton<App>.Instance.CharacterManager.ListTrainedVillagers();


        List<MissionData> availableMissions = null;
        string mapLocationID = String.Empty;
        MissionReward reward = null;
        // Difficulty, forced-reward index and slot share one index. If an Undefined search finds
        // nothing, it ends at -1 with a null reward, and the condition below stops before
        // indexing.
        int selectedDifficultyRewardIndex = (int)level;
        MissionSlot selectedSlot = (MissionSlot)level;

        if (level != DifficultyLevel.Undefined)
        {
            reward = CreateDynamicMissionFromReward(type, heroes.Count, villagers.Count, level, out mapLocationID, out availableMissions);
        }
        else
        {
            selectedDifficultyRewardIndex = 2;
            while (selectedDifficultyRewardIndex > -1)
            {
                level = (DifficultyLevel)selectedDifficultyRewardIndex;
                selectedSlot = (MissionSlot)level;
                reward = CreateDynamicMissionFromReward(type, heroes.Count, villagers.Count, level, out mapLocationID, out availableMissions);
                if (reward != null)
                {
                    break;
                }
                selectedDifficultyRewardIndex--;
            }
        }

        if (reward != null && (force || m_currentDynamicMissions[selectedDifficultyRewardIndex] == null))
        {
            if (force || m_currentDynamicMissions[selectedDifficultyRewardIndex] == null)
            {
                // A mission already in the slot is expired with an event before it is replaced.
                if (m_currentDynamicMissions[selectedDifficultyRewardIndex] != null)
                {
                    Mission expired = m_currentDynamicMissions[selectedDifficultyRewardIndex];

                    FireOnMissionTimeExpired(expired, selectedSlot);

                    m_currentDynamicMissions[selectedDifficultyRewardIndex] = null;
                }

                // Uses the first mission found by CreateDynamicMissionFromReward, with no
                // frequency weighting and no frequency update.
                Mission newMission = new Mission(
                    false,
                    mapLocationID,
                    MonoSingleton<App>.Instance.GameTimer.GetTime(),
                    availableMissions[0].MissionID,
                    reward,
                    this.GetNextTimeToComplete(selectedSlot, true) * 60f,
                    infiniteTime);

                m_currentDynamicMissions[(int)selectedSlot] = newMission;
                // Bypassing the wanted level takes the times from the slot index's own difficulty.
                this.ResetAndStartMissionTimer(selectedSlot, true);

                SendMissionSpawnedAnalyticsEvent(newMission);
                FireOnMissionSpawned(newMission, selectedSlot);
            }
        }
    }

    /// <summary>
    /// Reports minutes left through GetTimeLeftForCurrentMission, which yields zero for a mission
    /// not yet active or not in a slot.
    /// </summary>
    private void SendMissionSpawnedAnalyticsEvent(Mission m)
    {
        LittleRaidersAnalytics.Instance.LR_DynamicMissionSpawned(
                        (int)GetTimeLeftForCurrentMission(GetMissionSlot(m)).TotalMinutes,
                        m.DifficultyLevel.ToString(),
                        m.Reward.type.ToString(),
                        m.Reward.rewardID.ToString(),
                        MonoSingleton<App>.Instance.LRPlayer.Currencies.Food,
                        MonoSingleton<App>.Instance.LRPlayer.Currencies.Silver,
                        MonoSingleton<App>.Instance.LRPlayer.Currencies.Amber,
                        MonoSingleton<App>.Instance.LRPlayer.Currencies.Wood,
                        MonoSingleton<App>.Instance.LRPlayer.Currencies.Stone);
    }

    /// <summary>
    /// Removes the first slot holding an inactive acorn-reward mission, firing its expiry; false
    /// when none does.
    /// </summary>
    public bool RemoveUnactiveDynamicMission(RewardType reward)
    {
        foreach (Mission m in m_currentDynamicMissions)
        {
            if (m != null && m.Reward.type == RewardType.Acorn && m.IsActive == false)
                return this.RemoveDynamicMission(m);
        }

        return false;
    }

    /// <summary>
    /// Fires the expiry event before emptying the slot; true only when the slot held this exact
    /// mission.
    /// </summary>
    public bool RemoveDynamicMission(Mission dm)
    {
        if(dm != null)
        {
            int theRealSlot = (int)this.GetMissionSlot(dm);
            if (dm == m_currentDynamicMissions[theRealSlot])
            {
                FireOnMissionTimeExpired(dm, (MissionSlot)theRealSlot);
                m_currentDynamicMissions[theRealSlot] = null;
                return true;
            }
        }
        
        return false;
    }
    
	/// <summary>
	/// Allows to add a predefined mission in one of the three mission slots.
	/// </summary>
    /// <param name="dm">The mission to be added to one of the slots.</param>
	/// <param name="slot">The slot that receives the mission.</param>
    public void SetDynamicMission(Mission dm, MissionSlot slot)
    {
        if(dm == null)
        {
            return;
        }
        m_currentDynamicMissions[(int)slot] = null;
        m_currentDynamicMissions[(int)slot] = dm;
        ResetAndStartMissionTimer(slot, true);
        SendMissionSpawnedAnalyticsEvent(dm);
        FireOnMissionSpawned(dm, slot);
    }

    /// <summary>
    /// A forced reward takes precedence. It spawns with force even into an occupied slot, and that
    /// branch returns false. Otherwise only an empty slot is filled, and true means a mission was
    /// spawned and announced.
    /// </summary>
    public bool SpawnDynamicMission(MissionSlot slot)
    {
        if (m_forcedDynamicMissionsRewards[(int)slot] != RewardType.None)
        {
            this.SpawnDynamicMissionFromReward(m_forcedDynamicMissionsRewards[(int)slot], (DifficultyLevel)slot, true, true);
        }
        else if (m_currentDynamicMissions[(int)slot] == null)
        {
            Mission newDynamic = SpawnDynamicMission(slot, String.Empty);
            if (newDynamic != null)
            {
                SendMissionSpawnedAnalyticsEvent(newDynamic);
                FireOnMissionSpawned(newDynamic, slot);
                return true;
            }
        }


        return false;
    }

    /// <summary>
    /// Replaces missions the quest has outgrown. Example: quest location 12 and
    /// maxProgressLocationID 10 mean the slot is expired and respawned.
    /// </summary>
    public void CheckDynamicMissionValidity()
    {
        for (int i = 0; i < m_currentDynamicMissions.Length; ++i)
        {
            if (m_currentDynamicMissions[i] != null)
            {
                int questID = int.Parse(this.m_currentQuestMission.MapLocationID);
                if (questID > m_currentDynamicMissions[i].MissionData.maxProgressLocationID)
                {
                    this.RemoveDynamicMission(m_currentDynamicMissions[i]);
                    m_currentDynamicMissions[i] = null;
                    this.SpawnDynamicMission((MissionSlot)i);
                }
            }
        }
    }

    /// <summary>
    /// The difficulty comes from the wanted level. The slot is written only on success, its timers
    /// restart, and events are left to the callers.
    /// </summary>
    private Mission SpawnDynamicMission(MissionSlot missionSlot, string MapLocationID)
    {
        Mission newDynamic = null;

        DifficultyLevel level = GetDifficultylevelForMissionSlot(missionSlot);

        newDynamic = GenerateDynamicMission(missionSlot, level, GetNextTimeToComplete(missionSlot) * 60f, MapLocationID);

        // InCaseSpawningMissionFails then Return
        if (newDynamic == null)
            return null;


        m_currentDynamicMissions[(int)missionSlot] = newDynamic;
        ResetAndStartMissionTimer(missionSlot);
        return newDynamic;
    }

    /// <summary>
    /// Time to complete by difficulty, read from the quest's own section without the first-node
    /// adjustment used for spawn times. A difficulty outside the three gives 0.
    /// </summary>
    private float GetNextTimeToComplete(MissionSlot slot, bool bypassWantedLevel = false)
    {
        float timeToComplete = 0.0f;
        int currentSection = 
            MonoSingleton<App>.Instance.GameDB.GetSectionFromMapLocation(m_currentQuestMission.MapLocationID);
        MapSectionData mapSectionData = 
            MonoSingleton<App>.Instance.GameDB.GetMapSection(currentSection);
        switch (GetDifficultylevelForMissionSlot(slot, bypassWantedLevel))
        {
            case DifficultyLevel.Easy:
                timeToComplete = mapSectionData.ETimetoComplete;
                break;
            case DifficultyLevel.Medium:
                timeToComplete = mapSectionData.MTimetoComplete;
                break;
            case DifficultyLevel.Hard:
                timeToComplete = mapSectionData.HTimetoComplete;
                break;
        }
        return timeToComplete;
    }
    
    /// <summary>
    /// Reads the time to complete, then uses the overload that also looks up the spawn time.
    /// </summary>
    public void ResetAndStartMissionTimer(MissionSlot slot, bool bypassWantedlevel = false)
    {
        float timeToComplete = GetNextTimeToComplete(slot, bypassWantedlevel);
        ResetAndStartMissionTimer(slot, timeToComplete, bypassWantedlevel);
    }

    /// <summary>
    /// Restarts only the spawn ticker, from the first-node-adjusted section.
    /// </summary>
    public void ResetMissionSpawnTimer(MissionSlot slot)
    {
        float timeToSpawn = 0.0f;
        int currentSection =
            MonoSingleton<App>.Instance.GameDB.GetSectionFromMapLocation(m_currentQuestMission.MapLocationID);
        if(MonoSingleton<App>.Instance.GameDB.IsMapSectionFirstNode(m_currentQuestMission.MapLocationID))

        {
            currentSection -= 1;
        }
        MapSectionData mapSectionData =
            MonoSingleton<App>.Instance.GameDB.GetMapSection(currentSection);
        switch (GetDifficultylevelForMissionSlot(slot))
        {
            case DifficultyLevel.Easy:
                timeToSpawn = mapSectionData.ETimetoSpawn;
                break;
            case DifficultyLevel.Medium:
                timeToSpawn = mapSectionData.MTimetoSpawn;
                break;
            case DifficultyLevel.Hard:
                timeToSpawn = mapSectionData.HTimetoSpawn;
                break;
        }
        SetTickerNextTick(ref mTickersNextTick[(int)slot], timeToSpawn, true);

    }

    /// <summary>
    /// An empty slot returns early, so neither its deadline nor its ticker changes. The spawn time
    /// comes from the adjusted section, by the same difficulty rule as the completion time.
    /// </summary>
    public void ResetAndStartMissionTimer(MissionSlot slot, float timeToComplete, bool bypassWantedLevel = false)
    {
        Mission currentMission = m_currentDynamicMissions[(int)slot];
        if(currentMission == null)
        {
            return;
        }
        float timeToSpawn = 0.0f;
        int currentSection = MonoSingleton<App>.Instance.GameDB.GetSectionFromMapLocation(m_currentQuestMission.MapLocationID);
        if (MonoSingleton<App>.Instance.GameDB.IsMapSectionFirstNode(m_currentQuestMission.MapLocationID))
        {
            currentSection -= 1;
        }
        MapSectionData mapSectionData = MonoSingleton<App>.Instance.GameDB.GetMapSection(currentSection);
        switch (GetDifficultylevelForMissionSlot(slot, bypassWantedLevel))
        {
            case DifficultyLevel.Easy:
                timeToSpawn = mapSectionData.ETimetoSpawn;
                break;
            case DifficultyLevel.Medium:
                timeToSpawn = mapSectionData.MTimetoSpawn;
                break;
            case DifficultyLevel.Hard:
                timeToSpawn = mapSectionData.HTimetoSpawn;
                break;
        }
        
        ResetAndStartMissionTimer(slot,timeToComplete, timeToSpawn);
    }

    /// <summary>
    /// The deadline is set first, so after a load only this first call sees the recalculation flag,
    /// and the ticker is set from the current time.
    /// </summary>
    public void ResetAndStartMissionTimer(MissionSlot slot, float timeToComplete, float timeToSpawn)
    {
        SetTickerNextTick(ref mTimesToComplete[(int)slot], timeToComplete, false);
        SetTickerNextTick(ref mTickersNextTick[(int)slot], timeToSpawn, true);
    }

    /// <summary>
    /// Normally sets now plus the given minutes. After a load, with a non-minimum saved value, it
    /// works back to lastTick = saved minus minutes. Without skipping it keeps the saved time: a
    /// 12:30 deadline with 20 minutes gives lastTick 12:10 and back to 12:30. With skipping it
    /// moves one full interval later. The flag is then cleared.
    /// </summary>
    private void SetTickerNextTick(ref DateTime currentNextTick, float timeToSpawn, bool skipExpiredTicks)
    {
        // Only try to regress if the NextTick has a reasonable value
        mRecalculateTickersAfterLoad = (currentNextTick != DateTime.MinValue && mRecalculateTickersAfterLoad);
        if (mRecalculateTickersAfterLoad)
        {
            DateTime lastTick = currentNextTick.AddMinutes(-timeToSpawn);
            TimeSpan elapsed = MonoSingleton<App>.Instance.GameTimer.GetTime() - lastTick;

            if(skipExpiredTicks)
            {
                MonoSingleton<App>.Instance.GameTimer.GetTime().AddMinutes(-elapsed.TotalMinutes % timeToSpawn);
                currentNextTick = currentNextTick.AddMinutes(timeToSpawn);
            }
            else
            {
                currentNextTick = lastTick.AddMinutes(timeToSpawn);
            }

            mRecalculateTickersAfterLoad = false;
        }
        else
        {
            currentNextTick = MonoSingleton<App>.Instance.GameTimer.GetTime().AddMinutes(timeToSpawn);
        }
    }

}
