/*
 * Fills one purchase pack entry from the values it is given. When its buy button is used, it
 * raises a static event with itself, so a listener can start the purchase.
 */
using UnityEngine;
using System;

public class IAPItemController : MonoBehaviour {
    public static Action<IAPItemController> OnPurchaseIAPItem;

    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel amount;
    [SerializeField]
    private UILabel price;
    [SerializeField]
    private UISlicedSprite amountCurrencyIcon;
    [SerializeField]
    private UITexture imageIcon;
    [SerializeField]
    private UILabel m_extraGemsLabel;

    private string m_id;

    public string Id {
        get { return m_id; }
    }

    public void Setup(string id, int quantity, string formattedPrice, int index, string desc, string icon, float freeGemsPercent) {
        m_id = id;
        // Bonuses below 1 percent leave the label empty; a value of 20 is inserted into the
        // localised format as "20% ".
        m_extraGemsLabel.text = freeGemsPercent >= 1f ? string.Format(StringLocalisation.Localise("STRING_GEM_PACK_EXTRA"), freeGemsPercent.ToString() + "% ") : string.Empty;
        title.text = desc;
        amount.text = quantity.ToString();
        price.text = formattedPrice;
        amountCurrencyIcon.spriteName = CostAmount.GOLD_ICON_TEX_NAME;
        imageIcon.mainTexture = SceneAssetData.Instance.GetTexture(icon);
    }

    public void BuyItem() {
        // Nothing happens when billing is unsupported or no listener is attached.
        if (InAppPurchase.Instance.BillingSupported) {
            if (OnPurchaseIAPItem != null) {
                OnPurchaseIAPItem(this);
            }
        }
    }
}
