/*
 * Shows a single dialogue string by writing it into its label.
 */
using UnityEngine;

public class GenericMessage : MonoBehaviour 
{
    public UILabel dialogueLbl;

    public void Feed(string dialogueText)
    {
        dialogueLbl.text = dialogueText;
    }
}
