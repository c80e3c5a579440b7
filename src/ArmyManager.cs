/*
 * Builds and checks the player's squads for a mission on top of a single CharacterArmy, in which
 * each squad holds its hero at index 0 and its followers after that. Candidate heroes and
 * followers come from the global character table, less anyone already placed in a squad.
 * AutoFillArmy clears the army and sorts the candidates. It fills the unclassed slots of the
 * mission's recommended list from the classes stored by SaveHeroSelection, then gives each squad a
 * matching hero and followers of the same class. IsArmyValid and RemoveInjuredSquadMembers then
 * check or prune the result against injuries, required member counts and required powers.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArmyManager : MonoBehaviour {
    public int maxHeroSlots;
    public int maxSquadSize;

    /// <summary>
    /// The Army property returns this live object, so callers change the same squads this manager
    /// fills and checks.
    /// </summary>
    private CharacterArmy m_army = new CharacterArmy();
    /// <summary>
    /// Holds one hero class per squad in squad order, with None for an empty squad.
    /// SaveHeroSelection rewrites it, and AutoFillArmy reads it to fill open recommended slots.
    /// </summary>
    private List<ECharacterClass> m_previousChoice = new List<ECharacterClass>();

    public CharacterArmy Army { get { return m_army; } }

    public void Clear() {
        m_army.Clear();
    }

    /// <summary>
    /// Checks every member of every squad, heroes included, and stops at the first critically
    /// injured one. An army with no squads returns false.
    /// </summary>
    public bool IsAnyoneKnockedOut() {
        for (int i = 0; i < m_army.GetNumSquads(); i++) {
            List<Character> squad = m_army.GetSquad(i);

            for (int j = 0; j < squad.Count; j++) {
                if (squad[j].IsCriticallyInjured())
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Copies the members of all squads, in squad order, into a new list, so adding to or removing
    /// from the result leaves the army unchanged.
    /// </summary>
    public List<Character> GetAllUsed() {
        List<Character> used = new List<Character>();
        for (int i = 0; i < m_army.GetNumSquads(); i++) {
            used.AddRange(m_army.GetSquad(i));
        }
        return used;
    }

    /// <summary>
    /// Collects non-hero characters of the given class that sit in no squad. Membership is a linear
    /// Contains test on the flattened army for each character. The result is sorted by SortChars,
    /// so fully healed and higher-level followers come first.
    /// </summary>
    public List<Character> GetUnusedFollowersOfType(ECharacterClass charClass) {
        List<Character> unused = new List<Character>();

        List<Character> used = GetAllUsed();

        Dictionary<uint, Character> characters = App.Instance.CharacterManager.Characters;
        foreach (Character ch in characters.Values) {
            if (!ch.IsHero() && ch.GetCharacterClassType() == charClass && !used.Contains(ch)) {
                unused.Add(ch);
            }
        }
        unused.Sort(SortChars);

        return unused;
    }


    /// <summary>
    /// ECharacterClass.None accepts heroes of every class. A hero must also be in the tree and in
    /// no squad. Unlike the follower list, this result is left in table order.
    /// </summary>
    public List<Character> GetUnusedHeros(ECharacterClass heroClass) {
        List<Character> unused = new List<Character>();

        List<Character> used = GetAllUsed();

        Dictionary<uint, Character> characters = App.Instance.CharacterManager.Characters;
        foreach (Character ch in characters.Values) {
            if (ch.IsHero() && !used.Contains(ch) && ch.IsInTree()) {
                if (heroClass == ECharacterClass.None || heroClass == ch.CharacterData.ClassData.name)
                    unused.Add(ch);
            }
        }

        return unused;
    }

    /// <summary>
    /// Appends the best unused followers of the hero's class to the squad's own list and returns
    /// that same list. The squad must already have a hero, because the hero's class picks the
    /// followers. maxMembers counts the hero, so at most maxMembers - 1 followers are added; with 3
    /// and five candidates, two are added. Adding also stops once the squad reaches maxSquadSize
    /// members, hero included. A value of -1 lifts only the first limit.
    /// </summary>
    public List<Character> AutoFillSquad(int squadIdx, int maxMembers = -1) {
        List<Character> unused = GetUnusedFollowersOfType(m_army.GetHero(squadIdx).GetCharacterClassType());
        unused.Sort(SortChars);

        List<Character> squad = m_army.GetSquad(squadIdx);
        for (int i = 0; i < unused.Count && (maxMembers == -1 || i < maxMembers - 1); i++) {
            squad.Add(unused[i]);
            if (squad.Count >= maxSquadSize)
                break;
        }

        return squad;
    }

    public void AutoFillArmy(MissionData mission) {
        // Starting from an empty army means any earlier selection is thrown away, including squads
        // the player built by hand.
        Clear();

        Dictionary<uint, Character> characters = App.Instance.CharacterManager.Characters;

        List<Character> unused = new List<Character>();
        List<Character> heros = new List<Character>();

        Character mcop = App.Instance.LRPlayer.MainCharacter;

        // Only characters that can fight become candidates. A captured hero has its class removed
        // once from the saved choices, so that class is not hoisted into a recommended slot below.
        foreach (Character ch in characters.Values) {
            if (ch.CanFight()) {
                if (ch.IsHero()) {
                    //add to list of possible heros
                    if(ch == mcop)
                        heros.Insert(0, ch);
                    else
                        heros.Add(ch);
                }
                else {
                    //prime possible squad members
                    unused.Add(ch);
                }
            }
            else if(ch.IsCaptured && ch.IsHero()) {
                //unsubscribe, just in case
                m_previousChoice.Remove(ch.GetCharacterClassType());
            }
        }

        //sort characters accordingly
        heros.Sort(SortHeroes);
        // Sorting by class can move the main character away from index 0, so it is taken out and
        // put back in front. That way it gets the first slot that accepts its class. Remove
        // returns false when the main character can't fight, and then nothing is inserted.
        if (heros.Remove(mcop))
            heros.Insert(0, mcop);
        // Sorting followers best-first means the loop below gives each squad the healthiest,
        // highest-level followers of its class.
        unused.Sort(SortChars);

        //find out recommended hero
        List<ECharacterClass> recommended = mission.GetRecommendedArmy();

        //hoist previous hero choice
        int previousIndex = 0;
        // Each None slot takes the next saved class not already in the list. For example,
        // recommended [Archer, None, None] with saved [Archer, Swordsman, Guardian] skips Archer,
        // puts Swordsman in slot 1 and Guardian in slot 2. previousIndex carries over between
        // slots, so a saved class is never offered twice.
        for (int i = 0; i < recommended.Count; i++) {
            if (recommended[i] == ECharacterClass.None) {
                for (; previousIndex < m_previousChoice.Count; previousIndex++) {
                    if (!recommended.Contains(m_previousChoice[previousIndex])) {
                        recommended[i] = m_previousChoice[previousIndex];
                        previousIndex++;
                        break;
                    }
                }
            }
        }

        // One squad is created per recommended entry, so a None slot that stays unfilled still
        // becomes a squad.
        m_army.CreateArmy(recommended.Count);

        for (int squadIndex = 0; squadIndex < m_army.GetNumSquads(); squadIndex++) {
            ECharacterClass rec = recommended[squadIndex];

            // Heroes are tried in sorted order. The first hero whose class matches, or any hero
            // for a None slot, takes the squad. If no hero fits, the squad stays empty.
            foreach (Character hero in heros) {
                if (rec == ECharacterClass.None || hero.GetCharacterClassType() == rec) {
                    //assign hero
                    int squadSize = 3;

                    if (mission.squadSizeRestricted) {
                        // Mission member counts include the hero. For example, 3 members gives 2
                        // followers, and a count of 0 gives -1, which is replaced by the default
                        // of 3.
                        squadSize = mission.GetNumMembers(squadIndex) - 1;
                        squadSize = (squadSize < 0) ? 3 : squadSize;
                    }

                    if (squadSize >= 0) {
                        m_army.SetHero(squadIndex, hero);
                        // The hero is bound to the power that the mission requires for this squad
                        // index.
                        hero.CharacterData.SetForcedSpecialPower(mission.GetRequiredPower(squadIndex));

                        //add squad members
                        for (int i = 0; i < unused.Count && squadSize > 0; i++) {
                            Character guy = unused[i];
                            if (guy.GetCharacterClassType() == hero.GetCharacterClassType()) {
                                m_army.AddCharacter(squadIndex, guy);
                                // Decrementing i after the removal keeps the follower that shifts
                                // into slot i from being skipped, and it keeps that follower from
                                // being offered to a later squad.
                                unused.RemoveAt(i--);
                                if (--squadSize == 0)
                                    break;
                            }
                        }
                    }

                    //remove hero so we dont can't pick it again
                    heros.Remove(hero);
                    // Breaking right after the removal ends the foreach, so the list is never
                    // enumerated after it has been changed.
                    break;
                }
            }

        }
    }

    /// <summary>
    /// Counts every hero in the tree, whether or not it is in a squad or able to fight.
    /// </summary>
    public int GetNumHeros() {
        int number = 0;

        Dictionary<uint, Character> characters = App.Instance.CharacterManager.Characters;
        foreach (Character ch in characters.Values) {
            if (ch.IsHero() && ch.IsInTree())
                number++;
        }

        return number;
    }

    /// <summary>
    /// Counts heroes and followers alike. ECharacterClass.None always yields 0.
    /// </summary>
    public int GetNumOfClass(ECharacterClass charClass) {
        int number = 0;

        if (charClass != ECharacterClass.None) {
            Dictionary<uint, Character> characters = App.Instance.CharacterManager.Characters;
            foreach (Character ch in characters.Values) {
                if (ch.GetCharacterClassType() == charClass)
                    number++;
            }

        }

        return number;
    }

    /// <summary>
    /// Returns true if the current squad selection can start the mission
    /// </summary>
    /// <returns></returns>
    public bool IsArmyValid(MissionData mission) {
        if (m_army.NoHeros())
            return false;

        // Walks the mission's squad count and reads army squads by the same index.
        for (int squadIndex = 0; squadIndex < mission.NumSquads; squadIndex++) {
            int membersRequired = mission.GetNumMembers(squadIndex);
            Character hero = m_army.GetHero(squadIndex);

            // A squad that requires members must have a hero who is not critically injured. An
            // injured hero fails the check even where no members are required.
            if (membersRequired > 0) {
                if (hero == null || hero.IsCriticallyInjured())
                    return false;
            }

            if (hero != null && hero.IsCriticallyInjured())
                return false;

            if (hero != null) {
                List<Character> followers = m_army.GetFollowers(squadIndex);

                int followersAlive = 0;
                foreach (Character ch in followers) {
                    if (!ch.IsCriticallyInjured())
                        followersAlive++;
                }

                // membersRequired counts the hero. For example, with 3 required and followers
                // [healthy, injured], only 1 follower is alive, which is less than 2, so the army
                // is rejected.
                if (followersAlive < membersRequired - 1)
                    return false;

                PowerDescription powerReq = mission.GetRequiredPower(squadIndex);
                // A power that the mission requires must exist in the player's inventory.
                if (powerReq != null && App.Instance.PlayerInventory.GetSpecialPower(powerReq.powerName) == null)
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// If a hero is critically injured, the whole squad is removed. For example, [injured hero, F1,
    /// F2] ends empty. Otherwise only the injured followers are dropped.
    /// </summary>
    public void RemoveInjuredSquadMembers() {
        int numSquads = m_army.GetNumSquads();

        for (int i = 0; i < numSquads; i++) {
            List<Character> squad = m_army.GetSquad(i);
            bool heroOut = false;

            for (int j = 0; j < squad.Count; j++) {
                if (heroOut || squad[j].IsCriticallyInjured()) {
                    m_army.RemoveCharacter(i, j);
                    if (j == 0)
                        heroOut = true;
                    // Stepping j back re-checks the member that shifted into the removed slot.
                    // After a hero removal this sets heroOut again at index 0, which keeps the
                    // sweep going.
                    j--;
                }
            }
        }
    }

    /// <summary>
    /// Replaces the saved choices with the current hero class of each squad, in squad order.
    /// </summary>
    public void SaveHeroSelection() {
        m_previousChoice.Clear();

        int numSquads = m_army.GetNumSquads();
        for (int i = 0; i < numSquads; i++) {
            List<Character> squad = m_army.GetSquad(i);
            m_previousChoice.Add(squad.Count > 0 ? squad[0].GetCharacterClassType() : ECharacterClass.None);
        }
    }

    /// <summary>
    /// Fully healed characters come first, otherwise higher level first; equal levels compare
    /// equal.
    /// </summary>
    public static int SortChars(Character a, Character b) {
        // Null entries sort after every real character, here and in SortHeroes.
        if (a == null && b != null)
            return 1;
        else if (b == null && a != null)
            return -1;
        else if (a == null && b == null)
            return 0;
        else {
            float aHealth = a.CharacterData.NormalisedHealth;
            float bHealth = b.CharacterData.NormalisedHealth;

            // The health test only wins when the faster character is exactly full. For example,
            // health 1.0 against 0.5 puts the full one first. Health 0.9 at level 5 against 0.5 at
            // level 3 falls through to level, and the level-5 character comes first.
            if (aHealth > bHealth && aHealth == 1f)
                return -1;
            else if (bHealth > aHealth && bHealth == 1f)
                return 1;
            else {
                if (a.CharacterData.Level > b.CharacterData.Level)
                    return -1;
                else if (a.CharacterData.Level < b.CharacterData.Level)
                    return 1;
                else
                    return 0;
            }
        }
    }

    /// <summary>
    /// Class order is Archer, Swordsman, Alchemist, Guardian; two heroes of the same class compare
    /// equal.
    /// </summary>
    public static int SortHeroes(Character a, Character b) {
        if (a == null && b != null)
            return 1;
        else if (b == null && a != null)
            return -1;
        else if (a == null && b == null)
            return 0;
        else {
            ECharacterClass aClass = a.GetCharacterClassType();
            ECharacterClass bClass = b.GetCharacterClassType();

            // Each class is tested on a and then on b, so whichever character has the earlier
            // listed class comes first. Two classes outside the four listed compare equal.
            if (aClass == bClass)
                return 0;
            else if (aClass == ECharacterClass.Archer)
                return -1;
            else if (bClass == ECharacterClass.Archer)
                return 1;
            else if (aClass == ECharacterClass.Swordsman)
                return -1;
            else if (bClass == ECharacterClass.Swordsman)
                return 1;
            else if (aClass == ECharacterClass.Alchemist)
                return -1;
            else if (bClass == ECharacterClass.Alchemist)
                return 1;
            else if (aClass == ECharacterClass.Guardian)
                return -1;
            else if (bClass == ECharacterClass.Guardian)
                return 1;
            else
                return 0;
        }
    }
}
