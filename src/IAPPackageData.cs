/*
 * An abstract base carries the id, name and USD price shared by purchasable packages. The
 * serializable subclass adds a display order, the virtual currency and amount granted, a tier, and
 * a promotion type, value and start/end window.
 */
using System;

public abstract class IAPPackageBase
{
    public string id;
    public string SwrveID;
    public string packageName;
    public float priceUSD;
}

[Serializable]
public class IAPPackageData : IAPPackageBase
{
    public int positionOrder;
    public string packageDescription;
    public string spriteName;
    public Currencies.Type virtualCurrency;
    public int virtualAmount;
    public PackageCategory tier;
    public PromotionType promotionType;
    public float promotionAddedValue;
    public DateTime promotionStartDate;
    public DateTime promotionEndDate;
}
