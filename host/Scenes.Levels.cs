// The level-specific part of the combat scene's stand-in layout: the paths and trigger volumes that
// the mission scripts look up by name (QuestMission*, DynamicMission*, IntroMission, the colosseum and
// the mission templates), beyond the generic ones of Scenes.InGame.cs. Every page holds those that the
// started mission's scripts use (a few dozen: a path is a behaviour that every frame goes over, and a
// trigger volume is tested against every collider each frame; all of them on every page would make
// each frame many times slower).
// Each is laid out by what its name says, about a spot drawn from the name's hash inside the play
// area, so that distinct names stand apart and every build lays them out the same.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// Roads, entries, attackers, reinforcements and spawns: from above the play area down into it.
	static readonly string[] kLevelArrivals = {
		"_BogRoad", "_crankUser_entry1", "_crankUser_entry2", "_DarkKnightEntryNorth", "_DM_DeepBurn_Road1",
		"_DM_DeepBurn_Road2", "_DM_TreasureChest_Road1", "_DM_TreasureChest_Road2", "_DM_TreasureChest_Road3",
		"_DMCameraStart", "_DMChurchRescue_SoldierEnter", "_DMFreeTribe_dkEntery", "_MissionReinforce1", "_QBackup01",
		"_QBackup02", "_QCartStart", "_QEmiliaStart", "_QEscortStart1", "_QEscortStart2", "_QRebelStart",
		"_QSheriffSpawn0", "_QSheriffSpawn00", "_QSheriffSpawn01", "_QSheriffSpawn02", "_QSheriffSpawn03",
		"_QSheriffSpawn04", "_QSheriffSpawn05", "_QSheriffSpawn06", "_QSheriffSpawn07", "_QSheriffStart",
		"_QStartingEnemy01", "_QStartingEnemy02", "_QStartingEnemy03", "_QStartingEnemy04", "_quest_LionEntry",
		"_Quest_Road1", "_Quest_Road1v", "_Quest_Road2", "_questBurrowersSpawn01", "_questEnterySoldiers",
		"_questEnterySoldiers2", "_questEnteryWakaba", "_QuestGuardianSentery", "_questLuciusStart", "_QuestReinforcement",
		"_QuestRoad1", "_questRoad1", "_QuestRoad2", "_QuestRoadReverse01", "_QuestRoadRight01", "_QuestRoadRight02",
		"_QuestTentSpawner1", "_questTribeEnter1", "_questTribeEnter2", "_questTribeEnter3", "_questTribeEnter4",
		"_SentryRoad1", "_SentryRoad2", "_SentryRoad3", "_SentryRoadLookout", "_SoldierEntry01", "_SoldierEntry02",
		"_SoldierEntry03", "_TribeEntry01", "_TribeEntry02", "_TribeEntry03", "_TribeEntryTop01", "_TribeEntryTop02",
		"_TribeEntryTop03", "DM_BlockadeAttack_Entry1", "DM_BlockadeAttack_Entry2", "DM_TowerDefence_Entry1",
		"DM_TowerDefence_Entry2", "DM_TowerDefence_Entry3", "DM_TowerDefence_Entry4", "DMDestroyTowerRoad1",
		"DMDestroyTowerRoad2", "DMDestroyTowerRoad3", "DMEscortCartSpawn", "Intro0", "Intro1", "Intro13", "Intro14",
		"Intro21", "Intro22b", "Intro23", "Intro25", "Intro26", "Intro2a", "Intro2b", "Intro30", "Intro31", "Intro32a",
		"Intro32b", "Intro37", "Intro40", "Intro46", "Intro47a", "Intro53", "Intro54", "Intro55", "Intro56",
		"QuestAttacker1", "QuestAttacker2", "QuestAttacker3", "QuestAttackerStart1", "QuestAttackerStart2",
		"QuestCartAttackers1", "QuestGateAttacker1", "QuestGateAttackers1", "QuestGateAttackers2", "QuestReinforce1",
		"QuestReinforce2", "QuestReinforce3", "QuestReinforce4", "QuestReinforceAlly1", "QuestReinforceAlly2",
		"QuestReinforceAlly3", "QuestReinforceAlly4", "QuestReinforcements1", "QuestReinforcements2", "QuestSentryEntry1",
		"QuestSentryEntry2", "QuestSentryEntry3", "QuestTraderRunIn", "RoadQuest", "RoadQuest1", "RoadQuest2" };

	// Squad entries from above the play area, left, middle and right (a squad that comes down on
	// what it defends at the area's lower end).
	static readonly string[] kLevelTopEntries = { "PlayerEntry1Top", "PlayerEntry2Top", "PlayerEntry3Top" };

	// Patrols: walkers go round a loop about a point.
	static readonly string[] kLevelPatrols = {
		"_BridgePatrol", "_DM69_Patrol1", "_DM69_Patrol2", "_DM69_Patrol3", "_DM69_Patrol4", "_DM69_Patrol5",
		"_DM69_Patrol6", "_DM69_Patrol7", "_DM71_Patrol", "_DM85_Patrol1", "_DM85_Patrol2", "_DM85_Patrol3",
		"_DM85_Patrol4", "_DM85_Patrol5", "_DM85_Patrol6", "_DM87_Patrol1", "_DM_BigTent_Patrol1",
		"_DM_CartDefenceBridge_Patrol1", "_DM_DR_Patrol1", "_DM_Lockdown_Patrol5r", "_DM_Maze_Patrol1",
		"_DM_RebelHide_Patrol1", "_DM_RebelHide_Patrol2", "_DM_RebelHide_Patrol3", "_DM_RebelHide_RebelPatrol1",
		"_DM_RebelHide_RebelPatrol2", "_DM_RebelHide_RebelPatrol3", "_DMBurrowersAttackPatrol2", "_DMFreeTribe_Patrol1",
		"_DMFreeTribe_Patrol2", "_DMPatrol1", "_DMStealth_Patrol1", "_MissionPatrol1Short", "_QPatrol0", "_QPatrol1",
		"_QPatrol1_0", "_QPatrol1_1", "_QPatrol2", "_QPatrol2_0", "_QPatrol2_1", "_QPatrol3", "_QPatrol3_0", "_QPatrol3_1",
		"_Quest_Patrol1", "_Quest_Patrol2", "_Quest_Patrol2r", "_Quest_Patrol3", "_Quest_Patrol3r", "_Quest_Patrol4",
		"_Quest_Patrol5", "_QuestBogPatrol", "_questBurrowersPatrol", "_questBurrowersPatrol01", "_questBurrowersPatrol02",
		"_questBurrowersPatrol03", "_questBurrowersPatrol1", "_questBurrowersPatrol2", "_questPatrol", "_questPatrol01",
		"_questPatrol02", "_questPatrol03", "_questPatrol04", "_questPatrol05", "_questPatrol06", "_QuestPatrol1",
		"_questPatrol1", "_QuestPatrol2", "_questPatrol2", "_QuestPatrol3", "_questPatrol3", "_questPatrol4",
		"_questPatroll", "_QuestPlatformPatrol1", "_SoldierPatrol01", "_SoldierPatrol02", "_SoldierPatrol03",
		"_TribePatrol01", "_TribePatrol02", "_TribePatrol03", "DM_TowerDefence_Patrol1", "DMDestroyTowerPatrol1",
		"DMDestroyTowerPatrol2", "DMReachWaypointPatrol1", "PatrolQuest3", "QuestBurrowerPatrol1", "QuestBurrowerPatrol2",
		"QuestBurrowerPatrol3", "QuestPatrol1", "QuestPatrol1Left", "QuestPatrol1Right", "QuestPatrol2", "QuestPatrol2A",
		"QuestPatrol3", "QuestPatrol3A", "QuestPatrol4A", "QuestPatrol4B", "QuestPatrol5A", "QuestPatrol5B",
		"QuestTraderChase1", "QuestTraderChase2" };

	// Sentries, guards, lookouts, hostages and the people a script places: one-node points.
	static readonly string[] kLevelSentries = {
		"_DM69_Sentry1", "_DM69_Sentry2", "_DM69_Sentry3", "_DM71_Group1_Guard0", "_DM71_Group1_Guard1",
		"_DM71_Group1_Guard2", "_DM71_Group1_Guard3", "_DM71_Group1_Guard4", "_DM71_Group1_Hostage", "_DM71_Group2_Guard0",
		"_DM71_Group2_Guard1", "_DM71_Group2_Guard2", "_DM71_Group2_Guard3", "_DM71_Group2_Hostage", "_DM71_Group3_Guard0",
		"_DM71_Group3_Guard1", "_DM71_Group3_Guard2", "_DM71_Group3_Guard3", "_DM71_Group3_Guard4", "_DM71_Group3_Hostage",
		"_DM85_Sentry2", "_DM85_Sentry2B", "_DM85_Sentry3", "_DM87_Sentry10", "_DM87_Sentry11", "_DM87_Sentry12",
		"_DM87_Sentry7", "_DM87_Sentry9", "_DM_DR_Sentry1", "_DM_DR_Sentry3", "_DM_DR_Sentry4", "_DM_Group1_Guard01",
		"_DM_Group1_Guard02", "_DM_Group1_Guard03", "_DM_Group1_Hostage", "_DM_Group2_Guard01", "_DM_Group2_Guard02",
		"_DM_Group2_Guard03", "_DM_Group2_Hostage", "_DM_Group3_Guard01", "_DM_Group3_Guard02", "_DM_Group3_Guard03",
		"_DM_Group3_Hostage", "_DM_Group4_Guard01", "_DM_Group4_Guard02", "_DM_Group4_Guard03", "_DM_Group4_Hostage",
		"_DM_Group5_Guard01", "_DM_Group5_Guard02", "_DM_Group5_Hostage", "_DM_Lockdown_Sentry11", "_DM_Lockdown_Sentry12",
		"_DM_Lockdown_Sentry13", "_DM_Lockdown_Sentry21", "_DM_Lockdown_Sentry22", "_DM_Lockdown_Sentry23",
		"_DM_Lockdown_Sentry31", "_DM_Lockdown_Sentry32", "_DM_Lockdown_Sentry33", "_DM_Lockdown_Sentry41",
		"_DM_Lockdown_Sentry42", "_DM_Lockdown_Sentry43", "_DM_Maze_Sentry1", "_DM_Maze_Sentry2", "_DM_Maze_Sentry3",
		"_DM_Maze_Sentry4", "_DM_Maze_Sentry5", "_DM_Maze_Sentry6", "_DM_MudCage_Sentry3", "_DM_MudCage_Sentry4",
		"_DM_NoonGateShut_Sentry1", "_DM_NoonGateShut_Sentry2", "_DM_NoonGateShut_Sentry3", "_DM_NoonGateShut_Sentry4",
		"_DM_Sentry1", "_DM_Sentry2", "_DM_Sentry3", "_DM_Sentry4", "_DM_TreasureChest_Sentry1",
		"_DM_TreasureChest_Sentry3", "_DMChurchRescue_Sentry1", "_DMChurchRescue_Sentry10", "_DMChurchRescue_Sentry11",
		"_DMChurchRescue_Sentry12", "_DMChurchRescue_Sentry13", "_DMChurchRescue_Sentry14", "_DMChurchRescue_Sentry15",
		"_DMChurchRescue_Sentry16", "_DMChurchRescue_Sentry17", "_DMChurchRescue_Sentry18", "_DMChurchRescue_Sentry19",
		"_DMChurchRescue_Sentry2", "_DMChurchRescue_Sentry3", "_DMChurchRescue_Sentry4", "_DMChurchRescue_Sentry5",
		"_DMChurchRescue_Sentry6", "_DMChurchRescue_Sentry7", "_DMChurchRescue_Sentry8", "_DMChurchRescue_Sentry9",
		"_DMInfiltrate_Villager", "_DMSentry2", "_DMSentry3", "_DMSentry4", "_DMStealth_Lookout1", "_DMStealth_Sentry1",
		"_DMStealth_Sentry2", "_DMStealth_Sentry3", "_DMStealth_Warn", "_DMTribeHostages_Sentry1", "_MissionBoss",
		"_MissionSentry1", "_MissionSentry2", "_QChicken01", "_QEmelia", "_QEndRebels", "_QEndTribe", "_QEnemy01",
		"_QEnemy01_01", "_QEnemy01_02", "_QEnemy02", "_QEnemy02_01", "_QEnemy02_02", "_QEnemy03", "_QEnemy03_01",
		"_QEnemy03_02", "_QEnemy03_03", "_QEnemy1", "_QEnemy2", "_QEnemy3", "_QGateSentry1", "_QGateSentry2", "_QGuard01",
		"_QGuard02", "_QGuard03", "_QGuard04", "_QGuard05", "_QRebel", "_QRebel1", "_QRebel2", "_QRebel3", "_QRobin",
		"_QSara", "_QSentry01", "_QSentry02", "_QSentry03", "_QSentry04", "_QSentry1", "_QSentry2", "_QSentry3",
		"_QSentry4", "_QSentry5", "_QSentry6", "_QSentry7", "_QSentryCheck01", "_QSentryCheck04", "_QSentryCheck1_0",
		"_QSheriff01", "_QSheriff02", "_QSheriffGuard01", "_QSheriffGuard02", "_QSheriffGuard03", "_QSheriffGuard04",
		"_QStonemason", "_Quest_Sentry1", "_quest_Sentry1", "_Quest_Sentry10", "_Quest_Sentry11", "_Quest_Sentry12",
		"_Quest_Sentry13", "_Quest_Sentry14", "_Quest_Sentry2", "_quest_Sentry2", "_Quest_Sentry3", "_quest_Sentry3",
		"_quest_Sentry4", "_Quest_Sentry5", "_quest_Sentry5", "_Quest_Sentry6", "_quest_Sentry6", "_Quest_Sentry7",
		"_quest_Sentry7", "_Quest_Sentry8", "_Quest_Sentry9", "_quest_Soldier1", "_quest_Soldier2", "_quest_Soldier3",
		"_quest_Soldier4", "_quest_Soldier5", "_quest_Soldier6", "_quest_Soldier7", "_quest_Soldier8", "_quest_Tribe1",
		"_quest_Tribe2", "_quest_Tribe3", "_quest_Tribe4", "_quest_Tribe5", "_quest_Tribe6", "_quest_Tribe7",
		"_quest_Tribe_DefendSpot1", "_quest_Tribe_DefendSpot2", "_quest_Tribe_DefendSpot3", "_quest_Tribe_DefendSpot4",
		"_quest_Tribe_DefendSpot5", "_quest_Tribe_DefendSpot6", "_quest_Tribe_DefendSpot7", "_questBlackthorn01",
		"_questBlackthrone", "_questBlackthroneGuardMove10", "_questBlackthroneGuardMove8", "_QuestBonefang",
		"_QuestCapturedTribesman", "_questRebel1", "_questRebel2", "_questRebel3", "_questRebelRescue1",
		"_questRebelRescue2", "_questRebelRescue3", "_questRebelRescue4", "_questRebelRescue5", "_questRouge1",
		"_questRouge2", "_questRouge4", "_QuestSentry1", "_questSentry1", "_QuestSentry2", "_questSentry2",
		"_QuestSentry3", "_questSentry3", "_questSentry4", "_QuestSentryGateL", "_QuestSentryGateR", "_QuestSheriff",
		"_QuestSheriffGuard1", "_QuestSheriffGuard2", "_QuestSheriffGuard3", "_QuestSheriffGuard4", "_QuestShinkin",
		"_questSoldier1", "_questSoldier2", "_questSoldier3", "_QuestTribesmen01", "_QuestTribesmen02", "_QVillager01",
		"_QVillager01_01", "_QVillager01_03", "_QVillager01_04", "_QVillager02", "_QVillager02_01", "_QVillager02_02",
		"_QVillager02_03", "_QVillager03", "_QVillager03_01", "_QVillager03_02", "_QVillager03_04", "_QVillager04",
		"_QVillager05", "_QVillager06", "_QVillager07", "_QVillager08", "_QVillager3", "_QVillagerStalls01",
		"_QVillagerStalls02", "_QVillagerStalls03", "_SherifStand", "_SoldierStandB", "_SoldierStandBL", "_SoldierStandBR",
		"_SoldierStandL", "_SoldierStandML", "_SoldierStandMR", "_SoldierStandR", "DMDestroyCampBear",
		"DMDestroyCampSentry1", "DMDestroyCampSentry2", "DMDestroyCampSentry3", "DMDestroyCampSentry4",
		"DMEscortCartSentry1", "DMEscortCartSentry2", "DMEscortCartSentry3", "DMEscortCartSentry4",
		"DMReachWaypointSentry1", "DMReachWaypointSentry2", "DMReachWaypointSentry3", "Quest1", "QuestAlchemist1",
		"QuestAlchemist1Guard1", "QuestAlchemist1Guard2", "QuestAlchemist2", "QuestAlchemist2Guard",
		"QuestAlchemist2Spotter1", "QuestAlchemist2Spotter2", "QuestAlly1", "QuestAlly2", "QuestAlly3", "QuestAlly4",
		"QuestAlly5", "QuestAlly6", "QuestAlly7", "QuestBridgeGuard1", "QuestBridgeGuard2", "QuestBridgeGuards1",
		"QuestBridgeGuards2", "QuestBridgeSpotter1", "QuestBurrowerDeer1", "QuestBurrowerSentry1", "QuestBurrowerSentry2",
		"QuestBurrowerSentry3", "QuestBurrowerSentry4", "QuestChickenGuard1", "QuestChickenGuard2", "QuestChickens1",
		"QuestDefender1", "QuestDefender2", "QuestEnemy1", "QuestEnemy2", "QuestEnemy3", "QuestEnemy4", "QuestEnemy5",
		"QuestEnemy6", "QuestFight1Ally", "QuestFight1Enemy", "QuestFight2Ally", "QuestFight2Enemy", "QuestFight3Ally",
		"QuestFight3Enemy", "QuestFightAllyAlchemists", "QuestFightAllyArchers", "QuestRewardGuard1", "QuestSentry1",
		"QuestSentry2", "QuestSentry3", "QuestSentry4", "QuestSentry5", "QuestSentry6", "QuestSentry7", "QuestSentry8",
		"QuestVillagers1", "QuestVillagers2", "QuestVillagers3", "SentryQuest1", "SentryQuest2", "SentryQuest22",
		"SentryQuest3", "SentryQuest33", "SentryQuest4", "SentryQuest44", "SentryQuest5", "SentryQuest6", "SentryQuest7" };

	// Small objects and marks (chests, crates, barrels, fires, corpses, hiding spots, camera points,
	// targets, bomb points): one-node points.
	static readonly string[] kLevelSmallObjects = {
		"_BombFunghi01", "_BombFunghi02", "_BombFunghi03", "_BombFunghi04", "_BombFunghi05", "_BombFunghi06",
		"_CameraResetPoint", "_DBBombPoints1", "_DM69_ObjectSmall2", "_DM85_HidingSpot4", "_DM_DeepBurn_Fire1",
		"_DM_DeepBurn_Fire2", "_DM_DeepBurn_Fire3", "_DM_DeepBurn_Fire4", "_DM_DeepBurn_Fire5", "_DM_DeepBurn_Fire6",
		"_DM_DeepBurn_Fire7", "_DM_DeepBurn_Fire8", "_DM_DeepBurn_ObjectSmall1", "_DM_DeepBurn_ObjectSmall2",
		"_DM_DeepBurn_ObjectSmall3", "_DM_Lockdown_Campfire1", "_DM_Lockdown_Campfire2", "_DM_Lockdown_Campfire3",
		"_DM_Maze_Fire", "_DM_Maze_Objective", "_DM_MudCage_Campfire", "_DM_MudCage_ObjectSmall1",
		"_DM_MudCage_ObjectSmall2", "_DM_MudCage_ObjectSmall3", "_DM_MudCage_ObjectSmall4", "_DM_TheTrap_FirePoints2",
		"_DM_TheTrap_FirePoints3", "_DM_TreasureChest_Campfire", "_DM_TreasureChest_ObjectSmall1",
		"_DM_TreasureChest_ObjectSmall2", "_DM_TreasureChest_ObjectSmall3", "_DMBurrowersAttackFrog",
		"_DMBurrowersAttackFrog2", "_DMCampfire", "_DMStealth_BombBarrel01", "_DMStealth_BombBarrel02",
		"_DMStealth_BombBarrel03", "_DMStealth_BombBarrel04", "_MissionObjectSmall1", "_QBarrel00", "_QBarrel01",
		"_QBarrel02", "_QBarrel03", "_QBarrel04", "_QBarrel1", "_QBarrel2", "_QBarrel3", "_QBarrel4", "_QBarrel5",
		"_QBarrel6", "_QBombBarrel01", "_QBombBarrel02", "_QBombBarrel03", "_QBombBarrel1", "_QCage", "_QChickenCage",
		"_QCrank1", "_QCrank2", "_QExplosion01", "_QExplosion02", "_QExplosion03", "_QFirePoint1", "_QFirePoint2",
		"_QFirePoints", "_QObject1", "_quest_BombPoint", "_Quest_Campfire", "_quest_Crank1", "_quest_Crank2",
		"_quest_Fire1", "_quest_Fire2", "_Quest_HidingSpot2", "_Quest_HidingSpot3", "_Quest_HidingSpot3B",
		"_Quest_ObjectSmall1", "_Quest_ObjectSmall2", "_Quest_ObjectSmall3", "_Quest_ObjectSmall4", "_Quest_ObjectSmall5",
		"_Quest_ObjectSmall6", "_Quest_ObjectSmall7", "_Quest_ObjectSmall8", "_QuestBarrel1", "_QuestBarrel2",
		"_QuestBarrel3", "_QuestBombBarrel1", "_QuestBombBarrel10", "_QuestBombBarrel11", "_QuestBombBarrel12",
		"_QuestBombBarrel2", "_QuestBombBarrel3", "_QuestBombBarrel4", "_QuestBombBarrel5", "_QuestBombBarrel6",
		"_QuestBombBarrel7", "_QuestBombBarrel8", "_QuestBombBarrel9", "_QuestBombChickens1", "_QuestBombFrogCoup",
		"_questBombPoints", "_questCamera1", "_QuestCameraShinkin", "_questCampfire", "_QuestCampfire2",
		"_QuestCampfire2_D", "_QuestCampfire2_L", "_QuestCampfire2_R", "_QuestCampfire2_U", "_QuestCampfire3",
		"_QuestCampfire3_D", "_QuestCampfire3_L", "_QuestCampfire3_R", "_QuestCampfire3_U", "_questCamra",
		"_questCellCart", "_QuestChest", "_questChest01", "_questFamilyGrave", "_questFire1", "_questFire2", "_questFire3",
		"_questFire4", "_QuestFirePoints1", "_questGraveRobber1", "_questGraveRobber2", "_questGraveRobber3",
		"_QuestGrenadeTarget1", "_QuestGrenadeTarget2", "_questGrenadeTargets", "_questHidingSpot1", "_questHidingSpot2",
		"_QuestMeat", "_questObjectSmall1", "_QuestScreenBottom", "_QuestShinkinCage", "_QuestTibeMember",
		"_QuestTibeMember2", "_QuestVillagerTarget", "AmbientSound", "BombPath1", "Campfire", "CampfireQuest",
		"CampfireQuest1", "Corpse10", "Corpse11", "Corpse12", "Corpse13", "Corpse14", "Corpse17", "Corpse18", "Corpse26",
		"Corpse6", "Corpse7", "Corpse8", "Corpse9", "DMEscortCartObject1", "Ember1", "Ember3", "Ember4", "Ember5", "Fire0",
		"Fire11", "Fire13", "Fire14", "Fire15", "Fire17", "Fire18", "Fire19", "Fire2", "Fire22", "Fire23", "Fire3",
		"Fire31", "Fire45", "HidingSpot1", "HidingSpot2", "HidingSpot3", "HidingSpot4", "HidingSpot5", "HidingSpot6",
		"ObjectQuest2", "ObjectQuest3", "ObjectQuest4", "ObjectQuest5", "ObjectQuest6", "ObjectSmall7", "ObjectSmall8",
		"QuestBarrel1", "QuestBarrel10", "QuestBarrel11", "QuestBarrel12", "QuestBarrel13", "QuestBarrel14",
		"QuestBarrel15", "QuestBarrel2", "QuestBarrel3", "QuestBarrel4", "QuestBarrel5", "QuestBarrel6", "QuestBarrel7",
		"QuestBarrel8", "QuestBarrel9", "QuestBox1", "QuestBox2", "QuestBox3", "QuestCameraResetPoint",
		"QuestCameraScreenBottom", "QuestCameraScreenTop", "QuestCameraTopPoint", "QuestCell1", "QuestCrate1",
		"QuestCrate2", "QuestCrate3", "QuestEmbers1", "QuestEmbers2", "QuestEmbers3", "QuestFire1", "QuestFire2",
		"QuestFire3", "QuestFire4", "QuestFire5", "QuestFire6", "QuestFire7", "QuestGrenadeTarget1", "QuestGrenadeTarget2",
		"QuestHealthCrate1", "QuestHealthCrate2", "QuestLootCrate1", "QuestObjectSmall1", "QuestReward", "QuestReward1" };

	// Large objects (tents, towers, gates, barricades, walls, prisons): one-node points.
	static readonly string[] kLevelLargeObjects = {
		"_DM85_ObjectLarge1", "_DM85_ObjectLarge2", "_DM85_ObjectLarge3", "_DM87_ObjectLarge1", "_DM87_ObjectLarge10",
		"_DM87_ObjectLarge11", "_DM87_ObjectLarge12", "_DM87_ObjectLarge13", "_DM87_ObjectLarge14", "_DM87_ObjectLarge2",
		"_DM87_ObjectLarge3B", "_DM87_ObjectLarge4", "_DM87_ObjectLarge5", "_DM87_ObjectLarge6", "_DM87_ObjectLarge7",
		"_DM87_ObjectLarge8", "_DM87_ObjectLarge9", "_DM_CartDefenceBridge_ObjectLarge1",
		"_DM_CartDefenceBridge_ObjectLarge2", "_DM_DefendBanditCart_ObjectLarge1", "_DM_DR_Tower1", "_DM_DR_Tower2",
		"_DM_Lockdown_ObjectLarge2", "_DM_Lockdown_ObjectLarge2B", "_DM_Lockdown_ObjectLarge4",
		"_DM_Lockdown_ObjectLarge4B", "_DM_Lockdown_ObjectLarge5B", "_DM_Lockdown_ObjectLarge6", "_DM_Maze_ObjectLarge1",
		"_DM_Maze_ObjectLarge2", "_DM_Maze_ObjectLarge3", "_DM_MudCage_ObjectLarge2", "_DM_MudCage_ObjectLarge3",
		"_DM_MudCage_ObjectLarge4", "_DM_MudCage_ObjectLarge6", "_DM_NoonGateShut_Campfire", "_DM_TheTrap_ObjectLarge1",
		"_DM_TheTrap_ObjectLarge1B", "_DM_TheTrap_ObjectLarge1C", "_DM_TheTrap_ObjectLarge1D", "_DM_TheTrap_ObjectLarge1E",
		"_DM_TheTrap_ObjectLarge2", "_DM_TheTrap_ObjectLarge2B", "_DM_TheTrap_ObjectLarge3", "_DM_TheTrap_ObjectLarge3B",
		"_DM_TheTrap_ObjectLarge3C", "_DM_TheTrap_ObjectLarge3D", "_DM_TheTrap_ObjectLarge5", "_DM_TheTrap_ObjectLarge6",
		"_DM_TreasureChest_ObjectLarge1", "_DM_TreasureChest_ObjectLarge2", "_DM_TreasureChest_ObjectLarge3",
		"_DM_TreasureChest_ObjectLarge5", "_DM_TreasureChest_ObjectLarge7", "_DMBlockade", "_DMBurrowersAttackTower1",
		"_DMBurrowersAttackTower2", "_DMFreeTribe_Blockade1", "_DMFreeTribe_Blockade2", "_DMFreeTribe_Prison1",
		"_DMFreeTribe_Prison2", "_DMFreeTribe_Prison3", "_DMFreeTribe_Prison4", "_DMFreeTribe_Prison5",
		"_DMFreeTribe_Tower", "_DMInfiltrate_Gate", "_MissionTent", "_QBarricade1", "_QBarricade2", "_QCatapult", "_QDoor",
		"_QDrawBridge", "_QGate", "_QStocks", "_QTower1", "_QTower2", "_QTower3", "_quest_Gate", "_Quest_Gate1",
		"_quest_GateEnd", "_Quest_ObjectLarge1", "_Quest_ObjectLarge2", "_Quest_ObjectLarge3", "_Quest_ObjectLarge5",
		"_Quest_ObjectLarge6", "_QuestArcheryTower1", "_questBarricade", "_QuestBarricade01", "_questBlock01",
		"_questBlock02", "_questBlockade1", "_questBombTower", "_questBombTowerFire", "_questBombTowerFire1",
		"_questBombTowerFire2", "_questBombTowerFire3", "_QuestBridge1", "_QuestGate", "_questObjectLarge",
		"_QuestObjectLarge1", "_questObjectLarge1", "_questObjectLarge3", "_QuestTent1", "_QuestTent2", "_QuestTent3",
		"_QuestTower", "_QuestTower1", "_QuestTower2", "_QWall01", "_QWall02", "_SwordInTheStone", "Barricade", "BigTrunk",
		"DM_55_ObjectLarge1", "DM_55_ObjectLarge2", "DM_BlockadeAttack_Blackade02", "DM_Gate",
		"DM_HeavyDistraction_BigTent", "DM_HeavyDistraction_Tower1", "DM_HeavyDistraction_Tower2",
		"DM_HeavyDistraction_Tower3", "DM_TowerDefence_Tower1", "DMDestroyCampTent1", "DMDestroyCampTent2",
		"DMDestroyCampTent3", "DMDestroyCampTent4", "DMDestroyCampTower", "DMDestroyCampTower1", "DMDestroyCampTower2",
		"DMDestroyTower", "DMDestroyTowerTargets", "DMEscortCartBarricade", "DMReachWaypointBarricade1",
		"DMReachWaypointBarricade2", "DMReachWaypointTower", "ObjectBigQuest1", "QuestBarrier1", "QuestGate1",
		"QuestTower1", "QuestTower2" };

	// Flight, retreats, exits and escapes: down and out below the play area.
	static readonly string[] kLevelExits = {
		"_DMChurchRescue_Refuge", "_QPlayerRetreat01", "_QPlayerRetreat02", "_QPlayerRetreat03", "_QRebelFlee",
		"_QSaraRetreat", "_QSheriffExit", "_Quest_Bush2_Flee", "_Quest_Flee1", "_Quest_Flee2", "_Quest_Flee3",
		"_Quest_Flee4", "_Quest_Flee5", "_Quest_Flee6", "_Quest_Flee7", "_questFinish", "_QuestGuardianRetreat1",
		"_questLuciusEnd", "_questRougeExit", "_QuestSheriffRetreat", "_QuestShinkinEscape", "_QuestShinkinRetreat",
		"_QuestShinkinRetreat1", "_QuestShinkinRetreat2", "_QuestTribesmenRetreat01", "_QuestTribesmenRetreat02",
		"_QVillagerRetreat", "Intro10", "Intro11", "Intro12", "Intro19", "Intro20", "Intro24b", "Intro27", "Intro29",
		"Intro41a", "Intro41b", "Intro45", "Intro49", "Intro50", "Intro52", "Intro57", "Intro6", "Intro8", "Intro9",
		"QuestAlchemistRetreat1", "QuestAlchemistRetreat1A", "QuestAlchemistRetreat1B", "QuestAlchemistRetreat2",
		"QuestAlly1Retreat", "QuestAlly2Retreat" };

	// Bushes: across the page from one side to the other.
	static readonly string[] kLevelCrossings = {
		"_DM_DeepBurn_Bush1", "_DM_DeepBurn_Bush2", "_DM_TreasureChest_Bush1", "_DM_TreasureChest_Bush2",
		"_MissionArcherBush1", "_MissionArcherBush2", "_MissionBush1", "_MissionBush2", "_QBush1", "_QBush2", "_QBush3",
		"_Quest_Bush1", "_Quest_Bush1B", "_Quest_Bush2", "_Quest_Bush2B", "_Quest_Bush3", "_Quest_Bush4", "_Quest_Bush5",
		"_Quest_Bush6", "_Quest_Bush7", "_questBush01", "_questBush02", "_questBush03", "_questBush04", "_questBush05",
		"_QuestBush1", "_questBush1", "_questBush1Inverted", "_QuestBush2", "_QuestBush3", "_questBush3", "_QuestBush4",
		"BushQuest", "BushQuest1", "BushQuest2", "BushQuest3", "BushTribe1", "BushTribe2", "BushTribe5", "BushTribe6",
		"DMDestroyTowerBush1", "DMDestroyTowerBush2", "DMEscortCartBush1", "DMEscortCartBush2", "DMEscortCartBush3",
		"DMEscortCartBush4", "DMEscortCartBush5" };

	// Carts, escorts and moves: up the page.
	static readonly string[] kLevelClimbs = {
		"_ChickenPath", "_ChickenPath01", "_DM69_CartEscort", "_DM69_CartEscort2", "_DM69_CartMove", "_DM73_CartMove",
		"_DM_CartDefenceBridge_Cart1", "_DMInfiltrate_Cart", "_DMInfiltrate_Cart01", "_DMInfiltrate_Cart02", "_QCart",
		"_QCart0", "_QCart01", "_QCart1", "_QCart2", "_QCart3", "_QCart4", "_QEscort1", "_QEscort2", "_QRebelCart",
		"_questblackthornMove", "_questBlackthroneMove", "_questCartHorse", "_QuestSheriffGuardTarget",
		"_QuestSpecialMove", "_SherifMove", "_SoldierMoveB", "_SoldierMoveBL", "_SoldierMoveBR", "_SoldierMoveL",
		"_SoldierMoveML", "_SoldierMoveMR", "_SoldierMoveR", "Cart1", "Cart2", "DM_HeavyDistraction_Marching1",
		"DMEscortCart1", "DMStopCart1", "GoToSentry7", "Mission1", "Mission2", "QuestAlchemist1to2", "QuestAlchemist1to4",
		"QuestAlchemist2to1", "QuestAlchemist2to3", "QuestAlchemist3to2", "QuestAlchemist3to4", "QuestAlchemist4to1",
		"QuestAlchemist4to3", "QuestAlly1ExitTop", "QuestCart1", "QuestPath1", "QuestPath2" };

	// The trigger volumes the scripts look up or test by name, beside Top and Bottom.
	static readonly string[] kLevelVolumes = {
		"_DM_Lockdown_Upper", "_DM_Maze_trigger", "_DM_RebelHide_Search1", "_DM_RebelHide_Search2",
		"_DM_RebelHide_Search3", "_DM_SnowbourneGate_Trigger", "_DMInfiltrate_Trigger", "_DMShadowFieldReturn",
		"_DMStealth", "_QMiddle", "_QTrigger", "_QTrigger1", "_QTrigger2", "_QTriggerComplete", "_Quest", "_quest_1",
		"_quest_2", "_quest_3", "_quest_4", "_quest_5", "_Quest_Hay1", "_Quest_Hay2", "_Quest_Middle", "_quest_Target",
		"_Quest_Top", "_Quest_Upper", "_Quest_Upper2", "_questBackupTrigger", "_questBombTriggerF", "_questBombTriggerS",
		"_QuestBottom", "_questBottom", "_QuestDropMeat", "_questHideSpot", "_QuestMiddle", "_questMiddle",
		"_questMiddle2", "_QuestMissionTent", "_QuestRoadRight01", "_QuestSpawnBurrowers", "_questSpawnPatrol1",
		"_QuestStartGrenades1", "_QuestStartGrenades2", "_QuestStopGrenades1", "_QuestStopGrenades2", "_QuestTop",
		"_questTower1Activate", "_questTower1Passive", "_questTower2Passive", "_questTower3Activate",
		"_questTower3Passive", "_QuestTrigger", "_QuestTrigger1", "_QuestTriggerVolume1", "Bottom2", "DMEscortCart",
		"DMStopCart", "HigherUpper", "Lower", "Middle", "MiddleSwamp", "PromptObjective", "Quest1GoLeft", "Quest1GoRight",
		"Quest2RunAway", "QuestAlchemistAttack", "QuestAlchemistAttack1", "QuestAlchemistAttack2", "QuestAlchemistFlee",
		"QuestAlchemistRun1", "QuestAlchemistRun2", "QuestAlchemistRun3", "QuestBombTrigger1", "QuestBombTrigger2",
		"QuestEnemies", "QuestExit", "QuestMiddle", "QuestObj", "QuestPos1GoAC", "QuestPos1GoCW", "QuestPos2GoAC",
		"QuestPos2GoCW", "QuestPos3GoAC", "QuestPos3GoCW", "QuestPos4GoAC", "QuestPos4GoCW", "QuestReinforceTrigger",
		"QuestReinforceTrigger1", "QuestTimerTrigger", "QuestTop", "TopThin", "TriggerTop", "Upper" };

	// The level names each script (and each mission template) uses, by class: a mission's scene holds
	// those of its pages' scripts and of the classes they derive from.
	static readonly Dictionary<string, string[]> kLevelNamesByScript = new Dictionary<string, string[]>
	{
		{ "ColosseumTest", new[] { "ObjectSmall7", "ObjectSmall8" } },
		{ "DynamicMissionAgainstTheClock", new[] { "Campfire" } },
		{ "DynamicMissionBanditCartDefence", new[] { "_DM_DefendBanditCart_ObjectLarge1" } },
		{ "DynamicMissionBigTentAttack", new[] { "_DM_BigTent_Patrol1", "Campfire" } },
		{ "DynamicMissionBigTrunkReturn", new[] { "BigTrunk", "DM_BlockadeAttack_Blackade02", "DM_BlockadeAttack_Entry1",
			"DM_BlockadeAttack_Entry2" } },
		{ "DynamicMissionBreachTheCamp", new[] { "_DM87_ObjectLarge1", "_DM87_ObjectLarge10", "_DM87_ObjectLarge11",
			"_DM87_ObjectLarge12", "_DM87_ObjectLarge13", "_DM87_ObjectLarge14", "_DM87_ObjectLarge2", "_DM87_ObjectLarge3B",
			"_DM87_ObjectLarge4", "_DM87_ObjectLarge5", "_DM87_ObjectLarge6", "_DM87_ObjectLarge7", "_DM87_ObjectLarge8",
			"_DM87_ObjectLarge9", "_DM87_Patrol1", "_DM87_Sentry10", "_DM87_Sentry11", "_DM87_Sentry12", "_DM87_Sentry7",
			"_DM87_Sentry9" } },
		{ "DynamicMissionBurrowersAttack", new[] { "_DMBurrowersAttackFrog", "_DMBurrowersAttackFrog2",
			"_DMBurrowersAttackPatrol2", "_DMBurrowersAttackTower1", "_DMBurrowersAttackTower2" } },
		{ "DynamicMissionCallForHelp", new[] { "Campfire" } },
		{ "DynamicMissionCampAttack", new[] { "Campfire" } },
		{ "DynamicMissionCampDestory", new[] { "Campfire" } },
		{ "DynamicMissionCampDestoryHard", new[] { "Campfire" } },
		{ "DynamicMissionCampRaid", new[] { "Campfire" } },
		{ "DynamicMissionCampRaidHard", new[] { "Campfire" } },
		{ "DynamicMissionCampRescue", new[] { "Campfire" } },
		{ "DynamicMissionCaptureTower", new[] { "Campfire" } },
		{ "DynamicMissionChestAmbush", new[] { "Campfire" } },
		{ "DynamicMissionChurchRescue", new[] { "_DMChurchRescue_Refuge", "_DMChurchRescue_Sentry1",
			"_DMChurchRescue_Sentry10", "_DMChurchRescue_Sentry11", "_DMChurchRescue_Sentry12", "_DMChurchRescue_Sentry13",
			"_DMChurchRescue_Sentry14", "_DMChurchRescue_Sentry15", "_DMChurchRescue_Sentry16", "_DMChurchRescue_Sentry17",
			"_DMChurchRescue_Sentry18", "_DMChurchRescue_Sentry19", "_DMChurchRescue_Sentry2", "_DMChurchRescue_Sentry3",
			"_DMChurchRescue_Sentry4", "_DMChurchRescue_Sentry5", "_DMChurchRescue_Sentry6", "_DMChurchRescue_Sentry7",
			"_DMChurchRescue_Sentry8", "_DMChurchRescue_Sentry9", "_DMChurchRescue_SoldierEnter", "_Quest_Sentry2" } },
		{ "DynamicMissionCollectUnexpectedSurprise", new[] { "_DM69_CartEscort", "_DM69_CartEscort2", "_DM69_CartMove",
			"_DM69_Patrol1", "_DM69_Patrol2", "_DM69_Patrol3", "_DM69_Patrol4", "_DM69_Patrol5", "_DM69_Patrol6",
			"_DM69_Patrol7" } },
		{ "DynamicMissionCoward", new[] { "HidingSpot2", "HidingSpot3", "HidingSpot4" } },
		{ "DynamicMissionCowardTents", new[] { "HidingSpot2", "HidingSpot3", "HidingSpot4" } },
		{ "DynamicMissionDarkRitual", new[] { "_DM87_ObjectLarge6", "_DM_DR_Patrol1", "_DM_DR_Sentry1", "_DM_DR_Sentry3",
			"_DM_DR_Sentry4", "_DM_DR_Tower1", "_DM_DR_Tower2", "_SwordInTheStone" } },
		{ "DynamicMissionDeepBurn", new[] { "_DM_DeepBurn_Bush1", "_DM_DeepBurn_Bush2", "_DM_DeepBurn_Fire1",
			"_DM_DeepBurn_Fire2", "_DM_DeepBurn_Fire3", "_DM_DeepBurn_Fire4", "_DM_DeepBurn_Fire5", "_DM_DeepBurn_Fire6",
			"_DM_DeepBurn_Fire7", "_DM_DeepBurn_Fire8", "_DM_DeepBurn_ObjectSmall1", "_DM_DeepBurn_ObjectSmall2",
			"_DM_DeepBurn_ObjectSmall3", "_DM_DeepBurn_Road1", "_DM_DeepBurn_Road2", "Campfire" } },
		{ "DynamicMissionDefendCartBridge", new[] { "_DM_CartDefenceBridge_Cart1", "_DM_CartDefenceBridge_ObjectLarge1",
			"_DM_CartDefenceBridge_ObjectLarge2", "_DM_CartDefenceBridge_Patrol1" } },
		{ "DynamicMissionDefendGateSlough", new[] { "DM_Gate", "PlayerEntry1Top", "PlayerEntry2Top", "PlayerEntry3Top",
			"QuestSentry6", "QuestSentry7", "QuestSentry8" } },
		{ "DynamicMissionDestroy3Chest", new[] { "Campfire" } },
		{ "DynamicMissionDestroyCampSeekersRoad", new[] { "DMDestroyCampTower" } },
		{ "DynamicMissionDestroyCampShadowfield", new[] { "DMDestroyCampSentry1", "DMDestroyCampSentry2",
			"DMDestroyCampSentry3", "DMDestroyCampSentry4", "DMDestroyCampTower" } },
		{ "DynamicMissionDestroyCampStoneCircle", new[] { "DMDestroyCampBear", "DMDestroyCampSentry1",
			"DMDestroyCampTent1", "DMDestroyCampTent2", "DMDestroyCampTent3", "DMDestroyCampTent4", "DMDestroyCampTower1",
			"DMDestroyCampTower2" } },
		{ "DynamicMissionDestroyMovingCart", new[] { "_DM73_CartMove", "Campfire" } },
		{ "DynamicMissionDestroyTowerSnowbourneRoad", new[] { "DMDestroyTower", "DMDestroyTowerBush1",
			"DMDestroyTowerBush2", "DMDestroyTowerPatrol1", "DMDestroyTowerPatrol2", "DMDestroyTowerRoad1",
			"DMDestroyTowerRoad2", "DMDestroyTowerRoad3", "DMDestroyTowerTargets" } },
		{ "DynamicMissionEscortCartBigTrunk", new[] { "DMEscortCart1" } },
		{ "DynamicMissionEscortCartDarkwoodBridge", new[] { "DMEscortCart1" } },
		{ "DynamicMissionEscortCartFenBridge", new[] { "DMEscortCart1" } },
		{ "DynamicMissionEscortCartMorassGlen", new[] { "DMEscortCart1", "DMEscortCartBush1", "DMEscortCartBush2",
			"DMEscortCartBush3", "DMEscortCartBush4", "DMEscortCartBush5", "DMEscortCartObject1", "DMEscortCartSentry1",
			"DMEscortCartSentry2", "DMEscortCartSentry4" } },
		{ "DynamicMissionEscortCartNoonGate", new[] { "_QGate", "DMEscortCart1", "DMEscortCartSentry1",
			"DMEscortCartSentry3", "DMEscortCartSpawn" } },
		{ "DynamicMissionEscortCartTollBridge", new[] { "DMEscortCart1", "DMEscortCartBarricade", "DMEscortCartSentry1",
			"DMEscortCartSentry2", "DMEscortCartSentry3", "DMEscortCartSentry4", "DMEscortCartSpawn" } },
		{ "DynamicMissionFeedTheCrocs", new[] { "Campfire" } },
		{ "DynamicMissionFightingTheClock", new[] { "Campfire" } },
		{ "DynamicMissionFreeTribe", new[] { "_DMFreeTribe_Blockade1", "_DMFreeTribe_Blockade2", "_DMFreeTribe_dkEntery",
			"_DMFreeTribe_Patrol1", "_DMFreeTribe_Patrol2", "_DMFreeTribe_Prison1", "_DMFreeTribe_Prison2",
			"_DMFreeTribe_Prison3", "_DMFreeTribe_Prison4", "_DMFreeTribe_Prison5", "_DMFreeTribe_Tower", "Campfire" } },
		{ "DynamicMissionFungiDefeat", new[] { "Campfire" } },
		{ "DynamicMissionGetWood", new[] { "Campfire" } },
		{ "DynamicMissionGetWoodBandits", new[] { "Campfire" } },
		{ "DynamicMissionHeavyDistraction", new[] { "DM_HeavyDistraction_BigTent", "DM_HeavyDistraction_Marching1",
			"DM_HeavyDistraction_Tower1", "DM_HeavyDistraction_Tower2", "DM_HeavyDistraction_Tower3" } },
		{ "DynamicMissionHeavyHoldOut", new[] { "Campfire" } },
		{ "DynamicMissionInfiltrate", new[] { "_DMInfiltrate_Cart", "_DMInfiltrate_Cart01", "_DMInfiltrate_Cart02",
			"_DMInfiltrate_Gate", "_DMInfiltrate_Villager" } },
		{ "DynamicMissionInterruptMeeting", new[] { "_DMBlockade", "_DMCampfire", "_DMPatrol1", "_DMSentry2", "_DMSentry3",
			"_DMSentry4" } },
		{ "DynamicMissionKillBanditChief", new[] { "HidingSpot1" } },
		{ "DynamicMissionKillCartRescue", new[] { "Campfire", "Cart1", "Cart2" } },
		{ "DynamicMissionKillEnemiesTheRaid", new[] { "Campfire" } },
		{ "DynamicMissionKillEnemyLeaders", new[] { "Campfire" } },
		{ "DynamicMissionKillSwordmanTrainer", new[] { "Campfire" } },
		{ "DynamicMissionLockdown", new[] { "_DM_Lockdown_Campfire1", "_DM_Lockdown_Campfire2", "_DM_Lockdown_Campfire3",
			"_DM_Lockdown_ObjectLarge2", "_DM_Lockdown_ObjectLarge2B", "_DM_Lockdown_ObjectLarge4",
			"_DM_Lockdown_ObjectLarge4B", "_DM_Lockdown_ObjectLarge5B", "_DM_Lockdown_ObjectLarge6", "_DM_Lockdown_Patrol5r",
			"_DM_Lockdown_Sentry11", "_DM_Lockdown_Sentry12", "_DM_Lockdown_Sentry13", "_DM_Lockdown_Sentry21",
			"_DM_Lockdown_Sentry22", "_DM_Lockdown_Sentry23", "_DM_Lockdown_Sentry31", "_DM_Lockdown_Sentry32",
			"_DM_Lockdown_Sentry33", "_DM_Lockdown_Sentry41", "_DM_Lockdown_Sentry42", "_DM_Lockdown_Sentry43", "Campfire" } },
		{ "DynamicMissionLostForestTowers", new[] { "_DBBombPoints1", "Campfire" } },
		{ "DynamicMissionMaze", new[] { "_DM_Maze_Fire", "_DM_Maze_Objective", "_DM_Maze_ObjectLarge1",
			"_DM_Maze_ObjectLarge2", "_DM_Maze_ObjectLarge3", "_DM_Maze_Patrol1", "_DM_Maze_Sentry1", "_DM_Maze_Sentry2",
			"_DM_Maze_Sentry3", "_DM_Maze_Sentry4", "_DM_Maze_Sentry5", "_DM_Maze_Sentry6" } },
		{ "DynamicMissionMudCage", new[] { "_DM_MudCage_Campfire", "_DM_MudCage_ObjectLarge2", "_DM_MudCage_ObjectLarge3",
			"_DM_MudCage_ObjectLarge4", "_DM_MudCage_ObjectLarge6", "_DM_MudCage_ObjectSmall1", "_DM_MudCage_ObjectSmall2",
			"_DM_MudCage_ObjectSmall3", "_DM_MudCage_ObjectSmall4", "_DM_MudCage_Sentry3", "_DM_MudCage_Sentry4" } },
		{ "DynamicMissionReachWaypointMorassGlen", new[] { "DMReachWaypointBarricade1", "DMReachWaypointBarricade2",
			"DMReachWaypointPatrol1", "DMReachWaypointSentry1", "DMReachWaypointSentry2", "DMReachWaypointSentry3",
			"DMReachWaypointTower" } },
		{ "DynamicMissionRebelHide", new[] { "_DM_RebelHide_Patrol1", "_DM_RebelHide_Patrol2", "_DM_RebelHide_Patrol3",
			"_DM_RebelHide_RebelPatrol1", "_DM_RebelHide_RebelPatrol2", "_DM_RebelHide_RebelPatrol3", "HidingSpot2",
			"HidingSpot3", "HidingSpot4" } },
		{ "DynamicMissionReclaimingTax", new[] { "Campfire" } },
		{ "DynamicMissionReleaseTheHostages", new[] { "_DM_Group1_Guard01", "_DM_Group1_Guard02", "_DM_Group1_Guard03",
			"_DM_Group1_Hostage", "_DM_Group2_Guard01", "_DM_Group2_Guard02", "_DM_Group2_Guard03", "_DM_Group2_Hostage",
			"_DM_Group3_Guard01", "_DM_Group3_Guard02", "_DM_Group3_Guard03", "_DM_Group3_Hostage", "_DM_Group4_Guard01",
			"_DM_Group4_Guard02", "_DM_Group4_Guard03", "_DM_Group4_Hostage", "_DM_Group5_Guard01", "_DM_Group5_Guard02",
			"_DM_Group5_Hostage" } },
		{ "DynamicMissionRescueCityPrisonner", new[] { "_DM85_HidingSpot4", "_DM85_ObjectLarge1", "_DM85_ObjectLarge2",
			"_DM85_ObjectLarge3", "_DM85_Patrol1", "_DM85_Patrol2", "_DM85_Patrol3", "_DM85_Patrol4", "_DM85_Patrol5",
			"_DM85_Patrol6", "_DM85_Sentry2", "_DM85_Sentry2B", "_DM85_Sentry3", "Campfire", "HidingSpot5" } },
		{ "DynamicMissionRescueHostages", new[] { "_DM71_Group1_Guard0", "_DM71_Group1_Guard1", "_DM71_Group1_Guard2",
			"_DM71_Group1_Guard3", "_DM71_Group1_Guard4", "_DM71_Group1_Hostage", "_DM71_Group2_Guard0",
			"_DM71_Group2_Guard1", "_DM71_Group2_Guard2", "_DM71_Group2_Guard3", "_DM71_Group2_Hostage",
			"_DM71_Group3_Guard0", "_DM71_Group3_Guard1", "_DM71_Group3_Guard2", "_DM71_Group3_Guard3", "_DM71_Group3_Guard4",
			"_DM71_Group3_Hostage", "_DM71_Patrol" } },
		{ "DynamicMissionReturnToNoonGate", new[] { "_DM_NoonGateShut_Campfire", "_DM_NoonGateShut_Sentry1",
			"_DM_NoonGateShut_Sentry2", "_DM_NoonGateShut_Sentry3", "_DM_NoonGateShut_Sentry4", "_QGate" } },
		{ "DynamicMissionSeekersRoadStealth", new[] { "_DM69_ObjectSmall2", "_DM69_Patrol1", "_DM69_Patrol2",
			"_DM69_Sentry1", "_DM69_Sentry2", "_DM69_Sentry3" } },
		{ "DynamicMissionShadowFieldReturn", new[] { "_DM_Sentry1", "_DM_Sentry2", "_DM_Sentry3", "_DM_Sentry4",
			"_questFamilyGrave" } },
		{ "DynamicMissionSnowbourneGate", new[] { "_QuestGate", "_QuestScreenBottom", "Campfire" } },
		{ "DynamicMissionStealth", new[] { "_DMStealth_BombBarrel01", "_DMStealth_BombBarrel02", "_DMStealth_BombBarrel03",
			"_DMStealth_BombBarrel04", "_DMStealth_Lookout1", "_DMStealth_Patrol1", "_DMStealth_Sentry1",
			"_DMStealth_Sentry2", "_DMStealth_Sentry3", "_DMStealth_Warn" } },
		{ "DynamicMissionStolenSilver", new[] { "Campfire" } },
		{ "DynamicMissionStopCartBushRoad", new[] { "_QuestBarrel1", "_QuestBarrel2", "_QuestBarrel3", "Campfire",
			"DMStopCart1" } },
		{ "DynamicMissionTheTrap", new[] { "_DM_TheTrap_FirePoints2", "_DM_TheTrap_FirePoints3",
			"_DM_TheTrap_ObjectLarge1", "_DM_TheTrap_ObjectLarge1B", "_DM_TheTrap_ObjectLarge1C", "_DM_TheTrap_ObjectLarge1D",
			"_DM_TheTrap_ObjectLarge1E", "_DM_TheTrap_ObjectLarge2", "_DM_TheTrap_ObjectLarge2B", "_DM_TheTrap_ObjectLarge3",
			"_DM_TheTrap_ObjectLarge3B", "_DM_TheTrap_ObjectLarge3C", "_DM_TheTrap_ObjectLarge3D", "_DM_TheTrap_ObjectLarge5",
			"_DM_TheTrap_ObjectLarge6" } },
		{ "DynamicMissionTowerAttack", new[] { "Campfire" } },
		{ "DynamicMissionTowerDefence", new[] { "DM_TowerDefence_Entry1", "DM_TowerDefence_Entry2",
			"DM_TowerDefence_Entry3", "DM_TowerDefence_Entry4", "DM_TowerDefence_Patrol1", "DM_TowerDefence_Tower1" } },
		{ "DynamicMissionTreasureChest", new[] { "_DM_TreasureChest_Bush1", "_DM_TreasureChest_Bush2",
			"_DM_TreasureChest_Campfire", "_DM_TreasureChest_ObjectLarge1", "_DM_TreasureChest_ObjectLarge2",
			"_DM_TreasureChest_ObjectLarge3", "_DM_TreasureChest_ObjectLarge5", "_DM_TreasureChest_ObjectLarge7",
			"_DM_TreasureChest_ObjectSmall1", "_DM_TreasureChest_ObjectSmall2", "_DM_TreasureChest_ObjectSmall3",
			"_DM_TreasureChest_Road1", "_DM_TreasureChest_Road2", "_DM_TreasureChest_Road3", "_DM_TreasureChest_Sentry1",
			"_DM_TreasureChest_Sentry3", "Campfire" } },
		{ "DynamicMissionTribeAttack", new[] { "Campfire" } },
		{ "DynamicMissionTribeHostages", new[] { "_DMTribeHostages_Sentry1", "_SentryRoad1", "_SentryRoad2",
			"_SentryRoad3", "DM_55_ObjectLarge2", "HidingSpot1" } },
		{ "DynamicMissionTribeTownBreakIn", new[] { "Campfire", "DM_Gate" } },
		{ "DynamicMissionTribeTownGate", new[] { "_DMCameraStart", "Campfire", "QuestGate1" } },
		{ "DynamicMissionTwoTowers", new[] { "DM_55_ObjectLarge1", "DM_55_ObjectLarge2" } },
		{ "DynamicMissionWolfBox", new[] { "Campfire" } },
		{ "DynamicMissionWolfBoxBandits", new[] { "Campfire" } },
		{ "IntroMission", new[] { "Barricade", "Corpse10", "Corpse11", "Corpse12", "Corpse13", "Corpse14", "Corpse17",
			"Corpse18", "Corpse26", "Corpse6", "Corpse7", "Corpse8", "Corpse9", "Ember1", "Ember3", "Ember4", "Ember5",
			"Fire0", "Fire11", "Fire13", "Fire14", "Fire15", "Fire17", "Fire18", "Fire19", "Fire2", "Fire22", "Fire23",
			"Fire3", "Fire31", "Fire45", "Intro0", "Intro1", "Intro10", "Intro11", "Intro12", "Intro13", "Intro14", "Intro19",
			"Intro20", "Intro21", "Intro22b", "Intro23", "Intro24b", "Intro25", "Intro26", "Intro27", "Intro29", "Intro2a",
			"Intro2b", "Intro30", "Intro31", "Intro32a", "Intro32b", "Intro37", "Intro40", "Intro41a", "Intro41b", "Intro45",
			"Intro46", "Intro47a", "Intro49", "Intro50", "Intro52", "Intro53", "Intro54", "Intro55", "Intro56", "Intro57",
			"Intro6", "Intro8", "Intro9" } },
		{ "IntroMissionBase", new[] { "AmbientSound" } },
		{ "MissionTemplateDestroyCart", new[] { "Cart1" } },
		{ "QuestMissionAroundTheRock01", new[] { "Campfire", "QuestPath1", "QuestPath2" } },
		{ "QuestMissionBakersAlley01", new[] { "_questBombPoints", "_questSentry1", "Campfire" } },
		{ "QuestMissionBakersAlley02", new[] { "_questObjectLarge1", "_questObjectLarge3", "_questPatrol1",
			"_questPatrol2", "Campfire" } },
		{ "QuestMissionBakersAlley03", new[] { "_questCampfire", "_questFinish", "_questHidingSpot1", "_questHidingSpot2",
			"_questPatrol1", "_questPatrol2", "_questPatrol3", "_questSentry1", "_questSentry2", "_questSentry3",
			"_questSentry4", "Campfire", "HidingSpot2" } },
		{ "QuestMissionBakersAlley04", new[] { "_questBush1", "_questObjectSmall1" } },
		{ "QuestMissionBigTrunk01", new[] { "BigTrunk" } },
		{ "QuestMissionBigTrunk02", new[] { "Campfire" } },
		{ "QuestMissionBrightstoneCastle01", new[] { "_QBombBarrel1", "_QGate", "_QPatrol0", "_QPatrol1", "_QSentry1",
			"_QSentry2", "Campfire" } },
		{ "QuestMissionBrightstoneCastle02", new[] { "_QPatrol1", "_QPatrol2", "_QSentry1", "_QSentry2", "_QSentry3",
			"_QSentry4", "_QSentry5", "HidingSpot1", "HidingSpot2" } },
		{ "QuestMissionBrightstoneCastle03", new[] { "_QBarricade1", "_QBarricade2", "_QFirePoint1", "_QFirePoint2",
			"_QSentry1", "_QSentry2", "_QSentry3", "_QSentry4", "_QTower1", "_QTower2", "_QTower3" } },
		{ "QuestMissionBrightstoneCastle04", new[] { "_QCart", "_QCartStart", "_QDoor", "_QEmelia", "_QEndRebels",
			"_QEndTribe", "_QEscort1", "_QEscort2", "_QEscortStart1", "_QEscortStart2", "_QRebelCart", "_QRebelFlee",
			"_QRebelStart", "_QRobin", "_QSara" } },
		{ "QuestMissionBrightstoneCastle05", new[] { "_QSentry1", "_QSentry2", "_QSentry3", "_QSheriffSpawn0",
			"_QSheriffSpawn00", "_QSheriffSpawn01", "_QSheriffSpawn02", "_QSheriffSpawn03", "_QSheriffSpawn04",
			"_QSheriffSpawn05", "_QSheriffSpawn06", "_QSheriffSpawn07" } },
		{ "QuestMissionBushRoad01", new[] { "_QuestRoad1", "_QuestSentry1", "_QuestSentry2", "_QuestSentry3" } },
		{ "QuestMissionBushRoad02", new[] { "_QuestObjectLarge1", "_QuestPatrol1", "_QuestPatrol2", "_QuestSentry1",
			"_QuestSentry2", "Campfire" } },
		{ "QuestMissionBushRoad03", new[] { "_QuestBarrel1", "_QuestBarrel2", "_QuestBarrel3", "_QuestSentry1",
			"_QuestSentry2", "_QuestTower1", "Campfire" } },
		{ "QuestMissionCastleChampionsPass01", new[] { "_QEmiliaStart", "_QSheriffExit", "_QSheriffStart",
			"_quest_LionEntry" } },
		{ "QuestMissionCastleChampionsPass02", new[] { "_quest_Gate", "_quest_GateEnd", "_quest_Sentry1", "_quest_Sentry2",
			"_quest_Sentry3", "_quest_Sentry4", "_quest_Sentry5", "_quest_Sentry6", "_quest_Sentry7", "_questPatrol1",
			"_questPatrol2", "_questPatrol3", "_questPatrol4" } },
		{ "QuestMissionCastleChampionsPass03", new[] { "_crankUser_entry1", "_crankUser_entry2", "_quest_BombPoint",
			"_quest_Crank1", "_quest_Crank2", "_quest_Fire1", "_quest_Fire2", "_quest_Gate", "_quest_GateEnd",
			"_quest_Soldier1", "_quest_Soldier2", "_quest_Soldier3", "_quest_Soldier4", "_quest_Soldier5", "_quest_Soldier6",
			"_quest_Soldier7", "_quest_Soldier8", "_quest_Tribe1", "_quest_Tribe2", "_quest_Tribe3", "_quest_Tribe4",
			"_quest_Tribe5", "_quest_Tribe6", "_quest_Tribe7", "_quest_Tribe_DefendSpot1", "_quest_Tribe_DefendSpot2",
			"_quest_Tribe_DefendSpot3", "_quest_Tribe_DefendSpot4", "_quest_Tribe_DefendSpot5", "_quest_Tribe_DefendSpot6",
			"_quest_Tribe_DefendSpot7" } },
		{ "QuestMissionCinderHavenChurch01", new[] { "_Quest_Bush1", "_Quest_Bush2", "_Quest_Bush3", "_Quest_Bush4",
			"_Quest_Bush5", "_Quest_Bush7", "_Quest_Flee2", "_Quest_Flee3", "_Quest_Flee4", "_Quest_Flee5", "_Quest_Sentry9" } },
		{ "QuestMissionCinderHavenChurch02", new[] { "_Quest_Gate1", "_Quest_ObjectSmall1", "_Quest_Road1" } },
		{ "QuestMissionCinderHavenChurch03", new[] { "_Quest_Gate1", "_Quest_HidingSpot2", "_Quest_HidingSpot3",
			"_Quest_ObjectSmall1", "_Quest_ObjectSmall2", "_Quest_ObjectSmall3", "_Quest_ObjectSmall4", "_Quest_ObjectSmall5",
			"_Quest_ObjectSmall6", "_Quest_Patrol4", "_Quest_Patrol5", "_Quest_Road1", "_Quest_Road2", "_Quest_Sentry1",
			"_Quest_Sentry13", "_Quest_Sentry2", "HidingSpot1", "HidingSpot2" } },
		{ "QuestMissionCinderHavenChurch04", new[] { "_Quest_Bush1", "_Quest_Bush2", "_Quest_Bush3", "_Quest_Bush4",
			"_Quest_Bush5", "_Quest_Bush6", "_Quest_Bush7", "_Quest_Campfire", "_Quest_Flee3", "_Quest_Flee4", "_Quest_Flee5",
			"_Quest_Flee6", "_Quest_Flee7", "_Quest_Gate1", "_Quest_ObjectLarge5", "_Quest_ObjectLarge6",
			"_Quest_ObjectSmall3", "_Quest_ObjectSmall4", "_Quest_ObjectSmall5", "_Quest_ObjectSmall6", "_Quest_ObjectSmall7",
			"_Quest_ObjectSmall8", "_Quest_Sentry1", "_Quest_Sentry12", "_Quest_Sentry14", "HidingSpot6" } },
		{ "QuestMissionCinderHavenChurch05", new[] { "_Quest_Bush1", "_Quest_Bush1B", "_Quest_Bush2", "_Quest_Bush2_Flee",
			"_Quest_Bush2B", "_Quest_Bush3", "_Quest_Bush4", "_Quest_Bush5", "_Quest_Flee1", "_Quest_Flee2", "_Quest_Flee3",
			"_Quest_ObjectSmall4", "_Quest_Sentry1", "_Quest_Sentry10", "_Quest_Sentry2", "_Quest_Sentry3", "_Quest_Sentry7",
			"_Quest_Sentry8" } },
		{ "QuestMissionDarkwoodBridge01", new[] { "Campfire", "QuestAlchemist1", "QuestAlchemistRetreat1", "QuestBarrel1",
			"QuestBarrel10", "QuestBarrel11", "QuestBarrel12", "QuestBarrel13", "QuestBarrel14", "QuestBarrel15",
			"QuestBarrel2", "QuestBarrel3", "QuestBarrel4", "QuestBarrel5", "QuestBarrel6", "QuestBarrel7", "QuestBarrel8",
			"QuestBarrel9", "QuestCrate1", "QuestCrate2", "QuestGrenadeTarget1", "QuestReinforcements1" } },
		{ "QuestMissionDarkwoodBridge02", new[] { "QuestAlchemistRetreat1", "QuestBarrel1", "QuestBarrel10",
			"QuestBarrel11", "QuestBarrel12", "QuestBarrel13", "QuestBarrel14", "QuestBarrel15", "QuestBarrel2",
			"QuestBarrel3", "QuestBarrel4", "QuestBarrel5", "QuestBarrel6", "QuestBarrel7", "QuestBarrel8", "QuestBarrel9",
			"QuestCrate1", "QuestCrate2", "QuestCrate3", "QuestPatrol1", "QuestPatrol2A", "QuestPatrol3A", "QuestPatrol4A",
			"QuestPatrol4B", "QuestPatrol5A", "QuestPatrol5B", "QuestSentry1", "QuestSentry2", "QuestSentry3" } },
		{ "QuestMissionDarkwoodBridge03", new[] { "Campfire", "QuestBarrel1", "QuestBarrel10", "QuestBarrel11",
			"QuestBarrel12", "QuestBarrel13", "QuestBarrel14", "QuestBarrel15", "QuestBarrel2", "QuestBarrel3",
			"QuestBarrel4", "QuestBarrel5", "QuestBarrel6", "QuestBarrel7", "QuestBarrel8", "QuestBarrel9", "QuestCrate1",
			"QuestReward1", "QuestSentry1", "QuestTower1", "QuestTower2" } },
		{ "QuestMissionDawnGate01", new[] { "_QuestShinkinCage", "_QuestShinkinEscape", "Campfire" } },
		{ "QuestMissionDawnGate02", new[] { "_QuestBarricade01", "_QuestBombFrogCoup", "_QuestShinkinEscape", "Campfire" } },
		{ "QuestMissionDawnGate03", new[] { "_QuestGate", "_QuestShinkin", "_QuestShinkinRetreat1",
			"_QuestShinkinRetreat2" } },
		{ "QuestMissionDawnGate04", new[] { "_QuestVillagerTarget" } },
		{ "QuestMissionDawnGate05", new[] { "_QuestCameraShinkin", "_QuestSheriff", "_QuestSheriffGuard1",
			"_QuestSheriffGuard2", "_QuestSheriffGuard3", "_QuestSheriffGuard4", "_QuestSheriffGuardTarget",
			"_QuestSheriffRetreat", "_QuestShinkinRetreat" } },
		{ "QuestMissionDrawBridge01", new[] { "_QObject1", "_QPatrol1", "_QSentry1", "Campfire" } },
		{ "QuestMissionDrawBridge02", new[] { "_QCatapult", "_QChickenCage", "_QFirePoints" } },
		{ "QuestMissionDrawBridge03", new[] { "_QBarrel00", "_QBarrel01", "_QBarrel02", "_QBarrel03", "_QBarrel04",
			"_QCage", "_QGate", "Campfire" } },
		{ "QuestMissionDrawBridge04", new[] { "_QCrank1", "_QCrank2", "_QDrawBridge", "_QPatrol1", "_QPatrol2",
			"_QPatrol3", "_QRebel", "_QSentry1", "_QSentry2", "HidingSpot5" } },
		{ "QuestMissionDuskGate01", new[] { "_QPatrol1", "_QSentry1", "_QSentry2", "_QStonemason", "Campfire" } },
		{ "QuestMissionDuskGate02", new[] { "_QBarrel1", "_QBarrel2", "_QBarrel3", "_QBarrel4", "_QBarrel5", "_QBarrel6",
			"_QCart1", "_QCart2", "_QCart3", "_QPatrol1_0", "_QPatrol1_1", "_QPatrol2_0", "_QPatrol2_1", "_QPatrol3_0",
			"_QPatrol3_1" } },
		{ "QuestMissionDuskGate03", new[] { "_QCart1", "_QExplosion01", "_QExplosion02", "_QExplosion03",
			"_QPlayerRetreat01", "_QPlayerRetreat02", "_QPlayerRetreat03", "_QWall01", "_QWall02" } },
		{ "QuestMissionExmouthMarket01", new[] { "_Quest_Bush1", "_Quest_Bush2", "_Quest_Bush3", "_Quest_Bush4",
			"_Quest_Flee1", "_Quest_Flee2", "_Quest_Flee3", "_Quest_Flee4", "_Quest_HidingSpot3", "_Quest_HidingSpot3B",
			"_Quest_Patrol2r", "_Quest_Patrol3r", "_Quest_Road1v", "_Quest_Sentry1", "HidingSpot4" } },
		{ "QuestMissionExmouthMarket02", new[] { "_Quest_Bush1", "_Quest_Bush2", "_Quest_Bush3", "_Quest_Bush4",
			"_Quest_Bush5", "_Quest_Flee2", "_Quest_Flee3", "_Quest_Flee5", "_Quest_ObjectLarge1", "_Quest_ObjectLarge2",
			"_Quest_ObjectSmall1", "_Quest_ObjectSmall2", "_Quest_ObjectSmall3", "_Quest_ObjectSmall4", "_Quest_Patrol1",
			"_Quest_Patrol2", "_Quest_Patrol3", "_Quest_Patrol4", "_Quest_Patrol5", "_Quest_Sentry6" } },
		{ "QuestMissionExmouthMarket03", new[] { "_QSara", "_QSaraRetreat", "_Quest_ObjectLarge1", "_Quest_ObjectLarge2",
			"_Quest_ObjectLarge3" } },
		{ "QuestMissionExmouthMarket04", new[] { "_Quest_Sentry10", "_Quest_Sentry11", "_Quest_Sentry5", "_Quest_Sentry6",
			"_Quest_Sentry7", "_Quest_Sentry8", "_Quest_Sentry9" } },
		{ "QuestMissionFenBridge01", new[] { "_BridgePatrol", "_QuestReinforcement", "_QuestTribesmen01",
			"_QuestTribesmen02", "_QuestTribesmenRetreat01", "_QuestTribesmenRetreat02", "Barricade", "Campfire" } },
		{ "QuestMissionFenBridge02", new[] { "_QuestBogPatrol", "_QuestSentry1", "_QuestSentry2" } },
		{ "QuestMissionForestClearing01", new[] { "_questCamra", "Mission1", "Mission2" } },
		{ "QuestMissionForgottenPath01", new[] { "_QuestCapturedTribesman", "_QuestPlatformPatrol1", "_QuestScreenBottom" } },
		{ "QuestMissionForgottenPath02", new[] { "_QuestTower", "Campfire", "HidingSpot5" } },
		{ "QuestMissionForgottenPath03", new[] { "_QuestTibeMember", "_QuestTibeMember2", "Campfire" } },
		{ "QuestMissionForgottenPath04", new[] { "_QuestBonefang", "_QuestMeat", "Campfire" } },
		{ "QuestMissionInfestedWaters01", new[] { "_questBombTower", "_questBombTowerFire", "_questBombTowerFire2",
			"_questBurrowersPatrol1", "_questEnterySoldiers", "_questEnterySoldiers2", "_questEnteryWakaba" } },
		{ "QuestMissionInfestedWaters02", new[] { "_questBlackthorn01", "_questblackthornMove", "_questBlock01",
			"_questBlock02", "_questBurrowersSpawn01", "_questCartHorse", "_questCellCart", "_questChest01", "_questFire1",
			"_questFire2", "_questFire3", "_questGrenadeTargets", "_questPatroll", "_QuestScreenBottom", "Campfire" } },
		{ "QuestMissionKingsRoad01", new[] { "_QChicken01", "_QVillager01", "_QVillagerRetreat", "_QVillagerStalls01",
			"_QVillagerStalls02", "_QVillagerStalls03" } },
		{ "QuestMissionKingsRoad02", new[] { "_QBackup01", "_QBackup02", "_QGate", "_QGuard01", "_QGuard02", "_QGuard03",
			"_QGuard04", "_QGuard05", "_QPatrol1", "_QPatrol2", "_QSentry1", "_QSentry2", "_QVillager01", "_QVillager02",
			"_QVillager03", "_QVillager04", "_QVillager05" } },
		{ "QuestMissionKingsRoad03", new[] { "_QBush1", "_QBush2", "_QBush3", "_QGate", "_QGateSentry1", "_QGateSentry2",
			"_QSentry01", "_QSentry02", "_QSentry03", "_QSentry04", "_QStocks", "_QVillager01", "_QVillager02",
			"_QVillager03", "_QVillager04", "_QVillager05", "_QVillager06", "_QVillager07", "_QVillager08" } },
		{ "QuestMissionLittleBridge01", new[] { "Campfire", "Quest1" } },
		{ "QuestMissionLittleBridge02", new[] { "Campfire", "QuestCrate1", "QuestCrate2", "QuestSentry1", "QuestSentry2",
			"QuestTower1", "QuestTower2" } },
		{ "QuestMissionLittleBridge03", new[] { "Campfire", "QuestCart1", "QuestCartAttackers1", "QuestSentry1",
			"QuestTraderChase1", "QuestTraderChase2", "QuestTraderRunIn" } },
		{ "QuestMissionLogHollow01", new[] { "_MissionPatrol1Short", "_MissionReinforce1", "_MissionSentry1",
			"_MissionSentry2", "_QuestSpecialMove", "QuestCameraScreenBottom", "QuestCameraScreenTop" } },
		{ "QuestMissionLogHollow02", new[] { "_MissionArcherBush1", "_MissionArcherBush2", "_MissionBoss", "_MissionBush1",
			"_MissionBush2", "_MissionObjectSmall1", "_MissionTent", "Campfire" } },
		{ "QuestMissionLostForest01", new[] { "_QuestCampfire2", "_QuestCampfire2_D", "_QuestCampfire2_L",
			"_QuestCampfire2_R", "_QuestCampfire2_U", "_QuestCampfire3", "_QuestCampfire3_D", "_QuestCampfire3_L",
			"_QuestCampfire3_R", "_QuestCampfire3_U", "_QuestFirePoints1", "_questObjectLarge", "_QuestPatrol1",
			"_QuestPatrol2", "_QuestPatrol3", "Campfire" } },
		{ "QuestMissionLostForest02", new[] { "_questBarricade", "_questBombTowerFire1", "_questBombTowerFire2",
			"_questBombTowerFire3", "_questCampfire", "_questPatrol1", "_questSentry1", "_questSentry2", "_questSentry3" } },
		{ "QuestMissionLostForest03", new[] { "_questBush01", "_questBush02", "_questBush03", "_questBush04",
			"_questBush05", "_questBush1Inverted", "_questPatrol01", "_questPatrol02", "_questPatrol03", "_questPatrol04",
			"_questPatrol05", "_questPatrol06", "Campfire" } },
		{ "QuestMissionMoldHolm01", new[] { "_questBlockade1", "_questBurrowersPatrol", "_questBurrowersPatrol2" } },
		{ "QuestMissionMoldHolm02", new[] { "_questBurrowersPatrol01", "_questBurrowersPatrol02",
			"_questBurrowersPatrol03", "_QuestChest" } },
		{ "QuestMissionMorassGlen01", new[] { "_ChickenPath01" } },
		{ "QuestMissionMorassGlen02", new[] { "_SoldierEntry01", "_SoldierEntry02", "_SoldierEntry03", "_SoldierPatrol01",
			"_SoldierPatrol02", "_SoldierPatrol03", "_TribeEntry01", "_TribeEntry02", "_TribeEntry03", "_TribeEntryTop01",
			"_TribeEntryTop02", "_TribeEntryTop03", "_TribePatrol01", "_TribePatrol02", "_TribePatrol03" } },
		{ "QuestMissionMorassGlen03", new[] { "_QuestGuardianRetreat1", "_QuestGuardianSentery" } },
		{ "QuestMissionNewBridge01", new[] { "Campfire", "ObjectBigQuest1", "ObjectQuest2", "ObjectQuest3", "ObjectQuest4",
			"ObjectQuest5", "ObjectQuest6", "SentryQuest1" } },
		{ "QuestMissionNewBridge02", new[] { "BushQuest1", "BushQuest2", "BushQuest3", "BushTribe1", "BushTribe2",
			"BushTribe5", "BushTribe6", "Campfire", "CampfireQuest", "CampfireQuest1", "GoToSentry7", "PatrolQuest3",
			"SentryQuest1", "SentryQuest2", "SentryQuest22", "SentryQuest33", "SentryQuest44" } },
		{ "QuestMissionNewBridge03", new[] { "BombPath1", "BushQuest", "Campfire", "RoadQuest", "RoadQuest1", "RoadQuest2",
			"SentryQuest1", "SentryQuest2", "SentryQuest3", "SentryQuest4", "SentryQuest5", "SentryQuest6", "SentryQuest7" } },
		{ "QuestMissionNoonGate01", new[] { "_QCart0", "_QCart1", "_QCart2", "_QCart3", "_QCart4", "_QPatrol1",
			"_QSentry1", "_QSentryCheck01", "_QSentryCheck04", "_QSentryCheck1_0", "Campfire", "HidingSpot2", "HidingSpot3" } },
		{ "QuestMissionNoonGate02", new[] { "_QCart1", "_QCart3", "_QEnemy1", "_QEnemy2", "_QEnemy3", "_QGate", "_QRebel1",
			"_QRebel2", "_QRebel3", "_QSentry1", "_QSentry2", "_QSentry3", "_QSentry4", "_QSentry5", "_QSentry6", "_QSentry7",
			"_QVillager3", "Campfire" } },
		{ "QuestMissionNoonGate03", new[] { "Campfire", "HidingSpot3" } },
		{ "QuestMissionOldBridge01", new[] { "QuestBurrowerDeer1", "QuestBurrowerPatrol1", "QuestBurrowerPatrol2",
			"QuestBurrowerPatrol3", "QuestBurrowerSentry1", "QuestBurrowerSentry2", "QuestBurrowerSentry3",
			"QuestBurrowerSentry4", "QuestObjectSmall1" } },
		{ "QuestMissionOldBridge02", new[] { "QuestBarrier1", "QuestPatrol1", "QuestPatrol2", "QuestPatrol3",
			"QuestReinforce1", "QuestSentry1", "QuestSentry3", "QuestSentry4", "QuestSentry5", "QuestSentry6", "QuestTower2" } },
		{ "QuestMissionOldBridge03", new[] { "QuestCell1", "QuestObjectSmall1", "QuestPatrol1", "QuestReinforce1",
			"QuestReinforce2", "QuestSentry1", "QuestSentry2", "QuestSentry3", "QuestSentry4", "QuestSentry5", "QuestSentry6" } },
		{ "QuestMissionRoadsideCamp01", new[] { "Campfire" } },
		{ "QuestMissionRoadsideCamp02", new[] { "Campfire" } },
		{ "QuestMissionSeekersRoad01", new[] { "QuestCrate1", "QuestPatrol1", "QuestPatrol2", "QuestPatrol3",
			"QuestSentry1", "QuestSentry2" } },
		{ "QuestMissionSeekersRoad02", new[] { "QuestGrenadeTarget1", "QuestGrenadeTarget2", "QuestPatrol1",
			"QuestSentry1", "QuestSentry3", "QuestSentry4", "QuestSentry5" } },
		{ "QuestMissionSeekersRoad03", new[] { "QuestAlchemist1", "QuestAlchemist1to2", "QuestAlchemist1to4",
			"QuestAlchemist2to1", "QuestAlchemist2to3", "QuestAlchemist3to2", "QuestAlchemist3to4", "QuestAlchemist4to1",
			"QuestAlchemist4to3", "QuestChickenGuard1", "QuestChickenGuard2", "QuestChickens1", "QuestCrate1", "QuestCrate2",
			"QuestReinforcements1", "QuestReinforcements2" } },
		{ "QuestMissionShadowFieldCemetery01", new[] { "_questCampfire", "_questGraveRobber1", "_questGraveRobber2",
			"_questGraveRobber3", "_questSentry1", "_questSentry2", "_questSentry3", "_questSentry4" } },
		{ "QuestMissionShadowFieldCemetery02", new[] { "_questBush3", "_questRoad1", "_questTribeEnter1",
			"_questTribeEnter2", "_questTribeEnter3", "_questTribeEnter4" } },
		{ "QuestMissionShadowFieldCemetery03", new[] { "_questBlackthrone", "_questBlackthroneGuardMove10",
			"_questBlackthroneGuardMove8", "_questBlackthroneMove", "_questFamilyGrave", "_questLuciusEnd",
			"_questLuciusStart", "_questPatrol", "_questSentry1", "_questSentry2", "_questSentry3" } },
		{ "QuestMissionSnowbourne01", new[] { "_QuestRoad1", "_QuestRoad2", "_QuestTower1", "Barricade" } },
		{ "QuestMissionSnowbourne02", new[] { "_ChickenPath", "_QuestSentry1", "Campfire" } },
		{ "QuestMissionSnowbourne03", new[] { "_QuestPatrol1", "_QuestPatrol2", "_QuestPatrol3", "_QuestSentry1",
			"_QuestSentry2", "_QuestTower1", "Campfire" } },
		{ "QuestMissionSnowbourne04", new[] { "_QuestBush1", "_QuestBush2", "_QuestBush3", "_QuestBush4", "_QuestGate",
			"_QuestSentry1", "_QuestSentry2", "_QuestSentry3", "_QuestSentryGateL", "_QuestSentryGateR" } },
		{ "QuestMissionSnowbourne05", new[] { "_CameraResetPoint", "_DarkKnightEntryNorth", "_SherifMove", "_SherifStand",
			"_SoldierMoveB", "_SoldierMoveBL", "_SoldierMoveBR", "_SoldierMoveL", "_SoldierMoveML", "_SoldierMoveMR",
			"_SoldierMoveR", "_SoldierStandB", "_SoldierStandBL", "_SoldierStandBR", "_SoldierStandL", "_SoldierStandML",
			"_SoldierStandMR", "_SoldierStandR" } },
		{ "QuestMissionSnowbourneRoad01", new[] { "_QuestRoad1", "_QuestTent1", "_QuestTent2", "_QuestTent3", "Campfire" } },
		{ "QuestMissionSnowbourneRoad02", new[] { "_QuestArcheryTower1", "_QuestBombChickens1" } },
		{ "QuestMissionSnowbourneRoad04", new[] { "_QuestBombBarrel1", "_QuestBombBarrel10", "_QuestBombBarrel11",
			"_QuestBombBarrel12", "_QuestBombBarrel2", "_QuestBombBarrel3", "_QuestBombBarrel4", "_QuestBombBarrel5",
			"_QuestBombBarrel6", "_QuestBombBarrel7", "_QuestBombBarrel8", "_QuestBombBarrel9", "_QuestBridge1",
			"_QuestPatrol1", "_QuestRoad1", "_QuestTentSpawner1", "_QuestTower1", "_QuestTower2" } },
		{ "QuestMissionSnowbourneRoad05", new[] { "_QuestRoadReverse01", "_QuestRoadRight01", "_QuestRoadRight02",
			"_QuestTower1", "_QuestTower2" } },
		{ "QuestMissionStables01", new[] { "_questBush1", "_questCamra", "_questPatrol2", "_questPatrol4", "HidingSpot1",
			"HidingSpot2", "HidingSpot3", "HidingSpot4", "HidingSpot5", "HidingSpot6" } },
		{ "QuestMissionStables02", new[] { "_questCampfire", "_questCamra", "_questFire1", "_questFire2", "_questFire3",
			"_questFire4", "_questRebel1", "_questRebel2", "_questRebel3", "_questRebelRescue1", "_questRebelRescue2",
			"_questRebelRescue3", "_questRebelRescue4", "_questRebelRescue5", "_questSoldier1", "_questSoldier2",
			"_questSoldier3" } },
		{ "QuestMissionStables03", new[] { "_questBush1", "_questCamera1", "_questRouge1", "_questRouge2", "_questRouge4",
			"_questRougeExit", "Campfire", "HidingSpot4", "HidingSpot5" } },
		{ "QuestMissionStoneCircle01", new[] { "_BombFunghi01", "_BombFunghi04", "_QuestGrenadeTarget1",
			"_QuestGrenadeTarget2" } },
		{ "QuestMissionStoneCircle02", new[] { "_BogRoad", "_BombFunghi02", "_BombFunghi04", "_BombFunghi05",
			"_BombFunghi06", "_SentryRoad1", "_SentryRoad2", "_SentryRoad3", "_SentryRoadLookout", "Campfire" } },
		{ "QuestMissionStoneCircle03", new[] { "_BombFunghi01", "_BombFunghi02", "_BombFunghi03", "_SwordInTheStone",
			"HidingSpot3", "QuestCameraResetPoint", "QuestCameraTopPoint" } },
		{ "QuestMissionTollBridge01", new[] { "_QEnemy01", "_QEnemy02", "_QEnemy03", "_QVillager01", "_QVillager02",
			"_QVillager03" } },
		{ "QuestMissionTollBridge02", new[] { "_QCart01", "_QEnemy01_01", "_QEnemy01_02", "_QEnemy02_01", "_QEnemy02_02",
			"_QEnemy03_01", "_QEnemy03_02", "_QEnemy03_03", "_QSheriff01", "_QSheriff02", "_QSheriffGuard01",
			"_QSheriffGuard02", "_QSheriffGuard03", "_QSheriffGuard04", "_QStartingEnemy01", "_QStartingEnemy02",
			"_QStartingEnemy03", "_QStartingEnemy04", "_QVillager01_01", "_QVillager01_03", "_QVillager01_04",
			"_QVillager02_01", "_QVillager02_02", "_QVillager02_03", "_QVillager03_01", "_QVillager03_02", "_QVillager03_04" } },
		{ "QuestMissionTollBridge03", new[] { "_QBombBarrel01", "_QBombBarrel02", "_QBombBarrel03", "_QCart01",
			"_QSheriffGuard01", "_QSheriffGuard02", "_QSheriffGuard03", "_QSheriffGuard04" } },
		{ "QuestMissionTribeTown01", new[] { "QuestCameraResetPoint", "QuestCameraScreenTop", "QuestEmbers1",
			"QuestEmbers2", "QuestEmbers3", "QuestEnemy1", "QuestEnemy2", "QuestEnemy3", "QuestEnemy4", "QuestEnemy5",
			"QuestEnemy6", "QuestFire1", "QuestFire2", "QuestFire3", "QuestFire4", "QuestFire5", "QuestFire6", "QuestFire7",
			"QuestReinforce2", "QuestReinforce3", "QuestVillagers1", "QuestVillagers2", "QuestVillagers3" } },
		{ "QuestMissionTribeTown02", new[] { "Campfire", "QuestBox1", "QuestGate1", "QuestGateAttackers1",
			"QuestGateAttackers2", "QuestReinforce1", "QuestReinforce2", "QuestSentry1", "QuestSentry2", "QuestSentry3" } },
		{ "QuestMissionTribeTown03", new[] { "QuestAlly1", "QuestAlly1ExitTop", "QuestBox1", "QuestCameraScreenTop",
			"QuestEmbers1", "QuestFight1Ally", "QuestFight1Enemy", "QuestFight2Ally", "QuestFight2Enemy", "QuestFight3Ally",
			"QuestFight3Enemy", "QuestFightAllyAlchemists", "QuestFightAllyArchers", "QuestFire1", "QuestFire2", "QuestFire3",
			"QuestFire4", "QuestReinforce1", "QuestReinforce2", "QuestReinforce3", "QuestReinforce4", "QuestReinforceAlly1",
			"QuestReinforceAlly2", "QuestReinforceAlly3", "QuestReinforceAlly4", "QuestSentryEntry1", "QuestSentryEntry2",
			"QuestSentryEntry3" } },
		{ "QuestMissionTribeTown04", new[] { "QuestAlly1", "QuestAlly1Retreat", "QuestAlly2", "QuestAlly2Retreat",
			"QuestAlly3", "QuestAlly4", "QuestAlly5", "QuestAlly6", "QuestAlly7", "QuestAttacker1", "QuestAttacker2",
			"QuestAttacker3", "QuestAttackerStart1", "QuestAttackerStart2", "QuestBox1", "QuestBox2", "QuestBox3",
			"QuestCameraResetPoint", "QuestDefender1", "QuestDefender2", "QuestGate1", "QuestGateAttacker1", "QuestTower1" } },
		{ "QuestMissionTwoRivers01", new[] { "QuestAlchemist1", "QuestAlchemistRetreat1", "QuestBridgeGuards1",
			"QuestBridgeGuards2", "QuestGrenadeTarget1", "QuestLootCrate1", "QuestPatrol1", "QuestPatrol2", "QuestSentry1" } },
		{ "QuestMissionTwoRivers02", new[] { "QuestAlchemist1", "QuestAlchemist1Guard1", "QuestAlchemist1Guard2",
			"QuestAlchemist2Guard", "QuestAlchemist2Spotter1", "QuestAlchemist2Spotter2", "QuestAlchemistRetreat1A",
			"QuestAlchemistRetreat1B", "QuestAlchemistRetreat2", "QuestGrenadeTarget1", "QuestGrenadeTarget2",
			"QuestHealthCrate1", "QuestHealthCrate2", "QuestPatrol1Left", "QuestPatrol1Right", "QuestPatrol2" } },
		{ "QuestMissionTwoRivers03", new[] { "QuestAlchemist1", "QuestAlchemist2", "QuestAlchemistRetreat1",
			"QuestBridgeGuard1", "QuestBridgeGuard2", "QuestBridgeSpotter1", "QuestHealthCrate1", "QuestReinforcements1",
			"QuestReward", "QuestRewardGuard1" } },
		{ "levelTour", new[] { "Campfire" } },
		{ "levelTourAllObjects", new[] { "Campfire" } },
	};

	// The trigger volumes each script uses, by class, as kLevelNamesByScript.
	static readonly Dictionary<string, string[]> kLevelVolumesByScript = new Dictionary<string, string[]>
	{
		{ "DynamicMissionArcherAssassin", new[] { "Lower" } },
		{ "DynamicMissionBigTentAttack", new[] { "Upper" } },
		{ "DynamicMissionBrokenCart", new[] { "Middle" } },
		{ "DynamicMissionCampDestory", new[] { "Middle" } },
		{ "DynamicMissionCampDestoryHard", new[] { "Middle" } },
		{ "DynamicMissionCampRaid", new[] { "Middle" } },
		{ "DynamicMissionCampRaidHard", new[] { "Middle" } },
		{ "DynamicMissionCampRescue", new[] { "Middle" } },
		{ "DynamicMissionCollectUnexpectedSurprise", new[] { "Bottom2" } },
		{ "DynamicMissionDestroy3Chest", new[] { "Upper" } },
		{ "DynamicMissionDestroyCampShadowfield", new[] { "Middle" } },
		{ "DynamicMissionDestroySupplyCamp", new[] { "Upper" } },
		{ "DynamicMissionDogsAttack", new[] { "Middle" } },
		{ "DynamicMissionEscortCartBigTrunk", new[] { "DMEscortCart", "Middle" } },
		{ "DynamicMissionEscortCartDarkwoodBridge", new[] { "DMEscortCart" } },
		{ "DynamicMissionEscortCartFenBridge", new[] { "DMEscortCart", "Middle" } },
		{ "DynamicMissionEscortCartMorassGlen", new[] { "DMEscortCart" } },
		{ "DynamicMissionEscortCartNoonGate", new[] { "DMEscortCart" } },
		{ "DynamicMissionEscortCartTollBridge", new[] { "DMEscortCart" } },
		{ "DynamicMissionHeavyHoldOut", new[] { "Middle" } },
		{ "DynamicMissionInfiltrate", new[] { "_DMInfiltrate_Trigger" } },
		{ "DynamicMissionKillBanditChief", new[] { "PromptObjective" } },
		{ "DynamicMissionKillCartRescue", new[] { "Middle" } },
		{ "DynamicMissionKillEnemiesDawnGate", new[] { "Lower", "Middle", "Upper" } },
		{ "DynamicMissionKillEnemiesRebelAllies", new[] { "Lower", "Middle", "Upper" } },
		{ "DynamicMissionKillEnemiesTheRaid", new[] { "Middle" } },
		{ "DynamicMissionKillSwordmanTrainer", new[] { "Middle" } },
		{ "DynamicMissionLockdown", new[] { "_DM_Lockdown_Upper" } },
		{ "DynamicMissionLostForestTowers", new[] { "Lower" } },
		{ "DynamicMissionMaze", new[] { "_DM_Maze_trigger" } },
		{ "DynamicMissionReachWaypointMorassGlen", new[] { "HigherUpper", "MiddleSwamp", "TopThin" } },
		{ "DynamicMissionRebelHide", new[] { "_DM_RebelHide_Search1", "_DM_RebelHide_Search2",
			"_DM_RebelHide_Search3" } },
		{ "DynamicMissionRescueCityPrisonner", new[] { "Middle" } },
		{ "DynamicMissionShadowFieldReturn", new[] { "_DMShadowFieldReturn" } },
		{ "DynamicMissionSnowbourneGate", new[] { "_DM_SnowbourneGate_Trigger" } },
		{ "DynamicMissionStealth", new[] { "_DMStealth" } },
		{ "DynamicMissionStopCartBushRoad", new[] { "DMStopCart" } },
		{ "DynamicMissionSurviveStationaryCartAmbush", new[] { "Middle" } },
		{ "DynamicMissionTheTrap", new[] { "Middle", "Upper" } },
		{ "DynamicMissionTribeTownGate", new[] { "Upper" } },
		{ "MissionTemplateReachWaypoint", new[] { "TriggerTop" } },
		{ "QuestMissionAroundTheRock01", new[] { "Lower", "Middle" } },
		{ "QuestMissionBakersAlley01", new[] { "Lower", "Middle", "Upper" } },
		{ "QuestMissionBakersAlley02", new[] { "_questSpawnPatrol1" } },
		{ "QuestMissionBigTrunk02", new[] { "Lower", "Middle" } },
		{ "QuestMissionBrightstoneCastle01", new[] { "_QTrigger1", "_QTrigger2" } },
		{ "QuestMissionBushRoad01", new[] { "QuestObj" } },
		{ "QuestMissionBushRoad02", new[] { "_QuestTrigger1", "Middle" } },
		{ "QuestMissionBushRoad03", new[] { "Middle" } },
		{ "QuestMissionCastleChampionsPass03", new[] { "_quest_1", "_quest_2", "_quest_3", "_quest_4", "_quest_5",
			"_quest_Target" } },
		{ "QuestMissionCinderHavenChurch03", new[] { "_Quest_Hay1", "_Quest_Hay2", "_Quest_Top", "_Quest_Upper",
			"_Quest_Upper2" } },
		{ "QuestMissionCinderHavenChurch04", new[] { "_Quest_Top" } },
		{ "QuestMissionCinderHavenChurch05", new[] { "_Quest_Upper" } },
		{ "QuestMissionDarkwoodBridge01", new[] { "QuestAlchemistFlee", "QuestBombTrigger1" } },
		{ "QuestMissionDarkwoodBridge02", new[] { "QuestTimerTrigger" } },
		{ "QuestMissionDawnGate03", new[] { "_Quest" } },
		{ "QuestMissionDawnGate04", new[] { "Middle" } },
		{ "QuestMissionDrawBridge01", new[] { "Middle" } },
		{ "QuestMissionDrawBridge02", new[] { "Upper" } },
		{ "QuestMissionExmouthMarket01", new[] { "Middle" } },
		{ "QuestMissionExmouthMarket02", new[] { "_Quest_Middle" } },
		{ "QuestMissionExmouthMarket04", new[] { "_Quest_Middle" } },
		{ "QuestMissionFenBridge02", new[] { "Middle" } },
		{ "QuestMissionForestClearing01", new[] { "PromptObjective" } },
		{ "QuestMissionForgottenPath01", new[] { "_QuestSpawnBurrowers", "Middle" } },
		{ "QuestMissionForgottenPath04", new[] { "_QuestDropMeat" } },
		{ "QuestMissionHuntingGrounds01", new[] { "Lower" } },
		{ "QuestMissionInfestedWaters01", new[] { "_questBackupTrigger", "_questBombTriggerF", "_questBombTriggerS" } },
		{ "QuestMissionInfestedWaters02", new[] { "_questBombTriggerF", "_questBombTriggerS" } },
		{ "QuestMissionKingsRoad01", new[] { "_QMiddle", "Middle" } },
		{ "QuestMissionLittleBridge01", new[] { "Lower" } },
		{ "QuestMissionLittleBridge02", new[] { "QuestObj" } },
		{ "QuestMissionLittleBridge03", new[] { "Lower", "Upper" } },
		{ "QuestMissionLogHollow01", new[] { "Middle", "QuestEnemies" } },
		{ "QuestMissionLogHollow02", new[] { "_QuestMissionTent", "Upper" } },
		{ "QuestMissionLostForest01", new[] { "Upper" } },
		{ "QuestMissionLostForest02", new[] { "_questTower1Activate", "_questTower1Passive", "_questTower2Passive",
			"_questTower3Activate", "_questTower3Passive" } },
		{ "QuestMissionLostForest03", new[] { "_questBottom", "_questMiddle", "_questMiddle2" } },
		{ "QuestMissionMoldHolm01", new[] { "Middle" } },
		{ "QuestMissionMoldHolm02", new[] { "Middle", "Upper" } },
		{ "QuestMissionMorassGlen01", new[] { "Lower" } },
		{ "QuestMissionMorassGlen02", new[] { "Lower" } },
		{ "QuestMissionMorassGlen03", new[] { "Upper" } },
		{ "QuestMissionNewBridge01", new[] { "Middle" } },
		{ "QuestMissionNewBridge02", new[] { "QuestMiddle" } },
		{ "QuestMissionNewBridge03", new[] { "Lower", "Upper" } },
		{ "QuestMissionNoonGate01", new[] { "_QTriggerComplete" } },
		{ "QuestMissionNoonGate02", new[] { "_QTrigger" } },
		{ "QuestMissionOldBridge01", new[] { "QuestExit", "QuestMiddle" } },
		{ "QuestMissionOldBridge02", new[] { "Middle", "QuestExit" } },
		{ "QuestMissionOldBridge03", new[] { "QuestMiddle", "QuestTop" } },
		{ "QuestMissionRoadsideCamp01", new[] { "Lower" } },
		{ "QuestMissionRoadsideCamp02", new[] { "Middle" } },
		{ "QuestMissionSeekersRoad01", new[] { "QuestExit" } },
		{ "QuestMissionSeekersRoad02", new[] { "QuestBombTrigger1", "QuestBombTrigger2", "QuestExit" } },
		{ "QuestMissionSeekersRoad03", new[] { "QuestPos1GoAC", "QuestPos1GoCW", "QuestPos2GoAC", "QuestPos2GoCW",
			"QuestPos3GoAC", "QuestPos3GoCW", "QuestPos4GoAC", "QuestPos4GoCW" } },
		{ "QuestMissionSnowbourne02", new[] { "Lower" } },
		{ "QuestMissionSnowbourne03", new[] { "Lower" } },
		{ "QuestMissionSnowbourne05", new[] { "_QuestTrigger" } },
		{ "QuestMissionSnowbourneRoad02", new[] { "_QuestTriggerVolume1" } },
		{ "QuestMissionSnowbourneRoad04", new[] { "_QuestTrigger1" } },
		{ "QuestMissionSnowbourneRoad05", new[] { "_QuestRoadRight01", "Middle" } },
		{ "QuestMissionStables01", new[] { "_questBottom", "_questHideSpot" } },
		{ "QuestMissionStables03", new[] { "Upper" } },
		{ "QuestMissionStoneCircle01", new[] { "_QuestStartGrenades1", "_QuestStartGrenades2", "_QuestStopGrenades1",
			"_QuestStopGrenades2", "Upper" } },
		{ "QuestMissionStoneCircle02", new[] { "Upper" } },
		{ "QuestMissionStoneCircle03", new[] { "_QuestBottom", "_QuestMiddle", "_QuestTop", "Middle" } },
		{ "QuestMissionTribeTown01", new[] { "QuestExit", "QuestReinforceTrigger" } },
		{ "QuestMissionTribeTown02", new[] { "QuestReinforceTrigger" } },
		{ "QuestMissionTribeTown03", new[] { "QuestReinforceTrigger1" } },
		{ "QuestMissionTwoRivers01", new[] { "QuestAlchemistAttack", "QuestAlchemistFlee" } },
		{ "QuestMissionTwoRivers02", new[] { "Quest1GoLeft", "Quest1GoRight", "Quest2RunAway", "QuestAlchemistAttack1",
			"QuestAlchemistAttack2", "QuestExit", "Upper" } },
		{ "QuestMissionTwoRivers03", new[] { "QuestAlchemistRun1", "QuestAlchemistRun2", "QuestAlchemistRun3" } },
	};

	// The level names the mission's scripts use (none without a mission).
	static HashSet<string> LevelNamesOf(Mission mission)
	{
		HashSet<string> names = new HashSet<string>();
		if (mission == null)
		{
			return names;
		}
		foreach (string script in mission.GetMissionScript())
		{
			Type type = typeof(ScriptableMission).Assembly.GetType(script);
			for (; type != typeof(ScriptableMission) && type != null; type = type.BaseType)
			{
				string[] used;
				if (kLevelNamesByScript.TryGetValue(type.Name, out used))
				{
					names.UnionWith(used);
				}
				if (kLevelVolumesByScript.TryGetValue(type.Name, out used))
				{
					names.UnionWith(used);
				}
			}
		}
		return names;
	}

	static void BuildLevelPaths(GameObject page, float bottom, float top, HashSet<string> names)
	{
		float middle = (bottom + top) * 0.5f;
		foreach (string name in kLevelArrivals)
		{
			if (!names.Contains(name))
			{
				continue;
			}
			Vector3 spot = LevelSpot(name, bottom, top);
			AddCombatPath(page, name, ECombatPathType.Road, new Vector3(spot.x, 0f, top + 100f), new Vector3(spot.x, 0f, spot.z + 150f), spot);
		}
		ECombatPathType[] heroTypes = { ECombatPathType.HeroLeft, ECombatPathType.HeroMid, ECombatPathType.HeroRight };
		for (int i = 0; i < kLevelTopEntries.Length; ++i)
		{
			if (!names.Contains(kLevelTopEntries[i]))
			{
				continue;
			}
			float x = (i - 1) * 200f;
			DiscardAtEnd(AddCombatPath(page, kLevelTopEntries[i], heroTypes[i], new Vector3(x, 0f, top + 100f), new Vector3(x, 0f, middle + 150f)));
		}
		foreach (string name in kLevelPatrols)
		{
			if (!names.Contains(name))
			{
				continue;
			}
			Vector3 spot = LevelSpot(name, bottom, top);
			AddCombatPatrol(page, name, new Vector3[] { spot + new Vector3(-100f, 0f, -50f), spot + new Vector3(100f, 0f, -50f), spot + new Vector3(100f, 0f, 50f), spot + new Vector3(-100f, 0f, 50f) });
		}
		foreach (string name in kLevelSentries)
		{
			if (!names.Contains(name))
			{
				continue;
			}
			AddCombatPath(page, name, ECombatPathType.Sentry, LevelSpot(name, bottom, top));
		}
		foreach (string name in kLevelSmallObjects)
		{
			if (!names.Contains(name))
			{
				continue;
			}
			AddCombatPath(page, name, ECombatPathType.ObjectSmall, LevelSpot(name, bottom, top));
		}
		foreach (string name in kLevelLargeObjects)
		{
			if (!names.Contains(name))
			{
				continue;
			}
			AddCombatPath(page, name, ECombatPathType.ObjectLarge, LevelSpot(name, bottom, top));
		}
		foreach (string name in kLevelExits)
		{
			if (!names.Contains(name))
			{
				continue;
			}
			Vector3 spot = LevelSpot(name, bottom, top);
			AddCombatPath(page, name, ECombatPathType.Refuge, spot, new Vector3(spot.x, 0f, bottom), new Vector3(spot.x, 0f, bottom - 150f));
		}
		foreach (string name in kLevelCrossings)
		{
			if (!names.Contains(name))
			{
				continue;
			}
			Vector3 spot = LevelSpot(name, bottom, top);
			float side = spot.x < 0f ? -600f : 600f;
			AddCombatPath(page, name, ECombatPathType.Bush, new Vector3(side, 0f, spot.z), new Vector3(0f, 0f, spot.z + 50f), new Vector3(-side, 0f, spot.z));
		}
		foreach (string name in kLevelClimbs)
		{
			if (!names.Contains(name))
			{
				continue;
			}
			Vector3 spot = LevelSpot(name, bottom, top);
			AddCombatPath(page, name, ECombatPathType.Road, new Vector3(spot.x, 0f, bottom + 50f), new Vector3(spot.x, 0f, middle), new Vector3(spot.x, 0f, top - 50f));
		}
		// The volumes named for the top, bottom or middle of the area lie across it there, the others
		// about their spot.
		foreach (string name in kLevelVolumes)
		{
			if (!names.Contains(name))
			{
				continue;
			}
			Vector3 spot = LevelSpot(name, bottom, top);
			string lower = name.ToLowerInvariant();
			if (lower.Contains("top") || lower.Contains("upper"))
			{
				AddCombatVolume(page, name, new Vector3(0f, 0f, top - 100f), new Vector3(1000f, 300f, 200f));
			}
			else if (lower.Contains("bottom") || lower.Contains("lower"))
			{
				AddCombatVolume(page, name, new Vector3(0f, 0f, bottom + 100f), new Vector3(1000f, 300f, 200f));
			}
			else if (lower.Contains("middle"))
			{
				AddCombatVolume(page, name, new Vector3(0f, 0f, middle), new Vector3(1000f, 300f, 200f));
			}
			else
			{
				AddCombatVolume(page, name, spot, new Vector3(300f, 300f, 200f));
			}
		}
	}

	// A spot inside the play area, 100 in from its ends and 450 either side of the middle, drawn from
	// the name's hash (FNV-1a: string.GetHashCode changes from run to run).
	static Vector3 LevelSpot(string name, float bottom, float top)
	{
		uint hash = 2166136261u;
		foreach (char c in name)
		{
			hash = (hash ^ c) * 16777619u;
		}
		float x = -450f + hash % 901u;
		float z = bottom + 100f + (hash / 901u) % (uint)(top - bottom - 199f);
		return new Vector3(x, 0f, z);
	}
}
