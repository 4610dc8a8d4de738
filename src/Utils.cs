using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Helpers the scripts share: sound effects, screen profile, hit tests, files and the mapping of
// 3D planes to GUI rects.
public static class Utils {
	private static bool sfxEnabled = true;
	private static bool bgMusicEnabled = true;
	private static AudioSource sfxPlayer;
	private static Dictionary<int, int> screenEnterCount = new Dictionary<int, int>();
	
	// Sound
	//
	public static void PlaySfx(string name) {
		PlaySfx(name, 1f);
	}
	
	// Volume 0 only loads the clip, so that its first real play does not stall.
	public static void PlaySfx(string name, float volume) {
		AudioClip clip = Resources.Load("Music Sfx/" + name) as AudioClip;
		if (clip == null || !sfxEnabled || volume <= 0)
			return;
		
		// A scene load destroys the player's object with the rest of the scene.
		if (sfxPlayer == null) {
			GameObject go = new GameObject("Sfx Player");
			sfxPlayer = go.AddComponent(typeof(AudioSource)) as AudioSource;
		}
		sfxPlayer.PlayOneShot(clip, volume);
	}
	
	public static void EnableSfx(bool enable) {
		sfxEnabled = enable;
	}
	
	public static void EnableBgMusic(bool enable) {
		bgMusicEnabled = enable;
	}
	
	// Screen
	//
	public static int GetScreenResProfile() {
		if ((Screen.width == 320 && Screen.height == 480) || (Screen.width == 480 && Screen.height == 320))
			return GameConstants.KScreenRes320480;
		return GameConstants.KScreenResDefault;
	}
	
	public static void AccumulateScreenEnter(int screen) {
		int count = 0;
		screenEnterCount.TryGetValue(screen, out count);
		screenEnterCount[screen] = count + 1;
	}
	
	// The index of the first rect that holds the point, else -1. An empty rect holds nothing.
	public static int HitTest(Vector2 pos, Rect[] rects) {
		for (int i = 0; i < rects.Length; ++i) {
			Rect r = rects[i];
			if (pos.x >= r.x && pos.x < r.x + r.width && pos.y >= r.y && pos.y < r.y + r.height)
				return i;
		}
		return -1;
	}
	
	// Edges that touch count, so a flat (zero height) rect can still meet another.
	public static bool IsRectIntersect(Rect a, Rect b) {
		return a.x <= b.x + b.width && b.x <= a.x + a.width && a.y <= b.y + b.height && b.y <= a.y + a.height;
	}
	
	// Not clamped: eased ratios above 1 overshoot.
	public static float Lerp(float from, float to, float t) {
		return from + (to - from) * t;
	}
	
	// The w x h GUI rect (y down) centred where the plane, or its anchor, shows on the screen.
	public static Rect Map3DPlaneTo2D(GameObject plane, float w, float h) {
		return Map3DPlaneTo2D(plane, plane, w, h);
	}
	
	public static Rect Map3DPlaneTo2D(GameObject plane, GameObject anchor, float w, float h) {
		// The camera that renders the plane's layer: the UI camera for the game's screen items.
		Camera cam = null;
		Camera[] cams = Camera.allCameras;
		for (int i = 0; i < cams.Length; ++i) {
			if ((cams[i].cullingMask & (1 << plane.layer)) != 0) {
				cam = cams[i];
				break;
			}
		}
		if (cam == null)
			cam = Camera.main;
		if (cam == null)
			return new Rect(0, 0, 0, 0);
		
		Vector3 pos = cam.WorldToScreenPoint((anchor != null ? anchor : plane).transform.position);
		return new Rect(pos.x - w * 0.5f, Screen.height - pos.y - h * 0.5f, w, h);
	}
	
	// Files
	//
	public static string GetAppDataPath() {
		string path = Application.persistentDataPath;
		if (!path.EndsWith("/") && !path.EndsWith("\\"))
			path += "/";
		return path;
	}
	
	// One line each; a null slot is an empty line.
	public static void SaveTextLinesToFile(string path, string[] lines) {
		using (StreamWriter writer = new StreamWriter(path, false)) {
			for (int i = 0; i < lines.Length; ++i)
				writer.WriteLine(lines[i] != null ? lines[i] : string.Empty);
		}
	}
	
	// The file's lines, or null where there is no file.
	public static string[] LoadTextLinesFromFile(string path) {
		if (!File.Exists(path))
			return null;
		return File.ReadAllLines(path);
	}
	
	public static bool IsNetworkAvailable() {
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
