/*
 * Groups the named UI colours into one serialized block. An ArtDatabase component exposes that
 * block through a read-only property.
 */
using UnityEngine;

//Data Block for identifiable UI colours.
[System.Serializable]
public class IdentifiedColours
{
    public Color CharacterFullHealth;
    public Color CharacterResting;
    public Color Red;
    public Color Yellow;
    public Color DisabledColor;
    public Color DefaultProgressBarColor;
    public Color DefaultCraftProgressBarColor;
    public Color AlliesDamage;
    public Color EnemiesDamage;
    public Color XP;
    public Color RangeFinderNoEnemy;
    public Color RangeFinderEnemyInRange;
    public Color RangeFinderPowerActivable;
    public Color MenuTitleGreen;
    public Color CraftedItemHighlight;
    public Color MasterItemHighlight;
    public Color EnchantedItemHighlight;
    public Color LegendaryItemHighlight;
    public Color LockedItemSiluette;
    public Color TradingPostYellow;
    public Color TraderSaleOverlayIcon;
    public Color WishingWellPromotionOverlayIcon;
    public Color MissionRed;
    public Color MissionYellow;
    public Color MissionGreen;

    /// <summary>
    /// One colour for each wanted level, 0 through 3.
    /// </summary>
    public Color WantedLevel0;
    public Color WantedLevel1;
    public Color WantedLevel2;
    public Color WantedLevel3;
}

public class ArtDatabase : MonoBehaviour
{
    [SerializeField]
    private IdentifiedColours m_colours;

    /// <summary>
    /// Returns the stored object itself, so a caller that assigns one of its fields changes the
    /// colour for every other reader.
    /// </summary>
    public IdentifiedColours Colours { get { return m_colours; } }
}
