#if DEVELOPMENT_BUILD || UNITY_EDITOR
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Raiders;
using UnityEngine;

public class OptionsCheats : MonoBehaviour
{
	public static bool clockEnabled;
	public static bool forceNight;
	public static bool timeWarp;
	public static bool onlyDeployRobin;
	public static bool invincible;
	public static bool inCombatDebugEnabled;
	public static bool dontCompleteMission;
	public static string restoreIAPMessage = string.Empty;

	bool EmissionsDebuginfo;
	bool MmissionsDebuginfo;
	bool HmissionsDebuginfo;

	public GameObject m_CheatsMenuTree;
	public GameObject m_CheatsMenuMap;
	public GameObject m_CheatsSkipTime;
	public GameObject m_CheatsMissionsDebug;
	public GameObject m_CheatsMapDynMissionsDebug;
	public GameObject m_CheatsBlueprintsDebug;
	public GameObject m_CheatsObjective;
	public GameObject m_CheatsAchievement;
	public GameObject m_SaveLoad;
	public GameObject m_Notifications;
	
	public UIDraggablePanel m_blueprintPanel;
	public UIDraggablePanel m_stonesPanel;
	public GameObject m_buttonPrefab;
	
	public GameObject m_CheatsIngame;
	
	public GameObject m_DebugInfoPanelTree;
	public GameObject m_DebugInfoPanelInGame;
	
	public GameObject m_HealthGaugeOBJ;
	public UILabel m_HealthGaugeLabel;

    public UILabel m_connectionStateLabel;
	
	[SerializeField] private GameObject m_treeRaidersPanel;
	[SerializeField] private GameObject m_treeProgressPanel;
	[SerializeField] private GameObject m_treeResourcesPanel;
	[SerializeField] private GameObject m_treeGeneralPanel;
	[SerializeField] private GameObject m_treeWishingWellPanel;
	[SerializeField] private GameObject m_treeObjectivesPanel;
	[SerializeField] private GameObject m_treeAchievementsPanel;
	[SerializeField] private GameObject m_treeMissionPanel;
	[SerializeField] private GameObject m_socialTestPanel;
	[SerializeField] private UILabel m_ignoreCostLabel;

	private void ShowRaiders()
	{
		if (!UICheckbox.current.isChecked) { return; }
		m_treeRaidersPanel.SetActive(true);
		m_treeProgressPanel.SetActive(false);
		m_treeResourcesPanel.SetActive(false);
		m_treeGeneralPanel.SetActive(false);
		m_treeWishingWellPanel.SetActive(false);
		m_treeObjectivesPanel.SetActive(false);
		m_treeAchievementsPanel.SetActive(false);
		m_treeMissionPanel.SetActive(false);
		m_socialTestPanel.SetActive(false);
	}
	
	private void ShowResources()
	{
		if (!UICheckbox.current.isChecked) { return; }
		m_treeRaidersPanel.SetActive(false);
		m_treeProgressPanel.SetActive(false);
		m_treeResourcesPanel.SetActive(true);
		m_treeGeneralPanel.SetActive(false);
		m_treeWishingWellPanel.SetActive(false);
		m_treeObjectivesPanel.SetActive(false);
		m_treeAchievementsPanel.SetActive(false);
		m_treeMissionPanel.SetActive(false);
		m_socialTestPanel.SetActive(false);
	}

	private void ShowProgress()
	{
		if( !UICheckbox.current.isChecked ) { return; }
		m_treeRaidersPanel.SetActive(false);
		m_treeProgressPanel.SetActive(true);
		m_treeResourcesPanel.SetActive(false);
		m_treeGeneralPanel.SetActive(false);
		m_treeWishingWellPanel.SetActive(false);
		m_treeObjectivesPanel.SetActive(false);
		m_treeAchievementsPanel.SetActive(false);
		m_treeMissionPanel.SetActive(false);
		m_socialTestPanel.SetActive(false);
	}
	
	private void ShowGeneral()
	{
		if( !UICheckbox.current.isChecked ) { return; }
		m_treeRaidersPanel.SetActive(false);
		m_treeProgressPanel.SetActive(false);
		m_treeResourcesPanel.SetActive(false);
		m_treeGeneralPanel.SetActive(true);
		m_treeWishingWellPanel.SetActive(false);
		m_treeObjectivesPanel.SetActive(false);
		m_treeAchievementsPanel.SetActive(false);
		m_treeMissionPanel.SetActive(false);
		m_socialTestPanel.SetActive(false);
	}
	
	private void ShowObjectives()
	{
		if( !UICheckbox.current.isChecked ) { return; }
		m_treeRaidersPanel.SetActive(false);
		m_treeProgressPanel.SetActive(false);
		m_treeResourcesPanel.SetActive(false);
		m_treeGeneralPanel.SetActive(false);
		m_treeWishingWellPanel.SetActive(false);
		m_treeObjectivesPanel.SetActive(true);
		m_treeAchievementsPanel.SetActive(false);
		m_treeMissionPanel.SetActive(false);
		m_socialTestPanel.SetActive(false);
	}

