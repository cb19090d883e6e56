// Engine stand-in (UnityEngine): GameObject, Component, Behaviour, MonoBehaviour and coroutines (Coroutine, WaitForSeconds). Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool keep, asset;   // kept across loads (DontDestroyOnLoad); a prefab: never in the scene
		bool _active = true;
		Transform _transform;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_transform = new Transform { go = this };
			comps.Add(_transform);
			Engine.objects.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _active; } }
		internal bool activeSelfRaw { set { _active = value; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; t != null; t = t._parent)
					if (!t.go._active || (t._parent == null && t.go.asset)) return false;
				return !destroyed;
			}
		}
		public void SetActive(bool value)
		{
			if (_active == value) return;
			_active = value;
			Engine.Refresh(this);
		}
		/// <summary>
		/// Compares the strings only; Unity logs an error for a tag that is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(_transform is RectTransform)) _transform = _transform.ReplaceWith(new RectTransform());
				return _transform;
			}
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (need != null && !need.IsAbstract && GetComponent(need) == null) AddComponent(need);
			Component c = Engine.NewComponent(type);
			c.go = this;
			comps.Add(c);
			Engine.WakeOne(c);
			return c;
		}
		internal void SetTransform(Transform t) { _transform = t; comps[0] = t; }

		public Component GetComponent(Type type) { foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
		public T GetComponent<T>() { foreach (Component c in comps) if (c is T t) return t; return default(T); }
		public T[] GetComponents<T>() { var l = new List<T>(); foreach (Component c in comps) if (c is T t) l.Add(t); return l.ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { T[] a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default(T); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive, true)) l.Add((T)(object)c);
			return l.ToArray();
		}
		internal Component[] GetComponentsInChildren(Type type, bool includeInactive, bool deep)
		{
			var l = new List<Component>();
			Gather(this, type, includeInactive, deep, l);
			return l.ToArray();
		}
		static void Gather(GameObject g, Type type, bool includeInactive, bool deep, List<Component> l)
		{
			if (!includeInactive && !g._active) return;
			foreach (Component c in g.comps) if (type.IsInstanceOfType(c)) l.Add(c);
			if (deep) foreach (Transform t in g._transform.children) Gather(t.go, type, includeInactive, true, l);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = _transform; t != null; t = t._parent)
				if (t.go.activeInHierarchy) { T c = t.go.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}

		// Calls the named method (private too; none or one parameter) on every MonoBehaviour of an active object.
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy) return;
			foreach (Component c in comps.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) Engine.CallMessage(mb, methodName, value);
		}

		// "A/B/C" matches an object C whose parent is B whose parent is A; "/A/B" needs A to be a root. Active objects only.
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject g in Engine.objects.ToArray())
			{
				if (!g.activeInHierarchy) continue;
				Transform t = g._transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.go.name == parts[i]) { t = t._parent; i--; }
				if (i < 0 && (!rooted || t == null)) return g;
			}
			return null;
		}
		/// <summary>
		/// A tag that is not defined finds nothing in this stub (null or an empty array), unlike
		/// Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { GameObject[] a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var l = new List<GameObject>();
			foreach (GameObject g in Engine.objects) if (g.tag == tag && g.activeInHierarchy) l.Add(g);
			return l.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.transform; } }
		public bool CompareTag(string tag) { return go.tag == tag; }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		// Engine-driven work of engine components, once a frame after coroutines (dt = Time.deltaTime).
		internal virtual void EngineUpdate(float dt) { }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				Engine.EnabledChanged(this);
				OnEnabledChanged();
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && go != null && go.activeInHierarchy; } }
		protected internal virtual void OnEnabledChanged() { }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started, onEnabled;
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}

	public class YieldInstruction
	{
		internal virtual bool KeepWaiting { get { return false; } }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal bool done;
		internal int frame;
		internal override bool KeepWaiting { get { return !done; } }
	}
}
