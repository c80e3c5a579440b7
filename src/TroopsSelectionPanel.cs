/*
 * Runs the troop selection menu shown before squads go on a mission. It lays out one SquadRow per
 * mission squad, explains what is still missing, and switches the raid and feed-all buttons on or
 * off. OnMenuLoaded reads the active mission, fills the army automatically and lays out the rows
 * through FeedPanelData; it then moves heroes so that each army squad index matches the panel row
 * recorded in m_selectedSquadIndices. While the menu is open, the panel listens to grid selection,
 * mission expiry and SquadSlot events, and any change to a squad rebuilds the rows through
 * FeedPanelData in resuming mode. Raid checks the army and either hands off to HookRaidButton or
 * moves on to ValidateRaid, sometimes through a confirm popup; ValidateRaid saves the selection
 * and starts combat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TroopsSelectionPanel : PanelContent 
{
	#region inspector members

    /// <summary>
    /// The valid colour goes with the default and requirement guidance from InfoString; the invalid
    /// colour goes with a slot's blocking message.
    /// </summary>
    [SerializeField]
    private Color m_infoValidColour = Color.clear;

    [SerializeField]
    private Color m_infoInvalidColour = Color.red;

    [SerializeField]
	private List<SquadRow> m_squadRows;

	[SerializeField]
	private VillagerSelectItem m_characterInfo;

    [SerializeField]
    private GameObject m_raidButton;

    [SerializeField]
    private GameObject m_inactiveRaidButton;

    [SerializeField]
    private GameObject m_feedAllButton;

    [SerializeField]
    private GameObject m_inactiveFeedAllButton;

    [SerializeField]
    private Transform m_raiderButtonQuestAnchor;

    [SerializeField]
    private Transform m_raiderButtonDynamicMissionAnchor;

    [SerializeField]
    private UILabel m_dynamicMissionLabel;

    [SerializeField]
    private GameObject m_questDifficultyContainer;

    [SerializeField]
    private UISprite m_questDifficultySlider;

    [SerializeField]
    private UILabel m_questDifficultyLabel;

    [SerializeField]
    private Color m_questSuccessColorVeryLow;

    [SerializeField]
    private Color m_questSuccessColorLow;

    [SerializeField]
    private Color m_questSuccessColorMedium;

    [SerializeField]
    private Color m_questSuccessColorHigh;

    #endregion


    #region private members

    /// <summary>
    /// Grid item currently selected in this panel, kept so that selecting another item can unselect
    /// it.
    /// </summary>
    private GridItem m_selectedItem;

    private MissionData m_currentMission;

    private string m_contextString;

    /// <summary>
    /// For each panel row, the army squad index that should hold that row's hero, or -1 while the
    /// row is unassigned. FeedPanelData fills it on load, and OnMenuLoaded then sets each entry to
    /// the row's own index.
    /// </summary>
    private int[] m_selectedSquadIndices;

    /// <summary>
    /// When true, Raid asks for confirmation before starting; UpdateQuestDifficultySlider sets it
    /// back to false.
    /// </summary>
    private bool m_showWarningMessage;

    static public Action<TroopsSelectionPanel> OnTroopSelectionPanelOpened;
    static public Action<TroopsSelectionPanel> OnTroopSelectionPanelCancelled;
    #endregion

    /// <summary>
    /// Depends on m_currentMission, which OnMenuLoaded sets.
    /// </summary>
    public bool IsArmyValid
    {
        get
        {
            return App.Instance.ArmyManager.IsArmyValid(m_currentMission);
        }
    }

    /// <summary>
    /// When set, Raid calls this instead of starting the raid, after the validity check and the
    /// removal of injured members.
    /// </summary>
    public Action<TroopsSelectionPanel> HookRaidButton
    {
        set;
        get;
    }

    /// <summary>
    /// Expects a non-negative rowIndex; indices past the last row return null.
    /// </summary>
    public SquadSlot GetHeroSquadSlot(int rowIndex)
    {
		if (rowIndex < m_squadRows.Count)
		{
			return m_squadRows[rowIndex].HeroSlot;
		}
		return null;
	}

	/// <summary>
	/// Indices past the last row count as inactive.
	/// </summary>
	public bool IsRowActive(int rowIndex)
	{
		if (rowIndex < m_squadRows.Count)
		{
			return m_squadRows[rowIndex].IsActive;
		}
		return false;
	}

    // PanelContent API
    // 
    protected override void OnMenuOpened()
    {
        // Each subscription made here is removed in OnMenuClosed, so the panel reacts to grid,
        // mission and slot events only while its menu is open.
        GridItem.OnItemSelected += OnSelectItemEventHandler;
        GridItem.OnItemUnselected += OnItemUnselectedEventHandler;

        MissionManager.OnMissionTimeExpired += OnMissionTimeExpiredEventHandler;

        SquadSlot.OnInjuryRecovery += OnInjuryRecovery;
        SquadSlot.OnRefreshSquad += OnRefreshSquad;
    }

    protected override bool OnMenuClosed()
    {
        GridItem.OnItemSelected -= OnSelectItemEventHandler;
        GridItem.OnItemUnselected -= OnItemUnselectedEventHandler;

        MissionManager.OnMissionTimeExpired -= OnMissionTimeExpiredEventHandler;

        SquadSlot.OnInjuryRecovery -= OnInjuryRecovery;
        SquadSlot.OnRefreshSquad -= OnRefreshSquad;


        return base.OnMenuClosed();
    }

    protected override bool OnMenuLoaded()
    {
		// The mission comes from the level currently selected on the map; the rest of the panel
		// reads it through m_currentMission.
		m_currentMission = MapController.GetInstance().SelectedLevel.GetActiveMission().MissionData;

        // autofill (after the resuming)
        App.Instance.ArmyManager.AutoFillArmy(m_currentMission);

        // Every row starts unassigned at -1, and FeedPanelData records which army squad already
        // fits each row's hero class.
        m_selectedSquadIndices = new int[m_squadRows.Count];
        for (int i = 0; i < m_selectedSquadIndices.Length; i++)
        {
            m_selectedSquadIndices[i] = -1;
        }

        // Allign the desired heroes with the matching army squad
        FeedPanelData(m_currentMission.NumSquads, false);
        CharacterArmy army = App.Instance.ArmyManager.Army;

        for (int i = 0; i < m_selectedSquadIndices.Length; i++)
        {
            // A row whose matching army squad sits at another index gets that squad's hero set as
            // its own hero, and the row's squad is then refilled around it. For example, if row 0
            // recommends a class whose squad is army index 2, the hero of squad 2 becomes hero 0.
            // Rows at -1, or already at their own index, are left as they are.
            if (m_selectedSquadIndices[i] >= 0 && m_selectedSquadIndices[i] != i)
            {
                Character hero = army.GetHero(m_selectedSquadIndices[i]);

                // Make the swap
                App.Instance.ArmyManager.Army.SetHero(i, hero);
                if (hero != null)
                {
                    App.Instance.ArmyManager.AutoFillSquad(i, -1);
                }

            } 
            // All good so cache
            m_selectedSquadIndices[i] = i;
        }

        // Recomputes the success chance once the rows and heroes are in place.
        UpdateQuestDifficultySlider();

        if (OnTroopSelectionPanelOpened != null)
        {
            OnTroopSelectionPanelOpened(this);
        }

        return false;
    }

    /// <summary>
    /// Rebuilds the rows whenever the panel resumes, the same way a squad refresh event does.
    /// </summary>
    protected override void OnResume()
    {
        OnRefreshSquad();
    }

    // --------------

    /// <summary>
    /// Feeds the panel data.
    /// </summary>
    /// <param name="numSquads">Number squads.</param>
    /// <param name="resuming">If set to <c>true</c> resuming.</param>
    private void FeedPanelData(int numSquads, bool resuming)
    {
        // check if the current raider is valid and can raid.
        bool isArmyValid = App.Instance.ArmyManager.IsArmyValid(m_currentMission);
        // Raid and feed-all each have an active and an inactive button object, and exactly one of
        // each pair is shown.
        m_raidButton.SetActive(isArmyValid);
        m_inactiveRaidButton.SetActive(!isArmyValid);

        bool healthAvailable = CanHeal();
        m_feedAllButton.SetActive(healthAvailable);
        m_inactiveFeedAllButton.SetActive(!healthAvailable);

        // Set the default character to be at least one villager in the slots.
        string info;
        Color c = Color.black;
        // InfoString assigns both outputs.
        InfoString(out info, out c);
        m_characterInfo.Setup(info, c);

        CharacterArmy army = App.Instance.ArmyManager.Army;

        // Resuming rebuilds the rows from the army as it stands now, pairing each row with the
        // army squad of the same index. The first-load path below instead pairs rows with squads
        // by class and records each pairing in m_selectedSquadIndices.
        if (resuming)
        {
            for (int i = 0; i < m_squadRows.Count; i++)
            {
                SquadRow row = m_squadRows[i];

                // Rows with an index below numSquads are active; the rest are shown as inactive.
                bool isActive = (i < numSquads || (i < numSquads && m_currentMission.GetNumMembers(i) > 0));
                row.ShowAsActive(isActive);
                if (isActive)
                {
                    ECharacterClass cType = m_currentMission.GetHeroType(i);

                    List<Character> squad = army.GetSquad(i);

                    // A row without a mission hero class takes the class of its squad's first
                    // character.
                    if (cType == ECharacterClass.None && squad != null && squad.Count > 0)
                    {
                        cType = squad[0].GetCharacterClassType();

                    }
                    // The count of characters of this class is passed to the row together with the
                    // mission's member count, size restriction and required power.
                    int availableClasses = App.Instance.ArmyManager.GetNumOfClass(cType);


                    row.SetupSquadDisplay(i, cType, squad, availableClasses, m_currentMission.GetNumMembers(i), m_currentMission.squadSizeRestricted, m_currentMission.GetRequiredPower(i));

                }
            }
        }
        else
        {
            for (int i = 0; i < m_squadRows.Count; i++)
            {
                SquadRow row = m_squadRows[i];

                bool isActive = (i < numSquads || (i < numSquads && m_currentMission.GetNumMembers(i) > 0));
                row.ShowAsActive(isActive);
                if (isActive)
                {
                    // A row with a recommended hero class is tied to the army squad of that class.
                    ECharacterClass characerClassType = m_currentMission.GetRecomandedHeroType(i);

                    if (characerClassType != ECharacterClass.None)
                    {
                        int availableClasses = App.Instance.ArmyManager.GetNumOfClass(characerClassType);
                        List<Character> squad = army.GetSquad(characerClassType);

                        // The pairing is recorded only when the army has a squad for that class.
                        if (squad != null)
                        {
                            // Cache 
                            m_selectedSquadIndices[i] = army.GetSquadIndex(characerClassType);
                        }
                        row.SetupSquadDisplay(i, characerClassType, squad, availableClasses, m_currentMission.GetNumMembers(i), m_currentMission.squadSizeRestricted, m_currentMission.GetRequiredPower(i));

                    }
                    else
                    {
                        // Without a recommended class, the row takes the first panel index that is
                        // still unassigned (-1) and uses it as an army squad index. For example,
                        // with indices {2, -1, -1}, index 1 is chosen.
                        int availableSquadUnassigned = -1;
                        List<Character> squad = null;
                        for (int j = 0; j < m_selectedSquadIndices.Length; j++)
                        {
                            if (m_selectedSquadIndices[j] < 0)
                            {
                                availableSquadUnassigned = j;
                                break;
                            }
                        }

                        // If the chosen index is not a valid squad in the army, the row is skipped
                        // and SetupSquadDisplay is not called for it.
                        if (!army.IsSquadIndexValid(availableSquadUnassigned))
                        {
                            continue;
                        }

                        if (availableSquadUnassigned == -1)
                        {
                            squad = null;
                        }
                        else
                        {
                            // The class then comes from the mission's hero type at that index, or,
                            // if that is None, from the first character of the army squad at that
                            // index.
                            characerClassType = m_currentMission.GetHeroType(availableSquadUnassigned);

                            if (characerClassType == ECharacterClass.None)
                            {
                                // Try to load the squad that matches the current index
                                squad = army.GetSquad(availableSquadUnassigned);

                                if (squad != null && squad.Count > 0)
                                {
                                    characerClassType = squad[0].GetCharacterClassType();

                                }
                                // Cache 
                                m_selectedSquadIndices[availableSquadUnassigned] = army.GetSquadIndex(characerClassType);
                            }
                            else
                            {
                                // With a class, the squad is looked up by class, and the pairing
                                // is recorded only if that squad has members.
                                squad = army.GetSquad(characerClassType);

                                if (squad != null && squad.Count > 0)
                                {
                                    // Cache 
                                    m_selectedSquadIndices[availableSquadUnassigned] = army.GetSquadIndex(characerClassType);
                                }

                            }
                        }
                        int availableClasses = App.Instance.ArmyManager.GetNumOfClass(characerClassType);

                        row.SetupSquadDisplay(i, characerClassType, squad, availableClasses, m_currentMission.GetNumMembers(i), m_currentMission.squadSizeRestricted, m_currentMission.GetRequiredPower(i));
                    }
                }
            }

            // After the loop, rows from numSquads up to the third are set inactive.
            for (int i = numSquads; i < 3; i++)
            {
                m_squadRows[i].ShowAsActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the welcome text unless the mission is a quest and the army is invalid; then the
    /// first unmet requirement replaces it. The colour stays m_infoValidColour in every case.
    /// </summary>
    private void InfoString(out string str, out Color c)
    {
        str = StringLocalisation.Localise("STRING_VILLAGERS_SELECTION_TROOPS_WELCOME_INFO");
        c = m_infoValidColour;

        if (MapController.GetInstance().SelectedLevel.GetActiveMission().IsQuestMission && 
            IsArmyValid == false
        )
        {
            ECharacterClass unavailableChar = ECharacterClass.None;
            ECharacterClass unavailableCharClass = ECharacterClass.None;
            ECharacterClass mainCharType = ECharacterClass.None;
            PowerDescription missionSpecialPow = null;


            // Scans mission squads in order. The first non-null required power is kept, together
            // with the hero type of the squad it came from, to serve as the last fallback message.
            for (int i = 0; i < m_currentMission.NumSquads; ++i)
            {
                if(missionSpecialPow==null)
                {
                    missionSpecialPow = m_currentMission.GetRequiredPower(i);
                    mainCharType=m_currentMission.GetHeroType(i);
                }


                // A missing hero ends the scan at once, and its message outranks any squad found
                // short of members.
                if (App.Instance.ArmyManager.Army.GetHero(i) == null)
                {
                    if (unavailableChar == ECharacterClass.None)
                    {
                        unavailableChar = m_currentMission.GetHeroType(i);
                        break;
                    }
                }
                else if (App.Instance.ArmyManager.Army.GetSquadSize(i) < m_currentMission.GetNumMembers(i))
                {
                    // Only the hero type of the first squad that is short of members is kept.
                    if (unavailableCharClass == ECharacterClass.None)
                    {
                        unavailableCharClass = m_currentMission.GetHeroType(i);
                    }
                }
            }

            // Message priority is a missing hero first, then a squad short of members, then the
            // main hero's required special power.
            if (unavailableChar != ECharacterClass.None)
            {
                str = string.Format(StringLocalisation.Localise("STRING_TUTORIAL_MISSION_REQUIREMENTS3"), App.Instance.CharacterManager.GetHeroName(unavailableChar));
            }
            else if (unavailableCharClass != ECharacterClass.None)
            {
                string secondaryHeroClassName = App.Instance.CharacterManager.GetCharacterClassString(unavailableCharClass, true);
                str = string.Format(StringLocalisation.Localise("STRING_TUTORIAL_MISSION_REQUIREMENTS4"), secondaryHeroClassName);
            }
            else if(missionSpecialPow!=null)
            { 
                str = string.Format(StringLocalisation.Localise("STRING_TUTORIAL_MISSION_REQUIREMENTS10"),App.Instance.CharacterManager.GetHeroName(mainCharType),StringLocalisation.Localise(missionSpecialPow.powerNameString));
            }
        }
    }

	/// <summary>
	/// Selects a grid item from code and runs the same handling as a player selection.
	/// </summary>
	public void SelectItem(GridItem toBeSelected)
	{
		toBeSelected.SelectItem();
		OnSelectItemEventHandler(toBeSelected);
	}

    private void OnSelectItemEventHandler(GridItem selectedItem)
    {
		// The slot decides what is shown: a non-empty message from Selected appears in the invalid
		// colour, and otherwise the slot's character details appear. The previous selection is
		// unselected only after Selected has run on the new slot.
		SquadSlot currentSlot = selectedItem.gameObject.GetComponent<SquadSlot>();
		string message = currentSlot.Selected();

        if (m_selectedItem != null && m_selectedItem != selectedItem)
        {
            m_selectedItem.Unselect();
        }

        m_selectedItem = selectedItem;
		if (message != string.Empty)
		{
			m_characterInfo.Setup(message, m_infoInvalidColour);
		}
		else
		{
			m_characterInfo.Setup(currentSlot.Character);

			if(currentSlot.Character != null)
			{
				// A filled slot shows its character alone, with its current HP and no comparison
				// item.
				m_characterInfo.SetCompareItem(null);
				m_characterInfo.ShowCurrentHP(true);
			}
		}
    }

    private void OnItemUnselectedEventHandler(GridItem unselectedItem)
    {
        // Every unselection restores the slot's idle look, but the info text goes back to the
        // default only when the item leaving is the panel's own selection.
        SquadSlot currentSlot = unselectedItem.gameObject.GetComponent<SquadSlot>();
        currentSlot.Unselected();

        if (unselectedItem == m_selectedItem)
        {
            m_selectedItem = null;

            // Set the default character to be at least one villager in the slots. 
            string info;
            Color c = Color.black;
            InfoString(out info , out c);
            m_characterInfo.Setup(info, c);
        }
    }

    private void OnMissionTimeExpiredEventHandler(Mission m, MissionSlot slot)
    {
        // Mission Slot is a class that is not used by the current logic, so, only m is useful here. 
        if (m.MissionData == m_currentMission)          
        {
            // Only expiry of the mission this panel was opened for closes it: the menu goes back,
            // cancel listeners run and the map level is unselected.
            MenuManager.Instance.GoBack();

            if (OnTroopSelectionPanelCancelled != null)
            {
                OnTroopSelectionPanelCancelled(this);
            }

            MapController.GetInstance().UnselectCurrentLevel();
        }
    }

    private void OnInjuryRecovery(Character c)
    {
        // A recovered character can make the army valid or give the squad someone to heal, so both
        // button pairs and the success chance are refreshed; the slot has already rebuilt itself.
        bool isArmyValid = App.Instance.ArmyManager.IsArmyValid(m_currentMission);
        m_raidButton.SetActive(isArmyValid);
        m_inactiveRaidButton.SetActive(!isArmyValid);

        bool healthAvailable = CanHeal();
        m_feedAllButton.SetActive(healthAvailable);
        m_inactiveFeedAllButton.SetActive(!healthAvailable);

        UpdateQuestDifficultySlider();
    }

    private void OnRefreshSquad()
    {
        // Drops the selection and resets the info text before rebuilding the rows in resuming
        // mode, so no slot stays selected across the rebuild.
        if (m_selectedItem != null)
        {
            m_selectedItem.Unselect();
            m_characterInfo.Setup(StringLocalisation.Localise("STRING_VILLAGERS_SELECTION_TROOPS_WELCOME_INFO"), m_infoValidColour);
        }
        FeedPanelData(m_currentMission.NumSquads, true);
        UpdateQuestDifficultySlider();
    }

    protected override void Back()
    {
        // Saves the hero selection and clears each hero's forced special power, then unselects the
        // level and notifies cancel listeners before leaving the menu.
        App.Instance.ArmyManager.SaveHeroSelection();

        // reset the forced power on the heroes
        for (int i = 0; i < App.Instance.ArmyManager.Army.GetNumSquads(); ++i)
        {
            Character hero = App.Instance.ArmyManager.Army.GetHero(i);
            if (hero != null)
            {
                hero.CharacterData.SetForcedSpecialPower(null);
            }
        }

        MapController.GetInstance().UnselectCurrentLevel();
        
        if (OnTroopSelectionPanelCancelled != null)
        {
            OnTroopSelectionPanelCancelled(this);
        }

        base.Back();
    }

    // -------------------------------------
    // Raid
    // -------------------------------------

    private void Raid()
    {
        // Injured squad members are removed only once the army is valid, before either the hook or
        // the raid runs.
        if (App.Instance.ArmyManager.IsArmyValid(m_currentMission))
        {
            App.Instance.ArmyManager.RemoveInjuredSquadMembers();

            if (HookRaidButton != null)
            {
                HookRaidButton(this);
            }
            else
            {
                // With the warning flag set, the raid waits for the confirm popup, whose validate
                // callback calls ValidateRaid.
                if(m_showWarningMessage)
                { 
                    ConfirmPopup.ShowDefaultPopup(StringLocalisation.Localise("STRING_RAID"), 
                        StringLocalisation.Localise("STRING_WARNING_SUCCESS_CHANCE_TITLE"), 
                        StringLocalisation.Localise("STRING_WARNING_SUCCESS_CHANCE_DESC"),
                        OnPopupValidateRaid, null, false, true, false);

                }
                else
                {
                    ValidateRaid();
                }
            }
        }
    }

    // -------------------------------------

    private void FeedAll()
    {
        // Critically injured members are left out of the list passed to HealCharacters, and the
        // food cost it returns is then spent under the feed-all expenditure context.
        List<Character> squadsMembers = App.Instance.ArmyManager.Army.GetAllSquadsMembers();
        squadsMembers.RemoveAll((Character ch) => { return ch.IsCriticallyInjured(); });

        int costForFoodBoost = App.Instance.CharacterManager.HealCharacters(squadsMembers,
                                                                            App.Instance.LRPlayer.Currencies.Food, 1, null);
        
        App.Instance.LRPlayer.Currencies.SpendCurrency( Currencies.Type.Food, costForFoodBoost,
                                                        Currencies.ExpenditureContext.TroopSelectFeedAll,
                                                        "TroopSelectFeedAll", 0 );

        // check if we have to deactivate button?
        bool healthAvailable = CanHeal();
        // Food has just been spent, so the button pair is refreshed against the new stock.
        m_feedAllButton.SetActive(healthAvailable);
        m_inactiveFeedAllButton.SetActive(!healthAvailable);
    }

    private bool CanHeal()
    {
        // Healing is offered only when there is some food in stock and at least one squad member
        // who is not critically injured and is below full health.
        bool healthAvailable = App.Instance.LRPlayer.Currencies.Food > 0;
        return healthAvailable && RaiderNeedsHeal();
    }

    private bool RaiderNeedsHeal()
    {
        bool needsHeal = false;
        int numSquads = App.Instance.ArmyManager.Army.GetNumSquads();
        for( int squadIndex = 0; squadIndex < numSquads; squadIndex++ )
        {
            List<Character> squad = App.Instance.ArmyManager.Army.GetSquad(squadIndex);
            // Critically injured characters are skipped, matching what FeedAll leaves out. The
            // break leaves only the inner loop, so later squads are still scanned, but they cannot
            // change a true result.
            for( int characterIndex = 0; characterIndex < squad.Count; characterIndex++ )
            {
                Character character = squad[characterIndex];
                if( !character.IsCriticallyInjured() && !character.IsAtFullHealth() )
                {
                    needsHeal = true;
                    break;
                }
            }
        }
        return needsHeal;
    }

    private void OnPopupValidateRaid(ConfirmPopup popup)
    {
        ValidateRaid();
    }

    public void ValidateRaid()
    {
        // Saves the selection and sorts the squads, and captures the selected level before the
        // menus exit so it can be passed to CmdGoToCombat.
        App.Instance.ArmyManager.SaveHeroSelection();
        // Sort so that the heroes are always at the same place regardless of the order they were selected
        App.Instance.ArmyManager.Army.SortSquads();
        LevelMarker level = MapController.GetInstance().SelectedLevel;
        MenuManager.Instance.Exit();
        new CmdGoToCombat()
        {
            SelectedLevel = level
        }.Execute();

        // Afterwards every UICamera found is disabled, so NGUI stops handling input through them.
        UICamera[] cams = UICamera.FindObjectsOfType<UICamera>();
        foreach (var cam in cams)
        {
            cam.enabled = false;
        }
    }

    private void HealSelectedVillager()
    {
        // A critically injured character gets the coma recovery menu, filled with portrait,
        // description, name and a class and level subtitle. Any other character is fed directly
        // through CmdFeedVillager, and the success chance is then recalculated.
        if (m_characterInfo.Character.IsCriticallyInjured())
        {
            MenuData data = new MenuData ();
            
            data.TriggerGameObject = null;
            // we want the character portrait menu to be opened from the 
            // inventory list panel
            data.MenuDesc = GUIMenuDatabase.Instance.GUICharacterMenu;
            data.DataObject = m_characterInfo.Character;
            data.Portrait = m_characterInfo.Character.CharacterData.Data.frontEndPortrait;
            data.Desc = m_characterInfo.Character.CharacterData.Data.description;
            data.Title = m_characterInfo.Character.DisplayName;
            data.Subtitle = m_characterInfo.Character.CharacterData.ClassData.DisplayName + " " + InfoPanel.GetLevelString(m_characterInfo.Character.CharacterData.Level - 1);
            
            MenuManager.Instance.ShowMenu(MenuManager.eMenus.eHurryComaRecoveryMenu, data);
        }
        else
        {
            new CmdFeedVillager()
            {
                Character = m_characterInfo.Character,
                TriggerGameObject = m_characterInfo.Character.GetController().gameObject
            }.Execute();

            UpdateQuestDifficultySlider();
        }
    }

    private void UpdateQuestDifficultySlider()
    {
        // Stores the mission success chance on the player as QuestChanceOfSuccess and clears the
        // raid warning flag; the slider and label fields are not set here.
        m_showWarningMessage = false;

        float cte = App.Instance.MissionManager.CalculateMissionSuccessChance(m_currentMission);

        App.Instance.LRPlayer.QuestChanceOfSuccess = cte;
    }
}