	private void ShowWishingWell()
	{
		if (!UICheckbox.current.isChecked) { return; }
		m_treeRaidersPanel.SetActive(false);
		m_treeProgressPanel.SetActive(false);
		m_treeResourcesPanel.SetActive(false);
		m_treeGeneralPanel.SetActive(false);
		m_treeWishingWellPanel.SetActive(true);
		m_treeObjectivesPanel.SetActive(false);
		m_treeAchievementsPanel.SetActive(false);
		m_treeMissionPanel.SetActive(false);
		m_socialTestPanel.SetActive(false);
		this.ShowWishingWellDebugInfo(); 
	}
	
	private void ShowAchievements()
	{
		if( !UICheckbox.current.isChecked ) { return; }
		m_treeRaidersPanel.SetActive(false);
		m_treeProgressPanel.SetActive(false);
		m_treeResourcesPanel.SetActive(false);
		m_treeGeneralPanel.SetActive(false);
		m_treeWishingWellPanel.SetActive(false);
		m_treeObjectivesPanel.SetActive(false);
		m_treeAchievementsPanel.SetActive(true);
		m_treeMissionPanel.SetActive(false);
		m_socialTestPanel.SetActive(false);
	}

	private void ShowMissions()
	{
		if (!UICheckbox.current.isChecked) { return; }
		m_treeRaidersPanel.SetActive(false);
		m_treeProgressPanel.SetActive(false);
		m_treeResourcesPanel.SetActive(false);
		m_treeGeneralPanel.SetActive(false);
		m_treeWishingWellPanel.SetActive(false);
		m_treeObjectivesPanel.SetActive(false);
		m_treeAchievementsPanel.SetActive(false);
		m_treeMissionPanel.SetActive(true);
		m_socialTestPanel.SetActive(false);

	}
	
	private void ShowSocialTest()
	{
		if( !UICheckbox.current.isChecked ) { return; }
		m_treeRaidersPanel.SetActive(false);
		m_treeProgressPanel.SetActive(false);
		m_treeResourcesPanel.SetActive(false);
		m_treeGeneralPanel.SetActive(false);
		m_treeWishingWellPanel.SetActive(false);
		m_treeObjectivesPanel.SetActive(false);
		m_treeAchievementsPanel.SetActive(false);
		m_treeMissionPanel.SetActive(false);
		m_socialTestPanel.SetActive(true);

		m_socialTestPanel.transform.Find( "CrashBeforeIAP" ).GetComponentInChildren<UILabel>().text = "CrashBeforeIAP: " + (crashBeforeIAP ? "true" : "false");
		m_socialTestPanel.transform.Find( "CrashAfterIAP" ).GetComponentInChildren<UILabel>().text = "CrashAfterIAP: " + (crashAfterIAP ? "true" : "false");

	}

	public static bool crashBeforeIAP = false;
	public static bool crashAfterIAP = false;

	void Start()
	{
		CheckDynamicMissions();
	}

	public void TestFacebookLike()
	{
		SocialManager.Instance.LikeFacebook();
	}

	public void CheckDynamicMissions()
	{
		List<MissionData> missed = App.Instance.GameDB.GetAllDynamicMissions();
		foreach( MissionData md in missed )
		{
			try
			{
			}
			catch( System.Exception )
			{
			}
		}
	}
	
	public void TriggerDailyReward()
	{
		TreeManager.Instance.DailyRewardManager.Debug_TriggerDailyReward();
	}
	
	public void ToggleWishingWell()
	{
		TreeManager.Instance.BuildingGraph.WishingWell.WishingEnabled = !TreeManager.Instance.BuildingGraph.WishingWell.WishingEnabled;
	}
	
	public void ClearPlayerInventory()
	{
		App.Instance.PlayerInventory.EquipmentItems.Clear();
	}
	
	public void AddLootedItemToStoreouse()
	{
		App.Instance.PlayerInventory.AddEquipmentItem( "Gladius", true);
	}

	void UnlockBlueprints()
	{
		foreach( BlueprintData d in App.Instance.GameDB.Blueprints )
		{
			if( App.Instance.PlayerInventory.GetConsumedBlueprint(d.id) == null )
			{
				App.Instance.PlayerInventory.ConsumeBlueprint( d.id );
			}
		}
	}

	void UnlockBlueprint()
	{
		if( App.Instance.PlayerInventory.GetConsumedBlueprint( UICamera.currentTouch.current.name ) == null )
		{
			App.Instance.PlayerInventory.ConsumeBlueprint( UICamera.currentTouch.current.name );
		}
	}

	public void ShowCheats()
	{
		if (App.Instance.CheatsEnabled)
		{
			if (App.Instance.IsInState("Tree"))
			{
				m_CheatsMenuTree.SetActive(!m_CheatsMenuTree.activeSelf);
			}
			else if (App.Instance.IsInState("Map"))
			{
				m_CheatsMenuMap.SetActive(!m_CheatsMenuMap.activeSelf);
				m_CheatsMapDynMissionsDebug.SetActive(false);
			}
			else
			{
				m_CheatsIngame.SetActive(!m_CheatsIngame.activeSelf);
			}
		}
	}

