// Stand-in for the Unity engine: ParticleSystem (no particles; nothing here reads whether it plays).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public void Play(bool withChildren = true) { }

		public void Pause(bool withChildren = true) { }

		public void Stop(bool withChildren = true) { }
	}
}
