/*
 * Tracks mission rewards for each map section and grants them to the player. Start builds one
 * section reward record per database section and backfills completion counts from lifetime stats;
 * ReadSaveData replaces that list with the saved one. A mission's reward is held as a single
 * pending reward. AwardLastMissionRewardIfNecessary then either grants it at once (for resources)
 * or shows a toast, and the reward is granted when the toast is dismissed; loot pickups are
 * granted directly. CalculateMissionReward picks a new reward: the earliest-section blocking
 * reward if one has a chance, otherwise an amber roll or a weighted roll over resource rewards
 * whose weights shrink as the player's stores fill.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MissionRewardsManager : MonoBehaviour, ISavable
{		
	/// <summary>
	/// Looks up the refugee recorded by SetPendingReward(Character). An ID of 0 means none, so the
	/// getter returns null without asking the character manager.
	/// </summary>
	public Character RewardTempRefugee
	{ 
		get
		{
			return (m_rewardTempRefugeeID > 0) ? App.Instance.CharacterManager.GetCharacter(m_rewardTempRefugeeID) : null;
		} 
	}
	
	public bool PendingRewardPresent
	{
		get { return m_pendingReward != null; }
	}
	
	public RewardType PendingRewardType
	{
		get { return m_pendingReward != null ? m_pendingReward.type : RewardType.None; }
	}
	
	/// <summary>
	/// Returns the pending reward's section fame bonus at the reward's difficulty, or 0 when
	/// nothing is pending or the reward has no section record.
	/// </summary>
	public int GetPendingRewardFameBonus()
	{
		if (m_pendingReward == null) return 0;
		
		MapSectionRewards mapSec = m_pendingReward.Section;
		if (mapSec == null) return 0;
		
		return mapSec.GetSectionFameBonus(m_pendingReward.level);
	}
	
	/// <summary>
	/// Both subscriptions are to static events, so OnDestroy must remove them; otherwise the static
	/// delegates would keep calling into a destroyed manager. ConsumeReward starts true, so a
	/// granted pending reward is cleared by default.
	/// </summary>
	private void Awake()
	{	
		ConsumeReward = true;
		LootManager.OnLootPickedUp += SetPendingLootReward;		
		Character.OnVillagerInFinished += OnVillagerInFinished;	
	}
	
	/// <summary>
	/// Adds a record for each database section not already present by SectionID, so records already
	/// in the list are kept. It then spreads lifetime mission counts over sections when no section
	/// has any recorded.
	/// </summary>
	private void Start()
	{
		// Spawn all sections
		List<MapSectionData> sections = App.Instance.GameDB.GetMapSections();
		foreach (MapSectionData record in sections)
		{
			if (m_sections.Find(x => x.SectionID == record.SectionID) == null)
			{
				m_sections.Add(new MapSectionRewards(record.SectionID));
			}
		}

		// Without an active quest mission, endSectionId is 0, which is not above 6, so no backfill
		// happens.
		int endSectionId = App.Instance.MissionManager.CurrentQuestMission != null ? App.Instance.MissionManager.CurrentSectionId : 0;
		int startSectionId = 6;
		if (endSectionId > startSectionId)
		{
			int completedEasyMissions = 0;
			int completedMediumMissions = 0;
			int completedHardMissions = 0;
			completedEasyMissions = App.Instance.Gamestats.GetStat(Gamestats.StatTotal.EasyMissionsCompleted);
			completedMediumMissions += App.Instance.Gamestats.GetStat(Gamestats.StatTotal.MediumMissionsCompleted);
			completedHardMissions += App.Instance.Gamestats.GetStat(Gamestats.StatTotal.HardMissionsCompleted);
			// Players with no completed missions at all skip the backfill.
			if (completedEasyMissions + completedMediumMissions + completedHardMissions > 0)
			{
				int sectionEasyMissions = 0;
				int sectionMediumMissions = 0;
				int sectionHardMissions = 0;
			
				foreach (MapSectionRewards section in m_sections)
				{
					sectionEasyMissions += section.CompletedEMissions;
					sectionMediumMissions += section.CompletedMMissions;
					sectionHardMissions += section.CompletedHMissions;
				}
			
				// Backfill runs only when every section records zero completions, so counts
				// already held per section are left untouched.
				if(sectionEasyMissions + sectionMediumMissions + sectionHardMissions == 0)
				{
					// Example: with endSectionId 9, there are 9 - 6 = 3 divisions, and 10 easy
					// missions give 3 each with remainder 1. The loop writes 3 into list positions
					// 6 through 9, then position 9 gains the remainder and holds 4.
					int numMissionsForSections = endSectionId - startSectionId;
					
					int easyMissionsPerSection = completedEasyMissions / numMissionsForSections;
					int remainingEasyMissions = completedEasyMissions % numMissionsForSections;
					int mediumMissionsPerSection = completedMediumMissions / numMissionsForSections;
					int remainingMediumMissions = completedMediumMissions % numMissionsForSections;
					int hardMissionsPerSection = completedHardMissions / numMissionsForSections;;
					int remainingHardMissions = completedHardMissions % numMissionsForSections;
					
					for (int i = startSectionId; i <= endSectionId; i++ )
					{
						m_sections[i].CompletedEMissions = easyMissionsPerSection;
						m_sections[i].CompletedMMissions = mediumMissionsPerSection;
						m_sections[i].CompletedHMissions = hardMissionsPerSection;
					}
					// All remainders go to the list entry at the current section index.
					m_sections[endSectionId].CompletedEMissions += remainingEasyMissions;
					m_sections[endSectionId].CompletedMMissions += remainingMediumMissions;
					m_sections[endSectionId].CompletedHMissions += remainingHardMissions;
				}
			}
		}
	}

	private void OnDestroy()
	{
		LootManager.OnLootPickedUp -= SetPendingLootReward;
		Character.OnVillagerInFinished -= OnVillagerInFinished;	
	}

	/// <summary>
	/// Sums earned fame across every section record, whether or not it is completed.
	/// </summary>
	public int GetTotalSectionsFamePoints()
	{
		int retValue = 0;
		foreach (MapSectionRewards mapSec in m_sections)
		{
			retValue += mapSec.GetTotalEarnedSectionFameBonus();
		}
		return retValue;
	}
	
	/// <summary>
	/// Only the refugee ID is stored here, and the character is registered so that
	/// RewardTempRefugee can find it. The pending reward itself is set through the Mission
	/// overload.
	/// </summary>
	public void SetPendingReward(Character refugee)
	{
		m_rewardTempRefugeeID = refugee.ID;
		App.Instance.CharacterManager.AddCharacter(refugee);
	}
	
	/// <summary>
	/// A null mission clears the pending reward. The mission's Swrve ID is copied onto the reward,
	/// so the currency gain in AwardRewardToPlayer is reported with this mission's ID.
	/// </summary>
	public void SetPendingReward(Mission m)
	{
		m_pendingReward = m != null ? m.Reward : null;
		if (m_pendingReward != null)
		{
			m_pendingReward.missionDataSwrveId = m.MissionData.SwrveID;
		}
	}
	
	/// <summary>
	/// Loot is granted immediately and never stored in m_pendingReward.
	/// </summary>
	public void SetPendingLootReward(MissionReward reward)
	{
		AwardRewardToPlayer(reward);
	}
	
	public bool HasPendingMissionReward()
	{
		return m_pendingReward != null;
	}
	
	/// <summary>
	/// Calls CompleteSectionRewardType(Weapon) on each section whose ID is below the current
	/// section; the current and later sections are left as they are.
	/// </summary>
	public void ForceCompleteOldWeaponRewards()
	{
		List<MapSectionRewards> sections = GetMapSectionsRewards();
		int currentSectionId = App.Instance.MissionManager.CurrentSectionId;
		foreach(MapSectionRewards section in sections)
		{
			if(section.SectionID < currentSectionId)
			{
				section.CompleteSectionRewardType(RewardType.Weapon);	
			}
		}
	}

	//--------------------------------------------------------------
	//  Callbacks
	//--------------------------------------------------------------	
	
	private void ConsumePendingReward(ToastPanel toast)
	{
		// Runs as a toast dismissal handler and is also called directly with null for resource
		// rewards. When ConsumeReward is false, the reward is granted but stays pending, so
		// another call would grant it again.
		if (m_pendingReward != null)
		{
			AwardRewardToPlayer(m_pendingReward);
			if(ConsumeReward)
			{
				m_pendingReward = null;
			}
		}
		
		// The rest only applies while a quest mission is active, and it makes sure a refugee or
		// acorn reward mission is on offer.
		if (MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission == null)
		{
			return;
		}
		int missionLocationId = MonoSingleton<App>.Instance.MissionManager.CurrentQuestMission.MapLocationID.ToInt();
		// Both bounds of the location range are inclusive.
		if(missionLocationId  >= App.Instance.GameDB.MissionsGlobal.minLocationIDToForceBlockingRewards && missionLocationId <= App.Instance.GameDB.MissionsGlobal.maxLocationIDToForceBlockingRewards)
		{
			List<MapSectionRewards> rewardList = App.Instance.MissionRewardsManager.GetMapSectionsRewards();
			foreach(MapSectionRewards reward in rewardList)
			{
				// Sections are visited in list order. The first incomplete section at or below the
				// current one with a valid refugee or acorn reward is handled, and the break stops
				// the loop there; refugee is checked before acorn.
				if(!reward.IsCompleted && reward.SectionID <= App.Instance.MissionManager.CurrentSectionId)
				{
					DifficultyLevel difLevel;
					if(reward.ValidReward(RewardType.Refugee, out difLevel))
					{
						List<Mission> missions = App.Instance.MissionManager.GetDynamicMissionsOfDifficultyLevel(difLevel);
						Mission refugeeMission = missions.Find(m => m != null && m.Reward.type == RewardType.Refugee);
					
						// A refugee mission is spawned when the first dynamic mission slot at that
						// difficulty is empty or none of the missions offers a refugee.
						if(missions[0] == null 
							|| refugeeMission == null)
						{
							App.Instance.MissionManager.SpawnDynamicMissionFromReward(RewardType.Refugee, DifficultyLevel.Undefined, true, false);
						}
						break;
					}
					else if(reward.ValidReward(RewardType.Acorn, out difLevel))
					{
						List<Mission> missions = App.Instance.MissionManager.GetDynamicMissionsOfDifficultyLevel(difLevel);
						Mission acornMission = missions.Find(m => m != null && m.Reward.type == RewardType.Acorn);
					
						if(missions[0] == null 
							|| acornMission == null)
						{
							// Even when no acorn mission is on offer, one is spawned only while
							// the tree has no empty floors.
							if(App.Instance.LRPlayer.EmptyTreeFloorsCount == 0)
							{
								App.Instance.MissionManager.SpawnDynamicMissionFromReward(RewardType.Acorn, DifficultyLevel.Undefined, true, false);
							}
						}
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Shows the map again unless the tree is growing, and undoes the camera limit mode pushed by
	/// PanZoomCamera along with its zoom duration.
	/// </summary>
	private void OnToastPanelDismiss(ToastPanel toastComp)
	{
		if (!TreeManager.Instance.TreeStructure.IsGrowing)
			MenuManager.Instance.ShowMapPanel(true);
		TreeCamera tcam = Camera.main.GetComponent<TreeCamera>();
		tcam.ResetMoveZoomDuration();
		tcam.PopLimitMode();

		// External listeners are told about the dismissal only after the UI and camera are
		// restored; the panel is null on the path without a toast.
		if (OnToastPanelDismissEvent != null) OnToastPanelDismissEvent(toastComp);
	}

	/// <summary>
	/// Pushes NoSnapBack before zooming; OnToastPanelDismiss pops it when the toast closes.
	/// </summary>
	private void PanZoomCamera(Vector3 targetPos)
	{
		TreeCamera tcam = Camera.main.GetComponent<TreeCamera>();
		tcam.PushLimitMode(TreeCamera.LimitMode.NoSnapBack);
		tcam.ZoomIn(targetPos);
	}

	//--------------------------------------------------------------
	//  Public Methods
	//--------------------------------------------------------------

	public void AwardLastMissionRewardIfNecessary()
	{
		// Presents a pending reward, whether it was just set or restored from save. Resource
		// rewards are granted immediately without a toast. Other types open the congratulation
		// toast and pan the camera, and the reward is only granted when the toast is dismissed.
		if (m_pendingReward != null)
		{
            Character refugee = RewardTempRefugee;                      // assume this is already valid from a past visit when the refugee was rescued
            Character trader = null;
			// redo the create avatar work for the TraderCombat refugee since the loading player didn't get there yet
			if (m_pendingReward.type == RewardType.Refugee && m_pendingReward.rewardID == "TraderCombat")
			{
				// A fresh trader is created and the stored refugee ID is cleared, so the toast and
				// camera use the trader and not any saved refugee.
				trader = App.Instance.CharacterManager.CreateTrader();
				trader.CreateAvatar(new TraderAvatar(trader));
				m_rewardTempRefugeeID = 0;
                refugee = trader;
			}

			// These types skip the toast: the UI is restored and the reward granted in this same
			// call.
			switch (m_pendingReward.type)
			{
			case RewardType.Amber:
			case RewardType.Silver:
			case RewardType.Food:
			case RewardType.Wood:
			case RewardType.Acorn:
			case RewardType.Stone:
				OnToastPanelDismiss (null);
				ConsumePendingReward (null);
				return;
			}
            GameObject obj = Instantiate(GUIMenuDatabase.Instance.PopupPanelRewardCongratsPrefab) as GameObject;
			ToastPanel toastComp = obj.GetComponent<ToastPanel>();
			// Handlers run in subscription order, so the UI is restored before the reward is
			// consumed.
			toastComp.OnPanelDismiss += OnToastPanelDismiss;
			toastComp.OnPanelDismiss += ConsumePendingReward;
			toastComp.Setup(m_pendingReward, refugee);

            // camera pan for rewards

            Vector3 targetPos = Vector3.zero;
            // Types without a case leave targetPos at Vector3.zero, which skips the pan below.
            switch (m_pendingReward.type)
            {
                case RewardType.Refugee:
                    targetPos = TreeManager.Instance.BuildingGraph.Campfire.UnityObject.transform.position;  // default behaviour: touchdown on center of tree next to campfire
                    if (trader != null)
                    {
                        targetPos = ((Component)trader.GetController()).transform.position;      // pan to trader, in case he spawned at game open and is not next to the campfire
                    }
                    else if (refugee.CharacterData.CharId == "Lucius" && refugee.GetHouse() != null)
                    {
                        targetPos = ((Component)refugee.GetController()).transform.position;    // pan to Lucius when he already has a house
                    }
                    targetPos.y += 210f;        // a tad higher to compensate for headbox
                    break;

                case RewardType.Blueprint:
                    targetPos = TreeManager.Instance.BuildingGraph.BuildersYard.UnityObject.transform.position;
                    targetPos.y += 210f;        // a tad higher to compensate for headbox
                    break;

                case RewardType.Weapon:
                    // Requires at least one storehouse, since First() throws on an empty sequence;
                    // the player house case below has the same requirement.
                    targetPos = TreeManager.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eStorehouse).First().UnityObject.transform.position;
                    targetPos.y += 210f;        // a tad higher to compensate for headbox
                    break;

                case RewardType.Acorn:
                case RewardType.SpecialPower:
                    targetPos = TreeManager.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.ePlayerHouse).First().UnityObject.transform.position;
                    targetPos.y += 210f;        // a tad higher to compensate for headbox
                    break;
            }

            if (targetPos != Vector3.zero)
			{
                PanZoomCamera(targetPos);
			}

			// The map stays hidden while the toast is up; OnToastPanelDismiss shows it again.
			MenuManager.Instance.ShowMapPanel(false);
		}
	}
	
	/// <summary>
	/// When false, ConsumePendingReward grants the reward without clearing it.
	/// </summary>
	public bool ConsumeReward
	{
		get; set;
	}
	
	/// <summary>
	/// Raises OnRewardGranted first, then applies the reward's own effect, then adds any currency.
	/// Example: a looted reward at Quest level gains currency with context QuestMissionLoot, while
	/// an unlooted reward at any other level uses DynamicMissionReward.
	/// </summary>
	public void AwardRewardToPlayer(MissionReward reward)
	{
		if (OnRewardGranted != null) OnRewardGranted(reward);
		
		AwardRewardToPlayer(reward.type, reward.rewardID, reward.amount);
		
		// Types with no currency mapping give Invalid and skip the gain.
		Currencies.Type currency = MissionReward.CurrencyTypeFromRewarType(reward.type);
		if (currency != Currencies.Type.Invalid)
		{
			Currencies.IncomeContext incomeContext = (reward.level == DifficultyLevel.Quest) ? (reward.looted ? Currencies.IncomeContext.QuestMissionLoot : Currencies.IncomeContext.QuestMissionReward) : (reward.looted ? Currencies.IncomeContext.DynamicMissionLoot : Currencies.IncomeContext.DynamicMissionReward);
			App.Instance.LRPlayer.Currencies.GainCurrency(currency, reward.amount, incomeContext, reward.missionDataSwrveId, reward.sectionID, true /* reward->mission, don't send to view */);
		}
		
		if (LittleRaidersAnalytics.Instance != null)
		{
						//Send off Equipment looted data to analytics
			if(reward.m_lootReward)
			{
				if(reward.type == RewardType.Weapon)
				{
					// "Unknown" is sent when no mission has been started.
					string missionName = App.Instance.MissionManager.LastStartedMission != null ? App.Instance.MissionManager.LastStartedMission.MissionName : "Unknown";
          	        LittleRaidersAnalytics.Instance.LR_WeaponCombatLoot(reward.rewardID,missionName);
				}
			}
		}
	}
	
	/// <summary>
	/// Amounts are shown only when positive and never for Acorn, Refugee, Blueprint or Weapon
	/// rewards.
	/// </summary>
	public bool DisplayRewardQuantity(MissionReward reward)
	{
		return reward.amount > 0 && reward.type != RewardType.Acorn && reward.type != RewardType.Refugee && reward.type != RewardType.Blueprint && reward.type != RewardType.Weapon;
	}
	
	//--------------------------------------------------------------
	//  Private Methods
	//--------------------------------------------------------------
	
	private void AwardRewardToPlayer(RewardType rewardType, string rewardID, int amount)
	{
		// Applies the non-currency effect of a reward. Amber, Silver, Food, Wood and Stone do
		// nothing here, and any type without a case is ignored.
		switch(rewardType)
		{
		case RewardType.Acorn:
			MonoSingleton<TreeManager>.Instance.TreeStructure.GrowTree();
			break;
		case RewardType.Refugee:
			// The refugee comes from m_rewardTempRefugeeID, not from rewardID. A refugee who is
			// already housed gets no setup, and the stored ID is cleared in every case.
			Character refugee = RewardTempRefugee;
			if (refugee != null && !refugee.HasBeenHoused)
			{
				// Requires an active quest mission, since its MissionData is read without a null
				// check.
				refugee.QuestIdAcquired = App.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID - 1;      // -1 to point to the quest mission that we follwed to get this reward, 0 is none.
				if (refugee.CharacterData.Data.charId == "Lucius")
				{
					App.Instance.PlayerInventory.ConsumeBlueprint("LuciusHouse1BP");
					// Lucius starts at level 3 with XP taken from the stats row
					// QueryCharacterLevelStats(3 - 1), that is, the row for level 2.
					int level = 3;
					refugee.CharacterData.SetNewLevel(level, true);
					refugee.CharacterData.XP = MonoSingleton<App>.Instance.GameDB.QueryCharacterLevelStats(level - 1).xpPerLevel;
					EquipmentItem EItem1 = MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>("LuciusShortSword") as EquipmentItem;
					EquipmentItem EItem2 = MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>("LuciusOakShield") as EquipmentItem;
					refugee.CharacterData.SetPrimaryEquipment(EItem1);
					refugee.CharacterData.SetSecondaryEquipment(EItem2);
				}
				else if (refugee.CharacterData.Data.charId == "Turk")
				{
					// for recruiting Turk, we display a blueprint reward as set by Design - and treat it as consumed potentially when the player goes to 
					// Turk's house (in AlchemistBuilding CleanUpActiveProductions()) but also in case the player has the blueprint in inventory and saves/
					// reloads into a state where CleanUp wouldn't subtract it -- in this case just force it now
					App.Instance.PlayerInventory.ConsumeBlueprint("AlchemistHouse1BP");
					EquipmentItem EItem1 = MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>("TurkCeramicGrenade") as EquipmentItem;
					EquipmentItem EItem2 = MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>("TurkWoollenPouch") as EquipmentItem;
					refugee.CharacterData.SetPrimaryEquipment(EItem1);
					refugee.CharacterData.SetSecondaryEquipment(EItem2);
				}
				else if (refugee.CharacterData.Data.charId == "Emelia")
				{
					App.Instance.PlayerInventory.ConsumeBlueprint("GuardianHouse1BP");
					EquipmentItem EItem1 = MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>("EmeliaIronRod") as EquipmentItem;
					EquipmentItem EItem2 = MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>("EmeliaChestplate") as EquipmentItem;
					refugee.CharacterData.SetPrimaryEquipment(EItem1);
					refugee.CharacterData.SetSecondaryEquipment(EItem2);
				}
				else if (refugee.CharacterData.Data.charId == "Sara")
				{
					App.Instance.PlayerInventory.ConsumeBlueprint("RogueHouse1BP");
					EquipmentItem EItem1 = MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>("SaraBaselard") as EquipmentItem;
					EquipmentItem EItem2 = MonoSingleton<App>.Instance.GameDB.QueryItem<EquipmentItem>("SaraBrassKnuckles") as EquipmentItem;
					refugee.CharacterData.SetPrimaryEquipment(EItem1);
					refugee.CharacterData.SetSecondaryEquipment(EItem2);
				}
				else
				{
					// Any other refugee is reset to level 1 with zero XP.
					refugee.CharacterData.SetNewLevel(1, true);
					refugee.CharacterData.XP = 0.0f;
				}
			}
			m_rewardTempRefugeeID = 0;
			break;
		case RewardType.Amber:
		case RewardType.Silver:
			// Handled by Currencies (called in AwardRewardToPlayer, which is the only public call that then calls this), called in several other places too
			// for offline accum
			break;
		case RewardType.Blueprint:
			// Blueprint rewards call ConsumeBlueprint with the reward's ID.
			App.Instance.PlayerInventory.ConsumeBlueprint(rewardID);
			break;
		case RewardType.SpecialPower:
			App.Instance.PlayerInventory.AddSpecialPower(rewardID);
			break;
		case RewardType.Food:
		case RewardType.Wood:
		case RewardType.Stone:
			// Handled by T.O.D. resource manager, called in more places for offline accum
			break;
		case RewardType.Weapon:
			App.Instance.PlayerInventory.AddEquipmentItem(rewardID, true);
			break;
		}
	}
	//--------------------------------------------------------------
	//  Getters
	//--------------------------------------------------------------

	public List<MapSectionRewards> GetMapSectionsRewards()
	{
		return m_sections;
	}

	/// <summary>
	/// Returns null when no section has that ID.
	/// </summary>
	public MapSectionRewards GetMapSectionRewards(int sectionID)
	{
		return m_sections.Find(x => x.SectionID.Equals(sectionID));
	}

		#region ISlot implementation

	public string Key { get { return "MissionRewardManager"; } }
	/// <summary>
	/// Writes inside a pushed key scope, in this order: the section count, each section at its list
	/// index, the refugee ID, and a flag. The pending reward is written only when that flag is
	/// true. ReadSaveData reads the same names back, so renaming a key stops existing saves from
	/// loading it.
	/// </summary>
	public void WriteSaveData(string key, int index)
	{
		List<MapSectionRewards> mapSections = GetMapSectionsRewards();

		OBROFENSaveData.Dico.Push(key, index);

				// MapSectionRewards
		OBROFENSaveData.Dico.SetValue("NumSections", mapSections.Count);

		for (int i = 0; i < mapSections.Count; i++)
		{
			mapSections[i].WriteSaveData(mapSections[i].Key, i);
		}
		OBROFENSaveData.Dico.SetValue("RewardTempRefugeeID", m_rewardTempRefugeeID);

		bool hasPendingReward = m_pendingReward != null;
		OBROFENSaveData.Dico.SetValue("PendingRewardPresent", hasPendingReward);
		if (hasPendingReward)
		{
			// Index -1 marks the single pending reward, matching the read in ReadSaveData.
			m_pendingReward.WriteSaveData("PendingReward", -1);
		}
		
		OBROFENSaveData.Dico.Pop();
	}

	public void ReadSaveData(string key, int index)
	{
		OBROFENSaveData.Dico.Push(key, index);
		
				// MapSectionRewards
		int numMapSections = OBROFENSaveData.Dico.GetValue("NumSections", 0);
		// The saved list replaces the current one and is not merged with records already built.
		m_sections.Clear();
		for (int i = 0; i < numMapSections; i++)
		{
			MapSectionRewards mapSec = new MapSectionRewards();
			// Each section reads from its own Key at its list index, mirroring the write.
			mapSec.ReadSaveData(mapSec.Key, i);
			m_sections.Add(mapSec);
		}
		// The default is a uint so the value matches the field's type; missing data means no
		// refugee.
		m_rewardTempRefugeeID = OBROFENSaveData.Dico.GetValue("RewardTempRefugeeID", (uint)0);

		bool pendingRewardPresent = OBROFENSaveData.Dico.GetValue("PendingRewardPresent", false);
		m_pendingReward = null;
		if (pendingRewardPresent)
		{
			// A placeholder reward is built and then filled in from save data.
			m_pendingReward = new MissionReward(0, RewardType.None, DifficultyLevel.Undefined, false, 0);
			m_pendingReward.ReadSaveData("PendingReward", -1);
		}

		OBROFENSaveData.Dico.Pop();
	}

	#endregion

		#region Reward Generation

	/// <summary>
	/// Considers every RewardType and excludes no reward IDs.
	/// </summary>
	public MissionReward CalculateMissionReward(DifficultyLevel level)
	{
		return CalculateMissionReward(
			level, 
			GameDatabase.EnumValues<RewardType>(),
			new List<string>(0)
		);
	}
	
	/// <summary>
	/// Gathers a chance for each reward type from eligible sections, then chooses one. A blocking
	/// reward wins if any qualifies; otherwise an amber roll may return early; otherwise a weighted
	/// roll decides. Returns null when nothing is chosen.
	/// </summary>
	public MissionReward CalculateMissionReward(DifficultyLevel level, List<RewardType> allowedRewards, List<string> disallowedRewardIds)
	{
		Dictionary<RewardType, DynamicMissionRCPair> dynamicRewardsChances = new Dictionary<RewardType, DynamicMissionRCPair>();	
		// Blocking rewards come from every incomplete section up to the current one; the special
		// rewards listed next come only from the current section.
		List<RewardType> blockingRewards = new List<RewardType>(new RewardType[]
		{
			RewardType.Acorn,
			RewardType.Blueprint,
			RewardType.Refugee,
			RewardType.Weapon,
			RewardType.SpecialPower,
		});
		List<RewardType> specialRewards = new List<RewardType>(new RewardType[]
		{
            RewardType.Food,
            RewardType.Silver,
            RewardType.Special,
            RewardType.Wood,
            RewardType.Stone
		});
		           
		int currentSectionId = App.Instance.MissionManager.CurrentSectionId;
        // This record must exist for the current section, because it is dereferenced below for
        // special and amber chances.
        MapSectionRewards maxSectionRewards = GetMapSectionRewards(currentSectionId);  

        // Sorting by SectionID lets the loop stop at the first section past the current one; the
        // sorted copy replaces m_sections.
        m_sections = m_sections.OrderBy(mapSec => mapSec.SectionID).ToList();

		foreach(MapSectionRewards curSectionRewards in m_sections)
		{
			if(curSectionRewards.SectionID > currentSectionId)
			{
				break;
			}
			else if(curSectionRewards.IsCompleted)
			{
				continue;
			}
			
			foreach(RewardType blockingRewardType in blockingRewards)
			{
				if(!allowedRewards.Contains(blockingRewardType))
				{
					continue;
				}
				else if(blockingRewardType == RewardType.Amber)
				{
					continue;
				}
				
				DynamicMissionRCPair dynamicMissionRCPair = curSectionRewards.GetRewardChance(blockingRewardType, level, disallowedRewardIds);
				if(dynamicMissionRCPair != null && dynamicMissionRCPair.Chance != 0f)
				{
					// Chances for the same type from several sections are summed onto the first
					// pair stored, which keeps that section. Example: Weapon 0.2 in section 3 and
					// 0.1 in section 4 give one section 3 pair set through SetChanceWithBonus with
					// 0.3.
					if(dynamicRewardsChances.ContainsKey(blockingRewardType))
					{
						dynamicRewardsChances[blockingRewardType].SetChanceWithBonus(dynamicRewardsChances[blockingRewardType].Chance + dynamicMissionRCPair.Chance);
					}
					else
					{
						dynamicRewardsChances.Add(dynamicMissionRCPair.reward, dynamicMissionRCPair);	
					}
				}
			}
		}					
		
		foreach(RewardType specialRewardType in specialRewards)
		{
			if(!allowedRewards.Contains(specialRewardType))
			{
				continue;
			}
			if(dynamicRewardsChances.ContainsKey(specialRewardType) || specialRewardType == RewardType.Amber)
			{
				continue;	
			}
			
			// Special rewards use only the current section and ignore disallowedRewardIds.
			DynamicMissionRCPair dynamicMissionRCPair = maxSectionRewards.GetRewardChance(specialRewardType, level, new List<string>(0));
			if(dynamicMissionRCPair != null && dynamicMissionRCPair.Chance != 0f)
			{
         	    dynamicRewardsChances.Add(dynamicMissionRCPair.reward, dynamicMissionRCPair);	
			}
		}
		
		// Blocker status comes from each pair's isBlocker flag; when any pair qualifies, no dice
		// are rolled.
		DynamicMissionRCPair dynamicRewardWithBlocker = null; 
		foreach(DynamicMissionRCPair pair in dynamicRewardsChances.Values)
		{
			// A blocker from a lower section always replaces the current choice. Within the same
			// section, only a strictly lower chance replaces it.
			if(pair.isBlocker)
			{
				// Take blocker with lowest section id, if several in same section, take the one with lowest percentage
				if(dynamicRewardWithBlocker == null || 
					pair.section.SectionID < dynamicRewardWithBlocker.section.SectionID ||
					(pair.section.SectionID == dynamicRewardWithBlocker.section.SectionID 
						&& pair.Chance < dynamicRewardWithBlocker.Chance)
				)
				{
					dynamicRewardWithBlocker = pair;
				}
			}
		}
		
		DynamicMissionRCPair dynamicMissionRCPairSelected = null;
		if(dynamicRewardWithBlocker != null)
		{
			dynamicMissionRCPairSelected = dynamicRewardWithBlocker;
		}
		else
		{
			List<DynamicMissionRCPair> rewardChances = new List<DynamicMissionRCPair>(dynamicRewardsChances.Values.Count);
			foreach(DynamicMissionRCPair rewardChancePair in dynamicRewardsChances.Values)
			{
				rewardChances.Add(rewardChancePair);
			}
			
			// Amber is tried first only when more than one other type is available. Its
			// single-entry roll uses a total of 1, so a pair with chance 0.25 wins when the roll
			// lands at or below 0.25, and the reward is tied to the current section.
			if(allowedRewards.Contains(RewardType.Amber) && rewardChances.Count > 1)
			{
				DynamicMissionRCPair amberChancePair = maxSectionRewards.GetRewardChance(RewardType.Amber, level, new List<string>(0));
				if(amberChancePair != null)
				{
					amberChancePair = RollDice(new List<DynamicMissionRCPair>(new DynamicMissionRCPair[1]{amberChancePair}), true);
					if(amberChancePair != null)
					{
						MissionReward amberReward = new MissionReward(maxSectionRewards.SectionID, amberChancePair.reward, level, false, 0);
						amberReward.Init();
						return amberReward;
					}
				}
			}
			
			// This roll first lowers the resource chances according to the player's stores, then
			// picks a pair.
			dynamicMissionRCPairSelected = RollDice(rewardChances, false, level);
		}
		
		if(dynamicMissionRCPairSelected == null)
		{
			return null;
		}
		// The reward belongs to the winning pair's section, which for summed blockers is the
		// lowest section the type was found in.
		MissionReward reward = new MissionReward(dynamicMissionRCPairSelected.section.SectionID, dynamicMissionRCPairSelected.reward, level, false, 0);
		reward.Init();
		return reward;
	}
	
	/// <summary>
	/// An Undefined level matches none of the difficulty cases in the full overload.
	/// </summary>
	private DynamicMissionRCPair RollDice(List<DynamicMissionRCPair> chances, bool maxChanceShouldBeOne)
	{
		return RollDice(chances, maxChanceShouldBeOne, DifficultyLevel.Undefined);
	}
	
	/// <summary>
	/// Picks one pair with probability proportional to its chance. With maxChanceShouldBeOne the
	/// total is fixed at 1, so the roll returns null when the chances add up to less than the roll.
	/// Otherwise, the Food, Wood, Stone and Silver chances are first lowered according to how full
	/// the player's stores are, and those new values are written onto the pairs themselves.
	/// </summary>
	private DynamicMissionRCPair RollDice(List<DynamicMissionRCPair> chances, bool maxChanceShouldBeOne, DifficultyLevel level)
	{
		float chanceTotal = 0;
	
		//Don't check chances if we have 1 chance only
		if(maxChanceShouldBeOne)
		{
			chanceTotal = 1;
		}
		else
		{
			// Used to check whether an easier difficulty on offer would already fill the resource
			// bar.
			List<DifficultyLevel> allowedMissionDifficulties = App.Instance.MissionManager.GetAllowedMissionDifficulties();
			foreach(DynamicMissionRCPair rcPair in chances)
			{
				if(rcPair.reward == RewardType.Food)
				{
					// Available food adds bakery stock and tree collectables (only in the Tree
					// state) and subtracts the health that injured, non-critical raiders still
					// need.
					float foodStored = 0f;
					float foodCommitted = 0f;
                    if (MonoSingleton<App>.Instance.IsInState("Tree"))
					{
		                List<Building> bakeries = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eBakery);
		                foreach (Building bakery in bakeries)
		                {
			                foodStored += (bakery as ResourceProductionBuilding).storedResourcePoints;
		                }
						foodStored += MonoSingleton<TreeManager>.Instance.TreeStructure.GetActiveCollectablesAmount();
					}
			
					List<Character> friendlies = App.Instance.CharacterManager.ListRaiders(false);
					foreach(Character friendly in friendlies)
					{
						if(!friendly.IsAtFullHealth() && !friendly.IsCriticallyInjured())
						{
							foodCommitted += (friendly.GetFullHealth() - friendly.GetHealth());
						}
					}
					
					float playerFood = MonoSingleton<App>.Instance.LRPlayer.Currencies.Food + foodStored - foodCommitted;
					float playerMaxFood = MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxFood;
					// Example: 300 available food against a maximum of 1000 gives 0.3; with a
					// scaling factor of 0.5, the chance is multiplied by 1 - 0.5 × 0.3 = 0.85.
					float foodPercentage = playerFood / playerMaxFood;
					
					
					MapSectionRewards mapSectionRewards = GetMapSectionRewards(rcPair.section.SectionID);
					switch(level)
					{
					// For a hard mission, the chance is zeroed if the food from one medium mission
					// would already reach the threshold; medium missions check easy in the same
					// way.
					case DifficultyLevel.Hard:
						if(allowedMissionDifficulties.Contains(DifficultyLevel.Medium))
						{
							int foodPerMedMission = mapSectionRewards.GetAmount(rcPair.reward, DifficultyLevel.Medium);
							float foodPercentageWithMedMission = (playerFood + foodPerMedMission) / playerMaxFood;
							if(foodPercentageWithMedMission >= MonoSingleton<App>.Instance.GameDB.MissionsGlobal.decreaseFoodMissionChanceIfFoodbarAbovePercentage)
							{
								rcPair.Chance = 0f;
							}
						}
						break;
					case DifficultyLevel.Medium:
						if(allowedMissionDifficulties.Contains(DifficultyLevel.Easy))
						{
							int foodPerMedMission = mapSectionRewards.GetAmount(rcPair.reward, DifficultyLevel.Easy);
							float foodPercentageWithMedMission = (playerFood + foodPerMedMission) / playerMaxFood;
							if(foodPercentageWithMedMission >= MonoSingleton<App>.Instance.GameDB.MissionsGlobal.decreaseFoodMissionChanceIfFoodbarAbovePercentage)
							{
								rcPair.Chance = 0f;
							}
						}
						break;	
					}
					rcPair.Chance =rcPair.Chance * (1f - MonoSingleton<App>.Instance.GameDB.MissionsGlobal.foodRewardChanceScalingFactor * foodPercentage);
					
					
					// At or above the threshold, the chance is cut by a further fraction, and a
					// full bar zeroes it. Example: chance 0.4 with a decrease of 0.25 becomes 0.3.
					if(foodPercentage >= MonoSingleton<App>.Instance.GameDB.MissionsGlobal.decreaseFoodMissionChanceIfFoodbarAbovePercentage)
					{
						if(foodPercentage >= 1f)
						{
							rcPair.Chance = 0f;
						}
						else
						{
							float foodMissionChanceToRemove = MonoSingleton<App>.Instance.GameDB.MissionsGlobal.foodMissionChanceDecrease * rcPair.Chance;
							rcPair.Chance = Mathf.Max(0, rcPair.Chance - foodMissionChanceToRemove);
						}
					}
				}
				else if(rcPair.reward == RewardType.Wood)
				{
					// Wood follows the food steps without the healing deduction or collectables;
					// sawmill stock counts only in the Tree state.
					float woodStored = 0f;
                    if (MonoSingleton<App>.Instance.IsInState("Tree"))
					{
		                List<Building> sawmills = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eSawmill);
		                foreach (Building sawmill in sawmills)
		                {
			                woodStored += (sawmill as ResourceProductionBuilding).storedResourcePoints;
		                }
					}
					float playerWoodPercentage = ((MonoSingleton<App>.Instance.LRPlayer.Currencies.Wood + woodStored) / MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxWood);
					
					MapSectionRewards mapSectionRewards = GetMapSectionRewards(rcPair.section.SectionID);
					switch(level)
					{
					case DifficultyLevel.Hard:
						if(allowedMissionDifficulties.Contains(DifficultyLevel.Medium))
						{
							int woodPerMedMission = mapSectionRewards.GetAmount(rcPair.reward, DifficultyLevel.Medium);
							float woodPercentageWithMedMission = (MonoSingleton<App>.Instance.LRPlayer.Currencies.Wood + woodStored + woodPerMedMission) / MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxWood;
							if(woodPercentageWithMedMission >= MonoSingleton<App>.Instance.GameDB.MissionsGlobal.decreaseWoodMissionChanceIfWoodbarAbovePercentage)
							{
								rcPair.Chance = 0f;
							}
						}
						break;
					case DifficultyLevel.Medium:
						if(allowedMissionDifficulties.Contains(DifficultyLevel.Easy))
						{
							int woodPerEasyMission = mapSectionRewards.GetAmount(rcPair.reward, DifficultyLevel.Easy);
							float woodPercentageWithEasyMission = (MonoSingleton<App>.Instance.LRPlayer.Currencies.Wood + woodStored + woodPerEasyMission) / MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxWood;
							if(woodPercentageWithEasyMission >= MonoSingleton<App>.Instance.GameDB.MissionsGlobal.decreaseWoodMissionChanceIfWoodbarAbovePercentage)
							{
								rcPair.Chance = 0f;
							}
						}
						break;	
					}
					rcPair.Chance = rcPair.Chance * (1f - MonoSingleton<App>.Instance.GameDB.MissionsGlobal.woodRewardChanceScalingFactor * playerWoodPercentage);
										
					if(playerWoodPercentage >= MonoSingleton<App>.Instance.GameDB.MissionsGlobal.decreaseWoodMissionChanceIfWoodbarAbovePercentage)
					{
						if(playerWoodPercentage >= 1f)
						{
							rcPair.Chance = 0f;
						}
						else
						{
							float woodMissionChanceToRemove = MonoSingleton<App>.Instance.GameDB.MissionsGlobal.woodMissionChanceDecrease * rcPair.Chance;
							rcPair.Chance = Mathf.Max(0, rcPair.Chance - woodMissionChanceToRemove);
						}
					}
				}
				else if(rcPair.reward == RewardType.Stone)
				{
					// Stone follows the wood steps using stonemason stock.
					float stoneStored = 0f;
                    if (MonoSingleton<App>.Instance.IsInState("Tree"))
					{
		                List<Building> sawmills = MonoSingleton<TreeManager>.Instance.BuildingGraph.GetBuildingsFromType(Building.eBuildingType.eStonemason);
		                foreach (Building sawmill in sawmills)
		                {
			                stoneStored += (sawmill as ResourceProductionBuilding).storedResourcePoints;
		                }
					}
					float playerStonePercentage = ((MonoSingleton<App>.Instance.LRPlayer.Currencies.Stone + stoneStored) / MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxStone);
					
					MapSectionRewards mapSectionRewards = GetMapSectionRewards(rcPair.section.SectionID);
					switch(level)
					{
					case DifficultyLevel.Hard:
						if(allowedMissionDifficulties.Contains(DifficultyLevel.Medium))
						{
							int stonePerMedMission = mapSectionRewards.GetAmount(rcPair.reward, DifficultyLevel.Medium);
							float stonePercentageWithMedMission = (MonoSingleton<App>.Instance.LRPlayer.Currencies.Stone + stoneStored + stonePerMedMission) / MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxStone;
							if(stonePercentageWithMedMission >= MonoSingleton<App>.Instance.GameDB.MissionsGlobal.decreaseStoneMissionChanceIfStonebarAbovePercentage)
							{
								rcPair.Chance = 0f;
							}
						}
						break;
					case DifficultyLevel.Medium:
						if(allowedMissionDifficulties.Contains(DifficultyLevel.Easy))
						{
							int stonePerEasyMission = mapSectionRewards.GetAmount(rcPair.reward, DifficultyLevel.Easy);
							float stonePercentageWithEasyMission = (MonoSingleton<App>.Instance.LRPlayer.Currencies.Stone + stoneStored + stonePerEasyMission) / MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxStone;
							if(stonePercentageWithEasyMission >= MonoSingleton<App>.Instance.GameDB.MissionsGlobal.decreaseStoneMissionChanceIfStonebarAbovePercentage)
							{
								rcPair.Chance = 0f;
							}
						}
						break;	
					}
					rcPair.Chance = rcPair.Chance * (1f - MonoSingleton<App>.Instance.GameDB.MissionsGlobal.stoneRewardChanceScalingFactor * playerStonePercentage);
										
					if(playerStonePercentage >= MonoSingleton<App>.Instance.GameDB.MissionsGlobal.decreaseStoneMissionChanceIfStonebarAbovePercentage)
					{
						if(playerStonePercentage >= 1f)
						{
							rcPair.Chance = 0f;
						}
						else
						{
							float stoneMissionChanceToRemove = MonoSingleton<App>.Instance.GameDB.MissionsGlobal.stoneMissionChanceDecrease * rcPair.Chance;
							rcPair.Chance = Mathf.Max(0, rcPair.Chance - stoneMissionChanceToRemove);
						}
					}
				}				
				else if(rcPair.reward == RewardType.Silver)
				{
					// Silver is clamped to the range 0 to 1 and has no difficulty check and no
					// zeroing at a full bar.
					float playerMaxSilver = MonoSingleton<App>.Instance.LRPlayer.Currencies.MaxSilver;
					float playerSilverPercentage = Mathf.Clamp(MonoSingleton<App>.Instance.LRPlayer.Currencies.Silver / playerMaxSilver, 0f, 1f);
					
					rcPair.Chance = rcPair.Chance * (1f - MonoSingleton<App>.Instance.GameDB.MissionsGlobal.silverRewardChanceScalingFactor * playerSilverPercentage);
					
					
					if(playerSilverPercentage >= MonoSingleton<App>.Instance.GameDB.MissionsGlobal.decreaseSilverMissionChanceIfSilverAbovePercentage)
					{
						float silverMissionChanceToRemove = MonoSingleton<App>.Instance.GameDB.MissionsGlobal.silverMissionChanceDecrease * rcPair.Chance;
						rcPair.Chance = Mathf.Max(0, rcPair.Chance - silverMissionChanceToRemove);
					}
				}
				
				
				// The total is built from the adjusted chances.
				chanceTotal += rcPair.Chance;
			}
			
			// If every chance was reduced to zero, nothing is chosen.
			if(chanceTotal <= float.Epsilon)
			{
				return null;
			}
		}
        // Sorting uses DynamicMissionRCPair's own ordering, which fixes the order of the
        // cumulative bands.
        chances.Sort();
		// The roll starts above zero, so pairs whose chance was reduced to 0 never win. Example:
		// chances 0.2 and 0.5 form bands ending at 0.2 and 0.7, and a roll of 0.45 returns the
		// second pair.
		float roll = UnityEngine.Random.Range(0.00010f, chanceTotal);
		float soFar = 0;
		
		foreach(DynamicMissionRCPair rcPair in chances)
		{
			soFar += rcPair.Chance;
			if(roll <= soFar)
			{
				return rcPair;
			}
		}
		
		// Reached only when the roll exceeds the running sum, which can happen on the fixed-total
		// path.
		return null;
	}
		
	#endregion
	
		#region Lucius specific flow :-(

	/// <summary>
	/// When Lucius finishes arriving, a refugee reward mission is spawned.
	/// </summary>
	private void OnVillagerInFinished(Character c)
	{
		if (c.CharacterData.CharId == "Lucius")
		{
			App.Instance.MissionManager.SpawnDynamicMissionFromReward(RewardType.Refugee, DifficultyLevel.Undefined, true, true);
		}
	}
	
	#endregion
	
	/// <summary>
	/// Static, so listeners need no reference to the manager; it is raised before a reward's
	/// effects are applied.
	/// </summary>
	public static System.Action<MissionReward> OnRewardGranted;
	/// <summary>
	/// Raised at the end of OnToastPanelDismiss; the panel argument may be null.
	/// </summary>
	public static System.Action<ToastPanel> OnToastPanelDismissEvent;
	
	// [-----------------------------------------------] 
	private List<MapSectionRewards>	m_sections = new List<MapSectionRewards>();

	/// <summary>
	/// Only one reward can be pending at a time, and setting another replaces it.
	/// </summary>
	private MissionReward	m_pendingReward = null;
	/// <summary>
	/// 0 means no refugee; the uint type matches the value written to and read from save data.
	/// </summary>
	private uint			m_rewardTempRefugeeID;	// for refugee rewards only
}
