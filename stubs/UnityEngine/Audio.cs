// Engine stand-in (UnityEngine): AudioClip, AudioSource and AudioListener; nothing is heard, a started sound is printed while the listener's volume is above 0. Not the real engine.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		float _length;
		public AudioClip(string name, float length) { this.name = name; _length = length; }
		public float length { get { return _length; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		bool playing, paused;
		float elapsed;  // real (unscaled) seconds played

		bool started { get { return playing && clip != null && (loop || elapsed < clip.length); } }  // and not played to its end

		public bool isPlaying { get { return started && !paused; } }
		// where the clip is: kept while paused, 0 once stopped or played to its end
		public float time { get { return started ? elapsed % clip.length : 0f; } }

		public void Play()
		{
			paused = false; elapsed = 0f;
			playing = clip != null;
			if (clip != null && AudioListener.volume > 0f) Engine.Log("sound " + Engine.PathOf(transform) + ": " + clip.name);
		}
		public void Pause() { if (playing) paused = true; }
		public void Stop() { playing = false; paused = false; elapsed = 0f; }

		protected internal override void OnEnabledChanged() { if (!enabled) Stop(); }

		internal override void EngineUpdate(float dt)
		{
			if (playing && !paused) elapsed += Time.unscaledDeltaTime;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
