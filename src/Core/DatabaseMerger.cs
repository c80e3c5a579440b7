using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads the game database file (persistentDataPath + GameDatabase.s_dbFile) and hands its tables
/// to GameDatabase; downloads newer versions of that file from the server. The file is one JSON
/// object whose keys are the table names (GameDB_Prices, ...) and whose values are the arrays of
/// rows; the bundled copy is stored as plain text.
/// </summary>
public class DatabaseMerger : MonoBehaviour
{
	/// <summary>
	/// The raw JSON text of each table, by table name. An absent or unreadable file gives an
	/// empty dictionary.
	/// </summary>
	public static Dictionary<string, string> LoadDBFileWithEncryption()
	{
		Dictionary<string, string> tables = new Dictionary<string, string>();
		string path = Application.persistentDataPath + GameDatabase.s_dbFile;
		if (!File.Exists(path))
		{
			Debug.LogWarning("DatabaseMerger: no database at " + path);
			return tables;
		}
		try
		{
			ReadTables(File.ReadAllText(path), tables);
		}
		catch (JsonException e)
		{
			Debug.LogError("DatabaseMerger: the database at " + path + " can't be read: " + e.Message);
			tables.Clear();
		}
		return tables;
	}

	/// <summary>
	/// Fetches the database of the given version from the server and writes it in place of the
	/// local one; onFinished gets false (and the local file stays) when it can't be had or read.
	/// </summary>
	public void DownloadAndWriteDBFile(int version, Action<bool> onFinished)
	{
		RaidersServer.instance.DownloadFile(ServerFileName(version), delegate(bool success, int status, byte[] data, object[] args)
		{
			bool written = false;
			if (success && data != null)
			{
				try
				{
					// Only a file that reads as a database replaces the local one.
					ReadTables(System.Text.Encoding.UTF8.GetString(data), new Dictionary<string, string>());
					File.WriteAllBytes(Application.persistentDataPath + GameDatabase.s_dbFile, data);
					written = true;
				}
				catch (JsonException e)
				{
					Debug.LogError("DatabaseMerger: the downloaded database can't be read: " + e.Message);
				}
			}
			if (onFinished != null)
			{
				onFinished(written);
			}
		});
	}

	/// <summary>
	/// Name of a database version on the server.
	/// </summary>
	public static string ServerFileName(int version)
	{
		return "dmp_" + version;
	}

	private static void ReadTables(string text, Dictionary<string, string> tables)
	{
		JObject root = JObject.Parse(text);
		foreach (KeyValuePair<string, JToken> table in root)
		{
			tables[table.Key] = table.Value.ToString(Formatting.None);
		}
	}
}
