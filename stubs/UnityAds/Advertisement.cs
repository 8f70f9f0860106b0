// Stand-in for the Unity Ads package (UnityEngine.Advertisements): a rewarded video is ready once initialized and is always watched to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId, bool testMode = false)
		{
			isInitialized = true;
		}

		public static bool IsReady(string placementId = null)
		{
			return isInitialized;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			ShowResult result = isInitialized ? ShowResult.Finished : ShowResult.Failed;
			Debug.Log("Unity Ads: video " + placementId + " shown: " + result);
			if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(result);
		}
	}
}
