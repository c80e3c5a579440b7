/*
 * Keeps every character of the game in one dictionary keyed by numeric ID, and drives their
 * lifecycle, queries and player actions. Awake registers handlers for feed, select, equip and
 * hurry-out-of-coma commands, subscribes to dynamic mission events, and creates the shared naming
 * system. Characters are created by the Generate and Create methods, registered with AddCharacter,
 * and given avatars by InitialiseCharactersForTree or InitialiseCharactersForMap. They are then
 * ticked every frame from Update and LateUpdate. Most query methods filter the same dictionary by
 * location, class, hero status and capture state. The save methods write and read the characters
 * in the tree, in camp, building, or of the NPC class under the "Characters" key.
 */
using UnityEngine;
using JsonFx.Json;

using System.Collections.Generic;
using System.Linq;
using System;

public class CharacterManager : MonoBehaviour, ISavable
{
    public SkinTones SkinTonesFromUnity;
    public CharacterNames NamesFromUnity;
    public string[] heroesNames;

    public static Action<Character> OnCharacterFed;
    public static Action<Character, InventoryItem> OnCharacterEquipped = null;

    /// <summary>
    /// ID of the character returned by Wakaba; 0 is written when Wakaba is set to null, and the
    /// getter then returns null unless a character is stored under key 0.
    /// </summary>
    private uint m_wakabaCharID;
    /// <summary>
    /// Keys are each character's ID; AddCharacter and RemoveCharacter are the only writers in this
    /// class, and most queries and per-frame updates enumerate it.
    /// </summary>
    Dictionary<uint, Character> m_Characters = new Dictionary<uint, Character>();

    /// <summary>
    /// Static, so it is shared by every CharacterManager and replaced by the most recent Awake
    /// through CreateElements.
    /// </summary>
    private static CharacterNamingSystem s_NamingSystem;

    public static CharacterNamingSystem NamingSystem { get { return s_NamingSystem; } }

    public Dictionary<uint, Character> Characters { get { return m_Characters; } }

    /// <summary>
    /// Resets the character naming data.
    /// </summary>
    public void Reset()
    {
        // Works only after Awake has run CreateElements; before that the static naming system is
        // unassigned.
        NamingSystem.Reset();
    }

    /// <summary>
    /// Special character getter for an instance of the big tree boss character called wakaba
    /// </summary>
    public Character Wakaba
    {
        // Returns null when the stored ID is not a key in the dictionary, for example when the
        // setter was given a character that was never added.
        get { return GetCharacter(m_wakabaCharID); }
        set
        {
            if (value == null)
            {
                m_wakabaCharID = 0;
            }
            else
            {
                m_wakabaCharID = value.CharacterData.ID;
            }
        }
    }

