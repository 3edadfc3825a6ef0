/*
 * Drives the game end to end through the host's text commands. Each test gets a fresh game from
 * the GameTest constructor and Start or Play, then sends click, drag and wait commands and
 * searches the returned screen dumps for element names and attribute values. Player.Run and
 * RunUntil advance frames between commands, and the assertions read the static controller
 * instances directly. Those instances are replaced when a scene loads, so a reference taken before
 * a restart or reload is compared with the new one rather than reused.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job of the game, driven through the host's commands.
public class JobTests : GameTest {

	[Fact]
	public void StartShowsTheMenuWithTheBestScore(){
		// The best score is saved before Start so the menu built on load can read it back.
		PlayerPrefs.SetInt("bestScore", 12);
		Start();
		string screen = Do("wait 0.5");
		foreach(string shown in new[] { "bestScore=\"12\"", "title=\"PUZZLE HOPPER\"", "playButton", "watchVideoButton", "settingsButton", "shopButton" }){
			Assert.Contains(shown, screen);
		}
		// Starting alone registers the notification handler; no click is needed.
		Assert.NotNull(OneSignal.handler);
	}

	[Fact]
	public void PlayRollsTheCharacterAndCountsColumns(){
		Start();
		Do("click playButton");
		// Right after the click, before any frame runs, the character is on column 1 and holds one
		// apple.
		Assert.Equal(1, Character.columnID);
		Assert.Equal(1, Game.appleCount);
		string screen = Do("wait 3");
		Assert.True(Game.score >= 3);
		// Score counts the columns passed since column 1: a character on column 5 has a score of
		// 4.
		Assert.Equal(Character.columnID - 1, Game.score);
		Assert.Contains("score=\"" + Game.score + "\"", screen);
	}

	[Fact]
	public void PieceMovesWithTheCameraAndBecomesGround(){
		Play();
		PieceBehaviour piece = Grid.currentPiece;
		int column = piece.columnID;
		Do("click rightButton");
		Player.Run(0.5f);
		Assert.Equal(column + 1, piece.columnID);
		// The camera settles on the left edge of the piece's new column: the block's centre minus
		// half a block width, compared to two decimals.
		Assert.Equal(Grid.columns[column + 1].blocks[0].position.x - Grid.blockSize.x / 2, Camera.main.transform.position.x, 2);
		// Preview positions are copied before the set, because setting turns the piece into ground
		// and replaces currentPiece.
		List<Vector3> preview = piece.prev_pieces.ConvertAll(t => t.position);
		Do("click setPieceButton");
		Player.Run(1);
		Assert.NotEmpty(preview);
		foreach(Vector3 p in preview){
			// World positions map back to grid indices by dividing by the block size and rounding,
			// so x 3.0 with a block width of 1 is column 3.
			Block block = Grid.columns[Mathf.RoundToInt(p.x / Grid.blockSize.x)].blocks[Mathf.RoundToInt(p.y / Grid.blockSize.y)];
			Assert.True(block.busy);
			Assert.True(block.sprite.GetComponent<BoxCollider2D>().enabled);
		}
		Vector3 top = preview.OrderBy(p => p.y).Last();
		// The top block of the column under the highest preview cell now shows the terrain's grass
		// sprite.
		Assert.Same(Grid.currentTerrain.grass, Grid.columns[Mathf.RoundToInt(top.x / Grid.blockSize.x)].blocks[Top(Mathf.RoundToInt(top.x / Grid.blockSize.x))].sprite.GetComponent<SpriteRenderer>().sprite);
		Assert.Contains(Player.objects, go => go.name == "landing_effect" && go.activeSelf);
		piece = Grid.currentPiece;
		// The next piece appears in the column the last one was moved to.
		Assert.Equal(column + 1, piece.columnID);
		// A drag from y 500 to y 200 in screen coordinates is a swipe down, which finishes the
		// piece.
		Do("drag 640 500 640 200");
		Player.Run(1);
		Assert.Equal(PieceBehaviour.PieceState.Finished, piece.pState);
		Assert.NotSame(piece, Grid.currentPiece);
	}

	[Fact]
	public void TerrainVanishesAndApplesAppearAhead(){
		Play();
		// With a vanish chance of 1, the column vanishDistance ahead of the character sinks from
		// the flat top of 4 to 2.
		Grid.vanishChance = 1;
		int ahead = Character.columnID + Grid.vanishDistance;
		Player.Run(0.8f);
		Assert.Equal(2, Top(ahead));
		Grid.vanishChance = 0;
		Grid.appleChance = 1;
		// The target column is worked out again because the character has moved on.
		ahead = Character.columnID + Grid.vanishDistance;
		Player.Run(0.8f);
		Assert.True(Grid.columns[ahead].hasApple);
		// The apple sits in row 5, one above the flat ground.
		Assert.Equal(Grid.columns[ahead].blocks[5].position, Grid.columns[ahead].apple.transform.position);
	}

	[Fact]
	public void ApplesAreTakenAndGivenToEat(){
		Play();
		int x = Character.columnID + 2;
		// The apple flag only shows once the column is redrawn.
		Grid.columns[x].hasApple = true;
		Grid.OnRecalculateTextureInRange(x, 1);
		// Passing the column takes the apple, which raises the count from 1 to 2.
		Assert.Contains("apples=\"x 2\"", Do("wait 2.5"));
		Assert.False(Grid.columns[x].hasApple);
		Do("wait 2.5");
		Do("click applesButton");
		// Clicking applesButton feeds one apple and leaves 1.
		Assert.Equal(1, Game.appleCount);
		Assert.Contains("appleTimer=", Do("wait 1"));
		int column = Character.columnID;
		Player.Run(3.5f);
		// While it eats, the character stays in its column even though frames keep running.
		Assert.Equal(column, Character.columnID);
		Assert.StartsWith("bite", AudioManager.instance.source.lastClip.name);
		Player.Run(2);
		Assert.False(Character.eatingApple);
		Assert.True(Character.columnID > column);
	}

	[Fact]
	public void LosingShowsTheScoreSavesItAndReturnsToTheMenu(){
		Play();
		// Lose digs a hole ahead of the character and runs frames until the game is lost.
		Lose();
		int score = Game.score;
		string screen = Do("wait 0.5");
		Assert.Contains("finishScore=\"" + score + "\"", screen);
		Assert.Contains("newRecord=", screen);
		// The preferences start empty, so any finishing score beats them and is saved.
		Assert.Equal(score, PlayerPrefs.GetInt("bestScore"));
		// The score report attempt is written to the log with a False result.
		Assert.Contains("Report score " + score + ": False", log.ToString());
		Assert.Equal(score.ToString(), OneSignal.tags["lastScore"]);
		Do("click continuePlayingButton");
		Assert.Contains("playButton", Do("wait 1.5"));
		// Back at the menu, every column is reset to the flat top of 4.
		Assert.All(Grid.columns, c => Assert.Equal(4, Top(c.id)));
		// A wait of 0 dumps the screen without advancing time.
		Assert.Contains("bestScore=\"" + score + "\"", Do("wait 0"));
	}

	[Fact]
	public void RestartReloadsTheGameScene(){
		Play();
		Lose();
		GridController before = Grid;
		Do("click restartButton");
		// Restart loads the scene again, so the grid instance is a new object.
		Assert.NotSame(before, Grid);
		Assert.Contains("playButton", Do("wait 1"));
	}

	[Fact]
	public void PauseStopsTimeOnceShownAndContinues(){
		Play();
		Do("click pauseButton");
		Player.Run(0.4f);
		// Pausing does not stop time at once; 0.4 seconds later it still runs at scale 1.
		Assert.Equal(1, Time.timeScale);
		string screen = Do("wait 1");
		Assert.Contains("pauseWindow", screen);
		Assert.DoesNotContain("setPieceButton", screen);
		// Time stops only once the pause window is shown.
		Assert.Equal(0, Time.timeScale);
		int column = Character.columnID;
		Player.Run(2);
		Assert.Equal(column, Character.columnID);
		Do("click continueButton");
		Assert.Equal(1, Time.timeScale);
		Assert.Contains("setPieceButton", Do("wait 1.5"));
		Assert.True(Character.columnID > column);
		Do("click pauseButton");
		Do("wait 1");
		Do("click menuButton");
		Assert.Contains("playButton", Do("wait 1.5"));
		// Leaving for the menu hides the character.
		Assert.False(Game.character.activeSelf);
	}

	[Fact]
	public void SettingsTurnMusicAndEffectsOffAndRate(){
		Start();
		Do("click settingsButton");
		Do("wait 1");
		Assert.Contains("musicOff", Do("click musicButton"));
		// Music off pauses the audio source, and the click's screen dump shows musicOff.
		Assert.True(AudioManager.instance.source.paused);
		Do("click effectsButton");
		AudioManager.instance.PlayClip("jump");
		// With effects off, a clip played afterwards gets a volume of 0.
		Assert.Equal(0, AudioManager.instance.source.lastVolume);
		Do("click rateButton");
		// The rate button's page request only appears in the log.
		Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.sybevel.puzzlehopper", log.ToString());
		Do("click settingsBackButton");
		Assert.Contains("playButton", Do("wait 1.5"));
	}

	[Fact]
	public void ShopPicksASkinForTheCharacter(){
		Start();
		ShopManager shop = ShopManager.instance;
		// Every item is unlocked so that every skin object is shown.
		shop.items.ForEach(i => i.unlocked = true);
		// Column 10 is lowered to 2 before the shop opens; the assertion on Top(10) shows that
		// opening the shop puts it back to 4.
		SetTop(10, 2);
		Do("click shopButton");
		string screen = Do("wait 2");
		Assert.Contains("skinName=\"Hopper\"", screen);
		Assert.All(shop.items, i => Assert.True(i.trans.gameObject.activeSelf));
		// Each item stands on the ground surface: the bottom of block row 5, which is the top of
		// the flat ground.
		Assert.All(shop.items, i => Assert.Equal(Grid.columns[5].blocks[5].position.y - Grid.blockSize.y / 2, i.trans.position.y, 2));
		Assert.Equal(4, Top(10));
		Assert.Equal(shop.targetZoom, Camera.main.orthographicSize);
		// Dragging leftwards from x 900 to x 300 moves the selection off the first item.
		Do("drag 900 300 300 300");
		ShopItem picked = shop.selectedItem;
		Assert.NotSame(shop.items[0], picked);
		Assert.Contains("skinName=\"" + picked.name + "\"", Do("wait 1"));
		Do("click skinPlayButton");
		Assert.Contains("playButton", Do("wait 2"));
		Do("click playButton");
		Assert.Same(picked.skinSprite, Game.character.GetComponent<SpriteRenderer>().sprite);
	}

	[Fact]
	public void ScoreUnlocksASkin(){
		Play();
		// After 7.5 seconds of running, the score has reached the unlock score of item 1.
		Player.Run(7.5f);
		ShopItem brick = ShopManager.instance.items[1];
		Assert.True(brick.unlocked);
		Assert.Contains("unlockedSkin=\"Brick\"", Do("wait 0"));
		// The saved skins string now holds item 1 in the id-then-".1." form that the purchase test
		// also checks.
		Assert.Contains("1.1.", PlayerPrefs.GetString("skins"));
		// No unlock window appears during play.
		Assert.DoesNotContain("unlockSkinWindow", Do("wait 2"));
		Lose();
		Do("click continuePlayingButton");
		// The unlock is announced at the menu after losing, as newContent.
		Assert.Contains("newContent", Do("wait 1.5"));
	}

	[Fact]
	public void TutorialRunsOnceToItsEnd(){
		// Passing false leaves tutorialDone unset, so the tutorial runs.
		Start(false);
		Grid.vanishChance = 1;
		Grid.appleChance = 1;
		Do("click playButton");
		Assert.Contains("messageBody1=", Do("wait 5.5"));
		// before the set-piece step a swipe down leaves the piece where it is
		Do("drag 640 500 640 200");
		// The piece is still rotating, so the swipe had no effect.
		Assert.Equal(PieceBehaviour.PieceState.Rotating, Grid.currentPiece.pState);
		Do("click applesButton");
		HUDController hud = HUDController.instance;
		RunUntil(() => hud.currentTutorial > (int)TutorialBlock.TutorialStep.Vanish);
		int cameraColumn = SmoothCamera.instance.currentColumnID;
		Assert.Contains(Grid.columns, c => Top(c.id) == 5);
		// Both chances are 1, yet during the tutorial no column sank below 4 or got an apple; at
		// least one column is at 5.
		Assert.DoesNotContain(Grid.columns, c => Top(c.id) < 4 || c.hasApple);
		Player.Run(2);
		// The camera holds its column for two more seconds at this step.
		Assert.Equal(cameraColumn, SmoothCamera.instance.currentColumnID);
		Grid.vanishChance = 0;
		RunUntil(() => hud.currentTutorial == 4);
		// tutorialDone is saved by the time step 4 is reached.
		Assert.Equal(1, PlayerPrefs.GetInt("tutorialDone"));
		Assert.Contains("messageBody4=", Do("wait 2"));
		// The last message goes away within eight more seconds, and play carries on.
		Assert.DoesNotContain("messageBody4=", Do("wait 8"));
		Assert.Equal(GameController.GameState.Playing, Game.gameState);
		Lose();
		Do("click continuePlayingButton");
		Do("wait 1.5");
		Do("click playButton");
		Assert.Contains("setPieceButton", Do("wait 1"));
		// A game started after the tutorial is not marked as tutorial play.
		Assert.False(Game.tutorialPlayTime);
	}

	[Fact]
	public void VideoStartGivesFiveApples(){
		Start();
		Do("click watchVideoButton");
		// The video button starts a game directly, with five apples instead of one.
		Assert.Equal(GameController.GameState.Playing, Game.gameState);
		Assert.Contains("apples=\"x 5\"", Do("wait 1"));
	}

	[Fact]
	public void BackgroundsAndDetailsFillTheLevel(){
		Start();
		Player.Run(1);
		// Details are laid up to within two columns of the grid's end.
		Assert.True(DetailsManager.instance.lastBlock >= Grid.tamX - 2);
		Assert.Contains(Player.objects, go => go.name.StartsWith("background") && go.activeSelf && go.transform.position.x > Grid.columns[Grid.tamX - 20].blocks[0].position.x);
		int details = Player.objects.Count(go => (go.name == "cloud" || go.name == "bird") && go.activeSelf);
		Player.Run(15);
		// Clouds and birds keep being added as time passes.
		Assert.True(Player.objects.Count(go => (go.name == "cloud" || go.name == "bird") && go.activeSelf) > details);
		Material sky = GameObject.Find("sky").GetComponent<SpriteRenderer>().material;
		// The sky texture scrolls at half the elapsed time, compared to three decimals.
		Assert.Equal(Time.time * 0.5f, sky.mainTextureOffset.x, 3);
		// backgrounds of two widths are laid again side by side
		PoolManager.instance.prefabs.Find(p => p.name == "background_trees").GetComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(1536, 512), new Rect(0, 0, 1536, 512), new Vector2(0.5f, 0.5f));
		List<GameObject> before = Player.objects.ToList();
		DetailsManager.instance.OnResetGame();
		Player.Run(1);
		// Backgrounds laid by the reset are told apart from the earlier ones by leaving out the
		// objects that existed before it.
		List<Transform> laid = Player.objects.Where(go => go.name.StartsWith("background") && !before.Contains(go)).Select(go => go.transform).OrderBy(t => t.position.x).ToList();
		Assert.Contains(laid, t => t.GetComponent<SpriteRenderer>().sprite.texture.width == 1536);
		for(int i = 1; i < laid.Count; i++){
			// Neighbours are spaced by half of each width at 100 pixels per unit, so two
			// 1536-pixel backgrounds stand 15.36 units apart.
			float widths = (laid[i - 1].GetComponent<SpriteRenderer>().sprite.texture.width + laid[i].GetComponent<SpriteRenderer>().sprite.texture.width) / 200f;
			Assert.Equal(widths, laid[i].position.x - laid[i - 1].position.x, 3);
		}
	}

	[Fact]
	public void SwipeCameraDragsTheCameraAndThePiece(){
		// The camera type is set before Play so the game starts with the swipe camera.
		Scenes.cameraType = SmoothCamera.CameraType.Swipe;
		Play();
		float cameraX = Camera.main.transform.position.x;
		int column = Grid.currentPiece.columnID;
		// Dragging leftwards moves the camera right, and the piece moves with it to the camera's
		// column.
		Do("drag 800 300 500 300");
		Assert.True(Camera.main.transform.position.x > cameraX);
		Assert.True(Grid.currentPiece.columnID > column);
		Assert.Equal(SmoothCamera.instance.currentColumnID, Grid.currentPiece.columnID);
	}
}
