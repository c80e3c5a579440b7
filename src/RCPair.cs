/*
 * Pairs a RewardType with a float Chance and orders pairs by descending chance, so sorting a list
 * of them puts the likeliest reward first.
 */
using System;

public class RCPair : IComparable<RCPair>
{
    public RewardType reward = RewardType.None;

    public RCPair(float c, RewardType r)
    {
        Chance = c;
        reward = r;
    }

    public float Chance { get; set; }

    /// <summary>
    /// The comparison is inverted: chances 0.2 and 0.7 sort as 0.7, 0.2, and equal chances compare
    /// as 0.
    /// </summary>
    public int CompareTo(RCPair y)
    {
        if (Chance < y.Chance)
        {
            return 1;
        }
        else if (Chance > y.Chance)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }
}
