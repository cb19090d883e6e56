// Engine stand-in (UnityEngine): ParticleSystem; nothing is drawn, it keeps the values set on it. Not the real engine.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public float startSize = 1f;
		bool playing;

		// Like the engine: by default the child systems play and stop too.
		public void Play(bool withChildren = true)
		{
			if (!withChildren) { playing = true; return; }
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps.playing = true;
		}
	}
}
