/*
 * Holds the game state and per-run counters, keeps the best score and tutorial flag in
 * PlayerPrefs, and moves the game between Menu, Playing, Lost and Shop by calling the HUD, grid,
 * details, camera and shop singletons. Awake resets counters and loads saved values, and Start
 * shows the menu. A run starts only from Menu by activating the character, whose Controller2D then
 * calls AddScore each step and OnLost on failure. OnLost sends OneSignal tags, and the restart and
 * back-to-menu paths reset grid, details and camera and return to Menu.
 */
using UnityEngine;

public class GameController : MonoBehaviour {
  
	private const string scoreKey = "bestScore";
	private const string tutorialKey = "tutorialDone";
  private const string applesKey = "applesCount";
  
  public enum GameState{ Menu, Playing, Pause, Lost, Settings, Shop };
  public static GameController instance;
  public GameState gameState;
	public GameObject character;
  public int appleCount;
  public int usedAppleCount;
  
  public int bestScore;
  public int score;
  
	public int playTimes;
	public int premmiumPlayTimes;
	
	public bool tutorialCompleted;
	public bool tutorialPlayTime;
  
  void Awake(){
    instance = this;
    appleCount = 0;
    score = 0;
		playTimes = 0;
		premmiumPlayTimes = 0;
    usedAppleCount = 0;
		LoadTutorial();
    LoadBestScore();
  }
  
  void Start(){
		OneSignal.SendTag("playTimes", "0");
		OneSignal.SendTag("premmiumPlayTimes", "0");
    gameState = GameState.Menu;
    HUDController.instance.UpdateBestScore();
  }
  
	[ContextMenu("RemoveData")]
	public void RemoveData(){
		PlayerPrefs.DeleteAll ();
	}
	
  public void LoadBestScore(){
    // A missing key is written as 0, so later reads find it.
    if(PlayerPrefs.HasKey(scoreKey)){
      bestScore = PlayerPrefs.GetInt(scoreKey);
    }else{
      bestScore = 0;
      PlayerPrefs.SetInt(scoreKey, bestScore);
    }
  }
	public void LoadTutorial(){
		if(PlayerPrefs.HasKey(tutorialKey)){
			// Only a stored 1 counts as completed.
			tutorialCompleted = PlayerPrefs.GetInt(tutorialKey) == 1 ? true : false;
		}else{
			tutorialCompleted = false;
			PlayerPrefs.SetInt(tutorialKey, 0);
		}
	}
  
  public void SaveScore(){
    // Every finished score is reported; only a strictly higher one replaces the best, shows the
    // new-record label and is saved.
    SocialManager.instance.ReportScore(score);
    if(score > bestScore){
      bestScore = score;
      HUDController.instance.UpdateBestScore();
      HUDController.instance.ShowNewRecordLabel();
      PlayerPrefs.SetInt(scoreKey, bestScore);
    }
  }
  
  public void LoadApples(){
    if(PlayerPrefs.HasKey(scoreKey)){
      appleCount = PlayerPrefs.GetInt(applesKey);
    }else{
      appleCount = 0;
      PlayerPrefs.SetInt(applesKey, appleCount);
    }
  }
  
  public void SaveApples(){
    PlayerPrefs.SetInt(applesKey, appleCount);
  }
	
  public void AddScore(){
    score++;
    HUDController.instance.UpdateScore();
    // Skin unlocks are skipped during a tutorial run.
    if(!tutorialPlayTime){
      ShopManager.instance.CheckUnlockSkin(score);
    }
  }
  
  public void OnLost(){
    // Tutorial runs are not saved or reported.
    if(!tutorialPlayTime){
      SaveScore();
    }
		// The tags go out before usedAppleCount is reset, so they carry this run's values.
		OneSignal.SendTag("playTimes", playTimes.ToString());
		OneSignal.SendTag("premmiumPlayTimes", premmiumPlayTimes.ToString());
    OneSignal.SendTag("lastScore", score.ToString());
    OneSignal.SendTag(scoreKey, bestScore.ToString());
    OneSignal.SendTag("usedAppleCountLastPlayTime", usedAppleCount.ToString());
    // The character stays visible for one second before UpdateLostUI hides it and opens the lost
    // window.
    Invoke("UpdateLostUI", 1);
    gameState = GameState.Lost;
    usedAppleCount = 0;    
    GridController.instance.OnLost();
    GridController.instance.currentPiece.RemovePiece();
    HUDController.instance.OnHideGameUI(false);
    AudioManager.instance.PlayClip("gameLost");
    
  }
  