	void ServerLog()
	{
		ServerLog serverLog = RaidersServer.instance.GetComponent<ServerLog>();
		serverLog.enabled = !serverLog.enabled;
	}

	public void OpenDynamicMissionsDebugMenu()
	{
		m_CheatsMenuTree.SetActive(false);
		m_CheatsMissionsDebug.SetActive(true);
	}

	public void OpenBlueprintsMenu()
	{
		m_CheatsMenuTree.SetActive(false);
		m_CheatsBlueprintsDebug.SetActive(true);
		m_blueprintPanel.ResetPosition();
		m_blueprintPanel.GetComponent<UIGrid>().QueueRepositioning = true;
	}

	public void HideMissionsDebugPopup()
	{
		GameObject m_DebugInfoPanel = null;
		if (App.Instance.IsInState("Tree") || App.Instance.IsInState("Map"))
		{
			m_DebugInfoPanel = m_DebugInfoPanelTree;
		}
		else
		{
			m_DebugInfoPanel = m_DebugInfoPanelInGame;
		}

		m_DebugInfoPanel.SetActive(false);

		if (!App.Instance.IsInState("Tree")) { App.Instance.GameTimer.Pause( false ); } 
	}
	public void HideBlueprintsPopup()
	{
		m_CheatsBlueprintsDebug.SetActive(false);
	}
	
	public void CompleteEasyDynamicMission()
	{
		Mission m = App.Instance.MissionManager.GetDynamicMissionAtSlot(MissionSlot.One);
		if( m != null )
		{
			App.Instance.MissionManager.DebugCompleteDynamicMission(m);
		}
	}

	public void CompleteMediumDynamicMission()
	{
		Mission m = App.Instance.MissionManager.GetDynamicMissionAtSlot(MissionSlot.Two);
		if (m != null)
		{
			App.Instance.MissionManager.DebugCompleteDynamicMission(m);
		}
	}

	public void CompleteHardDynamicMission()
	{
		Mission m = App.Instance.MissionManager.GetDynamicMissionAtSlot(MissionSlot.Three);
		if( m != null )
		{
			App.Instance.MissionManager.DebugCompleteDynamicMission(m);
		}
	}
	
	public void SpawnEasyDynamicMission()
	{
		App.Instance.MissionManager.Debug_SpawnDynamicMission( MissionSlot.One, string.Empty);
	}
	
	public void SpawnMediumDynamicMission()
	{
		App.Instance.MissionManager.Debug_SpawnDynamicMission( MissionSlot.Two, string.Empty);
	}

	public void SpawnHardDynamicMission()
	{
		App.Instance.MissionManager.Debug_SpawnDynamicMission( MissionSlot.Three, string.Empty);
	}

	public void SpawnVillagerMission()
	{
		App.Instance.MissionManager.SpawnDynamicMissionFromReward( RewardType.Refugee );
	}

	public void ToggleEMissionDebug()
	{
		EmissionsDebuginfo = !EmissionsDebuginfo;
	}
	public void ToggleMMissionDebug()
	{
		MmissionsDebuginfo = !MmissionsDebuginfo;
	}
	public void ToggleHMissionDebug()
	{
		HmissionsDebuginfo = !HmissionsDebuginfo;
	}
	
	int SortSectionsDescending(MapSectionRewards x, MapSectionRewards y)
	{
		return y.SectionID - x.SectionID;
	}
	
	public void ShowSectionsDebugPopup()
	{
		if (m_treeMissionPanel != null)
		{
			m_treeMissionPanel.SetActive(false);
		}
		string debuginfo = string.Empty;
		List<MapSectionRewards> sections = App.Instance.MissionRewardsManager.GetMapSectionsRewards();
		int curSectionID = App.Instance.MissionManager.CurrentSectionId;
		sections.Sort(SortSectionsDescending);
		
		foreach (MapSectionRewards msr in sections)
		{
			if (msr.SectionID > curSectionID)
			{
				continue;
			}
			debuginfo += "*************************************\nSection: " + msr.SectionID + "\n*************************************\n";
			debuginfo += "Completed: " + msr.IsCompleted + "\n";
			
			if (msr.IsCompleted)
			{
				debuginfo += "\n";
				continue;
			}
			
			foreach (DifficultyLevel curDiff in Enum.GetValues(typeof(DifficultyLevel)))
			{
				if (curDiff == DifficultyLevel.Undefined || curDiff == DifficultyLevel.Quest)
				{
					continue;
				}
				
				debuginfo += "\n++++++++++++++++++++++\n";
				debuginfo += "Section" + msr.SectionID + " " + curDiff + " Rewards:\n";
				debuginfo += "++++++++++++++++++++++\n";
				
				foreach (RewardType rewardType in Enum.GetValues(typeof(RewardType)))
				{
					if (rewardType == RewardType.None || rewardType == RewardType.Trader || rewardType == RewardType.Silver || rewardType == RewardType.Food || rewardType == RewardType.Wood || rewardType == RewardType.Stone)
					{
						continue;
					}
					debuginfo += "-------" + rewardType + ": -------\n";
					
					if (rewardType == RewardType.Refugee || rewardType == RewardType.Acorn || rewardType == RewardType.Weapon)
					{
						debuginfo += "Completed: " + msr.GetCollectedAmount(rewardType, curDiff) + "\n";
						debuginfo += "Uncompleted: " + (msr.GetAmount(rewardType, curDiff) - msr.GetCollectedAmount(rewardType, curDiff)) + "\n";
					}
					else
					{
						int count = 0;
						List<string> completedRewardIds = msr.GetSectionCompletedRewardIds(rewardType, curDiff);
						if (completedRewardIds == null)
						{
							continue;
						}
						debuginfo += "Completed: ";
						foreach (string rewardID in completedRewardIds)
						{
							debuginfo += rewardID + ",";
							if (count++ % 3 == 0)
							{
								debuginfo += "\n";
							}
						}
						if (completedRewardIds.Count == 0)
						{
							debuginfo += "XXX - None!!\n";
						}
						if (debuginfo.EndsWith(","))
						{
							debuginfo += "\n";
						}
						
						List<string> uncompletedRewardIds = msr.GetSectionUncompletedRewardsIds(rewardType, curDiff);
						if (uncompletedRewardIds == null)
						{
							continue;
						}
						debuginfo += "Uncompleted: ";
						foreach (string rewardID in uncompletedRewardIds)
						{
							debuginfo += rewardID + ",";
							if (count++ % 3 == 0)
							{
								debuginfo += "\n";
							}
						}
						if (uncompletedRewardIds.Count == 0)
						{
							debuginfo += "XXX - None!!\n";
						}
						if (debuginfo.EndsWith(","))
						{
							debuginfo += "\n";
						}
					}
				}
			}
			debuginfo += "\n";
		}
		ShowDebugPanel( debuginfo );
	}

