/*
 * A lazily created singleton holding the session's social state: the Facebook sign-in data, the
 * friends list, the friend being visited and the pending gift. Sign-in has two stages.
 * FacebookAPILoginWithId gets the Facebook user and stores an "FB_"-prefixed id and the name.
 * Login or CreateAndLoginWithFacebookAccount then hands those to RaidersServer, which records the
 * account on the device. Login type and Facebook id are read from RaidersServer rather than kept
 * here. IsSpectatorMode is derived from FriendToBeVisited, and Gamestats checks it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ServiceStandIns;

/// <summary>
/// The player's social side: the Facebook sign-in and account on the server, the friends list,
/// the friend being visited and the gift found in a friend's town.
/// </summary>
public class SocialManager : MonoBehaviour
{
	public static Action OnFacebookPageLiked;

	private static SocialManager s_instance;

	private List<FacebookFriend> m_facebookFriends = new List<FacebookFriend>();
	private FacebookFriend m_userFacebookData;
	private FacebookFriend m_friendToBeVisited;
	private bool m_returningFromVisitingFriend;
	private FriendGiftData m_pendingFriendGiftData;
	private bool m_consumeGiftWhenBackOnTree;
	private bool m_hasFriendsBeenUpdatedOnTheMapSinceLastDownload;
	/// <summary>
	/// Stays -1 until a caller sets a level.
	/// </summary>
	private int m_tavernLevel = -1;
	private string m_apiFacebookId = string.Empty;
	private string m_apiFacebookName = string.Empty;
	private List<string> m_permissions = new List<string>();
	private bool m_initialised;

	public static SocialManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("SocialManager");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<SocialManager>();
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

	public void Init()
	{
		// Only the first call resets anything. Later calls keep the friends, visit and gift state,
		// and even the first call leaves the sign-in data and tavern level untouched.
		if (m_initialised)
		{
			return;
		}
		m_initialised = true;
		m_facebookFriends.Clear();
		m_friendToBeVisited = null;
		m_returningFromVisitingFriend = false;
		m_pendingFriendGiftData = null;
	}

	#region State
	/// <summary>
	/// True while the town shown is a friend's.
	/// </summary>
	public bool IsSpectatorMode
	{
		// Stays true until FriendToBeVisited is set back to null.
		get { return m_friendToBeVisited != null; }
	}

	public RSLoginType LoginType
	{
		get { return RaidersServer.instance.LoginType; }
	}

	public bool LoggedInWithFacebookAccount
	{
		// Both conditions are needed; a Facebook login type with an empty id does not count as
		// logged in.
		get { return RaidersServer.instance.LoginType == RSLoginType.Facebook && RaidersServer.instance.FacebookID != string.Empty; }
	}

	public string FacebookId
	{
		get { return RaidersServer.instance.FacebookID; }
	}

	public FacebookFriend UserFacebookData
	{
		get { return m_userFacebookData; }
	}

	public List<FacebookFriend> FacebookFriends
	{
		get { return m_facebookFriends; }
	}

	public FacebookFriend FriendToBeVisited
	{
		get { return m_friendToBeVisited; }
		set { m_friendToBeVisited = value; }
	}

	public bool ReturningFromVisitingFriend
	{
		get { return m_returningFromVisitingFriend; }
		set { m_returningFromVisitingFriend = value; }
	}

	public FriendGiftData PendingFriendGiftData
	{
		get { return m_pendingFriendGiftData; }
		set { m_pendingFriendGiftData = value; }
	}

	public bool ConsumeGiftWhenBackOnTree
	{
		get { return m_consumeGiftWhenBackOnTree; }
		set { m_consumeGiftWhenBackOnTree = value; }
	}

	public bool HasFriendsBeenUpdatedOnTheMapSinceLastDownload
	{
		get { return m_hasFriendsBeenUpdatedOnTheMapSinceLastDownload; }
		set { m_hasFriendsBeenUpdatedOnTheMapSinceLastDownload = value; }
	}

	/// <summary>
	/// The level of the player's tavern, -1 while there is none in use (gifts are off).
	/// </summary>
	public int TavernLevel
	{
		get { return m_tavernLevel; }
		set { m_tavernLevel = value; }
	}
	#endregion

	#region Facebook API
	/// <summary>
	/// Signs in with Facebook; the callback gets the status and the signed-in Facebook id.
	/// </summary>
	public void FacebookAPILoginWithId(bool forceLogin, Action<LoginCompleteStatus, string> callback)
	{
		FacebookSignIn.User user = FacebookSignIn.Login();
		if (user == null)
		{
			callback(LoginCompleteStatus.FB_API_LoginFailed, string.Empty);
			return;
		}
		// Without "public_profile" the call fails, and the stored id and name keep whatever an
		// earlier sign-in left.
		m_permissions = FacebookSignIn.Permissions;
		if (!m_permissions.Contains("public_profile"))
		{
			callback(LoginCompleteStatus.FB_API_PermissionDenied, string.Empty);
			return;
		}
		// This prefixed id is what CheckForFacebookUser and LoginWithFacebook send to the server.
		m_apiFacebookId = "FB_" + user.Id;
		m_apiFacebookName = user.Name;
		callback(LoginCompleteStatus.LoginSuccess, m_apiFacebookId);
	}

	public void FacebookAPILogout()
	{
		FacebookSignIn.Logout();
		m_apiFacebookId = string.Empty;
		// Clearing the id makes LoginWithFacebook refuse until the next successful sign-in; the
		// name is left as it was.
		m_permissions.Clear();
	}

	public void GetFacebookPermissions(Action<bool> callback)
	{
		m_permissions = FacebookSignIn.Permissions;
		callback(FacebookSignIn.IsSessionValid);
	}

	public bool HasFacebookPermission(string permission)
	{
		return m_permissions.Contains(permission);
	}

	public void InviteFriends()
	{
		FacebookSignIn.Post("invite");
	}

	public void FeedDialog(string message)
	{
		FacebookSignIn.Post(message);
	}

	public void LikeFacebook()
	{
		Application.OpenURL("https://www.facebook.com/");
		// The event fires as soon as the page is opened; nothing here checks that a like happened.
		if (OnFacebookPageLiked != null)
		{
			OnFacebookPageLiked();
		}
	}
	#endregion

	#region Server account
	/// <summary>
	/// Asks the server whether it holds an account for the signed-in Facebook id.
	/// </summary>
	public void CheckForFacebookUser(Action<fsrvError, bool> callback)
	{
		if (!RaidersServer.instance.CheckInternetConnected())
		{
			callback(new fsrvError(fsrvErrorType.ConnectionFailed, "Server unreachable"), false);
			return;
		}
		// Asks about the id from the last successful sign-in, which is empty if there was none.
		callback(null, RaidersServer.instance.UserExists(m_apiFacebookId));
	}

	public void CreateAndLoginWithFacebookAccount(Action<LoginCompleteStatus, bool, string> callback)
	{
		LoginWithFacebook(true, callback);
	}

	public void Login(RSLoginType loginType, Action<LoginCompleteStatus, bool, string> callback, bool updateFriends, bool forceLogin)
	{
		if (loginType != RSLoginType.Facebook)
		{
			// A non-Facebook login succeeds at once as the same device, with no server call.
			callback(LoginCompleteStatus.LoginSuccess, true, string.Empty);
			return;
		}
		LoginWithFacebook(false, callback);
	}

	private void LoginWithFacebook(bool create, Action<LoginCompleteStatus, bool, string> callback)
	{
		bool sameDevice;
		// An empty API id skips the server call. A missing sign-in and a server refusal both
		// produce the same failure status.
		if (m_apiFacebookId == string.Empty || !RaidersServer.instance.LoginWithFacebook(m_apiFacebookId, m_apiFacebookName, create, out sameDevice))
		{
			callback(LoginCompleteStatus.FB_API_LoginFailed, false, "Server login failed");
			return;
		}
		// The player's own data is rebuilt from the signed-in id and name on every successful
		// login.
		m_userFacebookData = new FacebookFriend(m_apiFacebookId, m_apiFacebookName);
		callback(LoginCompleteStatus.LoginSuccess, sameDevice, string.Empty);
	}

	/// <summary>
	/// Downloads the friends who play, with their game info.
	/// </summary>
	public void InitFriends(Action<bool> callback)
	{
		if (!RaidersServer.instance.CheckInternetConnected())
		{
			callback(false);
			return;
		}
		// The whole list is replaced with a new one, so code still holding the old list keeps the
		// old contents.
		m_facebookFriends = RaidersServer.instance.GetFriends();
		m_hasFriendsBeenUpdatedOnTheMapSinceLastDownload = false;
		callback(true);
	}

	/// <summary>
	/// Leaves the Facebook account: the device goes back to its guest account.
	/// </summary>
	public void Logout()
	{
		FacebookAPILogout();
		m_facebookFriends.Clear();
		m_userFacebookData = null;
		RaidersServer.instance.ResetFacebookAccount();
		// Only the Facebook id is cleared, so ServerUserID falls back to the kept guest id; the
		// account file is rewritten at once.
		RaidersServer.instance.LoginType = RSLoginType.Guest;
		RaidersServer.instance.SaveUserID();
	}
	#endregion
}
