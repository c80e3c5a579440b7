using System;

/// <summary>
/// Formats a duration with its two largest units, e.g. "2d 5h", "1h 20m", "45s".
/// </summary>
public class TimeString
{
	/// <summary>
	/// Minutes as text; a duration of zero or less gives the empty string.
	/// </summary>
	public static string GetFormatedTimeString(double minutes)
	{
		return Format(TimeSpan.FromMinutes(Math.Max(0.0, minutes)));
	}

	/// <summary>
	/// Minutes as text; a duration of zero or less gives the localised zeroText.
	/// </summary>
	public static string GetFormatedTimeString(double minutes, string zeroText)
	{
		if (minutes <= 0.0)
		{
			return StringLocalisation.Localise(zeroText);
		}
		return GetFormatedTimeString(minutes);
	}

	/// <summary>
	/// The time left as text; when no time is left, the localised zeroText.
	/// </summary>
	public string GetFormatedTimeString(TimeSpan timeLeft, double minutes, string zeroText)
	{
		if (minutes <= 0.0 || timeLeft.TotalSeconds < 1.0)
		{
			return StringLocalisation.Localise(zeroText);
		}
		return Format(timeLeft);
	}

	private static string Format(TimeSpan t)
	{
		// Partial seconds round up, so a running timer never shows less than what is left.
		long seconds = (long)Math.Ceiling(t.TotalSeconds - 1e-6);
		long days = seconds / 86400;
		long hours = (seconds / 3600) % 24;
		long mins = (seconds / 60) % 60;
		long secs = seconds % 60;

		string d = StringLocalisation.Localise("STRING_UI_DAY_ABBREVIATED");
		string h = StringLocalisation.Localise("STRING_UI_HOUR_ABBREVIATED");
		string m = StringLocalisation.Localise("STRING_UI_MINUTE_ABBREVIATED");
		string s = StringLocalisation.Localise("STRING_UI_SECOND_ABBREVIATED");

		if (days > 0)
		{
			return hours > 0 ? days + d + " " + hours + h : days + d;
		}
		if (hours > 0)
		{
			return mins > 0 ? hours + h + " " + mins + m : hours + h;
		}
		if (mins > 0)
		{
			return secs > 0 ? mins + m + " " + secs + s : mins + m;
		}
		return secs + s;
	}
}
