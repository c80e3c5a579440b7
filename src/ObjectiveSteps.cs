/*
 * Defines objective steps that each watch game events for one goal. Activate subscribes handlers
 * to static events and OnDestroy removes those same handlers, so a destroyed step stops reacting.
 * Handlers test the goal and call StepFinished, and some also call StepUnfinished so a step can
 * fall back when its condition lapses. StepCompleteConditionMet reports the current state on
 * demand, and steps that only finish through an event return false there. SerialiseOut and
 * SerialiseIn write and read each step's parameters under fixed keys, with defaults when a key is
 * missing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using FullInspector;


/// <summary>
/// Obj representing getting a character to a specific level
/// </summary>
public class LevelVillagerStep : ObjectiveStepBase {
    private int m_numOfClass;
    private int m_level;
    private List<ECharacterClass> m_characterClass = new List<ECharacterClass>();

    public LevelVillagerStep() {}

    public override void Activate() {
		Character.OnLevelChanged += OnLeveledUp;
    }

    public override void OnDestroy() {
        Character.OnLevelChanged -= OnLeveledUp;
    }

    public override bool StepCompleteConditionMet() {
        int numOfGreatClass = 0;

        // Counts qualifying characters across all listed classes together. For example, with
        // classes [Archer, Swordsman], level 5 and a target of 3, two archers at level 6 and one
        // swordsman at level 5 make 3, so the step completes.
        foreach(ECharacterClass charType in m_characterClass) {
            List<Character> archers = App.Instance.CharacterManager.GetCharactersOfClass(charType, true);
            foreach (Character character in archers) {
                if (character.CharacterData.Level >= m_level)
                    numOfGreatClass++;
            }
        }

        return (numOfGreatClass >= m_numOfClass);
    }

    void OnLeveledUp(Character c) {
        // Only level changes of a listed class re-check, and a failed check can reopen the step.
        if (m_characterClass.Contains(c.GetCharacterClassType())) {
            if (StepCompleteConditionMet())
                StepFinished();
            else
                StepUnfinished();
        }
    }

    public override bool SerialiseOut(OBROFENDictionary dict, int index) {
        dict.SetValue("charLevel", m_level);
        dict.SetValue("numOfClass", m_numOfClass);
        dict.SetValue("numClasses", m_characterClass.Count);
        for (int i = 0; i < m_characterClass.Count; i++) {
            // Each class sits in its own indexed "class" scope, so the Push/SetValue/Pop order
            // must match the reading loop in SerialiseIn.
            dict.Push("class", i);
                dict.SetValue("type", m_characterClass[i].ToString());
            dict.Pop();
        }

        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index) {
        base.SerialiseIn(dict, index);
        m_level = dict.GetValue<int>("charLevel", 1);
        m_numOfClass = dict.GetValue<int>("numOfClass", 3);

        // If nothing is stored, the step needs 3 characters at level 1 from a single class,
        // Archer. A stored name that isn't an ECharacterClass member makes Enum.Parse throw.
        int maxClasses = dict.GetValue<int>("numClasses", 1);
        for (int i = 0; i < maxClasses; i++) {
            dict.Push("class", i);
                string charType = dict.GetValue<string>("type", ECharacterClass.Archer.ToString());
                m_characterClass.Add((ECharacterClass) Enum.Parse(typeof(ECharacterClass), charType));
            dict.Pop();
        }
    }
}
/// <summary>
////// Obj representing equipping characters with items of a certain level
/// </summary>
public class EquipmentLevelStep : ObjectiveStepBase {
    private int m_itemLevel = 0;
    private bool m_primary = true;
    private bool m_secondary = false;
    private List<ECharacterClass> m_characterClass = new List<ECharacterClass>();

    public EquipmentLevelStep() { }
    public override void Activate() {
        base.Activate();
        CharacterManager.OnCharacterEquipped += OnCharacterEquipped;
    }

    public override void OnDestroy() {
        CharacterManager.OnCharacterEquipped -= OnCharacterEquipped;
    }

    /// <summary>
    /// Every character of every listed class must pass, and the first failure marks the step
    /// unfinished right here. That is why the equip handler only ever calls StepFinished.
    /// </summary>
    public override bool StepCompleteConditionMet() {
        foreach (ECharacterClass charType in m_characterClass) {
            List<Character> characters = App.Instance.CharacterManager.GetCharactersOfClass(charType, true);
            foreach (Character character in characters) {
                if (!CharacterMeetsLevelReq(character)) {
                    StepUnfinished();
                    return false;
                }
            }
        }

        return true;
    }

    void OnCharacterEquipped(Character c, InventoryItem item) {
        if (m_characterClass.Contains(c.GetCharacterClassType())) {
            if (StepCompleteConditionMet())
                StepFinished();
        }
    }

    bool CharacterMeetsLevelReq(Character c) {
        // A disabled slot passes automatically. With both slots enabled and item level 3, both
        // equipped items need a level requirement of at least 3.
        bool meetsPrimary = !m_primary || c.CharacterData.GetPrimaryEquipment().levelRequirement >= m_itemLevel;
        bool meetsSecondar = !m_secondary || c.CharacterData.GetSecondaryEquipment().levelRequirement >= m_itemLevel;
        return (meetsPrimary && meetsSecondar);
    }

    public override bool SerialiseOut(OBROFENDictionary dict, int index) {
        dict.SetValue("primary", m_primary);
        dict.SetValue("secondary", m_secondary);
        dict.SetValue("itemLevel", m_itemLevel);

        dict.SetValue("numClasses", m_characterClass.Count);
        for (int i = 0; i < m_characterClass.Count; i++) {
            dict.Push("class", i);
                dict.SetValue("type", m_characterClass[i].ToString());
            dict.Pop();
        }

        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index) {
        m_primary = dict.GetValue<bool>("primary", true);
        // When the key is missing, the secondary-slot requirement is turned on, even though the
        // field starts off false.
        m_secondary = dict.GetValue<bool>("secondary", true);
        m_itemLevel = dict.GetValue<int>("itemLevel", 0);

        int maxClasses = dict.GetValue<int>("numClasses", 1);
        for (int i = 0; i < maxClasses; i++) {
            dict.Push("class", i);
            string charType = dict.GetValue<string>("type", ECharacterClass.Archer.ToString());
            m_characterClass.Add((ECharacterClass) Enum.Parse(typeof(ECharacterClass), charType));
            dict.Pop();
        }

        base.SerialiseIn(dict, index);
    }

}

/// <summary>
////// Obj representing selecting preset mission for player
/// </summary>
public class ReadinessStep : ObjectiveStepBase {
	int m_missionID;

    public ReadinessStep() {}
    public override void Activate() {
        base.Activate();
        TreeState.OnTreeEntered += CheckReadiness;

        Character.OnLevelChanged += OnCharacterBoosted;
        Character.OnCharacterHurryRecover += OnCharacterBoosted;
        CharacterManager.OnCharacterFed += OnCharacterBoosted;
        CharacterManager.OnCharacterEquipped += OnCharacterEquipped;
    }

    public override void OnDestroy() {
        TreeState.OnTreeEntered -= CheckReadiness;

        Character.OnLevelChanged -= OnCharacterBoosted;
        Character.OnCharacterHurryRecover -= OnCharacterBoosted;
        CharacterManager.OnCharacterFed -= OnCharacterBoosted;
        CharacterManager.OnCharacterEquipped -= OnCharacterEquipped;
    }

    public override bool StepCompleteConditionMet() {
		// The current quest mission's map location ID must parse as an integer, or int.Parse
		// throws.
		int currenrMission = int.Parse(App.Instance.MissionManager.CurrentQuestMission.MapLocationID);

		if(currenrMission == m_missionID)
		{
			// Checking readiness rebuilds the player's army with AutoFillArmy, replacing any
			// current selection, before the success chance is measured.
			MissionData mission = App.Instance.GameDB.GetQuestMission(m_missionID);

			//check how favourable player's chances on this mission are now
            App.Instance.ArmyManager.AutoFillArmy(mission);
			float chance = App.Instance.MissionManager.CalculateMissionSuccessChance(mission, true);

			// The step completes at a chance of 0.75 or more. A current mission ID past the target
			// also counts as ready; for example, a target of 4 with a current ID of 5 returns
			// true, while a current ID of 3 returns false.
			if(chance>=0.75f)
				return true;
		}
		else
        if (currenrMission > m_missionID)
            return true;
        return false;
    }

    void OnCharacterEquipped(Character c, InventoryItem item) {
        CheckReadiness();
    }

    void OnCharacterBoosted(Character c) {
        CheckReadiness();
    }

    void CheckReadiness() {
        // Events are handled only while the app is in the "Tree" state, so they are ignored
        // elsewhere.
        if (App.Instance.IsInState("Tree")) {
            if (StepCompleteConditionMet())
                StepFinished();
            else
                StepUnfinished();
        }
    }

	public override bool SerialiseOut(OBROFENDictionary dict, int index) {
        dict.SetValue("mid", m_missionID);
        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index) {
        m_missionID = dict.GetValue<int>("mid", 1);
        base.SerialiseIn(dict, index);
    }
}


/// <summary>
////// Obj representing reaching a certain fame level
/// </summary>
public class FameProgressStep : ObjectiveStepBase {
    int m_fameLevel;

    public FameProgressStep() { }

    public override void Activate() {
        LRPlayer.OnFameLevelUp += OnFameLevelUp;
    }

    public override void OnDestroy() {
        LRPlayer.OnFameLevelUp -= OnFameLevelUp;
    }

    public override bool StepCompleteConditionMet() {
        // Reaching or passing the stored fame level completes the step.
        return (m_fameLevel <= App.Instance.LRPlayer.FameLevel);
    }

    public override string Description {
        // The stored fame level fills the first placeholder of the base description.
        get { return string.Format(base.Description, m_fameLevel); }
    }

    void OnFameLevelUp(int level) {
        // A level-up below the target is ignored, because this handler only finishes the step.
        if (m_fameLevel <= level)
            StepFinished();
    }

    public override bool SerialiseOut(OBROFENDictionary dict, int index) {
        dict.SetValue("fameLevel", m_fameLevel);
        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index) {
        m_fameLevel = dict.GetValue<int>("fameLevel", 1);
        base.SerialiseIn(dict, index);
    }

}



/// <summary>
/// Obj representing collecting food
/// </summary>
public class CollectFoodStep : ObjectiveStepBase {

    public CollectFoodStep() { }

    public override void Activate() {
        TreeStructure.OnTreeFoodCollected += OnTreeFoodCollected;
    }

    public override void OnDestroy() {
        TreeStructure.OnTreeFoodCollected -= OnTreeFoodCollected;
    }

    public override bool StepCompleteConditionMet() {
        // Always false, so this step completes only through the collection event.
        return false;
    }

    void OnTreeFoodCollected(int amount) {
        //make sure there isn't any free food waiting to be collected...
        if (TreeManager.Instance.TreeStructure.GetNumActiveCollectables() == 0)
            StepFinished();
    }

}

/// <summary>
///////// Obj representing feeding all characters
////// </summary>
public class FeedAllRaidersStep : ObjectiveStepBase {

    public FeedAllRaidersStep() {}

    public override void Activate() {
        Character.OnCharacterHurryRecover += OnCheckCharacterHealths;
        CharacterManager.OnCharacterFed += OnCheckCharacterHealths;
        CharacterStateResting.OnCharacterExitRestingState += OnCheckCharacterHealths;
        TreeState.OnTreeEntered += OnCheckCharacterHealths;
        // Checks right away on activation, so a step that is already satisfied finishes without
        // waiting for an event.
        OnCheckCharacterHealths();
    }

    public override void OnDestroy() {
        Character.OnCharacterHurryRecover -= OnCheckCharacterHealths;
        CharacterManager.OnCharacterFed -= OnCheckCharacterHealths;
        CharacterStateResting.OnCharacterExitRestingState -= OnCheckCharacterHealths;
        TreeState.OnTreeEntered -= OnCheckCharacterHealths;
    }

    public override bool StepCompleteConditionMet() {
        return false;
    }

    /// <summary>
    /// The parameterless form serves the tree-entry event, the other the character events.
    /// </summary>
    void OnCheckCharacterHealths() { OnCheckCharacterHealths(null); }

    void OnCheckCharacterHealths(Character ch) {
        List<Character> characters = App.Instance.CharacterManager.ListRaiders(false);

        foreach (Character c in characters) {
            // One raider below full health reopens the step. If no raiders are listed, the step
            // finishes.
            if (!c.IsAtFullHealth()) {
                StepUnfinished();
                return;
            }
        }

        StepFinished();
    }
}

/// <summary>
////// Obj representing collecting an item of a certain level
/// </summary>
public class ResearchItemCollectedStep : ObjectiveStepBase {
    ECharacterClass m_charClass;
    EResearchStats m_stat;
    int m_levelReq = 0;

    public ResearchItemCollectedStep() { }

    public override void Activate() {
        ResearchCraftBuilding.OnResearchCollected += OnResearchCollected;
    }

    public override void OnDestroy() {
        ResearchCraftBuilding.OnResearchCollected -= OnResearchCollected;
    }

    public override bool StepCompleteConditionMet() {
        // Looks for a research item of the tracked stat for the class of each hero in the tree,
        // and completes on the first one whose craft level meets the requirement.
        List<Character> heroes = App.Instance.CharacterManager.ListHeroesInTree(true);
        for (int i = 0; i < heroes.Count; i++) {
            ResearchItem item = App.Instance.PlayerInventory.GetResearchItem(m_stat, heroes[i].GetCharacterClassType());
            if (item != null && item.craftLevel >= m_levelReq)
                return true;
        }
        return false;
    }

    public override string Description {
        // The description shows one more than the stored requirement; for example, a levelReq of 0
        // is shown as 1.
        get { return string.Format(base.Description, m_levelReq + 1); }
    }

    void OnResearchCollected(ResearchItem researchItem) {
        // EResearchStats.All accepts a collected item of any stat.
        if ((m_stat == EResearchStats.All || researchItem.statModified == m_stat)) {
            if (researchItem.craftLevel >= m_levelReq) {
                StepFinished();
            }
        }
    }

    public override bool SerialiseOut(OBROFENDictionary dict, int index) {
        dict.SetValue("stat", (int)m_stat);
        dict.SetValue("levelReq", m_levelReq);
        return base.SerialiseOut(dict, index);
    }

    public override void SerialiseIn(OBROFENDictionary dict, int index) {
        base.SerialiseIn(dict, index);
        // The stat is stored as its integer value and cast back to EResearchStats.
        m_stat = (EResearchStats)dict.GetValue<int>("stat", 8);
        m_levelReq = dict.GetValue<int>("levelReq", 0);
    }
}

/// <summary>
////// Obj representing completing a trade
/// </summary>
public class TradingPostStep : ObjectiveStepBase {

    public TradingPostStep() { }

    public override void Activate() {
        TradingPost.OnTradingPostUnlocked += OnTradingPostUnlocked;
        TradingPostItemController.OnSendRequest += OnSendRequest;
    }

    public override void OnDestroy() {
        TradingPost.OnTradingPostUnlocked -= OnTradingPostUnlocked;
        TradingPostItemController.OnSendRequest -= OnSendRequest;
    }

    public override bool StepCompleteConditionMet() {
        return false;
    }

	private void OnTradingPostUnlocked()
    {
		// Unlocking the trading post makes the owning objective viewable but does not finish the
		// step.
		Owner.SetViewable(true);
	}

    private void OnSendRequest(TradeRequest request, TradingPostItemController itemController) {
        // Only a request that can be submitted finishes the step.
        if (request.CanBeSubmitted)
            StepFinished();
    }
}


/// <summary>
////// Obj representing logging in with FB for first time
/// </summary>
public class FacebookLoginObjectiveStep : ObjectiveStepBase {

    public FacebookLoginObjectiveStep() { }

    public override void Activate() {
        ReconnectionProcess.OnGuestAccountSwitchedToFacebook += OnConnectedToFacebookFirstTime;
    }

    public override void OnDestroy() {
        ReconnectionProcess.OnGuestAccountSwitchedToFacebook -= OnConnectedToFacebookFirstTime;
    }

    public override bool StepCompleteConditionMet() {
        // Reports the current login state, so a player already logged in satisfies the step on
        // demand.
        return SocialManager.Instance.LoggedInWithFacebookAccount;
    }

    private void OnConnectedToFacebookFirstTime() {
        StepFinished();
    }

}

/// <summary>
////// Obj representing inviting a fb friend
/// </summary>
public class FacebookInviteStep : ObjectiveStepBase {

    public FacebookInviteStep() { }

    public override void Activate() {
        // StepFinished is subscribed directly, so any friend invite finishes the step.
        SocialBuilding.OnInvitedFriend += StepFinished;
    }

    public override void OnDestroy() {
        SocialBuilding.OnInvitedFriend -= StepFinished;
    }

    public override string Description {
        // The placeholder in the description is always filled with 1.
        get { return string.Format(base.Description, 1); }
    }

    public override bool StepCompleteConditionMet() {
        return false;
    }
}


/// <summary>
////// Obj representing liking the FB page
/// </summary>
public class FacebookLikeStep : ObjectiveStepBase {

    public FacebookLikeStep() { }

    public override void Activate() {
        // Any page-like event finishes the step directly.
        SocialManager.OnFacebookPageLiked += StepFinished;
    }

    public override void OnDestroy() {
        SocialManager.OnFacebookPageLiked -= StepFinished;
    }

    public override bool StepCompleteConditionMet() {
        return false;
    }

}
