// Stand-in for the Unity engine's rendering side (textures, materials, renderers, cameras, GUI, gizmos, particles, legacy animation); it draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }

	public class Texture : Object
	{
		int w, h;
		internal Texture(int width, int height) { w = width; h = height; }
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : base(width, height) { }
	}

	public class Material : Object
	{
		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			color = source.color;
		}
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Renderer : Component
	{
		Material shared;
		[NonSerialized] bool instanced;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return shared; } set { shared = value; instanced = false; } }
		// the renderer's own instance: copied from the shared material the first time it is read
		public Material material
		{
			get
			{
				if (!instanced && shared != null) shared = new Material(shared) { name = shared.name + " (Instance)" };
				instanced = true;
				return shared;
			}
			set { shared = value; instanced = true; }
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60;
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		public float aspect { get { return Screen.height == 0 ? 1 : (float)Screen.width / Screen.height; } }

		// the first active, enabled camera tagged "MainCamera"
		public static Camera main
		{
			get
			{
				foreach (GameObject g in Engine.Live())
					if (g.tag == "MainCamera" && g.camera != null && g.camera.enabled) return g.camera;
				return null;
			}
		}
		// the active, enabled cameras, by depth
		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (GameObject g in Engine.Live())
					foreach (Component c in g.GetComponents(typeof(Camera))) if (((Camera)c).enabled) list.Add((Camera)c);
				return list.OrderBy(c => c.depth).ToArray();
			}
		}

		// perspective along the camera's forward; returns (x, y up from the bottom, depth)
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float f = 1 / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			float z = Math.Abs(v.z) < 1e-6f ? 1e-6f : v.z;
			float nx = v.x * f / aspect / z, ny = v.y * f / z;
			return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, v.z);
		}
	}

	public static class GUI
	{
		public struct DrawCall { public Texture texture; public Rect rect; public Color color; }
		public static Color color = Color.white;
		// the draws recorded during the last frame's OnGUI pass
		public static List<DrawCall> lastFrame = new List<DrawCall>();
		internal static List<DrawCall> current;
		public static void DrawTexture(Rect position, Texture image)
		{
			if (image != null) (current ?? lastFrame).Add(new DrawCall { texture = image, rect = position, color = color });
		}
	}

	// editor drawing: does nothing here
	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawIcon(Vector3 center, string name) { }
	}

	// the legacy clip player: it keeps which named states play; it has no clips, so states play until stopped
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState();
				return s;
			}
		}
		public bool IsPlaying(string name) { AnimationState s; return states.TryGetValue(name, out s) && s.enabled; }
		public bool Play(string name)
		{
			AnimationState s = this[name];
			foreach (AnimationState o in states.Values) if (o != s && o.layer == s.layer) o.enabled = false;
			s.enabled = true;
			return true;
		}
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void Stop() { foreach (AnimationState s in states.Values) s.enabled = false; }
	}

	public class AnimationState
	{
		internal AnimationState() { }
		public float speed { get; set; } = 1;
		public WrapMode wrapMode { get; set; }
		public bool enabled { get; set; }
		public int layer { get; set; }
	}
}
