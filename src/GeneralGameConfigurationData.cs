/*
 * Serializable holders for general tuning values: starting resource amounts, rate-me reward
 * settings and building timers. Field initializers supply the values a new instance starts with.
 */
using UnityEngine;

[System.Serializable]
public class ResourceInitialValues
{
	public int Tokens;
	public int Silver = 3000;
	public int Gold = 25;
	public int Wood = 3;
}

[System.Serializable]
public class RateMeData
{
	public int RewardQuantity;
	public int MissionToSpawn;
	public string SwrveID = "None";
}

[System.Serializable]
public class BuildingData
{
	public float ComfortRestingTick = 5.0f;
	public float IdlingCraftMinimumTimeBeforeDisplay = 120.0f;
	public float IdlingBuildersYardMinimumTimeBeforeDisplay = 60.0f;
}