    /// <summary>
    /// Registers the command and mission listeners and creates the naming system
    /// </summary>
    void Awake()
    {
        MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdFeedVillager.COMMAND_TYPE, FeedVillager);
        MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdSelectVillager.COMMAND_TYPE, SelectVillager);
        MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdEquipCharacter.COMMAND_TYPE, EquipCharacter);
        MonoSingleton<App>.Instance.CommandManager.AddCommandListener(CmdHurryComa.COMMAND_TYPE, CharacterHurryOutOfComa);

        MissionManager.OnMissionSpawned += OnDynamicMissionSpawned;
        MissionManager.OnMissionTimeExpired += OnDynamicMissionTimeExpired;

        // Runs after the listeners are registered, so the naming system exists before any
        // generation call that goes through GenerateCharacter with a random name policy.
        CreateElements();
    }

    private void OnDestroy()
    {
        // Mission unsubscription and the per-character OnDestroy calls come before the App check,
        // so they run even when the App singleton is already gone.
        MissionManager.OnMissionSpawned -= OnDynamicMissionSpawned;
        MissionManager.OnMissionTimeExpired -= OnDynamicMissionTimeExpired;

        foreach (KeyValuePair<uint, Character> entry in m_Characters)
        {
            Character current=entry.Value;
            current.OnDestroy();
        }

        // Command listeners can only be removed through the App, so that step is skipped when no
        // App instance remains.
        if (MonoSingleton<App>.Instance == null)
            return;

        MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdFeedVillager.COMMAND_TYPE, FeedVillager);
        MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdSelectVillager.COMMAND_TYPE, SelectVillager);
        MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdEquipCharacter.COMMAND_TYPE, EquipCharacter);
        MonoSingleton<App>.Instance.CommandManager.RemoveCommandListener(CmdHurryComa.COMMAND_TYPE, CharacterHurryOutOfComa);
    }

    void SetupInitialGame()
    {
        // Robin is added only once; a second call finds the existing entry by name hash and skips
        // generation.
        if (!CharacterExists("Robin"))
        {
            AddCharacter(GenerateCharacter("Robin"));
        }

        // CreateWakaba builds a new character each time it is called, but AddCharacter ignores it
        // if the ID is already stored.
        CreateWakaba();
    }

    public void InitialiseCharactersForTree(bool bIsFirstGame)
    {
        // On a first game the dictionary is seeded with Robin and Wakaba before the avatar loop,
        // so both get avatars in the same pass.
        if (bIsFirstGame == true)
            SetupInitialGame();

        foreach (KeyValuePair<uint, Character> entry in m_Characters)
        {
            Character current=entry.Value;

            // the big tree boss has a specialised avatar
            if (current.CharacterData.Data.charId == "Wakaba")
            {
                current.CreateAvatar(new WakabaAvatar(current));

            }
            // the trader has a specialised avatar
            else if (current.CharacterData.Data.charId == "Trader")
            {
                current.CreateAvatar(new TraderAvatar(current));
            }
            // create the basic avatar for all other characters
            else
            {
                current.CreateAvatar(new HumanAvatar(current));
                // Research stats are applied before the health check because they can change full
                // health; stored health is then clamped down so it never exceeds the new maximum.
                current.ApplyResearchStats();
                if (current.CharacterData.CurrentHealth > current.GetFullHealth())
                    current.CharacterData.CurrentHealth = current.GetFullHealth();
            }          
        }

        // In spectator mode with a pending friend gift, one raider picked uniformly at random
        // (captured heroes included, untrained villagers excluded) shows the gift collect bubble.
        if (SocialManager.Instance.IsSpectatorMode && SocialManager.Instance.PendingFriendGiftData != null)
        {
            List<Character> characters = ListRaiders(false);
            Character rnd = characters[UnityEngine.Random.Range(0, characters.Count)];
            rnd.ShowCharacterCollectBubble(CollectFxType.CharacterGift);
        }
    }
    
    public void InitialiseCharactersForMap()
    {

        // Unlike the tree setup, Wakaba and the Trader receive no avatar here; only the remaining
        // characters get a human avatar, clamped health, a refreshed portrait and map behaviour.
        foreach (KeyValuePair<uint, Character> entry in m_Characters)
        {
            Character current=entry.Value;

            // only the big tree boss, and the trader are specialised
            if (current.CharacterData.Data.charId != "Wakaba" && current.CharacterData.Data.charId != "Trader")
            {
                current.CreateAvatar(new HumanAvatar(current));
                current.ApplyResearchStats();
                if (current.CharacterData.CurrentHealth > current.GetFullHealth())
                    current.CharacterData.CurrentHealth = current.GetFullHealth();

                current.RefreshCharacterPortrait();
                current.InitialiseMapBehaviour();
            }
        }
    }


    public void InitialiseCharactersBehaviour(bool bIsFirstGame)
    {
        if (bIsFirstGame == true)
        {
            // On a first game Robin, created by SetupInitialGame, is moved into the building at
            // graph position 0, which is cast to House.
            Character robin = GetCharacter("Robin");
            Building house = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingFromPos(0);
            robin.MoveIntoHouse((House)house);
        }

        // The first character whose InitiateBehaviour returns true is started with angle 0; after
        // that, angle holds the combat rule value and is passed to every later character, and it
        // is not reassigned while it stays at or above float.Epsilon.
        float angle = 0.0f; // To spread out characters if they are not in a house, used 0 to spread them
        foreach (Character c in Characters.Values)
        {
            if (c.InitiateBehaviour(angle) && angle < float.Epsilon)
                angle = MonoSingleton<App>.Instance.GameDB.Combat.Rules.DecreasedInjuredDropChance;
        }
    }

    /// <summary>
    /// Picks which character data to instantiate for a map region and returns a new character at
    /// the given level without adding it to the manager.
    /// </summary>
    public Character GenerateVillager(string regionID, int level, bool random, Gender gender = Gender.None)
    {
        MapRegionData RegionData = MonoSingleton<App>.Instance.GameDB.GetMapRegion(regionID);
        string characterDataID = string.Empty;

        // If the data doesn't specify what gender to generate us, use our class generator settings
        if (gender == Gender.None)
        {
            // A gender of None becomes Female or Male with one random boolean, so the
            // unique-villager filter and the default fallback always see a concrete gender.
            gender = (FGRandom.GetRandomBool() == true ? Gender.Female : Gender.Male);
        }

        if (random == false)
        {
            // specificVillagers is a colon-separated list of character data IDs; each ID becomes a
            // candidate only if no character with that name exists yet and its data gender
            // matches.
            string[] choices = RegionData.specificVillagers.Split(':');

            List<string> available = new List<string>();
            // Select a random unique hero and say that has been selected
            foreach (string choice in choices)
            {
                CharacterData current = MonoSingleton<App>.Instance.GameDB.QueryCharacterData(choice);
                if (!CharacterExists(choice) && current.gender == gender)
                    available.Add(choice);
            }

            // If there's some available, select one
            if (available.Count > 0)
            {
                // Picks uniformly from the candidates. For example, with "A:B:C", A already
                // present and only B female, a female request gives B.
                characterDataID = available[FGRandom.GetRandomIntExcludingMax(available.Count)];
            }
        }

        // Reached when random is true, or when no unique candidate is left; the region's default
        // villager for the chosen gender is used instead.
        if (characterDataID == string.Empty)
        {
            characterDataID = gender == Gender.Female ? RegionData.defaultFemaleVillager : RegionData.defaultMaleVillager;
        }

        return GenerateCharacter(level, characterDataID);
    }

    public Character GenerateCharacter(string characterDataName)
    {
        return GenerateCharacter(1, characterDataName);
    }

    /// <summary>
    /// Builds a Character from the named data at the given level but does not register it; callers
    /// must pass the result to AddCharacter.
    /// </summary>
    public Character GenerateCharacter(int charLevel, string characterDataName)
    {
        Character character = null;

        CharacterData data = MonoSingleton<App>.Instance.GameDB.QueryCharacterData(characterDataName);

        // Fixed-name data keeps its data charId and name as the character ID and name.
        string charID = data.charId;
        string name = data.name;
        string surname = string.Empty;

        // if this is a random name, keep making up random names until we get one that is unique
        if (data.namePolicy == NamePolicy.Random)
        {
            do
            {
                // For random names, the ID becomes the localised first name and surname joined by
                // a space; generation repeats until that string's hash is not already present, so
                // two random characters never share a stored name.
                NamingSystem.GenerateUniqueRandomName(data.gender, out name, out surname);

                charID = StringLocalisation.Localise(name) + " " + StringLocalisation.Localise(surname);

            } while ((CharacterExists(charID)));
        }

        // Customisation is looked up with the data charId, not the generated name, and always at
        // level 1, whatever level is passed in.
        CharacterCustomisation data2 = MonoSingleton<App>.Instance.GameDB.QueryCharacterCustomisation(data.charId, 1);
        CharacterCustomisationInstance data3 = new CharacterCustomisationInstance(data2);
		character = new Character(charID, name, surname, data, charLevel, data3);
        return character;
    }

    public void CreateWakaba()
    {
        Character character = null;

        CharacterData data = MonoSingleton<App>.Instance.GameDB.QueryCharacterData("Wakaba");
        string charID = data.charId;
        string name = data.name;

        character = new Character(charID, name, string.Empty, data);
        // The Wakaba ID is recorded before the character is stored; the Wakaba getter returns null
        // until AddCharacter completes.
        Wakaba = character;

        this.AddCharacter(character);
    }

    /// <summary>
    /// Builds and registers a Trader from its data and returns it; if a character with the same ID
    /// is already stored, the new one is returned but not kept in the dictionary.
    /// </summary>
    public Character CreateTrader()
    {
        Character character = null;

        CharacterData data = MonoSingleton<App>.Instance.GameDB.QueryCharacterData("Trader");
        string charID = data.charId;
        string name = data.name;

        character = new Character(charID, name, string.Empty, data);

        this.AddCharacter(character);

        return character;
    }

    /// <summary>
    /// Stores a character against its ID in this character manager.
    /// </summary>
    public void AddCharacter(Character c)
    {
        // Duplicate IDs are ignored silently, so the first character added under an ID is kept.
        if (!m_Characters.ContainsKey(c.ID))
        {
            m_Characters.Add(c.ID, c);
        }
    }

    public void RemoveCharacter(Character c)
    {
        if (m_Characters.ContainsKey(c.ID))
        {
            // The character is finalised before it leaves the dictionary; removing a character
            // that is not stored does nothing and does not finalise it.
            c.Finalise();
            m_Characters.Remove(c.ID);
        }
    }
    
    /// <summary>
    /// Retrieves a character associated with the given ID from this character manager.
    /// Returns null if no character was found with the specified ID.
    /// </summary>
    public Character GetCharacter(uint charId)
    {
        return m_Characters.ContainsKey(charId) ? m_Characters[charId] : null;
    }

    /// <summary>
    /// Retrieves a character associated with the given name from this character manager.
    /// Returns null if no character was found with the specified name.
    /// </summary>
    public Character GetCharacter(string strName)
    {
        // Hashes the name with CRC32 and looks up the result as an ID, so a name lookup succeeds
        // only when the stored ID equals that hash.
        return GetCharacter(new CRC32(strName));
    }

    /// <summary>
    /// Lists all characters in the tree (player controlled characters that are not in the camp). 
    /// </summary>
    public List<Character> GetAllTreeInhabitants(bool includeCaptured = false)
    {
        // Collects characters that are not in camp and not building, leaving out Wakaba and the
        // Trader, and leaving out captured characters unless includeCaptured is true.
        List<Character> characters = new List<Character>();

        foreach (KeyValuePair<uint, Character> entry in m_Characters)
        {
            Character character=entry.Value;
            if ((character.IsCaptured && includeCaptured == false) // Captured?
                || character.IsInCamp()
                || character.IsBuilder() // Is a builder
                || character.CharacterData.CharId == "Wakaba" // Is the Wakaba
                || character.CharacterData.CharId == "Trader") // Is the trader
            {
                continue;
            }
            characters.Add(character);
        }

        return characters;
    }

    public List<Character> GetHighestLevelCharacterOfEachClass(bool includeCaptured = false)
    {
        List<Character> highestLevelCharactersOfEachClass = new List<Character>();
        // Asks for the top character of every ECharacterClass value; a class with no qualifying
        // character adds nothing, so the result has at most one entry per enum value.
        Array enumArray = Enum.GetValues(typeof(ECharacterClass));

        for (int i = 0; i < enumArray.Length; ++i)
        {
            Character characterOfClass = GetHighestLevelCharacter(GetCharactersOfClass((ECharacterClass)enumArray.GetValue(i), includeCaptured));
            if(characterOfClass != null)
                highestLevelCharactersOfEachClass.Add(characterOfClass);
        }

        return highestLevelCharactersOfEachClass;
    }

    public Character GetHighestLevelCharacterInTree(bool includeCaptured)
    {
        return GetHighestLevelCharacter(GetAllTreeInhabitants(includeCaptured));
    }

    /// <summary>
    /// Returns null for an empty list. With tied levels the first one enumerated wins, because only
    /// a strictly higher level replaces the current pick.
    /// </summary>
    public Character GetHighestLevelCharacter(List<Character> characters)
    {
        Character highestLevelCharacter = null;

        foreach (Character character in characters)
        {
            if (highestLevelCharacter == null)
            {
                highestLevelCharacter = character;
            }
            else if (character.CharacterData.Level > highestLevelCharacter.CharacterData.Level)
            {
                highestLevelCharacter = character;
            }
        }

        return highestLevelCharacter;
    }

    public List<Character> GetCharactersOfClass(ECharacterClass characterClass, bool includeCaptured)
    {
        List<Character> characters = new List<Character>();
        
        foreach (KeyValuePair<uint, Character> entry in m_Characters)
        {
            Character character=entry.Value;

            // && binds tighter than ||, so includeCaptured only affects the capture test;
            // characters in camp or building are always excluded.
            if (character.IsCaptured && includeCaptured == false
                || character.IsInCamp()
                || character.IsBuilder()
                || character.GetCharacterClassType() != characterClass)
            {
                continue;
            }
            characters.Add(character);
        }

        return characters;
    }

    /// <summary>
    /// Returns true if a character with the given key exists in this manager.
    /// </summary>
    public bool CharacterExists(uint key)
    {
        // Same test as GetCharacter returning non-null, but without fetching the value.
        return m_Characters.ContainsKey(key);
    }

    /// <summary>
    /// Returns true if a character with the given name exists in this manager.
    /// </summary>
    public bool CharacterExists(string strName)
    {
        return CharacterExists(new CRC32(strName));
    }

    public void OnBuildingReplaceBegin(Building building)
    {
        // Forwards the start of a building replacement to every character that has an avatar;
        // characters without one are skipped.
        foreach (Character character in Characters.Values)
        {
            if (character.Avatar != null)
                character.Avatar.OnBuildingReplaceBegin(building);
        }
    }

    public void OnBuildingReplaceEnd(Building building)
    {
        foreach (Character character in Characters.Values)
        {
            if (character.Avatar != null)
                character.Avatar.OnBuildingReplaceEnd(building);
        }
    }

    /// <summary>
    /// Called when the tree environment is to be torn down, so we can fully destroy all the character views.
    /// </summary>
    public void FinaliseCharacters()
    {
        // Finalises every character but leaves them all in the dictionary, unlike RemoveCharacter.
        foreach (KeyValuePair<uint, Character> entry in m_Characters)
        {
            Character character=entry.Value;
            character.Finalise();
        }
    }

    public List<Character> ListCharactersOfClass(ECharacterClass classType, bool includeCampfire)
    {
        // The location test reduces to includeCampfire or not in camp; captured characters are
        // always excluded, whatever the flag.
        return m_Characters.Values.Where(c => c.GetCharacterClassType() == classType && (includeCampfire || (!includeCampfire && !c.IsInCamp())) && !c.IsCaptured).ToList();
    }

    public List<Character> ListUntrainedCharacters()
    {
        return m_Characters.Values.Where(c => c.CanTrain()).ToList();
    }

    public List<Character> ListCharactersTrainableAs(ECharacterClass TrainingClass, List<ECharacterClass> trainableClasses)
    {
        return m_Characters.Values.Where(c => !c.IsHero() && c.IsInTree() && !c.IsTraining() && !c.IsCriticallyInjured() && c.GetCharacterClassType() != TrainingClass && trainableClasses.Contains(c.GetCharacterClassType())).ToList();
    }

    public List<Character> ListRaiders(bool includeUntrained)
    {
        // Heroes come from the parameterless ListHeroesInTree, which includes captured heroes;
        // villagers are either all villagers in the tree or only the trained ones.
        return ListHeroesInTree().Concat(includeUntrained ? ListVillagersInTree() : ListTrainedVillagers()).ToList();
    }

    /// <summary>
    /// Returns a list of characters in the tree who can equip the given item's type.
    /// </summary>
    public List<Character> ListCharactersToEquip(EquipmentItem item)
    {
        // A character qualifies if either its primary or its secondary equipment slot has the same
        // type as the item, and it is in the tree, can equip, and is not captured.
        return m_Characters.Values.Where(c => c.IsInTree() && c.CanEquip() && !c.IsCaptured && (c.CharacterData.GetPrimaryEquipment().type == item.type || c.CharacterData.GetSecondaryEquipment().type == item.type)).ToList();
    }

    public List<Character> ListTrainedVillagers()
    {
        return m_Characters.Values.Where(c => c.IsInTree() && c.IsVillager() && !c.IsUntrained()).ToList();
    }

    public List<Character> ListVillagersInTree()
    {
        return m_Characters.Values.Where(c => c.IsInTree() && c.IsVillager()).ToList();
    }

    public List<Character> ListVillagersInCamp()
    {
        return m_Characters.Values.Where(c => c.IsInCamp() && !c.IsHero()).ToList();
    }

    public bool HasVillagersInCamp()
    {
        // Same test as ListVillagersInCamp, but it stops at the first match and builds no list.
        foreach (var kvp in m_Characters)
        {
            if (kvp.Value.IsInCamp())
            {
                if (!kvp.Value.IsHero())
                {
                    return true;
                }
            }
        }
        return false;
    }

    public List<Character> ListHeroesInCamp()
    {
        return m_Characters.Values.Where(c => c.IsInCamp() && c.IsHero()).ToList();
    }

    /// <summary>
    /// Get all heroes in the tree, optionally including captured ones
    /// </summary>
    /// <param name="includeCapturedHeroes">Whether to include captured heroes in the return</param>
    /// <returns>List of heroes</returns>
    public List<Character> ListHeroesInTree(bool includeCapturedHeroes)
    {
        return m_Characters.Values.Where(c => c.IsHero() && (!c.IsCaptured || includeCapturedHeroes) && c.IsInTree()).ToList();
    }

    /// <summary>
    /// List all heroes in the tree.
    /// </summary>
    public List<Character> ListHeroesInTree()
    {
        // Captured heroes are included.
        return ListHeroesInTree(true);
    }

    public List<EItemType> ListUnlockedEquipmentTypes()
    {
        List<EItemType> equipment = new List<EItemType>();
        // Adds the primary and secondary equipment types of every hero in the tree, captured ones
        // included, so each hero adds two entries and types can repeat.
        List<Character> heroes = ListHeroesInTree();

        for (int c = 0; c < heroes.Count; ++c)
        {
            equipment.Add(heroes[c].CharacterData.GetPrimaryEquipment().type);
            equipment.Add(heroes[c].CharacterData.GetSecondaryEquipment().type);
        }

        return equipment;
    }

    public int NumHeroesInTree(bool includeCapturedHeroes)
    {
        int heroCounter = 0;

        // Gives the same count as ListHeroesInTree(includeCapturedHeroes).Count without building a
        // list.
        foreach (var kvp in m_Characters)
        {
            Character c = kvp.Value;

            if (c.IsHero())
            {
                if (!c.IsCaptured || includeCapturedHeroes)
                {
                    if (c.IsInTree())
                        ++heroCounter;
                }
            }
        }
        return heroCounter;
    }

    /// <summary>
    /// Get the number of characters of the speciefied class
    /// </summary>
    public int NumCharacterOfClass(ECharacterClass charClass,bool includeCampfire)
    {
        int characterCount = 0;

        foreach (var kvp in m_Characters)
        {
            Character c = kvp.Value;

            if(c.GetCharacterClassType() == charClass)
            {
                // With includeCampfire true, every character of the class is counted wherever it
                // is, including in camp and captured.
                if (c.IsInTree() || includeCampfire)
                {
                    ++characterCount;
                }
            }
        }
        return characterCount;
    }

    public int AvailableHeroesInTree()
    {
        int heroCount = 0;

        // Counts heroes in the tree, captured ones included, for which CanFight returns true.
        List<Character> heroes = ListHeroesInTree();
        
        foreach (Character hero in heroes)
        {
            if(hero.CanFight())
            {
                heroCount++;
            }
        }
        return heroCount;
    }

    public void MoveCharactersInCanopy(Vector3 vOffset)
    {
        foreach (Character c in Characters.Values)
        {
            Building b = c.Avatar.GetCurrentBuilding();
            // Only characters whose current building sits at a canopy special location are moved;
            // the offset is added straight to the avatar controller's transform position.
            if (b != null && BuildingGraph.IsInCanopy((BuildingGraph.SpecialLocation)b.Location))
            {
                c.Avatar.Controller.transform.position += vOffset;
            }
        }
    }

    /// <summary>
    /// List all characters that are pathing too, at, or from the specified pathable.
    /// </summary>
    public List<Character> ListCharactersInteractingWithBuilding(Building b)
    {
        List<Character> active = new List<Character>();

        foreach (KeyValuePair<uint, Character> entry in m_Characters)
        {
            Character character=entry.Value;

            // Characters in camp or building are excluded, and so are residents of the building,
            // so the result holds visitors that are at it or pathing to it.
            if (character.IsInCamp() || character.IsBuilder())
            {
                continue; // Is a builder
            }

            if (character.GetHouse() == b)
            {
                continue; // his house
            }

            if (character.IsAtPathable(b) || character.IsPathingToPathable(b))
            {
                active.Add(character);
            }
        }
        return active;
    }

    public int NumVillagersOfClass(ECharacterClass charClass)
    {
        // Counts only villagers in the tree, using the class stored in the character data rather
        // than GetCharacterClassType.
        List<Character> villagers = ListVillagersInTree();
        int count = 0;

        foreach (Character v in villagers)
        {
            if (v.CharacterData.GetClass() == charClass)
            {
                ++count;
            }
        }

        return count;
    }

    public void PanicEveryone(float fPanicTime)
    {
        foreach (KeyValuePair<uint, Character> entry in m_Characters)
        {
            Character current=entry.Value;
            // Every stored character is told to panic for the same duration, including Wakaba and
            // the Trader.
            current.Panic(fPanicTime);
        }
    }

    /// <summary>
    /// A hero class counts as unlocked when the class data's hero character exists and is in the
    /// tree, even if captured; HasHeroClassInTree also requires that the hero is not captured.
    /// </summary>
    public bool IsHeroClassUnlocked(ECharacterClass classType)
    {
        CharacterClassData ccData = MonoSingleton<App>.Instance.GameDB.QueryCharacterClass(classType);
        Character character = GetCharacter(ccData.heroName);
        return character != null &&character.IsInTree();
    }

    public bool HasHeroClassInTree(ECharacterClass classType)
    {
        CharacterClassData ccData = MonoSingleton<App>.Instance.GameDB.QueryCharacterClass(classType);
        Character character = GetCharacter(ccData.heroName);
        return character != null ? character.IsInTree() && !character.IsCaptured : false;
    }

    public string GetHeroName(ECharacterClass classType)
    {
        CharacterClassData ccData = MonoSingleton<App>.Instance.GameDB.QueryCharacterClass(classType);
        return ccData.heroName;
    }

    /// <summary>
    /// This function is called by the CmdFeedVillager command. It calls
    /// the character's 'Heal' function with as much food as the player has, 
    /// and reduces the amount of stored food accordingly.
    /// </summary>
    public void FeedVillager(Command command)
    {
        CmdFeedVillager feedVillagerCmd = command as CmdFeedVillager;
        Character villager = feedVillagerCmd.Character;

        // Healing is the smaller of the missing health and the player's food. For example, 40
        // missing with 25 food heals 25 and spends 25 food; full health or no food gives 0 and
        // nothing happens.
        int availableHealing = villager.GetMissingHealth();
        availableHealing = Mathf.Min(availableHealing, MonoSingleton<App>.Instance.LRPlayer.Currencies.Food);

        // if player doesn't have enough food to feed the villager to the max, use what food he has left
        if (availableHealing != 0)
        {
            // RecoveryStartHP is raised by the same amount before Heal is called.
            villager.RecoveryStartHP += availableHealing;

            // Trigger the healing  blue health indicator and effect
            if (!MonoSingleton<App>.Instance.IsInState("Map"))
            {
                villager.m_StateMachine.PushEatingState();
                villager.GetController().ShowTreeHealthEffect(availableHealing);
            }
          
            MonoSingleton<SFXPlayer>.Instance.PlaySFX(ESFXEvent.Feed);

			villager.Heal(availableHealing);
            MonoSingleton<App>.Instance.LRPlayer.Currencies.SpendCurrency(Currencies.Type.Food, availableHealing, Currencies.ExpenditureContext.FeedCharacter, villager.CharacterData.Data.SwrveID, villager.CharacterData.Level);
            if (OnCharacterFed != null)
                OnCharacterFed(villager);
        }

    }

    /// <summary>
    /// This function is called by the CmdSelectVillager command. It selects the character,
    /// or its training building if the character is training.
    /// </summary>
    public void SelectVillager(Command command)
    {
        CmdSelectVillager cmdSelect = command as CmdSelectVillager;

        // If character is training, select tis training building instead
        if (cmdSelect.Character.IsTraining() && !SocialManager.Instance.IsSpectatorMode)
        {
            MonoSingleton<TreeManager>.Instance.BuildingGraph.SelectBuilding(cmdSelect.Character.TrainingBuilding);
        }
        else
        {
            cmdSelect.Character.Select(cmdSelect.ForceRadialMenu);
        }
    }

    /// <returns>Total amount of health used to heal</returns>
    public int HealCharacters(List<Character> characters, int availableHealAmount,float maxPercentage, Action<int, int> OnCharacterHealed)
    {
        // Each character's request is its missing fraction of max health, capped at maxPercentage
        // and rounded. For example, with max health 100, health fractions 0.5 and 0.9 and a cap of
        // 0.3, the requests are 30 and 10.
        int[] characterHealings = new int[characters.Count];

        int totalHealing = 0;

        for(int i = 0; i < characterHealings.Length; ++i)
        {
            float percentageToHeal = 1.0f - characters[i].GetHealthNormalised();

            //No more than the max healing
            if (percentageToHeal > maxPercentage)
                percentageToHeal = maxPercentage;

            characterHealings[i] = Mathf.RoundToInt(percentageToHeal * characters[i].CharacterData.MaxHealth);

            totalHealing += characterHealings[i];
        }

        // When requests exceed the budget, each is scaled by budget/total. With the example above
        // and a budget of 20, the proportion is 0.5, the heals become 15 and 5, and the returned
        // total is set to the budget rather than re-summed from the rounded shares.
        if(totalHealing>availableHealAmount)
        {
            //reduce proportionately
            float proportion = availableHealAmount / (float)totalHealing;

            for (int i = 0; i < characterHealings.Length; ++i)
            {
                characterHealings[i] = Mathf.RoundToInt(characterHealings[i]*proportion);
            }

            totalHealing = availableHealAmount;
        }

        for (int i = 0; i < characters.Count; ++i)
        {
            characters[i].Heal(characterHealings[i]);

            // The callback receives the character's index in the input list and the amount
            // actually applied.
            if (OnCharacterHealed != null)
                OnCharacterHealed(i, characterHealings[i]);
        }

        return totalHealing;
    }

    private void OnDynamicMissionSpawned(Mission mission, MissionSlot missionSlot)
    {
        // Builds a candidate pool according to who the mission allows; Wakaba and unknown values
        // leave it empty, so no character is attached.
        MissionData.allowedCharacters allowedCharacter = mission.AllowedCharacter;
        List<Character> raiders = ListRaiders(false);
        List<Character> charactersToRandomlyPickFrom = new List<Character>();

        switch (allowedCharacter)
        {
            case MissionData.allowedCharacters.AnyRaider:
                charactersToRandomlyPickFrom.AddRange(raiders);
                break;
            case MissionData.allowedCharacters.AnyVillager:
                charactersToRandomlyPickFrom.AddRange(ListVillagersInTree());
                break;
            case MissionData.allowedCharacters.Builder:
                // Builder, female and male candidates are drawn from the raiders list, not from
                // all villagers.
                charactersToRandomlyPickFrom.AddRange(raiders.Where(x => x.IsBuilder()));
                break;
            case MissionData.allowedCharacters.FemaleVillager:
                charactersToRandomlyPickFrom.AddRange(raiders.Where(x => x.Gender == Gender.Female));
                break;
            case MissionData.allowedCharacters.MaleVillager:
                charactersToRandomlyPickFrom.AddRange(raiders.Where(x => x.Gender == Gender.Male));
                break;
            case MissionData.allowedCharacters.Lucius:
                // Find returns null when the named hero is not among the raiders; RemoveAll below
                // drops such nulls.
                charactersToRandomlyPickFrom.Add(raiders.Find(x => x.CharacterData.Data.charId.Equals("Lucius")));
                break;
            case MissionData.allowedCharacters.Robin:
                charactersToRandomlyPickFrom.Add(raiders.Find(x => x.CharacterData.Data.charId.Equals("Robin")));
                break;
            case MissionData.allowedCharacters.Wakaba:
                break;
            default:
                break;
        }

        charactersToRandomlyPickFrom.RemoveAll(x => x == null);
        Character chosenCharacter;

        // Draws random candidates without replacement until one does not already show a dynamic
        // mission bubble; if the pool runs out, the mission keeps no associated character.
        do
        {
            if (charactersToRandomlyPickFrom.Count == 0)
            {
                chosenCharacter = null;
                break;
            }

            chosenCharacter = charactersToRandomlyPickFrom[UnityEngine.Random.Range(0, charactersToRandomlyPickFrom.Count)];
            charactersToRandomlyPickFrom.Remove(chosenCharacter);
        } while (chosenCharacter.GetActiveCollectPopupType()== CollectFxType.CharacterDynamicMissionBubble);
        
        if (chosenCharacter == null)
            return;

        // The character is linked to the mission even when the mission is active, but the bubble
        // is only shown for an inactive mission.
        mission.AssociatedCharacterID = chosenCharacter.CharacterData.ID;
        if (!mission.IsActive)
        {
            chosenCharacter.ShowCharacterCollectBubble(CollectFxType.CharacterDynamicMissionBubble);
        }
    }

    private void OnDynamicMissionTimeExpired(Mission m, MissionSlot missionSlot)
    {
        // Only a mission whose associated ID is still stored cancels that character's dynamic
        // mission; missions with no stored character are ignored.
        if (m_Characters.ContainsKey(m.AssociatedCharacterID))
        {
            Character c = m_Characters[m.AssociatedCharacterID];
            c.CancelCurrentDynamicMission();
        }
    }

    public void ShowCharacterCollectBubble(uint characterID,CollectFxType type)
    {
        if (m_Characters.ContainsKey(characterID))
        {
            m_Characters[characterID].ShowCharacterCollectBubble(type);
        }
    }

    public void CharacterHurryOutOfComa(Command command)
    {
        CmdHurryComa hurryComaCmd = command as CmdHurryComa;

        Character character = hurryComaCmd.character;

        // The amber cost is worked out even for a free hurry; it is only checked and spent when
        // FreeCost is false.
        int ambercost = MonoSingleton<App>.Instance.GameDB.ConvertHealCharacterMinutesToAmber(character);

        if (hurryComaCmd.FreeCost || MonoSingleton<App>.Instance.LRPlayer.Currencies.CanAffordToSpend(Currencies.Type.Amber, ambercost))
        {
            if (!hurryComaCmd.FreeCost)
            {
                // The spend is tagged with the troop-panel context on the map and with the tree
                // context elsewhere, along with the character's recovery time.
                MonoSingleton<App>.Instance.LRPlayer.Currencies.SpendCurrency(Currencies.Type.Amber,
                   ambercost,
                   MonoSingleton<App>.Instance.IsInState("Map") ?
                   Currencies.ExpenditureContext.TimeSkipHealTroopPanel : Currencies.ExpenditureContext.TimeSkipHealTree,
                   character.CharacterData.Data.SwrveID, character.CharacterData.Level, character.ComaRecoveryTime);
            }

            // Recovery completes only if the hurry was free or affordable; otherwise the command
            // has no effect.
            character.HurryCompleteInjuryRecovery();
        }
    }

    private void LateUpdate()
    {
        // Runs each character's LateUpdate once per frame, after all Update calls.
        foreach (KeyValuePair<uint, Character> entry in Characters)
        {
            entry.Value.LateUpdate();
        }
    }

    /// <summary>
    /// This function is called by the CmdEquipCharacter command. It equips the item
    /// on the character and updates the player's inventory.
    /// </summary>
    public void EquipCharacter(Command command)
    {
        CmdEquipCharacter cmdEquip = command as CmdEquipCharacter;

        if (cmdEquip != null && cmdEquip.Character != null && 
            cmdEquip.Item != null)
        {
            // Equip returns an item; when its category is not None it goes back into the player
            // inventory by ID.
            EquipmentItem item = cmdEquip.Character.Equip(cmdEquip.Item.m_itemData);

            if (item.equipmentItemCategory != EEquipmentItemCategory.None)
                MonoSingleton<App>.Instance.PlayerInventory.AddEquipmentItem(item.id,false);

            // The equipped inventory entry is removed if that exact instance is in the inventory;
            // otherwise the first entry with the same item data ID is removed instead.
            if (MonoSingleton<App>.Instance.PlayerInventory.EquipmentItems.Contains(cmdEquip.Item))
            {
                MonoSingleton<App>.Instance.PlayerInventory.RemoveEquipmentItem(cmdEquip.Item);
            }
            else
            {
                InventoryItem duplicate= MonoSingleton<App>.Instance.PlayerInventory.EquipmentItems.Find(x => x.m_itemData.id == cmdEquip.Item.m_itemData.id);
                if(duplicate != null)
                    MonoSingleton<App>.Instance.PlayerInventory.RemoveEquipmentItem(duplicate);
            }
            // Raised only when the command, character and item are all non-null, after the
            // inventory has been updated.
            if (OnCharacterEquipped != null)
                OnCharacterEquipped(cmdEquip.Character,cmdEquip.Item);
        }
    }

    private void CreateElements()
    {
        // Builds the naming system from the names set on this component and stores it in the
        // static field used by NamingSystem.
        s_NamingSystem = new CharacterNamingSystem(NamesFromUnity);
    }

    /// <summary>
    /// Generates an instance of the given hero
    /// </summary>
    private Character GenerateHero(string hero)
    {
        // generate an instance of the hero
        return GenerateCharacter(hero);
    }

    public Color GetToneColourFromString(string toneName)
    {
        //Find skin tone with the given name
        foreach (SkinTone tone in SkinTonesFromUnity.Tones)
        {
            if (tone.NameForReference == toneName)
            {
                // Tone components are stored on a 0 to 255 scale and divided by 255; for example
                // 255, 128, 0 gives about 1, 0.502, 0.
                return new Color(tone.TintColour.Red / 255f, tone.TintColour.Green / 255f, tone.TintColour.Blue / 255f);
            }
        }

        // An unknown tone name gives white, so tinting leaves colours unchanged.
        return new Color(1, 1, 1);
    }

    public string GetRandomSkintoneName()
    {
        // Picks an index below the tone count at random; an empty tone list leaves no valid index.
        int index = FGRandom.GetRandomIntExcludingMax(SkinTonesFromUnity.Tones.Count);

        return SkinTonesFromUnity.Tones[index].NameForReference;
    }

    /// <summary>
    /// This function returns a localized character class as a string.
    /// </summary>
    public string GetCharacterClassString(ECharacterClass type,bool plural)
    {
        // The key is STRING_CLASS_ plus the enum name in upper case, with S appended for the
        // plural; a value named X gives STRING_CLASS_X or STRING_CLASS_XS before localisation.
        string s = string.Format("STRING_CLASS_{0}", type.ToString().ToUpper());
        
        if(plural)
            s+="S";

        return StringLocalisation.Localise(s);
    }

	#region ISavable
    public string Key
    {
        get { return "Characters"; }
    }
    public void WriteSaveData(string key, int index)
    {
        // Everything written here goes under the pushed key and index until the matching Pop.
        OBROFENSaveData.Dico.Push(key, index);

        // Count number of characters to save
        int count = 0;
        // The count must use the same filter as the write loop below, because readers load exactly
        // NumCharacters entries at indices 0 to count-1.
        foreach (Character c in m_Characters.Values)
        {
            if (c.IsInTree() || c.IsInCamp() || c.IsBuilder() || c.CharacterData.GetClass() == ECharacterClass.NPC)
                ++count;
        }

        OBROFENSaveData.Dico.SetValue("NumCharacters", count);

        int i = 0;
        foreach (Character c in m_Characters.Values)
        {
            if (c.IsInTree() || c.IsInCamp() || c.IsBuilder() || c.CharacterData.GetClass() == ECharacterClass.NPC)
                c.WriteSaveData(c.Key, i++);
        }

        OBROFENSaveData.Dico.Pop();
    }
    public void ReadSaveData(string key, int index)
    {
        OBROFENSaveData.Dico.Push(key, index);

        // A missing count reads as 0, so no characters are loaded.
        int numChars = OBROFENSaveData.Dico.GetValue<int>("NumCharacters", 0);

        for (int i = 0; i < numChars; ++i)
        {
            Character character = new Character();
            // Each character reads its own data from slot i under its own key, then goes through
            // AddCharacter, so a saved ID that is already stored is dropped.
            character.ReadSaveData(character.Key, i);
            AddCharacter(character);

            // The Wakaba reference is restored by data ID so the Wakaba getter works after
            // loading.
            if (character.CharacterData.Data.charId == "Wakaba")
            {
                Wakaba = character;
            }
        }

        OBROFENSaveData.Dico.Pop();

    }
    #endregion

    /// <summary>
    /// Update all characters in the character manager.
    /// </summary>
    private void Update()
    {
        foreach (KeyValuePair<uint, Character> entry in Characters)
        {
            // Null entries are skipped; every other character is updated once per frame.
            if (entry.Value != null)
                entry.Value.Update();
        }
    }
}
