// Stand-in for the Unity engine: the player loop (scenes, lifecycle calls, SendMessage, coroutines) and Time, Application, Debug, Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static Action<string> Output = Console.WriteLine;
		public static string currentSceneName;
		public static bool quitRequested;

		internal static readonly List<GameObject> all = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static bool building;
		internal static int frame;
		internal static double time;
		static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
		static int pendingLoad = -1;
		static AsyncOperation pendingOperation;
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static void Write(string line) { if (Output != null) Output(line); }

		public static void RegisterScene(int index, string name, Action build) { scenes[index] = new KeyValuePair<string, Action>(name, build); }

		// destroys the current scene, builds the new one (no calls while it builds), then runs Awake on every active object in creation order
		public static void LoadScene(int index)
		{
			if (!scenes.ContainsKey(index)) throw new ArgumentException("no scene registered under index " + index);
			foreach (GameObject g in all.ToArray()) if (g.inScene && g.transform.parent == null) DestroyNow(g);
			all.RemoveAll(g => g.destroyed);
			pendingDestroy.Clear();
			coroutines.RemoveAll(c => c.owner.destroyed);
			currentSceneName = scenes[index].Key;
			building = true;
			try { scenes[index].Value(); }
			finally { building = false; }
			foreach (GameObject g in Live())
				foreach (Component c in g.components.ToArray()) Awaken(c);
		}

		// one frame: Start, FixedUpdate, Update, coroutines, LateUpdate, OnGUI, then the destroys, then a pending scene load
		public static void Step(float deltaTime)
		{
			frame++;
			time += deltaTime;
			Time.time = (float)time;
			Time.deltaTime = deltaTime;
			Input.NextFrame();
			for (int pass = 0; pass < 8; pass++)
			{
				List<MonoBehaviour> todo = Behaviours(b => !b.started && b.enabled);
				if (todo.Count == 0) break;
				foreach (MonoBehaviour b in todo)
				{
					if (b.started || !b.enabled || !IsLive(b)) continue;
					Awaken(b);
					b.started = true;
					var routine = Call(b, "Start") as IEnumerator;
					if (routine != null) StartCoroutine(b, routine);
				}
			}
			// FixedUpdate runs exactly once per Step with the frame's own deltaTime, unlike Unity,
			// which calls it zero or more times per frame on a fixed timestep and reports
			// fixedDeltaTime inside it.
			Phase("FixedUpdate");
			Phase("Update");
			RunCoroutines();
			Phase("LateUpdate");
			GUI.current = new List<GUI.DrawCall>();
			// OnGUI is called once per frame here, unlike Unity, which calls it once per GUI
			// event, at least a layout and a repaint pass each frame.
			foreach (MonoBehaviour b in Behaviours(b => b.started && b.enabled && Method(b.GetType(), "OnGUI") != null))
				if (b.enabled && IsLive(b)) { GUI.color = Color.white; Call(b, "OnGUI"); }
			GUI.lastFrame = GUI.current;
			GUI.current = null;
			FlushDestroys();
			if (pendingLoad >= 0)
			{
				int index = pendingLoad;
				AsyncOperation op = pendingOperation;
				pendingLoad = -1;
				pendingOperation = null;
				if (scenes.ContainsKey(index)) LoadScene(index);
				else Write("error: no scene registered under index " + index);
				if (op != null) op.done = true;
			}
		}

		public static void Clear()
		{
			foreach (GameObject g in all) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			all.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
			scenes.Clear();
			pendingLoad = -1;
			pendingOperation = null;
			currentSceneName = null;
			quitRequested = false;
			building = false;
			frame = 0;
			time = 0;
			Time.time = Time.deltaTime = 0;
			Resources.assets.Clear();
			Input.Reset();
			GUI.lastFrame = new List<GUI.DrawCall>();
			GUI.color = Color.white;
		}

		// takes root (and its children) out of the scene: no calls, not found by Find
		public static GameObject MakePrefab(GameObject root)
		{
			root.transform.parent = null;
			root.prefabRoot = true;
			return root;
		}

		public static void SendMessageToAll(string method, object arg)
		{
			foreach (GameObject g in Live()) if (!g.destroyed) Send(g, method, arg, SendMessageOptions.DontRequireReceiver);
		}

		// ---- internals ----

		internal static List<GameObject> Live() { return all.FindAll(g => g.inScene && g.activeInHierarchy); }
		static bool IsLive(MonoBehaviour b) { return !b.destroyed && b.gameObject.inScene && b.gameObject.activeInHierarchy; }

		static List<MonoBehaviour> Behaviours(Predicate<MonoBehaviour> match)
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject g in Live())
				foreach (Component c in g.components)
				{
					var b = c as MonoBehaviour;
					if (b != null && !b.destroyed && match(b)) list.Add(b);
				}
			return list;
		}

		static void Phase(string name)
		{
			foreach (MonoBehaviour b in Behaviours(b => b.started && b.enabled && Method(b.GetType(), name) != null))
				if (b.enabled && IsLive(b)) Call(b, name);
		}

		internal static void Awaken(Component c)
		{
			var b = c as MonoBehaviour;
			if (b == null || b.awoken || b.destroyed) return;
			b.awoken = true;
			Call(b, "Awake");
			if (b.enabled && !b.destroyed) Call(b, "OnEnable");
		}

		internal static void ActivationChanged(GameObject g, bool nowActive)
		{
			if (!nowActive) coroutines.ForEach(c => { if (c.owner.gameObject == g) c.done = true; });
			foreach (Component c in g.components.ToArray())
			{
				var b = c as MonoBehaviour;
				if (b == null || b.destroyed) continue;
				if (nowActive && !b.awoken) Awaken(b);
				else if (b.awoken && b.enabled) Call(b, nowActive ? "OnEnable" : "OnDisable");
			}
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			var b = behaviour as MonoBehaviour;
			if (b != null && b.awoken && !building && IsLive(b)) Call(b, b.enabled ? "OnEnable" : "OnDisable");
		}

		/// <summary>
		/// Destroying here calls OnDisable but never OnDestroy, unlike Unity, which sends OnDestroy
		/// to destroyed scripts.
		/// </summary>
		internal static void DestroyNow(Object o)
		{
			if (Object.IsNull(o)) return;
			var go = o as GameObject;
			var comp = o as Component;
			if (go != null)
			{
				List<GameObject> sub = go.Subtree();
				if (go.inScene && !building)
					foreach (GameObject g in sub)
						if (g.activeInHierarchy)
							foreach (Component c in g.components.ToArray())
							{
								var b = c as MonoBehaviour;
								if (b != null && b.awoken && b.enabled && !b.destroyed) Call(b, "OnDisable");
							}
				go.transform.SetParentRaw(null);
				foreach (GameObject g in sub) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			}
			else if (comp != null)
			{
				// A Transform is silently left in place, unlike Unity, which logs an error when
				// asked to destroy one.
				if (comp is Transform) return;
				var b = comp as MonoBehaviour;
				if (b != null && b.awoken && b.enabled && IsLive(b)) Call(b, "OnDisable");
				comp.gameObject.components.Remove(comp);
				comp.destroyed = true;
			}
			else o.destroyed = true;
		}

		static void FlushDestroys()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
			all.RemoveAll(g => g.destroyed);
		}

		internal static AsyncOperation RequestLoad(int index)
		{
			pendingLoad = index;
			pendingOperation = new AsyncOperation();
			return pendingOperation;
		}

		internal static Type FindType(string name)
		{
			Type t = typeof(Engine).Assembly.GetType("UnityEngine." + name);
			if (t != null) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				foreach (Type k in a.GetTypes())
					if (k.Name == name && typeof(Component).IsAssignableFrom(k)) return k;
			throw new ArgumentException("no component class named " + name);
		}

		// ---- script calls ----

		// a method of that name taking no parameters, declared by the script class or a script base class
		static MethodInfo Method(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type k = type; m == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
				m = k.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return methods[key] = m;
		}

		internal static object Call(MonoBehaviour b, string name)
		{
			MethodInfo m = Method(b.GetType(), name);
			return m == null ? null : Invoke(b, m, null);
		}

		// like Unity, an exception in a script is reported and the frame goes on
		static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); return null; }
		}

		internal static void Report(Exception e)
		{
			string where = "";
			foreach (StackFrame f in new StackTrace(e).GetFrames())
			{
				MethodBase m = f.GetMethod();
				if (m != null && m.DeclaringType != null && !(m.DeclaringType.Namespace ?? "").StartsWith("System"))
				{
					where = " (in " + m.DeclaringType.FullName + "." + m.Name + ")";
					break;
				}
			}
			Write("error: " + e.GetType().Name + ": " + e.Message + where);
		}

		// calls, on each MonoBehaviour of the object, the method of that name taking no or one parameter
		internal static void Send(GameObject g, string name, object arg, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in g.components.ToArray())
			{
				var b = c as MonoBehaviour;
				if (b == null || b.destroyed) continue;
				MethodInfo m = MessageMethod(b.GetType(), name, arg);
				if (m == null) continue;
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				object value = arg == null && ps.Length == 1 && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : arg;
				Invoke(b, m, ps.Length == 0 ? null : new[] { value });
			}
			if (!received && options == SendMessageOptions.RequireReceiver) Write("error: SendMessage " + name + " has no receiver!");
		}

		static MethodInfo MessageMethod(Type type, string name, object arg)
		{
			string key = type.AssemblyQualifiedName + ":" + name + ":" + (arg == null ? "" : arg.GetType().FullName);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			MethodInfo none = null, one = null;
			for (Type k = type; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
				foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 && none == null) none = m;
					else if (ps.Length == 1 && one == null && (arg == null ? true : ps[0].ParameterType.IsInstanceOfType(arg))) one = m;
				}
			return methods[key] = arg != null ? one ?? none : none ?? one;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, routine = routine };
			if (routine == null) { c.done = true; return c; }
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Write("error: Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			try
			{
				if (!c.routine.MoveNext()) { Finish(c); return; }
				c.wait = c.routine.Current;
			}
			catch (Exception e) { Report(e); Finish(c); return; }
			c.waitFrame = frame;
			var w = c.wait as WaitForSeconds;
			if (w != null) c.until = time + w.seconds;
		}

		// a coroutine that waited for this one goes on at once
		static void Finish(Coroutine c)
		{
			c.done = true;
			foreach (Coroutine other in coroutines.ToArray())
				if (!other.done && other.wait == c) Advance(other);
		}

		static bool Ready(Coroutine c)
		{
			object w = c.wait;
			// The wait sums the deltaTime passed to Step with no time scale, unlike Unity's
			// WaitForSeconds, which counts scaled time.
			if (w is WaitForSeconds) return frame > c.waitFrame && time + 1e-6 >= c.until;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WWW) return ((WWW)w).isDone;
			return frame > c.waitFrame;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (!IsLive(c.owner)) c.done = true;
				else if (Ready(c)) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal int waitFrame;
		internal double until;
		internal bool done;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		/// <summary>
		/// This is settable here and reachable by default, so scripts see a network unless the host
		/// sets NotReachable. In Unity it is read-only, and the enum there also has a carrier-data
		/// value.
		/// </summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		static string dataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
		// set by the start; the folder exists whenever it is read
		public static string persistentDataPath
		{
			// The path defaults to a folder under the system temp path and is created on each
			// read. In Unity it is read-only and chosen by the platform.
			get { Directory.CreateDirectory(dataPath); return dataPath; }
			set { dataPath = value; }
		}
		// the load happens at the end of the frame
		public static AsyncOperation LoadLevelAsync(int index) { return Engine.RequestLoad(index); }
		/// <summary>
		/// This only sets a flag for the host to read and nothing stops, whereas Unity's Quit shuts
		/// the player down outside the editor.
		/// </summary>
		public static void Quit() { Engine.quitRequested = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Write("log: " + (message == null ? "Null" : message.ToString())); }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static void Register(string path, Object asset) { assets[path] = asset; }
		/// <summary>
		/// Only assets the host passed to Register are found, by exact path, while Unity loads from
		/// the project's Resources folders. An unknown path gives null in both.
		/// </summary>
		public static Object Load(string path) { Object o; return assets.TryGetValue(path, out o) ? o : null; }
	}
}
