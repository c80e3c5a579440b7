// Stand-in for BestHTTP (HTTP client for Unity): only the response that a download hands to its
// callback. No request goes out from here; see fsrvS3Request in fsrv/fsrv.cs.
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		public HTTPResponse(int statusCode, string message, byte[] data)
		{
			StatusCode = statusCode;
			Message = message;
			Data = data;
		}

		public int StatusCode { get; private set; }

		public string Message { get; private set; }

		public byte[] Data { get; private set; }

		public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }

		public string DataAsText { get { return Data != null ? Encoding.UTF8.GetString(Data) : null; } }
	}
}
