// Stand-in for the fsrv client library (requests to the game's file storage and server). It reaches no
// network: a file download is answered from the local copy under Application.streamingAssetsPath when
// there is one, and fails otherwise. fsrvError is the error that the game's server client hands on.
using System.IO;
using BestHTTP;
using UnityEngine;

public enum fsrvErrorType
{
	ConnectionFailed,
	ServerError,
}

public class fsrvError
{
	public fsrvError(fsrvErrorType errorType, string message)
	{
		ErrorType = errorType;
		Message = message;
	}

	public fsrvErrorType ErrorType { get; private set; }

	public string Message { get; private set; }

	public override string ToString()
	{
		return ErrorType.ToString() + ": " + Message;
	}
}

public delegate void fsrvDownloadCallback(bool success, HTTPResponse response, params object[] args);

public class fsrvS3Request
{
	/// <summary>Fetches the stored file of that name and hands it to the callback with the given arguments.</summary>
	public void DownloadFile(string fileName, fsrvDownloadCallback callback, params object[] args)
	{
		string path = Path.Combine(Application.streamingAssetsPath ?? string.Empty, fileName);
		HTTPResponse response;
		bool success;
		if (File.Exists(path))
		{
			response = new HTTPResponse(200, "OK", File.ReadAllBytes(path));
			success = true;
		}
		else
		{
			response = new HTTPResponse(404, "Not Found", null);
			success = false;
		}
		if (callback != null)
		{
			callback(success, response, args);
		}
	}
}
