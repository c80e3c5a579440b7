using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The localised strings of the game, read from the text asset Resources/Localization (or from a
/// downloaded copy put in s_onlineLocalizationData before first use).
/// File format: one string a line, "KEY<tab>English text"; "\n" in the text stands for a line
/// break; empty lines and lines starting with "//" are skipped.
/// </summary>
public class StringDB
{
	public enum Languages
	{
		English
	}

	private const string kResourcePath = "Localization";

	/// <summary>
	/// Text of a downloaded localisation file; when set before first use it replaces the bundled one.
	/// </summary>
	public static string s_onlineLocalizationData = null;

	private static StringDB s_instance = null;

	public Languages m_defaultLanguage = Languages.English;

	private Dictionary<string, string> m_strings = new Dictionary<string, string>();

	public static StringDB Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new StringDB();
				s_instance.Load();
			}
			return s_instance;
		}
	}

	/// <summary>
	/// Drops the loaded strings so the next use reads them again.
	/// </summary>
	public static void Unload()
	{
		s_instance = null;
	}

	public bool TryGetString(string key, out string text)
	{
		return m_strings.TryGetValue(key, out text);
	}

	private void Load()
	{
		string data = s_onlineLocalizationData;
		if (string.IsNullOrEmpty(data))
		{
			TextAsset asset = Resources.Load(kResourcePath, typeof(TextAsset)) as TextAsset;
			data = asset != null ? asset.text : null;
		}
		if (string.IsNullOrEmpty(data))
		{
			Debug.LogWarning("StringDB: no localisation data found");
			return;
		}
		Parse(data);
	}

	private void Parse(string data)
	{
		string[] lines = data.Split('\n');
		foreach (string rawLine in lines)
		{
			string line = rawLine.TrimEnd('\r');
			if (line.Length == 0 || line.StartsWith("//"))
			{
				continue;
			}
			int tab = line.IndexOf('\t');
			if (tab <= 0)
			{
				continue;
			}
			string key = line.Substring(0, tab).Trim();
			string text = line.Substring(tab + 1).Replace("\\n", "\n");
			m_strings[key] = text;
		}
	}
}
