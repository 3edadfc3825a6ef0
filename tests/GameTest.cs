using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the host does, with its own PlayerPrefs file, an empty store and no tags.
public abstract class GameTest {

	protected StringWriter log = new StringWriter();

	protected GameTest(){
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "puzzle-hopper-test-" + Path.GetRandomFileName());
		GoogleIAB.purchases.Clear();
		GoogleIAB.skus.Clear();
		GoogleIAB.purchasesSucceed = false;
		OneSignal.tags.Clear();
		Time.timeScale = 1;
		Input.touches = new Touch[0];
		Scenes.cameraType = SmoothCamera.CameraType.Buttons;
		Scenes.Register();
		Console.SetOut(log);
	}

	protected static GridController Grid { get { return GridController.instance; } }
	protected static GameController Game { get { return GameController.instance; } }
	protected static Controller2D Character { get { return Controller2D.instance; } }

	protected static string Do(string command){
		return Program.Execute(command);
	}

	protected static void Start(bool tutorialDone = true){
		if(tutorialDone) PlayerPrefs.SetInt("tutorialDone", 1);
		Application.LoadLevel(0);
		Player.Run(1);
	}

	// A game after the tutorial, on ground that stays flat.
	protected static void Play(){
		Start();
		Grid.vanishChance = 0;
		Grid.appleChance = 0;
		Do("click playButton");
		Player.Run(1);
	}

	protected static int Top(int x){
		int top = -1;
		for(int y = 0; y < Grid.tamY; y++){
			if(Grid.columns[x].blocks[y].busy) top = y;
		}
		return top;
	}

	protected static void SetTop(int x, int top){
		for(int y = 0; y < Grid.tamY; y++) Grid.columns[x].blocks[y].busy = y <= top;
		Grid.OnRecalculateTextureInRange(x, 1);
	}

	// Frames until done, for a minute at most.
	protected static void RunUntil(Func<bool> done){
		for(int i = 0; i < 3600 && !done(); i++) Player.Frame();
	}

	// A hole two deep just ahead of the character, then the game runs until it is lost.
	protected static void Lose(){
		SetTop(Character.columnID + 2, 2);
		RunUntil(() => Game.gameState == GameController.GameState.Lost);
		Player.Run(1.5f);
	}
}
