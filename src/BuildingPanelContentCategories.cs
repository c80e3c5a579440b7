/*
 * Serializable record that groups building ids under a category id, name and icon.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;

[System.Serializable]
public class BuildingPanelContentCategories
{
    public string m_categoryId;
    public string m_categoryName;
    public string m_categoryIcon;
    public List<string> m_buildings;
}
