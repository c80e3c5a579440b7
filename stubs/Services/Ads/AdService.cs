// Stand-in for the advertising networks' SDK. It has no ad to show: every request is answered as
// not filled, and the requests are counted.
namespace ServiceStandIns
{
	public static class AdService
	{
		public static int Requests { get; private set; }

		/// <summary>Returns whether an ad was shown.</summary>
		public static bool Show(string location)
		{
			Requests++;
			return false;
		}
	}
}
