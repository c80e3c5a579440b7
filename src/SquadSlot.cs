/*
 * Drives one squad slot in the troop selection grid. It shows a character's portrait, a health bar
 * or a coma recovery bar, a restriction label and add and remove buttons, and it passes the
 * player's picks to listeners through events. SetupSlot fills the slot from a Character and builds
 * each bar prefab the first time it is needed, while Selected and Unselected switch buttons and
 * labels as the GridItem selection changes. Swap opens the villager picker and registers
 * OnCharacterSelectedEventHandler, which reports the choice through OnHeroSwapped or
 * OnCharacterSwapped and then unregisters itself. Update polls the character every frame to keep
 * the bars and overlay current, and rebuilds the slot when a critical injury ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SquadSlot : MonoBehaviour
{
    #region inspector members

    [SerializeField]
    private UITexture m_portraitTexture;

    [SerializeField]
    private UISprite m_classTexture;

    [SerializeField]
    private UILabel m_buttonText;

    [SerializeField]
    private UILabel m_restrictionLabel;

    [SerializeField]
    private Transform m_anchorHealth;

    [SerializeField]
    private Transform m_anchorInjured;

    [SerializeField]
    private Transform m_anchorSelect;

    [SerializeField]
    private GameObject m_swapButton;

    [SerializeField]
    private GameObject m_backButton;

    [SerializeField]
    private GameObject m_prefabHealth;

    [SerializeField]
    private GameObject m_prefabInjured;

    [SerializeField]
    private GameObject m_injuredOverlay;

    /// <summary>
    /// Marks a hero slot. Picks on a hero slot are reported through OnHeroSwapped instead of
    /// OnCharacterSwapped, and a required hero slot never shows its remove button.
    /// </summary>
    [SerializeField]
    private bool m_isHero;

    #endregion

    #region private members

    /// <summary>
    /// Both bars are instantiated by SetupSlot the first time they are needed and are only shown or
    /// hidden after that, so each slot holds at most one of each.
    /// </summary>
    private GameObject m_healthBar;

    private GameObject m_injuredBar;

    /// <summary>
    /// Fill child found under the health bar; its x scale is set to the character's normalised
    /// health.
    /// </summary>
    private Transform m_healthFilledSprite;

    /// <summary>
    /// Raised by OnCharacterSelectedEventHandler when a character is picked, and consumed by
    /// PlaySelectEffect so the swap effect plays once per pick.
    /// </summary>
    private bool m_playSelectEffect;

    /// <summary>
    /// Set by ShowAddButton and cleared by Clear. While it is set, Unselected brings back the add
    /// button instead of the restriction label.
    /// </summary>
    private bool m_showAddButton;

    /// <summary>
    /// Injury state seen at the last SetupSlot or Update, kept so that Update can spot the frame on
    /// which a coma ends.
    /// </summary>
    private bool m_isInjured;

    /// <summary>
    /// A slot is required by default; SetupSlot overwrites this value and Clear resets it to false.
    /// </summary>
    private bool m_slotRequired = true;

    #endregion

    private ECharacterClass m_characterType;

    private Character m_character;

    // ------------------------------------------------------------------
    // 
    //   Public Methods
    // 
    // ------------------------------------------------------------------

    #region public methods

    static public Action<Character> OnInjuryRecovery;
    static public Action OnRefreshSquad;
    public Action<Character> OnHeroSwapped;
    /// <summary>
    /// Receives the slot's previous character, the newly picked one (null on removal) and this
    /// slot.
    /// </summary>
    public Action<Character, Character, SquadSlot> OnCharacterSwapped;

    public ECharacterClass SlotType
    {
        get { return m_characterType; }
    }

    public Character Character
    {
        get { return m_character; }
    }

    public bool IsHero
    {
        get { return m_isHero; }
    }

    public bool IsSlotRequired
    {
        get { return m_slotRequired; }
    }

    public bool HasCharacter
    {
        get { return m_character!=null; }
    }

    public GameObject XButton
    {
        get { return m_backButton; }
    }

    public GameObject AddButton
    {
        get { return m_swapButton; }
    }

    public bool SlotRequired
    {
        get { return m_slotRequired; }
    }

    /// <summary>
    /// Rebuilds the slot's visuals for c, or for an empty slot when c is null; slotRequired decides
    /// whether an empty slot shows its restriction label. Both bars are hidden first, and then only
    /// the bar that matches the character's state is shown again.
    /// </summary>
    public void SetupSlot(Character c, bool slotRequired)
    {
        m_slotRequired = slotRequired;
        m_portraitTexture.enabled = (c != null);
        m_character = c;
        m_buttonText.text = StringLocalisation.Localise("STRING_TROOPS_SELECTION_ADD");
        // Cached so that Update can tell when this character leaves its critical injury.
        m_isInjured = (c != null && c.IsCriticallyInjured());
        GetComponent<GridItem>().Unselect();

        if(m_healthBar != null)
        {
            m_healthBar.SetActive(false);
        }

        if (m_injuredBar != null)
        {
            m_injuredBar.SetActive(false);
        }

        m_injuredOverlay.SetActive(c != null && c.IsCriticallyInjured());

        if (c != null)
        {
            // The effect plays only if a pick raised m_playSelectEffect, so refreshes that do not
            // follow a pick show no effect.
            PlaySelectEffect();
            m_classTexture.gameObject.SetActive(false);

            if (c.IsCriticallyInjured())
            {
                m_restrictionLabel.enabled = true;
                m_restrictionLabel.text = StringLocalisation.Localise("STRING_INFO_KO");
            
                if (m_injuredBar == null)
                {
                    m_injuredBar = Instantiate(m_prefabInjured) as GameObject;
                    m_injuredBar.transform.parent = m_anchorInjured;
                    m_injuredBar.transform.localScale = Vector3.one;
                    m_injuredBar.transform.localPosition = Vector3.down * 16;
                    m_injuredBar.layer = gameObject.layer;
                }
                m_injuredBar.SetActive(true);
                // Fraction of the recovery already done. For example, a total of 100 s with 25 s
                // left gives (100 - 25) / 100 = 0.75.
                float filledAmount = ((c.ComaRecoveryTotalTime - c.ComaRecoveryTime) / c.ComaRecoveryTotalTime);
                m_injuredBar.GetComponent<ProgressBar>().Set(filledAmount, c.ComaRecoveryTime);
                m_injuredBar.GetComponent<ProgressBar>().ForceShowLabel = true;
            }
            else
            {
                m_restrictionLabel.enabled = false;

                if (m_healthBar == null)
                {
                    m_healthBar = Instantiate(m_prefabHealth) as GameObject;
                    m_healthFilledSprite = m_healthBar.transform.Find("HealthBarFill");
                    m_healthBar.transform.parent = m_anchorHealth;
                    m_healthBar.transform.localScale = Vector3.one;
                    m_healthBar.transform.localPosition = Vector3.zero;
                } 
                m_healthBar.SetActive(true);
                // Only the x scale follows health, so the fill shrinks sideways while y and z keep
                // the prefab's values.
                m_healthFilledSprite.localScale = new Vector3(c.GetHealthNormalised(), m_healthFilledSprite.localScale.y, m_healthFilledSprite.localScale.z);
            }
            m_portraitTexture.mainTexture = c.m_portrait;

        }
        else
        {
            // An empty slot shows its restriction label only when the mission needs that slot
            // filled.
            m_restrictionLabel.enabled = slotRequired;

            m_restrictionLabel.text = StringLocalisation.Localise("STRING_REQUIRED");       
        }
    }

    /// <summary>
    /// Hides the class icon for ECharacterClass.None; otherwise the sprite comes from the game
    /// database entry for that class. SetupSlot hides this icon whenever it receives a character.
    /// </summary>
    public void SetCharacterClass(ECharacterClass classType)
    {
        m_characterType = classType;
        m_classTexture.gameObject.SetActive(classType != ECharacterClass.None);

        if (classType != ECharacterClass.None)
        {
            m_classTexture.spriteName = App.Instance.GameDB.QueryCharacterClass(classType).icon;
        }
    }

    /// <summary>
    /// Called when the slot becomes selected. It returns an empty string when the slot can be used,
    /// or a localised message when an empty slot with a class has no unused followers of that
    /// class; in that case the add button is hidden as well.
    /// </summary>
    public string Selected()
    {
        m_swapButton.SetActive( (m_character == null) );
        if (m_backButton != null) 
        {

            // The remove button appears only for a filled slot that is not a required hero slot,
            // that is, a non-hero slot or a hero slot whose m_slotRequired is false.
            m_backButton.SetActive( (m_character != null) && (m_isHero ==false || m_slotRequired ==false));	
            m_backButton.transform.Find( "Sprite" ).gameObject.SetActive( (m_character != null) && (m_isHero ==false || m_slotRequired ==false));			
							
        }

        if(m_character == null && m_characterType != ECharacterClass.None)
        {
            // Only empty slots that have a class look for candidates.
            List<Character> characters = App.Instance.ArmyManager.GetUnusedFollowersOfType(m_characterType);

            if(characters.Count == 0)
            {
                m_swapButton.SetActive(false);

                string charName = App.Instance.CharacterManager.GetCharacterClassString(m_characterType, true);

                return string.Format(StringLocalisation.Localise("STRING_TUTORIAL_MISSION_REQUIREMENTS5"), charName);
            }
        }

        // Reached by filled slots, slots without a class, and empty slots that have candidates;
        // the label stays hidden while the slot is selected.
        m_restrictionLabel.enabled = false;

        return string.Empty;
    }

    /// <summary>
    /// Hides the remove button and restores the unselected look. That is the add button if
    /// ShowAddButton was called, and otherwise the restriction label for an empty required slot or
    /// a critically injured character.
    /// </summary>
    public void Unselected()
    {
        if (m_backButton != null) 
        {
            m_backButton.SetActive(false);
            m_backButton.transform.Find( "Sprite" ).gameObject.SetActive(false);			
        }
        if (m_showAddButton)
        {
            m_swapButton.SetActive(true);
        }
        else
        {
            bool required = m_character == null && m_slotRequired;
            required = required || (m_character != null && m_character.IsCriticallyInjured());
            m_restrictionLabel.enabled = required;
        }
    }

    /// <summary>
    /// Empties the slot and makes it optional and classless. Any bars already instantiated stay in
    /// place, hidden, for reuse.
    /// </summary>
    public void Clear()
    {
        m_slotRequired = false;
        m_character = null;
        m_portraitTexture.enabled = false;
        m_restrictionLabel.enabled = false;
        m_characterType = ECharacterClass.None;
        m_showAddButton = false;
        GetComponent<GridItem>().Unselect();

        if (m_backButton != null) 
        {
            m_backButton.SetActive(false);
            m_backButton.transform.Find( "Sprite" ).gameObject.SetActive(false);			
        }
        
        if (m_healthBar != null)
        {
            m_healthBar.SetActive(false);
        }

        if (m_injuredBar != null)
        {
            m_injuredBar.SetActive(false);
        }

        m_injuredOverlay.SetActive(false);
    }

    public void ShowAddButton()
    {
        m_restrictionLabel.enabled = false;
        m_showAddButton = true;
        m_swapButton.SetActive(true);
    }

    #endregion

    // ------------------------------------------------------------------
    // 
    //   Private Methods
    // 
    // ------------------------------------------------------------------

    #region private methods

    private void PlaySelectEffect()
    {
        // Clears the flag before spawning, so a later SetupSlot does not replay the effect until
        // the next pick.
        if (m_playSelectEffect)
        {
            m_playSelectEffect = false;
            GameObject effect = Instantiate(FxManager.Instance.m_swapVillagerFX) as GameObject;
            effect.transform.parent = transform;
            effect.transform.localScale = Vector3.one;
            effect.transform.localPosition = Vector3.back * 2;
            // The effect is parented to the slot and destroyed two seconds after it spawns.
            GameObject.Destroy(effect, 2f);
        }
    }

    /// <summary>
    /// Opens the villager selection popup with this slot as its data, and points the popup's static
    /// selection callback at this slot so the pick comes back here. Since the callback is one
    /// static field, the slot that opened the popup most recently is the one that receives the
    /// pick.
    /// </summary>
    private void Swap()
    {
        MenuData newMenuData = new MenuData();

        newMenuData.DataObject = this;
        newMenuData.MenuDesc = GUIMenuDatabase.Instance.GUIVillagerSelectMenu;
        newMenuData.TriggerGameObject = this.gameObject;

        VillagerSelectPanelContent.OnCharacterSelected = OnCharacterSelectedEventHandler;

        MenuManager.Instance.ShowMenu(MenuManager.eMenus.ePopupMenu, newMenuData);
    }

    /// <summary>
    /// Opens the special powers menu for the slot's character; it reads m_character directly, so
    /// the slot must be filled.
    /// </summary>
    private void SelectSpecialPower()
    {
        MenuData data = new MenuData();
        data.DataObject = m_character;

        data.MenuDesc = GUIMenuDatabase.Instance.GUICharacterMenu;
        data.Portrait = m_character.CharacterData.Data.frontEndPortrait;
        data.TriggerGameObject = this.gameObject;

        MenuManager.Instance.ShowMenu(MenuManager.eMenus.eCharacterSpecialPowersMenu, data);
    }

    /// <summary>
    /// Reports a null pick, which clears a filled slot, then asks OnRefreshSquad listeners to
    /// rebuild the squad display.
    /// </summary>
    private void Remove()
    {
        OnCharacterSelectedEventHandler(null);
        if(OnRefreshSquad != null)
        {
            OnRefreshSquad();
        }
    }

    /// <summary>
    /// Do not instantiate the villager object used to swap, yourself...
    /// Send an event instead
    /// </summary>
    private void OnCharacterSelectedEventHandler(Character selChar)
    {
        // A null selChar means removal. Listeners receive null as the new character, the slot
        // clears itself afterwards if it held someone, and the static callback is reset so that
        // later popup picks no longer reach this slot.
        m_playSelectEffect = (selChar != null);

        if (m_isHero)
        {
            if(OnHeroSwapped != null)
            {
                OnHeroSwapped(selChar);
            }
        }
        else
        {
            if (OnCharacterSwapped != null)
            {
                OnCharacterSwapped(m_character, selChar, this);
            }
        }

        // Clear runs only after the listeners, so m_character still held the old character when it
        // was passed to OnCharacterSwapped.
        if (m_character != null && 
            selChar == null
        )
        {
            Clear();
        }

        VillagerSelectPanelContent.OnCharacterSelected = null;
        
    }

    /// <summary>
    /// Polls only while the slot holds a character.
    /// </summary>
    private void Update()
    {
        if (m_character != null)
        {
            m_injuredOverlay.SetActive(m_character != null && m_character.IsCriticallyInjured());

            // Hides the recovery bar as soon as the coma ends; the health bar appears once
            // SetupSlot runs below.
            if (m_injuredBar != null && m_injuredBar.gameObject.activeSelf && !m_character.IsCriticallyInjured())
            {
                m_injuredBar.SetActive(false);
            }

            // An active health bar takes precedence; the recovery bar is refreshed only when no
            // health bar is showing.
            if (m_healthBar != null && m_healthBar.activeSelf)
            {
                m_healthFilledSprite.localScale = new Vector3(m_character.GetHealthNormalised(), m_healthFilledSprite.localScale.y, m_healthFilledSprite.localScale.z);
            }
            else if (m_injuredBar != null && m_injuredBar.activeSelf)
            {
                float filledAmount = ((m_character.ComaRecoveryTotalTime - m_character.ComaRecoveryTime) / m_character.ComaRecoveryTotalTime);
                m_injuredBar.GetComponent<ProgressBar>().Set(filledAmount, m_character.ComaRecoveryTime);
            }

            // This happens when the Hero is out of danger and gets healed, we need to enable / disable some elements
            if (m_isInjured)
            {
                // m_isInjured still holds the previous frame's state, so this runs once, on the
                // first frame the recovery is seen. SetupSlot then rebuilds the slot with the
                // health bar, and OnInjuryRecovery lets the panel recheck raid validity.
                if (m_character.IsCriticallyInjured() == false)
                {
                    SetupSlot(m_character, m_slotRequired);

                    if(OnInjuryRecovery != null)
                    {
                        OnInjuryRecovery(m_character);
                    }
                }
            }
            // Updated after the check above so the next frame compares against this frame's state.
            m_isInjured = m_character.IsCriticallyInjured();

            // Picks up any change to the character's portrait.
            if (m_portraitTexture.mainTexture != m_character.m_portrait)
            {
                m_portraitTexture.mainTexture = m_character.m_portrait;
            }
        }
    }

    #endregion
}
