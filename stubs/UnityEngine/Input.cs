// Stand-in for the Unity engine's device side: Input (fed by the host), Screen, and their enums.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27, Space = 32, LeftShift = 304
	}
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum DeviceOrientation { Unknown = 0, LandscapeLeft = 3, LandscapeRight = 4 }
	public enum ScreenOrientation { LandscapeLeft = 3, LandscapeRight = 4 }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	// The host sets what is held; each Step turns the change since the last frame into Down/Up edges.
	public static class Input
	{
		static readonly Dictionary<string, bool> held = new Dictionary<string, bool>(), last = new Dictionary<string, bool>();
		static readonly HashSet<string> down = new HashSet<string>(), up = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		static Vector3 lastMousePosition;
		static bool mouseMoved;

		public static Vector3 mousePosition { get; private set; }
		// a touch screen reports the finger as the mouse and as a touch: one touch while the pointer is held
		public static Touch[] touches
		{
			get
			{
				// No touch ever reports Ended or Canceled, because on the frame the button is
				// released the array is already empty, unlike Unity, where a lifted finger shows
				// once with phase Ended.
				if (!GetMouseButton(0)) return new Touch[0];
				TouchPhase phase = GetMouseButtonDown(0) ? TouchPhase.Began : mouseMoved ? TouchPhase.Moved : TouchPhase.Stationary;
				return new Touch[] { new Touch { position = mousePosition, phase = phase } };
			}
		}
		public static DeviceOrientation deviceOrientation { get; set; }

		// host: position with y up from the bottom; held is the left button
		public static void SetMouse(Vector3 position, bool held) { mousePosition = position; Input.held["mouse0"] = held; }
		public static void SetKey(KeyCode key, bool held) { Input.held["key:" + key] = held; }
		public static void SetButton(string name, bool held) { Input.held["button:" + name] = held; }
		public static void SetAxis(string name, float value) { axes[name] = value; }

		public static bool GetMouseButton(int button) { return Held("mouse" + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains("mouse" + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains("mouse" + button); }
		public static bool GetKey(KeyCode key) { return Held("key:" + key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains("key:" + key); }
		public static bool GetButton(string name) { return Held("button:" + name); }
		public static bool GetButtonDown(string name) { return down.Contains("button:" + name); }
		/// <summary>
		/// An axis the host never set reads 0, unlike Unity, which throws for an axis not set up in
		/// its input manager.
		/// </summary>
		public static float GetAxisRaw(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }

		static bool Held(string id) { bool v; return held.TryGetValue(id, out v) && v; }

		internal static void NextFrame()
		{
			down.Clear();
			up.Clear();
			foreach (KeyValuePair<string, bool> p in held)
			{
				bool before;
				last.TryGetValue(p.Key, out before);
				if (p.Value && !before) down.Add(p.Key);
				if (!p.Value && before) up.Add(p.Key);
			}
			last.Clear();
			foreach (KeyValuePair<string, bool> p in held) last[p.Key] = p.Value;
			mouseMoved = mousePosition != lastMousePosition;
			lastMousePosition = mousePosition;
		}

		internal static void Reset()
		{
			held.Clear(); last.Clear(); down.Clear(); up.Clear(); axes.Clear();
			mousePosition = lastMousePosition = Vector3.zero;
			deviceOrientation = DeviceOrientation.Unknown;
		}
	}
}
