/*
 * Stores squads as a list of character lists: index 0 of each squad is its hero and later indices
 * are followers, and an empty squad has no hero. Most methods index the outer list directly, so an
 * out-of-range squad index throws. The exceptions are SetHero, which ignores it, and
 * IsSquadIndexValid, which tests it. GetSquad returns the live inner list, so callers that add to
 * it change the army.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterArmy {
    //first index for squad, subsequent for squad members, 1st follower, 2nd follower, etc.
    private List<List<Character>> m_army = new List<List<Character>>();

    /// <summary>
    /// Replaces all existing squads with numSquads empty ones.
    /// </summary>
    public void CreateArmy(int numSquads) {
        m_army.Clear();
        for (int i = 0; i < numSquads; i++)
            AddSquad();
    }

    public void Clear() {
        m_army.Clear();
    }

    /// <summary>
    /// Setting a hero empties the whole squad first, so its followers are dropped. A null hero
    /// leaves the squad empty.
    /// </summary>
    public void SetHero(int squadIndex, Character hero) {
        if (squadIndex < m_army.Count) {
            if (m_army[squadIndex].Count > 0)
                m_army[squadIndex].Clear();

            if (hero != null)
                m_army[squadIndex].Add(hero);
        }
    }

    public void RemoveSquad(int squadIndex) {
        m_army.RemoveAt(squadIndex);
    }

    public void AddSquad() {
        m_army.Add(new List<Character>());
    }

    public void SwapFollower(int squadIndex, Character oldGuy, Character newGuy) {
        List<Character> squad = m_army[squadIndex];
        // Starts at 1 so the hero is never swapped, and replaces only the first match. If there is
        // no match, nothing changes.
        for (int i = 1; i < GetSquadSize(squadIndex); i++) {
            if (squad[i] == oldGuy) {
                squad[i] = newGuy;
                return;
            }
        }
    }

    public void SetFollowerAtIdx(int squadIndex, int followerIdx, Character guy) {
        List<Character> squad = m_army[squadIndex];

        // An index at or past the end appends. For example, with 2 members and index 5, the
        // character lands at index 2. Index 0 overwrites the hero.
        if (followerIdx >= squad.Count) {
            squad.Add(guy);
        }
        else {
            squad[followerIdx] = guy;
        }
    }

    public int FindSquadIndex(Character dude) {
        for (int i = 0; i < m_army.Count; i++) {
            if (m_army[i].Contains(dude))
                return i;
        }
        return -1;
    }

    public void AddCharacter(int squadIndex, Character character) {
        if (character != null)
            m_army[squadIndex].Add(character);
    }

    public void RemoveCharacter(int squadIndex, Character character) {
        m_army[squadIndex].Remove(character);
    }

    public void RemoveCharacter(int squadIndex, int characterIndex) {
        m_army[squadIndex].RemoveAt(characterIndex);
    }

    /// <summary>
    /// Moves squads without a hero to the end, keeping their relative order and the order of the
    /// other squads.
    /// </summary>
    public void SortSquads() {
        List<List<Character>> armyBack = new List<List<Character>>();

        for (int i = 0; i < m_army.Count; i++) {
            if (GetHero(i) == null)
                armyBack.Add(m_army[i]);
        }

        foreach (List<Character> squad in armyBack) {
            m_army.Remove(squad);
            m_army.Add(squad);
        }
    }

    public int GetNumSquads() {
        return m_army.Count;
    }

    public int GetNumActiveSquads() {
        int activeSquads = 0;
        for (int i = 0; i < m_army.Count; i++) {
            if (GetHero(i) != null)
                activeSquads++;
        }
        return activeSquads;
    }

    public int GetSquadIndex(ECharacterClass squadClassType) {
        for (int i = 0; i < m_army.Count; i++) {
            Character hero = GetHero(i);

            if (hero != null && hero.GetCharacterClassType() == squadClassType)
                return i;
        }

        return -1;
    }

    public List<Character> GetSquad(ECharacterClass squadClassType) {
        int squadIndex = GetSquadIndex(squadClassType);
        if (squadIndex >= 0)
            return GetSquad(squadIndex);

        return null;
    }

    public bool IsSquadIndexValid(int squadIndex) {
        return squadIndex >= 0 && squadIndex < m_army.Count;
    }

    public List<Character> GetSquad(int squadIndex) {
        return m_army[squadIndex];
    }

    public int GetSquadSize(int squadIndex) {
        return m_army[squadIndex].Count;
    }

    public Character GetHero(int squadIndex) {
        List<Character> squad = m_army[squadIndex];
        if (squad.Count > 0)
            return squad[0];

        return null;
    }

    /// <summary>
    /// Returns true when every squad is empty, and also when there are no squads.
    /// </summary>
    public bool NoHeros() {
        foreach (List<Character> squad in m_army) {
            if (squad.Count > 0)
                return false;
        }
        return true;
    }

    public List<Character> GetFollowers(int squadIndex) {
        // Returns a new list of the members after the hero. The squad must not be empty, because a
        // count of -1 is rejected by GetRange.
        return m_army[squadIndex].GetRange(1, m_army[squadIndex].Count - 1);
    }

    public List<Character> GetAllSquadsMembers() {
        List<Character> both = new List<Character>();

        for (int i = 0; i < m_army.Count; i++) {
            both.AddRange(m_army[i]);
        }

        return both;
    }
}
