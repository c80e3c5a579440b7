/*
 * A singleton that keeps the device's account in a key=value text file under persistentDataPath
 * and talks to a LocalGameServer at m_serverAddress. Every call looks the server up again through
 * Server, which yields null when the server is unreachable or offline. Most operations then report
 * failure through their callback rather than throwing. Server-side calls identify the player by
 * ServerUserID, so the Facebook id replaces the guest id once Facebook login is active. Uploads,
 * game info and mail also require Connected, which callers set; changing it raises
 * OnGameModeConnectionChanged.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ServiceStandIns;
using Raiders;

public enum LoadAccountResult
{
	Success,
	AccountFileMissing,
	EmptyUserID,
}

public enum RSLoginType
{
	None,
	Guest,
	Facebook,
}

public enum FileTransfertResult
{
	Success,
	ErrorNotConnected,
	ErrorServerCommunication,
}

/// <summary>
/// A mail as the server hands it out.
/// </summary>
public class ServerMessage
{
	public string id;
	public string from;
	public string to;
	public string time;
	public string type;
	public Hashtable body;
}

/// <summary>
/// The game's client for its server: the account kept on the device (user id, Facebook id, login
/// type, database version), cloud saves and files, mail, and the player's game info.
/// </summary>
public class RaidersServer : MonoBehaviour
{
	/// <summary>
	/// The status follows HTTP style in the download methods: 200 when found, 404 when missing, and
	/// 0 when no server was reached.
	/// </summary>
	public delegate void FileDownloaded(bool success, int status, byte[] data, params object[] args);

	public static Action<bool> OnGameModeConnectionChanged;

	/// <summary>
	/// Starts with a slash because it is appended directly to persistentDataPath.
	/// </summary>
	private const string kAccountFile = "/account";

	private static RaidersServer s_instance;

	// Where the server is: this machine.
	[SerializeField] private string m_serverAddress = LocalGameServer.LocalAddress;

	private string m_userID = string.Empty;
	private string m_facebookID = string.Empty;
	private RSLoginType m_loginType = RSLoginType.None;
	private int m_gameDBVersion = 0;
	private int m_savedFileVersion = 0;
	private bool m_connected = false;
	private bool m_saveLastModifiedByAdmin = false;

	public static RaidersServer instance
	{
		get
		{
			if (s_instance == null)
			{
				// ServerLog is added to the same object so Logger can find it with GetComponent. A
				// RaidersServer created any other way gets null from Logger unless a ServerLog
				// sits beside it.
				GameObject go = new GameObject("RaidersServer");
				DontDestroyOnLoad(go);
				go.AddComponent<ServerLog>();
				go.AddComponent<DatabaseMerger>();
				s_instance = go.AddComponent<RaidersServer>();
			}
			return s_instance;
		}
	}

	void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
	}

	void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	private LocalGameServer Server
	{
		get
		{
			// Connects on every access, so methods take one local copy and use it for the whole
			// operation.
			LocalGameServer server = LocalGameServer.Connect(m_serverAddress);
			return (server != null && server.Online) ? server : null;
		}
	}

	public string UserID
	{
		get { return m_userID; }
	}

	public string FacebookID
	{
		get { return m_facebookID; }
	}

	/// <summary>
	/// The id the server knows the player by: the Facebook id once signed in with Facebook.
	/// </summary>
	private string ServerUserID
	{
		// Falls back to the guest id while the Facebook id is empty, even when LoginType is
		// Facebook.
		get { return (m_loginType == RSLoginType.Facebook && m_facebookID != string.Empty) ? m_facebookID : m_userID; }
	}

	public RSLoginType LoginType
	{
		get { return m_loginType; }
		set { m_loginType = value; }
	}

	public int GameDBVersion
	{
		get { return m_gameDBVersion; }
		set { m_gameDBVersion = value; }
	}

	public int SavedFileVersion
	{
		get { return m_savedFileVersion; }
		set { m_savedFileVersion = value; }
	}

	public bool SaveLastModifiedByAdmin
	{
		get { return m_saveLastModifiedByAdmin; }
	}

	public bool Connected
	{
		get { return m_connected; }
		set
		{
			// Listeners fire only on a real change; setting the same value again raises nothing.
			bool changed = m_connected != value;
			m_connected = value;
			if (changed && OnGameModeConnectionChanged != null)
			{
				OnGameModeConnectionChanged(m_connected);
			}
		}
	}

	/// <summary>
	/// This device's id, made once and kept in the player prefs.
	/// </summary>
	private static string DeviceID
	{
		get
		{
			string id = PlayerPrefs.GetString("DeviceID", string.Empty);
			// An empty string means no id was ever made. The new id in "N" form (32 hex digits, no
			// dashes) is saved at once, so later calls return the same value.
			if (id == string.Empty)
			{
				id = Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString("DeviceID", id);
				PlayerPrefs.Save();
			}
			return id;
		}
	}

	public ServerLog Logger
	{
		get { return GetComponent<ServerLog>(); }
	}

	#region Account
	private static string AccountFilePath
	{
		get { return Application.persistentDataPath + kAccountFile; }
	}

	public LoadAccountResult LoadAccount()
	{
		if (!File.Exists(AccountFilePath))
		{
			return LoadAccountResult.AccountFileMissing;
		}

		Dictionary<string, string> values = new Dictionary<string, string>();
		foreach (string line in File.ReadAllLines(AccountFilePath))
		{
			// The check sep > 0 skips lines with no '=' or with a leading '='. Splitting at the
			// first '=' keeps any later '=' inside the value, and a repeated key keeps its last
			// value.
			int sep = line.IndexOf('=');
			if (sep > 0)
			{
				values[line.Substring(0, sep)] = line.Substring(sep + 1);
			}
		}

		string value;
		m_userID = values.TryGetValue("UserID", out value) ? value : string.Empty;
		m_facebookID = values.TryGetValue("FacebookID", out value) ? value : string.Empty;
		// LoginType is read back by enum name, as SaveUserID writes it. Malformed text makes
		// Enum.Parse or int.Parse throw out of this method.
		m_loginType = values.TryGetValue("LoginType", out value) ? (RSLoginType)Enum.Parse(typeof(RSLoginType), value) : RSLoginType.None;
		m_gameDBVersion = values.TryGetValue("GameDBVersion", out value) ? int.Parse(value) : 0;
		m_savedFileVersion = values.TryGetValue("SavedFileVersion", out value) ? int.Parse(value) : 0;

		// Either id is enough for Success. When both are empty, the result is EmptyUserID, but the
		// fields have still been overwritten with what was read.
		return (m_userID == string.Empty && m_facebookID == string.Empty) ? LoadAccountResult.EmptyUserID : LoadAccountResult.Success;
	}

	public void SaveUserID()
	{
		// These keys match the ones LoadAccount reads, and the whole file is rewritten each time.
		string[] lines = new string[]
		{
			"UserID=" + m_userID,
			"FacebookID=" + m_facebookID,
			"LoginType=" + m_loginType,
			"GameDBVersion=" + m_gameDBVersion,
			"SavedFileVersion=" + m_savedFileVersion,
		};
		File.WriteAllLines(AccountFilePath, lines);
	}

	public void CreateGuestAccount()
	{
		LocalGameServer server = Server;
		// Offline, the guest id is made here and the server learns it at the next upload.
		m_userID = server != null ? server.CreateGuestAccount() : "G_" + Guid.NewGuid().ToString("N");
		m_loginType = RSLoginType.Guest;
		SaveUserID();
	}

	/// <summary>
	/// Links the Facebook id to this device's account, creating the server account when asked.
	/// </summary>
	public bool LoginWithFacebook(string facebookId, string name, bool create, out bool lastPlayedWithTheSameDevice)
	{
		// Set to true first, so every failing return reports the same device.
		lastPlayedWithTheSameDevice = true;
		LocalGameServer server = Server;
		if (server == null)
		{
			return false;
		}

		LocalGameServer.Player player = server.GetPlayer(facebookId);
		if (player == null)
		{
			if (!create)
			{
				return false;
			}
			// A new account uses the Facebook id as both user id and Facebook id and records this
			// device, so it always reports the same device.
			player = server.CreatePlayer(facebookId, facebookId, name);
			player.LastDevice = DeviceID;
		}
		m_saveLastModifiedByAdmin = player.SaveModifiedByAdmin;
		// A player with no recorded device also counts as playing on the same device.
		lastPlayedWithTheSameDevice = player.LastDevice == string.Empty || player.LastDevice == DeviceID;

		// Local state changes only after the server accepted the login. m_userID is left as is, so
		// ServerUserID can fall back to it later.
		m_facebookID = facebookId;
		m_loginType = RSLoginType.Facebook;
		SaveUserID();
		return true;
	}

	public bool UserExists(string userId)
	{
		LocalGameServer server = Server;
		return server != null && server.GetPlayer(userId) != null;
	}

	public void ResetFacebookAccount()
	{
		m_facebookID = string.Empty;
	}

	public void SetLastDevice()
	{
		LocalGameServer server = Server;
		if (server != null)
		{
			server.SetLastDevice(ServerUserID, DeviceID);
			// Claiming the account for this device clears the admin-modified flag that was read at
			// login.
			m_saveLastModifiedByAdmin = false;
		}
	}
	#endregion

	#region Connection
	/// <summary>
	/// Answers the lowest client version the server accepts and the database version it serves.
	/// </summary>
	public void CheckConnection(Action<fsrvError, string, int> callback)
	{
		LocalGameServer server = Server;
		if (server == null)
		{
			// Without a server, the callback gets a ConnectionFailed error, an empty version and
			// database version 0.
			callback(new fsrvError(fsrvErrorType.ConnectionFailed, "Server unreachable"), string.Empty, 0);
			return;
		}
		callback(null, server.MinimumClientVersion, server.GameDBVersion);
	}

	public bool CheckInternetConnected()
	{
		return Server != null;
	}
	#endregion

	#region Files
	public void UploadSaveData(byte[] data, Action<FileTransfertResult> callback)
	{
		LocalGameServer server = Server;
		FileTransfertResult result;
		// Needs both a reachable server and Connected. On the first upload the server player is
		// created under ServerUserID, which is how an id made offline becomes known to the server.
		if (server == null || !m_connected)
		{
			result = FileTransfertResult.ErrorNotConnected;
		}
		else
		{
			if (server.GetPlayer(ServerUserID) == null)
			{
				server.CreatePlayer(ServerUserID, m_facebookID, string.Empty);
			}
			result = server.UploadSave(ServerUserID, data) ? FileTransfertResult.Success : FileTransfertResult.ErrorServerCommunication;
		}
		if (callback != null)
		{
			callback(result);
		}
	}

	public void DownloadSaveData(FileDownloaded callback)
	{
		LocalGameServer server = Server;
		if (server == null)
		{
			callback(false, 0, null);
			return;
		}
		byte[] data = server.DownloadSave(ServerUserID);
		// A missing save gives (false, 404, null); no extra args are passed to the callback.
		callback(data != null, data != null ? 200 : 404, data);
	}

	public void DownloadFile(string fileName, FileDownloaded callback)
	{
		LocalGameServer server = Server;
		byte[] data = server != null ? server.DownloadFile(fileName) : null;
		// A status of 0 means no server was reached, while 404 means the server answered but has
		// no such file.
		callback(data != null, server == null ? 0 : (data != null ? 200 : 404), data);
	}
	#endregion

	#region Social
	/// <summary>
	/// The friends the server knows for the signed-in player, with their game info and save file.
	/// </summary>
	public List<FacebookFriend> GetFriends()
	{
		List<FacebookFriend> friends = new List<FacebookFriend>();
		LocalGameServer server = Server;
		if (server != null)
		{
			foreach (LocalGameServer.Player player in server.GetFriends(ServerUserID))
			{
				FacebookFriend friend = new FacebookFriend(player.UserId, player.Name);
				// The friend's save file name comes from their user id through
				// LocalGameServer.SaveFileName.
				friend.SetGameInfo(player.QuestProgress, player.Score, LocalGameServer.SaveFileName(player.UserId));
				friends.Add(friend);
			}
		}
		return friends;
	}

	public void SetGameInfo(int questProgress, int streak)
	{
		LocalGameServer server = Server;
		if (server != null && m_connected)
		{
			server.SetGameInfo(ServerUserID, questProgress, streak);
		}
	}
	#endregion

	#region Mail
	/// <summary>
	/// The callback gets 0 when the mail could not be sent.
	/// </summary>
	public void SendMail(string to, string type, Hashtable body, Action<int> callback)
	{
		LocalGameServer server = Server;
		// Without a server or without Connected, the id stays null and the callback gets 0 instead
		// of 200.
		string id = (server != null && m_connected) ? server.SendMail(ServerUserID, to, type, body) : null;
		if (callback != null)
		{
			callback(id != null ? 200 : 0);
		}
	}

	public void CheckMails(Action<ServerMessage[]> callback)
	{
		LocalGameServer server = Server;
		if (server == null)
		{
			// Offline, the callback gets null rather than an empty array, so callers must handle
			// both cases.
			callback(null);
			return;
		}
		List<LocalGameServer.Message> mails = server.GetMails(ServerUserID);
		ServerMessage[] messages = new ServerMessage[mails.Count];
		for (int i = 0; i < mails.Count; ++i)
		{
			messages[i] = new ServerMessage { id = mails[i].Id, from = mails[i].From, to = mails[i].To, time = mails[i].Time, type = mails[i].Type, body = mails[i].Body };
		}
		callback(messages);
	}

	/// <summary>
	/// ids is a comma separated list.
	/// </summary>
	public void DeleteMail(string ids, Action<bool> callback)
	{
		LocalGameServer server = Server;
		if (server != null && !string.IsNullOrEmpty(ids))
		{
			// For example, "a,b" deletes "a" and "b". Parts are not trimmed, so "a, b" passes "
			// b".
			server.DeleteMails(ServerUserID, ids.Split(','));
		}
		if (callback != null)
		{
			// True means a server was reached, even when ids was empty and nothing was deleted.
			callback(server != null);
		}
	}
	#endregion
}
