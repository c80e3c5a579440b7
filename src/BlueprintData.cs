/*
 * Serializable blueprint record that ties an id to a buildingID, with display text, an icon name
 * defaulting to "Item_BluePrint" and an UnlockLevel.
 */
using System;
using UnityEngine;

[Serializable]
public class BlueprintData
{
    public string id = string.Empty;
    public string name = string.Empty;
    public string description = string.Empty;
    public string buildingID = string.Empty;
    public string pixelIcon = "Item_BluePrint";
    public int UnlockLevel;
}
