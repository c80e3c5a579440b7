/*
 * Fills one squad row of hero and follower slots from a character list, and writes the player's
 * swaps back to the army manager's army under this row's squad index. SetupSquadDisplay stores
 * that index, then sets up the hero slot, the required-power markers and each follower slot, with
 * lock, button and add-button state derived from the required and available counts. The swap
 * handlers update the army, and a hero change clears the follower slots and auto-fills the squad.
 * ShowAsActive fades and disables the row, and IsActive reads that same panel alpha back.
 */
using UnityEngine;
using System.Collections.Generic;

public class SquadRow : MonoBehaviour
{
    [SerializeField]
    private SquadSlot m_heroSlot;
    [SerializeField]
    private List<SquadSlot> m_squadSlots;
    [SerializeField]
    private GameObject m_goldFrame;
    [SerializeField]
    private GameObject m_bgCrosses;
    [SerializeField]
    private GameObject m_lockIcon;

    [SerializeField]
    private UISprite	   m_heroPower;
    [SerializeField]
    private GameObject     m_heroPowerSlot;
    [SerializeField]
    private GameObject     m_powerLockIcon;
    [SerializeField]
    private GameObject     m_powerSelectButton;
    [SerializeField]
    private GameObject     m_powerRedOverlay;

    /// <summary>
    /// Index of this row's squad in the army; it is set by SetupSquadDisplay and used by both swap
    /// handlers for every army update.
    /// </summary>
    private int m_squadIndex;

    public SquadSlot HeroSlot { get { return m_heroSlot; } }

    public void SetupSquadDisplay(int i, ECharacterClass characterClass, List<Character> squadMembers, int totalAvailable, int numRequired, bool restricted, PowerDescription requiredPower)
    {
        m_squadIndex = i;
        // Element 0 of squadMembers is the hero and followers start at element 1, so a null or
        // empty list means no hero and no followers.
        bool hasHero = squadMembers != null && squadMembers.Count > 0;
        bool needsAddButton = false;

        m_heroSlot.Clear();
        m_heroSlot.SetCharacterClass(characterClass);
        m_heroSlot.SetupSlot(hasHero ? squadMembers[0] : null, numRequired > 0);
        // Any earlier subscription is removed first, so repeated setups add the handler only once.
        m_heroSlot.OnHeroSwapped -= OnHeroSwapped;
        m_heroSlot.OnHeroSwapped += OnHeroSwapped;

        m_lockIcon.SetActive(numRequired > 0);

        m_powerLockIcon.SetActive(requiredPower != null);
        m_powerSelectButton.SetActive(requiredPower == null);

        // Marks a required power that the player's inventory lacks: it shows only when
        // requiredPower is set and GetSpecialPower returns null for its name.
        m_powerRedOverlay.SetActive(requiredPower != null && MonoSingleton<App>.Instance.PlayerInventory.GetSpecialPower(requiredPower.powerName) == null);

        // needsAddButton allows one add button per row; once the hero slot takes it, no follower
        // slot shows one.
        if (!hasHero && MonoSingleton<App>.Instance.ArmyManager.GetUnusedHeros(characterClass).Count > 0)
        {
            m_heroSlot.ShowAddButton();
            needsAddButton = true;
            m_heroPowerSlot.SetActive(false);
        }
        else if (m_heroSlot.Character != null)
        {
            m_heroPowerSlot.SetActive(true);
            m_heroPower.spriteName = m_heroSlot.Character.CharacterData.CurrentSpecialPower.iconName;
        }
        else
        {
            m_heroPowerSlot.SetActive(false);
        }

        bool hasMinion = MonoSingleton<App>.Instance.ArmyManager.GetUnusedFollowersOfType(characterClass).Count > 0;

        // The loop reuses i from 1, so follower slot i - 1 shows squadMembers[i]. With numRequired
        // 3 and restricted true, i = 1 and 2 stay open and i = 3 onward are restricted; a negative
        // numRequired turns restriction off.
        for (i = 1; i <= m_squadSlots.Count; ++i)
        {
            bool isRestricted = numRequired >= 0 && restricted && (i >= numRequired);
            Character squadMember = null;

            if (hasHero && i < squadMembers.Count && !isRestricted)
            {
                squadMember = squadMembers[i];
            }
            
            m_squadSlots[i - 1].Clear();
            m_squadSlots[i - 1].SetCharacterClass(characterClass);
            // Plain assignment replaces any earlier handler, so repeated setups do not stack it.
            m_squadSlots[i - 1].OnCharacterSwapped = OnCharacterSwapped;

            // Only slots below the larger of the two counts are set up; with totalAvailable 2 and
            // numRequired 0, only i = 1 loads.
            bool loadSlot = !isRestricted && i < Mathf.Max(totalAvailable, numRequired);
            if (loadSlot)
            {
                m_squadSlots[i - 1].SetupSlot(squadMember, i < numRequired);
            }

            // && binds tighter than ||, so the button needs a hero and an unrestricted slot, plus
            // either an available slot with no add button shown yet, or an empty slot with no
            // unused followers of this class.
            bool enableButton = m_heroSlot.HasCharacter && !isRestricted && (i < totalAvailable && !needsAddButton || (squadMember == null && !hasMinion));
            m_squadSlots[i - 1].GetComponent<UIButtonMessage>().enabled = enableButton;

            if (!needsAddButton && i < totalAvailable && squadMember == null && !isRestricted)
            {
                needsAddButton = true;
                m_squadSlots[i - 1].ShowAddButton();
            }
        }
    }

