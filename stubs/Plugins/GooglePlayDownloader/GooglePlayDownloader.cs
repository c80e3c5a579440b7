// Stand-in for the Google Play OBB (expansion file) downloader plug-in. This machine has no external
// storage for expansion files, so there is no expansion path, no main OBB and nothing to fetch.
public static class GooglePlayDownloader
{
	/// <summary>Folder of the expansion files; null when there is no external storage.</summary>
	public static string GetExpansionFilePath()
	{
		return null;
	}

	/// <summary>Path of the main OBB file in the folder; null when it is not there.</summary>
	public static string GetMainOBBPath(string expansionFilePath)
	{
		return null;
	}

	/// <summary>Starts the download of the expansion files: nothing to download from here.</summary>
	public static void FetchOBB()
	{
	}
}
