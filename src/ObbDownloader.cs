/*
 * Finds the expansion file folder and, if the main OBB is absent, asks the downloader to fetch it.
 * A coroutine then polls every half second until the main path exists, loads that file through
 * WWW, activates Play Games and loads nextScene. Log lines gather in logtxt and also go to the
 * console.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ObbDownloader : MonoBehaviour
{
	string expPath;
	string logtxt = "";
	bool alreadyLogged = false;
	bool downloadStarted = false;
	public Texture2D background;
	public GUISkin mySkin;
	public string nextScene = "cabin";

	private void log (string t)
	{
		logtxt = logtxt + t + "\n"; 
		print("MYLOG " + t);
	}

	void Start ()
	{
		fetchObbFile ();
	}

	public void fetchObbFile ()
	{
		expPath = GooglePlayDownloader.GetExpansionFilePath ();


	
		// With no expansion path, nothing further happens, and no scene is loaded.
		if (expPath == null) {
		
		
		} else {
			string mainPath = GooglePlayDownloader.GetMainOBBPath (expPath);

			// alreadyLogged limits the logging and the coroutine start at 210 to the first call;
			// the start at 217 has no such guard.
			if (!alreadyLogged) {
				alreadyLogged = true;
				log ("expPath = " + expPath);
				if (mainPath != null) {
					log ("Main = " + mainPath);
					log ("Main = " + mainPath.Substring (expPath.Length));
				}
				if (mainPath != null) {
					StartCoroutine (loadLevel ());
				}
			}

			if (mainPath == null) {
				GooglePlayDownloader.FetchOBB ();

				StartCoroutine (loadLevel ());

			}
		}
	}

	protected IEnumerator loadLevel ()
	{
		string mainPath = null;
		do {
			yield return new WaitForSeconds (0.5f);
			// The path is re-read each round, so the loop ends only once the fetched file appears.
			mainPath = GooglePlayDownloader.GetMainOBBPath (expPath);
			log ("waiting mainPath " + mainPath);
	
		} while (mainPath == null);

		//if was not started

		if (!downloadStarted) {
			downloadStarted = true;
			string uri = "file://" + mainPath;
			log ("downloading " + uri);
			// Version 0 is the cache version passed to LoadFromCacheOrDownload for this file URL.
			WWW www = WWW.LoadFromCacheOrDownload (uri, 0);
			yield return www;

			if (www.error != null) {
				log ("wwww error " + www.error);

			} else {
				GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
				GooglePlayGames.PlayGamesPlatform.Activate ();
				LoadingScreen.DestroyInstance ();
                log("Downloading Completed Launching Game ");
                Application.LoadLevel (nextScene);

			
			
			}
		}
	}

}
