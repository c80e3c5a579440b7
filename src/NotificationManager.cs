/*
 * Schedules and cancels one local notification per NotificationType, using the type's integer
 * value as the platform id. Awake creates the Android platform, subscribes to game events, clears
 * pending notifications and enables every type except CollectRent and WantedPoints; OnDestroy
 * removes the same subscriptions. Events that start work call PushNotification, which asks
 * NotificationData for a localised body and a due time worked out from current game state. Events
 * that end work call ClearNotificationIfInvalid, which cancels only when no work of that kind is
 * left. Option toggles and the sound setting update the per-type flags and reschedule, and the
 * flags and sound are saved and loaded through OBROFENSaveData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Each value is used as a notification id, as an index into m_notificationActive and in the save
/// key notificationSetting plus index, so reordering values changes which saved flag belongs to
/// which type. NumTypes must stay last because it sizes the flag array.
/// </summary>
public enum NotificationType
{
    //Survival
    RaidersHealed = 0,
    TrainingComplete,
    CollectRent,

    //Crafting
    FoodCrafted,
    WoodCrafted,
    StoneCrafted,
    EquipmentCrafted,

    //Construction
    ConstructionComplete,

    //Research
    ResearchComplete,

    DailyReward,
    SevenDays,
    WantedPoints,

    NumTypes
}

public partial class NotificationManager : MonoBehaviour, ISavable
{
    /// <summary>
    /// Assigned in Awake. Every member except IsNotificationPlaform dereferences it, so they depend
    /// on Awake having run first.
    /// </summary>
    private INotificationPlatform m_notificationPlatform;

    /// <summary>
    /// One enable flag per NotificationType, indexed by the type's integer value and sized by
    /// NumTypes.
    /// </summary>
    private bool[] m_notificationActive = new bool[(int)NotificationType.NumTypes];

    /// <summary>
    /// Stays -1 until Awake reads the platform's value, and is read again on each resume.
    /// </summary>
    private int m_lastNotificationTime = -1;

    public int LatestNotificationTime
    {
        get
        {
            return m_lastNotificationTime;
        }
    }

    public bool SoundEnabled
    {
        get
        {
            return m_notificationPlatform.EnableNotificationSound;
        }
    }

    /// <summary>
    /// Checks only the upper bound, so NumTypes or anything larger returns false. This returns the
    /// raw setting, whereas IsActive also applies the tutorial and SevenDays rules.
    /// </summary>
    public bool IsNotificationActive(NotificationType type)
    {
        if ((int)type >= m_notificationActive.Length)
        {
            return false;
        }

        return m_notificationActive[(int)type];
    }

    public bool IsNotificationPlaform()
    {
        return !(m_notificationPlatform == null);
    }

    private void Awake()
    {
        // The Android implementation is chosen here whatever platform the game is running on.
        m_notificationPlatform = new AndroidLocalNotification();

        // Read before ClearRecievedNotifications below. OnApplicationPause uses the same order on
        // resume.
        m_lastNotificationTime = m_notificationPlatform.GetLatestReceivedNotificationTime();
        m_notificationPlatform.EnableNotificationSound = true;
        m_notificationPlatform.ClearRecievedNotifications();

        // Entering a coma is routed to the resting handler, so it also schedules RaidersHealed.
        CharacterStateComa.OnCharacterEnterComaState += OnCharacterEnterRestingState;
        CharacterStateResting.OnCharacterEnterRestingState += OnCharacterEnterRestingState;
        CharacterStateResting.OnCharacterExitRestingState += OnCharacterExitRestingState;

        CraftBuilding.NotifyStartedItem += OnCraftStarted;
        CraftBuilding.NotifyCompletedItem += OnCraftCompleted;
        House.OnHouseRentCollected += OnHouseRentCollected;
        Building.OnBuildingConstructionWorksStarted += OnBuildingStarted;
		Building.OnBuildingConstructionWorksFinished += OnBuildingFinished;
        OptionsNotificationsPage.OnToggleNotification += OnToggleNotification;
        OptionsNotificationsPage.OnToggleNotificationSound += OnToggleSound;
        OptionsNotificationsPage.OnToggleNotificationResourceCraft += OnToggleResourceCraftNotification;
        DailyRewardsManager.OnDailyRewardScheduled += OnDailyRewardScheduled;
        WantedLevelSystem.IncreaseStreakPoints += IncreaseStreakPoints;
        WantedLevelSystem.ResetStreakPoints += ResetStreakPoints;
        TreeState.OnTreeEntered += OnTreeEntered;

        // Clears everything pending on the platform. Flags are reapplied with force when
        // OnTreeEntered fires.
        ClearAllNotifications();

        // Default flags are set after the subscriptions. If ReadSaveData runs, it overwrites all
        // of them.
        for (int i = 0; i < m_notificationActive.Length; ++i)
        {
            // True for every type except CollectRent and WantedPoints.
            bool setting = (i != (int)NotificationType.CollectRent && i != (int)NotificationType.WantedPoints);
             m_notificationActive[i] = setting;
        }
    }

    private void OnDestroy()
    {
        CharacterStateComa.OnCharacterEnterComaState -= OnCharacterEnterRestingState;
        CharacterStateResting.OnCharacterEnterRestingState -= OnCharacterEnterRestingState;
        CharacterStateResting.OnCharacterExitRestingState -= OnCharacterExitRestingState;

        CraftBuilding.NotifyStartedItem -= OnCraftStarted;
        CraftBuilding.NotifyCompletedItem -= OnCraftCompleted;
        House.OnHouseRentCollected -= OnHouseRentCollected;
        Building.OnBuildingConstructionWorksStarted -= OnBuildingStarted;
		Building.OnBuildingConstructionWorksFinished -= OnBuildingFinished;
        OptionsNotificationsPage.OnToggleNotification -= OnToggleNotification;
        OptionsNotificationsPage.OnToggleNotificationSound -= OnToggleSound;
        OptionsNotificationsPage.OnToggleNotificationResourceCraft -= OnToggleResourceCraftNotification;
        DailyRewardsManager.OnDailyRewardScheduled -= OnDailyRewardScheduled;
        WantedLevelSystem.IncreaseStreakPoints -= IncreaseStreakPoints;
        WantedLevelSystem.ResetStreakPoints -= ResetStreakPoints;
        TreeState.OnTreeEntered -= OnTreeEntered;
    }

    /// <summary>
    /// Reapplies every stored flag with force. Enabled types are pushed again from current state
    /// and disabled ones are cleared, with no analytics events logged.
    /// </summary>
    public void OnTreeEntered()
    {
        for(int i = 0; i < m_notificationActive.Length; ++i)
        {
            OnToggleNotification((NotificationType)i, m_notificationActive[i], true);
        }
    }

    /// <summary>
    /// Sends only when the type is active and NotificationData finds pending work. The id is always
    /// the type's value, so pushing the same type again reuses that id.
    /// </summary>
    public void PushNotification(NotificationType type)
    {
        string body = string.Empty;
        DateTime dt = System.DateTime.Now;
        if(IsActive(type) == true && NotificationData(type, out body, out dt) == true)
	    {
		    m_notificationPlatform.PushNotification((int)type, body, dt);
	    }
    }

    private void ClearNotification(NotificationType type)
    {
        m_notificationPlatform.ClearNotification((int)type);
    }

    /// <summary>
    /// Does nothing for inactive types. Otherwise it recomputes the data and cancels only when no
    /// work remains, so finishing one of several crafts keeps the notification for the others. A
    /// notification that is still valid keeps its earlier due time, because nothing is pushed here.
    /// </summary>
    private void ClearNotificationIfInvalid(NotificationType type)
    {
        if (IsActive(type) == false)
        {
            return;
        }

        string body = string.Empty;
        DateTime dt = System.DateTime.Now;
        if (NotificationData(type, out body, out dt) == false)
        {
            ClearNotification(type);
        }
    }

    private void ClearAllNotifications()
    {
        m_notificationPlatform.ClearAllNotifications();
    }

    private bool IsActive(NotificationType type)
    {
        // SevenDays passes regardless of its flag or the tutorial. Every other type needs its flag
        // set and no current tutorial step. The array is indexed directly, so NumTypes throws
        // IndexOutOfRangeException.
        return ((type == NotificationType.SevenDays) || (m_notificationActive[(int)type] && MonoSingleton<App>.Instance.TutorialManager.CurrentStep == null));
    }

    /// <summary>
    /// Unity passes false on resume. The latest received time is refreshed first, and received
    /// notifications are cleared afterwards.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        OnAppplicationPause(pause);
        if (pause == false)
        {
            m_notificationPlatform.ClearRecievedNotifications();
        }
    }

    private void OnCharacterEnterRestingState(Character c)
    {
        // Pushed for any character, because RaidersHealedData covers every tree inhabitant.
        PushNotification(NotificationType.RaidersHealed);
    }

    private void OnCharacterExitRestingState(Character c)
    {
        ClearNotificationIfInvalid(NotificationType.RaidersHealed);
    }

    private void OnHouseRentCollected(House house, int amount)
    {
        // Each collection reschedules CollectRent from the current rent times of all houses.
        PushNotification(NotificationType.CollectRent);
    }

    private void OnBuildingStarted(Building b)
    {
        // The building passed in is ignored, because ConstructionCompleteData looks at every
        // building with work in progress.
        PushNotification(NotificationType.ConstructionComplete);
    }

    private void OnBuildingFinished(Building b)
    {
        ClearNotificationIfInvalid(NotificationType.ConstructionComplete);
    }

    /// <summary>
    /// Maps the item's category to its notification type. Categories not listed return without
    /// scheduling anything.
    /// </summary>
    private void OnCraftStarted(CraftBuilding b, GameItem item)
    {
        NotificationType type = NotificationType.NumTypes;
        if (item.category == EItemCategory.Training)
        {
            type = NotificationType.TrainingComplete;
        }
        else if (item.category == EItemCategory.Equipment)
        {
            type = NotificationType.EquipmentCrafted;
        }
        else if (item.category == EItemCategory.Food)
        {
            type = NotificationType.FoodCrafted;
        }
        else if (item.category == EItemCategory.Wood)
        {
            type = NotificationType.WoodCrafted;
        }
        else if (item.category == EItemCategory.Stone)
        {
            type = NotificationType.StoneCrafted;
        }
        else if (item.category == EItemCategory.Research)
        {
            type = NotificationType.ResearchComplete;
        }
        else
            return;

        PushNotification(type);
    }

    /// <summary>
    /// Stone is not matched here.
    /// </summary>
    private void OnCraftCompleted(CraftBuilding b, GameItem item)
    {
        // Same mapping as OnCraftStarted except Stone, which reaches the return below, so
        // StoneCrafted is not rechecked when a craft completes.
        NotificationType type = NotificationType.NumTypes;
        if (item.category == EItemCategory.Training)
        {
            type = NotificationType.TrainingComplete;
        }
        else if (item.category == EItemCategory.Equipment)
        {
            type = NotificationType.EquipmentCrafted;
        }
        else if (item.category == EItemCategory.Food)
        {
            type = NotificationType.FoodCrafted;
        }
        else if (item.category == EItemCategory.Wood)
        {
            type = NotificationType.WoodCrafted;            
        }
        else if (item.category == EItemCategory.Research)
        {
            type = NotificationType.ResearchComplete;
        }
        else
            return;

        ClearNotificationIfInvalid(type);
    }

    public double getTime()
    {
        // Forwards straight to the platform, as do the other device queries below.
        return m_notificationPlatform.getTime();
    }

    public bool isConnected()
    {
        return m_notificationPlatform.isConnected();
    }

    public string getCountry()
    {
        return m_notificationPlatform.getCountry();
    }

    public int getNotificationLaunchCount()
    {
        return m_notificationPlatform.getNotificationLaunchCount();
    }

    public bool isDeviceWifiUsed()
    {
        return m_notificationPlatform.isDeviceWifiUsed();
    }

    public bool isDeviceDataUsed()
    {
        return m_notificationPlatform.isDeviceDataUsed();
    }

    private void OnDailyRewardScheduled()
    {
        PushNotification(NotificationType.DailyReward);
    }

    private void IncreaseStreakPoints()
    {
        // Every streak increase reschedules WantedPoints from the minutes WantedLevelSystem
        // currently reports.
        PushNotification(NotificationType.WantedPoints);
    }

    private void ResetStreakPoints()
    {
        ClearNotificationIfInvalid(NotificationType.WantedPoints);
    }

    /// <summary>
    /// Entry point for the options page. It never forces, so analytics is logged whenever the value
    /// changes.
    /// </summary>
    private void OnToggleNotification(NotificationType type, bool enable)
    {
        OnToggleNotification(type, enable, false);
    }

    /// <summary>
    /// Without force, it acts only when the flag changes; with force, it reapplies the current
    /// value. Enabling pushes, which is still subject to IsActive and the data checks, and
    /// disabling clears. Example: switching WoodCrafted from true to false stores false, clears id
    /// 4 and logs analytics.
    /// </summary>
    private void OnToggleNotification(NotificationType type, bool enable, bool force)
    {
        if (m_notificationActive[(int)type] != enable || force == true)
        {
            //Only update if the setting is different or forced activation
            m_notificationActive[(int)type] = enable;
            
            if (enable == true)
            {
                PushNotification(type);
            }
            else
            {
                ClearNotification(type);
            }

            if(force == false)
            {
                //Don't track initial setup
                LittleRaidersAnalytics.Instance.LR_NotificationsToggled(type.ToString(), enable);;
            }
            
        }
    }

    private void OnToggleResourceCraftNotification(bool enable)
    {
        // One option covers these three types. Each is toggled on its own and logs its own
        // analytics event if it changes, and EquipmentCrafted is not part of the group.
        OnToggleNotification(NotificationType.StoneCrafted, enable);
        OnToggleNotification(NotificationType.FoodCrafted, enable);
        OnToggleNotification(NotificationType.WoodCrafted, enable);
    }
    
    private void OnToggleSound(bool enable)
    {
        // When the value is unchanged nothing happens. Otherwise every enabled type is pushed
        // again and every disabled type is cleared.
        if (m_notificationPlatform.EnableNotificationSound != enable)
        {
            //Only update if the setting has changed
            m_notificationPlatform.EnableNotificationSound = enable;

            //Refresh notifications
            for (int i = 0; i < m_notificationActive.Length; ++i)
            {
                //Make sure no delegate fires
                OnToggleNotification((NotificationType)i, m_notificationActive[i], force: true);
            }
        }
    }

    private void OnAppplicationPause(bool pause)
    {
        //When application is resumed, Update the latest notification to display correctly
        if (pause == false)
        {
            m_lastNotificationTime = m_notificationPlatform.GetLatestReceivedNotificationTime();
        }
    }

    /// <summary>
    /// Dispatches to the builder for the type. Each builder returns true only when it finds a
    /// positive due time.
    /// </summary>
    private bool NotificationData(NotificationType type, out string body, out DateTime date)
    {
        // Out parameters must be set on every path, and the default branch returns without calling
        // a builder.
        body = string.Empty;
        date = DateTime.Now;

        switch(type)
        {
            case NotificationType.RaidersHealed:
                return RaidersHealedData(out body, out date);

            case NotificationType.TrainingComplete:
                return TrainingCompleteData(out body, out date);

            case NotificationType.CollectRent:
                return CollectRentData(out body, out date);

            case NotificationType.EquipmentCrafted:
                return EquipCraftItemData(out body, out date);

            case NotificationType.WoodCrafted:
                return WoodCraftItemData(out body, out date);

            case NotificationType.FoodCrafted:
                return FoodCraftItemData(out body, out date);

            case NotificationType.StoneCrafted:
                return StoneCraftItemData(out body, out date);

            case NotificationType.ConstructionComplete:
                return ConstructionCompleteData(out body, out date);

            case NotificationType.ResearchComplete:
                return ResearchCompleteData(out body, out date);

            case NotificationType.DailyReward:
                return DailyRewardData(out body, out date);

            case NotificationType.SevenDays:
                return SevenDaysData(out body, out date);

            case NotificationType.WantedPoints:
                return WantedData(out body, out date);

            default:
                return false;
        }
    }

    /// <summary>
    /// Takes the longest remaining recovery among tree inhabitants, so the notification is due when
    /// the last one recovers. Example: recoveries of 5 and 12 minutes give a date 12 minutes ahead.
    /// If there are no inhabitants or none are recovering, the time stays 0 and the method returns
    /// false.
    /// </summary>
    private bool RaidersHealedData(out string body, out DateTime date)
    {
        float remainingTime = 0.0f;

        //There are a few different kind of recovery, just put an orbital notification up for all instances
        List<Character> characters = App.Instance.CharacterManager.GetAllTreeInhabitants(true);
        foreach (Character c in characters)
        {
            float characterTime = c.GetTotalRecoveryTimeRemaining();
            if (remainingTime < characterTime)
            {
                remainingTime = characterTime;
            }
        }

        body = StringLocalisation.Localise("STRING_NOTIFICATION_RAIDERS_HEALED");
        date = DateTime.Now.AddMinutes(remainingTime);

        return (remainingTime > float.Epsilon);
    }

    /// <summary>
    /// Unlike the longest-time builders, this takes the soonest positive time among training
    /// buildings and names that building's trainee. Example: 8, 0 and 3 minutes give 3 minutes; 0
    /// is skipped, and 3 replaces 8 because it is shorter.
    /// </summary>
    private bool TrainingCompleteData(out string body, out DateTime date)
    {
        float remainingTime = 0.0f;
        List<Building> trainingBuildings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eTraining);

        Character c = null;

        foreach(Building building in trainingBuildings)
        {
            TrainingBuilding tb = building as TrainingBuilding;
            float t = tb.GetCurrentlyCraftingItemRemainingProductionTime();
            if(t > 0.0f && (remainingTime < float.Epsilon || remainingTime > t))
            {
                remainingTime = t;
                c = tb.Trainee;
            }
        }

        body = StringLocalisation.Localise("STRING_NOTIFICATION_FINISHED_TRAINING");
        // If no trainee was found, the localised string is used without formatting.
        if (c != null)
        {
            body = string.Format(body, c.DisplayName);
        }
        date = DateTime.Now.AddMinutes(remainingTime);

        return (remainingTime > float.Epsilon);
    }

    /// <summary>
    /// Takes the longest TimeToFullRent across dwellings, hero houses and player houses, so the
    /// notification is due when every house is full. Other building types are skipped.
    /// </summary>
    private bool CollectRentData(out string body, out DateTime date)
    {
        float remainingTime = 0.0f;
        List<Building> buildings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetAllBuildings();

        for (int i = 0; i < buildings.Count; ++i)
        {
            if (buildings[i].Desc.Type == Building.eBuildingType.eDwelling ||
                buildings[i].Desc.Type == Building.eBuildingType.eHeroHouse ||
                buildings[i].Desc.Type == Building.eBuildingType.ePlayerHouse)
            {
                House house = buildings[i] as House;
                float i_time = house.TimeToFullRent();
                if (remainingTime < i_time)
                {
                    remainingTime = i_time;
                }
            }
        }

        body = StringLocalisation.Localise("STRING_NOTIFICATION_SILVER");
        date = DateTime.Now.AddMinutes(remainingTime);

        return (remainingTime > float.Epsilon);
    }

    private bool EquipCraftItemData(out string body, out DateTime date)
    {
        // Equipment is read from the WeaponProduction category.
        float time = CraftRemainingTime(BuildingCategory.WeaponProduction);

        body = StringLocalisation.Localise("STRING_NOTIFICATION_EQUIPMENT");
        date = DateTime.Now.AddMinutes(time);

        return (time > float.Epsilon);
    }

    private bool WoodCraftItemData(out string body, out DateTime date)
    {
        float time = CraftRemainingTime(BuildingCategory.WoodProduction);

        body = StringLocalisation.Localise("STRING_NOTIFICATION_WOOD");
        date = DateTime.Now.AddMinutes(time);

        return (time > float.Epsilon);
    }

    private bool FoodCraftItemData(out string body, out DateTime date)
    {
        float time = CraftRemainingTime(BuildingCategory.FoodProduction);

        body = StringLocalisation.Localise("STRING_NOTIFICATION_FOOD");
        date = DateTime.Now.AddMinutes(time);

        return (time > float.Epsilon);
    }

    private bool StoneCraftItemData(out string body, out DateTime date)
    {
        float time = CraftRemainingTime(BuildingCategory.StoneProduction);

        body = StringLocalisation.Localise("STRING_NOTIFICATION_STONE");
        date = DateTime.Now.AddMinutes(time);

        return (time > float.Epsilon);
    }

    /// <summary>
    /// Takes the soonest positive work time among buildings under construction or being upgraded
    /// and names that building. Example: 30 and 10 minutes give 10 minutes and the second
    /// building's name.
    /// </summary>
    private bool ConstructionCompleteData(out string body, out DateTime date)
    {
        float remainingTime = 0.0f;
        Building building = null;
        List<Building> buildings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetAllBuildingsUpgradingOrUnderConstruction();

        foreach(Building b in buildings)
        {
            float t = b.GetBuildingWorkRemainingTime();
            if(t > 0.0f)
            {
                if(remainingTime < float.Epsilon || remainingTime > t)
                {
                    remainingTime = t;
                    building = b;
                }
            }
        }
		
        body = StringLocalisation.Localise("STRING_NOTIFICATION_DYNAMIC_EXPIRING");
        if (building != null)
        {
            // The building's name lookup is localised before it goes into the format string.
            body = string.Format(body, StringLocalisation.Localise(building.Desc.NameStringLookup));
        }
        date = DateTime.Now.AddMinutes(remainingTime);

        return (remainingTime > float.Epsilon);
    }

    private bool ResearchCompleteData(out string body, out DateTime date)
    {
        float time = CraftRemainingTime(BuildingCategory.Research);

        body = StringLocalisation.Localise("STRING_NOTIFICATION_RESEARCH");
        date = DateTime.Now.AddMinutes(time);

        return (time > float.Epsilon);
    }

    /// <summary>
    /// Always valid and due seven days from now.
    /// </summary>
    private bool SevenDaysData(out string body, out DateTime date)
    {
        body = StringLocalisation.Localise("STRING_NOTIFICATION_SEVEN_DAY");
        date = DateTime.Now.Add(new TimeSpan(7, 0, 0, 0));
        return true;
    }

    /// <summary>
    /// Minutes come from RemainingMinsToWantedPoints(0). Zero or fewer means there is nothing to
    /// schedule.
    /// </summary>
    private bool WantedData(out string body, out DateTime date)
    {
        body = StringLocalisation.Localise("STRING_NOTIFICATION_WANTED");
        float fMinutes = App.Instance.MissionManager.WantedLevelSystem.RemainingMinsToWantedPoints(0);
        date = DateTime.Now.Add(TimeSpan.FromMinutes(fMinutes));
        return (fMinutes > 0.0f);
    }

    /// <summary>
    /// Returns the longest GetRemainingProductionTime in the category, starting from 0, so an empty
    /// category or idle buildings give 0 and the caller returns false. Example: 2.5 and 6 minutes
    /// give 6.
    /// </summary>
    private float CraftRemainingTime(BuildingCategory cat)
    {
        float remainingTime = 0.0f;
        List<Building> craftBuildings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromCategory(cat);

        foreach (Building craftBuilding in craftBuildings)
        {
            float t = (craftBuilding as CraftBuilding).GetRemainingProductionTime();
            if (remainingTime < t)
            {
                remainingTime = t;
            }
        }

        return remainingTime;
    }

    //Serialization
    public string Key
    {
        get
        {
            // Fixed key under which this manager's save data is stored.
            return "NotificationManager";
        }
    }

    //Save Data
    public void WriteSaveData(string key, int index)
    {
        // Push scopes the keys below under key and index, and the Pop at the end must pair with
        // it.
        OBROFENSaveData.Dico.Push(key, index);

        for (int i = 0; i < m_notificationActive.Length; ++i)
        {
            // Writes one flag per index as notificationSetting0, notificationSetting1 and so on.
            OBROFENSaveData.Dico.SetValue("notificationSetting" + i, m_notificationActive[i]);
        }

        OBROFENSaveData.Dico.SetValue("enableSound", m_notificationPlatform.EnableNotificationSound);

        OBROFENSaveData.Dico.Pop();
    }

    // load Data
    public void ReadSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);

        for (int i = 0; i < m_notificationActive.Length; ++i)
        {
            // A missing key loads as false and disables that type, unlike the defaults set in
            // Awake.
            m_notificationActive[i] = OBROFENSaveData.Dico.GetValue<bool>("notificationSetting" + i, false);
        }
        
        // A missing key loads as true. Setting it here does not reschedule anything, unlike
        // OnToggleSound.
        m_notificationPlatform.EnableNotificationSound = OBROFENSaveData.Dico.GetValue<bool>( "enableSound", true );

        OBROFENSaveData.Dico.Pop();
    }

    public string DisplayNotifications()
    {
        return m_notificationPlatform.DebugDump();
    }

    public void TestNotification()
    {
        // Id 56 is above every NotificationType value, so it does not replace a typed
        // notification. It is due 15 seconds from now.
        m_notificationPlatform.PushNotification(56, "Test", DateTime.Now.AddSeconds(15));
    }

    public void TestClearNotification()
    {
        // Clears everything on the platform, including typed notifications and the test one.
        ClearAllNotifications();
    }



}
