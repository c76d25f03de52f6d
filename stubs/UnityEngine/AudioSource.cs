// Stand-in for the Unity engine: AudioSource, AudioClip and AudioListener (state only; no sound is made).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		AudioClip()
		{
		}
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		bool paused;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float volume { get; set; } = 1f;

		// True from Play until Stop or Pause.
		public bool isPlaying { get { return playing; } }

		public void Play()
		{
			playing = true;
			paused = false;
		}

		public void Pause()
		{
			paused |= playing;
			playing = false;
		}

		// Plays on only a source that Pause stopped.
		public void UnPause()
		{
			playing |= paused;
			paused = false;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
		}

		// A one-shot does not occupy the source's own clip.
		public void PlayOneShot(AudioClip clip)
		{
		}
	}

	public class AudioListener : Behaviour
	{
	}
}
