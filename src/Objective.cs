/*
 * Holds one objective's definition (localised name, name parameters and ordered steps) together
 * with its progress, and saves or restores both. SerialiseIn supplies the definition, SetData the
 * reward data and initial state, and ReadSaveData the saved progress. Activate then hooks each
 * step's finished and unfinished callbacks to this objective. When a step reaches its goal, that
 * step and its dependants are marked completed. Once every step is completed, the objective
 * becomes complete and visible and raises the static ObjectiveComplete event, which listeners
 * receive for every objective.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Objective definition combined with progress data
/// </summary>
public class Objective : ISavable {
	public static Action<Objective> ObjectiveComplete;
	public static Action<Objective> ObjectiveStepChanged;

	/// <summary>
	/// eRemoved is set by SetData for disabled data. ReadSaveData keeps it except in its version
	/// branch, and StepGoal never turns it into eCompleted.
	/// </summary>
	private enum ObjectiveState {
		eInactive = 0, 
		eActive = 1, 
		eCompleted = 2, 
		eRemoved = 3
	}
	private int m_id;
	private ObjectiveState m_state = ObjectiveState.eInactive;
	private ObjectiveRewardData m_data;
	private bool m_rewardCollected = false; 
	private bool m_viewable = false;
	/// <summary>
	/// Default visibility, reused as the viewable value whenever the state is reset to active.
	/// </summary>
	private bool m_startActive = false;
	private string m_name = string.Empty; // actually a loc id
	private List<string> m_nameParams = new List<string>();
	private List<ObjectiveStepBase> m_objectiveSteps = new List<ObjectiveStepBase>();

	public Objective() {
		m_state = ObjectiveState.eInactive;
	}
	
	public string Name {
		get {
			// Localises the stored id, then localises each parameter and substitutes them by
			// position, so the parameter in slot 0 fills {0}.
			string toReturn = StringLocalisation.Localise(m_name);
			if (m_nameParams.Count > 0) {
				object[] nameParams = m_nameParams.ToArray();
				for (int i = 0; i < nameParams.Length; i++) {
					nameParams[i] = StringLocalisation.Localise((string)nameParams[i]);
				}

				toReturn = string.Format(toReturn, nameParams);
			}

			return toReturn;
		}
	}

	public int ID {
		get {
			return m_id;
		}
	}

	public int SortID {
		get {
			return m_data.DisplayOrder;
		}
	}

	public bool IsSub {
		get {
			return (m_data.Category == ObjectiveCategory.Sub);
		}
	}

	public bool IsActive {
		get {
			return m_state == ObjectiveState.eActive;
		}
	}

	public bool IsComplete {
		get {
			return m_state == ObjectiveState.eCompleted;
		}
	}

	public bool IsRemoved {
		get {
			return m_state == ObjectiveState.eRemoved;
		}
	}

	public bool IsRewardCollected {
		get {
			return m_rewardCollected;
		}
	}

	public bool IsViewable {
		get {
			return m_viewable;
		}
	}

	public List<ObjectiveStepBase> Steps {
		get {
			return m_objectiveSteps;
		}
	}

	public List<int> NextObjectives {
		get {
			return m_data.Unlocks;
		}
	}

	public ObjectiveRewardData Data {
		get {
			return m_data;
		}
	}

	public string State {
		get {
			return m_state.ToString();
		}
	}

	public ObjectiveStepBase CurrentStep {
		get {
			// Returns the first incomplete step in list order, or null when there are no steps or
			// none is incomplete.
			for (int i = 0; i < m_objectiveSteps.Count; i++) {
				if (m_objectiveSteps[i].State == ObjectiveStepState.Incomplete) {
					return m_objectiveSteps[i];
				}
			}
			return null;
		}
	}

	/******************
	 * Save/Load Data 
	 ******************/

	public string Key {
		get {
			return "Objective";
		}
	}

	public void WriteSaveData(string key, int index) {
		OBROFENSaveData.Dico.Push(key, index);

		int state = (int)m_state;
		OBROFENSaveData.Dico.SetValue("state", state);
		OBROFENSaveData.Dico.SetValue("rewardCollected", m_rewardCollected);
		OBROFENSaveData.Dico.SetValue("viewable", m_viewable);

		OBROFENSaveData.Dico.Pop();
	}

	public void ReadSaveData(string key, int index) {
		OBROFENSaveData.Dico.Push(key, index);

		m_rewardCollected = OBROFENSaveData.Dico.GetValue<bool>("rewardCollected", false);
		// An eRemoved state already set by SetData is kept. Otherwise the saved state is restored,
		// a collected reward forces eCompleted, and a saved inactive or removed state is reset to
		// active with the default visibility.
		if (m_state != ObjectiveState.eRemoved) {
			int state = OBROFENSaveData.Dico.GetValue<int>("state", (int)ObjectiveState.eActive); // default to active if no save data
			m_state = (ObjectiveState)state;
			m_viewable = OBROFENSaveData.Dico.GetValue<bool>("viewable", m_startActive);

			if (m_rewardCollected) {
				m_state = ObjectiveState.eCompleted;
			} else if (state == (int)ObjectiveState.eInactive || state == (int)ObjectiveState.eRemoved) {
				m_state = ObjectiveState.eActive;
				m_viewable = m_startActive;
			}
		}

		// This branch runs after the removed check, so it also applies to removed objectives,
		// resetting state, visibility and reward for ids above 102.
		if (m_id > 102 && Version.Instance.SaveVersion == "1.3.1") {
			// Reactivates objectives that went missing in the update from 1.3.1 to 1.4.

			m_state = ObjectiveState.eActive; // default to active if no save data
			m_viewable = m_startActive;
			m_rewardCollected = false;
		}

		OBROFENSaveData.Dico.Pop();
	}
	
	/// <summary>
	/// Returns false as soon as a step fails to serialise, and the remaining steps are not written.
	/// </summary>
	public bool SerialiseOut(OBROFENDictionary dict, int index) {
		dict.Push(Key, index);
		dict.SetValue("id", m_id);
		dict.SetValue("description", m_name);
		dict.SetValue("startsActive", m_startActive);
		dict.SetValue("numDescrParams", m_nameParams.Count);
		for (int i = 0; i < m_nameParams.Count; i++) {
			dict.SetValue("descrParam" + i, m_nameParams[i]);
		}
		dict.SetValue("numSteps", m_objectiveSteps.Count);
		for (int i = 0; i < m_objectiveSteps.Count; i++) {
			dict.Push("step", i);
			if (!m_objectiveSteps[i].SerialiseOut(dict, i)) {
				return false;
			}
			dict.Pop();
		}

		dict.Pop();
		return true;
	}

	public void SerialiseIn(OBROFENDictionary dict, int index) {
		dict.Push(Key, index);
		// The id defaults to the entry's index when absent.
		m_id = dict.GetValue<int>("id", index);
		m_name = dict.GetValue<string>("description", "<loc_id>");
		m_startActive = dict.GetValue<bool>("startsActive", false);

		int numDescrParams = dict.GetValue<int>("numDescrParams", 0);
		for (int i = 0; i < numDescrParams; i++) {
			m_nameParams.Add(dict.GetValue<string>("descrParam" + i, string.Empty));
		}

		int numSteps = dict.GetValue<int>("numSteps", 0);
		for (int i = 0; i < numSteps; i++) {
			dict.Push("step", i);

			string steptype = dict.GetValue<string>("type", typeof(ObjectiveStepBase).Name);
			// Each step is built by reflection from its saved type name. Type.GetType returns null
			// for a name it cannot resolve, and CreateInstance then throws.
			ObjectiveStepBase step = (ObjectiveStepBase)Activator.CreateInstance(Type.GetType(steptype));
			step.SetObjective(this);
			step.SerialiseIn(dict, i);
			m_objectiveSteps.Add(step);

			dict.Pop();
		}

		// Resolve runs only after the loop above, so by then the objective already holds every
		// step.
		for (int i = 0; i < m_objectiveSteps.Count; i++) {
			m_objectiveSteps[i].Resolve();
		}
		dict.Pop();
	}

	#region Public Functions

	/// <summary>
	/// Callbacks are assigned rather than added, so activating twice still leaves one handler per
	/// step.
	/// </summary>
	public void Activate() {
		m_state = ObjectiveState.eActive;
		for (int i = 0; i < m_objectiveSteps.Count; i++) {
			m_objectiveSteps[i].StepFinishedAction = StepGoal;
			m_objectiveSteps[i].StepUnfinishedAction = StepGoalUnmet;
			m_objectiveSteps[i].Activate();
		}
	}

	/// <summary>
	/// Callbacks are cleared before each step is torn down, so no step calls back into this
	/// objective afterwards.
	/// </summary>
	public void OnDestroy() {
		for (int i = 0; i < m_objectiveSteps.Count; i++) {
			m_objectiveSteps[i].StepFinishedAction = null;
			m_objectiveSteps[i].StepUnfinishedAction = null;
			m_objectiveSteps[i].OnDestroy();
		}
	}

	/// <summary>
	/// Asks each step to re-check completion, which can reach StepGoal through the callbacks set in
	/// Activate. Removed objectives are skipped.
	/// </summary>
	public void ResolveStepState() {
		if (m_state != ObjectiveState.eRemoved) {
			for (int i = 0; i < m_objectiveSteps.Count; i++) {
				m_objectiveSteps[i].CheckIfComplete();
			}
		}
	}

	public void RewardCollected() {
		m_rewardCollected = true;
	}

	/// <summary>
	/// Disabled data removes and hides the objective. Otherwise it becomes active with its default
	/// visibility, replacing any earlier state.
	/// </summary>
	public void SetData(ObjectiveRewardData data) {
		m_data = data;
		if (data.Disabled) {
			m_viewable = false;
			m_state = ObjectiveState.eRemoved;
		} else {
			m_viewable = m_startActive;
			m_state = ObjectiveState.eActive;
		}
	}

	public void SetViewable(bool v) {
		m_viewable = v;
	}

	public int IndexOf(ObjectiveStepBase step) {
		return m_objectiveSteps.IndexOf(step);
	}

	public void DescriptionParams(string[] args) {
		m_nameParams.Clear();
		m_nameParams.AddRange(args);
	}

	#endregion

	#region Private Functions

	/// <summary>
	/// Notifies listeners if this was the current step, and skips steps whose check is covered by
	/// another step. It then completes either all steps or this step and its dependants, and
	/// completes the objective once every step is done.
	/// </summary>
	private void StepGoal(ObjectiveStepBase step, bool isCurrentStep) {
		if (isCurrentStep && ObjectiveStepChanged != null) {
			ObjectiveStepChanged(this);
		}

		if (step.HasDependancy) {
			return; // return if the requirement for checking is met by another step.
		}

		if (step.ShouldCompleteObjective) {
			//complete every step
			for (int i = 0; i < m_objectiveSteps.Count; i++) {
				CompleteStep(m_objectiveSteps[i]);
			}
		} else {
			List<ObjectiveStepBase> deps = step.Dependants;

			for (int i = 0; i < deps.Count; i++) {
				CompleteStep(deps[i]);
			}

			// Objective Completed, remove our listeners
			CompleteStep(step);
		}
			
		// Any step not yet completed ends the check here, and the objective stays active.
		for (int i = 0; i < m_objectiveSteps.Count; i++) {
			if (m_objectiveSteps[i].State != ObjectiveStepState.Completed) {
				return;
			}
		}

		// A removed objective never becomes complete or raises ObjectiveComplete, even with all
		// steps done.
		if (m_state != ObjectiveState.eRemoved) {
			m_state = ObjectiveState.eCompleted;
			m_viewable = true;
			if (ObjectiveComplete != null) {
				ObjectiveComplete(this);
			}
		}
	}

	private void StepGoalUnmet(ObjectiveStepBase step) {
		// Only the current step losing its goal is announced.
		if (step == CurrentStep && ObjectiveStepChanged != null) {
			ObjectiveStepChanged(this);
		}
	}

	/// <summary>
	/// After unsubscribing, a completed step no longer reports back even if its goal changes later.
	/// </summary>
	private void CompleteStep(ObjectiveStepBase step) {
		step.MarkCompleted();
		step.StepFinishedAction -= StepGoal;
		step.StepUnfinishedAction -= StepGoalUnmet;
	}

	#endregion
}
