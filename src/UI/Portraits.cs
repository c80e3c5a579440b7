/// <summary>
/// Generic portraits of characters that have no character data, named as their sprites.
/// </summary>
public enum Portraits
{
	UI_port_comic_thugs,
}

/// <summary>
/// Turns a generic portrait into the sprite name the dialog box shows.
/// </summary>
public static class GenericPortraits
{
	public static string PathFromEnum(Portraits portrait)
	{
		return portrait.ToString();
	}
}
