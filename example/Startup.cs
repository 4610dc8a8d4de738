// The frame loop and the user's commands: runs the engine stand-in at a fixed step and turns each command into
// input for the frames it takes; `show` lists what the last frame drew and where the planes and the chicken are.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Startup {
	public const float Step = 1f / 30f;

	// When set, a frame never runs ahead of the wall clock (as on a device), so replies from the network
	// (the start-up ad check) arrive during the waits; the program sets it, the tests may.
	public static bool RealTime;

	static readonly Stopwatch clock = Stopwatch.StartNew();
	static double nextFrame;

	// Fresh world: screen size, save folder, the scenes and their resources registered.
	public static void Init(int width, int height, string dataDir) {
		Engine.Clear();
		AndroidPlugin.Answer(false);
		Utils.EnableSfx(true);
		Utils.EnableBgMusic(true);
		Screen.width = width;
		Screen.height = height;
		Application.persistentDataPath = Path.GetFullPath(dataDir);
		Scenes.Register();
	}

	// Loads a scene by name (Home, Stage, Level, Game, Option) and runs its first frame.
	public static void Open(string sceneName) {
		Engine.LoadScene(Scenes.Index(sceneName));
		Frame();
	}

	public static void Frame() {
		if (RealTime) {
			double now = clock.Elapsed.TotalSeconds;
			if (now < nextFrame) Thread.Sleep(TimeSpan.FromSeconds(nextFrame - now));
			nextFrame = Math.Max(now, nextFrame) + Step;
		}
		Engine.Step(Step);
	}

	public static void Frames(int count) {
		for (int i = 0; i < count && !Engine.quitRequested; i++)
			Frame();
	}

	public static int FramesOf(float seconds) {
		return Math.Max(1, (int)Math.Round(seconds / Step));
	}

	// Runs one command line; false when the program should end (quit, or the game asked to quit).
	public static bool Execute(string command) {
		string[] w = command.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return !Engine.quitRequested;
		switch (w[0]) {
		case "click":
			Mouse(Num(w, 1), Num(w, 2), true);
			Frame();
			Mouse(Num(w, 1), Num(w, 2), false);
			Frame();
			break;
		case "drag":
			float seconds = w.Length > 5 ? Num(w, 5) : 0.3f;
			int n = FramesOf(seconds);
			Mouse(Num(w, 1), Num(w, 2), true);
			Frame();
			for (int i = 1; i <= n && !Engine.quitRequested; i++) {
				Mouse(Mathf.Lerp(Num(w, 1), Num(w, 3), (float)i / n), Mathf.Lerp(Num(w, 2), Num(w, 4), (float)i / n), true);
				Frame();
			}
			Mouse(Num(w, 3), Num(w, 4), false);
			Frame();
			break;
		case "press":
			Key(Arg(w, 1), true);
			Frame();
			Key(w[1], false);
			Frame();
			break;
		case "hold":
			Key(Arg(w, 1), true);
			Frame();
			break;
		case "release":
			Key(Arg(w, 1), false);
			Frame();
			break;
		case "wait":
			Frames(FramesOf(Num(w, 1)));
			break;
		case "yes":
		case "no":
			AndroidPlugin.Answer(w[0] == "yes");
			Frame();
			break;
		case "show":
			foreach (string line in Show())
				Engine.Write(line);
			break;
		case "quit":
			return false;
		default:
			throw new CommandException("unknown command: " + command.Trim());
		}
		return !Engine.quitRequested;
	}

	// GUI coordinates (y down from the top) to the engine's mouse (y up from the bottom).
	static void Mouse(float x, float y, bool held) {
		Input.SetMouse(new Vector3(x, Screen.height - y, 0), held);
	}

	static void Key(string key, bool held) {
		switch (key) {
		case "escape": Input.SetKey(KeyCode.Escape, held); break;
		case "space": case "jump": Input.SetButton("Jump", held); Input.SetKey(KeyCode.Space, held); break;
		case "shift": Input.SetKey(KeyCode.LeftShift, held); break;
		case "left": Input.SetAxis("Horizontal", held ? -1 : 0); break;
		case "right": Input.SetAxis("Horizontal", held ? 1 : 0); break;
		default: throw new CommandException("unknown key: " + key);
		}
	}

	static string Arg(string[] w, int i) {
		if (i >= w.Length) throw new CommandException(w[0] + ": missing argument");
		return w[i];
	}

	static float Num(string[] w, int i) {
		float v;
		if (!float.TryParse(Arg(w, i), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
			throw new CommandException(w[0] + ": not a number: " + w[i]);
		return v;
	}

	// What the last frame shows (no frame runs):
	//   scene <name>
	//   gui <texture> <x> <y> <w> <h> alpha <a>                      each GUI texture drawn, in draw order
	//   plane <path> id <id> hit <x> <y> <w> <h> tex <texture> alpha <a> visible <bool>   each active AnimPlane
	//   chicken <x> <y> status <CharacterStatus> score <n> game <Status> grounded <bool> dress <n>   (Game scene)
	//   level <difficulty> <level> target <score> best <score>                                       (Game scene)
	public static List<string> Show() {
		List<string> lines = new List<string>();
		lines.Add("scene " + Engine.currentSceneName);
		if (GUI.lastFrame != null)
			foreach (GUI.DrawCall call in GUI.lastFrame)
				lines.Add("gui " + TexName(call.texture) + " " + RectText(call.rect) + " alpha " + F(call.color.a));
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(AnimPlane))) {
			AnimPlane plane = (AnimPlane)o;
			Renderer r = plane.renderer;
			Material m = r != null ? r.sharedMaterial : null;
			lines.Add("plane " + PathOf(plane.transform) + " id " + plane.GetId() + " hit " + RectText(plane.GetHitRect())
				+ " tex " + TexName(m != null ? m.mainTexture : null) + " alpha " + F(m != null ? m.color.a : 1)
				+ " visible " + (r != null && r.enabled ? "true" : "false"));
		}
		GameLogic logic = UnityEngine.Object.FindObjectOfType(typeof(GameLogic)) as GameLogic;
		if (logic != null) {
			PlatformerController chicken = logic.GetChickenController();
			Vector3 p = chicken.transform.position;
			lines.Add("chicken " + F(p.x) + " " + F(p.y) + " status " + chicken.GetStatus() + " score " + logic.GetMatchScore()
				+ " game " + logic.GetStatus() + " grounded " + (chicken.IsGrounded() ? "true" : "false") + " dress " + chicken.GetDress());
			GameLevelInfo info = logic.gameLevelManager.GetCurGameLevel();
			lines.Add("level " + info.difficulty + " " + info.level + " target " + info.targetScore + " best " + info.bestScore);
		}
		return lines;
	}

	public static string PathOf(Transform t) {
		string path = "";
		for (; t != null; t = t.parent)
			path = "/" + t.gameObject.name + path;
		return path;
	}

	static string TexName(Texture t) {
		return t == null ? "none" : t.name;
	}

	static string RectText(Rect r) {
		return F(r.x) + " " + F(r.y) + " " + F(r.width) + " " + F(r.height);
	}

	static string F(float v) {
		return v.ToString("0.##", CultureInfo.InvariantCulture);
	}
}

// A command line the start does not understand.
public class CommandException : Exception {
	public CommandException(string message) : base(message) { }
}
