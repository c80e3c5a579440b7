/*
 * Sets up a character controller on Start from serialized pairs of body part and string. It uses
 * the Generic animation base, clears any customisations, applies each pair in order and then
 * initialises the controller.
 */
using System;
using UnityEngine;

[Serializable]
public class CustomisationEntry
{
    public BodyPart part;
    public string str;
}

public class CustomiseCharacter : MonoBehaviour

{
    public CustomisationEntry[] customisations;

    void Start()
    {
        OscarCharacterController oscar = GetComponent<OscarCharacterController>();
        oscar.animationBaseName = "Generic";

        oscar.ResetCustomisations();

        foreach (CustomisationEntry c in customisations)
        {
            oscar.SetCustomisation(c.part, c.str);
        }

        oscar.Initialise(false);
    }
}
