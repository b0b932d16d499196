// Stand-in of the ad service: ready once initialised; Show prints what it shows and reports the
// result that `result` names (Finished unless a test asks for another).
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static bool initialized;
		public static ShowResult result = ShowResult.Finished;

		internal static void reset()
		{
			initialized = false;
			result = ShowResult.Finished;
		}

		public static void Initialize(string gameId) => initialized = true;
		public static bool IsReady() => initialized;
		public static bool IsReady(string placementId) => initialized;
		public static void Show() => Show("interstitial", null);
		public static void Show(ShowOptions showOptions) => Show("video", showOptions);

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Debug.Log("Advertisement.Show " + placementId + ": " + result);
			showOptions?.resultCallback?.Invoke(result);
		}
	}
}
