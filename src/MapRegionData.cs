/*
 * Serializable record of one map region's database row: ids, display order, sprite, the names of
 * its passive and aggressive difficulty sets, combat asset file and villager names.
 */
using UnityEngine;
using System;

[System.Serializable]
public class MapRegionData
{
    // Database Values
    public string id;
    public string stringId;
    public int order;
    public string spriteName;
    public string passiveEasy;
    public string passiveHard;
    public string aggressiveEasy;
    public string aggressiveMedium;
    public string aggressiveHard;
    public string combatAssetFile;
    public string defaultFemaleVillager;
    public string defaultMaleVillager;
    public string specificVillagers;
}
