/*
 * Manages the loot pickups in combat. DropLoot instantiates the loot prefab, or the combat
 * controller's health pack prefab, initialises it with a reward, a position and the rules' drop
 * spread, and keeps it in lootObjects. Update ticks each object and destroys and removes those
 * reporting picked up; Reset destroys them all. The dead-entity overload rolls what an enemy drops
 * from its personal drop chance and its map section's drop tables. Pickups go through PickUpLoot,
 * which raises OnLootPickedUp and records combat stats; the static events let other code observe
 * drops and pickups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class LootManager : MonoBehaviour
{
	[SerializeField]
	private GameObject m_lootPrefab;

	/// <summary>
	/// Every spawned LootObject is added here and stays until Update sees it picked up or Reset
	/// clears it.
	/// </summary>
	private List<LootObject> lootObjects = new List<LootObject>();

	public static Action<CombatEntity, LootObject> OnLootDropped;

	public static Action<MissionReward> OnLootPickedUp;

	/// <summary>
	/// Static and reused by ConsumeLootWithinRange, which also returns it, so a caller holding the
	/// result sees it overwritten by the next call.
	/// </summary>
	private static List<LootObject> pickupList = new List<LootObject>();

	public List<LootObject> LootObjects
	{
		get
		{
			return lootObjects;
		}
	}

	private void FireOnLootDropped(CombatEntity ce, LootObject lo)
	{
		if (OnLootDropped != null)
		{
			OnLootDropped(ce, lo);
		}
	}

	public void Reset()
	{
		foreach (LootObject lootObject in lootObjects)
		{
			lootObject.Destroy();
		}
		lootObjects.Clear();
	}

	public int GetLootLeft()
	{
		return lootObjects.Count;
	}

	/// <summary>
	/// Iterates backwards so that RemoveAt does not shift an unvisited element into the current
	/// index.
	/// </summary>
	public void Update()
	{
		for (int num = lootObjects.Count - 1; num >= 0; num--)
		{
			LootObject lootObject = lootObjects[num];
			lootObject.Update();
			if (lootObject.IsPickedUp())
			{
				lootObject.Destroy();
				lootObjects.RemoveAt(num);
			}
		}
	}

	/// <summary>
	/// Returns null for a zero amount so callers add nothing. rewardID is set to an icon name
	/// chosen by the amount and by whether the reward is amber; DropLoot later uses that rewardID
	/// directly as the icon.
	/// </summary>
	private MissionReward GenerateMoneyLootRewards(int amount, int sectionID, RewardType rewardType)
	{
		if (amount == 0)
		{
			return null;
		}
		return new MissionReward(sectionID, rewardType, MonoSingleton<App>.Instance.MissionManager.LastStartedMission.DifficultyLevel, true, amount)
		{
			rewardID = MonoSingleton<App>.Instance.GameDB.TweakableParameters.lootTweakables.GetIcon(rewardType == RewardType.Amber, amount)
		};
	}

	/// <summary>
	/// This overload and the next both forward with allowPicking true and drop at the entity's
	/// position.
	/// </summary>
	public void DropLoot(CombatEntity deadGuy, MissionReward item, bool autoConsume)
	{
		DropLoot(deadGuy, item, autoConsume, true);
	}

	public void DropLoot(CombatEntity deadGuy, MissionReward item, bool autoConsume, bool allowPicking)
	{
		DropLoot(deadGuy.transform.position, item, autoConsume, allowPicking);
	}

	// Drops the reward where it lies, for the player to pick up; the loot object is handed back.
	public LootObject DropLoot(Vector3 dropPosition, MissionReward item)
	{
		return DropLoot(dropPosition, item, false, true);
	}

	/// <summary>
	/// The icon comes from the item's database entry for Food, Blueprint and Weapon, and from
	/// rewardID for Amber and Silver. Health only swaps the prefab, and other types get an empty
	/// icon. Unlike the dead-entity overload, this path does not raise OnLootDropped.
	/// </summary>
	public LootObject DropLoot(Vector3 dropPosition, MissionReward item, bool autoConsume, bool allowPicking)
	{
		string icon = string.Empty;
		GameObject gameObject = m_lootPrefab;
		if (item.type == RewardType.Food)
		{
			ResourcesItem resourcesItem = MonoSingleton<App>.Instance.GameDB.QueryResource(item.rewardID);
			icon = resourcesItem.pixelisedIcon;
		}
		if (item.type == RewardType.Blueprint)
		{
			BlueprintData blueprintData = MonoSingleton<App>.Instance.GameDB.QueryBlueprint(item.rewardID);
			icon = blueprintData.pixelIcon;
		}
		if (item.type == RewardType.Weapon)
		{
			GameItem gameItem = MonoSingleton<App>.Instance.GameDB.QueryItem<GameItem>(item.rewardID);
			icon = gameItem.pixelisedIcon;
		}
		if (item.type == RewardType.Amber || item.type == RewardType.Silver)
		{
			icon = item.rewardID;
		}
		if (item.type == RewardType.Health)
		{
			gameObject = CombatController.GetInstance().healthPackPrefab;
		}
		LootObject lootObject = (Object.Instantiate(gameObject) as GameObject).GetComponent<LootObject>();
		lootObject.Initialise(item, dropPosition, MonoSingleton<App>.Instance.GameDB.Combat.Rules.LootDropSpread, icon, autoConsume, allowPicking);
		lootObjects.Add(lootObject);
		return lootObject;
	}

	/// <summary>
	/// Does nothing when the entity is null or cannot drop loot. It throws when there is no current
	/// quest mission or no section data for its map section.
	/// </summary>
	public void DropLoot(CombatEntity deadGuy)
	{
		if (!(deadGuy == null) && deadGuy.CanDropLoot)
		{
			if (MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission == null)
			{
				throw new Exception("CurrentQuestMission is null");
			}
			int mapSection = MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.GetMapSection();
			MapSectionData mapSection2 = MonoSingleton<App>.Instance.GameDB.GetMapSection(mapSection);
			if (mapSection2 == null)
			{
				throw new Exception("sectionData is null");
			}
			RCPair rCPair = null;
			float value = Random.Range(0f, 1f);
			// Personal roll: with personalDropChance 0.2, a roll of 0.15 forces a Special drop and
			// skips the section table.
			if (deadGuy.CurrentData.Data.personalDropChance > 0f && deadGuy.CurrentData.Data.personalDropChance >= value)
			{
				rCPair = new RCPair(deadGuy.CurrentData.Data.personalDropChance, RewardType.Special);
			}
			List<RCPair> lootDropsChances = mapSection2.GetLootDropsChances();
			// Sorted by RCPair's own ordering before the cumulative walk below.
			lootDropsChances.Sort();
			if (rCPair == null)
			{
				// Cumulative pick: with chances [0.5, 0.3, 0.2], a roll of 0.65 passes 0.5 and
				// stops at 0.8, choosing the second pair. If the chances sum below the roll, no
				// pair is chosen and the exception below is thrown.
				value = Random.Range(0f, 1f);
				float num = 0f;
				foreach (RCPair item in lootDropsChances)
				{
					num += item.Chance;
					if (value <= num)
					{
						rCPair = item;
						break;
					}
				}
			}
			List<MissionReward> list = new List<MissionReward>();
			if (rCPair == null)
			{
				throw new Exception("This was probably the bombbarrel bug, please tell dana ! ");
			}
			if (rCPair.reward == RewardType.Special)
			{
				// list2 holds candidate id pools and list3 holds their reward types; the two lists
				// are kept index-aligned.
				List<List<string>> list2 = new List<List<string>>();
				List<RewardType> list3 = new List<RewardType>();
				if (deadGuy.CurrentData.Data.lootEquipment > 0)
				{
					List<string> list4 = new List<string>();
					// With an undefined primary equipment type, candidates come from all unlocked
					// equipment types, the preferred origin and levels Level-2 to Level.
					// Otherwise, the entity's own non-default primary and secondary equipment are
					// the candidates.
					if (deadGuy.CurrentData.GetPrimaryEquipment().type == EItemType.Undefined)
					{
						List<EItemType> list5 = MonoSingleton<App>.Instance.CharacterManager.ListUnlockedEquipmentTypes();
						list4 = MonoSingleton<App>.Instance.GameDB.ListEquipementIdsByLevel(list5, deadGuy.CurrentData.Data.preferredOrigin, deadGuy.CurrentData.Level - 2, deadGuy.CurrentData.Level);
					}
					else
					{
						if (deadGuy.CurrentData.GetPrimaryEquipment() == null)
						{
							throw new Exception("Primaryweapon is null");
						}
						if (deadGuy.CurrentData.GetSecondaryEquipment() == null)
						{
							throw new Exception("Secondaryweapon is null");
						}
						if (deadGuy.CurrentData.GetPrimaryEquipment().equipmentItemCategory != EEquipmentItemCategory.Default)
						{
							list4.Add(deadGuy.CurrentData.GetPrimaryEquipment().id);
						}
						if (deadGuy.CurrentData.GetSecondaryEquipment().equipmentItemCategory != EEquipmentItemCategory.Default)
						{
							list4.Add(deadGuy.CurrentData.GetSecondaryEquipment().id);
						}
					}
					if (list4.Count > 0)
					{
						list2.Add(list4);
						list3.Add(RewardType.Weapon);
					}
				}
				if (deadGuy.CurrentData.Data.LootFood.Count > 0)
				{
					list2.Add(deadGuy.CurrentData.Data.LootFood);
					list3.Add(RewardType.Food);
				}
				if (deadGuy.CurrentData.Data.silverMin > 0)
				{
					// Silver and amber get empty pools because their ids are produced after the
					// type is chosen.
					list2.Add(new List<string>());
					list3.Add(RewardType.Silver);
				}
				if (deadGuy.CurrentData.Data.gold > 0)
				{
					list2.Add(new List<string>());
					list3.Add(RewardType.Amber);
				}
				if (list3.Count > 0)
				{
					float lowerBound;
					List<RCPair> dropChances = mapSection2.GetDropChances(list3, out lowerBound);
					dropChances.Sort();
					// The roll spans 0 to the lowerBound returned by GetDropChances, and num3 ends
					// at the first sorted pair whose running total reaches the roll.
					value = Random.Range(0f, lowerBound);
					float num2 = 0f;
					int num3 = 0;
					for (int i = 0; i < list3.Count; i++)
					{
						num2 += dropChances[i].Chance;
						if (value <= num2)
						{
							break;
						}
						num3++;
					}
					RewardType reward = dropChances[num3].reward;
					// Sorting may reorder the types, so IndexOf maps the chosen type back to its
					// pool. For example, with list3 [Weapon, Food] and sorted chances [Food,
					// Weapon], num3 0 picks Food and IndexOf gives 1, which is the food pool.
					num3 = list3.IndexOf(dropChances[num3].reward);
					List<string> list6 = list2[num3];
					MissionReward missionReward = null;
					// The int Random.Range excludes the upper bound, so the index is 0 to Count-1,
					// and 0 for an empty pool.
					int index = Random.Range(0, list6.Count);
					int num4 = 1;
					CharacterData data = deadGuy.CurrentData.Data;
					switch (reward)
					{
					case RewardType.Food:
					case RewardType.Wood:
						num4 = MonoSingleton<App>.Instance.GameDB.QueryResource(list6[index]).amount;
						break;
					case RewardType.Silver:
						// The silver amount is an integer roll times silverModifier, truncated by
						// the cast. For example, min 10 and max 20 with a roll of 14 and modifier
						// 1.5 give 21.
						missionReward = GenerateMoneyLootRewards((int)((float)Random.Range(data.silverMin, data.silverMax) * deadGuy.CurrentData.LevelStatsData.silverModifier), mapSection, RewardType.Silver);
						break;
					case RewardType.Amber:
						num4 = (int)((float)data.gold * deadGuy.CurrentData.LevelStatsData.goldModifier);
						// The amber pool starts empty, so the icon appended here sits at index 0
						// and becomes the rewardID below.
						list6.Add(MonoSingleton<App>.Instance.GameDB.TweakableParameters.lootTweakables.GetIcon(reward == RewardType.Amber, num4));
						break;
					}
					if (missionReward == null)
					{
						// Built here for every type except a non-zero silver roll; num4 stays 1
						// unless the switch changed it.
						missionReward = new MissionReward(mapSection, reward, MonoSingleton<App>.Instance.MissionManager.LastStartedMission.DifficultyLevel, true, num4);
						if (list6.Count > 0)
						{
							missionReward.rewardID = list6[index];
						}
					}
					list.Add(missionReward);
				}
			}
			else
			{
				// A table outcome other than Special starts with an amount of 1. Food then takes a
				// random LootFood id and its resource amount, while an empty LootFood list drops
				// nothing. Outcomes other than these four types add nothing.
				MissionReward missionReward2 = new MissionReward(mapSection, rCPair.reward, MonoSingleton<App>.Instance.MissionManager.LastStartedMission.DifficultyLevel, true, 1);
				CharacterLevelStatsData levelStatsData = deadGuy.CurrentData.LevelStatsData;
				CharacterData data2 = deadGuy.CurrentData.Data;
				switch (rCPair.reward)
				{
				case RewardType.Food:
					if (data2.LootFood.Count > 0)
					{
						missionReward2.rewardID = data2.LootFood[Random.Range(0, data2.LootFood.Count)];
						ResourcesItem resourcesItem = MonoSingleton<App>.Instance.GameDB.QueryResource(missionReward2.rewardID);
						if (resourcesItem != null)
						{
							missionReward2.amount = resourcesItem.amount;
							list.Add(missionReward2);
						}
						else
						{
							throw new Exception("FoodItem " + missionReward2.rewardID + " was null");
						}
					}
					break;
				case RewardType.Amber:
				{
					MissionReward missionReward5 = GenerateMoneyLootRewards((int)((float)data2.gold * levelStatsData.goldModifier), mapSection, RewardType.Amber);
					if (missionReward5 != null)
					{
						list.Add(missionReward5);
					}
					break;
				}
				case RewardType.Silver:
				{
					MissionReward missionReward4 = GenerateMoneyLootRewards((int)((float)Random.Range(data2.silverMin, data2.silverMax) * levelStatsData.silverModifier), mapSection, RewardType.Silver);
					if (missionReward4 != null)
					{
						list.Add(missionReward4);
					}
					break;
				}
				case RewardType.Weapon:
				{
					// Coin flip: the primary is used only if the flip succeeds and it is
					// non-default; otherwise the secondary is used if it is non-default.
					bool flag = Random.Range(0f, 1f) <= 0.5f && deadGuy.CurrentData.GetPrimaryEquipment().equipmentItemCategory != EEquipmentItemCategory.Default;
					if (flag)
					{
						missionReward2.rewardID = deadGuy.CurrentData.GetPrimaryEquipment().id;
					}
					else if (deadGuy.CurrentData.GetSecondaryEquipment().equipmentItemCategory != EEquipmentItemCategory.Default)
					{
						missionReward2.rewardID = deadGuy.CurrentData.GetSecondaryEquipment().id;
					}
					if (missionReward2.rewardID != string.Empty)
					{
						list.Add(missionReward2);
					}
					break;
				}
				}
			}
			// A health pack is added on top of any other roll whenever lootHealth is positive. Its
			// reward carries amount 1, and the object's amount is set to lootHealth after it
			// spawns.
			if (deadGuy.CurrentData.Data.lootHealth > 0)
			{
				MissionReward item2 = new MissionReward(mapSection, RewardType.Health, MonoSingleton<App>.Instance.MissionManager.LastStartedMission.DifficultyLevel, true, 1);
				list.Add(item2);
			}
			Vector3 position = deadGuy.transform.position;
			string icon = string.Empty;
			foreach (MissionReward item3 in list)
			{
				GameObject gameObject = m_lootPrefab;
				if (item3.type == RewardType.Food || item3.type == RewardType.Wood)
				{
					ResourcesItem resourcesItem2 = MonoSingleton<App>.Instance.GameDB.QueryResource(item3.rewardID);
					if (resourcesItem2 == null)
					{
						throw new Exception("Food " + item3.rewardID + " could not be found");
					}
					icon = resourcesItem2.pixelisedIcon;
				}
				if (item3.type == RewardType.Weapon)
				{
					GameItem gameItem = MonoSingleton<App>.Instance.GameDB.QueryItem<GameItem>(item3.rewardID);
					if (gameItem == null)
					{
						throw new Exception("Weapon " + item3.rewardID + " could not be found");
					}
					icon = gameItem.pixelisedIcon;
					if (OptionsCheats.inCombatDebugEnabled)
					{
						MonoSingleton<App>.Instance.OptionsCheats.ShowDroppedWeaponInfoPanel(deadGuy, gameItem);
					}
				}
				if (item3.type == RewardType.Amber || item3.type == RewardType.Silver)
				{
					icon = item3.rewardID;
				}
				if (item3.type == RewardType.Health)
				{
					gameObject = CombatController.GetInstance().healthPackPrefab;
				}
				LootObject lootObject = (Object.Instantiate(gameObject) as GameObject).GetComponent<LootObject>();
				// Enemy drops are always auto-consumed and pickable. All of them start at the
				// corpse's position, spread by LootDropSpread.
				lootObject.Initialise(item3, position, MonoSingleton<App>.Instance.GameDB.Combat.Rules.LootDropSpread, icon, true, true);
				lootObjects.Add(lootObject);
				if (item3.type == RewardType.Health)
				{
					lootObject.amount = deadGuy.CurrentData.Data.lootHealth;
				}
				// Fired once per object, after the object has been added to lootObjects.
				FireOnLootDropped(deadGuy, lootObject);
			}
		}
	}

	/// <summary>
	/// Acts only when PickUp succeeds and a reward exists. The object stays in lootObjects until
	/// Update sees IsPickedUp.
	/// </summary>
	public void PickUpLoot(LootObject loot, CombatEntity entity)
	{
		if (loot.PickUp(entity) && loot.reward != null)
		{
			loot.reward.m_lootReward = true;
			if (OnLootPickedUp != null)
			{
				OnLootPickedUp(loot.reward);
			}
			RecordStat(loot.reward);
		}
	}

	/// <summary>
	/// Weapons count 1 each and the other types count their amount. Health and other types record
	/// nothing.
	/// </summary>
	private void RecordStat(MissionReward reward)
	{
		switch (reward.type)
		{
		case RewardType.Amber:
			CombatController.GetInstance().UpdateStat(CombatStatType.GOLDEARNED, reward.amount);
			break;
		case RewardType.Silver:
			CombatController.GetInstance().UpdateStat(CombatStatType.SILVEREARNED, reward.amount);
			break;
		case RewardType.Weapon:
			CombatController.GetInstance().UpdateStat(CombatStatType.WEAPONS_FOUND, 1);
			break;
		case RewardType.Food:
			CombatController.GetInstance().UpdateStat(CombatStatType.FOOD_FOUND, reward.amount);
			break;
		case RewardType.Wood:
			CombatController.GetInstance().UpdateStat(CombatStatType.WOOD_FOUND, reward.amount);
			break;
		}
	}

	/// <summary>
	/// Health packs go to the leader of the player group with the least health; every other loot is
	/// picked up with a null entity.
	/// </summary>
	public void PickUpAllLoots()
	{
		foreach (LootObject lootObject in lootObjects)
		{
			if (lootObject.rewardType == RewardType.Health)
			{
				int playerGroupWithLeastHealth = CombatController.GetInstance().GetPlayerGroupWithLeastHealth();
				CombatGroup playerGroup = CombatController.GetInstance().GetPlayerGroup(playerGroupWithLeastHealth);
				PickUpLoot(lootObject, playerGroup.GetLeader());
			}
			else
			{
				PickUpLoot(lootObject, null);
			}
		}
	}

	/// <summary>
	/// Gathers every pickable object within the drop spread plus the extra attract radius, then
	/// picks them up in a second pass, so pickups happen only after the scan over lootObjects is
	/// finished.
	/// </summary>
	public List<LootObject> ConsumeLootWithinRange(CombatEntity entity)
	{
		pickupList.Clear();
		for (int i = 0; i < lootObjects.Count; i++)
		{
			LootObject lootObject = lootObjects[i];
			if (lootObject.CanPickUp())
			{
				float maxDistance = MonoSingleton<App>.Instance.GameDB.Combat.Rules.LootDropSpread + MonoSingleton<App>.Instance.GameDB.Combat.Rules.LootExtraAttractRadius;
				if (entity.IsWithinRangeExcludingMyRadius(lootObject.transform.position, maxDistance))
				{
					pickupList.Add(lootObject);
				}
			}
		}
		for (int j = 0; j < pickupList.Count; j++)
		{
			PickUpLoot(pickupList[j], entity);
		}
		return pickupList;
	}
}
