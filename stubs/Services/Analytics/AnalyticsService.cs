// Stand-in for the analytics services (event logging SDKs). It keeps the events it is sent, in
// order, and sends nothing anywhere.
using System.Collections.Generic;

namespace ServiceStandIns
{
	public static class AnalyticsService
	{
		public class Event
		{
			public string Service;
			public string Name;
			public Dictionary<string, string> Parameters;
		}

		public static readonly List<Event> Events = new List<Event>();

		public static void Log(string service, string name, Dictionary<string, string> parameters)
		{
			Events.Add(new Event { Service = service, Name = name, Parameters = parameters != null ? new Dictionary<string, string>(parameters) : new Dictionary<string, string>() });
		}

		public static void Reset()
		{
			Events.Clear();
		}
	}
}
