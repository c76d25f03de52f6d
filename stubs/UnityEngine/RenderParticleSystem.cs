// Stand-in for the Unity engine: ParticleSystem (holds whether it plays; no particles).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool playing;
		bool paused;

		public bool isPlaying { get { return playing; } }
		public bool isPaused { get { return paused; } }
		public bool isStopped { get { return !playing && !paused; } }

		public void Play(bool withChildren = true)
		{
			playing = true;
			paused = false;
		}

		public void Pause(bool withChildren = true)
		{
			if (playing)
			{
				playing = false;
				paused = true;
			}
		}

		public void Stop(bool withChildren = true)
		{
			playing = false;
			paused = false;
		}
	}
}