  public void UpdateLostUI(){
    character.SetActive(false);
    HUDController.instance.OnShowGameLostWindow();
  }
	
	public void OnFinishTutorial(){
		OneSignal.SendTag("tutorialCompleted", "true");
		PlayerPrefs.SetInt(tutorialKey, 1);
		tutorialCompleted = true;
	}
  
  public void BackToMenuFromPause(){

    gameState = GameState.Menu;
    character.SetActive(false);
    score = 0;
    // The menu appears after 0.5 s, while grid, details and camera reset at once.
    HUDController.instance.Invoke("OnShowMenuWindow", 0.5f);
    HUDController.instance.nextPieceBackground.SetActive(false);
    DetailsManager.instance.OnResetGame();
    GridController.instance.OnRestartGame();
    SmoothCamera.instance.SetInitCamera();
  }
  
  public void OnRestartGameButton(){    
    gameState = GameState.Menu;
    HUDController.instance.OnHideGameLostWindow();
    score = 0;
    HUDController.instance.Invoke("OnShowMenuWindow", 0.5f);
    DetailsManager.instance.OnResetGame();
    GridController.instance.OnRestartGame();
    SmoothCamera.instance.SetInitCamera();
    // Shows the shop's new-content marker when something was unlocked.
    if(ShopManager.instance.unlockedContent){
      NGUITools.SetActive(ShopManager.instance.newContent, true);
    }
  }
  
	public void OnStartGame(){	
    // Ignored outside Menu, so a repeated tap doesn't start a second run.
    if(gameState != GameController.GameState.Menu) return;
		playTimes++;
    character.SetActive(true);
    
		// Each normal run starts with one apple.
		appleCount = 1;
    HUDController.instance.UpdateApples();
		HUDController.instance.OnStartGame();
		gameState = GameState.Playing;
		if(!tutorialCompleted){
			tutorialPlayTime = true;			
		}else{
			tutorialPlayTime = false;
		}
    
    // The grid starts 0.5 s after the HUD switches to the game.
    Invoke("UpdateGameUI", 0.5f);
	}
  
  public void OnStartGameWithVideo(){
    if(gameState != GameController.GameState.Menu) return;
		if(!tutorialCompleted){
			tutorialPlayTime = true;			
		}else{
			tutorialPlayTime = false;
		}
    // Without a ready ad nothing starts and the HUD's CheckVideo takes over; appleCount is not
    // changed here.
    if(UnityAdsHelper.isReady("rewardedVideoZone")){
      character.SetActive(true);
      HUDController.instance.UpdateApples();
      HUDController.instance.OnStartGame();        
      gameState = GameState.Playing;
      UnityAdsHelper.ShowAd("rewardedVideoZone", true);
			premmiumPlayTimes++;
      Invoke("UpdateGameUI", 0.5f);
    }else{
      HUDController.instance.CheckVideo();
    }    
  } 
  
  public void UpdateGameUI(){
    HUDController.instance.OnShowGameUI();  
    GridController.instance.OnStartGame();
  }
  
  public void OnTakeApple(){
    appleCount++;
    HUDController.instance.UpdateApples();
  }
  
  public void GiveApple(){
    // Ignored while an apple is being eaten; usedAppleCount feeds the OnLost tag.
    if(Controller2D.instance.eatingApple) return;
    appleCount--;    
    usedAppleCount++;
    HUDController.instance.UpdateApples();
    HUDController.instance.OnGiveApple();
    Controller2D.instance.OnGiveApple();    
  }
  
  public void OnVideoWatched(){
    // Sets the count to five rather than adding.
    appleCount = 5;
    HUDController.instance.UpdateApples();    
  }
  
  public void OnVideoFailed(){
    
  }  
  
  public void OnVideoSkipped(){
    
  }
  
  public void ShowShopUI(){
    gameState = GameState.Shop;
    HUDController.instance.HideMenuWindow();
    // The shop UI opens 0.5 s after the menu hides.
    ShopManager.instance.Invoke("ShowUI", 0.5f);
  }  
}
