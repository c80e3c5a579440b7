/*
 * Serializable area-effect settings: a name, radius, damage, tick period, an alliance flag,
 * StatType buffs each paired with a multiplier, and a particle effect name.
 */
using System;

[Serializable]
public class CharacterAoEData
{
    public string name;
    public int areaRadius;
    public int damage;
    public float tickPeriod;

    public bool applyOnAlliance;

    //2 buff slots
    public StatType buffType1;
    public float buffBonusMultiplier1;

    public StatType buffType2;
    public float buffBonusMultiplier2;

    public string particleEffect;
}
