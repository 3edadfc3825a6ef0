// Stand-in for Unity Ads: a test-mode ad, always ready, that reports Finished at once. No ad is shown.
using System;

namespace UnityEngine.Advertisements {

	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		public static bool IsReady(string zoneId){ return true; }

		public static void Show(string zoneId, ShowOptions options){
			Debug.Log("Test ad shown: " + zoneId);
			if(options.resultCallback != null) options.resultCallback(ShowResult.Finished);
		}
	}
}
