/*
 * Loads the scene at build index 1 about 0.1 seconds after Start.
 */
using UnityEngine;

public class SceneLoader : MonoBehaviour {
	
	void Start () {
        Invoke("StartGame",0.1f);
	}

    public void StartGame()
    {
        Application.LoadLevel(1);
    }
}
