using System;
using System.Collections.Generic;
using UnityEngine;

// The start: does the Unity player's part. It loads scene 0, then reads one command a line from standard
// input and prints, after each, what the screen shows.
public static class Program {

	public static void Main(string[] args){
		if(Array.IndexOf(args, "swipe") >= 0) Scenes.cameraType = SmoothCamera.CameraType.Swipe;
		Scenes.Register();
		Application.LoadLevel(0);
		Player.Run(1);
		Console.WriteLine(ScreenLine());
		string line;
		while((line = Console.ReadLine()) != null){
			if(line.Trim().Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine(Execute(line));
		}
	}

	// click NAME, press NAME, release NAME, drag X1 Y1 X2 Y2, send OBJECT METHOD [ARG], wait SECONDS.
	public static string Execute(string line){
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch(words[0]){
			case "click":
			case "press":
			case "release":
				// a held button is let go of even when it has left the screen
				GameObject button = Player.objects.Find(go => go.name == words[1] && (words[0] == "release" || Shown(go) && go.GetComponent<BoxCollider>() != null && go.GetComponent<BoxCollider>().enabled));
				if(button == null) return "no button " + words[1] + " on screen";
				if(words[0] != "release") button.SendMessage("OnPress", true);
				if(words[0] == "click") button.SendMessage("OnClick");
				if(words[0] != "press") button.SendMessage("OnPress", false);
				Player.Frame();
				break;
			case "drag":
				Vector2 from = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
				Vector2 to = new Vector2(float.Parse(words[3]), float.Parse(words[4]));
				for(int i = 0; i <= 6; i++){
					Vector2 position = new Vector2(from.x + (to.x - from.x) * i / 6, from.y + (to.y - from.y) * i / 6);
					Input.touches = new[] { new Touch { position = position, phase = i == 0 ? TouchPhase.Began : i == 6 ? TouchPhase.Ended : TouchPhase.Moved } };
					Player.Frame();
				}
				Input.touches = new Touch[0];
				Player.Frame();
				break;
			case "send":
				GameObject target = Player.objects.Find(go => go.name == words[1]);
				if(target == null) return "no object " + words[1];
				target.SendMessage(words[2], words.Length > 3 ? words[3] : null);
				Player.Frame();
				break;
			case "wait":
				Player.Run(float.Parse(words[1]));
				break;
			default:
				return "unknown command " + words[0];
		}
		return ScreenLine();
	}

	// On screen: active, and neither it nor a parent has a TweenPosition that isn't played forward.
	public static bool Shown(GameObject go){
		for(Transform t = go.transform; t != null; t = t.parent){
			TweenPosition tween = t.GetComponent<TweenPosition>();
			if(tween != null && !tween.playedForward) return false;
		}
		return go.activeInHierarchy;
	}

	// The texts of the labels and the UI objects on screen.
	public static string ScreenLine(){
		List<string> shown = new List<string>();
		foreach(GameObject go in Player.objects){
			if(!Shown(go)) continue;
			UILabel label = go.GetComponent<UILabel>();
			TextMesh textMesh = go.GetComponent<TextMesh>();
			if(label != null || textMesh != null){
				shown.Add(go.name + "=\"" + (label != null ? label.text : textMesh.text) + "\"");
			}else if(go.GetComponent<TweenPosition>() != null || go.GetComponent<BoxCollider>() != null || go.GetComponent<UISprite>() != null){
				shown.Add(go.name);
			}
		}
		return "screen: " + string.Join(" ", shown);
	}
}
