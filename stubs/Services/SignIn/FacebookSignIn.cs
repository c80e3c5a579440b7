// Stand-in for the Facebook sign-in SDK (login, permissions, friends list, page like, feed and
// invite dialogs). Nobody is signed in: a login attempt fails unless a test signs a user in with
// SignInForTest.
using System.Collections.Generic;

namespace ServiceStandIns
{
	public static class FacebookSignIn
	{
		public class User
		{
			public string Id;
			public string Name;
		}

		private static User s_user;
		private static bool s_sessionOpen;
		private static readonly List<string> s_permissions = new List<string>();
		private static readonly List<User> s_friends = new List<User>();

		public static int PageLikes;
		public static readonly List<string> Posts = new List<string>();

		/// <summary>Only a test's own call signs a user in.</summary>
		public static void SignInForTest(string id, string name, params string[] permissions)
		{
			s_user = new User { Id = id, Name = name };
			s_permissions.Clear();
			s_permissions.AddRange(permissions);
		}

		public static void AddFriendForTest(string id, string name)
		{
			s_friends.Add(new User { Id = id, Name = name });
		}

		public static void Reset()
		{
			s_user = null;
			s_sessionOpen = false;
			s_permissions.Clear();
			s_friends.Clear();
			PageLikes = 0;
			Posts.Clear();
		}

		/// <summary>Returns the signed-in user, or null when the login fails.</summary>
		public static User Login()
		{
			s_sessionOpen = s_user != null;
			return s_sessionOpen ? s_user : null;
		}

		public static void Logout()
		{
			s_sessionOpen = false;
		}

		public static bool IsSessionValid
		{
			get { return s_sessionOpen; }
		}

		public static List<string> Permissions
		{
			get { return s_sessionOpen ? new List<string>(s_permissions) : new List<string>(); }
		}

		public static List<User> Friends
		{
			get { return s_sessionOpen ? new List<User>(s_friends) : new List<User>(); }
		}

		public static bool LikePage()
		{
			if (!s_sessionOpen) return false;
			PageLikes++;
			return true;
		}

		public static bool Post(string message)
		{
			if (!s_sessionOpen) return false;
			Posts.Add(message);
			return true;
		}
	}
}
