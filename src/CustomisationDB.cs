/*
 * Maps a villager's character class, and optionally gender, to a base customisation string by a
 * linear search of a serialized list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class VillagerClassCustomisationPair
{
    [SerializeField]
    public ECharacterClass CharacterClass;

    [SerializeField]
    public string CustomBaseString;

    [SerializeField]
    public Gender CharacterGender;
}

[System.Serializable]
public class CustomisationGlobalDB
{    
    [SerializeField]
    public List<VillagerClassCustomisationPair> m_villagerClassCustom = new List<VillagerClassCustomisationPair>();

    public string GetCustomBaseString(ECharacterClass charClass, Gender gender)
    {
        foreach (VillagerClassCustomisationPair customPair in m_villagerClassCustom)
        {
            // The first matching entry wins, so a later duplicate is ignored. The result is null
            // when nothing matches.
            if (customPair.CharacterClass == charClass && customPair.CharacterGender == gender)
            {
                return customPair.CustomBaseString;
            }
        }

        return null;
    }

    /// <summary>
    /// Gender is ignored, so the first entry for the class is returned whatever its gender, and
    /// list order decides.
    /// </summary>
    public string GetCustomBaseString(ECharacterClass charClass)
    {
        foreach (VillagerClassCustomisationPair customPair in m_villagerClassCustom)
        {
            if (customPair.CharacterClass == charClass)
            {
                return customPair.CustomBaseString;
            }
        }

        return null;
    }
}