	public void ShowCurrentEasyMissionDebugInfo()
	{
		ShowMissionDebugPanel(App.Instance.MissionManager.GetDynamicMissionAtSlot(MissionSlot.One));
	}
	public void ShowCurrentMediumMissionDebugInfo()
	{
		ShowMissionDebugPanel(App.Instance.MissionManager.GetDynamicMissionAtSlot(MissionSlot.Two));
	}
	public void ShowCurrentHardMissionDebugInfo()
	{
		ShowMissionDebugPanel(App.Instance.MissionManager.GetDynamicMissionAtSlot(MissionSlot.Three));
	}

	public void ShowMissionsDebugPopup( Mission m)
	{
		switch( m.DifficultyLevel )
		{
		case DifficultyLevel.Easy:
			if (!EmissionsDebuginfo) { return; }
			break;
		case DifficultyLevel.Medium:
			if (!MmissionsDebuginfo) { return; }
			break;
		case DifficultyLevel.Hard:
			if (!HmissionsDebuginfo) { return; }
			break;
		case DifficultyLevel.Undefined:
		case DifficultyLevel.Quest:
			return;
		}

		ShowMissionDebugPanel( m );
	}

	public void ShowWishingWellDebugInfo()
	{
	}

	public void ShowMissionDebugPanel( Mission m)
	{
		if (m == null)
		{
			return;
		}
		string debugInfo = "Mission: " + m.MapLocationID + "\nDifficulty: " + m.DifficultyLevel + "\nScript: " + m.GetMissionScript() + "\nMapLocation: " + m.GetMapLocation().id + "\nMapSection : " +m.Reward.sectionID+ "\nMapRegion: " + m.GetMapLocation().mapRegion + "\nEnemyLevel: " + m.GetMapLocation().enemyLevel +
			"\nRewardType: " + m.Reward.type + "\nRewardAmount: " + m.Reward.amount + "\nRewardID: " + m.Reward.rewardID + "\nAlready Completed " + m.DifficultyLevel + " RewardIDs :\n";
		MapSectionRewards mapSection = m.Reward.Section;
		if (mapSection != null)
		{
			List<string> completedRewardIds = mapSection.GetSectionCompletedRewardIds(m.Reward);
			if (completedRewardIds != null)
			{
				int count = 0;
				foreach (string rewardID in completedRewardIds)
				{
					count++;
					debugInfo += rewardID + ",";
					if (count % 3 == 0)
					{
						debugInfo += "\n";
					}
				}
				debugInfo += "\n";
			}
		}
		ShowDebugPanel( debugInfo );
	}
	public void Ingame_ShowMissionScriptDebugPanel()
	{
		Mission activeMission = App.Instance.MissionManager.LastStartedMission;
		if(activeMission == null)
		{
			return;
		}
		ShowMissionScriptDebugPanel(activeMission);
	}
	public void Map_ShowMissionScriptDebugPanel()
	{
		LevelMarker SelectedLevel = MapController.GetInstance().SelectedLevel;
		Mission activeMission = null;
		if( SelectedLevel != null)
		{
			activeMission = SelectedLevel.GetActiveMission();
		}
		if(activeMission == null)
		{
			return;
		}
		ShowMissionScriptDebugPanel(activeMission);
	}

