// Engine stand-in (UnityEngine): Object (identity, destroyed-is-null, Instantiate's deep clone, Destroy, finds), HideFlags, inspector attributes. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideAndDontSave = 61 }

	public class Object
	{
		string _name = "";
		internal bool destroyed;
		public HideFlags hideFlags { get; set; }

		public string name
		{
			get { Component c = this as Component; return c != null && c.gameObject is GameObject g ? g.name : _name; }
			set { Component c = this as Component; if (c != null && c.gameObject is GameObject g) g.name = value; else _name = value ?? ""; }
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o == null ? destroyed : ReferenceEquals(this, o); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// ---------------------------------------------------------------- destroy, keep
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.ScheduleDestroy(obj, t); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g != null) g.transform.root.gameObject.keep = true;
		}

		// ---------------------------------------------------------------- finds (components of active objects)
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])Engine.Collect(typeof(T), false); }
		public static Object FindObjectOfType(Type type) { Array a = Engine.Collect(type, false); return a.Length > 0 ? (Object)a.GetValue(0) : null; }

		// ---------------------------------------------------------------- instantiate
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, true, position, rotation); }

		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				// Any other Object is a shallow copy in this stub: its reference fields point at
				// the same objects as the original's, whereas Unity's Instantiate copies the
				// serialized data.
				Object copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			var made = new List<GameObject>();
			Engine.cloning++;
			GameObject root;
			try
			{
				root = CloneTree(src, map, pairs, made);
				foreach (var p in pairs)
				{
					CopyFields(p.Key, p.Value, map, true);
					if (p.Key is Behaviour b) ((Behaviour)p.Value)._enabled = b._enabled;
				}
				root.name = src.name + "(Clone)";
				if (place) { root.transform.position = position; root.transform.rotation = rotation; }
				else { root.transform.position = src.transform.position; root.transform.rotation = src.transform.rotation; }
			}
			finally { Engine.cloning--; }
			Engine.Wake(made);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs, List<GameObject> made)
		{
			GameObject g = new GameObject(src.name);
			made.Add(g);
			g.tag = src.tag; g.layer = src.layer; g.activeSelfRaw = src.activeSelf;
			if (src.transform is RectTransform) g.AddComponent<RectTransform>();
			Transform st = src.transform, gt = g.transform;
			gt.lp = st.lp; gt.lr = st.lr; gt.ls = st.ls;
			if (st is RectTransform sr) { var gr = (RectTransform)gt; gr.anchorMin = sr.anchorMin; gr.anchorMax = sr.anchorMax; gr.pivot = sr.pivot; gr.sizeDelta = sr.sizeDelta; }
			map[src] = g; map[st] = gt;
			foreach (Component c in src.comps.ToArray())
			{
				if (c is Transform) continue;
				Component n = Engine.NewComponent(c.GetType());
				n.go = g; g.comps.Add(n);
				map[c] = n; pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in st.children.ToArray())
			{
				GameObject cg = CloneTree(child.gameObject, map, pairs, made);
				cg.transform.Attach(gt);
			}
			return g;
		}

		static readonly HashSet<Type> coreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(object) };

		// Copies the fields of `from` into `to`; fields marked [NonSerialized] keep the fresh value.
		static void CopyFields(object from, object to, Dictionary<object, object> map, bool component)
		{
			for (Type t = from.GetType(); t != null && !(component ? coreTypes.Contains(t) : t == typeof(object)); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Every instance field is copied, private ones without [SerializeField] too,
					// whereas Unity's Instantiate leaves those at their fresh values.
					if (f.IsNotSerialized) continue;
					object v = f.GetValue(from), fresh = f.GetValue(to), nv;
					// A value that CopyValue cannot copy, such as a HashSet or a class without
					// [Serializable], is shared with the original when the fresh field is null;
					// Unity does not serialize such fields, so they keep their fresh value there.
					if (CopyValue(v, map, out nv)) f.SetValue(to, nv);
					else if (fresh == null) f.SetValue(to, v); // a plain object the type does not make itself: kept
				}
		}

		// Arrays, lists, dictionaries and [Serializable] classes are copied; references into the clone are remapped.
		static bool CopyValue(object v, Dictionary<object, object> map, out object nv)
		{
			nv = v;
			if (v == null || v is string || v.GetType().IsValueType) return true;
			object m;
			if (map.TryGetValue(v, out m)) { nv = m; return true; }
			if (v is Object) return true;
			Type t = v.GetType();
			// Delegates and dictionaries are copied in this stub, with targets, keys and values
			// inside the clone remapped; Unity does not serialize either, so its clones keep their
			// fresh values.
			if (v is Delegate d)
			{
				Delegate r = null;
				foreach (Delegate one in d.GetInvocationList())
					r = Delegate.Combine(r, one.Target != null && map.TryGetValue(one.Target, out m) ? Delegate.CreateDelegate(t, m, one.Method) : one);
				nv = r; return true;
			}
			if (v is Array a && t.GetArrayRank() == 1)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) { object e; na.SetValue(CopyValue(a.GetValue(i), map, out e) ? e : a.GetValue(i), i); }
				nv = na; return true;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
			{
				object n = Activator.CreateInstance(t);
				map[v] = n;
				if (v is IList l) foreach (object e in l) { object c; ((IList)n).Add(CopyValue(e, map, out c) ? c : e); }
				else foreach (DictionaryEntry e in (IDictionary)v) { object k, c; ((IDictionary)n)[CopyValue(e.Key, map, out k) ? k : e.Key] = CopyValue(e.Value, map, out c) ? c : e.Value; }
				nv = n; return true;
			}
			if (t.IsSerializable && t.Assembly != typeof(object).Assembly && !t.IsAbstract)
			{
				object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				map[v] = n;
				CopyFields(v, n, map, false);
				nv = n; return true;
			}
			return false;
		}
	}

	// Inspector attributes: markers only.
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
}
