/*
 * Shows the leaderboard button only while the local user is signed in, and reports scores to the
 * leaderboard ID, logging each result.
 */
using UnityEngine;

public class SocialManager : MonoBehaviour {

	public static SocialManager instance;

	public GameObject leaderboardButton;
	public string leaderboardID;

	void Awake(){
		instance = this;
	}

	public void UpdateButton(){
		NGUITools.SetActive(leaderboardButton, Social.localUser.authenticated);
	}

	public void ReportScore(int score){
		Social.ReportScore(score, leaderboardID, success => Debug.Log("Report score " + score + ": " + success));
	}
}
