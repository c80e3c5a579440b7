/*
 * Serializable tower entry: character id, level it is valid from, animation name and shooting
 * height offset.
 */
using System;

[Serializable]
public class TowerData
{
    public string charId;
    public int validFromLevel;
    public string animationString;
    public int shootHeightOffset;
}
