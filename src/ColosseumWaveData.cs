/*
 * Serializable record of one colosseum wave: its script name, enemy level, enemy stat modifier and
 * page.
 */
using System;

[Serializable]
public class ColosseumWaveData
{
    public int waveNumber;
	public string scriptName;
	public int enemyLevel;
	public float enemyStatsMod;
	public int page;
}
