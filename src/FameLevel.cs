/*
 * Serializable row pairing a fame level with the fame points it requires.
 */
using System;

[Serializable]
public class FameLevel
{
    public int fameLevel;
    public int famePointsRequired;
    public string SwrveID;
}