	void ShowMissionScriptDebugPanel( Mission activeMission )
	{
		string scripts = "Mission scripts : ";
		foreach (string script in activeMission.GetMissionScript())
		{
			scripts += script + ",";
		}
		scripts = scripts.Substring(0, scripts.Length - 1);
		string debugInfo = scripts + "\n Enemies Level: " + activeMission.GetEnemyLevel() +
					"\n Map Location ID: " + activeMission.GetMapLocation().id + "\nPage: " + CombatController.GetInstance().CurrentMissionPageIndex + "\n Map Section ID: " + activeMission.GetMapSection() +
					"\n Level Layout: " + activeMission.GetCombatScene() + "\n Reward: " + activeMission.Reward.type.ToString()
					+ "\n";

		if (activeMission.Reward.rewardID != string.Empty)
		{
			debugInfo += "RewardID: " + activeMission.Reward.rewardID + "\n";
		}
		ShowDebugPanel( debugInfo );
	}
	
	public void Mute()
	{
		Options opt = App.Instance.GameOptions;
		opt.MasterVolume = opt.MasterVolume > .0f ? .0f : 1.0f;
		opt.MusicVolume = opt.MusicVolume > .0f ? .0f : 1.0f;
	}
	
	public void UnlockAllBuildings()
	{
		App.Instance.UnlockAllBuildings = true;
	}

	public void AddHero()
	{
		string[] heroes = new string[]{ "Lucius", "Turk", "Emelia" };
		foreach( string hero in heroes )
		{
			if( App.Instance.CharacterManager.GetCharacter(hero) == null )
			{
				addCharacter( hero );
				break;
			}
		}
	}

	public void AddTrader()
	{
		if (!App.Instance.CharacterManager.CharacterExists("Trader"))
		{
			Character newCharacter = App.Instance.CharacterManager.CreateTrader();
			newCharacter.CreateAvatar(new TraderAvatar(newCharacter));
		}
	}

	public void ToggleVillager()
	{
		if (App.Instance.LRPlayer.GetFreeCampfireSlots() > 0)
		{
			Character newVillager = App.Instance.CharacterManager.GenerateVillager("Darkwood", 1, true);
			App.Instance.CharacterManager.AddCharacter(newVillager);
			newVillager.CreateAvatar(new HumanAvatar(newVillager));
			
			TreeManager.Instance.BuildingGraph.Campfire.AddWaitingCharacter( newVillager, true );
		}
	}

	public void ToggleUniqueVillager()
	{
		if (App.Instance.LRPlayer.GetFreeCampfireSlots() > 0)
		{
			Character newVillager = App.Instance.CharacterManager.GenerateVillager("Darkwood", 1, false);
			App.Instance.CharacterManager.AddCharacter(newVillager);
			newVillager.CreateAvatar(new HumanAvatar(newVillager));
			
			TreeManager.Instance.BuildingGraph.Campfire.AddWaitingCharacter( newVillager, true );
		}
	}

	void addCharacter( string type )
	{
		if(App.Instance.LRPlayer.GetFreeCampfireSlots() > 0)
		{
			Character NewCharacter = App.Instance.CharacterManager.GenerateCharacter(type);
			App.Instance.CharacterManager.AddCharacter(NewCharacter);
			NewCharacter.CreateAvatar(new HumanAvatar(NewCharacter));

			TreeManager.Instance.BuildingGraph.Campfire.AddWaitingCharacter( NewCharacter, true );
		}
	}
		
