/*
 * Switches GameController between Playing and Pause and swaps the game UI for the pause window.
 */
using UnityEngine;

public class PauseManager : MonoBehaviour {

	public void OnPause ()
	{
		if (GameController.instance.gameState == GameController.GameState.Playing)
		{
			GameController.instance.gameState = GameController.GameState.Pause;
			HUDController.instance.OnHideGameUI(true); 
			// The pause window appears half a second after the game UI starts hiding.
			HUDController.instance.Invoke("OnShowPauseUI", 0.5f);
		}
	}

	public void OnContinue ()
	{
		// Time is restored before the Invoke below, because Invoke runs on scaled time and would
		// not fire while timeScale is 0.
		Time.timeScale = 1f;
		GameController.instance.gameState = GameController.GameState.Playing;
		HUDController.instance.OnHidePauseUI(); 
		HUDController.instance.Invoke("OnShowGameUI", 0.5f);
	}

	public void BackToMenu ()
	{
		Time.timeScale = 1f;
		HUDController.instance.OnHidePauseUI(); 
		GameController.instance.BackToMenuFromPause();
	}

	/// <summary>
	/// Freezes time only when the state is already Pause, so a call during play has no effect.
	/// </summary>
	public void PauseGame ()
	{
		if (GameController.instance.gameState == GameController.GameState.Pause)
		{
			Time.timeScale = 0;
		}
	}
}
