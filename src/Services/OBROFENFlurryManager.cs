using System.Collections.Generic;
using ServiceStandIns;

/// <summary>
/// Session event logging (device, screens entered, sign-in results), sent to the event logging
/// service.
/// </summary>
public class OBROFENFlurryManager
{
	private const string kService = "Flurry";

	private static OBROFENFlurryManager s_flurryManager;

	public static OBROFENFlurryManager FlurryManager()
	{
		if (s_flurryManager == null)
		{
			s_flurryManager = new OBROFENFlurryManager();
		}
		return s_flurryManager;
	}

	public void LogEvent(string eventName)
	{
		LogEvent(eventName, null);
	}

	public void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		AnalyticsService.Log(kService, eventName, parameters);
	}
}