	public void MaxFood()
	{
		App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Food, 2000, Currencies.IncomeContext.Cheat, Currencies.Type.Food.ToString());
	}
	
	public void RemoveFood()
	{
		App.Instance.LRPlayer.Currencies.SpendCurrency(Currencies.Type.Food, App.Instance.LRPlayer.Currencies.MaxFood / 10, Currencies.ExpenditureContext.Cheat, Currencies.Type.Food.ToString());
		App.Instance.LRPlayer.Currencies.SpendCurrency(Currencies.Type.Wood, Mathf.Max(1, App.Instance.LRPlayer.Currencies.MaxWood / 10), Currencies.ExpenditureContext.Cheat, Currencies.Type.Wood.ToString());
		
	}
	
	public void Add50Gold()
	{
		App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Amber, 5000, Currencies.IncomeContext.Cheat, Currencies.Type.Amber.ToString());
	}

	void ClearAmber()
	{
		App.Instance.LRPlayer.Currencies.ClearCurrency(Currencies.Type.Amber);
	}
	void ClearWood()
	{
		App.Instance.LRPlayer.Currencies.ClearCurrency(Currencies.Type.Wood);
	}
	void ClearStone()
	{
		App.Instance.LRPlayer.Currencies.ClearCurrency(Currencies.Type.Stone);
	}
	void ClearFood()
	{
		App.Instance.LRPlayer.Currencies.ClearCurrency(Currencies.Type.Food);
	}
	void ClearSilver()
	{
		App.Instance.LRPlayer.Currencies.ClearCurrency(Currencies.Type.Silver);
	}

	void ToggleIgnoreCosts()
	{
		bool isCostIgnored = App.Instance.LRPlayer.Currencies.ToggleIgnoreCost();
		m_ignoreCostLabel.text = "IgnoreCosts:" + (isCostIgnored == true? "TRUE": "FALSE");
	}

	public void Add50Silver()
	{
		App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Silver, 50000, Currencies.IncomeContext.Cheat, Currencies.Type.Silver.ToString());
	}
	
	public void AddWood()
	{
		App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Wood, 100, Currencies.IncomeContext.Cheat, Currencies.Type.Wood.ToString());
	}
	
	public void AddStone()
	{
		App.Instance.LRPlayer.Currencies.GainCurrency(Currencies.Type.Stone, 100, Currencies.IncomeContext.Cheat, Currencies.Type.Stone.ToString());
	}
	
	public void LevelUp()
	{
		Character focusedChar = MenuManager.Instance.CharacterFocused;
		if( focusedChar != null )
			focusedChar.Debug_LevelUp();
	}
	
	public void Add1000XP()
	{
		Character focusedChar = MenuManager.Instance.CharacterFocused;
		if( focusedChar != null )
			focusedChar.Debug_AddXP( 1000.0f );
	}
	
	public void Add10000XP()
	{
		Character focusedChar = MenuManager.Instance.CharacterFocused;
		if( focusedChar != null )
			focusedChar.Debug_AddXP( 10000.0f );
	}
	
	public void AddAcorn()
	{
		TreeManager.Instance.TreeStructure.GrowTree();
	}
	
	public void RemoveHealth()
	{
		if (MenuManager.Instance.CharacterFocused == null) { return; }
		MenuManager.Instance.CharacterFocused.CharacterData.CurrentHealth = MenuManager.Instance.CharacterFocused.CharacterData.CurrentHealth / 2;
		if (MenuManager.Instance.CharacterFocused.CharacterData.CurrentHealth > 0 && !MenuManager.Instance.CharacterFocused.IsInState(CharacterStateMachine.eCharacterState.Resting))
			MenuManager.Instance.CharacterFocused.InitInRestingState();
		else
			MenuManager.Instance.CharacterFocused.PutInComa();
		
	}

	public void HealAllCharacters()
	{
        List<Character> listAllTreeChars = App.Instance.CharacterManager.GetAllTreeInhabitants( true );

        foreach( Character c in listAllTreeChars )
        {
            if( c.IsAtFullHealth()  == false )
            {
                c.Heal( c.GetMissingHealth () );
                c.ComaRecoveryTime = 0.0f;
                c.ComaRecoveryTotalTime = 0.0f;
            }
        }
	}
	
	public void FillStorehouse()
	{
		List<GameItem> itemList = null;
		foreach (EItemType curType in Enum.GetValues(typeof(EItemType)))
		{
			itemList = App.Instance.GameDB.GetItemsOfType(curType);
			if (itemList == null)
				continue;
			
			foreach (GameItem param in itemList)
			{
				App.Instance.PlayerInventory.AddEquipmentItem( param.id, true );
			}
		}
	}
	
	public void HealAll()
	{
		CombatController.GetInstance().HealAll( CombatAlliance.Ally, 100);
	}
	public void KillEmAll()
	{
		CombatController.GetInstance().MakeEnemiesDissapear();
	}
	public void ToggleNight()
	{
		forceNight = !forceNight;
		if( forceNight )
		{
			App.Instance.GameTimer.ForceDayLight( 0.0f );
		}
		else
		{
			App.Instance.GameTimer.StopForcingDayLight();
		}
	}
	public void ToggleTimeWarp()
	{
		timeWarp = !timeWarp;
		if (timeWarp)
		{
			App.Instance.GameTimer.SetTimeScale( 10.0f );
		}
		else
		{
			App.Instance.GameTimer.SetTimeScale( 1.0f );
		}
	}	
	public void ToggleInCombatDebug()
	{
		inCombatDebugEnabled = !inCombatDebugEnabled;
		m_HealthGaugeOBJ.SetActive(inCombatDebugEnabled);
		
	}
	
	public void InvincibleToggle()
	{
		invincible = !invincible;
		foreach (CombatEntity enemy in CombatController.GetInstance().GetActiveEntities(CombatAlliance.Ally))
		{
			enemy.CanBeKilled = !invincible;
		}
	}
	
	public void SkipTime()
	{
		m_CheatsMenuTree.SetActive(false);
		m_CheatsSkipTime.SetActive(true);
	}
	
	public void BackToRoot()
	{
		m_CheatsMenuTree.SetActive(true);
		m_CheatsSkipTime.SetActive(false);
		m_CheatsMissionsDebug.SetActive(false);
		m_CheatsBlueprintsDebug.SetActive(false);
		m_CheatsObjective.SetActive(false);
		m_CheatsAchievement.SetActive(false);
		m_SaveLoad.SetActive(false);
		m_Notifications.SetActive(false);
	}
	
	public void SkipTimeSpan(TimeSpan timeSpan)
	{
		App.Instance.GameTimer.SkipTime( timeSpan );
	}
	
	public void Skip10mn()
	{
		SkipTimeSpan(new TimeSpan(0,0,10,0));
	}
	public void Skip30mn()
	{
		SkipTimeSpan(new TimeSpan(0,0,30,0));
	}
	
	public void Skip1h()
	{
		SkipTimeSpan(new TimeSpan(0,1,0,0));
	}
	
	public void Skip2h()
	{
		SkipTimeSpan(new TimeSpan(0,2,0,0));
	}
	
	public void Skip4h()
	{
		SkipTimeSpan(new TimeSpan(0,4,0,0));
	}
	
	public void Skip8h()
	{
		SkipTimeSpan(new TimeSpan(0,8,0,0));
	}
	
	public void Skip1d()
	{
		SkipTimeSpan(new TimeSpan(1,0,0,0));
	}
	
	public void Skip2d()
	{
		SkipTimeSpan(new TimeSpan(2,0,0,0));
	}

	public void ShowMapDynMissionDebug()
	{
		m_CheatsMapDynMissionsDebug.SetActive(true);
		m_CheatsMenuMap.SetActive(false);
	}

	void MapSpwnMission(DifficultyLevel level)
	{
		LevelMarker SelectedLevel = MapController.GetInstance().SelectedLevel;
		Mission activeMission = null;
		if (SelectedLevel != null)
		{
			activeMission = SelectedLevel.GetActiveMission();
		}

		if (activeMission != null && activeMission.DifficultyLevel != level)
		{
			return;
		}

		App.Instance.MissionManager.Debug_SpawnDynamicMission((MissionSlot)level, SelectedLevel != null ? SelectedLevel.GetMapLocation().id : string.Empty);
	}

	public void MapSpwnHardMission()
	{
		MapSpwnMission(DifficultyLevel.Hard);
	}
	public void MapSpwnMedMission()
	{
		MapSpwnMission(DifficultyLevel.Medium);
	}
	public void MapSpwnEasyMission()
	{
		MapSpwnMission(DifficultyLevel.Easy);
	}

	public void CompleteMission()
	{
		LevelMarker selected = MapController.GetInstance().SelectedLevel;
		if( selected == null )
		{
			CompleteQuestMission();
			return;
		}

		Mission activeMission = selected.GetActiveMission();
		if (activeMission != null)
		{
			if (!activeMission.IsQuestMission)
			{
				App.Instance.MissionManager.DebugCompleteDynamicMission(activeMission);
			}	
			else
			{
				CompleteQuestMission();
			}
		}
	}

	public void Debug_ResetLastQuestMission()
	{
		App.Instance.MissionManager.Debug_ResetLastQuestMission();
		MapController.GetInstance().Debug_CompleteQuestMission();
	}
	
	void CompleteMissionSkipRwd()
	{
		App.Instance.MissionRewardsManager.SetPendingReward((Mission)null);
		CompleteMission();
	}
	
	void CompleteQuestMission()
	{
		App.Instance.MissionManager.Debug_CompleteCurrentQuestMission();
		MapController.GetInstance().Debug_CompleteQuestMission();
	}

	
	public void ResetMissions()
	{
	}

	public void Reset()
	{
		App.Instance.Reset();
	}

	public void TraderRestock()
	{
		TreeManager.Instance.TraderManager.ForceRestock();
	}

	void Update()
	{
		float currentLight = 0;

		currentLight = App.Instance.GameTimer.DayLight;

		if (timeWarp)
		{
			if (stopAtDawn || stopAtDusk)
			{
				bool crossedDusk = lastDaylight > currentLight;
				bool crossedDawn = lastDaylight < currentLight;

				if (stopAtDawn && crossedDawn && currentLight > .745f)
				{
					timeWarp = false;
					App.Instance.GameTimer.SetTimeScale(1.0f);
				}
				if (stopAtDusk && crossedDusk && currentLight < .755f)
				{
					timeWarp = false;
					App.Instance.GameTimer.SetTimeScale(1.0f);
				}
			}
		}

		lastDaylight = currentLight;
	}

	bool stopAtDawn = false;
	bool stopAtDusk = false;
	float lastDaylight = 0;

	public void TestNotification()
	{
		App.Instance.NotificationManager.TestNotification();
	}
	public void ClearNotification()
	{
		App.Instance.NotificationManager.TestClearNotification();
	}

	void ShowDebugPanel(string content)
	{
		GameObject m_DebugInfoPanel = null;
		if (App.Instance.IsInState("Tree") || App.Instance.IsInState("Map"))
		{
			m_DebugInfoPanel = m_DebugInfoPanelTree;
		}
		else
		{
			m_DebugInfoPanel = m_DebugInfoPanelInGame;
		}
		m_DebugInfoPanel.SetActive(true);

		UILabel debugLabel = m_DebugInfoPanel.transform.Find("Panel/Debug/Label_Debug").GetComponent<UILabel>();
		if (debugLabel != null)
		{
			debugLabel.text = content;
		}

		UIDraggablePanel panel = m_DebugInfoPanel.GetComponentInChildren<UIDraggablePanel>();
		panel.ResetPosition();
	}
	
	public void SetHealthGaugeValue( float val )
	{
		if( m_HealthGaugeLabel != null )
		{
			m_HealthGaugeLabel.text = val + "%";
		}
	}
	
	public void ShowCombatEntityDebugPanel( CombatEntity e)
	{
		if( e == null )
		{
			return;
		}
		App.Instance.GameTimer.Pause( true );
		string debugInfo = "---- CHARACTER -----\nName: " + e.CurrentData.Data.name + "\nInstance ID: " + e.GetInstanceID() + "\nClass: " + e.CurrentData.ClassData.name.ToString() + "\nGender: " + e.CurrentData.Data.gender.ToString() + "\nLevel : " + e.CurrentData.Level+ "\n------------------------------------\n";
		debugInfo += " STATS \n=====================\nMax HP: " + e.CurrentData.MaxHealth + "\nXP Yield: " + e.CurrentData.ExperienceYield + "\nAttack DPS " + e.CurrentData.DPS + "\nRange " + e.CurrentData.ClassData.range + "\n";
		
		if( !e.HasWeapon )
		{
			debugInfo += " NO WEAPONS \n";
		}
		else
		{
			EquipmentItem primaryWeaponData = e.PrimaryWeapon;
			EquipmentItem SecondaryWeaponData = e.SecondaryWeapon;
			debugInfo +=" WEAPONS \n=====================\nPrimary : " + StringLocalisation.Localise(primaryWeaponData.name)+ "\nID : " + primaryWeaponData.id + "\n";
			if(SecondaryWeaponData != null)
			{
				debugInfo +=" ---------- \nSecondary : " +  StringLocalisation.Localise(SecondaryWeaponData.name) + "\nID : " + SecondaryWeaponData.id + "\n" ;
			}
		}
		ShowDebugPanel( debugInfo );
	}
	
	public void ShowDroppedWeaponInfoPanel( CombatEntity deadGuy, GameItem weapon)
	{
		if( weapon == null )
		{
			return;
		}
		App.Instance.GameTimer.Pause( true );
		string debugInfo = " WEAPON LOOT \nWeapon Name: " + StringLocalisation.Localise(weapon.name) + "\nID: " + weapon.id + "\nDropped By: " + deadGuy.name + "\nWith InstanceID: " + deadGuy.GetInstanceID() +"\n";
		ShowDebugPanel( debugInfo );
	}

	public void FameMax()
	{
		if (App.Instance.LRPlayer.IsFameOverridden)
		{
			App.Instance.LRPlayer.ResetFameOverride();
		}
		else
		{
			App.Instance.LRPlayer.OverrideFameLevel(999);
		}
	}
	
	public void IncrementFame()
	{
		App.Instance.LRPlayer.OverrideFameLevel(Mathf.Min(999, App.Instance.LRPlayer.FameLevel + 1));
	}

	public void DecrementFame()
	{
		App.Instance.LRPlayer.OverrideFameLevel(App.Instance.LRPlayer.FameLevel - 1);
	}

	public void Ingame_ToggleDontComplete()
	{
		dontCompleteMission = !dontCompleteMission;
	}

	public void ObjectivesMenu()
	{
		m_CheatsMenuTree.SetActive(false);
		m_CheatsObjective.SetActive(true);
	}

	public void AchievementMenu()
	{
		m_CheatsMenuTree.SetActive(false);
		m_CheatsAchievement.SetActive(true);
	}

	public void NotificationMenu()
	{
		m_CheatsMenuTree.SetActive(false);
		m_Notifications.SetActive(true);
	}

	public void SaveLoad()
	{
		m_CheatsMenuTree.SetActive(false);
		m_SaveLoad.SetActive(true);
	}

	public void RateMe()
	{
	}

	void VisitFriend()
	{
		App.Instance.SavegameManager.SaveLocal(true);
	}

	void OnFriendDataDownloaded(FacebookFriend friend)
	{
		SocialManager.Instance.FriendToBeVisited = friend;
		App.Instance.GoBackToConnectionScreen();
	}

	void OnGameSaved( bool res )
	{
		FacebookFriend friend = new FacebookFriend("FB_100000001", "Tester");
		friend.SetGameInfo(1, 1, "SaveData/Development/FB_100000001.sav");

		ConfirmPopup confirm = ConfirmPopup.ShowDefaultPopup(StringLocalisation.Localise("STRING_CONNECTION_RETRY"),
														StringLocalisation.Localise("STRING_TITLE_DOWNLOAD_FRIEND_DATA"),
														StringLocalisation.Localise("STRING_MESSAGE_DOWNLOAD_FRIEND_DATA"));
		confirm.ShowCancelButton(false);
		confirm.ShowOKButton(false);

		friend.DownloadSavedata(OnFriendDataDownloaded);
	}

	void FBShare()
	{
	}

	void FBFeedDialog()
	{
	}

	void CrashBeforeIAP()
	{
		crashBeforeIAP = !crashBeforeIAP;

		m_socialTestPanel.transform.Find( "CrashBeforeIAP" ).GetComponentInChildren<UILabel>().text = "CrashBeforeIAP: " + (crashBeforeIAP ? "true" : "false");
	}

	void CrashAfterIAP()
	{
		crashAfterIAP = !crashAfterIAP;
		
		m_socialTestPanel.transform.Find( "CrashAfterIAP" ).GetComponentInChildren<UILabel>().text = "CrashAfterIAP: " + (crashAfterIAP ? "true" : "false");
	}
}
#endif
