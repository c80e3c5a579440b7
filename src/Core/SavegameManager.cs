using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Writes the game's state to the player's save file and reads it back. Each ISavable writes its
/// part into OBROFENSaveData.Dico; the dictionary is serialised into a SavedFile, kept encrypted on
/// the device under a name made from the user id, and uploaded unencrypted to the server. Parts
/// that are not loaded (the tree while on the map or in combat) keep the values of their last save.
/// </summary>
public class SavegameManager : MonoBehaviour
{
	private const string kSaveExtension = ".sav";
	// Set in the dictionary once the tree's own data has been written.
	private const string kTreeSavedKey = "header.tree";
	private const string kTimeStampKey = "header.ts";

	private List<ISavable> m_savables = new List<ISavable>();

	// True once a save has been read or written: the game is no longer at its first start.
	private bool m_operational = false;
	private bool m_fromCloud = false;
	private bool m_enabled = true;

	/// <summary>
	/// Full path of the save file of a user.
	/// </summary>
	public static string UserFilename(string userId)
	{
		return Application.persistentDataPath + "/" + userId + kSaveExtension;
	}

	/// <summary>
	/// The id whose file the current player uses: the Facebook id when signed in with Facebook.
	/// </summary>
	public static string CurrentUserID
	{
		get
		{
			RaidersServer server = RaidersServer.instance;
			if (server.LoginType == RSLoginType.Facebook && !string.IsNullOrEmpty(server.FacebookID))
			{
				return server.FacebookID;
			}
			return server.UserID;
		}
	}

	public static string CurrentUserFilename
	{
		get { return UserFilename(CurrentUserID); }
	}

	/// <summary>
	/// Writes a saved file to disk, encrypting its game data when asked.
	/// </summary>
	public static void SaveFile(SavedFile file, string path, bool encrypted)
	{
		using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
		{
			file.Write(stream, encrypted);
		}
	}

	public static void DeleteSavedFile(string userId)
	{
		string path = UserFilename(userId);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}

	/// <summary>
	/// Rewrites an old dump (no header, encrypted under the current crypto source) as a current
	/// save file, then deletes the dump.
	/// </summary>
	public static void ConvertSaveFileToNewFormat(string oldPath, string newPath)
	{
		SavedFile file = new SavedFile();
		file.ReadFromEncryptedFile(oldPath);
		if (file.GameData != null)
		{
			file.ResetHeadersToCurrentVersion();
			SaveFile(file, newPath, true);
		}
		File.Delete(oldPath);
	}

	/// <summary>
	/// Moves the guest's save to the Facebook account: read under the guest id, written under the
	/// Facebook id, which stays the crypto source from then on.
	/// </summary>
	public static void ConvertGuestFileToFacebook(string guestId, string facebookId)
	{
		string guestPath = UserFilename(guestId);
		if (!File.Exists(guestPath))
		{
			OBROFENSaveData.InitCryptoSource(facebookId);
			return;
		}
		OBROFENSaveData.InitCryptoSource(guestId);
		SavedFile file = new SavedFile();
		file.ReadFromEncryptedFile(guestPath);
		OBROFENSaveData.InitCryptoSource(facebookId);
		if (file.GameData != null)
		{
			SaveFile(file, UserFilename(facebookId), true);
			File.Delete(guestPath);
		}
	}

	/// <summary>
	/// Adds a part of the game to what is saved and loaded; parts are read in the order added.
	/// </summary>
	public void Register(ISavable savable)
	{
		if (savable != null && !m_savables.Contains(savable))
		{
			m_savables.Add(savable);
		}
	}

	public void Unregister(ISavable savable)
	{
		m_savables.Remove(savable);
	}

	/// <summary>
	/// False on a first start, before any save has been read or written.
	/// </summary>
	public bool IsOperational()
	{
		return m_operational;
	}

	/// <summary>
	/// True when the loaded save came from the cloud, so the device clock of its writer can't be
	/// used to tell how long the game was away.
	/// </summary>
	public bool DistributedFromCloudSavedData()
	{
		return m_fromCloud;
	}

	/// <summary>
	/// True when the tree's own data is in the save dictionary.
	/// </summary>
	public bool HasTreeData
	{
		get { return OBROFENSaveData.Dico.ContainsKey(kTreeSavedKey); }
	}

	/// <summary>
	/// Notes that the tree's own data has been written into the save dictionary.
	/// </summary>
	public void NoteTreeDataWritten()
	{
		OBROFENSaveData.Dico[kTreeSavedKey] = true;
	}

	/// <summary>
	/// Saving can be switched off (e.g. while visiting a friend's tree, whose data is not ours).
	/// </summary>
	public bool SavingEnabled
	{
		get { return m_enabled; }
		set { m_enabled = value; }
	}

