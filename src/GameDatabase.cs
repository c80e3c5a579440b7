/*
 * Holds the game's design tables. Init gets a dictionary of JSON strings keyed by table name from
 * DatabaseMerger, ImportDB deserializes each entry into a typed array, and FillDB stores those
 * arrays, plus the first row of each single-row table, in the serialized fields. Init then
 * rebuilds the lookup dictionaries, grouped lists and enemy equipment table from those arrays, in
 * an order where later indexes read earlier ones: items before class default weapons, classes and
 * AoE entries before character stats, and character stats before enemy groups. Most query methods
 * read those indexes, so they find nothing until Init has run. The conversion methods at the end
 * turn silver, resources and waiting time into amber and back, using curve parameters from the
 * Prices row.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;


/// <summary>
/// A ScriptableObject with two layers of state. The [SerializeField] arrays are the raw tables, set
/// by FillDB or by serialization. The plain dictionaries and lists are derived indexes that exist
/// only in memory; Init clears and refills them, so they are empty until Init runs.
/// </summary>
public class GameDatabase : ScriptableObject
{
#region internal variables

	// Enemies are limited by their difficulty level (1 for normal guys, 2 for leaders, 3 for bosses)//
	// They can also equip a weapon from within [current level - 1, current level] level requirement for each of the two equippable slots
	// This way, we can have more powerful enemies by using the same level without breaking inventory//
	private const int kEnemyEquipmentsMaxLevelDiff = 1;

	 // JSON deserialize at global level
	[SerializeField] Prices 											m_prices;

	[SerializeField] PricesPromo 										m_pricesPromo;

	[SerializeField] CombatDB 											m_combat;

	[SerializeField] BuildingData 										m_buildingData;

	[SerializeField] TreeCollectableData 								m_treeCollectable;

	/// <summary>
	/// Raw equipment table. Init indexes it by id into m_itemsDB and groups it by type into
	/// m_ItemLists, InitEnemyEquipmentTable scans it, and several queries iterate it directly.
	/// </summary>
	[SerializeField] EquipmentItem[]									m_equipmentItems;

	/// <summary>
	/// Raw research table. Init indexes it by id and by class and stat. Under eResearch,
	/// ListCraftableItems returns every entry.
	/// </summary>
	[SerializeField] ResearchItem[] 									m_researchItems;

	// first dimension is the origin, second is the class, third is the level
	public string[][][] 												m_EnemyEquipments;

	/// <summary>
	/// Holds ResourcesItem rows. Despite the name, Init indexes them into m_foodDB and m_foodLists,
	/// and QueryResource and ListCraftableItems read them from there.
	/// </summary>
	[SerializeField] ResourcesItem[] 									m_foodItems;

	[SerializeField] TrainingItem[] 									m_trainingItems;

	[SerializeField] CharacterClassData[] 								m_characterClasses;

	[SerializeField] CharacterLevelStatsData[] 							m_characterLevelStats;

	[SerializeField] CharacterData[] 									m_characterStats;

	[SerializeField] CharacterCustomisation[] 							m_characterCustomisations;

	[SerializeField] EnemyGroupData[]									m_enemyGroups;

	[SerializeField] CharacterAoEData[] 								m_charactersAoE;

	/// <summary>
	/// Every building description. Init indexes them by name and by building type.
	/// ListBuildingUnlockedByFameLevel iterates this array directly, in its stored order.
	/// </summary>
	[SerializeField] BuildingDescription[] 								m_BuildingsDescription;

	/// <summary>
	/// Rows keyed by building type plus building count. No index is built for them; the fame-limit
	/// queries scan the array for an exact (type, quantity) match.
	/// </summary>
	[SerializeField] BuildingFameLevelLimitData[]						m_BuildingFameLevelLimit;

	[SerializeField] CraftBuildingInfo[]								m_craftBuildingInfos;

	[SerializeField] MissionsGlobalDB									m_missionsGlobal;


	[SerializeField] CustomisationGlobalDB 								m_CustomisationGlobal;

	[SerializeField] TweakableParametersDB 								m_tweakableParameters;

	[SerializeField] MapRegionData[] 									m_mapRegions;

	[SerializeField] MapSectionData[] 									m_mapSections;

	[SerializeField] RewardChance[] 									m_rewardChances;

	[SerializeField] TradingPostRewardChance[] 							m_tradingPostRewardChances;

	[SerializeField] TradingPostData									m_tradingPostData;

	[SerializeField] MapLocation[] 										m_mapLocations;
	[SerializeField] BlueprintData[] 									m_blueprints;
	[SerializeField] RewardToMissions[] 								m_rewardsToMissionTypes;
	[SerializeField] MissionData[] 										m_dynamicMissions;
	[SerializeField] MissionData[] 										m_questMissions;

	[SerializeField] IAPPackageData[]									m_iapPackages;
	[SerializeField] TowerData[]										m_towerData;
	[SerializeField] LoadingTipData[]									m_loadingTipsData;
	[SerializeField] AchievementData[] 									m_achievements;
	[SerializeField] ObjectiveRewardData[] 								m_objectiveRewardData;

	[SerializeField] TraderAcornPrice[] 								m_traderAcorns;

	[SerializeField] PowerDescription[] 								m_powerData;


	[SerializeField] RateMeData[] 										m_rateMeData;


	[SerializeField] ResourceInitialValues								m_resourceInitialValues;

	[SerializeField] WishingWellData[] 									m_wishingWellData;

	[SerializeField] GiftChatData[] 									m_giftChats;

	[SerializeField] WakabaPowerData[] 									m_wakabaPowers;

	[SerializeField] FameLevel[]										m_fameLevels;

	/// <summary>
	/// Not indexed by Init. GetSpecialOfferData scans it linearly by id, and GetSpecialOffers
	/// returns the array itself.
	/// </summary>
	[SerializeField] IAPSpecialPackageData								[] m_specialOffers;

	[SerializeField] EndMissionAdData[]									m_endMissionsAdData;

	[SerializeField] SpendingTipsData[]									m_spendingTipsData;


	/// <summary>
	/// Wave rows. GetColosseumWaveData reads them with 1-based wave ids, so wave 1 is element 0.
	/// </summary>
	[SerializeField] ColosseumWaveData[]								m_waveData;

	/// <summary>
	/// Revive cost rows, read by GetIngameReviveCostData with the raider count minus one as the
	/// index. Counts past the end reuse the last row.
	/// </summary>
	[SerializeField] IngameReviveCostSata[]								m_ingameReviveCostData;

	/// <summary>
	/// FillDB does not assign this field, so its contents come only from serialization.
	/// GetTradingPostCustomers returns the array as is.
	/// </summary>
	[SerializeField] TradingPostCustomerData[]							m_tradingPostClients;

	// database for convenience data
	Dictionary<string, GameItem> 										m_itemsDB = new Dictionary<string, GameItem>();
	/// <summary>
	/// Equipment items grouped by EItemType, each list in source order. The GetItemsOfType and
	/// best-weapon queries read these lists directly.
	/// </summary>
	Dictionary<EItemType, List<GameItem>> 								m_ItemLists = new Dictionary<EItemType, List<GameItem>>();

	/// <summary>
	/// Research items by id. A duplicate id is rejected here, and that rejection also keeps it out
	/// of m_researchItemsLists.
	/// </summary>
	Dictionary<string, ResearchItem> 									m_researchItemsDB = new Dictionary<string, ResearchItem>();
	/// <summary>
	/// Research items nested by class, then by modified stat. Each innermost list is kept sorted by
	/// ascending craftLevel through insertion in Init.
	/// </summary>
	Dictionary<ECharacterClass, Dictionary<EResearchStats, List<ResearchItem>>>	m_researchItemsLists = new Dictionary<ECharacterClass, Dictionary<EResearchStats, List<ResearchItem>>>();
	/// <summary>
	/// Resource items by id, with the matching per-type lists on the next line. Both are filled by
	/// the same InitItemDB helper that builds the equipment index.
	/// </summary>
	Dictionary<string, GameItem> 										m_foodDB = new Dictionary<string, GameItem>();
	Dictionary<EItemType, List<GameItem>> 								m_foodLists = new Dictionary<EItemType, List<GameItem>>();


	Dictionary<string, GameItem> 										m_trainingDB = new Dictionary<string, GameItem>();
	Dictionary<EItemType, List<GameItem>> 								m_trainingLists = new Dictionary<EItemType, List<GameItem>>();


	Dictionary<ECharacterClass, CharacterClassData> 					m_characterClassesDB = new Dictionary<ECharacterClass, CharacterClassData>();
	Dictionary<int, CharacterLevelStatsData> 							m_characterLevelStatsDB = new Dictionary<int, CharacterLevelStatsData>();
	Dictionary<string, CharacterData> 									m_characterStatsDB = new Dictionary<string, CharacterData>();
	Dictionary<string, EnemyGroupData>									m_enemyGroupsDB = new Dictionary<string, EnemyGroupData>();
	Dictionary<string, CharacterAoEData> 								m_charactersAoEDB = new Dictionary<string, CharacterAoEData>();


	/// <summary>
	/// One list per building type, indexed by the (int) value of Building.eBuildingType. Init
	/// allocates 26 slots, so any type cast to 26 or more throws IndexOutOfRangeException, both
	/// when adding and in GetBuildingsOfType.
	/// </summary>
	List<BuildingDescription>[] 										m_BuildingsDescriptionsByType = new List<BuildingDescription>[26];
	Dictionary<string,BuildingDescription> 								m_BuildingsDescriptionDB = new Dictionary<string, BuildingDescription>();

	/// <summary>
	/// Craft slot info keyed by building type. A duplicate type keeps the first row.
	/// </summary>
	Dictionary<Building.eBuildingType, CraftBuildingInfo>				m_craftBuildingInfoDB = new Dictionary<Building.eBuildingType, CraftBuildingInfo>();

	/// <summary>
	/// Serialized but never filled by FillDB or Init. GetMissionSpecFor reads it, so its entries
	/// must come from the asset itself.
	/// </summary>
	[SerializeField]
	List<MissionsSpec>													missionSpecs = new List<MissionsSpec>();

	Dictionary<string, MapRegionData> 									m_mapRegionsDB = new Dictionary<string, MapRegionData>();

	/// <summary>
	/// Kept as a list in source order rather than a dictionary. Lookups by SectionID or by level
	/// range scan it and return the first match.
	/// </summary>
	List<MapSectionData> 												m_mapSectionsDB = new List<MapSectionData>();

	/// <summary>
	/// Reward chance rows bucketed by difficulty, each bucket in source order. QueryRewardChance
	/// then finds the first row in a bucket with the given SectionID.
	/// </summary>
	Dictionary<DifficultyLevel, List<RewardChance>> 					m_rewardChancesDB = new Dictionary<DifficultyLevel, List<RewardChance>>();

	Dictionary<DifficultyLevel, List<TradingPostRewardChance>> 			m_tradingPostRewardChancesDB = new Dictionary<DifficultyLevel, List<TradingPostRewardChance>>();


	Dictionary<string, MapLocation> 									m_mapLocationsDB = new Dictionary<string, MapLocation>();
	Dictionary<string, BlueprintData> 									m_blueprintsDB = new Dictionary<string, BlueprintData>();
	List<RewardToMissions> 												m_rewardsToMissionTypesDB = new List<RewardToMissions>();
	List<MissionData> 													m_dynamicMissionsDB = new List<MissionData>();
	List<MissionData> 													m_questMissionsDB = new List<MissionData>();

	List<IAPPackageData>												m_iapPackagesDB = new List<IAPPackageData>();
	List<TowerData>														m_towerDataDB = new List<TowerData>();
	List<LoadingTipData>												m_loadingTipsDB = new List<LoadingTipData>();
	List<AchievementData>												m_achievementsDB = new List<AchievementData>();
	List<ObjectiveRewardData>											m_objectiveRewardDB = new List<ObjectiveRewardData>();
	List<PowerDescription> 												m_powerDataDB = new List<PowerDescription>();
	List<RateMeData> 													m_rateMeDataDB = new List<RateMeData>();

	List<WishingWellData> 												m_wishingWellDB = new List<WishingWellData>();

	List<GiftChatData> 													m_giftChatsDB = new List<GiftChatData>();

	List<WakabaPowerData> 												m_wakabaPowersDB = new List<WakabaPowerData>();


	public static readonly string 										s_dbFile = "/dmp";

#endregion

#region internal properties
	///Accessors
	public CombatDB 													Combat { get { return m_combat; }}


	public TreeCollectableData 											TreeCollectableData { get { return m_treeCollectable; } }


	public MissionsGlobalDB 											MissionsGlobal { get { return m_missionsGlobal; } }

	public CustomisationGlobalDB 										CustomisationGlobal { get { return m_CustomisationGlobal; }}

	public TweakableParametersDB 										TweakableParameters { get { return m_tweakableParameters; } }

	public TradingPostData												TradingPostData { get { return m_tradingPostData; } }
#endregion

#region public methods
	/// <summary>
	/// Entry point. It imports the tables, then rebuilds every derived index. Each index is cleared
	/// first, so calling Init again replaces the indexes rather than adding to them. Most blocks
	/// skip a row whose key is already present, because Dictionary.Add throws ArgumentException and
	/// the catch drops only that row.
	/// </summary>
	public void Init()
	{
		// ImportDB returns early when the dictionary is empty. In that case FillDB is not called,
		// and the indexes below are built from whatever the serialized arrays already hold.
		ImportDB(DatabaseMerger.LoadDBFileWithEncryption());
		
		// get rid of all the DB files after import
		System.GC.Collect();
		
		// init item DB
		m_itemsDB.Clear();
		m_ItemLists.Clear();
		InitItemDB(m_equipmentItems, m_itemsDB, m_ItemLists);

		// init resources DB
		m_foodDB.Clear();
		m_foodLists.Clear();
		InitItemDB(m_foodItems, m_foodDB, m_foodLists);

		// init training DB
		m_trainingDB.Clear();
		m_trainingLists.Clear();
		InitItemDB(m_trainingItems, m_trainingDB, m_trainingLists);

		// init character class DB
		m_characterClassesDB.Clear();
		// Classes are indexed before character stats, because the stats loop resolves each row's
		// class through QueryCharacterClass.
		foreach(CharacterClassData cc in m_characterClasses)
		{
			try
			{
				// A duplicate class name throws here, before the default weapons are resolved, so
				// the later duplicate row keeps whatever weapon references it already had.
				m_characterClassesDB.Add(cc.name, cc);
				// An empty id gives a null weapon. A non-empty id goes through QueryItem, which
				// reads m_itemsDB, so the item index must already be filled above. An unknown id
				// also gives null.
				cc.defaultPrimaryWeapon = (cc.defaultPrimaryWeaponId != string.Empty) ? QueryItem<EquipmentItem>(cc.defaultPrimaryWeaponId) : null;
				cc.defaultSecondaryWeapon = (cc.defaultSecondaryWeaponId != string.Empty) ? QueryItem<EquipmentItem>(cc.defaultSecondaryWeaponId) : null;
			}
			catch(System.ArgumentException)
			{
			}
		}

		// init level stats DB
		m_characterLevelStatsDB.Clear();
		foreach(CharacterLevelStatsData data in m_characterLevelStats)
		{
			try
			{
				// The number of distinct level keys becomes GetCharacterMaxLevel, which sizes the
				// enemy equipment table. Duplicate levels are ignored.
				m_characterLevelStatsDB.Add(data.level, data);
			}
			catch(System.ArgumentException)
			{
			}
		}

		// init AoE DB

		m_charactersAoEDB.Clear();
		foreach(CharacterAoEData data in m_charactersAoE)
		{
			// This loop has no try/catch, unlike its neighbours, so a duplicate AoE name throws
			// ArgumentException out of Init and stops the indexes after it from being built.
			m_charactersAoEDB.Add(data.name, data);
		}

		// init character stats DB
		m_characterStatsDB.Clear();
		foreach(CharacterData data in m_characterStats)
		{
			try
			{
				// The row's class and AoE data are linked only when its charId is new. A duplicate
				// id skips both links for that row.
				m_characterStatsDB.Add(data.charId, data);
				data.classData = QueryCharacterClass(data.classId);
				// An empty AoE name, or one missing from the AoE index, leaves aoeEffectData null
				// rather than throwing.
				if(!string.IsNullOrEmpty(data.aoeEffect) && m_charactersAoEDB.ContainsKey(data.aoeEffect))
				{
					data.aoeEffectData = m_charactersAoEDB[data.aoeEffect];
				}
				else
				{
					data.aoeEffectData = null;
				}
			}
			catch(System.ArgumentException)
			{
			}
		}

		// init enemy groups DB.
		m_enemyGroupsDB.Clear();
		foreach(var enemyGroup in m_enemyGroups)
		{
			// No catch here, so a duplicate group id throws out of Init. Each group's unit name
			// lists are then turned into CharacterData references.
			m_enemyGroupsDB.Add(enemyGroup.id, enemyGroup);
			
			string[] TempObligatoryEnemiesStrings = enemyGroup.ObligatoryUnitNames;
			List<CharacterData> TempObligatoryEnemies = new List<CharacterData>();
			foreach(string s in TempObligatoryEnemiesStrings)
			{
				// QueryCharacterData returns null for an unknown name, and that null is still
				// added. ObligatoryUnits therefore keeps one entry per name, in order, including
				// unresolved ones.
				CharacterData cd = QueryCharacterData(s);
				TempObligatoryEnemies.Add(cd);
			}
			enemyGroup.ObligatoryUnits = TempObligatoryEnemies;
			
			TempObligatoryEnemiesStrings = enemyGroup.SecondaryUnitNames;
			TempObligatoryEnemies = new List<CharacterData>();
			foreach(string s in TempObligatoryEnemiesStrings)
			{
				// In the secondary list only, empty names and the literal "###" are skipped as
				// placeholders. An unknown non-empty name still adds a null entry.
				if (s == string.Empty || s == "###")
				{
                    continue;
				}

				CharacterData cd = QueryCharacterData(s);
				TempObligatoryEnemies.Add(cd);
			}
			enemyGroup.SecondaryUnits = TempObligatoryEnemies;
		}

		// init building lists and DB.
		for(int i = 0; i < 26; i++)
		{
			// The per-type lists are recreated on each Init so that a repeated Init does not
			// append to the old lists.
			m_BuildingsDescriptionsByType[i] = new List<BuildingDescription>();
		}
		m_BuildingsDescriptionDB.Clear();
		foreach(var bd in m_BuildingsDescription)
		{
			try
			{
				m_BuildingsDescriptionDB.Add(bd.name, bd);
				// This line runs only when the name Add above succeeded, so a duplicate building
				// name is left out of both indexes.
				m_BuildingsDescriptionsByType[(int)bd.Type].Add(bd);
			}
			catch(System.ArgumentException)
			{
			}
		}

		// init craft building info DB
		m_craftBuildingInfoDB.Clear();
		foreach(var cbi in m_craftBuildingInfos)
		{
			try
			{
				m_craftBuildingInfoDB.Add(cbi.buildingType, cbi);
			}
			catch(System.ArgumentException)
			{
				
			}
		}

		m_mapSectionsDB.Clear();
		foreach(var section in m_mapSections)
		{
			try
			{
				// Sections are kept in source order, with no check for duplicates.
				m_mapSectionsDB.Add(section);
			}
			catch(System.ArgumentException)
			{
				// ignore duplicate database
			}
		}

		m_rewardChancesDB.Clear();
		foreach(var rChance in m_rewardChances)
		{
			try
			{
				// Groups rows by Difficulty, creating a bucket on the first row for each level.
				// Rows keep their source order within a bucket, so a repeated SectionID is
				// shadowed by the first one in QueryRewardChance.
				if(!m_rewardChancesDB.ContainsKey(rChance.Difficulty))
				{
					List<RewardChance> level = new List<RewardChance>();
					level.Add(rChance);
					m_rewardChancesDB.Add(rChance.Difficulty, level);
				}
				else
				{
					m_rewardChancesDB[rChance.Difficulty].Add(rChance);
				}
			}
			catch(System.ArgumentException)
			{
				// ignore duplicate database
			}
		}
		
		m_tradingPostRewardChancesDB.Clear();
		foreach(var rChance in m_tradingPostRewardChances)
		{
			try
			{
				// Same bucketing as the reward chances above, feeding
				// QueryTradingPostRewardChance.
				if(!m_tradingPostRewardChancesDB.ContainsKey(rChance.Difficulty))
				{
					List<TradingPostRewardChance> level = new List<TradingPostRewardChance>();
					level.Add(rChance);
					m_tradingPostRewardChancesDB.Add(rChance.Difficulty, level);
				}
				else
				{
					m_tradingPostRewardChancesDB[rChance.Difficulty].Add(rChance);
				}
			}
			catch(System.ArgumentException)
			{
				// ignore duplicate database
			}
		}

		m_mapLocationsDB.Clear();
		foreach(var ml in m_mapLocations)
		{
			try
			{
				// Map locations by id. Location ids are numeric strings, since the next/previous
				// queries build neighbour ids by parsing and adding or subtracting one.
				m_mapLocationsDB.Add(ml.id,ml);
			}
			catch(System.ArgumentException)
			{
			}
		}

		m_blueprintsDB.Clear();
		foreach(var bp in m_blueprints)
		{
			try
			{
				m_blueprintsDB.Add(bp.id,bp);
			}
			catch(System.ArgumentException)
			{
			}
		}

		m_rewardsToMissionTypesDB.Clear();
		foreach(var rtomt in m_rewardsToMissionTypes)
		{
			try
			{
				m_rewardsToMissionTypesDB.Add(rtomt);
			}
			catch(System.ArgumentException)
			{
			}
		}

		m_dynamicMissionsDB.Clear();
		foreach(var mission in m_dynamicMissions)
		{
			try
			{
				m_dynamicMissionsDB.Add(mission);
			}
			catch(System.ArgumentException)
			{
			}
		}

		m_questMissionsDB.Clear();
		foreach(var mission in m_questMissions)
		{
			try
			{
				m_questMissionsDB.Add(mission);
			}
			catch(System.ArgumentException)
			{
			}
		}

		m_mapRegionsDB.Clear();
		foreach(var elem in m_mapRegions)
		{
			try
			{
				m_mapRegionsDB.Add(elem.id, elem);
			}
			catch(System.ArgumentException)
			{
			}
		}
		
		m_iapPackagesDB.Clear();
		foreach(var elem in m_iapPackages)
		{
			try
			{
				m_iapPackagesDB.Add(elem);
			}
			catch(System.ArgumentException)
			{
			}
		}
		
		m_towerDataDB.Clear();
		foreach(var elem in m_towerData)
		{
			try
			{
				m_towerDataDB.Add(elem);
			}
			catch(System.ArgumentException)
			{
			}
		}

		m_powerDataDB.Clear();
		foreach(var elem in m_powerData)
		{
			try
			{
				m_powerDataDB.Add(elem);
			}
			catch(System.ArgumentException)
			{
			}
		}

		m_loadingTipsDB.Clear();
		foreach(var elem in m_loadingTipsData)
		{
			try
			{
				m_loadingTipsDB.Add(elem);
			}
			catch(System.ArgumentException)
			{
			}
		}
		
		m_objectiveRewardDB.Clear();
		foreach(var elem in m_objectiveRewardData)
		{
			try
			{
				m_objectiveRewardDB.Add(elem);
			}
			catch(System.ArgumentException)
			{
			}
		}
		
		m_achievementsDB.Clear();
		foreach(var elem in m_achievements)
		{
			try
			{
				m_achievementsDB.Add(elem);
			}
			catch(System.ArgumentException)
			{
			}
		}
		
		// Runs after the level stats index is built, because the table size comes from
		// GetCharacterMaxLevel, and after FillDB has set m_equipmentItems.
		InitEnemyEquipmentTable();

		m_wishingWellDB.Clear();
		foreach(var elem in m_wishingWellData)
		{
			try
			{
				m_wishingWellDB.Add(elem);
			}
			catch(System.ArgumentException)
			{
			}
		}
		
		m_giftChatsDB.Clear();
		foreach(var elem in m_giftChats)
		{
			try
			{
				m_giftChatsDB.Add(elem);
			}
			catch(System.ArgumentException)
			{
			}
		}

		m_wakabaPowersDB.Clear();
		// This table may be absent from the data, so a null array leaves the list empty instead of
		// throwing.
		if(m_wakabaPowers != null)
		{
			foreach(var elem in m_wakabaPowers)
			{
				try
				{
					m_wakabaPowersDB.Add(elem);
				}
				catch(System.ArgumentException)
				{
				}
			}
		}

		m_researchItemsDB.Clear();
		m_researchItemsLists.Clear();
		foreach(var elem in m_researchItems)
		{
			try
			{
				// The id Add comes first, so a duplicate research id throws before the row reaches
				// the class and stat lists.
				m_researchItemsDB.Add(elem.id, elem);
				
				if(!m_researchItemsLists.ContainsKey(elem.classId))
				{
					m_researchItemsLists.Add(elem.classId, new Dictionary<EResearchStats, List<ResearchItem>>() );
				}
				
				Dictionary<EResearchStats, List<ResearchItem>> classDict = m_researchItemsLists[elem.classId];
				if(!classDict.ContainsKey(elem.statModified))
				{
					classDict.Add(elem.statModified, new List<ResearchItem>());
				}
				
				List<ResearchItem> cat = classDict[elem.statModified];
				int i;
				// Insertion sort by craftLevel. The scan stops at the first entry with a strictly
				// greater craftLevel, so ties keep source order. Example: levels [1,3,3] plus a
				// new 3 stops at the end, giving [1,3,3,3]; a new 2 stops at index 1, giving
				// [1,2,3,3].
				for(i = 0; i < cat.Count; i++)
				{
					if(elem.craftLevel < cat[i].craftLevel)
					{
						break;
					}
				}
				cat.Insert(i, elem);
			}
			catch(System.ArgumentException)
			{
			}
		}

		m_rateMeDataDB.Clear();
		// Null-checked like the other optional tables, so a missing rate-me table just leaves the
		// list empty.
		if(m_rateMeData != null)
		{
			foreach(var elem in m_rateMeData)
			{
				try
				{
					m_rateMeDataDB.Add(elem);
				}
				catch(System.ArgumentException)
				{
				}
			}
		}
	}
	
	/// <summary>
	/// Shared by the equipment, resource and training tables. The id Add comes before
	/// AddToItemList, so a duplicate id throws and the row is left out of both the id index and the
	/// type lists.
	/// </summary>
	void InitItemDB(GameItem[] items, Dictionary<string, GameItem> itemsDb, Dictionary<EItemType, List<GameItem>> itemLists)
	{
		foreach(var item in items)
		{
			try
			{
				itemsDb.Add(item.id, item);
				AddToItemList(item, itemLists);
			}
			catch(System.ArgumentException)
			{
			}
		}
	}
	
	/// <summary>
	/// Adds the item to the list for its EItemType, creating that list the first time the type is
	/// seen.
	/// </summary>
	void AddToItemList(GameItem item, Dictionary<EItemType, List<GameItem>> dict)
	{
		List<GameItem> list = null;
		if(!dict.TryGetValue(item.type, out list))
		{
			list = new List<GameItem>();
			dict.Add(item.type, list);
		}
		list.Add(item);
	}

	/// <summary>
	/// Stores freshly deserialized tables. Single-row tables take element 0, so an empty array
	/// there throws IndexOutOfRangeException. All other tables are stored by reference, without
	/// copying.
	/// </summary>
	public void FillDB(
		Prices[] price,
		CombatRules[] combatRules,
		BuildingData[] buildingData,
		TreeCollectableData[] treeCollectables,
		EquipmentItem[] equipmentItems,
		ResourcesItem[] foodItems,
		CharacterClassData[] characterClasses,
		CharacterLevelStatsData[] characterLevelStats,
		CharacterData[] characterStats,
		CharacterCustomisation[] characterCustomisations,
		TrainingItem[] trainingItems,
		EnemyGroupData[] enemyGroups,
		BuildingDescription[] buildingsDescription,
		CraftBuildingInfo[] craftBuildingInfos,
		MapSectionData[] mapSections,
		RewardChance[] rewardChances,
		MapLocation[] mapLocations,
		BlueprintData[] blueprints,
		MissionData[] dynamicMissions,
		RewardToMissions[] rewardsToMissions,
		MapRegionData[] mapRegions,
		MissionData[] questMissions,
		IAPPackageData[] iapPackages,
		TowerData[] towerData,
		BuildingFameLevelLimitData[] buildingPopuplationLimits,
		LoadingTipData[] loadingTipsData,
		ObjectiveRewardData[] objectiveRewardData,
		AchievementData[] achievementsData,
		TraderAcornPrice[] traderAcorns,
		PowerDescription[] powerData,
		RateMeData[] rateMeData,
		ResourceInitialValues[] resourceInitValues,
		LootTweakables[] lootTweakables,
		VillagerClassCustomisationPair[] villagerCustomisation,
		MissionsGlobalDB[] missionsGlobal,
		WishingWellData[] wishingWellData,
		GiftChatData[] giftChatData,
		ResearchItem[] researchItems,
		FameLevel[] fameLevel,
		IAPSpecialPackageData[] specialOffer,
		PricesPromo[] pricesPromo,
		CharacterAoEData[] aoeData,
		TradingPostRewardChance[] tradingPostRewardChancesList,
		TradingPostData[] tradingPostData,
		EndMissionAdData[] endMissionAdData,
		SpendingTipsData[] spendingTipsData,
		ColosseumWaveData[] waveData,
		IngameReviveCostSata[] reviveCostData
		)
	{
		m_prices					= price[0];
		m_pricesPromo				= pricesPromo[0];
		m_treeCollectable 			= treeCollectables[0];
		// Writes into the existing m_combat and m_tweakableParameters objects instead of replacing
		// them, so those serialized objects must already be non-null.
		m_combat.Rules 				= combatRules[0];
		m_buildingData 				= buildingData[0];
		m_resourceInitialValues 	= resourceInitValues[0];
		m_tweakableParameters.lootTweakables = lootTweakables[0];
		m_missionsGlobal 			= missionsGlobal[0];
		// The villager customisation pairs are copied into a new list, so later edits to the
		// source array do not reach CustomisationGlobal.
		m_CustomisationGlobal.m_villagerClassCustom = new List<VillagerClassCustomisationPair>(villagerCustomisation);


		m_equipmentItems 						= equipmentItems;
		m_foodItems 							= foodItems;
		m_characterClasses 						= characterClasses;
		m_characterLevelStats 					= characterLevelStats;
		m_characterStats 						= characterStats;
		m_characterCustomisations 				= characterCustomisations;
		m_trainingItems 						= trainingItems;
		m_enemyGroups 							= enemyGroups;
		m_BuildingsDescription 					= buildingsDescription;
		m_craftBuildingInfos 					= craftBuildingInfos;
		m_mapSections 							= mapSections;
		m_rewardChances 						= rewardChances;
		m_mapLocations 							= mapLocations;
		m_blueprints 							= blueprints;
		m_dynamicMissions 						= dynamicMissions;
		m_rewardsToMissionTypes 				= rewardsToMissions;
		m_mapRegions							= mapRegions;
		m_questMissions 						= questMissions;
		m_iapPackages							= iapPackages;
		m_towerData 							= towerData;
		m_BuildingFameLevelLimit				= buildingPopuplationLimits;
		m_loadingTipsData						= loadingTipsData;
		m_objectiveRewardData					= objectiveRewardData;
		m_achievements							= achievementsData;
		m_traderAcorns 							= traderAcorns;
		m_powerData 							= powerData;
		m_wishingWellData 						= wishingWellData;
		m_giftChats 							= giftChatData;
		m_researchItems 						= researchItems;
		m_fameLevels 							= fameLevel;
		m_specialOffers 						= specialOffer;
		m_rateMeData 							= rateMeData;
		m_charactersAoE 						= aoeData;
		m_tradingPostRewardChances				= tradingPostRewardChancesList;
		// Trading post data is a single-row table like those above: only element 0 is kept.
		m_tradingPostData 						= tradingPostData[0];
		m_endMissionsAdData 					= endMissionAdData;
		m_spendingTipsData 						= spendingTipsData;
		m_waveData 								= waveData;
		m_ingameReviveCostData 					= reviveCostData;

		// get rid of all the DB files after import
		System.GC.Collect();
	}	

	/// <summary>
	/// Every key read below must exist in the dictionary. A missing table name throws
	/// KeyNotFoundException, which stops the import before FillDB, while an empty dictionary
	/// returns before any lookup.
	/// </summary>
	void ImportDB(Dictionary<string, string> dic)
	{
		if(dic.Count == 0)
		{
			return;
		}
		
		Prices[] prices = JsonReader.Deserialize<Prices[]>(dic["GameDB_Prices"]);
		CombatRules[] combatRules = JsonReader.Deserialize<CombatRules[]>(dic["GameDB_CombatRules"]);
		BuildingData[] buildingData = JsonReader.Deserialize<BuildingData[]>(dic["GameDB_BuildingData"]);
		TreeCollectableData[] treeCollectableData = JsonReader.Deserialize<TreeCollectableData[]>(dic["GameDB_TreeCollectable"]);
		
		EquipmentItem[] equipmentItems = JsonReader.Deserialize<EquipmentItem[]>(dic["GameDB_Equipments"]);
		ResourcesItem[] resourcesItems = JsonReader.Deserialize<ResourcesItem[]>(dic["GameDB_Resources"]);
		BuildingDescription[] buildingsDescription = JsonReader.Deserialize<BuildingDescription[]>(dic["GameDB_Buildings"]);
		CraftBuildingInfo[] craftBuildingInfos = JsonReader.Deserialize<CraftBuildingInfo[]>(dic["GameDB_CraftSlots"]);
		
		TrainingItem[] trainingItems = JsonReader.Deserialize<TrainingItem[]>(dic["GameDB_Trainings"]);
		
		CharacterClassData[] charClasses = JsonReader.Deserialize<CharacterClassData[]>(dic["GameDB_CharacterClass"]);
		CharacterLevelStatsData[] charLevelStats = JsonReader.Deserialize<CharacterLevelStatsData[]>(dic["GameDB_CharacterLevels"]);
		CharacterData[] charStats = JsonReader.Deserialize<CharacterData[]>(dic["GameDB_CharacterStats"]);
		CharacterCustomisation[] charCustomisations = JsonReader.Deserialize<CharacterCustomisation[]>(dic["GameDB_CharacterCustomisations"]);
		
		EnemyGroupData[] enemyGroups = JsonReader.Deserialize<EnemyGroupData[]>(dic["GameDB_EnemyGroups"]);

		MapSectionData[] mapSections = JsonReader.Deserialize<MapSectionData[]>(dic["GameDB_MapData"]);
		RewardChance[] rewardChances = JsonReader.Deserialize<RewardChance[]>(dic["GameDB_RewardChance"]);
		TradingPostRewardChance[] tradingPostRewardChances = JsonReader.Deserialize<TradingPostRewardChance[]>(dic["GameDB_TradingPostRewardChance"]);
		MapLocation[] mapLocations = JsonReader.Deserialize<MapLocation[]>(dic["GameDB_MapLocations"]);
		BlueprintData[] bluePrints = JsonReader.Deserialize<BlueprintData[]>(dic["GameDB_BluePrints"]);
		MissionData[] dynamicMissions = JsonReader.Deserialize<MissionData[]>(dic["GameDB_DynamicMissions"]);
		MissionData[] questMissions = JsonReader.Deserialize<MissionData[]>(dic["GameDB_QuestMissions"]);
		RewardToMissions[] rewardsToMissions = JsonReader.Deserialize<RewardToMissions[]>(dic["GameDB_RewardTypeToMissionType"]);
		MapRegionData[] mapRegions = JsonReader.Deserialize<MapRegionData[]>(dic["GameDB_Regions"]);
		IAPPackageData[] iapPackages = JsonReader.Deserialize<IAPPackageData[]>(dic["GameDB_IAPPackages"]);
		TowerData[] towerData = JsonReader.Deserialize<TowerData[]>(dic["GameDB_Towers"]);
		BuildingFameLevelLimitData[] buildingPopuplationLimits = JsonReader.Deserialize<BuildingFameLevelLimitData[]>(dic["GameDB_buildingFameLimit"]);
		LoadingTipData[] loadingTipsData = JsonReader.Deserialize<LoadingTipData[]>(dic["GameDB_Tips"]);
		ObjectiveRewardData[] objectiveRewardData = JsonReader.Deserialize<ObjectiveRewardData[]>(dic["GameDB_ObjectiveMainRewards"]);
		AchievementData[] achievementsData = JsonReader.Deserialize<AchievementData[]>(dic["GameDB_Achievements"]);
		TraderAcornPrice[] traderAcorns = JsonReader.Deserialize<TraderAcornPrice[]>(dic["GameDB_TraderAcorns"]);
		PowerDescription[] powerData = JsonReader.Deserialize<PowerDescription[]>(dic["GameDB_PowerData"]);
		RateMeData[] rateMeData = JsonReader.Deserialize<RateMeData[]>(dic["GameDB_RateMeData"]);
		ResourceInitialValues[] resouceInitValues = JsonReader.Deserialize<ResourceInitialValues[]>(dic["GameDB_ResourceInitialValues"]);
		LootTweakables[] lootTweakables = JsonReader.Deserialize<LootTweakables[]>(dic["GameDB_LootParameters"]);
		VillagerClassCustomisationPair[] villagerCustomisation = JsonReader.Deserialize<VillagerClassCustomisationPair[]>(dic["GameDB_VillagerClassCustom"]);
		MissionsGlobalDB[] missionsGlobal = JsonReader.Deserialize<MissionsGlobalDB[]>(dic["GameDB_MissionsGlobal"]);
		WishingWellData[] wishingWellData = JsonReader.Deserialize<WishingWellData[]>(dic["GameDB_WishingWell"]);
		GiftChatData[] giftChatData = JsonReader.Deserialize<GiftChatData[]>(dic["GameDB_GiftString"]);
		ResearchItem[] researchItems = JsonReader.Deserialize<ResearchItem[]>(dic["GameDB_ResearchItems"]);
		FameLevel[] fameLevel = JsonReader.Deserialize<FameLevel[]>(dic["GameDB_Fame"]);
		IAPSpecialPackageData[] specialOffer = JsonReader.Deserialize<IAPSpecialPackageData[]>(dic["GameDB_IAPSpecialOffers"]);
		PricesPromo[] pricesPromo = JsonReader.Deserialize<PricesPromo[]>(dic["GameDB_PricesPromo"]);
		CharacterAoEData[] aoeData = JsonReader.Deserialize<CharacterAoEData[]>(dic["GameDB_CharacterAoE"]);
		TradingPostData[] tradingPostData = JsonReader.Deserialize<TradingPostData[]>(dic["GameDB_TradingpostData"]);
		EndMissionAdData[] endMissionAdta = JsonReader.Deserialize<EndMissionAdData[]>(dic["GameDB_Advertising"]);
		SpendingTipsData[] spendingTipsData = JsonReader.Deserialize<SpendingTipsData[]>(dic["GameDB_SpendingTips"]);

		ColosseumWaveData[] waveData = JsonReader.Deserialize<ColosseumWaveData[]>(dic["GameDB_Colosseum"]);
		IngameReviveCostSata[] reviveCostData = JsonReader.Deserialize<IngameReviveCostSata[]>(dic["GameDB_IngameReviveCosts"]);




		// CheckForErrors scans the customisation lists for blank segments. FillDB below runs
		// whatever it returns.
		if(CheckForErrors(charCustomisations))
		{
		
		}
	    FillDB(
			prices,
			combatRules,
			buildingData,
			treeCollectableData,
			equipmentItems,
			resourcesItems,
			charClasses,
			charLevelStats,
			charStats,
			charCustomisations,
			trainingItems,
			enemyGroups,
			buildingsDescription,
			craftBuildingInfos,
			mapSections,
			rewardChances,
			mapLocations,
			bluePrints,
			dynamicMissions,
			rewardsToMissions,
			mapRegions,
			questMissions,
			iapPackages,
			towerData,
			buildingPopuplationLimits,
			loadingTipsData,
			objectiveRewardData,
			achievementsData,
			traderAcorns,
			powerData,
			rateMeData,
			resouceInitValues,
			lootTweakables,
			villagerCustomisation,
			missionsGlobal,
			wishingWellData,
			giftChatData,
			researchItems,
			fameLevel,
			specialOffer,
			pricesPromo,
			aoeData,
			tradingPostRewardChances,
			tradingPostData,
			endMissionAdta,
			spendingTipsData,
			waveData,
			reviveCostData
	    );

	}

	/// <summary>
	/// Splits a colon-separated list and reports true if any segment is empty or only whitespace.
	/// Examples: "a::b" gives ["a","","b"] and returns true; "a:" gives a trailing "" and returns
	/// true; an empty string gives [""] and returns true; "a:b" returns false.
	/// </summary>
	private static bool HasAnyBlanks(string list)
	{
		string[] files = list.Split(':');
		for(int i=0; i<files.Length; ++i)
		{
			string s = files[i];
			if(string.IsNullOrEmpty(s) || s.Trim().Length==0)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Once error is true, the || short-circuits, so the remaining HasAnyBlanks calls are skipped
	/// for every later entry. The result tells only whether some blank exists, not which entry has
	/// it.
	/// </summary>
	private static bool CheckForErrors(CharacterCustomisation[] ccList)
	{
		bool error = false;
		foreach(var cc in ccList)
		{
			error = error || HasAnyBlanks(cc.HairList);
			error = error || HasAnyBlanks(cc.BodyList);
			error = error || HasAnyBlanks(cc.FaceList);
			error = error || HasAnyBlanks(cc.LimbsList);
			error = error || HasAnyBlanks(cc.ClothesList);
			error = error || HasAnyBlanks(cc.SkinToneList);
		}
		return error;
	}

	// CharacterClassDatas
	public CharacterClassData[] CharacterClassData { get { return m_characterClasses; } }
	public BlueprintData[] Blueprints { get { return m_blueprints; } }
	public AchievementData[] Achievements { get { return m_achievements; } }

	/// <summary>
	/// Returns the number of level rows, not the largest level value. The two agree only when the
	/// levels run 1..N without gaps, which the enemy equipment table and its level-1 indexing rely
	/// on.
	/// </summary>
	public int GetCharacterMaxLevel()
	{
		return m_characterLevelStatsDB.Count;
	}
	
	/// <summary>
	/// Returns null when the id is unknown. A null id makes the dictionary lookup throw.
	/// </summary>
	public CharacterData QueryCharacterData(string characterStatsId)
	{
		CharacterData data = null;
		m_characterStatsDB.TryGetValue(characterStatsId, out data);
		return data;
	}

	/// <summary>
	/// Walks every character row and keeps those of the given class, in dictionary enumeration
	/// order.
	/// </summary>
	public List<CharacterData> GetAllCharacterData(ECharacterClass classType)
	{
		List<CharacterData> d = new List<CharacterData>();
		foreach(var i in m_characterStatsDB)
		{
			if(i.Value.classId == classType)
				d.Add(i.Value);
		}
		return d;
	}

	public CharacterClassData QueryCharacterClass(ECharacterClass classType)
	{
		CharacterClassData data = null;
		m_characterClassesDB.TryGetValue(classType, out data);
		return data;
	}

	public CharacterLevelStatsData QueryCharacterLevelStats(int level)
	{
		CharacterLevelStatsData data = null;
		m_characterLevelStatsDB.TryGetValue(level, out data);
		return data;
	}
	
	/// <summary>
	/// Linear search by Name. Returns the first match, or null.
	/// </summary>
	public CharacterCustomisation QueryCharacterCustomisation(string customisationId)
	{
		foreach(CharacterCustomisation customisation in m_characterCustomisations)
		{
			if(customisation.Name == customisationId)
			{
				return customisation;
			}
		}
		return null;
	}
		
	/// <summary>
	/// Picks the row for this character with the highest ValidFromLevel not above level. Rows with
	/// ValidFromLevel 0 or below never win, because the comparison is strictly greater than the
	/// running maximum, which starts at 0. Example: rows valid from 1, 5 and 10, level 7: 1 is
	/// taken, then 5, and 10 is rejected, so the row from 5 is returned.
	/// </summary>
	public CharacterCustomisation QueryCharacterCustomisation(string characterID, int level)
	{
		int highestLevel = 0;
		CharacterCustomisation pickedCharCust = null;
		foreach (CharacterCustomisation charCust in m_characterCustomisations)
		{
			if (charCust.CharacterID == characterID && level >= charCust.ValidFromLevel && charCust.ValidFromLevel > highestLevel)
			{
				pickedCharCust = charCust;
				highestLevel = charCust.ValidFromLevel;
			}
		}
		return pickedCharCust;
	}

	#region QUERIES
	public List<GiftChatData> ListGiftChats(RewardType type)
	{
		// Linear filter. Returns a new list of the gift chats whose reward equals the type,
		// possibly empty.
		return m_giftChatsDB.FindAll(x => {return x.reward == type;});
	}

	/// <summary>
	/// Looks up only the equipment index. A missing id returns null; an id whose item is not a T
	/// makes the cast throw InvalidCastException.
	/// </summary>
	public T QueryItem<T>(string ID) where T : GameItem
	{
		GameItem item = null;
		m_itemsDB.TryGetValue(ID, out item);
		return (T)item;
	}
	
	/// <summary>
	/// Scans every indexed item and keeps only EquipmentItem instances of the given category, in
	/// dictionary enumeration order.
	/// </summary>
	public List<EquipmentItem> QueryEquipmentItemsOfCategory(EEquipmentItemCategory category)
	{
		List<EquipmentItem> EquipmentItemsInCategory = new List<EquipmentItem>();
		
		foreach(GameItem gi in m_itemsDB.Values)
		{
			EquipmentItem item = gi as EquipmentItem;
			if(item == null)
			{
				continue;
			}
			if(item.equipmentItemCategory == category)
			{
				EquipmentItemsInCategory.Add(item);
			}
		}
		
		return EquipmentItemsInCategory;
	}


	/// <summary>
	/// The shared scan behind the category-and-level query: non-equipment items are skipped, and
	/// the predicate decides the rest.
	/// </summary>
	List<EquipmentItem> QueryEquipmentItems(System.Predicate<EquipmentItem> query)
	{
		List<EquipmentItem> list = new List<EquipmentItem>();
		
		foreach(GameItem gi in m_itemsDB.Values)
		{
			EquipmentItem item = gi as EquipmentItem;
			if(item == null)
			{
				continue;
			}
			if(query(item))
			{
				list.Add(item);
			}
		}
		
		return list;
	}

	/// <summary>
	/// Exact match on both category and levelRequirement, so items below or above that level are
	/// excluded.
	/// </summary>
	public List<EquipmentItem> QueryEquipmentItemsOfCategoryAndLevel(EEquipmentItemCategory category, int level)
	{
		return QueryEquipmentItems(
			(EquipmentItem item) => {return item.equipmentItemCategory == category && item.levelRequirement == level;}
			);
	}

	/// <summary>
	/// Finds the minimum levelRequirement among matching items, where a null types list means any
	/// type. If nothing matches, level stays at its start value of 1000.
	/// </summary>
	public void LowestEquipmentItemOfCategory(EEquipmentItemCategory equipmentItemCategory, out int level, List<EItemType> types = null)
	{
		level = 1000;

		foreach(GameItem gi in m_itemsDB.Values)
		{
			EquipmentItem item = gi as EquipmentItem;
			if(item == null)
			{
				continue;
			}
			if(item.equipmentItemCategory == equipmentItemCategory)
			{
				if(types == null || types.Contains(item.type))
				{
					if(item.levelRequirement < level)
					{
						level = item.levelRequirement;
					}
				}
			}
		}
	}

	/// <summary>
	/// The mirror of the lowest query. If nothing matches, level stays 0.
	/// </summary>
	public void HighestEquipmentItemOfCategory(EEquipmentItemCategory equipmentItemCategory, out int level, List<EItemType> types = null)
	{
		level = 0;
		
		foreach(GameItem gi in m_itemsDB.Values)
		{
			EquipmentItem item = gi as EquipmentItem;
			if(item == null)
			{
				continue;
			}
			if(item.equipmentItemCategory == equipmentItemCategory)
			{
				if(types == null || types.Contains(item.type))
				{
					if(item.levelRequirement > level)
					{
						level = item.levelRequirement;
					}
				}
			}
		}
	}

	/// <summary>
	/// Reads the resource index. A missing id gives null; every entry comes from the ResourcesItem
	/// table, so the cast holds.
	/// </summary>
	public ResourcesItem QueryResource(string ID)
	{
		GameItem item = null;
		m_foodDB.TryGetValue(ID, out item);
		return (ResourcesItem)item;
	}

	public TrainingItem QueryTraining(string ID)
	{
		GameItem item = null;
		m_trainingDB.TryGetValue(ID, out item);
		return (TrainingItem)item;
	}

	/// <summary>
	/// Gets list of items of type
	/// </summary>
	/// <returns>The items of type.</returns>
	/// <param name="type">Type.</param>
	public List<GameItem>  GetItemsOfType(EItemType type)
	{
		return GetItemsOfType<GameItem>(type);
	}
	
	/// <summary>
	/// Gets list of items of type, cast to T
	/// </summary>
	/// <returns>The items of type.</returns>
	/// <param name="type">Type.</param>
	public List<T> GetItemsOfType<T>(EItemType type) where T : GameItem
	{
		List<GameItem> playerItems = null ;
		m_ItemLists.TryGetValue(type,out playerItems);

		List<T> retval = new List<T>();

		if(playerItems!=null)
		{

			foreach (var p in playerItems)
			{
				retval.Add(p as T);
			}
		}
		return retval;
	}


	/// <summary>
	/// Scans the raw equipment array in source order. An item passes when its type is wanted, its
	/// craftLevel is 0 or more, it is not Loot category, its origin matches, and its
	/// levelRequirement lies in the inclusive range [minLevel, maxLevel].
	/// </summary>
	public List<string> ListEquipementIdsByLevel(List<EItemType> wantedTypes, EItemOrigin origin, int minLevel, int maxLevel)
	{
		List<string> retVal = new List<string>();
		foreach(EquipmentItem eqi in m_equipmentItems)
		{
			if(wantedTypes.Contains(eqi.type) && eqi.craftLevel >= 0 && eqi.equipmentItemCategory != EEquipmentItemCategory.Loot &&
			   eqi.origin == origin && eqi.levelRequirement >= minLevel && eqi.levelRequirement <= maxLevel)
				retVal.Add(eqi.id);
		}

		return retVal;
	}

	/// <summary>
	/// Maps each pair of item types to its crafting building. Any other type gives eInvalid.
	/// ListCraftableItems uses the same pairs.
	/// </summary>
	public Building.eBuildingType GetCraftindBuildingTypeFromItem(EItemType type)
	{
		switch(type)
		{
		case EItemType.Hammer:
		case EItemType.Armor:
			return Building.eBuildingType.eHeavyWeaponsmith;
		case EItemType.Bow:
		case EItemType.Arrow:
			return Building.eBuildingType.eFletcher;
		case EItemType.Sword:
		case EItemType.Shield:
			return Building.eBuildingType.eSwordsmith;
		case EItemType.Grenades:
		case EItemType.Pouch:
			return Building.eBuildingType.eAlchemyLab;
		case EItemType.Dagger:
		case EItemType.Fist:
			return Building.eBuildingType.eRogueWorkshop;

		default:
			return Building.eBuildingType.eInvalid;
		}
	}

	/// <summary>
	/// Returns the items a building can make, grouped by item type. Building types not listed below
	/// return an empty dictionary.
	/// </summary>
	public Dictionary<EItemType,List<GameItem>> ListCraftableItems(BuildingDescription desc)
	{
		Dictionary<EItemType,List<GameItem>> dict = new Dictionary<EItemType, List<GameItem>>();

		switch(desc.Type)
		{
		case Building.eBuildingType.eSawmill:
		case Building.eBuildingType.eStonemason:
		case Building.eBuildingType.eBakery:
		case Building.eBuildingType.eButchers:
		case Building.eBuildingType.eBrewery:

			// Resource buildings get clones with this building's craft modifiers applied, so the
			// indexed ResourcesItem objects are left unchanged. Training and equipment buildings,
			// by contrast, return the shared originals.
			foreach(ResourcesItem eqi in m_foodDB.Values)
			{
				if(eqi.craftBuilding == desc.Type)
				{
					ResourcesItem clone = eqi.GetClone();
					clone.ApplyBuildingCraftModifiers(desc);

					if(!dict.ContainsKey(clone.type))
						dict.Add(clone.type, new List<GameItem>());
					
					dict[clone.type].Add(clone);
				}
			}
			break;
		case Building.eBuildingType.eTraining:
			foreach(TrainingItem eqi in m_trainingDB.Values)
			{
				if(eqi.craftBuilding == desc.Type)
				{
					if(!dict.ContainsKey(eqi.type))
						dict.Add(eqi.type, new List<GameItem>());
					
					dict[eqi.type].Add(eqi);
				}
			}
			break;
		case Building.eBuildingType.eFletcher:
		case Building.eBuildingType.eSwordsmith:
		case Building.eBuildingType.eAlchemyLab:
		case Building.eBuildingType.eHeavyWeaponsmith:
		case Building.eBuildingType.eRogueWorkshop:

			foreach(EquipmentItem eqi in m_equipmentItems)
			{
				// A negative craftLevel marks an item that cannot be crafted, so it is left out of
				// every crafting building.
				if (eqi.craftLevel < 0)
					continue;

				if (
					((eqi.type == EItemType.Bow || eqi.type == EItemType.Arrow) && desc.Type == Building.eBuildingType.eFletcher) || 
					((eqi.type == EItemType.Sword || eqi.type == EItemType.Shield) && desc.Type == Building.eBuildingType.eSwordsmith) || 
					((eqi.type == EItemType.Grenades || eqi.type == EItemType.Pouch) && desc.Type == Building.eBuildingType.eAlchemyLab) || 
					((eqi.type == EItemType.Hammer || eqi.type == EItemType.Armor) && desc.Type == Building.eBuildingType.eHeavyWeaponsmith) ||
					((eqi.type == EItemType.Dagger || eqi.type == EItemType.Fist) && desc.Type == Building.eBuildingType.eRogueWorkshop)
				   )
				{
					if(!dict.ContainsKey(eqi.type))
						dict.Add(eqi.type, new List<GameItem>());
					
					dict[eqi.type].Add(eqi);
				}
			}
			break;
			
		case Building.eBuildingType.eResearch:
			foreach(ResearchItem eqi in m_researchItems) // add them all, we will kill the Research Item when we create the Craft Item since they have the same ID.
			{
				if(!dict.ContainsKey(eqi.type))
					dict.Add(eqi.type, new List<GameItem>());
				
				dict[eqi.type].Add(eqi);
			}
			break;
		}

		return dict;
	}

	/// <summary>
	/// Returns the first class, in table order, whose craftBuilding matches, or null.
	/// </summary>
	public CharacterClassData GetCharacterClassCraftBuilding(Building.eBuildingType craftBuildingType)
	{
		foreach(CharacterClassData charClassData in m_characterClasses)
		{
			if(charClassData.craftBuilding == craftBuildingType)
			{
				return charClassData;
			}
		}
		return null;
	}

	/// <summary>
	/// Looks up the enemy table by origin, by the type of the class's default primary weapon, and
	/// by level minus one. Example: origin 3, type 4, level 10 reads cell [3][4][9]. The level must
	/// be from 1 to the max level, and the class must have a default primary weapon, or the lookup
	/// throws.
	/// </summary>
	public EquipmentItem GetEnemyPrimaryWeapon(CharacterCurrentData enemy, int enemyLevel)
	{
		// the primary weapon of the enemies are chosen out of their origin's priority weapon type
		int regionIndex = (int)enemy.Data.preferredOrigin;
		int weaponTypeIndex = (int)enemy.ClassData.defaultPrimaryWeapon.type;
		int levelIndex = enemyLevel - 1;
		EquipmentItem enemyPrimaryWeaponItem = QueryItem<EquipmentItem>(m_EnemyEquipments[regionIndex][weaponTypeIndex][levelIndex]);
		return enemyPrimaryWeaponItem;
	}

	public EquipmentItem GetEnemySecondaryWeapon(CharacterCurrentData enemy, int enemyLevel)
	{
		int levelInd = enemyLevel - 1;
		// Same lookup as the primary weapon, but using the type of the default secondary weapon. A
		// class without one makes the lookup throw.
		EquipmentItem enemySecondaryWeaponItem = QueryItem<EquipmentItem>(m_EnemyEquipments[(int)enemy.Data.preferredOrigin][(int)enemy.ClassData.defaultSecondaryWeapon.type][levelInd]);
		return enemySecondaryWeaponItem;
	}

	/// <summary>
	/// Returns the item of this type and category with the highest levelRequirement not above
	/// level. The first of equal levels wins, and items at level 0 or below are never chosen.
	/// Example: requirements 1, 5 and 8 with level 6 give the 5. The type must have an entry in
	/// m_ItemLists, since a null list makes the foreach throw.
	/// </summary>
	public EquipmentItem GetBestWeaponForLevel(EItemType type, int level, EEquipmentItemCategory cat)
	{
		EquipmentItem best = null;
		int bestLevel = 0;

		List<GameItem> typeItems = null;
		m_ItemLists.TryGetValue(type, out typeItems);
		
		foreach(EquipmentItem item in typeItems)
		{
			if(item.levelRequirement > bestLevel && item.levelRequirement <= level && item.equipmentItemCategory == cat)
			{
				bestLevel = item.levelRequirement;
				best = item;
			}
		}
		
		return best;
	}

	/// <summary>
	/// Same best-at-or-below search without a category filter, restricted to Imperiale-origin
	/// items.
	/// </summary>
	public EquipmentItem GetBestWeaponForLevel(EItemType type, int level)
	{
		EquipmentItem best = null;
		int bestLevel = 0;
		
		List<GameItem> typeItems = null;
		m_ItemLists.TryGetValue(type, out typeItems);
		
		foreach(EquipmentItem item in typeItems)
		{
			// we don't want enemy items to be offered as blueprints
			if (item.origin != EItemOrigin.Imperiale)
				continue;

			if(item.levelRequirement > bestLevel && item.levelRequirement <= level)
			{
				bestLevel = item.levelRequirement;
				best = item;
			}
		}
		
		return best;
	}

	public List<EquipmentItem> GetUnlockedWeaponsAtLevel(EItemType type, int level)
	{
		List<EquipmentItem> list = new List<EquipmentItem>();
		
		List<GameItem> typeItems = null;
		m_ItemLists.TryGetValue(type, out typeItems);
		
		// Keeps only Standard-category, craftable items whose requirement equals the level
		// exactly, so the result is what first becomes available at that level.
		foreach(EquipmentItem item in typeItems)
		{
			if(item.equipmentItemCategory == EEquipmentItemCategory.Standard && item.craftLevel > -1 && item.levelRequirement == level)
				list.Add(item);
		}
		
		return list;
	} 

	/// <summary>
	/// This method is to build a table to be used when selecting equipment items for enemies within an encounter group
	/// Essentially we have an inverted table giving the following:
	/// With origin + type (0 is no weapon) + level we get the item ID
	/// </summary>
	void InitEnemyEquipmentTable()
	{
		// initialise the data array
		m_EnemyEquipments = new string[7][][];
		// The table is allocated as 7 origins × 12 item types × max-level cells, all starting
		// null. The origin and type enum values of enemy-equippable items must fall inside those
		// bounds.
		for(int originCounter = 0; originCounter < 7; originCounter++)
		{
			m_EnemyEquipments[originCounter] = new string[12][];
			for(int itemTypeCounter = 0; itemTypeCounter < 12; itemTypeCounter++)
			{
				m_EnemyEquipments[originCounter][itemTypeCounter] = new string[GetCharacterMaxLevel()];
			}
		}

		// look through all items in the DB and specifically specify all enemy equippable items
		foreach(EquipmentItem gear in m_equipmentItems)
		{
			if(gear.enemyEquippable)
			{
				// The level requirement becomes a 0-based index, so it must be from 1 to the max
				// level. Two equippable items with the same origin, type and level leave the later
				// one in the cell.
				int levelInd = gear.levelRequirement - 1;
				int originInd = (int)gear.origin;
				int itemTypeInd = (int)gear.type;
				// set the data in the inverted table
				m_EnemyEquipments[originInd][itemTypeInd][levelInd] = gear.id;
			}
		}

		// have to make the weapon tables "legit" so for example at
		// level 1 the table says "null" for a DajkarTemple's Axe
		// because that one lvl50 Axe is only available at level 50

		// since that might be level 50, that means the enemy will
		// have no axe from level 1 to 49 which is no good!!
		// so it needs filling in!!

		// we have a special cell in the tables for Hidden Place (temple zone) items
		// so those levels need resolving
		for(int typeCounter = 0; typeCounter < 12; typeCounter++)
		{
			// do not for "no" weapon
			if(typeCounter == 0)
				continue;
			// initialise variable to check the next cell in
			string item = m_EnemyEquipments[2][typeCounter][0];
			// Forward-fills origin 2: each empty cell takes the most recent item found at a lower
			// level. Cells before the first item stay null, because item starts as the possibly
			// null level-1 cell. Example: items only at indices 3 and 7 leave 0–2 null, fill 4–6
			// with the index-3 item, and fill 8 and up with the index-7 item.
			for(int levelCounter = 1; levelCounter < GetCharacterMaxLevel(); levelCounter++)
			{
				// fill the gap in the hidden place (temple) data with an item
				if(m_EnemyEquipments[2][typeCounter][levelCounter] == null)
				{
					m_EnemyEquipments[2][typeCounter][levelCounter] = item;
				}
				else
				{
					// hidden place (temple) item now found!
					item = m_EnemyEquipments[2][typeCounter][levelCounter];
				}
			}
		}

		// now for the rest of the zone data (source/venice/forest zones)
		for(int originCounter = 0; originCounter < 7; originCounter++)
		{
			// hidden place was already done above
			if(originCounter == 2)
				continue;
			// Fills every other origin from its own items, falling back to origin 2's
			// already-filled cells. Type 0 is left as is.
			for(int weaponInd = 0; weaponInd < 12; weaponInd++)
			{
				// no need to do the "no weapon" cells but "no weapon" should also be respected by enemy groups
				if(weaponInd != 0)
				{
					// initialise variables
					bool flip = false;
					// If the origin has nothing at level 1, it borrows origin 2's level-1 cell.
					// flip then makes the following holes copy origin 2 level by level instead of
					// repeating one item.
					string item = m_EnemyEquipments[originCounter][weaponInd][0];
					// if "item" is still null then there was no origin matching weapon found
					if(item == null)
					{
						// use temple data (which is not null as we just did it above)
						flip = true;
						item = m_EnemyEquipments[2][weaponInd][0];
						m_EnemyEquipments[originCounter][weaponInd][0] = item;
					}

					// how many level increments before the same item value?
					int counter = 0;
					// work through the levels
					for(int levelInd = 1; levelInd < GetCharacterMaxLevel(); levelInd++)
					{
						// hole in origin/weapon/zone data
						if(m_EnemyEquipments[originCounter][weaponInd][levelInd] == null)
						{
							// While flip is set, a hole takes origin 2's item at the same level,
							// so it tracks origin 2's progression until this origin has its own
							// item.
							if (flip)
							{
							    m_EnemyEquipments[originCounter][weaponInd][levelInd] = m_EnemyEquipments[2][weaponInd][levelInd];
							}
							else if (counter + 1 > levelInd)
							{
							    m_EnemyEquipments[originCounter][weaponInd][levelInd] = m_EnemyEquipments[2][weaponInd][levelInd];
							    flip = true;
							}
							else
							{
								// After this origin has its own item, later holes repeat that
								// item.
								m_EnemyEquipments[originCounter][weaponInd][levelInd] = item;
							}
						}
						else 
						{
							// new origin/weapon/zone data found
							item = m_EnemyEquipments[originCounter][weaponInd][levelInd];
							// Finding an own item clears flip and records its index. Example: own
							// items only at indices 2 and 6 give index 0–1 from origin 2, indices
							// 3–5 as the index-2 item, and 7 onward as the index-6 item.
							counter = levelInd;
							flip = false;
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// Returns a new dictionary with copied lists, so the caller can reorder or trim them without
	/// touching the database. A class with no research items throws KeyNotFoundException.
	/// </summary>
	public Dictionary<EResearchStats,List<ResearchItem>> GetClassResearchItems(ECharacterClass charClass)
	{
		Dictionary< EResearchStats, List<ResearchItem> > retval = new Dictionary<EResearchStats, List<ResearchItem>>();

		Dictionary< EResearchStats, List<ResearchItem> > classDic = m_researchItemsLists[charClass];
		
		foreach(var kvp in classDic)
		{
			retval.Add(kvp.Key,new List<ResearchItem>(kvp.Value));
		}
		return retval;
	}

	public List<ResearchItem> GetResearchItemsList(ECharacterClass charClass, EResearchStats stat)
	{
		// Returns the live sorted list itself, so edits by the caller change the database. A
		// missing class or stat throws KeyNotFoundException.
		return m_researchItemsLists[charClass][stat];
	}

	public Dictionary<ECharacterClass, Dictionary<EResearchStats, List<ResearchItem>>> ResearchDatabase()
	{
		// Exposes the live nested index, not a copy.
		return m_researchItemsLists;
	}

	public ResearchItem QueryResearchItem(string id)
	{
		ResearchItem item = null;
		m_researchItemsDB.TryGetValue(id, out item);
		return item;
	}

	/// <summary>
	/// Adds, for each class, i.Values.Count, which is the number of stat lists that class has, not
	/// the number of items in them. Example: a class with 3 stats holding 10 items adds 3.
	/// </summary>
	public int NumResearchItems { get{ int sum = 0; foreach(var i in m_researchItemsLists.Values){ sum += i.Values.Count;} return sum; } }

	public float GetComfortRestingTick()
	{
		return m_buildingData.ComfortRestingTick;
	}

	public float GetCraftMinimumTimeBeforeDisplay()
	{
		return m_buildingData.IdlingCraftMinimumTimeBeforeDisplay;
	}
	public float GetBuildersYardMinimumTimeBeforeDisplay()
	{
		return m_buildingData.IdlingBuildersYardMinimumTimeBeforeDisplay;
	}

	public CraftBuildingInfo QueryCraftBuildingInfo(Building.eBuildingType type)
	{
		try
		{
			// A missing type is caught and turned into a null return, rather than passing the
			// KeyNotFoundException on.
			return m_craftBuildingInfoDB[type];
		}
		catch(KeyNotFoundException)
		{}
		return null;
	}

	public List<BuildingDescription> GetBuildingsOfType(Building.eBuildingType type)
	{
		// Returns the live per-type list, which may be empty.
		return m_BuildingsDescriptionsByType[(int)type];
	}
	
	public BuildingDescription GetBuildingDescription(string bdname)
	{
		if(m_BuildingsDescriptionDB.ContainsKey(bdname))
			return m_BuildingsDescriptionDB[bdname];
		else
		{
			return null;
		}
	}


	/// <summary>
	/// Looks for a row with exactly this type and this building count. When there is none, the
	/// required fame level is 0.
	/// </summary>
	public int GetRequiredFameLevelToBuild(Building.eBuildingType type, int buildingQuantities)
	{
		BuildingFameLevelLimitData data = null; 
		foreach (BuildingFameLevelLimitData bData in m_BuildingFameLevelLimit)
		{
			if (bData.BuildingType == type && bData.Quantity == buildingQuantities)
			{
				data = bData;
				break;
			}
		}
		return (data!=null) ? data.fameLevel : 0;
	}

	/// <summary>
	/// Same exact (type, quantity) lookup. With no row, construction is allowed; with one,
	/// fameLevel must be at least the row's value.
	/// </summary>
	public bool BuildingConstructionPossible(Building.eBuildingType type, int buildingQuantities, int fameLevel)
	{
		BuildingFameLevelLimitData data = null; 
		foreach (BuildingFameLevelLimitData bData in m_BuildingFameLevelLimit)
		{
			if (bData.BuildingType == type && bData.Quantity == buildingQuantities)
			{
				data = bData;
				break;
			}
		}
		return (data!=null) ? fameLevel >= data.fameLevel : true;
	}

	/// <summary>
	/// Collects buildings whose minFameLevel equals this fame level and whose blueprint the player
	/// inventory of the App singleton reports as unlocked. Ordinary types always qualify. eInvalid,
	/// eHeroHouse and ePlayerHouse rows qualify only if their UpgradeLevel is not yet in
	/// heroListedLevels, eInvalid rows add their level to that list, and ePlayerHouse rows are
	/// never added.
	/// </summary>
	public List<BuildingDescription> ListBuildingUnlockedByFameLevel(int fameLevel)
	{
		List<int> heroListedLevels = new List<int>();
		List<BuildingDescription> retVal = new List<BuildingDescription>();
		for(int i=0; i<m_BuildingsDescription.Length; ++i)
		{
			if (m_BuildingsDescription[i].minFameLevel == fameLevel && MonoSingleton<App>.Instance.PlayerInventory.IsBlueprintUnlocked(m_BuildingsDescription[i]))
			{
				if(((m_BuildingsDescription[i].Type != Building.eBuildingType.eInvalid) && (m_BuildingsDescription[i].Type != Building.eBuildingType.eHeroHouse) && (m_BuildingsDescription[i].Type != Building.eBuildingType.ePlayerHouse)) || !heroListedLevels.Contains((int)m_BuildingsDescription[i].UpgradeLevel))
				{
					if (m_BuildingsDescription[i].Type != Building.eBuildingType.ePlayerHouse)
						retVal.Add(m_BuildingsDescription[i]);
					if (m_BuildingsDescription[i].Type == Building.eBuildingType.eInvalid)
						heroListedLevels.Add((int)m_BuildingsDescription[i].UpgradeLevel);
				}
			}
		}
		
		// Also appends the first description of each building type whose fame-limit row names this
		// level. That can repeat a description added above, and it requires the type's list to be
		// non-empty, since [0] on an empty list throws.
		for(int j=0; j<m_BuildingFameLevelLimit.Length; ++j)
		{
			if (m_BuildingFameLevelLimit[j].fameLevel == fameLevel)
			{
				retVal.Add( GetBuildingsOfType( m_BuildingFameLevelLimit[j].BuildingType )[0] );
			}
		}
		return retVal;
	}

	public int GetIngameReviveCostData(int numRaiders)
	{

		// 0 raiders cost 0, counts past the table reuse the last row, and otherwise the count is
		// 1-based. Example with 4 rows: 2 reads row 1, 4 reads row 3, and 9 also reads row 3. A
		// negative count indexes out of range.
		if(numRaiders >= m_ingameReviveCostData.Length)
			return m_ingameReviveCostData[m_ingameReviveCostData.Length-1].cost;
		if(numRaiders == 0)
			return 0;
		return m_ingameReviveCostData[numRaiders-1].cost;
	}

	public EnemyGroupData QueryEnemyGroupData(string groupId)
	{
		// Indexes directly, so an unknown group id throws KeyNotFoundException instead of
		// returning null.
		return m_enemyGroupsDB[groupId];
	}




	public BlueprintData QueryBlueprint(string blueprintId)
	{
		BlueprintData bpData = null;
		m_blueprintsDB.TryGetValue(blueprintId, out bpData);
		return bpData;
	}

	public string QueryBlueprintForBuilding(string buildingId)
	{
		// Returns the id of the first blueprint, in dictionary enumeration order, that builds this
		// building, or an empty string.
		foreach(BlueprintData bpData in m_blueprintsDB.Values)
		{
			if(bpData.buildingID == buildingId)
				return bpData.id;
		}
		return string.Empty;
	}

	/*
	 * *-*-*-*-*-*-* MISSIONS *-*-*-*-*-*-* */

	public MissionData GetDynamicMission(int missionID)
	{
		// Linear search. Returns the first mission with this id, or null.
		return m_dynamicMissionsDB.Find( x => x.MissionID.Equals(missionID));
	}

	public MissionData GetQuestMission(int missionID)
	{
		return m_questMissionsDB.Find( x => x.MissionID.Equals(missionID));
	}

	public List<MissionData> GetAllQuestMissions()
	{
		// Returns the live list, so changes made by the caller persist in the database.
		return m_questMissionsDB;
	}
	
	public List<MissionData> GetAllDynamicMissions()
	{
		return m_dynamicMissionsDB;
	}

	/// <summary>
	/// Filters dynamic missions by location ID.
	/// </summary>
	/// <returns>Returns an unfiltered list</returns>
	/// <param name="mapLocationID">Map location ID.</param>
	List<MissionData> GetDynamicMissionsForMapLocation(string mapLocationID)
	{
		List<MissionData> missionsForMapLoc = new List<MissionData>();

		// A non-empty exclusion list takes precedence: the mission is kept everywhere except the
		// excluded ids, and LocationIDs is ignored. Otherwise an empty LocationIDs list means
		// anywhere. Example: excluded ["5"] keeps the mission at "4" even if LocationIDs is ["9"].
		foreach(MissionData md in m_dynamicMissionsDB)
		{
			// if the mission has a list of exclude locations but the current location is contained in it, exclude the mission
			if(md.ExcludedLocationIDs.Count > 0)
			{
				if(!md.ExcludedLocationIDs.Contains(mapLocationID))
					missionsForMapLoc.Add(md);
			}
			// neither the list of exclude locations nor the list of includes want to filter, just allow it
			else if(md.LocationIDs.Count == 0 || md.LocationIDs.Contains(mapLocationID))
			{
				missionsForMapLoc.Add(md);
			}

		}
		
		return missionsForMapLoc;
	}

	// By village/region id replaced by quest id
	public List<MissionData> FilterMissions(string mapLocationId, RewardType rewardType, int numHeroes, int numVillagers, string currentQuestLocationID)
	{

		// Narrows the missions for the location in stages: villager and hero counts, then mission
		// types allowed for the reward, then missions able to give that reward, then progress
		// bounds. Each stage makes a new list.
		List<MissionData> retVal = GetDynamicMissionsForMapLocation(mapLocationId);
		// The villager count must lie in [MinVillagers, MaxVillagers] inclusive, and ReqHero is a
		// minimum the hero count must reach.
		retVal = retVal.Where(x => (x.MinVillagers <= numVillagers && x.MaxVillagers >= numVillagers) && (x.ReqHero <= numHeroes)).ToList();

		List<MissionType> allowedMissionTypes = RewardToMissionTypes(rewardType);
		// Find returns the first allowed type present in the mission's script types, or
		// default(MissionType) when there is none. The mission is kept when that result differs
		// from MissionType.None. RewardToMissionTypes throws if the reward has no mapping row.
		retVal = retVal.Where(x => allowedMissionTypes.Find(y => x.AllowedMissionScriptTypes.Contains(y)) != MissionType.None).ToList();
		
		// Remove missions that cannot generate the required reward
		retVal = retVal.Where(x=> x.AllowedRewards.Contains(rewardType)).ToList();

		// The quest location id must be numeric, since int.Parse throws FormatException otherwise.
		int currentProg = int.Parse(currentQuestLocationID);
		// Keeps missions with min strictly below the current progress and max at or above it.
		// Example: min 3, max 7 rejects 3 and 8 and accepts 4 through 7.
		retVal = retVal.Where(x=> x.minProgressLocationID < currentProg && !(x.maxProgressLocationID < currentProg)).ToList();
		return retVal;
	}

	public MapSectionData GetMapSection(int sectionID)
	{
		// Linear scan in source order. Returns the first section with this id, or null.
		for(int i=0; i<m_mapSectionsDB.Count; ++i)
		{
			if(m_mapSectionsDB[i].SectionID.Equals(sectionID))
				return m_mapSectionsDB[i];
		}

		return null;
	}

	public List<MissionType> RewardToMissionTypes(RewardType rt)
	{
		// Takes the first mapping row for the reward. With no row, Find returns null and reading
		// AllowedMissionTypes throws NullReferenceException.
		return m_rewardsToMissionTypesDB.Find(x => x.rewardType.Equals(rt)).AllowedMissionTypes;
	}
	
	public string QueryRewardLocalisedName(RewardType rt)
	{
		// The safe form of the same lookup: an unmapped reward gives an empty string.
		RewardToMissions reward_missions =  m_rewardsToMissionTypesDB.Find(x => x.rewardType.Equals(rt));
		if(reward_missions != null)
		{
			return reward_missions.rewardString;
		}
		else
		{
			return string.Empty;
		}
	}

	public List<MapSectionData> GetMapSections()
	{
		return m_mapSectionsDB;
	}

	/// <summary>
	/// Matches the region to the correct reward chance bucket based on difficultly
	/// </summary>
	/// <returns>The requested reward chance bucket</returns>
	/// <param name="level">difficulty level</param>
	/// <param name="sectionID">Identifier.</param>
	public RewardChance QueryRewardChance(DifficultyLevel level, int sectionID)
	{
		// A difficulty with no bucket throws KeyNotFoundException. A bucket without the section
		// gives null, and with repeats the first row wins.
		return m_rewardChancesDB[level].Find(x => x.SectionID.Equals(sectionID));
	}

	public TradingPostRewardChance QueryTradingPostRewardChance(DifficultyLevel level, int sectionID)
	{
		return m_tradingPostRewardChancesDB[level].Find(x => x.SectionID.Equals(sectionID));
	}
	
	public MapRegionData GetMapRegion(string id)
	{
		// Indexes directly, so an unknown region id throws. Callers use MapLocationExists-style
		// checks for the location index only.
		return m_mapRegionsDB[id];
	}

	public List<string> GetMapRegionIds()
	{
		List<string> ids = new List<string>();

		// Lists region ids in dictionary enumeration order.
		foreach(var i in m_mapRegionsDB.Values)
		{
			ids.Add(i.id);
		}
		
		return ids;
	}

	public bool MapLocationExists(string id)
	{
		return m_mapLocationsDB.ContainsKey(id);
	}
	
	public MapLocation GetMapLocation(string id)
	{
		return m_mapLocationsDB[id];
	}
	
	public int GetMapLocationCount()
	{
		// Returns MissionsGlobal.ComingSoonQuestLocationID rather than counting m_mapLocationsDB.
		return MissionsGlobal.ComingSoonQuestLocationID;
	}
	
	public MapLocation GetNextMapLocation(string id)
	{
		int temp;
		// Treats ids as consecutive integers: "12" looks up "13". A non-numeric id leaves temp at
		// 0, so "1" is checked. Returns null when the next id is not indexed.
		bool result = int.TryParse(id, out temp);
		if (MapLocationExists((temp+1).ToString()))
		{
			return GetMapLocation((temp+1).ToString());
		}
		return null;
	}

	public int GetSectionFromMapLocation(string id)
	{
		// Returns the first section whose inclusive [levelMin, levelMax] contains the numeric id,
		// or -1. A non-numeric id makes int.Parse throw.
		int idAsInt = int.Parse(id);
		for(int i=0; i<m_mapSectionsDB.Count; ++i)
		{
			if(idAsInt >= m_mapSectionsDB[i].levelMin && idAsInt <= m_mapSectionsDB[i].levelMax)
				return m_mapSectionsDB[i].SectionID;
		}
		return -1;
	}
	
	public bool IsMapSectionFirstNode(string MapLocationId)
	{
		int index;
		// True when some section starts exactly at this location id. A non-numeric id parses as 0,
		// so the result then depends on whether a section has levelMin 0.
		bool result = int.TryParse(MapLocationId, out index);
		
		MapSectionData mapsect = m_mapSectionsDB.Find(x => (index == x.levelMin));
		
		return !(mapsect == null);
	}

	public int ColosseumWavesCount { get{return m_waveData.Length;} }

	public ColosseumWaveData GetColosseumWaveData(int waveId)
	{
		// Wave ids are 1-based, so waveId 0 or above ColosseumWavesCount throws
		// IndexOutOfRangeException.
		return m_waveData[waveId-1];
	}

	public MapLocation GetPreviousMapLocation(string id)
	{
		int temp;
		// Mirror of GetNextMapLocation: "12" looks up "11", and a non-numeric id checks "-1".
		bool result = int.TryParse(id, out temp);
		if (MapLocationExists((temp-1).ToString()))
		{
			return GetMapLocation((temp-1).ToString());
		}
		return null;
	}
	
	public bool IsLastMapLocationBeforeNewRegion(MapLocation mapLocation)
	{
		//return true when next map location doesn't belong to the same as this one.
		MapLocation nextMapLocation = GetNextMapLocation(mapLocation.id);
		// False for the last location, whose next id does not exist, and when the next location is
		// in the same region.
		return (nextMapLocation != null && mapLocation.mapRegion != nextMapLocation.mapRegion);
	}
	
	public int GetNumQuestMissionsMapLocationToShow(MapLocation mapLocation)
	{
		// Only section-limit locations count. Anything else returns 0.
		if (!mapLocation.isSectionLimit)
		{
			return 0;
		}
		
		int numMissionsToShow = 0;	
		MapLocation tempMapLocation = mapLocation;//copy
		
		// Walks forward through consecutive ids until the next section limit and counts the
		// locations in between, then adds one for the current location. Example: current limit 10,
		// with 11 and 12 not limits and 13 a limit, gives 2 + 1 = 3. A later limit must exist,
		// since a null next location makes the loop throw.
		while (!(tempMapLocation = GetNextMapLocation(tempMapLocation.id)).isSectionLimit)
		{
			numMissionsToShow ++;
		}
		//don't forget the current missions location
		numMissionsToShow ++;
		
		return numMissionsToShow;
	}

	public ObjectiveRewardData QueryMainObjectiveReward(int id)
	{
		// Linear search by ObjectiveID. Returns null when there is none.
		ObjectiveRewardData objective = m_objectiveRewardDB.Find(x => x.ObjectiveID == id);
		return objective;
	}

	public int NumAcorns()
	{
		return m_traderAcorns.Length; // this might not be the full acorn amount as there could be more to affordable
	}

	public int TraderAcornPrice(int n)
	{
		// n is a 0-based index into the acorn price rows. Indexes past the end return -1; negative
		// indexes throw.
		if(n >= m_traderAcorns.Length)
			return -1; // should never happen if we have implemented trading post correctly
		// otherwise return custom modified price with an index as n
		return m_traderAcorns[n].price;
	}

	public List<IAPPackageData> GetAllIAPPackages()
	{
		return m_iapPackagesDB;
	}
	
	public IAPPackageData GetIAPackage(string packageID)
	{
		// Linear search by package id. Returns the first match or null.
		return m_iapPackagesDB.Find(  x => x.id == packageID );
	}

	public IAPSpecialPackageData GetSpecialOfferData(string packageID)
	{
		// Linear search over the raw special-offer array. Returns null when the id is absent.
		for(int i=0; i<m_specialOffers.Length; ++i)
		{
			if(m_specialOffers[i].id == packageID)
				return m_specialOffers[i];
		}

		return null;
	}

	public IAPSpecialPackageData[] GetSpecialOffers()
	{
		return m_specialOffers;
	}

	/// <summary>
	/// Same selection rule as the level-based customisation query: the row for this character with
	/// the highest validFromLevel not above level. Rows valid from 0 or below never win, and the
	/// first of equal levels stays.
	/// </summary>
	public TowerData QueryTowerDataForLevel(string charID, int level)
	{
		int highestLevel = 0;
		TowerData tempo = null;
		foreach (TowerData td in m_towerDataDB)
		{
			if (td.charId == charID && level >= td.validFromLevel && td.validFromLevel > highestLevel)
			{
				tempo = td;
				highestLevel = td.validFromLevel;
			}
		}
		return tempo;
	}

    public TradingPostCustomerData[] GetTradingPostCustomers()
    {
        return m_tradingPostClients;
    }

    public PowerDescription QueryPowerDescription(string powerName)
	{
		// Linear search. Returns the first power whose name matches, or null.
		foreach (var item in m_powerDataDB)
		{
			if (item.powerName == powerName)
			{
				return item;
			}
		}
		return null;
	}

	public CharacterData QueryHeroForSpecialPower(string powerName)
	{
		// Goes through every class enum value and resolves each class's hero via the App
		// singleton's GameDB, not via this instance. Returns the first hero whose SpecialPowers
		// contains the name. A heroName that resolves to no character makes the Contains call
		// throw.
		foreach(ECharacterClass cClass in Enum.GetValues(typeof(ECharacterClass)))
		{
			CharacterClassData ccd = MonoSingleton<App>.Instance.GameDB.QueryCharacterClass(cClass);
			if (ccd != null && ccd.heroName != string.Empty)
			{
				CharacterData hero = MonoSingleton<App>.Instance.GameDB.QueryCharacterData(ccd.heroName);
				if (hero.SpecialPowers.Contains(powerName))
					return hero;
			}
		}

		return null;
	}

	public List<string> QuerySpecialPowersForClass(ECharacterClass cClass)
	{
		// Returns the hero's live SpecialPowers list, or a new empty list when the class is
		// unknown or has no hero name.
		CharacterClassData ccd = QueryCharacterClass(cClass);
		if (ccd != null && ccd.heroName != string.Empty)
		{
			CharacterData hero = MonoSingleton<App>.Instance.GameDB.QueryCharacterData(ccd.heroName);
			return hero.SpecialPowers;
		}
		else
			return new List<string>();
	}

	public List<LoadingTipData> GetLoadingTips()
	{
		return m_loadingTipsDB;
	}

	public LoadingTipData GetLoadingTip(int tipID)
	{
		// Returns the first tip with this id, or null.
		return m_loadingTipsDB.Find(tip => tip.tipID == tipID);
	}

	public static bool IsConsumableReward(RewardType reward)
	{
		// Reward types listed here report true, and every other reward type reports false.
		switch (reward)
		{
		case RewardType.Blueprint:
		case RewardType.Weapon:
		case RewardType.Refugee:
		case RewardType.Acorn:
		case RewardType.SpecialPower:		
			return true;

		default:
			return false;
		}
	}

	public static List<T> EnumValues<T>()
	{
		List<T> list = new List<T>();
		
		// Lists the enum's values in the order Enum.GetValues returns them, which is sorted by
		// underlying value.
		foreach(T value in Enum.GetValues(typeof(T)))
		{
			list.Add(value);
		}
		
		return list;
	}
	
	public static void ParseEnum<T>(out List<T> parsed, string values)
	{
		parsed = new List<T>();
		
		// Maps each enum name to its value, then keeps the colon-separated names that match
		// exactly, case included. Unknown names are dropped and repeats are kept. Example: "A:X:A"
		// gives [A, A]. Enums where two names share a value still work, since each name is its own
		// key.
		Dictionary<string, T> allAsStringToType = new Dictionary<string, T>();
		foreach(T value in System.Enum.GetValues(typeof(T)))
			allAsStringToType.Add( System.Enum.GetName(typeof(T), value), value );
		
		string[] items = values.Split(':');
		foreach(string s in items)
		{
			if(allAsStringToType.ContainsKey(s))
				parsed.Add( allAsStringToType[s] );
		}
	}

	public Currencies.Type TraderFoodCurrency()
	{
		return m_prices.TraderFoodCurrency;
	}
	public Currencies.Type TraderWoodCurrency()
	{
		return m_prices.TraderWoodCurrency;
	}
	public Currencies.Type TraderStoneCurrency()
	{
		return m_prices.TraderStoneCurrency;
	}


	// ***** Currency conversion

	public int ConvertSilverToResource(int silver, Currencies.Type resource)
	{
		// A three-step chain, with rounding at each step: silver to amber along the log curve,
		// amber to minutes along the piecewise time curve, then minutes to resource at the hourly
		// rate.
		int amber = ConvertSilverToAmber(silver);
		float timeAsMins = ConvertAmberToMinutes(amber);
		int resourceAmount = ConvertTimeToResource(resource, timeAsMins);
		return resourceAmount;
	}
	
	//Time to amber conversion
	public int ConvertMinutesToAmber(float minutes)
	{
		// Amber is the lowest of four lines in minutes. With example prices M=1, H=10, D=50, W=200
		// at 30 minutes, the lines give 30, 1+29/59·9≈5.42, 10−30/1380·40≈9.13 and
		// 50−1410/8640·150≈25.5. The lowest, 5.42, rounds up to 6. TimeToAmber1stMin appears only
		// in the slope of the hour line, which equals 1 at one minute.
		float amberFromMinutes = Mathf.Min(
				minutes, // < 1 min = <1>
				Mathf.Min(
						1f + (minutes-1f)/59f * (m_prices.TimeToAmber1stHour - m_prices.TimeToAmber1stMin), // < 1 hour
						Mathf.Min(
							m_prices.TimeToAmber1stHour + (minutes-60f)/1380f * (m_prices.TimeToAmber1stDay - m_prices.TimeToAmber1stHour),
							m_prices.TimeToAmber1stDay + (minutes-1440f) /8640f * (m_prices.TimeToAmber1stWeek - m_prices.TimeToAmber1stDay)
							)
					) // hours = ex <60 mins> potentialy with skewed acceleration from the 1min 
						//	days = ex <the diff between the lowest possible price within the hours and the first day> + 
						// prior hour results and handles skew within the day chunk
						// so starting at 59 mins until the first day plus  prior period skew
						// values so as to get an arching effect where the amber cost tappers off at more minutes
				);

		// Rounds up and floors at 1, so any non-zero wait, and even zero or negative minutes,
		// costs at least one amber.
		return Mathf.Max(1, Mathf.CeilToInt(amberFromMinutes));
	}

	public int ConvertHealCharacterMinutesToAmber(Character c)
	{
		float maxRecoveryCost = c.CharacterData.LevelStatsData.reviveCost;
		float charRecoveryTimeRemaining = c.ComaRecoveryTime;
		float characterKOtime = c.CharacterData.LevelStatsData.knockedOutTime;
		// Charges the full revive cost scaled by the fraction of knockout time still remaining.
		// The result is truncated by the int cast, with a floor of 1. Example: cost 20, knockout
		// time 60, 15 remaining gives 20/60·15 = 5.
		return (int) Mathf.Max(1f,(maxRecoveryCost / characterKOtime) * charRecoveryTimeRemaining );

	}
	/// <summary>
	/// Converts AMBER to minutes. 
	/// </summary>
	/// <returns>Minutes</returns>
	/// <param name="amber">Amber.</param>
	public int ConvertAmberToMinutes(int amber)
	{
		float amberAsFloat = amber;
		// Roughly inverts ConvertMinutesToAmber by taking the highest of four lines and treating
		// the result as seconds. With M=1, H=10, D=50, W=200 and amber 5, the lines give 6,
		// 60+5/9·3540≈2026.7, −4680 and −65664. The highest, 2026.7, divided by 60 is ≈33.8, which
		// rounds up to 34 minutes.
		float minutes = Mathf.Max(
				(amberAsFloat + 1f), // < 1 min
				Mathf.Max(
						60f + (amberAsFloat + 1f - m_prices.TimeToAmber1stMin) / (m_prices.TimeToAmber1stHour - m_prices.TimeToAmber1stMin)*59f*60f, // < 1 hour
						Mathf.Max(
							3600f + (amberAsFloat + 1f - m_prices.TimeToAmber1stHour) / (m_prices.TimeToAmber1stDay - m_prices.TimeToAmber1stHour)*23f*3600f,
							86400f + (amberAsFloat + 1f - m_prices.TimeToAmber1stDay) / (m_prices.TimeToAmber1stWeek - m_prices.TimeToAmber1stDay)*6f*3600f*24f
							)
					) // hours in seconds = ex <60 mins seconds> potentialy with skewed acceleration from the 1min 
				//	days in seconds = ex <the diff between the lowest possible price within the hours and the first day> + 
				// prior hour results and handles skew within the day chunk
				// so starting at 59 mins until the first day plus  prior period skew
				// values so as to get an arching effect where the amber cost tappers off at more minutes
				);
	
		return Mathf.Max(1, Mathf.CeilToInt(minutes/60f));
	}

	//Time to Resource Conversions
	/// <summary>
	/// Resource to amber.
	/// </summary>
	/// <returns>Amber</returns>
	public int ConvertResourceToAmber(Currencies.Type resource, int amount)
	{
		switch(resource)
		{
		case Currencies.Type.Silver:
			// Silver uses the log curve, base^(log10(amount) − offset), rounded up. Example: base
			// 2, offset 1 and 1000 silver give 2^(3−1) = 4 amber. ConvertAmberToSilver maps 4 back
			// to 10^(log2 4 + 1) = 1000.
			return Mathf.CeilToInt( Mathf.Pow( m_prices.SilverToAmberLogBase, Mathf.Log10(amount) - m_prices.SilverToAmberLogOffset) );
		case Currencies.Type.Wood:
			// Wood, stone and food take the time-based amber cost, scale it by the substitution
			// multiplier, round down and floor at 1.
			return Mathf.Max(1,Mathf.FloorToInt( ConvertResourceToAmberBase(resource, amount) * m_prices.WoodPriceMultiplierSubstitution ));
		case Currencies.Type.Stone:
			return Mathf.Max(1,Mathf.FloorToInt(  ConvertResourceToAmberBase(resource, amount) * m_prices.StonePriceMultiplierSubstitution ));
		case Currencies.Type.Food:
			return Mathf.Max(1,Mathf.FloorToInt( ConvertResourceToAmberBase(resource, amount) * m_prices.FoodPriceMultiplierSubstitution ));
		}

		// Currencies not handled above fall through to Int32.MaxValue. InstantUpgradePrice adds
		// this into an int sum.
		return Int32.MaxValue;

	}

	/// <summary>
	/// Time to resource.
	/// </summary>
	/// <returns>resourceAmount</returns>
	public int ConvertTimeToResource(Currencies.Type resource, float minutes)
	{
		float resourceGeneration = 0f;
		switch(resource)
		{
		case Currencies.Type.Food:
			resourceGeneration = m_prices.FoodPerHour;
			break;
		case Currencies.Type.Stone:
			resourceGeneration = m_prices.StonePerHour;
			break;
		case Currencies.Type.Wood:
			resourceGeneration = m_prices.WoodPerHour;
			break;
		}
		// Converts the hourly rate to an amount for the given minutes, rounded up and never below
		// 0. Example: FoodPerHour 120 for 30 minutes gives 60. Currencies without a rate give 0.
		return Mathf.Max(0, Mathf.CeilToInt( resourceGeneration * minutes / 60.0f));
	}

	public int ConvertAmberToSilver(int amber)
	{
		// Widens to float and uses the float overload, which rounds down.
		return ConvertAmberToSilver((float)amber);
	}

	public int ConvertAmberToSilver(float amber)
	{
		// 10^(log_base(amber) + offset), rounded down. Example: base 2, offset 1 and 8 amber give
		// 10^(3+1) = 10000 silver.
		return Mathf.FloorToInt( Mathf.Pow(10f, Mathf.Log(amber, m_prices.SilverToAmberLogBase) + m_prices.SilverToAmberLogOffset) );
	}

	public int ConvertSilverToAmber(int silver)
	{
		// The same curve as silver in ConvertResourceToAmber, but rounded down, so the two can
		// differ by one amber for the same amount.
		return Mathf.FloorToInt(Mathf.Pow( m_prices.SilverToAmberLogBase, Mathf.Log10(silver) - m_prices.SilverToAmberLogOffset));
	}


	public int TraderPrice(Currencies.Type resource, int amount)
	{

		// Starts from the time-based amber cost of the resource. Silver and other currencies have
		// no hourly rate there, so they get the 1-amber floor and no trader multiplier below.
		float ambwrCst = ConvertResourceToAmberBase(resource, amount);

		switch(resource)
		{
		case Currencies.Type.Wood:
			ambwrCst = ambwrCst * m_prices.WoodPriceMultiplierTrader;
			break;
		case Currencies.Type.Food:
			ambwrCst = ambwrCst * m_prices.FoodPriceMultiplierTrader;
			break;
		case Currencies.Type.Stone:
			ambwrCst = ambwrCst * m_prices.StonePriceMultiplierTrader;
			break;
		}

		// The trader multiplier stays fractional through the float overload, and the silver result
		// is rounded down.
		return ConvertAmberToSilver(ambwrCst);


	}
	/// <summary>
	/// Instants the price based on missing resources.
	/// </summary>
	/// <returns>amber.</returns>
	public int InstantUpgradePrice(int silver,int wood, int stone, float minutes)
	{
		// Only positive silver, wood and stone amounts add cost, and a wait close to zero minutes
		// adds nothing. The sum is then scaled by InstantCostModifier, rounded down and floored at
		// 1. Example: components 4 + 3 + 2 + 6 = 15 with modifier 1.5 give 22.
		int amberPrice = 0;

		if(silver>0)
		{
			amberPrice += ConvertResourceToAmber(Currencies.Type.Silver, silver);
		}
		
		if( wood>0  )
		{
			amberPrice += ConvertResourceToAmber(Currencies.Type.Wood, wood);
		}
		
		if( stone>0 )
		{
			amberPrice += ConvertResourceToAmber(Currencies.Type.Stone, stone);
		}

		// add the cost for waiting
		if(!Mathf.Approximately(minutes, 0f))
		{
			amberPrice += ConvertMinutesToAmber(minutes);
		}

		return Mathf.Max( 1 , Mathf.FloorToInt( amberPrice * m_prices.InstantCostModifier ) );
	}

	// used to calculate the overall time it would take to replace resource with time.

	int ConvertResourceToAmberBase(Currencies.Type resource, int amount)
	{
		float hours = 0.0f;
		float amberDirectConv = 0.0f;


		switch(resource)
		{
		case Currencies.Type.Wood:
			// amount / PerHour gives hours; the call below multiplies by 60. A PerHour value of 0
			// divides to infinity.
			hours = (float)amount / m_prices.WoodPerHour;
			break;
		case Currencies.Type.Food:
			hours = (float)amount / m_prices.FoodPerHour;
			break;
		case Currencies.Type.Stone:
			hours = (float)amount/ m_prices.StonePerHour;
			break;
		}
		
		//1st convert time in minutes to amber
		amberDirectConv = ConvertMinutesToAmber(hours*60f);// from hours to minutes

		// ConvertMinutesToAmber already returns an int of at least 1, so the floor and max here do
		// not change the value.
		return Mathf.Max(1,Mathf.FloorToInt(amberDirectConv));
	}

	#region  wish well
	public int WishWithAmberCost()
	{
		// Depends on a wishing well row existing for Amber. A missing row makes
		// GetWishingWellDataForCurrency return null, and reading wishPrice on it throws.
		return GetWishingWellDataForCurrency(Currencies.Type.Amber).wishPrice;
	}
	
	public int WishWithTokensCost()
	{
		return GetWishingWellDataForCurrency(Currencies.Type.Tokens).wishPrice;
	}

	public WishingWellData GetWishingWellDataForCurrency(Currencies.Type currency)
	{
		// Linear search. Returns the first row for the currency, or null.
		for(int i=0; i<m_wishingWellDB.Count; ++i)
		{
			if(m_wishingWellDB[i].Currency == currency)
			{
				return m_wishingWellDB[i];
			}
		}

		return null;
	}

	#endregion

	public int DailyRewardTokens()
	{
		return m_prices.DailyRewardTokens;
	}

	public RateMeData QueryRateMeData(string swerveid)
	{
		// Linear search. Returns the first rate-me row whose id string matches, or null.
		foreach(RateMeData data in m_rateMeDataDB)
		{
			if(data.SwrveID == swerveid)
				return data;
		}
		return null;
	}

	public int InitialGold()
	{
		return m_resourceInitialValues.Gold;
	}
	public int InitialSilver()
	{
		return m_resourceInitialValues.Silver;
	}
	public int InitialWood()
	{
		return m_resourceInitialValues.Wood;
	}
	public int InitialTokens()
	{
		return m_resourceInitialValues.Tokens;
	}

	#region mission spec
	public MissionsSpec GetMissionSpecFor(MissionType type)
	{
		// Filters the serialized mission specs by type and returns the first match. With no match,
		// results[0] throws ArgumentOutOfRangeException.
		var results = missionSpecs.Where(x => x.missionType == type).ToList();
		return results[0];
	}
	
	#endregion
	public PricesPromo PromoPriceData	{		get { return m_pricesPromo;}	}


	public MissionData GetQuestMissionAtFameLevel(int fameLevel)
	{
		// Returns the first quest mission, in source order, whose minFameLevel equals the level
		// exactly, or null.
		for(int i=0; i<m_questMissionsDB.Count; ++i)
		{
			if(m_questMissionsDB[i].minFameLevel == fameLevel)
				return m_questMissionsDB[i];
		}
		return null;
	}

	public int FameRequiredPoints(int level)
	{
		// Levels above the table are clamped to the last row, and levels are 1-based. Example with
		// 20 rows: level 25 reads row 19. Level 0 or below indexes out of range.
		level = Mathf.Min(level, m_fameLevels.Length);
		return m_fameLevels[level-1].famePointsRequired;
	}

	public int FameLevelFromPoints(int points)
	{
		// Relies on rows ordered by ascending points. The first row needing more than the given
		// points gives the level before it. Example rows (1,0), (2,100), (3,250): 150 points stop
		// at row 3 and return 2, and 0 points stop at row 2 and return 1.
		foreach(FameLevel flvl in m_fameLevels)
		{
			if(flvl.famePointsRequired > points)
			{
				//handle initial points which are 0 and not -1
				return flvl.fameLevel-1;
			}
		}
		// Points at or above the last row's requirement return the top level.
		return m_fameLevels[m_fameLevels.Length-1].fameLevel; // greater than last one just return that fame level.
	}

	public string FameSwrveID(int level)
	{
		// 1-based index into the fame rows with no clamping, unlike FameRequiredPoints, so a level
		// outside 1..FameMaxLevel throws.
		return m_fameLevels[level-1].SwrveID;
	}

	public int FameMaxLevel
	{
		get
		{
			// The level of the last row, which is the highest level when the rows are in ascending
			// order.
			return m_fameLevels[m_fameLevels.Length-1].fameLevel;
		}
	}

	// ingame ad
	public bool ShoudDisplayAd(int currentQuest, int numMissionsFinishedSinceLastAdd)
	{
		// for the current quest, get the ad data
		EndMissionAdData adData = null;

		// Scans every row and keeps the last one whose MinQuest the current quest has reached.
		// With rows in ascending MinQuest, that is the highest threshold reached. Example:
		// MinQuest 1, 5 and 10 at quest 7 selects the row with 5.
		for(int i=0; i<m_endMissionsAdData.Length; ++i)
		{
			// // look for eligible ad_data. This includes eligibility on the general level (previous ad data is preceded)
			if(m_endMissionsAdData[i].MinQuest <= currentQuest)
			{
				adData = m_endMissionsAdData[i];
			}
		}

		// no ad data for given quest level?
		if(adData == null)
		{
			return false;
		}

		// enough quest finished since ?
		if(numMissionsFinishedSinceLastAdd < adData.MissionCount)
		{
			// An ad shows once at least MissionCount missions have finished since the last one.
			// With MissionCount 3, counts of 0 to 2 return false and 3 or more return true.
			return false;
		}
		
		// all good
		return true;
	}

	public SpendingTipsData GetSpendingTipsData(string key)
	{
		// Linear search over the raw array. Returns the first row with an exactly matching key, or
		// null.
		for(int i=0; i<m_spendingTipsData.Length; ++i)
		{
			if(m_spendingTipsData[i].Key == key)
				return m_spendingTipsData[i];
		}
		return null;
	}
	#endregion
#endregion
}
