/*
 * Shows one equipment item as an icon with a category glow: Setup stores the item, sets the icon
 * sprite and tints the glow. Standard and Default items hide the glow. Enchanted, Master and
 * Legendary items take their highlight colour from the art database.
 */
using UnityEngine;

public class EquipmentItemController : GridItem
{
    public UISlicedSprite icon = null;
    [SerializeField]
    protected GameObject m_itemGlowGO = null;
    [SerializeField]
    protected UISlicedSprite m_ItemGlowSprite = null;
    [SerializeField]
    protected UISlicedSprite m_ItemGlowFrame = null;
    
    private EquipmentItem m_item = null;
    public EquipmentItem Item { get { return m_item; } }
    /// <summary>
    /// EquipPanelContent uses this icon's position as the spawn point of the equip effect.
    /// </summary>
    public Transform EquipFXAnchor { get { return icon.transform; } }

    public void Setup(EquipmentItem item)
    {
        m_item = item;
        icon.spriteName = item.hiResPicture;
        SetItemColor();
    }

    protected void SetItemColor()
    {
        bool isItemDefault = m_item.equipmentItemCategory == EEquipmentItemCategory.Standard || m_item.equipmentItemCategory == EEquipmentItemCategory.Default;
        m_itemGlowGO.SetActive(!isItemDefault);

        if (isItemDefault)
        {
            return;
        }

        // Any category other than the three in the switch keeps the white tint.
        Color tintColor = Color.white;
        switch (m_item.equipmentItemCategory)
        {
            case EEquipmentItemCategory.Enchanted:
                tintColor = App.Instance.ArtDB.Colours.EnchantedItemHighlight;
                break;
            case EEquipmentItemCategory.Master:
                tintColor = App.Instance.ArtDB.Colours.MasterItemHighlight;
                break;
            case EEquipmentItemCategory.Legendary:
                tintColor = App.Instance.ArtDB.Colours.LegendaryItemHighlight;
                break;
        }

        m_ItemGlowSprite.color = tintColor;
        m_ItemGlowFrame.color = tintColor;
    }
}
