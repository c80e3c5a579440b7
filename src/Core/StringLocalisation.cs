/// <summary>
/// Looks up the text of a string key in the current language.
/// </summary>
public static class StringLocalisation
{
	/// <summary>
	/// The localised text of key; a key without text comes back as it is, so it shows on screen.
	/// </summary>
	public static string Localise(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return string.Empty;
		}
		string text;
		if (StringDB.Instance.TryGetString(key, out text))
		{
			return text;
		}
		return key;
	}
}