	/// <summary>
	/// Reads the current player's save file into the dictionary and every registered part.
	/// Returns false (and leaves a fresh game) when there is none or it can't be read.
	/// </summary>
	public bool Load()
	{
		return LoadFrom(CurrentUserFilename);
	}

	public bool LoadFrom(string path)
	{
		OBROFENSaveData.Dico.Clear();
		m_operational = false;
		m_fromCloud = false;
		if (!File.Exists(path))
		{
			return false;
		}

		SavedFile file = new SavedFile();
		file.ReadFromEncryptedFile(path);
		return LoadFromSavedFile(file);
	}

	/// <summary>
	/// Reads a save already in memory (its game data not encrypted) into the dictionary and every
	/// registered part.
	/// </summary>
	public bool LoadFromSavedFile(SavedFile file)
	{
		OBROFENSaveData.Dico.Clear();
		m_operational = false;
		m_fromCloud = false;
		OBROFENSaveData data = new OBROFENSaveData();
		if (file.GameData == null || !data.Deserialise(file))
		{
			Debug.LogWarning("SavegameManager: the save can't be read");
			return false;
		}

		m_fromCloud = file.VariableSizeHeader.FromCloud;
		m_operational = true;
		ReadParts();
		Debug.Log("SavegameManager: save read (" + OBROFENSaveData.Dico.Count + " values)");
		return true;
	}

	/// <summary>
	/// Makes every registered part read its data from the dictionary.
	/// </summary>
	public void ReadParts()
	{
		foreach (ISavable savable in m_savables)
		{
			ReadPart(savable);
		}
	}

	public void ReadPart(ISavable savable)
	{
		ResetKeys();
		savable.ReadSaveData(savable.Key, 0);
	}

	/// <summary>
	/// Saves on the device; an upload to the server follows when connected.
	/// </summary>
	public void SaveLocal()
	{
		SaveLocal(true);
	}

	/// <summary>
	/// Saves on the device; with upload, a background upload to the server follows when connected.
	/// </summary>
	public void SaveLocal(bool upload)
	{
		if (!m_enabled || SocialManager.Instance.IsSpectatorMode)
		{
			return;
		}
		WriteToFile(CurrentUserFilename);

		if (upload && RaidersServer.instance.Connected)
		{
			App.Instance.TriggerProcess(new ServerUploadSaveProcess(ServerProcessType.UploadSave, App.Instance.StartSaveProcess, true, false, false));
		}
	}

	/// <summary>
	/// Cheat: saves into a named file of the persistent folder.
	/// </summary>
	public void SaveSlot(string filename)
	{
		WriteToFile(Application.persistentDataPath + "/" + filename);
	}

	/// <summary>
	/// Sends the current state to the server, unencrypted; the result goes to callback (may be null).
	/// </summary>
	public void UploadToServer(Action<FileTransfertResult> callback)
	{
		SavedFile file = BuildSavedFile();
		byte[] bytes;
		using (MemoryStream stream = new MemoryStream())
		{
			file.Write(stream, false);
			bytes = stream.ToArray();
		}
		RaidersServer.instance.UploadSaveData(bytes, callback);
		// The friends' map markers and leaderboard show the player's quest progress and best streak.
		RaidersServer.instance.SetGameInfo(App.Instance.MissionManager.CurrentQuestMission.MissionData.MissionID, App.Instance.LRPlayer.StreakHighestRecord);
	}

	private void WriteToFile(string path)
	{
		SavedFile file = BuildSavedFile();
		SaveFile(file, path, true);
		m_operational = true;
	}

	/// <summary>
	/// Writes every registered part into the dictionary and packs it into a file of the current
	/// version, stamped with the current time.
	/// </summary>
	private SavedFile BuildSavedFile()
	{
		foreach (ISavable savable in m_savables)
		{
			ResetKeys();
			savable.WriteSaveData(savable.Key, 0);
		}
		ResetKeys();
		OBROFENSaveData.Dico[kTimeStampKey] = App.Instance.GameTimer.GetTime().Ticks.ToString();

		OBROFENSaveData data = new OBROFENSaveData();
		SavedFile file = new SavedFile();
		file.ResetHeadersToCurrentVersion();
		// The tick count orders saves in time, so the newest of a device and a cloud save wins.
		file.VariableSizeHeader.TickCount = (ulong)DateTime.UtcNow.Ticks;
		file.VariableSizeHeader.FromCloud = false;
		file.SetNonEncryptedGameData(data.Serialize());
		return file;
	}

	private static void ResetKeys()
	{
		OBROFENSaveData.Dico.m_lastKeys.Clear();
		OBROFENSaveData.Dico.m_currentKey = string.Empty;
	}
}
