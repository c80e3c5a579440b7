// Stand-in for the Facebook plug-in's client object (profile pictures). It reaches no network: a profile
// picture request is answered with no picture.
using System;
using UnityEngine;

public class Facebook
{
	private static readonly Facebook s_instance = new Facebook();

	public static Facebook instance { get { return s_instance; } }

	/// <summary>Fetches the user's profile picture; the callback gets null, as no picture can be fetched.</summary>
	public void fetchProfileImageForUserId(string userId, Action<Texture2D> completionHandler)
	{
		if (completionHandler != null)
		{
			completionHandler(null);
		}
	}
}
