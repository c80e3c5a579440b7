using UnityEngine;

/// <summary>
/// The client's version numbers: the application version, the game database version that ships
/// with it and the save version.
/// </summary>
public class Version
{
	private static Version s_instance = new Version();

	// The version shown by the stores, as major.minor.patch.
	private const string kAppVersion = "1.5.0";

	public static Version Instance
	{
		get { return s_instance; }
	}

	/// <summary>
	/// Version of the game database bundled with this client (streamingAssets/dmp).
	/// </summary>
	public int ClientVersion
	{
		get { return 1; }
	}

	/// <summary>
	/// The application version as one number (1.5.0 gives 10500), for the prompts that remember
	/// the version they were seen in.
	/// </summary>
	public int AppVersion
	{
		get { return ToNumber(kAppVersion); }
	}

	/// <summary>
	/// The version written by the code that made the loaded save.
	/// </summary>
	public string SaveVersion
	{
		get { return kAppVersion; }
	}

	public string AppVersionString
	{
		get { return kAppVersion; }
	}

	/// <summary>
	/// True when this client is at least the minimum version given (e.g. "1.4.2"); an empty or
	/// unreadable minimum accepts any client.
	/// </summary>
	public static bool IsVersionValid(string minimumVersion)
	{
		if (string.IsNullOrEmpty(minimumVersion))
		{
			return true;
		}
		int minimum = ToNumber(minimumVersion);
		return minimum < 0 || Instance.AppVersion >= minimum;
	}

	private static int ToNumber(string version)
	{
		string[] parts = version.Split('.');
		int number = 0;
		for (int i = 0; i < 3; i++)
		{
			int part = 0;
			if (i < parts.Length && !int.TryParse(parts[i], out part))
			{
				return -1;
			}
			number = number * 100 + part;
		}
		return number;
	}
}
