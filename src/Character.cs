/*
 * Models one villager or hero as a plain object that owns its level and class data, its avatar,
 * its state machine and a queue of collect bubbles, and applies game rules across them. The
 * constructor or ReadSaveData builds the CharacterCurrentData; CreateAvatar then binds a scene
 * avatar and replays any bubbles queued while none existed. InitiateBehaviour picks a starting
 * state from the builder, captured, injury and health checks and subscribes to construction
 * events, which Finalise removes. Training runs through StartTraining, CompleteTraining and
 * FinaliseTraining in that order, while EnterCombat and EndCombat feed the injury chance and coma
 * timers that WriteSaveData stores alongside XP kept as a fraction of the current level.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// CompareTo orders heroes above non-heroes, then by level and XP; Key, WriteSaveData and
/// ReadSaveData serve ISavable under one push/pop scope per character.
/// </summary>
public class Character : ISavable, IComparable<Character>
{
  /// <summary>
  /// HouseId value meaning no assigned building; HasBeenHoused compares against it, while IsInTree
  /// and StopWorkingOnBuilding use the literal 0, which is the same value.
  /// </summary>
  public const uint kInvalidID = 0;
  public const int kCharacterFoodQuantity = 1;
  public const int kCharacterWeaponQuantity = 1;
  /// <summary>
  /// None has two roles in RefreshCharacterPortrait: as the next type it means nothing is
  /// requested, and as the current type it means nothing has been rendered yet, which forces a
  /// render.
  /// </summary>
  public enum PortraitType
  {
      None,
      Untrained,
      Idle,
      Resting,
      Injured
  }
  
  /// <summary>
  /// True once WorkOnBuilding, MoveIntoHouse or a loaded save has set a nonzero building ID;
  /// CanBeTakenToCombat requires it.
  /// </summary>
  public bool HasBeenHoused { get { return m_HouseID != Character.kInvalidID; } }
  /// <summary>
  /// Count of level-ups not yet acknowledged: AddXP adds every level gained, DoLevelUp resets it to
  /// 0, and CreateAvatar shows the level-up bubble while it is above 0. Saved and loaded under
  /// "LevelUps".
  /// </summary>
  public int LevelUps { get; set; }
  /// <summary>
  /// Raw building ID; WorkOnBuilding writes any building type here, not only houses, and
  /// GetAssignedBuilding resolves it through the building graph.
  /// </summary>
  public uint HouseId
  {
      get { return m_HouseID; }
      set { m_HouseID = value; }
  }
  /// <summary>
  /// Starts at 1, is saved and loaded, and is passed with each analytics level-up event in AddXP.
  /// </summary>
  private int m_questIdAcquired = 1;
  public int QuestIdAcquired
  {
      get { return m_questIdAcquired; }
      set { m_questIdAcquired = value; }
  }
  /// <summary>
  /// Read-only from outside; only EnterCombat increments it, once per combat entered.
  /// </summary>
  public int TimesUsed
  {
      get { return m_timesUsed; }
  }
  /// <summary>
  /// Divisor for missing health in GetTotalRecoveryTimeRemaining; InitiateBehaviour and
  /// ConstructionCollected set it to the house's ComfortAmount, or 1 when there is no house.
  /// Example: 20 missing HP at comfort 4 gives a resting time of 5.
  /// </summary>
  private float m_restingRecoveryRate = 1;
  /// <summary>
  /// StartTraining records it before demoting a trained character; it is saved as an int and
  /// defaults to Untrained on load.
  /// </summary>
  private ECharacterClass m_previousClass = ECharacterClass.Untrained; // class before starting training
  public ECharacterClass PreviousClass { get { return m_previousClass; } }

  #region Training Queue for Visual Orders
  /// <summary>
  /// Raised at the end of HurryCompleteInjuryRecovery, after health is refilled and the coma timers
  /// are zeroed.
  /// </summary>
  public static System.Action<Character> OnCharacterHurryRecover;
  #endregion

  #region Variables
  #region Avatar
  /// <summary>
  /// The marker created by ShowAsNew on the CharacterUI anchor; Select and StartTraining destroy
  /// it.
  /// </summary>
  private GameObject m_newFx;
  /// <summary>
  /// The one collect bubble on screen, or null when none is shown. Its CharacterCollect component
  /// holds the bubble type, and further requests wait in m_queuedCollectPopup until this one is
  /// removed.
  /// </summary>
  private GameObject m_popupOverlay;
  /// <summary>
  /// Captured once in CreateAvatar so SetHighColliderArea always scales from the original size
  /// instead of compounding earlier scaling.
  /// </summary>
  private Vector3 m_initialColliderSize;

  public GameObject PopupOverlay { get { return m_popupOverlay; } }
  
  /// <summary>
  /// Reads m_Avatar directly, so it needs an avatar to exist, that is between CreateAvatar and
  /// DestroyAvatar.
  /// </summary>
  public BaseCharacterController GetController()
  {
    return m_Avatar.Controller;
  }
  #endregion
  
  #region Equipment
  /// <summary>
  /// Puts item in the primary slot when its type counts as primary, otherwise in the secondary
  /// slot, updates the avatar's look to match, and returns whatever the slot held before so the
  /// caller can store it.
  /// </summary>
  public EquipmentItem Equip(EquipmentItem item)
  {
    EquipmentItem removed_item = null;

    // Put the removed item back into the warehouse and equip the new item
    if(m_classLeveldata.IsPrimaryEquipment(item.type))
    {
      removed_item = m_classLeveldata.GetPrimaryEquipment();
      m_classLeveldata.SetPrimaryEquipment(item);
      m_Avatar.Controller.SetPrimaryCustomisation(item);
    }
    else
    {
      removed_item = m_classLeveldata.GetSecondaryEquipment();
      m_classLeveldata.SetSecondaryEquipment(item);
      m_Avatar.Controller.SetSecondaryCustomisation(item);
    }

    return removed_item;
  }
  #endregion

  /// <summary>
  /// Male when the random bool is true, Female otherwise.
  /// </summary>
  public static Gender GetRandomGender()
  {
    return FGRandom.GetRandomBool() ? Gender.Male : Gender.Female;
  }

  /// <summary>
  /// Only Bed and Home are mapped; any other input yields Destination.eNone, which SetDestination
  /// ignores through its default case.
  /// </summary>
  public static Destination GetDestinationFromInputDestination(InputDestination input)
  {
    Destination dest = Destination.eNone;
    switch (input)
    {
      case InputDestination.Bed:
        dest = Destination.eBed;
        break;
      case InputDestination.Home:
        dest = Destination.eHome;
        break;
      default:
        break;
    }
    return dest;
  }
  
  #region Data
  /// <summary>
  /// Holds level, XP, class, health, equipment and research modifiers. Only the parameterful
  /// constructor and ReadSaveData create it, so it must be set before most other members are used.
  /// </summary>
  private CharacterCurrentData m_classLeveldata;
  
  public CharacterCurrentData CharacterData { get { return m_classLeveldata; } }

  /// <summary>
  /// Portrait render target, allocated at 100 by 100 ARGB32 without mipmaps for every instance and
  /// destroyed in OnDestroy.
  /// </summary>
  public Texture2D m_portrait = new Texture2D(100, 100, TextureFormat.ARGB32, false); //new way of making portrait using tex2d picture

  /// <summary>
  /// Portrait type last rendered; None until the first render.
  /// </summary>
  private Character.PortraitType m_currentPortraitType = Character.PortraitType.None;
  /// <summary>
  /// Requested portrait type; RefreshCharacterPortrait consumes it and sets it back to None.
  /// </summary>
  private Character.PortraitType m_nextPortraitToCreate = Character.PortraitType.None;
  #endregion

  #region Avatar
  /// <summary>
  /// Scene representation; null before CreateAvatar and after DestroyAvatar. Only some members,
  /// such as AttachToObject, SetHighColliderArea, AppearAtPathable and IsAtPathable, check it for
  /// null.
  /// </summary>
  private Avatar m_Avatar;
  private Gender m_Gender;

  public Avatar Avatar { get { return m_Avatar; } }
  public Gender Gender { get { return m_Gender; } }
  #endregion

  #region State Machine
  /// <summary>
  /// Set through SetStateMachine so the machine gets its back reference; Finalise clears it, after
  /// which state calls cannot be made.
  /// </summary>
  public CharacterStateMachine m_StateMachine;
  /// <summary>
  /// IsFreeToContinueBehaviour reports the inverse of this flag.
  /// </summary>
  private bool m_LockedForCamera;

  public void SetLockedForCamera(bool val)
  {
    m_LockedForCamera = val;
  }
  public bool IsFreeToContinueBehaviour()
  {
    return !m_LockedForCamera;
  }
  /// <summary>
  /// Assigns the machine before attaching this character to it, so the machine can reach the
  /// character from the attach call on.
  /// </summary>
  public void SetStateMachine(CharacterStateMachine sm)
  {
    m_StateMachine = sm;
    m_StateMachine.AttachCharacter(this);
  }
  /// <summary>
  /// Sets a state directly rather than through the Goto helpers the rest of the class uses.
  /// </summary>
  public void SetStateRaw(CharacterStateMachine.eCharacterState state)
  {
    m_StateMachine.SetState(state);
  }
  public bool IsInState(CharacterStateMachine.eCharacterState state)
  {
    return m_StateMachine.CurrentStateIs(state);
  }
  /// <summary>
  /// Holds the enum's default value until PerformAction records an action.
  /// </summary>
  private ActionType m_LastPerformedAction = new ActionType();
  #endregion

  #region Tree
  /// <summary>
  /// Zero means unhoused; NoteHouseIDChanged keeps it in step when a building's ID is reassigned.
  /// </summary>
  private uint m_HouseID;

  #region Combat
  /// <summary>
  /// Saved as bit 0 of the "CombatFlags" value and read back by masking that bit.
  /// </summary>
  private bool m_bFledFromCombat;
  /// <summary>
  /// InitiateBehaviour sends a captured character to the captured state, and CanFight refuses it.
  /// </summary>
  private bool m_captured;

  public bool IsCaptured
  {
    get { return m_captured; }
    set { m_captured = value; }
  }
    #endregion

    #region Training
    /// <summary>
    /// Raised by AddXP when at least one level is gained, and by FinaliseTraining after every
    /// training, even when the level stays the same.
    /// </summary>
    public static System.Action<Character> OnLevelChanged;
    /// <summary>
    /// Raised by FireOnDynamicMissionEnable when the player confirms the dialog opened by
    /// NotifyDynamicMissionActivation.
    /// </summary>
    public static System.Action<Character> OnDynamicMissionEnable;
    private float m_CachedTrainingXP;
    private GameObject m_TrainingIcon;
    private GameObject m_RecoveryIcon;
    #endregion

    #endregion

    /// <summary>
    /// Saved and loaded under "DisableHPRecovering"; nothing else in this class reads it.
    /// </summary>
    public bool DisableHPRecovering { get; set; }

    /// <summary>
    /// Raised as the last step of MoveIntoHouse.
    /// </summary>
    public static System.Action<Character> OnCharacterMovedInToHouse = null;
  /// <summary>
  /// Leaves all data unset; ReadSaveData fills it in afterwards.
  /// </summary>
  public Character() { }//param
  public Character(string id, string firstName, string lastName, CharacterData data, int level = 1, CharacterCustomisationInstance customisation = null)
    : this()
  {
    m_classLeveldata = new CharacterCurrentData(id, firstName, lastName, data, customisation, level, 1.0f);
    // XP starts at the previous level's xpPerLevel, which WriteSaveData also treats as the start
    // of the current level. Example: if level 2's xpPerLevel is 300, a character created at level
    // 3 starts with 300 XP; level 1 starts at 0.
    m_classLeveldata.XP = level == 1 ? 0.0f : MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats(level - 1).xpPerLevel;
    m_Gender = data.gender;
    // Set to -1, the same value CompleteInjuryRecovery assigns.
    m_RecoveryStartHP = -1;

    // Research values are looked up per class, so this must run after m_classLeveldata is built.
    ApplyResearchStats();
  }

  /// <summary>
  /// The first tap on a new character removes its marker, then OnSelect decides which bubble or
  /// menu to open.
  /// </summary>
  public void Select(bool forceRadial)
  {
    if(m_newFx)
    {
      MonoBehaviour.Destroy(m_newFx);
    }
    
    OnSelect(forceRadial);
    
    return;
  }

    /// <summary>
    /// Acknowledges pending level-ups: clears LevelUps, zooms the main camera's TreeCamera onto the
    /// avatar, asks every crafting building to recheck its suggestions and trading post
    /// suggestions, and grants fame at the avatar's position.
    /// </summary>
    public void DoLevelUp()
    {
        LevelUps = 0;
        Camera.main.GetComponent<TreeCamera>().ZoomIn(GetController().transform.position);

        List<WeaponCraftBuilding> buildings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetAllBuildings<WeaponCraftBuilding>();

        foreach (WeaponCraftBuilding b in buildings)
        {

          b.CheckHasSuggestions();
          b.CheckHasTradingPostSuggestions();
        }
        
        MonoSingleton<App>.Instance.LRPlayer.IncreaseFamePoints(m_Avatar.Controller.transform);
    }
    /// <summary>
    /// Used as the dialog callback in NotifyDynamicMissionActivation, so the event fires only once
    /// the player confirms.
    /// </summary>
    private void FireOnDynamicMissionEnable()
    {
        if (OnDynamicMissionEnable != null)
            OnDynamicMissionEnable(this);
    }
  /// <summary>
  /// Priority order: dynamic mission bubble, then level-up bubble, both skipped when forceRadial is
  /// true; then the gift bubble, which wins even with forceRadial; otherwise the radial menu.
  /// </summary>
  void OnSelect(bool forceRadial)
  {
    CollectFxType activeType = GetActiveCollectPopupType();

    if (!forceRadial && activeType == CollectFxType.CharacterDynamicMissionBubble)
    {
      NotifyDynamicMissionActivation();
    }
    else if (!forceRadial && activeType == CollectFxType.CharacterLevelUp)
    {
      //preemptive payout
      MenuManager.Instance.ShowVillagerLevelUpMenu(this, GetController().gameObject);
        DoLevelUp();
    }
    else if (activeType == CollectFxType.CharacterGift)
    {
        RemoveCollectPopup(CollectFxType.CharacterGift);
        // Range with int arguments excludes the upper bound, so the index is always valid for a
        // non-empty intro list.
        List<GiftChatData> intros = MonoSingleton<App>.Instance.GameDB.ListGiftChats(SocialManager.Instance.PendingFriendGiftData.reward);
        // CollectFriendGift is the dialog callback, so the reward toast appears only after the
        // dialog is confirmed.
        MenuManager.Instance.ShowDialogBox(StringLocalisation.Localise(intros[UnityEngine.Random.Range(0, intros.Count)].text), CharacterData.CharId, CollectFriendGift, true, false, false, true, true);
    }
    else
    {
      MenuManager.Instance.ShowVillagerRadialMenu( this, GetController().gameObject );
    }
  }

  /// <summary>
  /// Flags the pending gift to be consumed on return to the tree and shows a reward toast built
  /// from the pending gift's reward and amount; the gift itself is not consumed here.
  /// </summary>
  private void CollectFriendGift()
  {
      SocialManager.Instance.ConsumeGiftWhenBackOnTree = true;
      GameObject toast = MonoBehaviour.Instantiate(GUIMenuDatabase.Instance.PopupPanelRewardCongratsPrefab) as GameObject;
      ToastPanel tp = toast.GetComponent<ToastPanel>();
      tp.Setup(new MissionReward(0, SocialManager.Instance.PendingFriendGiftData.reward, DifficultyLevel.Undefined, false, SocialManager.Instance.PendingFriendGiftData.amount), null);
  }

  /// <summary>
  /// Casts the indices 0 through 7 to EResearchStats and applies each stat's value for the current
  /// class, so it must run again whenever the class changes.
  /// </summary>
  public void ApplyResearchStats()
  {
    for(int i=0;i<8;++i)
    {
      EResearchStats researchStat = (EResearchStats)i;

      float researchStatValue = MonoSingleton<App>.Instance.PlayerInventory.GetResearchStatValue(researchStat, m_classLeveldata.GetClass());
      m_classLeveldata.ApplyResearchStat(researchStat, researchStatValue);
    }
  }

  /// <summary>
  /// Building the character trains at; set by SetTrainer or StartTraining and cleared at the end of
  /// FinaliseTraining.
  /// </summary>
  TrainingBuilding mTrainingBuilding;
  public TrainingBuilding TrainingBuilding { get { return mTrainingBuilding; } }

  public void SetTrainer(TrainingBuilding trainer)
  {
    mTrainingBuilding = trainer;
  }

  /// <summary>
  /// First training step: records the building, removes the new marker and any level-up bubble,
  /// demotes a trained character to Untrained at the same level with a matching look and portrait
  /// request, then enters the training state.
  /// </summary>
  public void StartTraining(TrainingBuilding trainer, TrainingItem training)
  {
    mTrainingBuilding = trainer;
    
    if(m_newFx != null)
    {
      MonoBehaviour.Destroy(m_newFx);
    }

    if(GetActiveCollectPopupType() == CollectFxType.CharacterLevelUp)
    {
      RemoveCollectPopup(CollectFxType.CharacterLevelUp);
    }

    // Recorded before the demotion below, so it holds the class the character had when training
    // began.
    m_previousClass = CharacterData.GetClass();
    // Characters who are already untrained skip the demotion and keep their portrait.
    if (CharacterData.GetClass() != ECharacterClass.Untrained)
    {
        CharacterData.SetNewClass(ECharacterClass.Untrained, CharacterData.Level);
        Avatar.Controller.SetCustomisation(CharacterData.Customisation);
        this.NextPortraitType = PortraitType.Untrained;
    }

    m_StateMachine.GotoTrainingState(mTrainingBuilding);
  }
  public static System.Action<Character> OnVillagerInFinished;
  /// <summary>
  /// Second training step: stops the action animation and waits at the same building; the class
  /// does not change until FinaliseTraining.
  /// </summary>
  public void CompleteTraining()
  {
    m_Avatar.CancelActionAnimation();
    m_StateMachine.GotoTrainingWaitingState(mTrainingBuilding);
  }

  /// <summary>
  /// Last training step; it needs mTrainingBuilding to still be set by earlier steps, and clears it
  /// itself.
  /// </summary>
  public void FinaliseTraining(int level, ECharacterClass trainedClass)
  {
    // Level-1 characters always take the trained level; others take it only when it is higher.
    // Example: a level-5 character trained at level 3 stays level 5, while a level-1 character
    // trained at level 3 becomes level 3.
    if (CharacterData.Level == 1 || level > CharacterData.Level)
    {
        CharacterData.SetNewClass(trainedClass, level);
    }
    else
    {
        //keeps the level
        CharacterData.SetNewClass(trainedClass, CharacterData.Level);
    }

    // Runs after SetNewClass, so it works on the new class.
    CharacterData.Reequip();

    // check idle storehouses!
    List<Storehouse> storehouses = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetAllBuildings<Storehouse>();

    // Every storehouse and crafting building rechecks its state because this character's class has
    // changed.
    foreach (Storehouse sh in storehouses)
    {
      sh.CheckIsIdling();
    }

    List<WeaponCraftBuilding> craftingBuildings = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetAllBuildings<WeaponCraftBuilding>();

    foreach (WeaponCraftBuilding b in craftingBuildings)
    {
      b.CheckHasSuggestions();
    }

    // The animation set comes from the new class data and is applied before the customisation is
    // refreshed.
    m_Avatar.Controller.animationBaseName = CharacterData.AnimationBase();

    Avatar.Controller.SetCustomisation(CharacterData.Customisation);
    m_Avatar.PlayDebugMarkerParticleEffect();

    // The salute pops itself: it goes over the town life the villager goes back to.
    m_StateMachine.GotoRoamingIdleState();
    // Pushed after GotoRoamingIdleState, so roaming idle is the state beneath the salute.
    m_StateMachine.PushSaluteCameraState();
    mTrainingBuilding = null;
    // Fired whether or not the level actually changed.
    if (Character.OnLevelChanged != null)
    {
        OnLevelChanged(this);
    }
  }

  /// <summary>
  /// Does nothing for avatars that are not HumanAvatar, including a null avatar. Renders when a
  /// type is requested that differs from the current one, or when nothing has been rendered yet,
  /// with Idle as the default. Example: current Idle and next Resting renders Resting; current Idle
  /// and next Idle clears the request without rendering.
  /// </summary>
  public void RefreshCharacterPortrait()
  {
    if (!(m_Avatar is HumanAvatar))
      return;

    if (m_nextPortraitToCreate != PortraitType.None || m_currentPortraitType == PortraitType.None)
    {
      if (m_nextPortraitToCreate != m_currentPortraitType || m_currentPortraitType == PortraitType.None)
      {
        m_currentPortraitType = m_nextPortraitToCreate != PortraitType.None ? m_nextPortraitToCreate : PortraitType.Idle;
        CameraPortait.Instance.CreatePortrait(this);
      }
      m_nextPortraitToCreate = PortraitType.None;
    }
  }
  #endregion

  #region Get/Set

  #region Avatar
  /// <summary>
  /// Both values come from the class data, so they need m_classLeveldata to be set.
  /// </summary>
  public uint ID{ get{ return m_classLeveldata.ID; } }
  public string DisplayName{ get{ return m_classLeveldata.Name; } }
  #endregion
  
  #region Statistic
  /// <summary>
  /// Training and TrainingWaiting both count; false when no state machine is attached.
  /// </summary>
  public bool IsTraining()
  {
    return m_StateMachine != null && (m_StateMachine.CurrentStateIs(CharacterStateMachine.eCharacterState.Training) || m_StateMachine.CurrentStateIs(CharacterStateMachine.eCharacterState.TrainingWaiting));
  }
  /// <summary>
  /// True for any missing health unless critically injured; Approximately absorbs float rounding
  /// near 1.0. A character at full health or in a coma is not resting.
  /// </summary>
  public bool IsResting()
  {
    return !IsCriticallyInjured() && !Mathf.Approximately(GetHealthNormalised(), 1.0f);
  }
  /// <summary>
  /// Taken from ClassData.name, which holds an ECharacterClass value.
  /// </summary>
  public ECharacterClass GetCharacterClassType()
  {
    return CharacterData.ClassData.name;
  }
  public bool HasCharacterClass()
  {
    return ECharacterClass.None != GetCharacterClassType();
  }
  /// <summary>
  /// Only untrained characters with a building who are not already training qualify.
  /// </summary>
  public bool CanTrain()
  {
    return GetCharacterClassType() == ECharacterClass.Untrained && IsInTree() && !IsTraining();
  }
  /// <summary>
  /// Needs a house and neither training nor the Resting state; it reads m_StateMachine without a
  /// null check.
  /// </summary>
  public bool CanAppearAtHome()
  {
    return GetHouse() != null && !IsTraining() && m_StateMachine.CurrentStateIsNot(CharacterStateMachine.eCharacterState.Resting);
  }

  /*                    Training Godmode                          */

  public void Debug_LevelUp()
  {
    // The XP research bonus is set to 0 during the grant so that NextLevelXP minus XP, the exact
    // remainder to the next threshold, is applied unchanged; the previous modifier is restored
    // afterwards.
    if (!CharacterData.IsAtMaxLevel)
    {
      float xpMultiplyer = CharacterData.ResearchModifier(EResearchStats.xpEarnRate);
      CharacterData.ApplyResearchStat(EResearchStats.xpEarnRate, 0);
      float diff = CharacterData.NextLevelXP - CharacterData.XP;
      // The bubble, debug effect and portrait request happen only if AddXP reports at least one
      // new level.
      if (AddXP(diff, true))
      {
        ShowCharacterCollectBubble(CollectFxType.CharacterLevelUp);
        m_Avatar.PlayDebugMarkerParticleEffect();
        this.NextPortraitType = PortraitType.Idle;
      }

      CharacterData.ApplyResearchStat(EResearchStats.xpEarnRate, xpMultiplyer-1);
    }
  }

  /// <summary>
  /// Same bonus handling as Debug_LevelUp, but with an arbitrary amount that may cross several
  /// levels; only one level-up bubble is requested either way.
  /// </summary>
  public void Debug_AddXP(float xp)
  {
    if (!CharacterData.IsAtMaxLevel)
    {
      float xpMultiplyer = CharacterData.ResearchModifier(EResearchStats.xpEarnRate);
      CharacterData.ApplyResearchStat(EResearchStats.xpEarnRate, 0);

      if (AddXP(xp, true))
      {
        ShowCharacterCollectBubble(CollectFxType.CharacterLevelUp);
        m_Avatar.PlayDebugMarkerParticleEffect();
        this.NextPortraitType = PortraitType.Idle;
      }

      CharacterData.ApplyResearchStat(EResearchStats.xpEarnRate, xpMultiplyer-1);
    }
  }

  /// <summary>
  /// CharacterCurrentData.AddXP returns how many levels were crossed. Analytics gets one event per
  /// level, numbered from initLevel+1 upward; example: a level-4 character gaining 2 levels reports
  /// levels 5 and 6. Returns true if any level was gained.
  /// </summary>
  public bool AddXP(float xp, bool recoverHP)
  {
    int initLevel = CharacterData.Level; //for analytics, this and the for loop below the AddXp should be near
    int newLevels = CharacterData.AddXP(xp, recoverHP);
    
    //analytics
    if (LittleRaidersAnalytics.Instance != null)
    {
        for (int i = 0; i < newLevels; i++)
          LittleRaidersAnalytics.Instance.LR_RaiderLevelUp(CharacterData.Data.charId, initLevel + 1 + i, GetCharacterClassType(), QuestIdAcquired, TimesUsed);
    }
    // Accumulates until DoLevelUp acknowledges the level-ups.
    LevelUps += newLevels;
    if(newLevels > 0 && OnLevelChanged != null)
    {
      OnLevelChanged(this);
    }

    return newLevels > 0;
  }

  /// <summary>
  /// Builders, heroes, trainees and critically injured characters cannot be evicted.
  /// </summary>
  public bool CanBeEvicted()
  {
    bool canBeEvicted = true;
    
    if(IsBuilder() || IsHero() || IsTraining() || IsCriticallyInjured())
    {
      canBeEvicted = false;
    }
    
    return canBeEvicted;
  }
  
  /// <summary>
  /// The link is made only if the building accepts the worker; its ID then replaces any house ID,
  /// because houses and work buildings share m_HouseID.
  /// </summary>
  public bool WorkOnBuilding(Building b)
  {
    bool bSuccess = false;
    
    // Associate this character with the building
    if (b.SetWorker(ID))
    {
      m_HouseID = b.ID;
      bSuccess = true;
    }

    return bSuccess;
  }

  /// <summary>
  /// Clears the worker slot on whichever building is assigned, house or not, and leaves the
  /// character unhoused, so IsInTree becomes false.
  /// </summary>
  public void StopWorkingOnBuilding()
  {
  Building b = GetAssignedBuilding();

    // Remove association with house
    if (b != null)
    {
      b.SetWorker(0);
    }

    m_HouseID = 0;
  }

  public void StartBuilding()
  {
    m_StateMachine.GotoGotoBuildingSiteState();
  }

  public void MoveIntoHouse(House h)
  {
    // Must run while m_HouseID is still 0: AddToTreeVillage only removes the character from the
    // campfire when IsInTree is false.
    AddToTreeVillage();
    m_HouseID = h.ID;
    h.OccupyHouse(ID);

    // The house ID must be set first, because AppearInAssignedBuilding and InitiateBehaviour both
    // resolve the house from it.
    AppearInAssignedBuilding();
    InitiateBehaviour(0.0f);

    // Player houses get no happy effect, and so no input lock.
    if (!(h is PlayerHouse))
    {
      TriggerHappyParticleFX();
    }

    if (OnCharacterMovedInToHouse != null)
      OnCharacterMovedInToHouse(this);
  }

    /// <summary>
    /// Shared by all characters: true from TriggerHappyParticleFX until OnVillagerInFxFinished.
    /// </summary>
    public static bool s_villagerHappyFxTriggered = false;
    /// <summary>
    /// Locks camera control, menus, status bar and map panel while the effect plays;
    /// OnVillagerInFxFinished, registered on the effect, undoes each of these.
    /// </summary>
    public void TriggerHappyParticleFX()
    {
        //villager in anim particle fx
        GameObject fx = MonoBehaviour.Instantiate(FxManager.Instance.m_villagerHappyFX) as GameObject;
        fx.GetComponent<VillagerHappyFX>().SetTarget(m_Avatar.Controller.transform);
        fx.GetComponent<VillagerHappyFX>().OnVillagerInFxFinished += OnVillagerInFxFinished;
        //disable map interaction
        Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(false);
        MenuManager.Instance.EnableMenus(false);
        MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(false);
        MenuManager.Instance.ShowMapPanel(false);
        s_villagerHappyFxTriggered = true;
    }

  /// <summary>
  /// Handler for Building.ConstructionCollected, subscribed in InitiateBehaviour; refreshes the
  /// comfort-based recovery rate only when the collected building is this character's.
  /// </summary>
  private void ConstructionCollected(Building b)
  {
    if (b == GetAssignedBuilding())
    {
      House h = GetHouse();
      m_restingRecoveryRate = h != null ? h.Desc.ComfortAmount : 1.0f;
    }
  }

  private void ProcessCommand(Command cmd)
  {
  }

  /// <summary>
  /// Reverses every lock set in TriggerHappyParticleFX, registers the new villager with the player,
  /// then raises OnVillagerInFinished.
  /// </summary>
  private void OnVillagerInFxFinished()
  {
    s_villagerHappyFxTriggered = false;
    MonoSingleton<App>.Instance.LRPlayer.AddNewVillager();
    MenuManager.Instance.EnableMenus(true);
    Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(true);
    MonoSingleton<App>.Instance.LRPlayer.GUIStatusBar.Enable(true);
    MenuManager.Instance.ShowMapPanel(true);
    if (OnVillagerInFinished != null)
      OnVillagerInFinished(this);
  }

  /// <summary>
  /// Only a character pointing at oldid is updated, so every character can be notified of the
  /// change.
  /// </summary>
  public void NoteHouseIDChanged(uint oldid, uint newid)
  {
    if (m_HouseID == oldid)
    {
      m_HouseID = newid;
    }
  }

  /// <summary>
  /// Null when no building is assigned or when the assigned building is not a House.
  /// </summary>
  public House GetHouse()
  {
    Building building = GetAssignedBuilding();
    return building != null ? building as House : null;
  }

  /// <summary>
  /// Null when no TreeManager instance exists, as well as when the ID matches no building.
  /// </summary>
  public Building GetAssignedBuilding()
  {
    return MonoSingleton<TreeManager>.Instance != null ? MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingFromID(m_HouseID) : null;
  }
  
  public void StopStateMachine()
  {
    m_StateMachine.Deactivate();
  }
  public bool IsInTree()
  {
    return m_HouseID != 0; // has home
  }
  
  /// <summary>
  /// Returns true only when the character is unhoused and found waiting at the campfire, after
  /// removing it there; it does not assign a house.
  /// </summary>
  public bool AddToTreeVillage()
  {
    if(!IsInTree())
    {
      Campfire campfire = MonoSingleton<TreeManager>.Instance.BuildingGraph.Campfire;
      int idx = campfire.FindCharacterWaiting(ID);
      if(idx >= 0)
      {
        RemoveFromCamp();
        return true;
      }
    }

    return false;
  }
  
  /// <summary>
  /// The local isInTree is true when the character has no building; unhoused heroes and unhoused
  /// untrained characters count as in camp.
  /// </summary>
  public bool IsInCamp()
  {
    bool isInTree = !IsInTree();
    ECharacterClass charClass = GetCharacterClassType();
    return isInTree && (IsHero() || (charClass == ECharacterClass.Untrained));               
  }
  
  /// <summary>
  /// Removes the character from the campfire's waiting list only when IsInCamp holds.
  /// </summary>
  public void RemoveFromCamp()
  {
    if(IsInCamp())
    {
      MonoSingleton<TreeManager>.Instance.BuildingGraph.Campfire.RemoveWaitingCharacter(ID);
    }
  }
  
  /// <summary>
  /// Health above the stat value also counts as full.
  /// </summary>
  public bool IsAtFullHealth()
  {
    return GetHealth() >= GetFullHealth();
  }
  public bool IsDamaged()
  {
    return GetHealth() < GetFullHealth();
  }

  public int GetHealth()
  {
    return m_classLeveldata.CurrentHealth;
  }
  
  public int GetFullHealth()
  {
    // The health stat is a float truncated to int.
    return (int)m_classLeveldata.GetStat(StatType.Health);
  }
  
  public int GetMissingHealth()
  {
    return GetFullHealth() - GetHealth();
  }
  /// <summary>
  /// Adds healed, caps the result at limit, and returns the amount actually applied. Nothing
  /// happens when healed is not positive or health is already at or above limit. Example: health 7,
  /// limit 10, heal 5 gives health 10 and returns 3.
  /// </summary>
  public int Heal(int healed, int limit)
  {
    int ret_healed = 0;

    if(healed > 0 && m_classLeveldata.CurrentHealth < limit)
    {
      m_classLeveldata.CurrentHealth += healed;

      int more_health = m_classLeveldata.CurrentHealth - limit;

      if (more_health > 0)
      {
        ret_healed = healed - more_health;
        m_classLeveldata.CurrentHealth = limit;
      }
      else
      {
        ret_healed = healed;
      }
    }

    return ret_healed;
  }

  /// <summary>
  /// Heals up to the full health stat.
  /// </summary>
  public int Heal(int healed)
  {
    return Heal(healed, GetFullHealth());
  }
  
  public float GetHealthNormalised()
  {
    return m_classLeveldata.CurrentHealth / (float)GetFullHealth();
  }
  
  public float GetRestingRecoveryRate()
  {
    return m_restingRecoveryRate;
  }
  
  /// <summary>
  /// Zero health while not critically injured, which by IsCriticallyInjured is possible only while
  /// the coma recovery animation plays.
  /// </summary>
  public bool IsInjuredWaiting()
  {
    return !IsCriticallyInjured() && GetHealth() == 0;
  }

  private int m_timesUsed = 0;
  /// <summary>
  /// Counts the use, sets both combat flags, decays the stored injury chance for the time since the
  /// last combat, then adds the hero or villager rate, capped at 1. Example: chance 0.5, decay 0.1
  /// per hour, 120 minutes elapsed gives 0.3, and a rate of 0.2 brings it back to 0.5.
  /// </summary>
  public void EnterCombat()
  {
    m_timesUsed ++;
    IsInCombat = true;
    WasInCombat = true;
    
    // Zero ticks means no combat was ever recorded, so the first combat skips the decay.
    if (m_lastTimeInCombat.Ticks != 0)
    {
      float minsSinceCombat = MonoSingleton<App>.Instance.GameTimer.GetMinsSince(m_lastTimeInCombat);
      m_injuryChancePercentage = Mathf.Max(0.0f, m_injuryChancePercentage - MonoSingleton<App>.Instance.GameDB.Combat.Rules.DecrasedInjuredChancePerHour * (minsSinceCombat / 60.0f ));
    }
    m_lastTimeInCombat = MonoSingleton<App>.Instance.GameTimer.GetTime();
    m_injuryChancePercentage = Mathf.Min(1.0f, m_injuryChancePercentage + (IsHero() ? MonoSingleton<App>.Instance.GameDB.Combat.Rules.HeroInjuredChanceRate : MonoSingleton<App>.Instance.GameDB.Combat.Rules.VillagerInjuredChanceRate));
  }

  /// <summary>
  /// Only acts if the character is in combat. Zero health without a running coma timer forces a
  /// fresh timer; otherwise a damaged character's recovery clock starts now.
  /// </summary>
  public void EndCombat()
  {
    if (IsInCombat)
    {
      IsInCombat = false;
      WasInCombat = true;
      m_lastTimeInCombat = MonoSingleton<App>.Instance.GameTimer.GetTime();

      if (GetHealth() <= 0 && ComaRecoveryTime <= 0.0f) 
      {
        CalculateComaRecoveryTime(true);
      }
      else if (!IsAtFullHealth())
      {
        RecoveryOrInjuryStartTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
      }
    }
  }

  /// <summary>
  /// Starts a coma timer only if none is running, then enters the coma state.
  /// </summary>
  public void PutInComa()
  {
    CalculateComaRecoveryTime();
    InitComaState();
  }

  #region Injury Recovery
  public void InitComaState()
  {
    m_StateMachine.GotoComaState();
  }

  public void InitInRestingState()
  {
    m_StateMachine.GotoRestingState();
  }

  /// <summary>
  /// Zeroes both coma timers and clears the animation flag; a character not at full health is left
  /// at exactly 1 HP with RecoveryStartHP set to -1.
  /// </summary>
  public void CompleteInjuryRecovery()
  {
    ComaRecoveryTime = 0.0f;
    ComaRecoveryTotalTime = 0.0f;
    m_isPlayingComaRecoveryAnim = false;
		
    if (!IsAtFullHealth())
    {
      m_classLeveldata.CurrentHealth = 1;
      RecoveryStartHP = -1;
    }
  }

  /// <summary>
  /// Outside the Map state, plays a heal effect that locks user input from spawn until death; this
  /// path needs a house. Health is refilled in every state, and the coma timers are zeroed. While
  /// the animation flag is set, IsCriticallyInjured is false even at 0 HP.
  /// </summary>
  public void HurryCompleteInjuryRecovery()
  {
    if (!MonoSingleton<App>.Instance.IsInState("Map"))
    {
      m_isPlayingComaRecoveryAnim = true;
      GetHouse().RemoveRecoveryBarDisplay();

      // Holder parented to the avatar so the effect follows it; destroying the holder after 3.25
      // seconds also destroys the effect under it.
      GameObject chr = new GameObject();
      chr.transform.parent = Avatar.Controller.transform;
      chr.transform.localPosition = Vector3.zero;
      chr.transform.localScale = Vector3.one;


      GameObject fx = MonoBehaviour.Instantiate(FxManager.Instance.m_hurryHealFX) as GameObject;
      fx.transform.parent = chr.transform;
      fx.transform.localPosition = Vector3.zero;
      fx.transform.localScale = Vector3.one;
      MonoBehaviour.Destroy(chr, 3.25f);
      FxActions fxActions = fx.GetComponent<FxActions>();
      fxActions.AddSpawnAction(DisableUserInput);
      fxActions.AddDeathAction(EnableUserInput);

      MonoSingleton<SFXPlayer>.Instance.PlaySFX("Heal");
    }
    Heal(GetMissingHealth());
    // Set after Heal, so it records full health.
    RecoveryStartHP = GetHealth();
    ComaRecoveryTime = 0.0f;
    ComaRecoveryTotalTime = 0.0f;
    
    if( OnCharacterHurryRecover != null )
    {
      OnCharacterHurryRecover( this );
    }

  }

  /// <summary>
  /// Death action of the hurry-heal effect; undoes DisableUserInput.
  /// </summary>
  void EnableUserInput()
  {
    MenuManager.Instance.ShowMapPanel(true);
    Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(true);
  }

  void DisableUserInput()
  {
    MenuManager.Instance.ShowMapPanel(false);
    Camera.main.GetComponent<TreeCamera>().AllowManualcontrol(false);
  }
  /// <summary>
  /// Set by HurryCompleteInjuryRecovery and cleared by CompleteInjuryRecovery; while true,
  /// IsCriticallyInjured is false.
  /// </summary>
  private bool m_isPlayingComaRecoveryAnim = false;
    
  /// <summary>
  /// Sets health to exactly 1 and removes the recovery icon, if there is one.
  /// </summary>
  public void CollectInjuryRecovery()
  {
    m_classLeveldata.CurrentHealth = 1;
    RemoveRecoveryIcon();
  }

  #endregion

  /// <summary>
  /// The coma remainder plus the time to heal the missing HP at the resting rate. Example: coma 30,
  /// missing 40, rate 2 gives 30 + 20 = 50. Critically injured characters get both terms; resting
  /// ones only the second.
  /// </summary>
  public float GetTotalRecoveryTimeRemaining()
  {
    float total_time = 0.0f;

    if( IsCriticallyInjured() )
    {
      total_time += ComaRecoveryTime;
    }

    if( IsCriticallyInjured() || IsResting() )
    {
      total_time += GetMissingHealth() / GetRestingRecoveryRate();
    }

    return total_time;
  }
  
  /// <summary>
  /// Caches the current animation and facing first so PanicOver can restore them after the Fall
  /// animation and the pushed panic state.
  /// </summary>
  public void Panic(float fPanicTime)
  {
    m_Avatar.CachePlayingAnimationAndDirection();
    m_Avatar.FaceCamera();
    m_Avatar.PlayAnimation("Fall");
    m_StateMachine.PushPanicState(fPanicTime);
  }
  
  public void PanicOver()
  {
    m_Avatar.ReplayCachedAnimationAndDirection();
  }
  
  /// <summary>
  /// Only positive damage is subtracted, but dmg is returned as passed either way.
  /// </summary>
  public int Damage(int dmg)
  {
    if(dmg > 0)
    {
      m_classLeveldata.CurrentHealth -= dmg;
    }
    
    return dmg;
  }
  
  /// <summary>
  /// 5 plus three times a random float, which gives 5 to 8 for a float in [0, 1].
  /// </summary>
  public float GetIdleTime()
  {
    return 5.0f + FGRandom.GetRandomFloat() * 3.0f;
  }
  
  /// <summary>
  /// 5 plus five times a random float.
  /// </summary>
  public float GetIdleThinkingTime()
  {
    return 5.0f + FGRandom.GetRandomFloat() * 5.0f;
  }
  
  public float GetEatingTime()
  {
    return 3.0f;
  }
  
  /// <summary>
  /// 1 minus health/full when damaged, 0 otherwise. Example: 30 of 120 HP gives 0.75.
  /// </summary>
  public float GetRestNeededNormalised()
  {
    float health = GetHealth();
    float full_health = GetFullHealth();
    
    return health < full_health ? (1.0f - health/full_health) : 0.0f;
  }
    public bool IsHero()
  {
    return CharacterData.Data.characterType == CharacterType.Hero;
  }
  public bool IsVillager()
  {
    return CharacterData.Data.characterType == CharacterType.Villager;
  }
  public bool IsUntrained()
  {
    return CharacterData.GetClass() == ECharacterClass.Untrained;
  }

  /// <summary>
  /// Needs a building ID and excludes builders, trainees and untrained characters.
  /// </summary>
  private bool CanBeTakenToCombat()
  {
    return HasBeenHoused && !(IsBuilder() || IsTraining() || IsUntrained());
  }

  private bool IsHealthyEnoughtToFight()
  {
    return true;
  }

  /// <summary>
  /// Checks in order: not captured, is a villager or hero, eligible for combat, healthy enough.
  /// </summary>
  public bool CanFight()
  {
    if (IsCaptured)
      return false;
    if (!IsVillager() && !IsHero())
      return false;
    if (!CanBeTakenToCombat())
      return false;
    if (!IsHealthyEnoughtToFight())
      return false;
    return true;
  }
  
  /*                    Combat                          */

  const float kfMinusculeInjury = 0.000001f;

  /// <summary>
  /// Injury probability from 0 to 1: EnterCombat raises it, ProcessChanceToInjureRaider resets it
  /// to 0 on a hit, and it is saved as "InjuryChanceCounter".
  /// </summary>
  private float m_injuryChancePercentage = 0.0f;
  /// <summary>
  /// The constructor and CompleteInjuryRecovery set it to -1; HurryCompleteInjuryRecovery and
  /// WriteSaveData store the current health in it.
  /// </summary>
  private int m_RecoveryStartHP = 0;

  /// <summary>
  /// Above 0 it marks the character as critically injured, unless the coma recovery animation is
  /// playing.
  /// </summary>
  private float m_comaRecoveryTime = 0.0f;

  // Time spent injured/resting later
  private DateTime m_RecoveryOrInjuryStartTime = new DateTime(0);

  /// <summary>
  /// Stays true after EndCombat until InitiateBehaviour clears it, which lets InitiateBehaviour
  /// tell a fresh knockout from a loaded one.
  /// </summary>
  private bool m_wasInCombat = false;
  /// <summary>
  /// True only between EnterCombat and EndCombat, or until InitiateBehaviour clears it.
  /// </summary>
  private bool m_isInCombat = false;
  /// <summary>
  /// Zero ticks means no combat recorded; EnterCombat and EndCombat set it to the game time.
  /// </summary>
  private DateTime m_lastTimeInCombat = new DateTime(0);

  public bool IsInCombat
  {
    get { return m_isInCombat; }
    set { m_isInCombat = value; }
  }
  public bool WasInCombat
  {
    get { return m_wasInCombat; }
    set { m_wasInCombat = value; }
  }
    public DateTime RecoveryOrInjuryStartTime
    {
        get { return m_RecoveryOrInjuryStartTime; }
        set { m_RecoveryOrInjuryStartTime = value; }
    }
    public int RecoveryStartHP
    {
        get { return m_RecoveryStartHP; }
        set { m_RecoveryStartHP = value; }
    }

    public float ComaRecoveryTime
    {
        get { return m_comaRecoveryTime; }
        set { m_comaRecoveryTime = value; }
    }

    /// <summary>
    /// The full coma length at its start, stored alongside the remaining time ComaRecoveryTime.
    /// </summary>
    public float ComaRecoveryTotalTime
    {
        get;
        set;
    }
    /// <summary>
    /// Rolls against the stored chance minus decreasedChance, and a hit resets the chance to 0.
    /// Example: 0.4 minus 0.1 gives 0.3, so any roll below 0.3 injures.
    /// </summary>
    private bool ProcessChanceToInjureRaider(float decreasedChance)
  {
    float cumulativeChance = m_injuryChancePercentage - decreasedChance;
    if(UnityEngine.Random.Range(0.0f, 1.0f) < cumulativeChance)
    {
      m_injuryChancePercentage = 0.0f;
      return true;
    }

    return false;
  }

  private void CalculateComaRecoveryTime()
  {
    CalculateComaRecoveryTime(false);
  }

  /// <summary>
  /// Starts a timer only when none is running unless forced, taking knockedOutTime from the level
  /// stats, storing it as the total as well, and stamping the start time.
  /// </summary>
  private void CalculateComaRecoveryTime(bool force)
  {
    if (ComaRecoveryTime <= 0.0f || force)
    {
      ComaRecoveryTime = CharacterData.LevelStatsData.knockedOutTime;
      ComaRecoveryTotalTime = ComaRecoveryTime;

      RecoveryOrInjuryStartTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
    }
  }
  
  public bool FledFromCombat
  {
    get{ return m_bFledFromCombat; }
    set{ m_bFledFromCombat = value; }
  }
  
  public CharacterType GetCharacterType()
  {
    return CharacterData.Data.characterType;
  }
  
  /// <summary>
  /// A classed hero can lead only a classed non-hero of the same class.
  /// </summary>
  public bool CanLead(Character other)
  {
    return IsHero() && HasCharacterClass() && !other.IsHero() && other.HasCharacterClass() && GetCharacterClassType() == other.GetCharacterClassType();
  }
  
  /*                    Combat                          */

  #region Portrait
  public PortraitType CurrentPortraitType { get { return m_currentPortraitType; } }
  /// <summary>
  /// Set to request a portrait; RefreshCharacterPortrait renders it and resets it to None.
  /// </summary>
  public PortraitType NextPortraitType { get { return m_nextPortraitToCreate; } set { m_nextPortraitToCreate = value; } }

  #endregion
  #endregion
  #endregion

  #region Avatar
  /// <summary>
  /// Parents the avatar under CharacterManager, caches the collider size and sets the class
  /// animations. Outside spectator mode, a dynamic mission linked to this character that is not
  /// active gets its bubble; a stale queued copy of that bubble is dropped either way. Then one
  /// queued bubble is shown, plus the level-up bubble if level-ups are pending.
  /// </summary>
  public void CreateAvatar(Avatar avatar)
  {
    m_Avatar = avatar;
    m_Avatar.Controller.transform.parent = MonoSingleton<App>.Instance.CharacterManager.transform;
    m_initialColliderSize = m_Avatar.Controller.GetComponent<BoxCollider>().size;
    m_Avatar.Controller.animationBaseName = CharacterData.AnimationBase();
        
    if (!SocialManager.Instance.IsSpectatorMode)
    {
      Pair<Mission, MissionSlot> dynaSet = MonoSingleton<App>.Instance.MissionManager.GetDynamicMissionAssociateWithCharacter(ID);
      if (dynaSet != null && !dynaSet.Key.IsActive)
      {
        // Only the head of the queue is compared; dequeuing it keeps the same bubble from being
        // shown twice.
        if (m_queuedCollectPopup.Peek() == CollectFxType.CharacterDynamicMissionBubble)
          m_queuedCollectPopup.Dequeue();
        ShowCharacterCollectBubble(CollectFxType.CharacterDynamicMissionBubble);
      }
      else
      {
        if (m_queuedCollectPopup.Peek() == CollectFxType.CharacterDynamicMissionBubble)
          m_queuedCollectPopup.Dequeue();
      }

      if(m_queuedCollectPopup.Peek() != CollectFxType.None)
      {
        // Only one queued bubble is shown here; ShowCharacterCollectBubble re-queues by priority
        // whatever loses.
        ShowCharacterCollectBubble(m_queuedCollectPopup.Dequeue());
      }

      if (LevelUps > 0)
        ShowCharacterCollectBubble(CollectFxType.CharacterLevelUp);
    }

  }
  
  /// <summary>
  /// Cleanup runs once and the reference is cleared, so a second call does nothing.
  /// </summary>
  public void DestroyAvatar()
  {
    if(m_Avatar != null)
    {
      m_Avatar.Cleanup();
      m_Avatar = null;
    }
  }
  
  /// <summary>
  /// 1.25 times the original size when high, otherwise the original size.
  /// </summary>
  public void SetHighColliderArea(bool high)
  {
    if(m_Avatar != null)
    {
      m_Avatar.Controller.GetComponent<BoxCollider>().size = m_initialColliderSize * (high ? 1.25f : 1.0f);
    }
  }
  
  /// <summary>
  /// Each case acts only when its target exists: a house for home or bed, and a building with work
  /// in progress for the building site; any other value does nothing.
  /// </summary>
  public void SetDestination(Destination eDest)
  {
    switch (eDest)
    {
      case Destination.eHome:
        House h = GetHouse();
        if (h != null)
        {
          m_Avatar.SetDestination_NodeLocation(h, PathLocation.CentreHub);
        }
        break;

      case Destination.eBed:
        House houseHome = GetHouse();
        if ( houseHome != null )
        {
          m_Avatar.SetDestination_NodeLocation( houseHome, PathLocation.Bed);
        }
        break;

      case Destination.eBuildingSiteChoice:
        Building b = GetAssignedBuilding();
        if (b != null && b.IsHavingWorkDone())
        {
          m_Avatar.SetDestination_BuildingSiteChoice(b);
        }
        break;

      case Destination.eRoamingInPathable:
        m_Avatar.SetDestination_RoamingInPathable();
        break;

      case Destination.eRoamingInLocale:
        m_Avatar.SetDestination_RoamingInLocale();
        break;

      case Destination.eRoamingAroundTree:
        m_Avatar.SetDestination_RoamingAroundTree();
        break;
      default:
        break;
    }
  }
  
  public bool HasReachedDestination()
  {
    return m_Avatar.HasReachedDestination();
  }
  
  /// <summary>
  /// (100 + movement stat) × 0.2. Example: a stat of 25 gives 25.
  /// </summary>
  public float GetMovementRate()
  {
    return (100.0f + m_classLeveldata.GetStat(StatType.Movement)) * 0.2f;
  }

  public void UpdateMovement()
  {
    m_Avatar.UpdateMovement();
  }

  #region Positioning
  /// <summary>
  /// Copies the position plus offset once; it does not parent to the object, so the avatar does not
  /// follow it.
  /// </summary>
  public void AttachToObject(GameObject obj, Vector3 vOffset)
  {
    if(m_Avatar != null && obj != null)
    {
      m_Avatar.Controller.transform.position = obj.transform.position + vOffset;
    }
  }

  /// <summary>
  /// Reparenting in Unity keeps the world transform and rewrites localScale, so the original local
  /// scale is saved and restored to keep the object's own size under the anchor.
  /// </summary>
  protected void AttachToAnchor(GameObject toBeAttached, string anchor, Vector3 offset)
  {
    BaseCharacterController c = GetController();
    if (c == null)
      return;

    Transform anim = GetController().transform.FindChild(anchor);
    Vector3 scaleHolder = toBeAttached.transform.localScale;
    toBeAttached.transform.parent = anim;
    toBeAttached.transform.localPosition = offset;
    toBeAttached.transform.localScale = scaleHolder;
    ObjectUtility.ApplyLayerRecursive(toBeAttached.transform, LayerMask.NameToLayer("2D GUI")); //2d look
  }
  #endregion
  #endregion

  #region CommandClick / CharacterCollect
  /// <summary>
  /// The marker lives until Select or StartTraining destroys it.
  /// </summary>
  public void ShowAsNew()
  {
    m_newFx = MonoBehaviour.Instantiate(FxManager.Instance.m_newFxPrefab) as GameObject;
    AttachToAnchor(m_newFx, "CharacterUI", new Vector3(0, -30, 0));
  }

  /// <summary>
  /// None is ignored. Outside the Tree state, or with no avatar, the type is queued. With no bubble
  /// showing, an overlay is created whose click runs a select-villager command. With one showing, a
  /// different type with a lower enum value replaces it and the old type is re-queued; a higher one
  /// is queued, and the same type is ignored.
  /// </summary>
  public void ShowCharacterCollectBubble(CollectFxType type)
  {
    if (type == CollectFxType.None)
    {
      return;
    }
    else if (!MonoSingleton<App>.Instance.IsInState("Tree"))
    {
      m_queuedCollectPopup.Enqueue(type);
      return;
    }

    if ( m_popupOverlay == null )
    {
      if ( m_Avatar == null )
      {
        m_queuedCollectPopup.Enqueue(type);
        return;
      }

      m_popupOverlay = FxManager.Instance.CreateCharacterCollectPopFx( type );

      AttachToAnchor( m_popupOverlay, "Collect_Anchor", Vector3.zero );

      CommandClick cmd_click = m_popupOverlay.AddComponent<CommandClick>();
      CmdSelectVillager cmd_resources = new CmdSelectVillager();
      cmd_resources.Character = this;
      cmd_click.Command = cmd_resources;
    }
    else
    {
      CollectFxType currentType = GetActiveCollectPopupType();
      if (type != currentType)
      {
        // Enum CompareTo compares the underlying values, so a lower value means higher display
        // priority.
        if (type.CompareTo(currentType) < 0)
        {
          RemoveCollectPopup();
          m_queuedCollectPopup.Enqueue(currentType);
          ShowCharacterCollectBubble(type);
        }
        else
        {
          m_queuedCollectPopup.Enqueue(type);
        }
      }
    }
  }

  /// <summary>
  /// The overlay must carry a CharacterCollect component; None when no overlay exists.
  /// </summary>
  public CollectFxType GetActiveCollectPopupType()
  {
    if ( m_popupOverlay != null )
    {
       CharacterCollect cc = m_popupOverlay.GetComponent<CharacterCollect>();
       return cc.Type;
    }

    return CollectFxType.None;
  }
  
  public bool IsCollectPopupTypeAlreadyQueued(CollectFxType type)
  {
    return m_queuedCollectPopup.Contains(type);
  }
  
  /// <summary>
  /// Removes the bubble only if it is the active one, which also brings up the next queued bubble.
  /// </summary>
  public bool RemoveCollectPopup(CollectFxType type)
  {
    CollectFxType activeType = GetActiveCollectPopupType();
    if(activeType == type)
    {
      return RemoveCollectPopup();
    }
    
    return false;
  }
  
  /// <summary>
  /// Bubbles waiting for display; the Tree state and avatar checks in ShowCharacterCollectBubble
  /// decide when they leave it.
  /// </summary>
  OBROFENPrioritySetQueue<CollectFxType> m_queuedCollectPopup = new OBROFENPrioritySetQueue<CollectFxType>();

  /// <summary>
  /// Destroys the overlay and immediately passes the next dequeued type to
  /// ShowCharacterCollectBubble, which ignores None.
  /// </summary>
  private bool RemoveCollectPopup()
  {
    if (m_popupOverlay != null)
  {
      MonoBehaviour.Destroy(m_popupOverlay);
      m_popupOverlay = null;
      ShowCharacterCollectBubble(m_queuedCollectPopup.Dequeue());
      return true;
  }
    return false;
  }

    /// <summary>
    /// Needs a dynamic mission associated with this character. Removes the bubble, pauses the
    /// mission timer for that difficulty, and shows the localised brief; confirming raises
    /// OnDynamicMissionEnable.
    /// </summary>
    protected void NotifyDynamicMissionActivation()
    {
        RemoveCollectPopup(CollectFxType.CharacterDynamicMissionBubble);

        Pair<Mission, MissionSlot> dynaSet = MonoSingleton<App>.Instance.MissionManager.GetDynamicMissionAssociateWithCharacter(ID);
        MonoSingleton<App>.Instance.MissionManager.PauseTimerForMissionOfDifficultyLevel = dynaSet.Key.DifficultyLevel;
        MenuManager.Instance.ShowDialogBox(StringLocalisation.Localise(dynaSet.Key.Brief), this.CharacterData.CharId, FireOnDynamicMissionEnable, true, false, false, true, true);
    }
    /// <summary>
    /// Heroes rank above non-heroes, then by level, then by XP difference truncated to int.
    /// Differences strictly between 0 and 1 are multiplied by 100 so they do not truncate to 0.
    /// Example: 10.5 vs 10.2 gives 0.3, which becomes 30; a difference of 0.004 becomes 0.4 and
    /// still returns 0.
    /// </summary>
    public int CompareTo( Character other )
    {
        bool lhsIsHero = IsHero();
        bool rhsIsHero = other.IsHero();

        if( lhsIsHero && !rhsIsHero )
        {
            return 1;
        }

        if( !lhsIsHero && rhsIsHero )
        {
            return -1;
        }

        int levelDiff = CharacterData.Level - other.CharacterData.Level;
        if( levelDiff != 0 )
        {
            return levelDiff;
        }

        //make sure there is some diff right now
        float diff = CharacterData.XP - other.CharacterData.XP;
        if( Mathf.Abs( diff ) < 1.0f && Mathf.Abs( diff ) > 0.0f )
        {
            diff *= 100f;
        }

        return (int)diff;
    }
  #endregion

  #region Behaviour
  /// <summary>
  /// Only the bubble is removed here.
  /// </summary>
  public void CancelCurrentDynamicMission()
  {
    RemoveCollectPopup(CollectFxType.CharacterDynamicMissionBubble);
  }

  /// <summary>
  /// Clears pathing before moving so the avatar does not resume an old route from the new spot.
  /// </summary>
  public void AppearAtPosition( Vector3 vPos )
  {
    if( m_Avatar != null )
    {
      m_Avatar.ClearPathing();
      m_Avatar.Controller.transform.position = vPos;
      m_Avatar.FaceCamera();
    }
  }

  public bool AppearInAssignedBuilding()
  {
    return AppearInAssignedBuilding( PathLocation.CentreHub );
  }

  public bool AppearInAssignedBuilding( PathLocation loc )
  {
    return AppearAtPathable( GetAssignedBuilding(), loc );
  }
  
  public bool AppearAtPathable( Building node )
  {
    return AppearAtPathable( node, PathLocation.CentreHub );
  }
    
  /// <summary>
  /// Uses the building's location position if it has one, otherwise its path origin, and registers
  /// the location without starting a journey. False when the avatar or the building is null.
  /// </summary>
  public bool AppearAtPathable( Building node, PathLocation loc )
  {
  if( m_Avatar != null && node != null)
    {
      Vector3 vOriginOfPaths = Vector3.zero;

      if (!node.GetLocationPosition(loc, ref vOriginOfPaths))
      {
        vOriginOfPaths = node.GetPathsOrigin();
      }

      m_Avatar.ClearPathing();
      m_Avatar.Controller.transform.position =  vOriginOfPaths;
      m_Avatar.FaceCamera();
      m_Avatar.SetCurrentPathLocation_NoJourney(node, loc);
      return true;
    }

  return false;
  }

  private void AppearAtEmergencyLocation()
  {
    AppearAtPathable((Building)MonoSingleton<TreeManager>.Instance.BuildingGraph.Campfire);
  }
  
  /// <summary>
  /// Returns the character to its building and restarts the state machine from idle.
  /// </summary>
  public void ActivateEmergencyRecall()
  {
    m_Avatar.ClearPathing();
    AppearInAssignedBuilding();
    m_StateMachine.Deactivate();
    m_StateMachine.GotoIdleState();
  }

  /// <summary>
  /// Like ActivateEmergencyRecall, but places the character at the campfire.
  /// </summary>
  public void ActivateEmergencyPosting()
  {
    m_Avatar.ClearPathing();
    AppearAtEmergencyLocation();
    m_StateMachine.Deactivate();
    m_StateMachine.GotoIdleState();
  }
  
  /// <summary>
  /// False when there is no avatar.
  /// </summary>
  public bool IsAtPathable(Building p)
  {
    bool atPathable = false;
    
    if(m_Avatar != null)
    {
      atPathable = m_Avatar.IsCurrentlyPathingWithin(p);
    }
    
    return atPathable;
  }

  public bool IsPathingToPathable(Building p)
  {
    bool isPathingToPathble = false;

    if (m_Avatar != null)
    {
        isPathingToPathble = m_Avatar.IsCurrentlyPathingTo(p);
    }

    return isPathingToPathble;
  }
    #endregion

  #region Animation
  public void FaceCamera()
  {
    m_Avatar.FaceCamera();
  }
  
  /// <summary>
  /// Empties the queue and stops the animation that is playing.
  /// </summary>
  public void ClearActionQueue()
  {
    this.m_QueuedActions.Clear();
    this.m_Avatar.CancelActionAnimation();
  }
  
  /// <summary>
  /// Plays the oldest action; List.Remove drops the first equal entry, which is index 0, so the
  /// queue stays first-in first-out.
  /// </summary>
  public bool AdvanceActionQueue()
  {
    if(GetNumQueuedActions() > 0)
    {
      ActionType action = this.m_QueuedActions[0];
      PerformAction(action);
      this.m_QueuedActions.Remove(action);
      return true;
    }
    
    return false;
  }

  public void QueueAction(ActionType action)
  {
    m_QueuedActions.Add(action);
  }
  
  public int GetNumQueuedActions()
  {
    return m_QueuedActions.Count;
  }

  public ActionType GetLastPerformedAction()
  {
    return m_LastPerformedAction;
  }
  
  /// <summary>
  /// Only the listed actions animate, but any action, handled or not, is recorded as the last
  /// performed.
  /// </summary>
  public void PerformAction(ActionType action)
  {
    switch (action)
    {
      case ActionType.Hammer:
        m_Avatar.PlayActionAnimation(action, "BuildingHammer");
        break;
      case ActionType.Saw:
        m_Avatar.PlayActionAnimation(action, "BuildingSaw");
        break;
      case ActionType.Drink:
      case ActionType.Sleep:
      case ActionType.Coma:
      case ActionType.Operate:
      case ActionType.Sit:
      case ActionType.BadDance:
      case ActionType.Salute:
      case ActionType.Idle:
      case ActionType.GiveAcorn:
        m_Avatar.PlayActionAnimation(action);
        break;
      case ActionType.Dance:
        // Below 60% health a dance plays as BadDance. Example: 50 of 100 HP gives 0.5, so
        // BadDance.
        m_Avatar.PlayActionAnimation(GetHealthNormalised() < 0.6f ? ActionType.BadDance : action);
        break;
      case ActionType.Eat:
        m_Avatar.PlayActionAnimation(action);
        break;
      default:
        break;
    }
    m_LastPerformedAction = action;
  }
  
  public void SetLocomotion(LocomotionType locomotion)
  {
    m_Avatar.SetLocomotion(locomotion);
  }
  
  public void RestartAnimIfFinished()
  {
    m_Avatar.RestartAnimIfFinished();
  }

  /// <summary>
  /// Initial capacity of 10; the list grows beyond it as needed.
  /// </summary>
  private List<ActionType> m_QueuedActions = new List<ActionType>(10);
  #endregion
  
  #region Task Routines
  public bool IsBuilder()
  {
    return GetCharacterClassType() == ECharacterClass.Builder;
  }
  
  /// <summary>
  /// Sets the comfort rate and clears IsInCombat, then picks a start state in this order: builder,
  /// captured, critically injured, damaged with a house, otherwise roaming idle. Returns true only
  /// on the coma path after combat, which returns early and skips the construction subscription.
  /// </summary>
  public bool InitiateBehaviour(float decreasedInjuredChance)
  {
    House h = GetHouse();
    m_restingRecoveryRate = h != null ? h.Desc.ComfortAmount : 1.0f;

    IsInCombat = false;
    if (null != m_StateMachine)
    {
      if (IsBuilder())
      {
        if (GetAssignedBuilding() != null)
        {
          StartBuilding();
        }
        else
        {
          m_StateMachine.GotoWaitingState(Destination.eHome, ActionType.Idle);
        }
      }
      else if (IsCaptured)
      {
          m_nextPortraitToCreate = PortraitType.Idle;
          RefreshCharacterPortrait();
          m_StateMachine.GotoCapturedState();
      }
      else if (IsCriticallyInjured())
      {
        if (WasInCombat)
        {
          bool floored = true;

          if (floored)
          {
            InitComaState();
            WasInCombat = false;        
            return true;                
          }
          else
          {
            CharacterData.CurrentHealth = 1;
            ComaRecoveryTime = 0;
            m_RecoveryOrInjuryStartTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
            RecoveryStartHP = -1;
            InitInRestingState();
          }
        }
        else
        {
          InitComaState();
        }
      }
      else if (!IsAtFullHealth() && h != null)
      {
        InitInRestingState();
      }
      else
      {
        // A character in training keeps its state here, but its portrait is still updated below.
        if (!IsTraining())
        {
                    m_nextPortraitToCreate = PortraitType.Idle;
          if (IsInTree())
          {
            AppearInAssignedBuilding();
          }
          else if( CharacterData.GetClass() != ECharacterClass.NPC )
          {
            // Unhoused characters other than NPCs go to the campfire's waiting list.
            MonoSingleton<TreeManager>.Instance.BuildingGraph.Campfire.AddWaitingCharacter(this, false);
          }

          m_StateMachine.GotoRoamingIdleState();
          m_Avatar.FaceCamera();
        }
        
        // This overrides the Idle request set above whenever the class is Untrained.
        if (CharacterData.GetClass() == ECharacterClass.Untrained)
        {
          m_nextPortraitToCreate = PortraitType.Untrained;
        }
        else
        {
          m_nextPortraitToCreate = PortraitType.Idle;
        }
        RefreshCharacterPortrait();
      }
    }
    WasInCombat = false;
    // Finalise removes this handler again.
    Building.ConstructionCollected += ConstructionCollected;

    return false;
  }

  public void InitialiseMapBehaviour()
  {
    m_StateMachine.GotoMapState();
  }

  /// <summary>
  /// Destroys the avatar, drops the state machine and unsubscribes from construction events; the
  /// portrait texture is released only by OnDestroy.
  /// </summary>
  public void Finalise()
  {
    DestroyAvatar();

    m_StateMachine = null;

    Building.ConstructionCollected -= ConstructionCollected;
  }

  /// <summary>
  /// Runs Finalise and then releases the portrait texture.
  /// </summary>
  public void OnDestroy()
  {
    Finalise();
    if (m_portrait != null)
      GameObject.Destroy(m_portrait);
  }

  /// <summary>
  /// A running coma timer or exactly zero health, except while the coma recovery animation plays.
  /// </summary>
  public bool IsCriticallyInjured()
  {
    return (m_comaRecoveryTime > 0 || GetHealth() == 0) && !m_isPlayingComaRecoveryAnim;
  }

  #endregion

  #region Core
  /// <summary>
  /// Handles any pending portrait request.
  /// </summary>
  public void LateUpdate()
  {
        RefreshCharacterPortrait();
  }

  private void RemoveRecoveryIcon()
  {
    if(null != m_RecoveryIcon)
    {
      MonoBehaviour.Destroy(m_RecoveryIcon);
      m_RecoveryIcon = null;
    }
  }

  #endregion

  /// <summary>
  /// Feed, equip and move-in are hidden for characters in camp; the special power selector is also
  /// hidden for non-heroes; every other function stays visible.
  /// </summary>
  public bool IsRadialVisible(eMenuItemFunction radialfunction)
  {
    bool bVisible = true;

    switch(radialfunction)
    {
      case eMenuItemFunction.FeedCharacter:
      case eMenuItemFunction.EquipCharacter:
      case eMenuItemFunction.MoveCharacterIntoHouse:
        {
          if(IsInCamp())
          {
            bVisible = false;
            break;
          }
        }
        break;
      case eMenuItemFunction.CharacterSpecialPowerSelect:
        {
          if(IsInCamp() || !IsHero())
          {
            bVisible = false;
            break;
          }
        }
        break;
    }

    return bVisible;
  }

  #region ISavable

  public string Key{ get{ return "Character"; } }

  /// <summary>
  /// Writes every value inside a scope pushed for key and index and pops it at the end. XP is
  /// stored both as an absolute value and as a fraction of the current level's span. Example:
  /// thresholds 300 and 500 with 400 XP store 0.5.
  /// </summary>
  public void WriteSaveData(string key, int index)
  {
    OBROFENSaveData.Dico.Push(key, index);
    OBROFENSaveData.Dico.SetValue("XP", this.m_classLeveldata.XP);
    float prevLevelXP = this.CharacterData.Level > 1 ? MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats(this.CharacterData.Level - 1).xpPerLevel : 0.0f;
    float nextLevelXP = MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats(this.CharacterData.Level).xpPerLevel;
    float perc = (this.CharacterData.XP - prevLevelXP) / (nextLevelXP - prevLevelXP);
    OBROFENSaveData.Dico.SetValue("XPPerc", perc);
    OBROFENSaveData.Dico.SetValue("LevelUps", LevelUps);

    // Saving has side effects: zero health while in combat or with no running timer forces a fresh
    // coma timer, and a damaged character in combat starts its recovery clock now.
    if (GetHealth() <= 0 && (ComaRecoveryTime <= 0.0f || IsInCombat))
    {
      CalculateComaRecoveryTime(true);
    }
    else if (!IsAtFullHealth() && IsInCombat)
    {
      RecoveryOrInjuryStartTime = MonoSingleton<App>.Instance.GameTimer.GetTime();
      RecoveryStartHP = GetHealth();
    }

    OBROFENSaveData.Dico.SetValue("ClassType", (int)m_classLeveldata.GetClass());
    OBROFENSaveData.Dico.SetValue("HouseID", m_HouseID);
    OBROFENSaveData.Dico.SetValue("Health", m_classLeveldata.CurrentHealth);

    string currentPowerName = m_classLeveldata.SelectedPowertName;

    OBROFENSaveData.Dico.SetValue("CurrentSpecialPower", currentPowerName);

    OBROFENSaveData.Dico.SetValue("CombatFlags", (m_bFledFromCombat ? 1 : 0));
    
    OBROFENSaveData.Dico.SetValue("RecoveryStartHP", m_RecoveryStartHP);
    OBROFENSaveData.Dico.SetValue("ComaRecoveryTime", m_comaRecoveryTime);
    OBROFENSaveData.Dico.SetValue("ComaRecoveryTotalTime", ComaRecoveryTotalTime);
    OBROFENSaveData.Dico.SetValue("CharacterId", m_classLeveldata.Data.charId);
    OBROFENSaveData.Dico.SetValue("ID", m_classLeveldata.CharId);
    OBROFENSaveData.Dico.SetValue("FirstName", m_classLeveldata.FirstNameId);
    OBROFENSaveData.Dico.SetValue("LastName", m_classLeveldata.LastNameId);
    OBROFENSaveData.Dico.SetValue("Level", m_classLeveldata.Level);
    OBROFENSaveData.Dico.SetValue("InjuryChanceCounter", m_injuryChancePercentage);
    OBROFENSaveData.Dico.SetValue("QuestIdAcquired", m_questIdAcquired);
    OBROFENSaveData.Dico.SetValue("TimesUsed", TimesUsed);
    // The last-combat time is refreshed to now before being written as elapsed time.
    if (WasInCombat || IsInCombat)
    {
        m_lastTimeInCombat = MonoSingleton<App>.Instance.GameTimer.GetTime();
    }

    OBROFENSaveHelper.WriteElapsedTimeData("RecoveryOrInjuryElapsedTime", m_RecoveryOrInjuryStartTime);
    OBROFENSaveHelper.WriteElapsedTimeData("InjuryChanceElapsed", m_lastTimeInCombat);

    if (m_classLeveldata.Customisation != null)
    {
      OBROFENSaveData.Dico.SetValue("CustomisationId", m_classLeveldata.Customisation.Id);
      OBROFENSaveData.Dico.SetValue("BodyParts", m_classLeveldata.Customisation.SerializedBodyParts);
      OBROFENSaveData.Dico.SetValue("SkinTone", m_classLeveldata.Customisation.GetSkinToneName());
    }

    OBROFENSaveData.Dico.SetValue("DisableHPRecovering", DisableHPRecovering);

    // Equipment is saved only when it differs from the class default; with no ClassData nothing is
    // saved.
    bool hasPrimaryEq = m_classLeveldata.ClassData != null ? m_classLeveldata.ClassData.defaultPrimaryWeapon != m_classLeveldata.GetPrimaryEquipment() : false;
    bool hasSecondaryEq = m_classLeveldata.ClassData != null ? m_classLeveldata.ClassData.defaultSecondaryWeapon != m_classLeveldata.GetSecondaryEquipment() : false;

    OBROFENSaveData.Dico.SetValue("HasPrimaryEquipment", hasPrimaryEq);
    OBROFENSaveData.Dico.SetValue("HasSecondaryEquipment", hasSecondaryEq);

    if (hasPrimaryEq)
      OBROFENSaveData.Dico.SetValue("PrimaryEquipment", m_classLeveldata.GetPrimaryEquipment().id);

    if (hasSecondaryEq)
      OBROFENSaveData.Dico.SetValue("SecondaryEquipment", m_classLeveldata.GetSecondaryEquipment().id);
    OBROFENSaveData.Dico.SetValue("WasInCombat", m_wasInCombat);
    OBROFENSaveData.Dico.SetValue("IsInCombat", m_isInCombat);
    OBROFENSaveData.Dico.SetValue("IsCaptured", m_captured);
    OBROFENSaveData.Dico.SetValue("PreviousClass", (int)m_previousClass);
    OBROFENSaveData.Dico.Pop();
  }

  /// <summary>
  /// Reads in the order needed to rebuild the data: equipment, customisation, names, power and XP,
  /// then builds CharacterCurrentData, then restores the remaining fields. Absent keys fall back to
  /// defaults.
  /// </summary>
  public void ReadSaveData(string key, int index)
  {
    OBROFENSaveData.Dico.Push(key, index);

    bool hasPrimaryEq = OBROFENSaveData.Dico.GetValue<bool>("HasPrimaryEquipment", false);
    bool hasSecondaryEq = OBROFENSaveData.Dico.GetValue<bool>("HasSecondaryEquipment", false);

    EquipmentItem primaryEq = hasPrimaryEq ? MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>(OBROFENSaveData.Dico.GetValue<string>("PrimaryEquipment", string.Empty)) : null;
    EquipmentItem secondaryEq = hasSecondaryEq ? MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>(OBROFENSaveData.Dico.GetValue<string>("SecondaryEquipment", string.Empty)) : null;

    string customisationId = OBROFENSaveData.Dico.GetValue<string>("CustomisationId", string.Empty);
    // An empty customisation ID means no customisation; body parts are stored as a colon-separated
    // list.
    CharacterCustomisationInstance customisationInstance = customisationId == string.Empty ? null : new CharacterCustomisationInstance(
                                      MonoSingleton<App>.Instance.GameDB.QueryCharacterCustomisation(customisationId),
                                      OBROFENSaveData.Dico.GetValue<string>("BodyParts", string.Empty).Split(':'),
                                      OBROFENSaveData.Dico.GetValue<string>("SkinTone", string.Empty));

    string id = OBROFENSaveData.Dico.GetValue<string>("ID", string.Empty);
    CharacterData data = MonoSingleton<App>.Instance.GameDB.QueryCharacterData(id);

    string firstName = OBROFENSaveData.Dico.GetValue<string>("FirstName", string.Empty);
    string lastName = OBROFENSaveData.Dico.GetValue<string>("LastName", string.Empty);

    // When FirstName is absent or empty, the "Name" value becomes the first name and the last name
    // is left empty.
    if (string.IsNullOrEmpty(firstName))
    {
      firstName = OBROFENSaveData.Dico.GetValue<string>("Name", string.Empty);
      lastName = string.Empty;
    }
    // If the character data's name localises to a different string, it replaces the saved names.
    if (data != null && StringLocalisation.Localise(data.name) != data.name)
    {
      firstName = data.name;

      lastName = string.Empty;
    }

    string currentPowerName = OBROFENSaveData.Dico.GetValue<string>("CurrentSpecialPower", string.Empty);

    PowerDescription currentPower = MonoSingleton<App>.Instance.GameDB.QueryPowerDescription(currentPowerName);

    int level = OBROFENSaveData.Dico.GetValue<int>("Level", 1);

    // -1 marks a missing fraction, which is then derived from the absolute XP.
    float perc = OBROFENSaveData.Dico.GetValue<float>("XPPerc", -1);
    float XP = OBROFENSaveData.Dico.GetValue<float>("XP", 0.0f);

    float prevLevelXP = level > 1 ? MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats(level - 1).xpPerLevel : 0.0f;
    float nextLevelXP = MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats(level).xpPerLevel;
                        
    if (perc == -1)
      perc = (XP - prevLevelXP) / (nextLevelXP - prevLevelXP);

    // XP is rebuilt from the fraction against the current level table. Example: 0.5 at level 3
    // with thresholds 300 and 500 gives 400.
    XP = (nextLevelXP - prevLevelXP) * perc + prevLevelXP;

    m_classLeveldata = new CharacterCurrentData(id, firstName, lastName,
      MonoSingleton<App>.Instance.GameDB.QueryCharacterData(OBROFENSaveData.Dico.GetValue<string>("CharacterId", string.Empty)),
                                                customisationInstance,
      level,
      (ECharacterClass)OBROFENSaveData.Dico.GetValue<int>("ClassType", 0),
      primaryEq, secondaryEq, currentPower, XP, 1.0f);

    // Raises XP to at least the previous level's threshold so the character is not below the start
    // of its level.
    if (m_classLeveldata.Level > 1)
    {
      CharacterLevelStatsData previousdata = MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats(m_classLeveldata.LevelStatsData.level - 1);

      if (m_classLeveldata.XP < previousdata.xpPerLevel)
      {
        m_classLeveldata.XP = previousdata.xpPerLevel;
      }
    }

    m_classLeveldata.CurrentHealth = OBROFENSaveData.Dico.GetValue<int>("Health", 0);
    m_injuryChancePercentage = OBROFENSaveData.Dico.GetValue<float>("InjuryChanceCounter", 0.0f);
    m_questIdAcquired = OBROFENSaveData.Dico.GetValue<int>("QuestIdAcquired", m_questIdAcquired);
    m_timesUsed = OBROFENSaveData.Dico.GetValue<int>("TimesUsed", m_timesUsed);

    m_lastTimeInCombat = OBROFENSaveHelper.ReadElapsedTimeData("InjuryChanceElapsed", "InjuryChanceTime", false);
    m_RecoveryOrInjuryStartTime = OBROFENSaveHelper.ReadElapsedTimeData("RecoveryOrInjuryElapsedTime", "RecoveryOrInjuryTime", false);

    m_HouseID = OBROFENSaveData.Dico.GetValue<uint>("HouseID", 0);
    // Only bit 0 of the combat flags is used.
    m_bFledFromCombat = (OBROFENSaveData.Dico.GetValue<int>("CombatFlags", 0) & 0x1) == 1;
    m_RecoveryStartHP = OBROFENSaveData.Dico.GetValue<int>("RecoveryStartHP", 0);
    m_comaRecoveryTime = OBROFENSaveData.Dico.GetValue<float>("ComaRecoveryTime",0);
    ComaRecoveryTotalTime = OBROFENSaveData.Dico.GetValue<float>("ComaRecoveryTotalTime", 0);
    DisableHPRecovering = OBROFENSaveData.Dico.GetValue<bool>("DisableHPRecovering", false);
    LevelUps = OBROFENSaveData.Dico.GetValue<int>("LevelUps", 0);

    m_wasInCombat = OBROFENSaveData.Dico.GetValue<bool>("WasInCombat", m_wasInCombat);
    m_isInCombat = OBROFENSaveData.Dico.GetValue<bool>("IsInCombat", m_isInCombat);
    m_captured = OBROFENSaveData.Dico.GetValue<bool>("IsCaptured", m_captured);
    m_previousClass = (ECharacterClass)OBROFENSaveData.Dico.GetValue<int>("PreviousClass", (int)ECharacterClass.Untrained);

    OBROFENSaveData.Dico.Pop();
  }

  public bool IsPlayingComaRecoveryAnim { get { return m_isPlayingComaRecoveryAnim; } }
  #endregion
    /// <summary>
    /// Gives the same result as GetMissingHealth.
    /// </summary>
    public int MissingHealth()
    {
        return GetFullHealth() - GetHealth();
    }

  #region CharacterInventoryLock
  /// <summary>
  /// Needs a class that can equip fighter gear and the character out of camp.
  /// </summary>
  public bool CanEquip()
  {
    return CharacterData.IsFighterEquipableClass() && !IsInCamp();
  }
  
  /// <summary>
  /// Matches by id against both slots.
  /// </summary>
  public bool IsAlreadyEquipping(EquipmentItem item)
  {
    return CharacterData.GetPrimaryEquipment().id == item.id || CharacterData.GetSecondaryEquipment().id == item.id;
  }
  
  /// <summary>
  /// The item's type must match the type of one of the character's equipped items, and when asked,
  /// the level requirement must be met; false whenever CanEquip fails.
  /// </summary>
  public bool CanUse(EquipmentItem item, bool checkRequiredLevel = false)
  {
    if(CanEquip())
    {
      bool hasReqLevel = checkRequiredLevel ? CharacterData.Level >= item.levelRequirement : true;
      return (CharacterData.GetPrimaryEquipment().type == item.type || CharacterData.GetSecondaryEquipment().type == item.type) && hasReqLevel;
    }
    else
    {
      return false;
    }
  }
  #endregion

    /// <summary>
    /// Only when there is no state machine or it is stateless, an Injured portrait on a character
    /// who is no longer critically injured requests Resting.
    /// </summary>
    public void Update()
    {
        if (m_StateMachine == null || m_StateMachine.IsStateless())
        {
            if (m_nextPortraitToCreate != PortraitType.Resting && m_currentPortraitType == PortraitType.Injured && !IsCriticallyInjured())
                m_nextPortraitToCreate = PortraitType.Resting;
        }
    }
}
