/*
 * Describes a special purchasable offer: shared fields come from IAPPackageBase, targeting limits
 * cover quest range, hero level, amber and time or quests since purchase, and up to three item
 * slots are stored as numbered type/ID/quantity triplets. ValidSpenders turns the ';'-separated
 * AvailableTo string into a cached SpenderType list on first read. The index accessors ItemType,
 * ItemID and ItemQuantity map 0–2 onto those triplets so callers can loop over slots, and NumItems
 * counts the filled ones.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class IAPSpecialPackageData : IAPPackageBase
{
    public Currencies.IncomeContext IncomeContext;
    public float SavingPercent;
    public string AvailableTo;
    public int OfferStartQuest;
    public int OfferEndQuest;
    public int MinHeroLevel;
    public int MaxHeroLevel;
    public int MaxAmber;
    public int MinDaysSincePurchase;
    public int MinQuestSincePurchase;

    public SpecialOfferItemType ItemType1;
    public string ItemID1;
    public int Quantity1;

    public SpecialOfferItemType ItemType2;
    public string ItemID2;
    public int Quantity2;

    public SpecialOfferItemType ItemType3;
    public string ItemID3;
    public int Quantity3;

    private List<SpenderType> m_validSpenders = new List<SpenderType>();

    public List<SpenderType> ValidSpenders
    {
        get
        {
            // Parses AvailableTo once; Enum.Parse is case-sensitive and throws on an unknown or
            // empty token, so a trailing ';' fails. If it throws partway, the entries already
            // added stay cached and later reads return that partial list without re-parsing.
            if (m_validSpenders.Count == 0 && !string.IsNullOrEmpty(AvailableTo))
            {
                string[] stringSpenders = AvailableTo.Split(';'); 

                for (int i = 0; i < stringSpenders.Length; i++)
                {
                    SpenderType spender = (SpenderType)Enum.Parse(typeof(SpenderType), stringSpenders[i]);
                    m_validSpenders.Add(spender);
                }
            }

            return m_validSpenders;
        }
    }

    public SpecialOfferItemType ItemType(int n)
    {
        // Indices outside 0–2 give SpecialOfferItemType.None, just as ItemID gives string.Empty
        // and ItemQuantity gives 0.
        if (n == 0)
            return ItemType1;
        else if (n == 1)
            return ItemType2;
        else if (n == 2)
            return ItemType3;
        else
            return SpecialOfferItemType.None;
    }

    public string ItemID(int n)
    {
        if (n == 0)
            return ItemID1;
        else if (n == 1)
            return ItemID2;
        else if (n == 2)
            return ItemID3;
        else
            return string.Empty;
    }

    public int ItemQuantity(int n)
    {
        if (n == 0)
            return Quantity1;
        else if (n == 1)
            return Quantity2;
        else if (n == 2)
            return Quantity3;
        else
            return 0;
    }

    public int NumItems
    {
        get
        {
            // Counts slots whose type is not None wherever they sit, so a filled slot after an
            // empty one still counts.
            int num = 0;
            if (ItemType1 != SpecialOfferItemType.None)
                num++;
            if (ItemType2 != SpecialOfferItemType.None)
                num++;
            if (ItemType3 != SpecialOfferItemType.None)
                num++;
            return num;
        }
    }

}
