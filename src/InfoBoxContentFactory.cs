/*
 * Creates info box content by instantiating configured prefabs and feeding their components with
 * characters, items, buildings or dialogue. Every Get/Create call returns a fresh instance, and
 * the caller owns it. The two static portrait lookups go through the factory instance held by
 * TreeManager, reading lists that are filled in on the component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InfoBoxContentFactory : MonoBehaviour
{
    /// <summary>
    /// Maps a building type to a portrait sprite name for GetPortraitSpriteName.
    /// </summary>
    [Serializable]
    public class BuildingPortraitData
    {
        public Building.eBuildingType buildingType;
        public string portraitName;
    }

    /// <summary>
    /// Maps an npc portrait type to a sprite name for the npc overload of GetPortraitSpriteName.
    /// </summary>
    [Serializable]
    public class NpcPortraitData
    {
        public npcPortraits npcType;
        public string portraitName;
    }

    /// <summary>
    /// Lookups use List.Find, so if a type appears more than once, the first entry wins.
    /// </summary>
    public List<BuildingPortraitData> m_buildingsPortraits = new List<BuildingPortraitData>();
    public List<NpcPortraitData> m_npcsPortraits = new List<NpcPortraitData>();

    /// <summary>
    /// These prefabs must carry the component that the matching method fetches, for example
    /// CharacterStatsBox or ItemStats.
    /// </summary>
    public GameObject characterContentPrefab;
    public GameObject characterMessageContentPrefab;
    public GameObject characterEquipContentPrefab;
    public GameObject weaponContentPrefab;
    public GameObject houseContentPrefab;
    public GameObject genericContentPrefab;

    public GameObject buildersContentPrefab;
    public GameObject storehouseInfoContentPrefab;
    public GameObject stoneStoreInfoContentPrefab;
    public GameObject trainingInfoContentPrefab;
    public GameObject trainingItemInfoContentPrefab;
    public GameObject foodProductionBuildingInfoContentPrefab;
    public GameObject foodInfoContentPrefab;
    public GameObject weaponCraftBuildingInfoContentPrefab;
    public GameObject researchBuildingInfoContentPrefab;
    public GameObject researchItemInfoContentPrefab;
    public GameObject socialBuildingContentPrefab;
    public GameObject characterSpecialPowerContentPrefab;
    public GameObject tradingPostContentPrefab;

    public GameObject GetCharacterContent(Character character)
    {
        GameObject content = UnityEngine.Object.Instantiate(characterContentPrefab) as GameObject;
        CharacterStatsBox box = content.GetComponent<CharacterStatsBox>();
        box.Feed(character);

        return content;
    }

    /// <summary>
    /// This uses the same prefab as GetCharacterContent but feeds it with the training class as
    /// well.
    /// </summary>
    public GameObject CreateCharacterUpgradeContent(Character character, CharacterClassData trainingClass)
    {
        GameObject go = UnityEngine.Object.Instantiate(characterContentPrefab) as GameObject;
        CharacterStatsBox box = go.GetComponent<CharacterStatsBox>();
        box.Feed(character, trainingClass);

        return go;
    }

    /// <summary>
    /// The content is returned without feeding any data.
    /// </summary>
    public GameObject CreateCharacterSpecialPowerContent()
    {
        GameObject content = UnityEngine.Object.Instantiate(characterSpecialPowerContentPrefab) as GameObject;
        return content;
    }

    public GameObject GetCharacterDialogueContent(string dialogueText, ECharacterClass classType)
    {
        GameObject content = UnityEngine.Object.Instantiate(characterMessageContentPrefab) as GameObject;
        CharactersMessage message = content.GetComponent<CharactersMessage>();
        message.Feed(dialogueText, classType);

        return content;
    }

    /// <summary>
    /// The last two SetInfo arguments are passed as empty strings.
    /// </summary>
    public GameObject GetGenericDialogueContent(string titleText, string dialogueText)
    {
        GameObject content = UnityEngine.Object.Instantiate(genericContentPrefab) as GameObject;
        InfoContent textBox = content.GetComponent<InfoContent>();
        textBox.SetInfo(titleText, dialogueText, string.Empty,string.Empty);

        return content;
    }

    /// <summary>
    /// This works on an existing object, so already-created weapon content can be refilled without
    /// instantiating it again.
    /// </summary>
    public void FillWeaponContent(GameObject contentGo, EquipmentItem weaponData, Character character, bool isLocked)
    {
        ItemStats itemBox = contentGo.GetComponent<ItemStats>();
        itemBox.Feed(weaponData, character, isLocked);
    }

    public GameObject GetWeaponContent(EquipmentItem weaponData, Character character, bool isLocked)
    {
        GameObject content = UnityEngine.Object.Instantiate(weaponContentPrefab) as GameObject;
        FillWeaponContent(content, weaponData, character, isLocked);

        return content;
    }

    /// <summary>
    /// Content depends only on the building's type, not on its state.
    /// </summary>
    public GameObject GetBuildingContent(Building building)
    {
        GameObject content = GetBuildingContent(building.Desc.Type);

        return content;
    }

    /// <summary>
    /// Several types share one prefab. Houses and hero houses use the house prefab. The bakery,
    /// butchers, brewery, sawmill and stonemason use the production prefab. The five weapon
    /// crafting buildings use the weapon craft prefab. Unlisted types get the generic prefab.
    /// </summary>
    public GameObject GetBuildingContent(Building.eBuildingType type)
    {
        GameObject content = null;

        switch (type)
        {
            case Building.eBuildingType.eDwelling:
            case Building.eBuildingType.eHeroHouse:
                content = UnityEngine.Object.Instantiate(houseContentPrefab) as GameObject;
                break;

            case Building.eBuildingType.eStorehouse:
                content = UnityEngine.Object.Instantiate(storehouseInfoContentPrefab) as GameObject;
                break;

            case Building.eBuildingType.eStoneStore:
                content = UnityEngine.Object.Instantiate(stoneStoreInfoContentPrefab) as GameObject;
                break;

            case Building.eBuildingType.eTraining:
                content = UnityEngine.Object.Instantiate(trainingInfoContentPrefab) as GameObject;
                break;

            case Building.eBuildingType.eBakery:
            case Building.eBuildingType.eButchers:
            case Building.eBuildingType.eBrewery:
            case Building.eBuildingType.eSawmill:
            case Building.eBuildingType.eStonemason:
                content = UnityEngine.Object.Instantiate(foodProductionBuildingInfoContentPrefab) as GameObject;
                break;

            case Building.eBuildingType.eFletcher:
            case Building.eBuildingType.eSwordsmith:
            case Building.eBuildingType.eAlchemyLab:
            case Building.eBuildingType.eHeavyWeaponsmith:
            case Building.eBuildingType.eRogueWorkshop:
                content = UnityEngine.Object.Instantiate(weaponCraftBuildingInfoContentPrefab) as GameObject;
                break;

            case Building.eBuildingType.eResearch:
                content = UnityEngine.Object.Instantiate(researchBuildingInfoContentPrefab) as GameObject;
                break;

            case Building.eBuildingType.eTavern:
                content = UnityEngine.Object.Instantiate(socialBuildingContentPrefab) as GameObject;
                break;
			
			case Building.eBuildingType.eMonument:
				// Monuments get no content, so callers must handle a null result.
				return null;

            default:
                content = UnityEngine.Object.Instantiate(genericContentPrefab) as GameObject;
                break;
        }

        return content;
    }

    public GameObject GetTrainingInfoContent(TrainingItem data)
    {
        // Only the description and amount of the training item are passed on.
        GameObject content = UnityEngine.Object.Instantiate(trainingItemInfoContentPrefab) as GameObject;
        content.GetComponent<TrainingItemInfoContent>().Feed(data.description, data.amount);

        return content;
    }

    public GameObject GetResearchInfoContent(ResearchItem data, float baseValue)
    {
        GameObject content = UnityEngine.Object.Instantiate(researchItemInfoContentPrefab) as GameObject;
        content.GetComponent<ResearchItemInfoContent>().Feed(data, baseValue);

        return content;
    }

    /// <summary>
    /// The food and trading post content is returned unfed. Its component presumably fills itself,
    /// for example as an InfoBoxBuilding through SetInfoPanelContent.
    /// </summary>
    public GameObject GetFoodInfoContent()
    {
        GameObject content = UnityEngine.Object.Instantiate(foodInfoContentPrefab) as GameObject;

        return content;
    }

    public GameObject GetTradingPostInfoContent()
    {
        GameObject content = UnityEngine.Object.Instantiate(tradingPostContentPrefab) as GameObject;

        return content;
    }

    /// <summary>
    /// The text is built from the builders' yard in the building graph the same way as
    /// BuildersStats.ShowInfo, for example "2/5".
    /// </summary>
    public GameObject GetBuildersContent()
    {
        GameObject content = UnityEngine.Object.Instantiate(buildersContentPrefab) as GameObject;
        BuildersStats stats = content.GetComponent<BuildersStats>();
        BuildersYard builderYard = TreeManager.Instance.BuildingGraph.BuildersYard;
        stats.Feed(builderYard.NumWaiting + "/" + builderYard.NumBuilders);

        return content;
    }

    /// <summary>
    /// When no entry matches, this falls back to the villager house portrait name.
    /// </summary>
    public static string GetPortraitSpriteName(Building.eBuildingType buildingType)
    {
        BuildingPortraitData buildingPortrait = TreeManager.Instance.InfoBoxContentFactory.m_buildingsPortraits.Find(p => p.buildingType == buildingType);
        if (buildingPortrait != null)
            return buildingPortrait.portraitName;
        else
            return "ui_portrait_houseVillager";
    }

    /// <summary>
    /// Unlike the building overload, this returns null when no entry matches.
    /// </summary>
    public static string GetPortraitSpriteName(npcPortraits npc)
    {
        NpcPortraitData buildingPortrait = TreeManager.Instance.InfoBoxContentFactory.m_npcsPortraits.Find(p => p.npcType == npc);
        if (buildingPortrait != null)
            return buildingPortrait.portraitName;
        else
            return null;
    }
}
