/*
 * Fills an equipment item panel: name, main stat, secondary stat rows, unbreakable marker, and a
 * required-level line naming the class that uses the item. Locked items show "???" for the name
 * and every value, but stat names and icons still appear.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemStats : MonoBehaviour
{
    public string speedAttrIconName = string.Empty;
    public string attackAttrIconName = string.Empty;
    public string foodAttrIconName = string.Empty;
    public string hpAttrIconName = string.Empty;
    public string defenseAttrIconName = string.Empty;
    public string criticalAttrIconName = string.Empty;

    public UILabel itemName = null;
    public UILabel attributeName = null;
    public UILabel attributeValue = null;
    public UISprite attributeIcon = null;

    public GameObject magicalModifiers = null;
    public UILabel[] magicalModName = null;
    public UILabel[] magicalModValue = null;
    public UISprite[] magicalModIcon = null;
    public UILabel requiredLevelName = null;
    public GameObject unbreakable = null;

    private void OnDestroy()
    {
    }

    public void Feed(EquipmentItem item, Character character, bool isLocked)
    {
        unbreakable.SetActive(!item.breakable);
        // Only Enchanted and Legendary items show the secondary modifier block; Master items do
        // not.
        bool hasSecondaryModifiers = (item.equipmentItemCategory == EEquipmentItemCategory.Enchanted) || (item.equipmentItemCategory == EEquipmentItemCategory.Legendary);
        magicalModifiers.SetActive(hasSecondaryModifiers);

        itemName.text = isLocked ? "???" : StringLocalisation.Localise(item.name);
        
        bool showLevelRequirement = (item.category == EItemCategory.Equipment);
        // The level line appears only for items in the Equipment category.
        requiredLevelName.gameObject.SetActive(showLevelRequirement);

        // Stays None when no class matches, and the class name is then looked up from the key
        // built out of "NONE".
        ECharacterClass characterClass = ECharacterClass.None;

        if (character != null)
        {
            characterClass = character.CharacterData.GetClass();
        }
        else
        {
            // Without a character, the class is the first whose first listed character has this
            // item's type as its primary or secondary equipment; other characters of that class
            // are not checked.
            foreach (ECharacterClass charClass in System.Enum.GetValues(typeof(ECharacterClass)))
            {
                List<Character> charactersOfClass = MonoSingleton<App>.Instance.CharacterManager.GetCharactersOfClass(charClass, true);

                if (charactersOfClass.Count > 0)
                {
                    Character charInClass = charactersOfClass[0];

                    if (charInClass.CharacterData.GetPrimaryEquipment().type == item.type || charInClass.CharacterData.GetSecondaryEquipment().type == item.type)
                    {
                        characterClass = charClass;
                        break;
                    }
                }
            }
        }

        // The key is built from the upper-cased class plus an S. For example, a class named Archer
        // gives "STRING_CLASS_ARCHERS".
        string characterClassName = StringLocalisation.Localise("STRING_CLASS_" + characterClass.ToString().ToUpper() + "S");

        // The requirement turns red only when a given character is below it; with no character,
        // the line is always plain.
        if (character != null && item.levelRequirement > character.CharacterData.Level)
        {
            // The NGUI colour markup [ff0000] ... [-] wraps the formatted requirement in red.
            requiredLevelName.text = string.Format("[ff0000]{0}[-]",string.Format(StringLocalisation.Localise("STRING_REQUIRED_LEVEL"), characterClassName, item.levelRequirement.ToString()));
        }
        else
            requiredLevelName.text = string.Format(StringLocalisation.Localise("STRING_REQUIRED_LEVEL"), characterClassName, item.levelRequirement.ToString());

        StatType statType = EquipmentItem.GetMainStat(item);
        attributeName.text = StringLocalisation.Localise(EquipmentItem.GetStatDescription(statType));
        attributeValue.text = isLocked ? "???" : EquipmentItem.GetMainStatValue(item).ToString();
        
        attributeIcon.spriteName = EquipmentItem.GetStatIconName(statType);

        var mods = EquipmentItem.GetSecondaryStats(item);
        int counter = 0;

        // Fills rows up to the smaller of the modifier count and the name-row count. For example,
        // four modifiers with three rows fill three. The value and icon arrays must be at least as
        // long as the name array.
        for (; counter < mods.Count; counter++)
        {
            if (counter >= magicalModName.Length)
                break;

            StatType modType = mods[counter];
            magicalModName[counter].text = StringLocalisation.Localise(EquipmentItem.GetStatDescription(modType));
            magicalModIcon[counter].spriteName = EquipmentItem.GetStatIconName(modType);
            magicalModValue[counter].text = isLocked ? "???" : EquipmentItem.GetStatValue(modType, item).ToString();
            magicalModName[counter].gameObject.SetActive(true);
            magicalModValue[counter].gameObject.SetActive(true);
            magicalModIcon[counter].gameObject.SetActive(true);
        }

        // Unused rows are hidden; filled rows are shown again above, so a reused panel stays
        // correct.
        for (int i = counter; i < magicalModName.Length; i++)
        {
            magicalModName[i].gameObject.SetActive(false);
            magicalModValue[i].gameObject.SetActive(false);
            magicalModIcon[i].gameObject.SetActive(false);
        }
    }
}
