/*
 * Adds or removes dynamic objectives through the objective manager when the tree scene is entered
 * and when a quest mission completes. On entering the tree it compares the raiders' missing health
 * with food and tree collectables, spawns collectables if needed, and posts pick or heal
 * objectives. Initialise and OnDestroy must be paired so the static event subscription is removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DynamicObjectiveHandler {
	public DynamicObjectiveHandler() {
	}

	public void Initialise() {
		MissionManager.OnMissionCompleted += OnMissionCompleted;
	}

	public void OnDestroy() {
		MissionManager.OnMissionCompleted -= OnMissionCompleted;
	}

	public void OnEnteredTree() {
		// Int32.Parse throws if MapLocationID is not an integer string, and the block below runs
		// only for IDs 3 to 5.
		int currentQuestID = Int32.Parse(App.Instance.MissionManager.CurrentQuestMission.MapLocationID);
		if (currentQuestID > 2 && currentQuestID < 6) {
			// Both objectives are cleared first, so each tree visit decides them again from the
			// current health and food.
			App.Instance.ObjectiveManager.ClearDynamicObjective(DynamicObjectives.PICK_SHROOMS);
			App.Instance.ObjectiveManager.ClearDynamicObjective(DynamicObjectives.HEAL_RAIDERS);
			App.Instance.LRPlayer.UpdateRewardIndicator();

			int missingHealth = 0;
			int totalHealth = 0;

			List<Character> raiders = App.Instance.CharacterManager.ListRaiders(false);
			foreach(Character c in raiders) {
				missingHealth += c.GetMissingHealth();
				totalHealth += c.GetFullHealth();
			}

			int currentFood = App.Instance.LRPlayer.Currencies.Food;
			if (missingHealth > currentFood && currentFood < App.Instance.LRPlayer.Currencies.MaxFood) {
				int totalCollectables = TreeManager.Instance.TreeStructure.GetActiveCollectablesAmount();
				if (missingHealth > totalCollectables + currentFood) {
					// Example: missing 120, food 20 and collectables 40 leave a shortfall of 60,
					// and 60 / 25 rounded up spawns 3 collectables.
					int diffInHeathToCollectables = missingHealth - (totalCollectables + currentFood);
					int collectablesToSpawn = Mathf.CeilToInt(diffInHeathToCollectables / 25f);

					TreeManager.Instance.TreeStructure.SpawnCollectable(ECollectableType.None, collectablesToSpawn);
				}
				App.Instance.ObjectiveManager.CreateDynamicObjective(DynamicObjectives.PICK_SHROOMS);
			}

			// With no raiders both totals are 0, so the float division gives NaN, the comparison
			// is false and no heal objective is posted.
			if (((float)missingHealth / (float)totalHealth) > 0.25) {
				App.Instance.ObjectiveManager.CreateDynamicObjective(DynamicObjectives.HEAL_RAIDERS);
			}
		}
	}

	private void OnMissionCompleted(Mission m, MissionSlot slot) {
		if (m.IsQuestMission) {
			if (m.MapLocationID == "3") {
				List<Character> archers = App.Instance.CharacterManager.GetCharactersOfClass(ECharacterClass.Archer,
																							 true);
				foreach(Character c in archers) {
					// The return stops at the first matching archer, so at most one craft
					// objective is requested per completion.
					if (c.CharacterData.GetPrimaryEquipment().levelRequirement < 2) {
						App.Instance.ObjectiveManager.CreateDynamicObjective(DynamicObjectives.CRAFT_BOW);
						return;
					}
				}
			} else if (m.MapLocationID == "5") {
				App.Instance.ObjectiveManager.ClearDynamicObjective(DynamicObjectives.PICK_SHROOMS);
				App.Instance.ObjectiveManager.ClearDynamicObjective(DynamicObjectives.HEAL_RAIDERS);
			}
		}
	}
}
