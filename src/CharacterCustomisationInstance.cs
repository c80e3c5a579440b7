/*
 * Holds one character's chosen look: the customisation it came from, a skin tone name, and one
 * part name per body-part slot, indexed by the BodyPart enum's integer value. It is either built
 * from parts supplied by the caller or rolled at random from a CharacterCustomisation.
 * SerializedBodyParts flattens the slots into one colon-joined string, in the same separator
 * format the customisation lists use.
 */
using UnityEngine;

public class CharacterCustomisationInstance
{
    private CharacterCustomisation m_customisation;
    private string m_skinToneName;
    /// <summary>
    /// Nine slots, indexed by (int)BodyPart. The random constructor fills only five, so the rest
    /// stay null unless SetBodyPart or the other constructor supplies them.
    /// </summary>
    private string[] m_bodyParts = new string[9];

    public CharacterCustomisationInstance() { }
    public CharacterCustomisationInstance(CharacterCustomisation customisation, string[] bodyParts, string skinToneName) :
        this()
    {
        m_customisation = customisation;
        // Stores the caller's array reference rather than a copy, so later changes through either
        // reference are seen by both.
        m_bodyParts = bodyParts;
        m_skinToneName = skinToneName;
    }

    // Generate random
    public CharacterCustomisationInstance(CharacterCustomisation customisation) :
        this()
    {
        m_customisation = customisation;

        m_bodyParts[(int)BodyPart.Hair] = m_customisation.GetRandomPart(BodyPart.Hair);
        m_bodyParts[(int)BodyPart.Face] = m_customisation.GetRandomPart(BodyPart.Face);
        m_bodyParts[(int)BodyPart.Body] = m_customisation.GetRandomPart(BodyPart.Body);
        m_bodyParts[(int)BodyPart.Limbs] = m_customisation.GetRandomPart(BodyPart.Limbs);
        m_bodyParts[(int)BodyPart.Clothes] = m_customisation.GetRandomPart(BodyPart.Clothes);

        // SkinToneList has two special values. "Random" asks the character manager for any skin
        // tone, and "None" leaves the tone empty. Any other value is treated as a colon list and
        // drawn from.
        if (m_customisation.SkinToneList == "Random")
        {
            m_skinToneName = App.Instance.CharacterManager.GetRandomSkintoneName();
        }
        else if (m_customisation.SkinToneList == "None")
        {
            m_skinToneName = string.Empty;
        }
        else
        {
            m_skinToneName = m_customisation.GetRandomSkinTone();
        }
    }

    public string Id { get { return m_customisation.Name; } }
    /// <summary>
    /// Returns the internal array itself, so writing into it changes this instance.
    /// </summary>
    public string[] BodyParts { get { return m_bodyParts; } }
    /// <summary>
    /// Joins every slot with ':' and adds no separator after the last one. Null slots become empty
    /// text through string concatenation. For example, nine slots holding "H", "F", then nulls
    /// produce "H:F:" followed by six more colons.
    /// </summary>
    public string SerializedBodyParts
    {
        get
        {
            string output = string.Empty;
            for (int i = 0; i < m_bodyParts.Length - 1; ++i)
            {
                output += m_bodyParts[i] + ":";
            }
            output += m_bodyParts[m_bodyParts.Length - 1];
            return output;
        }
    }
    public string GetSkinToneName() { return m_skinToneName; }
    
    public string GetBodyPart(BodyPart bodypart)
    {
        // Only the upper bound is checked. An index at or past the array length gives an empty
        // string instead of throwing.
        if((int)bodypart < m_bodyParts.Length)
        {
            return m_bodyParts[(int)bodypart];
        }
        return string.Empty;
    }

    /// <summary>
    /// No range check is made here, so bodypart must map to an existing slot.
    /// </summary>
    public void SetBodyPart(BodyPart bodypart, string bodyPartName)
    {
        m_bodyParts[(int)bodypart] = bodyPartName;
    }

    
}
