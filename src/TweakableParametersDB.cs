/*
 * Serializable loot tuning values: bag and chest capacities and sprite icon names. GetIcon picks
 * an icon from the coin type and the amount thresholds.
 */
using UnityEngine;

[System.Serializable]
public class TweakableParametersDB
{
    [SerializeField]
    public LootTweakables lootTweakables = new LootTweakables();
}

[System.Serializable]
public class LootTweakables
{
    [SerializeField]
    public int chestCapacity = 5000;

    [SerializeField]
    public int largeBagCapacity = 5000;

    [SerializeField]
    public int smallBagCapacity = 10;

    [SerializeField]
    public string chestIcon = "Silver3_00";

    [SerializeField]
    public string largeBagIcon = "Silver3_00";

    [SerializeField]
    public string smallBagIcon = "Silver3_00";

    [SerializeField]
    public string goldCoinIcon = "Gold0_00";

    [SerializeField]
    public string silverCoinIcon = "Silver0_00";

    public string GetIcon(bool isGold, int amount)
    {
        if (isGold)
        {
            return this.goldCoinIcon;
        }

        // Thresholds use strict less-than. With the defaults, 9 silver shows the silver coin, 10
        // to 4999 show largeBagIcon, and 5000 or more shows the chest. Gold always shows the gold
        // coin, whatever the amount.
        if (amount < smallBagCapacity)
            return this.silverCoinIcon;
        if (amount < largeBagCapacity)
            return this.largeBagIcon;

        return chestIcon;
    }
}
