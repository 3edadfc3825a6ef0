/*
 * Shows and hides the game's NGUI panels by sliding them with TweenPosition, through
 * PlayForwardTweenOf to bring a panel in and PlayReverseTweenOf to send it back. Other scripts
 * reach it through the static instance, which Awake sets. It copies score, best score and apple
 * count from GameController into labels. Update refills the apple button over time, and
 * OnGiveApple empties it again. During the tutorial, TutorialRoutine brings in the controls and
 * four messages one step at a time, and moves on as currentTutorial advances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUDController : MonoBehaviour
{

	public static HUDController instance;

	public UILabel scoreLabel;
	public UILabel applesLabel;
	public GameObject scoreLabels;
	public UILabel finishScoreLabel;
	public TextMesh topScoreLabel;
	public List<GameObject> tweenTutorials;
	public GameObject settingsWindowBackButton;
	public GameObject settingsWindow;
	public GameObject pauseWindow;
	public GameObject pauseButton;
	public GameObject shopWindow;
	public GameObject shopInstructions;
	public GameObject gameTitle;
	public GameObject rotateButton;
	public GameObject applesButton;
	public GameObject playButton;
	public GameObject bottomButtons;
	public GameObject setPieceButton;
	public GameObject moveSidesButtons;
	public GameObject rotatePieceCollider;
	public GameObject nextPieceBackground;
	public GameObject tutorialScoreLabel;
	public GameObject newRecordLabel;
	public GameObject lostWindow;
	public GameObject continuePlayingButton;
	public GameObject banderaBestScore;
	public GameObject watchVideoButton;

	/// <summary>
	/// True once the apple button's fill has reached 1. Update stops filling while it is set, and
	/// OnGiveApple clears it.
	/// </summary>
	public bool appleReady;
	/// <summary>
	/// This is a rate, not a duration: Update adds it to fillAmount once per second of play, so a
	/// fill from 0 takes about 5 seconds.
	/// </summary>
	private float appleButtonFillDuration = 0.2f; 

	/// <summary>
	/// Tutorial step counter. OnGiveApple increments it during the tutorial, and TutorialRoutine
	/// increments it after each message.
	/// </summary>
	public int currentTutorial = 0;
	/// <summary>
	/// TutorialRoutine reads indexes 0 to 3, so this list needs at least four entries.
	/// </summary>
	public List<MessageBehaviour> messages;

	void Awake()
	{
		instance = this;
		
		
	}

	void Start ()
	{
		OnShowMenuWindow();
	}
	
	/// <summary>
	/// Hides the rotate button only when the current piece is square and every cell is filled,
	/// because such a piece looks the same after rotation. For example, a 2x2 of all ones hides the
	/// button, while a 2x2 with one empty cell, or any 2x3, shows it.
	/// </summary>
	public void UpdateRotateButton ()
	{
		PieceBehaviour currentPiece = GridController.instance.currentPiece;

		bool isSquare = true; 

		if (currentPiece.columnSize == currentPiece.rowSize)
		{
			for (int i = 0; i < currentPiece.columnSize; i++)
			{
				for (int j = 0; j < currentPiece.rowSize; j++)
				{
					if (currentPiece.array[i,j] == 0) 
						isSquare = false; 
				}
			}
		}
		else 
		{
			isSquare = false; 
		}

		NGUITools.SetActive(rotateButton, !isSquare);
	}

	public void ShowNewRecordLabel ()
	{
		NGUITools.SetActive(newRecordLabel, true);
		newRecordLabel.GetComponent<TweenPosition>().enabled = true;
		newRecordLabel.GetComponent<TweenPosition>().ResetToBeginning();
		newRecordLabel.GetComponent<TweenPosition>().Play();
	}

	/// <summary>
	/// Activates every tutorial object and replays its TweenAlpha from the start, so each one must
	/// carry a TweenAlpha.
	/// </summary>
	public void SetActiveTutorials ()
	{
		foreach (GameObject go in tweenTutorials)
		{
			NGUITools.SetActive(go, true);
		}

		foreach (GameObject go in tweenTutorials)
		{
			NGUITools.SetActive(go, true);
			go.GetComponent<TweenAlpha>().enabled = true;
			go.GetComponent<TweenAlpha>().ResetToBeginning();
			go.GetComponent<TweenAlpha>().Play();
		}
	}

	#region Score
	public void UpdateScore (){
		
		scoreLabel.text = GameController.instance.score.ToString(); 

	}

	public void UpdateBestScore ()
	{
		topScoreLabel.text = GameController.instance.bestScore.ToString();
	}
	#endregion

	#region Menu
	/// <summary>
	/// The video button is not tweened here. CheckVideo decides about it half a second later.
	/// </summary>
	public void OnShowMenuWindow (){
		PlayForwardTweenOf(playButton);
		PlayForwardTweenOf(bottomButtons);
		PlayForwardTweenOf(gameTitle);

		SocialManager.instance.UpdateButton();

		Invoke("CheckVideo", 0.5f);
	}

	

	public void HideMenuWindow (){
		PlayReverseTweenOf(gameTitle);
		PlayReverseTweenOf(playButton);
		PlayReverseTweenOf(bottomButtons);
		if (watchVideoButton.activeSelf)
			PlayReverseTweenOf(watchVideoButton);
	}

	/// <summary>
	/// When no rewarded video is ready, the button is deactivated. HideMenuWindow reverses the
	/// button only while it is active, so a button that never slid in is not tweened out.
	/// </summary>
	public void CheckVideo ()
	{
		if (UnityAdsHelper.isReady("rewardedVideoZone"))
			PlayForwardTweenOf(watchVideoButton);
		else
			NGUITools.SetActive(watchVideoButton, false);
	}

	public void OnStartGame (){
		HideMenuWindow ();
		// Resets the apple button to empty. While the tutorial is playing, this also advances
		// currentTutorial.
		OnGiveApple();
	}
	#endregion

	#region Shop
	public void ShowShopUI (){
		PlayForwardTweenOf (shopWindow);
	}

	public void HideShopUI (){
		PlayReverseTweenOf (shopWindow);
	}
	#endregion

	#region Game
	/// <summary>
	/// Outside the tutorial, all controls slide in at once. In the tutorial, TutorialRoutine
	/// reveals them one step at a time instead.
	/// </summary>
	public void OnShowGameUI (){

		if (!GameController.instance.tutorialPlayTime)
		{
			PlayForwardTweenOf (setPieceButton);
			PlayForwardTweenOf (moveSidesButtons);
			PlayForwardTweenOf(applesButton);
			nextPieceBackground.SetActive (true);
			NGUITools.SetActive (scoreLabels, true);
			PlayForwardTweenOf(pauseButton);
		}
		else 
		{
			// Play Tutorial 
			StartCoroutine("TutorialRoutine");
		}

	}

	public void OnHideGameUI (bool onPause){
		PlayReverseTweenOf(setPieceButton);
		PlayReverseTweenOf(moveSidesButtons);
		PlayReverseTweenOf(applesButton);
		// When pausing, the next-piece background and score labels stay visible behind the pause
		// window.
		if (!onPause)
		{
			nextPieceBackground.SetActive (false);
			NGUITools.SetActive (scoreLabels, false);
		}
		PlayReverseTweenOf(pauseButton);
		// The rotate button is switched off directly rather than tweened. UpdateRotateButton is
		// what turns it back on.
		NGUITools.SetActive(rotateButton, false);
		
	}

	public void OnShowPauseUI (){
		PlayForwardTweenOf(pauseWindow);
	}

	public void OnHidePauseUI (){
		PlayReverseTweenOf(pauseWindow);
	}

	/// <summary>
	/// go must carry a TweenPosition. The object is activated first and the tween is reset to its
	/// from value, so the slide-in always starts from the same pose.
	/// </summary>
	public void PlayForwardTweenOf (GameObject go){
		NGUITools.SetActive(go, true);
		go.GetComponent<TweenPosition>().enabled = true;
		go.GetComponent<TweenPosition>().value = go.GetComponent<TweenPosition>().from;
		go.GetComponent<TweenPosition>().Play();
	}

	/// <summary>
	/// The tween plays back from its current value without a reset, and the object stays active
	/// afterwards.
	/// </summary>
	public void PlayReverseTweenOf (GameObject go) {
		NGUITools.SetActive(go, true);
		go.GetComponent<TweenPosition>().enabled = true;
		go.GetComponent<TweenPosition>().PlayReverse();
	}

	#region Lost 
	public void OnShowGameLostWindow (){
		PlayForwardTweenOf(lostWindow);
		PlayForwardTweenOf(continuePlayingButton);

		// The final score is read from Controller2D.mScore, not from the GameController.score that
		// UpdateScore shows.
		finishScoreLabel.text = Controller2D.instance.mScore.ToString();
		NGUITools.SetActive(tutorialScoreLabel, GameController.instance.tutorialPlayTime);
	}

	public void OnHideGameLostWindow () {
		PlayReverseTweenOf(lostWindow);
		PlayReverseTweenOf(continuePlayingButton);
		NGUITools.SetActive(newRecordLabel, false);
		banderaBestScore.SetActive(false);
		NGUITools.SetActive(tutorialScoreLabel, false);
	}
	#endregion
	#endregion

	#region Settings
	public void ShowSettingsWindow (){
		PlayForwardTweenOf(settingsWindow);
		PlayForwardTweenOf(settingsWindowBackButton);
	}

	public void OnHideSettingsWindow (){
		PlayReverseTweenOf(settingsWindow);
		PlayReverseTweenOf(settingsWindowBackButton);
	}
	#endregion

	#region Apple
	public void UpdateApples (){
		applesLabel.text = "x " + GameController.instance.appleCount.ToString();
	}

	/// <summary>
	/// Fills the apple button while it is not ready and at least one apple is held. Only at a full
	/// fill does the collider come back on, which makes the button pressable.
	/// </summary>
	void Update ()
	{
		if (!appleReady && GameController.instance.appleCount > 0) 
		{
			applesButton.GetComponent<UISprite>().fillAmount += Time.deltaTime * appleButtonFillDuration;

			if (applesButton.GetComponent<UISprite>().fillAmount == 1)
			{
				appleReady = true;
				applesButton.GetComponent<BoxCollider>().enabled = true;
			}
		}
	}

	/// <summary>
	/// Empties the button and turns off its collider, so it cannot be pressed again until Update
	/// has refilled it.
	/// </summary>
	public void OnGiveApple (){

		if (GameController.instance.tutorialPlayTime) 
		{
			currentTutorial++;
		}
		applesButton.GetComponent<UISprite>().fillAmount = 0;
		applesButton.GetComponent<BoxCollider>().enabled = false;
		appleReady = false;
	}
	#endregion

	public void SetFlag (Vector3 position)
	{
		banderaBestScore.SetActive(true);
		banderaBestScore.transform.position = position;
	}
	/// <summary>
	/// Tutorial timeline: after 4 s the apple button and message 0 appear; once an apple is given,
	/// blocks spawn and message 1 shows for 8 s; then the side buttons and message 2 appear for 8
	/// s; finally the normal game UI and message 3 appear.
	/// </summary>
	public IEnumerator TutorialRoutine ()
	{
		yield return new WaitForSeconds(4);

		SmoothCamera.instance.StartCoroutine("TutorialBehaviour");
		
		PlayForwardTweenOf(applesButton);
		messages[0].ShowTutorialMessage();

		// Checks once per frame until OnGiveApple moves currentTutorial off the GiveApple step.
		while (currentTutorial == (int)TutorialBlock.TutorialStep.GiveApple)
		{
			yield return null;
		}
		messages[0].HideTutorialMessage();
		currentTutorial++;

		yield return new WaitForSeconds(3);
		GridController.instance.CreateBlocksTowardsCharacter();
		messages[1].ShowTutorialMessage();
		yield return new WaitForSeconds(8);
		messages[1].HideTutorialMessage();
		currentTutorial++;

		PlayForwardTweenOf(moveSidesButtons);
		yield return new WaitForSeconds(1);
		messages[2].ShowTutorialMessage();
		
		yield return new WaitForSeconds(8);
		messages[2].HideTutorialMessage();
		currentTutorial++;

		GridController.instance.OnFinishTutorial();
		// The landing preview is drawn explicitly here, because UpdatePiece only draws it once
		// GameController.tutorialCompleted is set.
		GridController.instance.currentPiece.UpdatePiecePrevisualization();
		PlayForwardTweenOf(setPieceButton);
		nextPieceBackground.SetActive (true);
		GameController.instance.OnFinishTutorial();
		NGUITools.SetActive (scoreLabels, true);

		yield return new WaitForSeconds(1);
		messages[3].ShowTutorialMessage();
		yield return new WaitForSeconds(8);
		messages[3].HideTutorialMessage();
	}

}
