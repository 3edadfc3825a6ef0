/*
 * Checks and shows Unity Ads for a zone; with handleCallbacks set, the ad's result goes to
 * GameController's watched, skipped or failed handler, and otherwise it is ignored.
 */
using UnityEngine.Advertisements;

public class UnityAdsHelper {

	public static bool isReady(string zone){
		return Advertisement.IsReady(zone);
	}

	public static void ShowAd(string zone, bool handleCallbacks){
		ShowOptions options = new ShowOptions();
		if(handleCallbacks){
			options.resultCallback = HandleShowResult;
		}
		Advertisement.Show(zone, options);
	}

	static void HandleShowResult(ShowResult result){
		switch(result){
			case ShowResult.Finished:
				GameController.instance.OnVideoWatched();
				break;
			case ShowResult.Skipped:
				GameController.instance.OnVideoSkipped();
				break;
			case ShowResult.Failed:
				GameController.instance.OnVideoFailed();
				break;
		}
	}
}
