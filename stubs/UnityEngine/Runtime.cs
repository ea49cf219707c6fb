// Stand-in for Unity's per-frame services (UnityEngine): Input (Touch, TouchPhase, KeyCode), Time, Screen,
// Application (RuntimePlatform), SystemInfo, Handheld, Debug, PlayerPrefs.
// Host API: Input, Time and Screen hold what the host sets for the frame (public setters / sets below);
// Input.EndFrame() clears the one-frame states (keys and buttons down/up, touches). Application's folders are
// real folders under the current directory unless the host sets others. Debug writes to the console.
// PlayerPrefs are kept in the file PlayerPrefs.txt in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287,
		RightShift = 303, LeftShift = 304, Menu = 319, JoystickButton0 = 330
	}

	/// <summary>Input of this frame, as the host set it.</summary>
	public static class Input
	{
		public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		/// <summary>Virtual buttons (Input.GetButton names) held / pressed / released this frame.</summary>
		public static readonly HashSet<string> buttonsHeld = new HashSet<string>();
		public static readonly HashSet<string> buttonsDown = new HashSet<string>();
		public static readonly HashSet<string> buttonsUp = new HashSet<string>();
		/// <summary>Axis values by name (GetAxisRaw); an axis not set reads 0.</summary>
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		/// <summary>Mouse buttons 0..2 held / pressed / released this frame.</summary>
		public static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
		public static readonly List<Touch> touches = new List<Touch>();
		public static Vector3 mousePosition { get; set; }

		/// <summary>Host: a key goes down this frame (held until ReleaseKey).</summary>
		public static void PressKey(KeyCode k) { if (keysHeld.Add(k)) keysDown.Add(k); }
		public static void ReleaseKey(KeyCode k) { if (keysHeld.Remove(k)) keysUp.Add(k); }
		/// <summary>Host: after the frame, clear what lasts one frame.</summary>
		public static void EndFrame()
		{
			keysDown.Clear(); keysUp.Clear(); buttonsDown.Clear(); buttonsUp.Clear(); touches.Clear();
			for (int i = 0; i < 3; i++) { mouseDown[i] = false; mouseUp[i] = false; }
		}

		public static bool GetKey(KeyCode k) { return keysHeld.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return keysUp.Contains(k); }
		public static bool GetButton(string n) { return buttonsHeld.Contains(n); }
		public static bool GetButtonDown(string n) { return buttonsDown.Contains(n); }
		public static bool GetButtonUp(string n) { return buttonsUp.Contains(n); }
		public static float GetAxisRaw(string n) { float v; return axes.TryGetValue(n, out v) ? v : 0f; }
		public static bool GetMouseButton(int b) { return mouseHeld[b]; }
		public static bool GetMouseButtonDown(int b) { return mouseDown[b]; }
		public static bool GetMouseButtonUp(int b) { return mouseUp[b]; }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int i) { return touches[i]; }
	}

	/// <summary>Time of this frame, as the host set it. realtimeSinceStartup is the real clock unless set.</summary>
	public static class Time
	{
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		static float? realtime;
		public static float deltaTime { get; set; } = 1f / 30f;
		public static float time { get; set; }
		public static int frameCount { get; set; }
		public static float realtimeSinceStartup
		{
			get { return realtime ?? (float)clock.Elapsed.TotalSeconds; }
			set { realtime = value; }
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 960;
		public static int height { get; set; } = 640;
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, WindowsPlayer = 2, WindowsWebPlayer = 5, WindowsEditor = 7, Android = 11, LinuxPlayer = 13
	}

	public static class Application
	{
		static string persistent, data, cache;
		static string Dir(ref string field, string sub)
		{
			if (field == null) field = Path.Combine(Directory.GetCurrentDirectory(), "unity-data", sub);
			Directory.CreateDirectory(field);
			return field;
		}
		/// <summary>Real folders; the host may set them (default ./unity-data/{persistent,data,cache}).</summary>
		public static string persistentDataPath { get { return Dir(ref persistent, "persistent"); } set { persistent = value; } }
		public static string dataPath { get { return Dir(ref data, "data"); } set { data = value; } }
		public static string temporaryCachePath { get { return Dir(ref cache, "cache"); } set { cache = value; } }
		/// <summary>The host machine's platform: a desktop player (settable by the host or a test).</summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		/// <summary>The frame rate the game asks for; the host may read it to pace its frames.</summary>
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>The application's package name (settable by the host).</summary>
		public static string identifier { get; set; } = "com.example.game";
		/// <summary>URLs the game asked to open, in order (no browser is started).</summary>
		public static readonly List<string> openedURLs = new List<string>();
		public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("Application.OpenURL: " + url); }
		/// <summary>Set by Quit: the host ends its frame loop when it sees it.</summary>
		public static bool quitRequested { get; private set; }
		public static void Quit() { quitRequested = true; }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
	}

	public enum FullScreenMovieControlMode { CancelOnInput = 2 }
	public enum FullScreenMovieScalingMode { AspectFill = 2, Fill = 3 }

	/// <summary>Phone features: no movie plays and nothing vibrates; the requests are counted for tests.</summary>
	public static class Handheld
	{
		public static readonly List<string> moviesPlayed = new List<string>();
		public static int vibrations;
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			moviesPlayed.Add(path);
			return true;
		}
		public static void Vibrate() { vibrations++; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	/// <summary>Player preferences, kept in PlayerPrefs.txt in Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string loadedFrom;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, object> Prefs()
		{
			string f = FilePath;
			if (prefs != null && loadedFrom == f) return prefs;
			prefs = new Dictionary<string, object>();
			loadedFrom = f;
			if (File.Exists(f))
				foreach (string line in File.ReadAllLines(f))
				{
					string[] p = line.Split('\t');
					if (p.Length != 3) continue;
					string key = Encoding.UTF8.GetString(Convert.FromBase64String(p[1]));
					if (p[0] == "i") prefs[key] = int.Parse(p[2]);
					else if (p[0] == "f") prefs[key] = float.Parse(p[2], System.Globalization.CultureInfo.InvariantCulture);
					else prefs[key] = Encoding.UTF8.GetString(Convert.FromBase64String(p[2]));
				}
			return prefs;
		}
		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Prefs())
			{
				string key = Convert.ToBase64String(Encoding.UTF8.GetBytes(kv.Key));
				if (kv.Value is int) sb.Append("i\t" + key + "\t" + kv.Value + "\n");
				else if (kv.Value is float) sb.Append("f\t" + key + "\t" + ((float)kv.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) + "\n");
				else sb.Append("s\t" + key + "\t" + Convert.ToBase64String(Encoding.UTF8.GetBytes((string)kv.Value)) + "\n");
			}
			File.WriteAllText(FilePath, sb.ToString());
		}
		static void Set(string key, object v) { Prefs()[key] = v; Save(); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { object v; return Prefs().TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { object v; return Prefs().TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return Prefs().TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static bool HasKey(string key) { return Prefs().ContainsKey(key); }
		public static void DeleteKey(string key) { if (Prefs().Remove(key)) Save(); }
		public static void DeleteAll() { Prefs().Clear(); Save(); }
	}
}
