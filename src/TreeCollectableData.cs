/*
 * Serializable tree collectable limits: simultaneous spawn cap, food amount and token gift amount.
 */
using System;

[Serializable]
public class TreeCollectableData
{
    public int maxSimultaneousSpawns;
    public int foodAmount;
    public int tokenGiftAmount;
}
