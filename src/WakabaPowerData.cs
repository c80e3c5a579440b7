//
// Class that contains databases for the WakPower
//

using UnityEngine;

/// <summary>
/// Serializable database row for one power: ids, name, animation base and icon, sap and amber
/// costs, damage percentage, and two stat types with two percentage changes.
/// </summary>
[System.Serializable]
public class WakabaPowerData
{
    public int id;
    public int SwrveId;
    public string name;
    public string animationBase;
    public string iconName;
    public int costSap;
    public int costAmber;
    public float damagePercentage;
    public StatType statType1;
    public StatType statType2;
    public float percentageChange1;
    public float percentageChange2;
};