    public bool IsActive
    {
        get
        {
            UIPanelAlpha panelAlpha = GetComponent<UIPanelAlpha>();
            return panelAlpha.alpha >= 1f;
        }
    }

    public void ShowAsActive(bool isActive)
    {
        UIPanelAlpha panelAlpha = GetComponent<UIPanelAlpha>();
        panelAlpha.alpha = isActive ? 1f : 0.3f;
        m_goldFrame.SetActive(isActive);
        m_bgCrosses.gameObject.SetActive(!isActive);

        m_heroSlot.GetComponent<UIButtonMessage>().enabled = isActive;
        if (!isActive)
        {
            m_heroSlot.Clear();
            m_heroPowerSlot.SetActive(false);
        }

        // Follower slots are cleared in both states; the hero slot is cleared only when
        // deactivating.
        for (int i = 0; i < m_squadSlots.Count; ++i)
        {
            m_squadSlots[i].Clear();
            m_squadSlots[i].GetComponent<UIButtonMessage>().enabled = isActive;
        }
    }

    // 主机的交换
    private void OnHeroSwapped(Character hero)
    {
        if (hero != null)
        {
            m_heroPowerSlot.SetActive(true);
            m_heroPower.spriteName = hero.CharacterData.CurrentSpecialPower.iconName;
        }
        else
        {
            m_heroPowerSlot.SetActive(false);
        }

        MonoSingleton<App>.Instance.ArmyManager.Army.SetHero(m_squadIndex, hero);
        for (int i = 0; i < m_squadSlots.Count; ++i)
        {
            m_squadSlots[i].Clear();
        }
        // Auto-fill runs only for a non-null hero, after the army holds the new hero and the
        // follower slots are emptied.
        if (hero != null)
        {
            MonoSingleton<App>.Instance.ArmyManager.AutoFillSquad(m_squadIndex);
        }
    }

    private void OnCharacterSwapped(Character oldChar, Character newChar, SquadSlot slot)
    {
        CharacterArmy army = MonoSingleton<App>.Instance.ArmyManager.Army;
        // Either side may be null: filling an empty slot only adds, and emptying a slot only
        // removes.
        if (oldChar != null) { army.RemoveCharacter(m_squadIndex, oldChar); }
        if (newChar != null) { army.AddCharacter(m_squadIndex, newChar); }
    }
}
