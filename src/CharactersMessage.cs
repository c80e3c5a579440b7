/*
 * Both Feed overloads set only the dialogue label; their second argument is never read.
 */
using UnityEngine;

public class CharactersMessage : MonoBehaviour 
{
    public UILabel dialogueLbl;

	public void Feed(string dialogueText, ECharacterClass classType)
	{
		dialogueLbl.text = dialogueText;
	}
	
	public void Feed(string dialogueText, string npcName)
	{
		dialogueLbl.text = dialogueText;
	}
}
