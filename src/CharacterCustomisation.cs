/*
 * Holds the lists of parts from which a character's look is randomly chosen. Each list is one
 * string of entries separated by colons. GetRandomPart and GetRandomSkinTone each return one entry
 * from the matching list, or an empty string when that list is empty.
 */
using UnityEngine;

[System.Serializable]
public class CharacterCustomisation
{
    public string Name;
    public string CharacterID;
    public int ValidFromLevel;
    public string HairList;
    public string FaceList;
    public string LimbsList;
    public string BodyList;
    public string ClothesList;
    public string SkinToneList;

    /// <summary>
    /// Splits the list on ':' and returns the entry at an index drawn by
    /// FGRandom.GetRandomIntExcludingMax between 0 and the entry count. For example, "A:B:C" gives
    /// three candidates. A trailing colon adds an empty entry that can also be picked.
    /// </summary>
    private string GetRandomString(string list)
    {
        if (list.Length == 0) return string.Empty;

        string[] components = list.Split(':');
        int index = FGRandom.GetRandomIntExcludingMax(0, components.Length);
        return components[index];
    }
    
    public string GetRandomSkinTone()
    {
        return GetRandomString(SkinToneList);
    }

    /// <summary>
    /// Only the five parts in the switch have lists. Any other BodyPart value falls through to the
    /// empty string.
    /// </summary>
    public string GetRandomPart(BodyPart part)
    {
        switch (part)
        {
            case BodyPart.Hair:
                return GetRandomString(HairList);
            case BodyPart.Face:
                return GetRandomString(FaceList);
            case BodyPart.Body:
                return GetRandomString(BodyList);
            case BodyPart.Limbs:
                return GetRandomString(LimbsList);
            case BodyPart.Clothes:
                return GetRandomString(ClothesList);
        }

        return string.Empty;
    }
}
