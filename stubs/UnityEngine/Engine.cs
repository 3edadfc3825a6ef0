// Stand-in for Unity's Time, Application, Debug, PlayerPrefs (kept in a file), Social (never signed in)
// and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

	public static class Time {
		public static float timeScale = 1;
		public static float time;

		public static float deltaTime { get { return Player.frameTime * timeScale; } }
		public static float unscaledDeltaTime { get { return Player.frameTime; } }
	}

	public static class Application {
		// The scene's objects are destroyed and scene n is built at the end of the frame.
		public static void LoadLevel(int index){ Player.levelToLoad = index; }

		/// <summary>
		/// Only logs in this stub; Unity opens the address.
		/// </summary>
		public static void OpenURL(string url){ Debug.Log("OpenURL " + url); }
	}

	public static class Debug {
		public static void Log(object message){ Console.WriteLine(message); }

		public static void LogException(Exception exception){ Console.WriteLine("Exception: " + exception); }
	}

	public static class PlayerPrefs {
		public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".puzzle-hopper-prefs");
		static Dictionary<string, string> data;
		static string loadedPath;

		static Dictionary<string, string> Data {
			get {
				if(loadedPath != path){
					loadedPath = path;
					data = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
				}
				return data;
			}
		}

		/// <summary>
		/// Writes the whole file on every Set, where Unity writes its prefs on Save or at quit.
		/// </summary>
		static void Set(string key, string value){
			Data[key] = value;
			File.WriteAllLines(path, data.Select(p => p.Key + "\t" + p.Value));
		}

		public static bool HasKey(string key){ return Data.ContainsKey(key); }
		public static int GetInt(string key){ return HasKey(key) ? int.Parse(data[key]) : 0; }
		public static void SetInt(string key, int value){ Set(key, value.ToString()); }
		public static string GetString(string key){ return HasKey(key) ? data[key] : ""; }
		public static void SetString(string key, string value){ Set(key, value); }

		public static void DeleteAll(){
			Data.Clear();
			File.Delete(path);
		}
	}

	public class LocalUser {
		public bool authenticated { get { return false; } }
	}

	public static class Social {
		public static LocalUser localUser = new LocalUser();

		public static void ReportScore(long score, string board, Action<bool> callback){ callback(false); }
	}

	public class HideInInspector : Attribute {}

	public class ContextMenu : Attribute {
		public ContextMenu(string itemName){}
	}
}
