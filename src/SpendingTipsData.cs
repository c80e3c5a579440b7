/*
 * Serializable text record for a tip: key, title, description, message, character name and icon.
 */
using System;

[Serializable]
public class SpendingTipsData
{
    public string Key;
    public string Title;
    public string Description;
    public string Message;
    public string CharacterName;
    public string Icon;
}
