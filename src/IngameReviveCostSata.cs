/*
 * Serializable row pairing a raider count with a revive cost; its explicit constructor does
 * nothing.
 */
using System;

[Serializable]
public class IngameReviveCostSata
{
    public int numRaiders;
    public int cost;

    public IngameReviveCostSata()
    { }
}
