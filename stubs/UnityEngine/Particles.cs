// Engine stand-in (UnityEngine): ParticleSystem; nothing is drawn, it keeps the values set on it. Not the real engine.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public float startSize = 1f;

		// nothing is drawn, so playing changes nothing that can be seen.
		public void Play() { }
	}
}
