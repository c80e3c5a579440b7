// Stand-in for the game's online backend (accounts, cloud saves, files, mail, friends' game info and
// scores). It keeps everything in memory inside the process and answers from what it was sent; there
// is no network. RaidersServer (src/) reaches it through Connect(address), where the address comes
// from the client's setting (127.0.0.1).
using System;
using System.Collections;
using System.Collections.Generic;

namespace ServiceStandIns
{
	public class LocalGameServer
	{
		public const string LocalAddress = "127.0.0.1";

		public class Player
		{
			public string UserId;
			public string FacebookId = string.Empty;
			public string Name = string.Empty;
			public string LastDevice = string.Empty;
			public bool SaveModifiedByAdmin;
			public byte[] Save;
			public int QuestProgress = -1;
			public int Score;
			public List<string> Friends = new List<string>();
		}

		public class Message
		{
			public string Id;
			public string From;
			public string To;
			public string Time;
			public string Type;
			public Hashtable Body;
		}

		private static LocalGameServer s_instance;

		private readonly Dictionary<string, Player> m_players = new Dictionary<string, Player>();
		private readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();
		private readonly List<Message> m_messages = new List<Message>();

		/// <summary>Server settings: the lowest client version allowed and the database version it serves.</summary>
		public string MinimumClientVersion = "0.0.0";
		public int GameDBVersion = 0;

		/// <summary>Off makes every request fail as an unreachable server would.</summary>
		public bool Online = true;

		public static LocalGameServer Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new LocalGameServer();
				}
				return s_instance;
			}
		}

		/// <summary>Only this machine is served.</summary>
		public static LocalGameServer Connect(string address)
		{
			return (address == LocalAddress || address == "localhost") ? Instance : null;
		}

		/// <summary>Forgets every player, file and message.</summary>
		public static void Reset()
		{
			s_instance = null;
		}

		public IEnumerable<Player> Players
		{
			get { return m_players.Values; }
		}

		public Player GetPlayer(string userId)
		{
			Player player;
			if (userId != null && m_players.TryGetValue(userId, out player))
			{
				return player;
			}
			return null;
		}

		public Player CreatePlayer(string userId, string facebookId, string name)
		{
			Player player = GetPlayer(userId);
			if (player == null)
			{
				player = new Player();
				player.UserId = userId;
				m_players.Add(userId, player);
			}
			player.FacebookId = facebookId ?? string.Empty;
			player.Name = name ?? string.Empty;
			return player;
		}

		public string CreateGuestAccount()
		{
			string userId = "G_" + Guid.NewGuid().ToString("N");
			CreatePlayer(userId, string.Empty, string.Empty);
			return userId;
		}

		public void SetLastDevice(string userId, string device)
		{
			Player player = GetPlayer(userId);
			if (player != null)
			{
				player.LastDevice = device;
				player.SaveModifiedByAdmin = false;
			}
		}

		public bool UploadSave(string userId, byte[] data)
		{
			Player player = GetPlayer(userId);
			if (player == null || data == null)
			{
				return false;
			}
			player.Save = (byte[])data.Clone();
			m_files[SaveFileName(userId)] = player.Save;
			return true;
		}

		/// <summary>Null when the player has no save (the client reads it as a 404).</summary>
		public byte[] DownloadSave(string userId)
		{
			Player player = GetPlayer(userId);
			return (player != null && player.Save != null) ? (byte[])player.Save.Clone() : null;
		}

		public static string SaveFileName(string userId)
		{
			return "saves/" + userId;
		}

		public byte[] DownloadFile(string fileName)
		{
			byte[] data;
			return (fileName != null && m_files.TryGetValue(fileName, out data)) ? (byte[])data.Clone() : null;
		}

		public void SetGameInfo(string userId, int questProgress, int score)
		{
			Player player = GetPlayer(userId);
			if (player != null)
			{
				player.QuestProgress = questProgress;
				player.Score = score;
			}
		}

		public void AddFriends(string userId, string friendId)
		{
			Player a = GetPlayer(userId);
			Player b = GetPlayer(friendId);
			if (a != null && b != null && a != b)
			{
				if (!a.Friends.Contains(friendId)) a.Friends.Add(friendId);
				if (!b.Friends.Contains(userId)) b.Friends.Add(userId);
			}
		}

		public List<Player> GetFriends(string userId)
		{
			List<Player> friends = new List<Player>();
			Player player = GetPlayer(userId);
			if (player != null)
			{
				foreach (string id in player.Friends)
				{
					Player friend = GetPlayer(id);
					if (friend != null) friends.Add(friend);
				}
			}
			return friends;
		}

		/// <summary>Returns the new message's id, or null when the recipient is unknown.</summary>
		public string SendMail(string from, string to, string type, Hashtable body)
		{
			if (GetPlayer(to) == null)
			{
				return null;
			}
			Message message = new Message();
			message.Id = Guid.NewGuid().ToString();
			message.From = from;
			message.To = to;
			message.Time = DateTime.UtcNow.Ticks.ToString();
			message.Type = type;
			message.Body = body != null ? new Hashtable(body) : new Hashtable();
			m_messages.Add(message);
			return message.Id;
		}

		public List<Message> GetMails(string userId)
		{
			return m_messages.FindAll(x => x.To == userId);
		}

		public void DeleteMails(string userId, IEnumerable<string> ids)
		{
			foreach (string id in ids)
			{
				m_messages.RemoveAll(x => x.Id == id && x.To == userId);
			}
		}
	}
}
