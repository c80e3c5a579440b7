/*
 * Holds a dialogue label; Feed sets its text, and SetInfoContentData does nothing unless
 * overridden.
 */
using UnityEngine;

public class GenericInfoContent : MonoBehaviour 
{
    public UILabel dialogueLbl;

    public virtual void SetInfoContentData(object data)
    {
    }

    public void Feed(string dialogueText)
    {
        dialogueLbl.text = dialogueText;
    }
}
