using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Conversions of text read from the database and the server.
/// </summary>
public static class StringExtensions
{
	public static int ToInt(this string text)
	{
		return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
	}

	public static float ToFloat(this string text)
	{
		return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
	}
}

public static class ListExtensions
{
	/// <summary>
	/// Shuffles the list in place.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		ObjectUtility.Shuffle(list);
	}
}
