using System.IO;
using Newtonsoft.Json.Linq;
using ServiceStandIns;
using UnityEngine;

// The services' part of the host: the outside services the game talks to on a device are set up
// here, as their stand-ins (stubs/Services).
public static partial class Scenes
{
	/// <summary>
	/// The Android notification plug-in stand-in, holding what the game schedules.
	/// </summary>
	public static AndroidNotificationPlugin NotificationPlugin { get; private set; }

	static partial void RegisterServices()
	{
		// The services live outside the game: what they hold outlasts a restart of the game.
		if (NotificationPlugin == null)
		{
			NotificationPlugin = new AndroidNotificationPlugin();
		}
		AndroidJavaClass.RegisterPlugin(AndroidNotificationPlugin.ClassName, NotificationPlugin);

		// The store sells the packages its console was given: those of the bundled game database.
		string dbFile = Application.streamingAssetsPath + "/dmp";
		if (File.Exists(dbFile))
		{
			JObject db = JObject.Parse(File.ReadAllText(dbFile));
			foreach (string table in new string[] { "GameDB_IAPPackages", "GameDB_IAPSpecialOffers" })
			{
				JArray packages = db[table] as JArray;
				if (packages != null)
				{
					foreach (JToken package in packages)
					{
						BillingStore.AddProduct((string)package["id"], (double)package["priceUSD"], "USD");
					}
				}
			}
		}
	}
}
