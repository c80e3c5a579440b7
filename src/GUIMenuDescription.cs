using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data asset describing one menu: default radial buttons, info and main panel content.
/// </summary>
[ExecuteInEditMode]
public class GUIMenuDescription : ScriptableObject
{
	public List<ButtonData> radialButtons; //Defaults - can be overridden before generation
	
	public bool showDescriptionInRadial; //If true we want to display the description in the main panel rather than in a button.
	public bool allowInfoPanelInfoButton = true;
	
	
	public GameObject infoPanelContentPrefab;
	public GameObject mainPanelContentPrefab;
	
	public string m_mainPanelContentName;
	public string m_secondaryPanelContentName;
}

[System.Serializable]
public class ButtonData
{
	public eMenuItemFunction function;
	public string stringID;
	public string iconName;
	public BubblePos bubble;
	[HideInInspector] public bool showHighlight = false;
	public ButtonExtraData extraData;
	public bool isMainRadialPanel = true;
}

/// <summary>
/// Per-button price and lock state; a set color overrides the affordability colors.
/// </summary>
public class ButtonExtraData
{
	public bool isAffordable;
	public bool isLocked;
	public bool useAffordableCostSecondaryColor;
	public int costAmount;
	public string coinIcon;
	public string lockIcon;
	
	public Color? color = null;
}
