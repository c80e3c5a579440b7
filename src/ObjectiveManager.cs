/*
 * Owns the list of objectives. Awake loads the main and dynamic definitions from XML resources,
 * Initialise attaches reward data and sorts by display order, and the objectives are activated
 * once through Activate or on the first Tree scene entry. It chooses the current objective,
 * preferring main over sub objectives, and forwards objective and step events through its own
 * static actions. Dynamic objectives are built on request from their own definitions and saved
 * apart from the main ones, which are saved by slot in id order. Fame level-ups and quest
 * completions reveal objectives gated by fame level and quest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using Ionic.Zlib;

public class ObjectiveManager : MonoBehaviour, ISavable {
	public static Action<Objective> CurrentObjectiveChanged;
	public static Action<Objective, int> OnObjectiveCompleted;
    public static Action<string> OnProgressChanged;

    /// <summary>
    /// Parsed dynamic definitions, kept so dynamic objectives can be built on demand and when a
    /// save is read.
    /// </summary>
    private OBROFENDictionary m_dynamicObjectives;
	private Objective m_currentObjective;
	private List<Objective> m_objectives = new List<Objective>();
	/// <summary>
	/// Each entry holds the index into the dynamic definitions in x and the objective id in y, both
	/// read back as ints.
	/// </summary>
	private List<Vector2> m_activeDynamicObjectives = new List<Vector2>();
	private bool m_objectivesActivated = false;
	/// <summary>
	/// Cleared by the first PostOnSceneEnter in any scene, so the Tree reactivation happens only if
	/// Tree is the first scene entered.
	/// </summary>
	private bool m_firstSceneEnter = true;
	/// <summary>
	/// Number of main definitions, which also caps the save slots read and written.
	/// </summary>
	private int m_numObjectives = 0;

	private DynamicObjectiveHandler m_dynamicObjectiveHandler = new DynamicObjectiveHandler();

	private void Awake() {
		Objective.ObjectiveComplete += ObjectiveCompleted;
		Objective.ObjectiveStepChanged += ObjectiveStepChanged;
		ObjectiveStepBase.OnProgressChanged += ObjectiveStepProgress;
		LRPlayer.OnFameLevelUp += OnFameLevelUp;
		MissionManager.OnMissionCompleted += OnMissionCompleted;

		LoadObjectives();
		// Taking the first entry needs at least one main definition, or the index throws.
		m_currentObjective = m_objectives[0];
	}

	private void OnDestroy() {
		Objective.ObjectiveComplete -= ObjectiveCompleted;
		Objective.ObjectiveStepChanged -= ObjectiveStepChanged;
		ObjectiveStepBase.OnProgressChanged -= ObjectiveStepProgress;
		LRPlayer.OnFameLevelUp -= OnFameLevelUp;
		MissionManager.OnMissionCompleted -= OnMissionCompleted;

		for (int i = 0; i < m_objectives.Count; i++) {
			m_objectives[i].OnDestroy();
		}
		m_dynamicObjectiveHandler.OnDestroy();
	}

	public void Initialise() {
		for (int i = 0; i < m_objectives.Count; i++) {
			// SetData overwrites each state, so if this ran after ReadSaveData it would replace
			// the restored progress.
			m_objectives[i].SetData(App.Instance.GameDB.QueryMainObjectiveReward(m_objectives[i].ID));
		}

		m_objectives.Sort(SortOrder);
		m_dynamicObjectiveHandler.Initialise();
    }

	public void OnSceneEnter(string scene) {
		if (scene == "Tree" && m_objectivesActivated && m_firstSceneEnter) {
			ReactivateObjectives();
		}
	}

	// Called through after everything has been created.
    public void PostOnSceneEnter(string scene) {
		// On Tree, dynamic objectives are re-evaluated first. Then, on the first entry after
		// activation, visibility of fame-gated objectives is recomputed, steps re-check
		// completion, and a current objective is chosen.
		if (scene == "Tree") {
			m_dynamicObjectiveHandler.OnEnteredTree();
			if (m_objectivesActivated && m_firstSceneEnter) {
				foreach(Objective o in m_objectives) {
					// A threshold of -1 leaves the objective's visibility untouched.
					if (o.Data.UnlockAtFameLevel != -1) {
						Mission quest = App.Instance.MissionManager.CurrentQuestMission;
						// Example: threshold 3, fame 4, MinimumQuest 2 and a quest with MissionID
						// 3 give visible. With no current quest the objective is visible only if
						// complete.
						bool fameLevelUnlocked = (o.Data.UnlockAtFameLevel <= App.Instance.LRPlayer.FameLevel &&
												  quest != null && quest.MissionData.MissionID > o.Data.MinimumQuest);
						o.SetViewable(o.IsComplete || fameLevelUnlocked);
					}

					o.ResolveStepState();
				}

				SetNextActive(m_objectives);
			}
		}

		m_firstSceneEnter = false;
    }

	#region Public Functions 

	public void Activate() {
		// Runs only once, so later calls do nothing. The current objective is announced again
		// unless it is already complete.
		if (!m_objectivesActivated) {
			m_objectivesActivated = true;
			ReactivateObjectives();

			if (!m_currentObjective.IsComplete) {
				SetCurrentObjective(m_currentObjective);
			}
		}
	}

	public int GetNumberOfRewardsToCollect() {
		int amount = 0;
		foreach (Objective o in m_objectives) {
			// Counts objectives that are complete and not removed but whose reward is still
			// unclaimed.
			if (!o.IsRemoved && o.IsComplete && !o.IsRewardCollected) {
				amount++;
			}
		}
		return amount;
	}

	public int GetNumberCompleted() {
		int amount = 0;
		foreach (Objective o in m_objectives) {
			if (!o.IsRemoved && o.IsComplete) {
				amount++;
			}
		}

		return amount;
	}

	public bool HasCollectedRewards(int target) {
		int amount = 0;
		// Stops once the collected count reaches target. With no collected rewards the result is
		// false, even for a target of 0.
		foreach (Objective o in m_objectives) {
			if (o.IsRewardCollected) {
				amount++;
				if (amount >= target) {
					return true;
				}
			}
		}
		return false;
	}

	public Objective CurrentObjective {
		get {
			return m_currentObjective;
		}
	}

	public bool ObjectivesActive {
		get {
			return m_objectivesActivated;
		}
	}

	public List<Objective> ViewableObjectives {
		get {
			// Keeps visible, non-removed objectives, drops complete ones whose reward is claimed,
			// and sorts the rest with SortDisplay. NumViewableObjectives applies the same filter.
			List<Objective> viewables = new List<Objective>();
			for (int i = 0; i < m_objectives.Count; i++) {
				if (!m_objectives[i].IsRemoved && m_objectives[i].IsViewable) {
					if (!m_objectives[i].IsComplete || !m_objectives[i].IsRewardCollected) {
						viewables.Add(m_objectives[i]);
					}
				}
			}
			viewables.Sort(SortDisplay);
			return viewables;
		}
	}

	public int NumViewableObjectives {
		get {
			int numViewable = 0;
			for (int i = 0; i < m_objectives.Count; i++) {
				if (!m_objectives[i].IsRemoved && m_objectives[i].IsViewable) {
					if (!m_objectives[i].IsComplete || !m_objectives[i].IsRewardCollected) {
						numViewable++;
					}
				}
			}
			
			return numViewable;
		}
	}

	public void RewardCollected(Objective objective) {
		objective.RewardCollected();

		// Dynamic objectives leave the list as soon as their reward is collected, while main
		// objectives stay.
		int index = m_activeDynamicObjectives.FindIndex(x => (int)x.y == objective.ID);
		if (index >= 0) {
			m_activeDynamicObjectives.RemoveAt(index);
			m_objectives.Remove(objective);
		}
	}

	public void CreateDynamicObjective(int id) {
		// Scans the dynamic definitions for the first entry whose id matches, where the id
		// defaults to the entry's index. An unknown id adds nothing.
		int numObjectives = m_dynamicObjectives.GetValue<int>("numObjectives", 0);
		for (int i = 0; i < numObjectives; i++) {
			m_dynamicObjectives.Push("Objective", i);
			int theID = m_dynamicObjectives.GetValue<int>("id", i);

			if (theID == id) {
				// Pops first because SerialiseIn pushes its own Objective entry at the same index.
				m_dynamicObjectives.Pop();
				Objective o = new Objective();
				o.SerialiseIn(m_dynamicObjectives, i);
				o.SetData(App.Instance.GameDB.QueryMainObjectiveReward(id));
				o.Activate();
				o.SetViewable(true);
				m_objectives.Add(o);

				// The list is re-sorted for display and the current objective re-chosen, so a new
				// main objective can take over from a sub objective.
				m_objectives.Sort(SortDisplay);
				SetNextActive(m_objectives);
				// Storing the definition index lets ReadSaveData rebuild this objective from the
				// same entry.
				m_activeDynamicObjectives.Add(new Vector2(i, id));
				
				break;
			}
			m_dynamicObjectives.Pop();
		}
	}

	public void ClearDynamicObjective(int id) {
		// Removes the first objective with this id, dynamic or not. The current objective is
		// re-chosen only if it was the one removed.
		int position = m_objectives.FindIndex(x => x.ID == id);
		if (position >= 0) {
			Objective oldObjective = m_objectives[position];

			m_objectives.RemoveAt(position);
			int index = m_activeDynamicObjectives.FindIndex(x => (int)x.y == id);
			if (index >= 0) {
				m_activeDynamicObjectives.RemoveAt(index);
			}

			if (m_currentObjective == oldObjective) {
				SetNextActive(m_objectives);
			}
		}
	}

	public bool IsObjectiveComplete(int id) {
		Objective objective = m_objectives.Find(x => x.ID == id);
		if (objective != null) {
			return objective.IsComplete;
		}
		return false;
	}
	#endregion

	#region Private Functions
	/// <summary>
	/// Activates each active objective, and makes each completed one visible along with the
	/// objectives it unlocks.
	/// </summary>
	private void ReactivateObjectives() {
		m_objectivesActivated = true;
		foreach (Objective o in m_objectives) {
			if (o.IsActive) {
				o.Activate();
			}
			if (o.IsComplete) {
				o.SetViewable(true);
				ActivateNextObjectives(o);
			}
		}
	}

	private void OnFameLevelUp(int fameLevel) {
		UnlockFameObjectives(fameLevel, App.Instance.MissionManager.CurrentQuestMission);
	}

	private void OnMissionCompleted(Mission m, MissionSlot slot) {
		if (m.IsQuestMission) {
			UnlockFameObjectives(App.Instance.LRPlayer.FameLevel, App.Instance.MissionManager.CurrentQuestMission);
		}
	}
	
	private void UnlockFameObjectives(int fameLevel, Mission currentMission) {
		// Reveals each hidden, non-removed objective whose fame threshold and quest condition are
		// met. Whichever of those and the present current objective has the lowest SortID becomes
		// current. If nothing is revealed, the current objective is simply announced again.
		Objective highestPriority = m_currentObjective;
		foreach(Objective o in m_objectives) {
			bool objectiveUnlocked = (!o.IsRemoved && o.Data.UnlockAtFameLevel != -1 && !o.IsViewable && o.Data.UnlockAtFameLevel <= fameLevel 
									  && currentMission != null && currentMission.MissionData.MissionID > o.Data.MinimumQuest);
			if (objectiveUnlocked) {
				o.SetViewable(true);
				if (highestPriority == null || o.SortID < highestPriority.SortID) {
					highestPriority = o;
				}
			}
		}

		SetCurrentObjective(highestPriority);
	}

	private void SetCurrentObjective(Objective obj) {
		m_currentObjective = obj;
		if (CurrentObjectiveChanged != null) {
			CurrentObjectiveChanged(obj);
		}
	}

	private bool SetNextActive(List<Objective> objList) {
		// Walks the list in its present order. The first active, visible main objective wins at
		// once, otherwise the first such sub objective, otherwise null. For [sub A, main B, main
		// C] this yields B.
		Objective highestPriorityObjective = null;

		for (int i = 0; i < objList.Count; i++) {
			Objective obj = objList[i];
			if (obj.IsActive && obj.IsViewable) {
				if (obj.IsSub && highestPriorityObjective == null) {
					highestPriorityObjective = obj;
				} else if (!obj.IsSub) {
					highestPriorityObjective = obj;
					break;
				}
			}
		}

		SetCurrentObjective(highestPriorityObjective);
		return highestPriorityObjective != null;
	}
	
	private void ActivateNextObjectives(Objective obj) {
		if (obj.NextObjectives != null) {
			foreach (int index in obj.NextObjectives) {
				Objective nextObjective = m_objectives.Find(x => x.ID == index);
				if (nextObjective != null && !nextObjective.IsRemoved) {
					nextObjective.SetViewable(true);
				}
			}
		}
	}

	/// <summary>
	/// Orders by ascending SortID, the display order taken from the reward data.
	/// </summary>
	private int SortOrder(Objective a, Objective b) {
		if (a.SortID < b.SortID) {
			return -1;
		} else {
			return 1;
		}
	}

	private int SortByID(Objective a, Objective b) {
		if (a.ID < b.ID) {
			return -1;
		} else {
			return 1;
		}
	}

	private int SortDisplay(Objective a, Objective b) {
		// When at least one side is incomplete, a completed objective sorts before an incomplete
		// one, so a completed SortID 5 precedes an incomplete SortID 1. Otherwise the order is
		// ascending SortID.
		if (!a.IsComplete || !b.IsComplete) {
			if (a.IsComplete) {
				return -1;
			} else if (b.IsComplete) {
				return 1;
			}
		}

		if (a.SortID < b.SortID) {
			return -1;
		} else if (a.SortID > b.SortID) {
			return 1;
		}

		return 0;
	}

	// Called internally when an objective is completed
	private void ObjectiveCompleted(Objective objective) {
		// Reveals the objectives this one unlocks and reports the new count of unclaimed rewards.
		// A new current objective is chosen only if this one was current.
		ActivateNextObjectives(objective);
		if (OnObjectiveCompleted != null) {
			OnObjectiveCompleted(objective, GetNumberOfRewardsToCollect());
		}

		if (m_currentObjective == objective) {
			SetNextActive(m_objectives);
		}

		LittleRaidersAnalytics.Instance.LR_ObjectiveComplete(objective.Data.SwrveID);
	}

	private void ObjectiveStepChanged(Objective obj) {
		// Forwarded only for the current objective, and only while it still has an incomplete
		// step.
		if (obj.CurrentStep != null && m_currentObjective == obj && CurrentObjectiveChanged != null) {
			CurrentObjectiveChanged(obj);
		}
	}

    private void ObjectiveStepProgress(Objective obj) {
        if (obj.CurrentStep != null && m_currentObjective == obj && OnProgressChanged != null) {
            OnProgressChanged.Invoke(obj.CurrentStep.Description);
        }
    }

    #endregion

	#region Save/Load Data

	public string Key {
		get {
			return "ObjectiveManager";
		}
	}

	public void WriteSaveData(string key, int index) {
		OBROFENSaveData.Dico.Push(key, index);

		// Dynamic objectives are saved only as their definition index and id, so none of their own
		// progress is written.
		OBROFENSaveData.Dico.SetValue("dynamicObjectiveCount", m_activeDynamicObjectives.Count);
		for (int i = 0; i < m_activeDynamicObjectives.Count; i++) {
			OBROFENSaveData.Dico.Push("dynaObjective", i);
			OBROFENSaveData.Dico.SetValue("listIndex", (int)m_activeDynamicObjectives[i].x);
			OBROFENSaveData.Dico.SetValue("id", (int)m_activeDynamicObjectives[i].y);
			OBROFENSaveData.Dico.Pop();
		}

		// Saving relies on id order, so indices match the loaded definitions; temporary
		// objectives are skipped here and saved separately.
		m_objectives.Sort(SortByID);
		int slot = 0;
		for (int i = 0; i < m_objectives.Count && slot < m_numObjectives; i++) {
			if (m_activeDynamicObjectives.FindIndex(x => (int)x.y == m_objectives[i].ID) < 0) {
				m_objectives[i].WriteSaveData(m_objectives[i].Key, slot++);
			}
		}
		// The current objective is saved as its index in the id-sorted list, which ReadSaveData
		// reads after the same sort. A null current objective saves -1.
		OBROFENSaveData.Dico.SetValue("currentObjective", m_objectives.IndexOf(m_currentObjective));

		// Restores the display order that the rest of the manager uses.
		m_objectives.Sort(SortOrder);
		OBROFENSaveData.Dico.SetValue("objectivesActive", m_objectivesActivated);

		OBROFENSaveData.Dico.Pop();
	}

	public void ReadSaveData(string key, int index) {
		OBROFENSaveData.Dico.Push(key, index);

		int numDynObjectives = OBROFENSaveData.Dico.GetValue<int>("dynamicObjectiveCount", 0);
		for (int i = 0; i < numDynObjectives; i++) {
			OBROFENSaveData.Dico.Push("dynaObjective", i);
			int listIndex = OBROFENSaveData.Dico.GetValue<int>("listIndex", 0);
			int id = OBROFENSaveData.Dico.GetValue<int>("id", 0);
			OBROFENSaveData.Dico.Pop();

			// Dynamic objectives are rebuilt before the id sort, so the slot loop can skip them
			// and the saved current index matches. They are not activated here.
			Objective o = new Objective();
			o.SerialiseIn(m_dynamicObjectives, listIndex);
			o.SetData(App.Instance.GameDB.QueryMainObjectiveReward(id));
			o.SetViewable(true);
			m_objectives.Add(o);
			m_activeDynamicObjectives.Add(new Vector2(listIndex, id));
		}

		m_objectives.Sort(SortByID);
		int slot = 0;
		for (int i = 0; i < m_objectives.Count && slot < m_numObjectives; i++) {
			if (m_activeDynamicObjectives.FindIndex(x => (int)x.y == m_objectives[i].ID) < 0) {
				// Slots go only to main objectives, in the same order used when writing.
				m_objectives[i].ReadSaveData(m_objectives[i].Key, slot++);
			}
		}

		int current = OBROFENSaveData.Dico.GetValue<int>("currentObjective", -1);
		// A saved -1 keeps the current objective set in Awake.
		if (current > -1) {
			m_currentObjective = m_objectives[current];
		}

		// A current objective that is now removed is replaced through SetNextActive.
		if (m_currentObjective.IsRemoved) {
			SetNextActive(m_objectives);
		}

		m_objectives.Sort(SortOrder);

		m_objectivesActivated = OBROFENSaveData.Dico.GetValue<bool>("objectivesActive", false);

		OBROFENSaveData.Dico.Pop();
	}

	#endregion

	#region Load Methods 
	
	private void LoadObjectives() {
		OBROFENDictionary wholeObjectiveDict = LoadObjectiveData("Strings/ObjectiveData");

		m_numObjectives = wholeObjectiveDict.GetValue<int>("numObjectives", 0);
		for (int i = 0; i < m_numObjectives; i++) {
			Objective o = new Objective();
			o.SerialiseIn(wholeObjectiveDict, i);
			m_objectives.Add(o);
		}

		m_dynamicObjectives = LoadObjectiveData("Strings/DynamicObjectiveData");
	}

	private OBROFENDictionary LoadObjectiveData(string filepath) {
		// Loads a text asset from Resources and deserialises it as XML, and the reader honours any
		// byte order mark.
		TextAsset contents = (TextAsset)Resources.Load(filepath, typeof(TextAsset));

		using (MemoryStream ms = new MemoryStream(contents.bytes)) {
			using (StreamReader reader = new StreamReader(ms, true)) {
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(OBROFENDictionary));
				return (OBROFENDictionary)xmlSerializer.Deserialize(reader);
			}
		}
	}
	#endregion

	#region Debugging
	public string DumpObjective(int i, out string steps) {
		// Debug text for the objective at position i in the current list order. Steps are returned
		// through steps, marked (U) when incomplete and (F) otherwise.
		Objective o = m_objectives[i];
		string objName = o.Name + "\n";
		objName += (o.IsSub) ? "Sub\n" : "Main\n";
		objName += "State: " + o.State + "\n";
		objName += "RewardCollected: " + ((o.IsRewardCollected) ? "Y\n" : "N\n");
		objName += "Viewable: " + ((o.IsViewable) ? "Y\n" : "N\n");
		objName += "ObjID: " + o.ID;
		objName += ", SortID: " + o.SortID;
		steps = "\nSteps:\n";

		foreach (ObjectiveStepBase sb in o.Steps) {
			steps += " -" + sb.Description + (sb.State == ObjectiveStepState.Incomplete ? "(U)" : "(F)") + "\n";
		}

		return objName;
	}

	public Objective GetObjectiveByIndex(int i) {
		return m_objectives[i];
	}

	public void UnlockAllObjectives() {
		// Also marks removed objectives visible, though the viewable lists still filter them out.
		foreach (Objective o in m_objectives) {
			o.SetViewable(true);
		}
	}

	public int NumObjectives {
		get {
			return m_objectives.Count;
		}
	}
	#endregion
}
