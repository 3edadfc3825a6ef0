/*
 * Drives the settings window and the music and effects toggles. Opening and closing switch
 * GameController between the Menu and Settings states and swap HUD windows, showing the next
 * window 0.5 seconds after the other one is hidden. Each toggle flips its OptionButton flag and
 * shows the button's disabled sprite while the flag is off.
 */
using UnityEngine;

public class Settings : MonoBehaviour {

    public static Settings instance;

    public OptionButton musicButton;
    public OptionButton effectsButton;

	void Start () 
    {
        instance = this;
	}

    public void OnShowSettings()
    {
        // Opening works only from the Menu state, so clicks made in any other state are ignored.
        if (GameController.instance.gameState == GameController.GameState.Menu)
        {
            GameController.instance.gameState = GameController.GameState.Settings;
            HUDController.instance.HideMenuWindow();
            HUDController.instance.Invoke("ShowSettingsWindow", 0.5f);
        }
    }

    public void OnCloseSettings()
    {
        GameController.instance.gameState = GameController.GameState.Menu;
        HUDController.instance.OnHideSettingsWindow();
        
        HUDController.instance.Invoke("OnShowMenuWindow",0.5f);
    }

    public void OnClickMusicButton()
    {
        // The flag is read before it is flipped, so a true flag means music was playing and gets
        // paused.
        if(musicButton.enabled)
            AudioManager.instance.GetComponent<AudioSource>().Pause();
        else
            AudioManager.instance.GetComponent<AudioSource>().UnPause();

        musicButton.enabled = !musicButton.enabled;

        NGUITools.SetActive(musicButton.disabledSprite, !musicButton.enabled);
    }

    public void OnClickEffectsButton()
    {
        // Only the flag and its sprite change here; the flag's state is read elsewhere.
        effectsButton.enabled = !effectsButton.enabled;

        NGUITools.SetActive(effectsButton.disabledSprite, !effectsButton.enabled);
    }

    public void RateGame()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.sybevel.puzzlehopper");
    }
}

/// <summary>
/// Serializable so each button's flag and sprite can be set in the Inspector.
/// </summary>
[System.Serializable]
public class OptionButton
{
    public bool enabled;
    public GameObject disabledSprite;
}
