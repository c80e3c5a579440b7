/*
 * Fills one resource item row. Locked items hide the name and amount as "???".
 */
using UnityEngine;

public class FoodStats : MonoBehaviour 
{
    public UILabel itemName = null;
    public UILabel attributeName = null;
    public UILabel attributeValue = null;
    public UISprite icon = null;

    public void Feed(ResourcesItem item, bool isLocked)
    {
        itemName.text = isLocked ? "???" : StringLocalisation.Localise(item.name);
        // Food and Stone get their own label and icon; every other category falls through to the
        // wood label and icon.
        if (item.category == EItemCategory.Food)
        {
            attributeName.text = StringLocalisation.Localise("STRING_BUILDING_FOOD");
            icon.spriteName = "ui_map_miss_food";
        }
        else if (item.category == EItemCategory.Stone)
        {
            attributeName.text = StringLocalisation.Localise("STRING_BUILDING_STONE");
            icon.spriteName = "ui_map_miss_stone";
        }
        else
        {
            attributeName.text = StringLocalisation.Localise("STRING_BUILDING_WOOD");
            icon.spriteName = "ui_map_miss_wood";
        }
        // The amount is hidden only when locked, while the category label and icon always show.
        attributeValue.text = isLocked ? "???" : item.amount.ToString();
    }
}
