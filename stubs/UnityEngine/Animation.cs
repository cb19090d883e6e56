// Engine stand-in (UnityEngine): AnimationClip, AnimationEvent, Animation (legacy) and Animator with AnimatorStateInfo. Not the real engine.
using System;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public string functionName;
		public float time;
		public int intParameter;
		public float floatParameter;
		public string stringParameter;
		public Object objectReferenceParameter;
		public AnimationEvent(string functionName, float time) { this.functionName = functionName; this.time = time; }

		// The one parameter set: a string, else an object, else a float, else an int; none set sends
		// null (a one-parameter receiver then gets its default, e.g. the enum's first value).
		internal object Argument {
			get {
				if (!string.IsNullOrEmpty(stringParameter)) return stringParameter;
				if (!ReferenceEquals(objectReferenceParameter, null)) return objectReferenceParameter;
				if (floatParameter != 0f) return floatParameter;
				if (intParameter != 0) return intParameter;
				return null;
			}
		}
	}

	public class AnimationClip : Object
	{
		public float length;
		AnimationEvent[] _events = new AnimationEvent[0];
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
		public void AddEvent(AnimationEvent evt)
		{
			Array.Resize(ref _events, _events.Length + 1);
			_events[_events.Length - 1] = evt;
		}

		// Sends the events with last < time <= now (in the order given) to go; stops early when the
		// player restarted or stopped meanwhile (token changed). Returns false then.
		internal bool Fire(GameObject go, float last, float now, Func<bool> still_current)
		{
			foreach (AnimationEvent e in _events) {
				if (e == null || string.IsNullOrEmpty(e.functionName)) continue;
				if (e.time > last && e.time <= now) {
					if (go) go.SendMessage(e.functionName, e.Argument);
					if (!still_current()) return false;
				}
			}
			return true;
		}
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;             // the default clip
		public bool playAutomatically = true;  // the default clip starts when the component first wakes
		AnimationClip[] clips = new AnimationClip[0];
		string[] clip_names = new string[0];
		AnimationClip current;
		float time, last_event_time;
		bool playing, woke;
		int token;

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			for (int i = 0; i < clip_names.Length; i++)
				if (clip_names[i] == newName) { clips[i] = clip; return; }
			Array.Resize(ref clips, clips.Length + 1); clips[clips.Length - 1] = clip;
			Array.Resize(ref clip_names, clip_names.Length + 1); clip_names[clip_names.Length - 1] = newName;
			if (this.clip == null) this.clip = clip;
		}
		public AnimationClip GetClip(string name)
		{
			for (int i = 0; i < clip_names.Length; i++) if (clip_names[i] == name) return clips[i];
			return clip != null && clip.name == name ? clip : null;
		}

		public bool isPlaying { get { Wake(); return playing; } }

		public bool Play()
		{
			woke = true;  // an explicit call replaces the automatic start
			if (clip != null) {
				for (int i = 0; i < clips.Length; i++) if (clips[i] == clip) return Begin(clip, clip_names[i]);
				return Begin(clip, clip.name);
			}
			return clips.Length > 0 && Begin(clips[0], clip_names[0]);
		}
		public bool Play(string animation)
		{
			woke = true;
			AnimationClip c = GetClip(animation);
			return c != null && Begin(c, animation);
		}
		public void Stop() { woke = true; playing = false; current = null; time = 0f; token++; }

		void Wake()
		{
			if (woke) return;
			woke = true;
			if (playAutomatically && clip != null) Play();  // Play() finds the clip's stored name
		}

		bool Begin(AnimationClip c, string name)
		{
			current = c; time = 0f; last_event_time = -1f; playing = true; token++;
			Engine.Log("animation " + Engine.PathOf(transform) + ": " + name);
			return true;
		}

		internal override void EngineUpdate(float dt)
		{
			Wake();
			if (!playing || current == null) return;
			time += dt;
			if (time + 1e-4f >= current.length) time = Math.Max(time, current.length);  // float steps reach the end
			float now = Math.Min(time, current.length);
			int my_token = token;
			if (!current.Fire(gameObject, last_event_time, now, () => token == my_token && playing)) return;
			last_event_time = now;
			if (time >= current.length) { playing = false; current = null; }
		}
	}

	public struct AnimatorStateInfo
	{
		float _normalized;
		internal AnimatorStateInfo(float normalizedTime) { _normalized = normalizedTime; }
		public float normalizedTime { get { return _normalized; } }
	}

	public class Animator : Behaviour
	{
		public string defaultState;  // host: the state playing from load (none: an unnamed 1 s state)
		string[] state_names = new string[0];
		float[] state_lengths = new float[0];
		AnimationClip[] state_clips = new AnimationClip[0];
		string current;
		float elapsed, last_event_time;
		bool woke;
		int token;

		// Length from the clip; its events are sent while the state plays.
		public void SetStateClip(string state, AnimationClip clip)
		{
			int i = Index(state);
			state_clips[i] = clip;
			if (clip != null) state_lengths[i] = clip.length;
		}

		int Index(string state)
		{
			int i = Find(state);
			if (i >= 0) return i;
			int n = state_names.Length;
			Array.Resize(ref state_names, n + 1); state_names[n] = state;
			Array.Resize(ref state_lengths, n + 1); state_lengths[n] = 1f;
			Array.Resize(ref state_clips, n + 1);
			return n;
		}
		int Find(string state)
		{
			for (int i = 0; i < state_names.Length; i++) if (state_names[i] == state) return i;
			return -1;
		}
		float LengthOf(string state) { int i = Find(state); return i >= 0 && state_lengths[i] > 0f ? state_lengths[i] : 1f; }

		public void Play(string stateName) { woke = true; Begin(stateName); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Wake();
			return new AnimatorStateInfo(elapsed / LengthOf(current));
		}

		void Wake()
		{
			if (woke) return;
			woke = true;
			if (!string.IsNullOrEmpty(defaultState)) Begin(defaultState);
		}

		void Begin(string state)
		{
			current = state; elapsed = 0f; last_event_time = -1f; token++;
			Engine.Log("animation " + Engine.PathOf(transform) + ": " + state);
		}

		internal override void EngineUpdate(float dt)
		{
			Wake();
			float before = elapsed;
			elapsed += dt;
			int i = current != null ? Find(current) : -1;
			AnimationClip c = i >= 0 ? state_clips[i] : null;
			if (c == null || before > c.length) return;
			float now = elapsed + 1e-4f >= c.length ? c.length : elapsed;
			int my_token = token;
			if (c.Fire(gameObject, last_event_time, now, () => token == my_token)) last_event_time = now;
		}
	}
}
