using System.Collections.Generic;
using UnityEngine;

// The game's two scenes, built in code as the Unity scene would be: every object and public field that
// the scripts read. Art and sounds are blank placeholders.
public static class Scenes {

	/// <summary>
	/// Read each time scene 1 is built, so it has to be set before that scene loads for the new
	/// SmoothCamera to use it.
	/// </summary>
	public static SmoothCamera.CameraType cameraType = SmoothCamera.CameraType.Buttons;

	public static void Register(){
		Player.scenes[0] = () => new GameObject("SceneLoader").AddComponent<SceneLoader>();
		Player.scenes[1] = Game;
	}

	static GameObject Obj(string name, GameObject parent = null, bool active = true){
		GameObject go = new GameObject(name);
		if(parent != null) go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	static T Manager<T>() where T : Component, new() {
		return Obj(typeof(T).Name).AddComponent<T>();
	}

	static GameObject Tweened(string name, GameObject parent, bool active = true){
		GameObject go = Obj(name, parent, active);
		TweenPosition tween = go.AddComponent<TweenPosition>();
		// HUDController.PlayForwardTweenOf resets value to from before playing, so every tweened
		// window slides in from 800 units below its place. Any object that HUD code passes to
		// PlayForwardTweenOf or PlayReverseTweenOf has to be built through this method.
		tween.from = new Vector3(0, -800, 0);
		return go;
	}

	static GameObject Button(string name, GameObject parent, Component target, string functionName, bool tweened = false){
		GameObject go = tweened ? Tweened(name, parent) : Obj(name, parent);
		go.AddComponent<BoxCollider>();
		// Every button gets a UISprite and a BoxCollider. HUDController fills the apples button
		// through the sprite's fillAmount and switches its collider on and off.
		go.AddComponent<UISprite>();
		// A null target leaves the button with no UIButtonMessage, so a tap sends nothing; the
		// leaderboard button is built this way.
		if(target != null){
			UIButtonMessage message = go.AddComponent<UIButtonMessage>();
			message.target = target.gameObject;
			message.functionName = functionName;
		}
		return go;
	}

	static UILabel Label(string name, GameObject parent, string text, bool active = true){
		UILabel label = Obj(name, parent, active).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// Blank texture with the pivot at its centre.
	/// </summary>
	static Sprite Art(int width = 128, int height = 128){
		return Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
	}

	static GameObject Prefab(string name, GameObject pool){
		GameObject go = Obj(name, pool, false);
		go.AddComponent<SpriteRenderer>().sprite = Art();
		return go;
	}

	static AnimationCurve Curve(params float[] values){
		// Values come in (time, value) pairs. An odd trailing value is dropped by the integer
		// division, and Curve(0, 0, 0.5f, 1.4f, 1, 1) makes three keys.
		Keyframe[] keys = new Keyframe[values.Length / 2];
		for(int i = 0; i < keys.Length; i++) keys[i] = new Keyframe(values[2 * i], values[2 * i + 1]);
		return new AnimationCurve(keys);
	}

	static void Game(){
		GameObject mainCamera = Obj("MainCamera");
		mainCamera.tag = "MainCamera";
		// where SmoothCamera.SetInitCamera puts it: column 9 of GridController's grid
		mainCamera.transform.position = new Vector3(9 * 1.28f, 7.5f, -10);
		Camera camera = mainCamera.AddComponent<Camera>();
		camera.orthographicSize = 6.5f;
		SmoothCamera smoothCamera = mainCamera.AddComponent<SmoothCamera>();
		smoothCamera.cameraType = cameraType;
		smoothCamera.moveDirection = SmoothCamera.MovingSide.None;
		mainCamera.AddComponent<CameraLimits>();
		Camera uiCamera = Obj("UICamera").AddComponent<Camera>();
		uiCamera.orthographicSize = 1;

		SkinDataManager skinData = Manager<SkinDataManager>();
		skinData.developerBuild = false;
		GameController game = Manager<GameController>();
		PauseManager pause = Manager<PauseManager>();
		Settings settings = Manager<Settings>();
		Manager<IAPManager>();
		Manager<OneSignalController>();
		Manager<PiecesController>();
		SocialManager social = Manager<SocialManager>();
		social.leaderboardID = "puzzle_hopper_best_score";

		AudioManager audio = Manager<AudioManager>();
		audio.gameObject.AddComponent<AudioSource>();
		audio.clips = new List<CustomAudioClip>();
		// These names are looked up by PlayClip; the piece code asks for "rotate", "swipe",
		// "setPiece" and "negativeSound".
		foreach(string clip in new[] { "negativeSound", "jump", "takeApple", "bite1", "bite2", "rotate", "swipe", "setPiece", "gameLost" }){
			audio.clips.Add(new CustomAudioClip { name = clip, clip = new AudioClip { name = clip } });
		}

		PoolManager pool = Manager<PoolManager>();
		pool.prefabs = new List<GameObject>();
		GameObject tetrisPiece = Prefab("tetrisPiece", pool.gameObject);
		// Same size as GridController.blockSize. Blocks placed in the grid enable this collider,
		// and falling piece sprites disable it.
		tetrisPiece.AddComponent<BoxCollider2D>().size = new Vector2(1.28f, 1.28f);
		GameObject skin = Obj("skin", pool.gameObject, false);
		skin.AddComponent<TweenScale>().to = new Vector3(1.3f, 1.3f, 1);
		Obj("skinSprite", skin).AddComponent<SpriteRenderer>();
		// These names are the keys passed to PoolManager.Spawn, such as "tetrisPiece",
		// "prev_piece" and "apple", so renaming one breaks its spawn.
		pool.prefabs.AddRange(new[] { tetrisPiece, skin, Prefab("cloud", pool.gameObject), Prefab("prev_piece", pool.gameObject), Prefab("apple", pool.gameObject), Prefab("bird", pool.gameObject) });
		foreach(string effect in new[] { "apple_effect", "landing_effect" }){
			pool.prefabs.Add(Obj(effect, pool.gameObject, false));
		}
		foreach(string background in new[] { "background_hills", "background_trees" }){
			GameObject prefab = Obj(background, pool.gameObject, false);
			prefab.AddComponent<SpriteRenderer>().sprite = Art(1024, 512);
			pool.prefabs.Add(prefab);
		}

		GameObject sky = Obj("sky");
		sky.AddComponent<SpriteRenderer>().sprite = Art(1024, 512);
		sky.AddComponent<AnimateUV>();

		DetailsManager details = Manager<DetailsManager>();
		// The names must match pooled prefabs.
		details.detailList = new List<string> { "cloud", "bird" };

		GridController grid = Manager<GridController>();
		// effectName and backgrounds must match pool prefab names above, because PieceBehaviour
		// spawns effectName by name on landing.
		grid.currentTerrain = new TerrainType { grass = Art(), dirt = Art(), effectName = "landing_effect", backgrounds = new List<string> { "background_hills", "background_trees" } };
		grid.pieceFallCurve = Curve(0, 0, 1, 1);

		GameObject ui = Obj("UIRoot");
		HUDController hud = Obj("HUD", ui).AddComponent<HUDController>();

		GameObject character = Obj("character", null, false);
		character.AddComponent<SpriteRenderer>();
		Controller2D controller = character.AddComponent<Controller2D>();
		controller.mPivot = Obj("pivot", character).transform;
		// Reaches 1.4 halfway through and ends at 1.
		controller.climbCurve = Curve(0, 0, 0.5f, 1.4f, 1, 1);
		// Dips to 0.4 at 0.3 and ends at -1.
		controller.jumpDownCurve = Curve(0, 0, 0.3f, 0.4f, 1, -1);
		controller.rotationCurve = Curve(0, 0, 1, 1);
		controller.appleLabelTimer = Label("appleTimer", ui, "", false);
		controller.camera2D = uiCamera;
		game.character = character;

		hud.topScoreLabel = Obj("bestScore").AddComponent<TextMesh>();
		// Inactive until GridController.OnStartGame places it through SetFlag.
		hud.banderaBestScore = Obj("bestScoreFlag", null, false);
		hud.banderaBestScore.AddComponent<TextMesh>().text = "BEST";
		hud.tweenTutorials = new List<GameObject>();
		foreach(string hint in new[] { "tapHint", "swipeHint" }){
			GameObject go = Obj(hint);
			go.AddComponent<UISprite>();
			go.AddComponent<TweenAlpha>();
			hud.tweenTutorials.Add(go);
		}

		hud.gameTitle = Tweened("gameTitle", ui);
		Label("title", hud.gameTitle, "PUZZLE HOPPER");
		AnimationHelper titleAnimation = hud.gameTitle.AddComponent<AnimationHelper>();
		titleAnimation.forwardAnim = hud.gameTitle.AddComponent<UIPlayAnimation>();
		titleAnimation.reverseAnim = hud.gameTitle.AddComponent<UIPlayAnimation>();
		hud.playButton = Button("playButton", ui, game, "OnStartGame", true);
		hud.watchVideoButton = Button("watchVideoButton", ui, game, "OnStartGameWithVideo", true);
		hud.bottomButtons = Tweened("bottomButtons", ui);
		Button("settingsButton", hud.bottomButtons, settings, "OnShowSettings");
		GameObject shopButton = Button("shopButton", hud.bottomButtons, game, "ShowShopUI");
		social.leaderboardButton = Button("leaderboardButton", hud.bottomButtons, null, null);

		hud.settingsWindow = Tweened("settingsWindow", ui);
		// disabledSprite is an inactive child of its button.
		settings.musicButton = new OptionButton { enabled = true, disabledSprite = Obj("musicOff", Button("musicButton", hud.settingsWindow, settings, "OnClickMusicButton"), false) };
		settings.effectsButton = new OptionButton { enabled = true, disabledSprite = Obj("effectsOff", Button("effectsButton", hud.settingsWindow, settings, "OnClickEffectsButton"), false) };
		settings.musicButton.disabledSprite.AddComponent<UISprite>();
		settings.effectsButton.disabledSprite.AddComponent<UISprite>();
		Button("rateButton", hud.settingsWindow, settings, "RateGame");
		hud.settingsWindowBackButton = Button("settingsBackButton", ui, settings, "OnCloseSettings", true);

		hud.scoreLabels = Obj("scoreLabels", ui, false);
		hud.scoreLabel = Label("score", hud.scoreLabels, "0");
		hud.applesButton = Button("applesButton", ui, game, "GiveApple", true);
		hud.applesLabel = Label("apples", hud.applesButton, "x 0");
		hud.pauseButton = Button("pauseButton", ui, pause, "OnPause", true);
		hud.setPieceButton = Button("setPieceButton", ui, grid, "OnSetPiece", true);
		hud.rotateButton = Button("rotateButton", ui, grid, "OnRotatePiece");
		// Hidden at start; HUDController.UpdateRotateButton turns it on for any piece that is not
		// a filled square.
		hud.rotateButton.SetActive(false);
		hud.moveSidesButtons = Tweened("moveSidesButtons", ui);
		foreach(SmoothCamera.MovingSide side in new[] { SmoothCamera.MovingSide.Left, SmoothCamera.MovingSide.Right }){
			GameObject button = Obj(side == SmoothCamera.MovingSide.Left ? "leftButton" : "rightButton", hud.moveSidesButtons);
			button.AddComponent<BoxCollider>();
			button.AddComponent<MoveCameraButton>().side = side;
		}
		hud.rotatePieceCollider = Button("rotatePieceCollider", hud.moveSidesButtons, grid, "OnRotatePiece");
		hud.nextPieceBackground = Obj("nextPieceBackground", ui, false);
		hud.nextPieceBackground.AddComponent<UISprite>();

		hud.pauseWindow = Tweened("pauseWindow", ui);
		// pause.PauseGame runs each time this window's position tween finishes.
		hud.pauseWindow.GetComponent<TweenPosition>().onFinished = pause.PauseGame;
		Button("continueButton", hud.pauseWindow, pause, "OnContinue");
		Button("menuButton", hud.pauseWindow, pause, "BackToMenu");

		hud.lostWindow = Tweened("lostWindow", ui);
		hud.finishScoreLabel = Label("finishScore", hud.lostWindow, "0");
		hud.tutorialScoreLabel = Label("tutorialScore", hud.lostWindow, "TUTORIAL", false).gameObject;
		hud.newRecordLabel = Tweened("newRecord", hud.lostWindow, false);
		hud.newRecordLabel.AddComponent<UILabel>().text = "NEW RECORD!";
		Button("restartButton", hud.lostWindow, controller, "OnRestart");
		hud.continuePlayingButton = Button("continuePlayingButton", ui, game, "OnRestartGameButton", true);

		hud.messages = new List<MessageBehaviour>();
		// The order matters: TutorialRoutine shows messages[0] to messages[3] in exactly this
		// sequence of steps.
		string[] texts = { "GIVE AN APPLE: THE HOPPER STOPS TO EAT", "IT CLIMBS ONE BLOCK AND JUMPS DOWN ONE", "MOVE THE PIECE", "SET THE PIECE TO FILL THE HOLES" };
		for(int i = 0; i < texts.Length; i++){
			MessageBehaviour message = Obj("message" + (i + 1), ui).AddComponent<MessageBehaviour>();
			message.messageBody = Tweened("messageBody" + (i + 1), message.gameObject);
			message.messageBody.AddComponent<UILabel>().text = texts[i];
			// OnMessageShown is called once the message body's slide has finished.
			message.messageBody.GetComponent<TweenPosition>().onFinished = message.OnMessageShown;
			message.messageArrow = Tweened("messageArrow" + (i + 1), message.gameObject);
			message.messageArrow.AddComponent<UISprite>();
			hud.messages.Add(message);
		}

		ShopManager shop = Manager<ShopManager>();
		shop.shopCamera = camera;
		shop.hudCamera = uiCamera;
		shop.targetZoom = 3;
		shop.cameraSmoothTime = 0.5f;
		shop.windowTweenDuration = 0.3f;
		// Parented to the shop button and hidden at start.
		shop.newContent = Obj("newContent", shopButton, false);
		shop.newContent.AddComponent<UISprite>();
		hud.shopWindow = Tweened("shopWindow", ui);
		hud.shopInstructions = Label("shopInstructions", hud.shopWindow, "DRAG TO CHOOSE A SKIN").gameObject;
		shop.skinWindow = Tweened("skinWindow", ui).AddComponent<SkinWindow>();
		shop.skinWindow.nameLabel = Label("skinName", shop.skinWindow.gameObject, "");
		shop.skinWindow.priceLabel = Label("skinPrice", shop.skinWindow.gameObject, "-");
		shop.skinWindow.metersLabel = Label("skinMeters", shop.skinWindow.gameObject, "");
		shop.skinWindow.playButton = Button("skinPlayButton", shop.skinWindow.gameObject, shop.skinWindow, "OnSelectCharacter");
		shop.skinWindow.buyButton = Button("skinBuyButton", shop.skinWindow.gameObject, shop.skinWindow, "OnBuyItem");
		shop.unlockSkinWindow = Tweened("unlockSkinWindow", ui).AddComponent<UnlockSkinWindow>();
		shop.unlockSkinWindow.nameLabel = Label("unlockedSkin", shop.unlockSkinWindow.gameObject, "");
		shop.items = new List<ShopItem>();
		string[] names = { "Hopper", "Brick", "Melon", "Ghost", "Robot", "King" };
		// Unlock scores go up with the index. Item 0 starts unlocked and is the only one that
		// cannot be purchased.
		int[] scores = { 0, 10, 25, 50, 100, 200 };
		for(int i = 0; i < names.Length; i++){
			// Green drops by 0.15 per item, from 1 for item 0 to 0.25 for item 5.
			shop.items.Add(new ShopItem { id = i, name = names[i], unlockScore = scores[i], unlocked = i == 0, canPurchase = i > 0, skinSprite = Art(), c = new Color(1, 1 - i * 0.15f, 1) });
		}
	}
}
