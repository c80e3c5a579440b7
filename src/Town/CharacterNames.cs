using System.Collections.Generic;

/// <summary>
/// The name lists that generated villagers draw from (string table keys), set on the character
/// manager in the scene.
/// </summary>
[System.Serializable]
public class CharacterNames
{
    public List<string> FemaleForenames = new List<string>();
    public List<string> MaleForenames = new List<string>();
    public List<string> Surnames = new List<string>();
}
