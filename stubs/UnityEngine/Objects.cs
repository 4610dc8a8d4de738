// Stand-in for the Unity engine: its object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform), Instantiate and Destroy.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type[] types;
		/// <summary>
		/// Only the one-type constructor exists here; Unity's attribute also has constructors that
		/// take two or three types.
		/// </summary>
		public RequireComponent(Type type) { types = new[] { type }; }
	}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class Object
	{
		[NonSerialized] string objectName = "";
		[NonSerialized] internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		// a destroyed object compares equal to null and converts to false, as in Unity
		internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o == null ? destroyed : o is Object && this == (Object)o; }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, true, position, rotation); }
		// carried out at the end of the frame
		public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.pendingDestroy.Add(obj); }

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}
		// the components (or GameObjects) of that type on active scene objects, in creation order
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject g in Engine.Live())
			{
				if (type.IsInstanceOfType(g)) found.Add(g);
				foreach (Component c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true, prefabRoot;
		readonly Transform tf;

		public GameObject(string name)
		{
			this.name = name;
			tf = new Transform();
			Attach(tf);
			Engine.all.Add(this);
		}

		public Transform transform { get { return tf; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		// the object's own flag; it takes part in the frame only while it and all its parents are active
		public bool active { get { return activeSelf; } set { SetActive(value, false); } }
		public bool activeInHierarchy { get { return activeSelf && (tf.parentTf == null || tf.parentTf.gameObject.activeInHierarchy); } }
		public void SetActiveRecursively(bool state) { SetActive(state, true); }
		internal bool inScene { get { return !destroyed && !Root().prefabRoot; } }
		internal GameObject Root() { Transform t = tf; while (t.parentTf != null) t = t.parentTf; return t.gameObject; }

		// this object and its descendants, parents first
		internal List<GameObject> Subtree()
		{
			var list = new List<GameObject> { this };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform c in list[i].tf.children) list.Add(c.gameObject);
			return list;
		}

		void SetActive(bool state, bool recursive)
		{
			List<GameObject> sub = Subtree();
			var before = new bool[sub.Count];
			for (int i = 0; i < sub.Count; i++) before[i] = sub[i].activeInHierarchy;
			if (recursive) foreach (GameObject g in sub) g.activeSelf = state;
			else activeSelf = state;
			if (Engine.building || !inScene) return;
			for (int i = 0; i < sub.Count; i++)
				if (sub[i].activeInHierarchy != before[i]) Engine.ActivationChanged(sub[i], !before[i]);
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return tf;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in r.types) if (t != null && GetComponent(t) == null) AddComponent(t);
			var c = (Component)Activator.CreateInstance(type);
			Attach(c);
			if (!Engine.building && inScene && activeInHierarchy) Engine.Awaken(c);
			return c;
		}
		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }
		internal void Attach(Component c) { c.go = this; components.Add(c); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component[] GetComponents(Type type) { return components.FindAll(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public Renderer renderer { get { return GetComponent(typeof(Renderer)) as Renderer; } }
		public Camera camera { get { return GetComponent(typeof(Camera)) as Camera; } }
		public ParticleEmitter particleEmitter { get { return GetComponent(typeof(ParticleEmitter)) as ParticleEmitter; } }

		public void SendMessage(string methodName, object value) { Engine.Send(this, methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Engine.Send(this, methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.Send(this, methodName, value, options); }

		// "/Root/Child" from a scene root, "A/B" from any object, or a plain name; active objects only
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string path = rooted ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject g in Engine.all)
			{
				if (!g.inScene || g.name != first || (rooted && g.tf.parentTf != null)) continue;
				Transform t = slash < 0 ? g.tf : g.tf.Find(path.Substring(slash + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go == null ? null : go.transform; } }
		public override string name { get { return go == null ? base.name : go.name; } set { if (go == null) base.name = value; else go.name = value; } }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public Renderer renderer { get { return go.renderer; } }
		public Camera camera { get { return go.camera; } }
		public ParticleEmitter particleEmitter { get { return go.particleEmitter; } }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		bool on = true;
		public bool enabled { get { return on; } set { if (on == value) return; on = value; Engine.EnabledChanged(this); } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentTf;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		[NonSerialized] internal Vector3 lp, ls = Vector3.one;
		[NonSerialized] internal Quaternion lr = Quaternion.identity;

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { return parentTf == null ? lp : parentTf.TransformPoint(lp); }
			set { lp = parentTf == null ? value : parentTf.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTf == null ? lr : parentTf.rotation * lr; }
			set { lr = parentTf == null ? value : Quaternion.Inverse(parentTf.rotation) * value; }
		}
		public Vector3 lossyScale { get { return parentTf == null ? ls : Vector3.Scale(parentTf.lossyScale, ls); } }

		// setting the parent keeps the world position, rotation and (as far as it can) scale
		public Transform parent { get { return parentTf; } set { SetParent(value); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
		// a path of child names, inactive children included
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				t = t.children.Find(c => !c.destroyed && c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = lp + lr * Vector3.Scale(ls, p);
			return parentTf == null ? q : parentTf.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentTf != null) p = parentTf.InverseTransformPoint(p);
			Vector3 q = Quaternion.Inverse(lr) * (p - lp);
			return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public void Rotate(Vector3 eulerAngles) { lr = lr * Quaternion.Euler(eulerAngles); }

		internal void SetParent(Transform p)
		{
			if (IsNull(p)) p = null;
			for (Transform t = p; t != null; t = t.parentTf) if (t == this) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			SetParentRaw(p);
			position = wp;
			rotation = wr;
			Vector3 ps = p == null ? Vector3.one : p.lossyScale;
			ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
		}
		internal void SetParentRaw(Transform p)
		{
			if (parentTf != null) parentTf.children.Remove(this);
			parentTf = p;
			if (p != null) p.children.Add(this);
		}
	}

	// Instantiate: copies a hierarchy the way Unity's serializer does
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (src == null)
			{
				Object asset = original.ShallowCopy();
				asset.name = original.name + "(Clone)";
				return asset;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<Component[]>();
			GameObject root = CloneTree(src, null, map, pairs);
			foreach (Component[] p in pairs) CopyFields(p[0], p[1], p[0].GetType(), map, 0);
			root.name = src.name + "(Clone)";
			if (place) { root.transform.position = position; root.transform.rotation = rotation; }
			if (!Engine.building)
				foreach (GameObject g in root.Subtree())
					if (g.activeInHierarchy) foreach (Component c in g.components.ToArray()) Engine.Awaken(c);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component[]> pairs)
		{
			var dst = new GameObject(src.name) { activeSelf = src.activeSelf, tag = src.tag, layer = src.layer };
			Transform st = src.transform, dt = dst.transform;
			dt.lp = st.lp; dt.lr = st.lr; dt.ls = st.ls;
			dt.SetParentRaw(parent);
			map[src] = dst;
			map[st] = dt;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType());
				dst.Attach(n);
				map[c] = n;
				pairs.Add(new[] { c, n });
			}
			foreach (Transform child in st.children.ToArray())
				if (!child.destroyed) CloneTree(child.gameObject, dt, map, pairs);
			return dst;
		}

		// engine classes: every field not marked [NonSerialized]; script classes: public ones and [SerializeField] ones
		static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
		{
			for (Type k = type; k != null && k != typeof(object); k = k.BaseType)
			{
				bool engine = k.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || !Serializable(f.FieldType)) continue;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
				}
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsClass && !t.IsAbstract && (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System") && !typeof(Delegate).IsAssignableFrom(t);
		}

		// references into the copied hierarchy point at the copies; arrays, lists and [Serializable] classes are copied
		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is System.Array)
			{
				var a = (System.Array)v;
				System.Array n = System.Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return n;
			}
			if (v is IList)
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(CopyValue(e, map, depth));
				return n;
			}
			if (depth >= 7) return null;
			object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, copy, t, map, depth + 1);
			return copy;
		}
	}
}
