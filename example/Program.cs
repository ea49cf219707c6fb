// The host's part, what Unity does for the game: it lays out the scene objects the game looks up (the main
// camera, which carries the gameSystem component, the first 2D layer's camera with its image effects, and the
// touch particle), calls its messages (Start once, then Update every frame), steps coroutines and animations,
// and sets Time, Screen and Input each frame from standard input, one line a frame:
//   a KeyCode name (up, down, left, right, enter, escape, space, A, Alpha1, ...)  press that key this frame
//   tap X Y        touch (and click) at X, Y, origin bottom left; the touch ends the next frame
//   wait N         N frames with no input
//   (empty line)   one frame with no input
// It stops at the end of input. The game's files land in run/data (or the folder given as the first argument);
// the game's download server is the folder named by GAME_SERVER_DIR (default: the server/ folder shipped here).
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Program
{
	const float FrameTime = 1f / Glb.Def.FPS;

	public static int Main(string[] args)
	{
		Host host = new Host(args.Length > 0 ? args[0] : Path.Combine("run", "data"));
		string line;
		while ((line = Console.In.ReadLine()) != null && !host.quit) {
			string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) host.Frame();
			else if (w[0] == "wait" && w.Length == 2) for (int i = int.Parse(w[1]); i > 0 && !host.quit; i--) host.Frame();
			else if (w[0] == "tap" && w.Length == 3) host.Tap(float.Parse(w[1]), float.Parse(w[2]));
			else host.Key(w[0]);
		}
		Console.WriteLine("frames: " + Time.frameCount + ", phase: " + host.game.gameLibWork.gamPha + "/" + host.game.gameLibWork.gamMod);
		return 0;
	}
}

/// <summary>Unity's side of one running game.</summary>
public class Host
{
	public readonly gameSystem game;
	public bool quit { get { return Application.quitRequested; } }
	Vector2? touchEnd;

	public Host(string dataDir)
	{
		Directory.CreateDirectory(dataDir);
		Application.persistentDataPath = Path.GetFullPath(dataDir);
		Application.dataPath = AppContext.BaseDirectory;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_DIR")))
			Environment.SetEnvironmentVariable("GAME_SERVER_DIR", Path.Combine(AppContext.BaseDirectory, "server"));
		Screen.width = 960;
		Screen.height = 640;
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		GameObject layer1 = new GameObject("camera 1");
		layer1.AddComponent<Camera>();
		layer1.AddComponent<UnityStandardAssets.ImageEffects.Twirl>();
		layer1.AddComponent<UnityStandardAssets.ImageEffects.Vortex>();
		layer1.AddComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
		layer1.AddComponent<UnityStandardAssets.ImageEffects.SepiaTone>();
		layer1.AddComponent<UnityStandardAssets.ImageEffects.Bloom>();
		new GameObject("Particle2").AddComponent<ParticleScript2>();
		game = cam.AddComponent<gameSystem>();
		Send("Awake");
		Send("Start");
	}

	void Send(string message)
	{
		MethodInfo m = typeof(gameSystem).GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (m != null) m.Invoke(game, null);
	}

	/// <summary>One frame: the input set for it, Update, then coroutines and animations.</summary>
	public void Frame()
	{
		Time.deltaTime = 1f / Glb.Def.FPS;
		Time.time += Time.deltaTime;
		Time.realtimeSinceStartup = Time.time;
		Time.frameCount++;
		Send("Update");
		MonoBehaviour.StepCoroutines();
		Animation.StepAll(Time.deltaTime);
		Input.EndFrame();
		if (touchEnd != null) {
			Input.touches.Add(new Touch { fingerId = 0, position = touchEnd.Value, phase = TouchPhase.Ended, tapCount = 1 });
			Input.mouseHeld[0] = false;
			Input.mouseUp[0] = true;
			touchEnd = null;
		}
	}

	public void Tap(float x, float y)
	{
		Vector2 p = new Vector2(x, y);
		Input.touches.Add(new Touch { fingerId = 0, position = p, phase = TouchPhase.Began, tapCount = 1 });
		Input.mousePosition = new Vector3(x, y, 0f);
		Input.mouseHeld[0] = Input.mouseDown[0] = true;
		touchEnd = p;
		Frame();
	}

	public void Key(string name)
	{
		KeyCode k;
		switch (name.ToLowerInvariant()) {
		case "up": k = KeyCode.UpArrow; break;
		case "down": k = KeyCode.DownArrow; break;
		case "left": k = KeyCode.LeftArrow; break;
		case "right": k = KeyCode.RightArrow; break;
		case "enter": k = KeyCode.Return; break;
		default:
			if (!Enum.TryParse(name, true, out k)) { Console.WriteLine("unknown input: " + name); return; }
			break;
		}
		Input.PressKey(k);
		Frame();
		Input.ReleaseKey(k);
	}
}
