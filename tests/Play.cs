// Drives the program's own scenes (the start's builders and frame loop) with the start's commands, each test in a
// fresh data folder, and reads what a user sees: the scene, the GUI drawn, the planes and the lines written.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play {
	public readonly string data = Path.Combine(Path.GetTempPath(), "chicken-" + Guid.NewGuid().ToString("N"));
	public readonly List<string> lines = new List<string>();

	static Play() {
		// the Home scene's ad check goes to this machine: a closed port (the ad check's test runs the start on its own)
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9");
	}

	public Play(string scene, params string[] save) {
		Directory.CreateDirectory(data);
		if (save.Length > 0) File.WriteAllLines(Path.Combine(data, "save.dat"), save);
		Startup.Init(1024, 768, data);
		UnityEngine.Random.seed = 3;
		Engine.Output = lines.Add;
		if (scene != null) Startup.Open(scene);
	}

	public string Scene { get { return Engine.currentSceneName; } }
	public GameLogic Logic { get { return UnityEngine.Object.FindObjectOfType(typeof(GameLogic)) as GameLogic; } }
	public PlatformerController Chicken { get { return Logic.GetChickenController(); } }
	public GameLevelInfo Level { get { return Logic.gameLevelManager.GetCurGameLevel(); } }
	public string Save { get { return File.ReadAllText(Path.Combine(data, "save.dat")); } }
	public string Settings { get { return File.ReadAllText(Path.Combine(data, "settings.dat")); } }

	public void Do(params string[] commands) {
		foreach (string command in commands) Startup.Execute(command);
	}

	public void Wait(float seconds) {
		Do("wait " + seconds.ToString(CultureInfo.InvariantCulture));
	}

	public void Click(Rect r) {
		Do("click " + (int)r.center.x + " " + (int)r.center.y);
	}

	public AnimPlane Plane(int id) {
		return UnityEngine.Object.FindObjectsOfType(typeof(AnimPlane)).Cast<AnimPlane>().FirstOrDefault(p => p.GetId() == id);
	}

	public Texture PlaneImage(string path) {
		return GameObject.Find(path).renderer.material.mainTexture;
	}

	public void ClickPlane(int id) {
		Click(Plane(id).GetHitRect());
	}

	// The rects where the last frame drew a texture of that name.
	public List<Rect> Gui(string texture) {
		return GUI.lastFrame.Where(d => d.texture != null && d.texture.name == texture).Select(d => d.rect).ToList();
	}

	public void ClickGui(string texture) {
		Click(Gui(texture).Last());
	}

	public void Run() {
		Wait(0.1f);
		if (Gui("i-know").Count > 0) ClickGui("i-know");
		ClickGui("icon-run");
	}

	// Runs frames until done() or the time is up. With jump set, it presses Jump as a player would where the ground
	// ahead of the chicken ends, and holds it as long as the jump needs to land on the ground beyond.
	public bool RunUntil(Func<bool> done, float seconds, bool jump = true) {
		int hold = 0;
		for (int i = 0; i < Startup.FramesOf(seconds) && !done(); i++) {
			Vector3 p = Chicken.transform.position;
			float speed = Mathf.Max(Chicken.GetVelocity().x, 10);
			if (jump && hold == 0 && Chicken.IsGrounded()) {
				var faces = Faces();
				if (Ground(faces, p.x + speed * Startup.Step + 0.1f, p.y) == null)
					hold = Enumerable.Range(1, 30).FirstOrDefault(n => Lands(faces, p, speed, n));
			}
			Input.SetButton("Jump", hold > 0);
			if (hold > 0) hold--;
			Startup.Frame();
		}
		Input.SetButton("Jump", false);
		return done();
	}

	// Whether a jump from p with Jump held for that many frames comes down on the ground (the controller's defaults:
	// launch speed sqrt(2 * 20 * 1), no gravity while held, 60% of it while rising, then all of it).
	static bool Lands(List<(float x0, float y0, float x1, float y1)> faces, Vector3 p, float speed, int held) {
		float x = p.x, y = p.y, vy = Mathf.Sqrt(40);
		for (int frame = 0; frame < 120; frame++) {
			if (frame >= held) vy = Mathf.Max(vy - (vy > 0 ? 12 : 20) * Startup.Step, -20);
			float nx = x + speed * Startup.Step, ny = y + vy * Startup.Step;
			float? ground = vy < 0 ? Ground(faces, nx, ny) : null;
			if (ground != null && ground.Value <= y && ground.Value >= ny - 0.1f) return Ground(faces, nx + 1, ground.Value) != null;
			x = nx;
			y = ny;
		}
		return false;
	}

	// The top faces of the scene's solid box colliders, as (x0, y0, x1, y1) with x0 < x1.
	static List<(float x0, float y0, float x1, float y1)> Faces() {
		var faces = new List<(float x0, float y0, float x1, float y1)>();
		foreach (BoxCollider box in UnityEngine.Object.FindObjectsOfType(typeof(BoxCollider)).Cast<BoxCollider>()) {
			if (box.isTrigger || !box.enabled) continue;
			Vector3 a = box.transform.TransformPoint(box.center + new Vector3(-box.size.x, box.size.y, 0) * 0.5f);
			Vector3 b = box.transform.TransformPoint(box.center + new Vector3(box.size.x, box.size.y, 0) * 0.5f);
			faces.Add(a.x < b.x ? (a.x, a.y, b.x, b.y) : (b.x, b.y, a.x, a.y));
		}
		return faces;
	}

	// The height of the ground at x near the height y, or null over a gap.
	static float? Ground(List<(float x0, float y0, float x1, float y1)> faces, float x, float y) {
		foreach (var f in faces) {
			if (x < f.x0 || x > f.x1) continue;
			float h = Mathf.Lerp(f.y0, f.y1, (x - f.x0) / (f.x1 - f.x0));
			if (Mathf.Abs(h - y) < 3) return h;
		}
		return null;
	}

}
