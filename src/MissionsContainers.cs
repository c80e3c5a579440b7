/*
 * Mission-generation containers. One is a reward-chance pair tied to a map section, whose added
 * bonus doubles with each use. The other is a map location that picks its enemy stat multiplier by
 * difficulty.
 */
using System;
using UnityEngine;
using GameEnums;

public class DynamicMissionRCPair : RCPair, IComparable<DynamicMissionRCPair> 
{
	public MapSectionRewards section;
	public bool isBlocker;
	
	private float bonusChance;

	public DynamicMissionRCPair(float c, RewardType r, MapSectionRewards s) : base(c, r)
	{
		section = s;
		bonusChance = MonoSingleton<App>.Instance.GameDB.MissionsGlobal.uncompletedMissionChanceBonus;
	}
	
	/// <summary>
	/// Adds the current bonus, then doubles it for next time. With a starting bonus of 0.05,
	/// successive calls add 0.05, 0.10 and 0.20.
	/// </summary>
	public void SetChanceWithBonus(float value)
	{
		Chance = value + bonusChance;
		bonusChance *= 2;
	}
	
	public new int CompareTo(DynamicMissionRCPair y)
	{
		return base.CompareTo(y);
	}
}

[System.Serializable]
public class MapLocation 
{
	public MapLocation() { }

 	public string id;
	public string mapRegion;
	public string combatScene;
	public bool isSectionLimit;
 	public int questMissionId;
	public int enemyLevel;
	
	public float easyEnemyStatsModifier = 1f;
	public float mediumEnemyStatsModifier = 1f;
	public float hardEnemyStatsModifier = 1f;
	public float questEnemyStatsModifier = 1f;
	
	/// <summary>
	/// A difficulty without a case leaves the -1 marker in result and throws.
	/// </summary>
	public float GetEnemyStatsModifier(DifficultyLevel difficulty)
	{
		float result = -1f;
		switch (difficulty)
		{
		case DifficultyLevel.Easy:
			result = easyEnemyStatsModifier;
			break;
		case DifficultyLevel.Medium:
			result = mediumEnemyStatsModifier;
			break;
		case DifficultyLevel.Hard:
			result = hardEnemyStatsModifier;
			break;
		case DifficultyLevel.Quest:
			result = questEnemyStatsModifier;
			break;
		}
		if(result != -1f)
		{
			return result;
		}
		else
		{
			throw new System.Exception("Unable to get enemy stat modifier for difficulty "+difficulty);
		}
	}
}
