// Engine stand-in (UnityEngine): Engine, the host-facing frame loop, scene loading, life-cycle calls, messages, coroutines, destroy. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static TextWriter Output = Console.Out;
		public static void Log(string line) { Output.WriteLine(line); }
		public static bool ErrorTraces;            // also write script exceptions' stack traces to stderr
		public static bool Building { get { return building; } }   // a scene build is running (no life-cycle calls)
		public static string CurrentScene { get; private set; }

		internal static readonly List<GameObject> objects = new List<GameObject>();   // live objects, creation order
		internal static bool building;
		internal static int cloning;
		static bool inFrame;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static string pendingLoad;
		static readonly List<AsyncOperation> asyncOps = new List<AsyncOperation>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();

		public static string PathOf(Transform t)
		{
			string p = t.gameObject.name;
			for (Transform q = t.parent; q != null; q = q.parent) p = q.gameObject.name + "/" + p;
			return p;
		}

		// Input for the next frame (the same as Input.SetPointer / SetKey / SetAcceleration).
		public static void SetPointer(Vector3 position, bool held) { Input.SetPointer(position, held); }
		public static void SetKey(KeyCode key, bool held) { Input.SetKey(key, held); }
		public static void SetAcceleration(Vector3 a) { Input.SetAcceleration(a); }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// A prefab: kept across loads, never woken, not found by Find/FindObjectOfType; Instantiate gives live clones.
		// Mark it inside a scene build, or before adding behaviours to it.
		public static GameObject MakePrefab(GameObject root) { root.transform.Attach(null); root.asset = true; return root; }

		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build)) { Log("error: Scene '" + name + "' couldn't be loaded"); return; }
			pendingLoad = null;
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform._parent == null && !g.keep && !g.asset) DestroyNow(g);
			building = true;
			// The scene is made by calling its registered build action while life-cycle calls are
			// held back, and Awake and OnEnable come only from the Wake call after it returns;
			// Unity instead loads a scene from built scene data.
			try { build(); }
			finally { building = false; }
			CurrentScene = name;
			Log("scene loaded: " + name);
			Wake(new List<GameObject>(objects));
		}
		internal static void RequestLoad(string name) { pendingLoad = name; }
		internal static AsyncOperation RequestLoadAsync(string name) { var op = new AsyncOperation { scene = name }; asyncOps.Add(op); return op; }

		public static void SendMessageToAll(string method, object arg)
		{
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.comps.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) CallMessage(mb, method, arg);
		}

		public static void Reset()
		{
			foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.comps) c.destroyed = true; }
			objects.Clear(); scenes.Clear(); asyncOps.Clear(); doomed.Clear(); coroutines.Clear();
			pendingLoad = null; CurrentScene = null; building = false; cloning = 0; inFrame = false;
			Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset();
			Physics.ResetState(); AudioListener.volume = 1f; AudioListener.pause = false; WebCamTexture.devices = null;
		}

		// ---------------------------------------------------------------- one frame
		public static void Frame()
		{
			inFrame = true;
			try
			{
				Time.BeginFrame();
				Input.BeginFrame();
				foreach (MonoBehaviour mb in Behaviours())
					if (!mb.destroyed && mb.awoken && !mb.started && mb._enabled && mb.go.activeInHierarchy)
					{
						mb.started = true;
						if (CallLife(mb, "Start") is IEnumerator e) StartCoroutine(mb, e);
					}
				while (Time.FixedStepDue())
				{
					Time.inFixed = true;
					try
					{
						foreach (MonoBehaviour mb in Behaviours()) if (Runs(mb)) CallLife(mb, "FixedUpdate");
						try { Physics.Simulate(Time.fixedDeltaTime); } catch (Exception e) { Report(e, "Physics.Simulate"); }
					}
					finally { Time.inFixed = false; }
				}
				foreach (MonoBehaviour mb in Behaviours()) if (Runs(mb)) CallLife(mb, "Update");
				RunCoroutines();
				float dt = Time.deltaTime;
				foreach (GameObject g in objects.ToArray())
					if (g.activeInHierarchy)
						foreach (Component c in g.comps.ToArray())
							if (!c.destroyed && (!(c is Behaviour b) || b._enabled))
								try { c.EngineUpdate(dt); } catch (Exception e) { Report(e, c.GetType().Name + ".EngineUpdate"); }
				foreach (MonoBehaviour mb in Behaviours()) if (Runs(mb)) CallLife(mb, "LateUpdate");
			}
			finally { inFrame = false; }
			EndFrame();
		}

		static void EndFrame()
		{
			foreach (var d in doomed.ToArray())
				if (d.Value <= Time.time + 1e-4f) { doomed.Remove(d); DestroyNow(d.Key); }
			foreach (AsyncOperation op in asyncOps.ToArray())
			{
				if (op.step >= 4 && op.allowSceneActivation)
				{
					asyncOps.Remove(op);
					LoadScene(op.scene);
					op.progress = 1f; op.isDone = true;
				}
				else if (op.step < 4) { op.step++; op.progress = op.step >= 4 ? 0.9f : op.step * 0.25f; }
			}
			if (pendingLoad != null) LoadScene(pendingLoad);
		}

		static List<MonoBehaviour> Behaviours()
		{
			var l = new List<MonoBehaviour>();
			foreach (GameObject g in objects)
				if (g.activeInHierarchy) foreach (Component c in g.comps) if (c is MonoBehaviour mb) l.Add(mb);
			return l;
		}
		static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.started && mb._enabled && mb.go.activeInHierarchy; }

		// ---------------------------------------------------------------- life cycle
		internal static Component NewComponent(Type type) { return (Component)Activator.CreateInstance(type, true); }

		// Awake on every not yet woken behaviour of the active objects, then OnEnable; OnDisable on those now inactive.
		internal static void Wake(List<GameObject> gos)
		{
			if (building || cloning > 0) return;
			foreach (GameObject g in gos)
				foreach (Component c in g.comps.ToArray())
					if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed && g.activeInHierarchy) { mb.awoken = true; CallLife(mb, "Awake"); }
			foreach (GameObject g in gos)
				foreach (Component c in g.comps.ToArray())
					if (c is MonoBehaviour mb && mb.awoken && mb._enabled && !mb.onEnabled && !mb.destroyed && g.activeInHierarchy) { mb.onEnabled = true; CallLife(mb, "OnEnable"); }
			foreach (GameObject g in gos)
				foreach (Component c in g.comps.ToArray())
					if (c is MonoBehaviour mb && mb.onEnabled && !mb.destroyed && !g.activeInHierarchy) { mb.onEnabled = false; StopCoroutines(mb); CallLife(mb, "OnDisable"); }
		}
		internal static void Refresh(GameObject g) { if (!building && cloning == 0) Wake(Subtree(g)); }
		internal static void WakeOne(Component c)
		{
			if (building || cloning > 0 || !(c is MonoBehaviour mb) || !c.go.activeInHierarchy) return;
			mb.awoken = true;
			CallLife(mb, "Awake");
			if (!mb.destroyed && mb._enabled && !mb.onEnabled && mb.go.activeInHierarchy) { mb.onEnabled = true; CallLife(mb, "OnEnable"); }
		}
		internal static void EnabledChanged(Behaviour b)
		{
			if (building || cloning > 0 || !(b is MonoBehaviour mb) || !mb.awoken || mb.go == null || !mb.go.activeInHierarchy) return;
			if (b._enabled && !mb.onEnabled) { mb.onEnabled = true; CallLife(mb, "OnEnable"); }
			else if (!b._enabled && mb.onEnabled) { mb.onEnabled = false; CallLife(mb, "OnDisable"); }
		}
		static List<GameObject> Subtree(GameObject g)
		{
			var l = new List<GameObject> { g };
			for (int i = 0; i < l.Count; i++) foreach (Transform t in l[i].transform.children) l.Add(t.gameObject);
			return l;
		}

		// ---------------------------------------------------------------- destroy
		internal static void ScheduleDestroy(Object o, float t)
		{
			if (inFrame || t > 0f) doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t));
			else DestroyNow(o);
		}
		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				List<GameObject> all = Subtree(g);
				foreach (GameObject x in all)
					foreach (Component c in x.comps.ToArray())
						if (c is MonoBehaviour mb && mb.onEnabled) { mb.onEnabled = false; CallLife(mb, "OnDisable"); }
				foreach (GameObject x in all)
					foreach (Component c in x.comps.ToArray())
						if (c is MonoBehaviour mb && mb.awoken) CallLife(mb, "OnDestroy");
				g.transform.Attach(null);
				foreach (GameObject x in all) { x.destroyed = true; foreach (Component c in x.comps) c.destroyed = true; }
				objects.RemoveAll(x => x.destroyed);
			}
			else if (o is Transform) Log("error: Destroying the transform component is not allowed.");
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.onEnabled) { mb.onEnabled = false; CallLife(mb, "OnDisable"); }
					if (mb.awoken) CallLife(mb, "OnDestroy");
				}
				c.go?.comps.Remove(c);
				c.destroyed = true;
			}
			else o.destroyed = true;
		}

		// ---------------------------------------------------------------- calls by name
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		static MethodInfo Method(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1 && (m == null || mi.GetParameters().Length == 0)) m = mi;
			methods[key] = m;
			return m;
		}
		static object CallLife(MonoBehaviour mb, string name)
		{
			MethodInfo m = Method(mb.GetType(), name);
			return m == null || m.GetParameters().Length != 0 ? null : Invoke(mb, m, null);
		}
		internal static void CallMessage(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = Method(mb.GetType(), name);
			if (m != null) Invoke(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
		}
		static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e, mb.GetType().Name + "." + m.Name); }
			catch (ArgumentException e) { Report(e, mb.GetType().Name + "." + m.Name); }
			return null;
		}
		internal static void Report(Exception e, string where)
		{
			Log("error: " + e.GetType().Name + ": " + e.Message + " (" + where + ")");
			if (ErrorTraces) Console.Error.WriteLine(e);
		}

		// ---------------------------------------------------------------- coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines) if (co.owner == (object)owner) co.done = true;
		}
		static void Step(Coroutine co)
		{
			co.frame = Time.frameCount;
			while (true)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report(e, co.owner.GetType().Name + " coroutine"); co.done = true; return; }
				if (!more) { co.stack.Pop(); if (co.stack.Count == 0) { co.done = true; return; } continue; }
				object y = top.Current;
				if (y is IEnumerator inner) { co.stack.Push(inner); continue; }
				co.wait = y;
				if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
				return;
			}
		}
		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
				if (co.frame == Time.frameCount) continue;
				// Coroutines advance only here, after Update, at most once a frame and not in the
				// frame they started. So any yield other than WaitForSeconds or a still-waiting
				// YieldInstruction resumes on the next frame at this point, whereas Unity resumes
				// WaitForFixedUpdate after FixedUpdate and WaitForEndOfFrame after rendering.
				bool ready = co.wait is WaitForSeconds ? Time.time + 1e-4f >= co.until
					: co.wait is YieldInstruction yi ? !yi.KeepWaiting : true;
				if (ready) Step(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---------------------------------------------------------------- lookups
		// Components (and objects) of the given type: of active objects, or (all) of every live object, prefabs too.
		internal static Array Collect(Type type, bool all)
		{
			var l = new List<object>();
			foreach (GameObject g in objects)
			{
				if (g.destroyed || (!all && !g.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(g)) l.Add(g);
				foreach (Component c in g.comps) if (type.IsInstanceOfType(c)) l.Add(c);
			}
			Array a = Array.CreateInstance(type, l.Count);
			for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i);
			return a;
		}
	}
}
