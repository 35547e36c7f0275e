// Stand-in for UnityEngine's AudioSource, AudioClip and AudioListener: playback state only; no sound is made.
namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public float volume = 1f, pitch = 1f;
		public AudioClip clip;
		public bool loop, playOnAwake = true;
		bool _playing;

		// The clip last given to PlayOneShot (stand-in: lets the host and tests hear what was played).
		public AudioClip lastOneShot { get; private set; }

		// Clips have no length here, so a source with a clip plays until Stop, or while it stays enabled on an active object.
		public bool isPlaying => _playing && enabled && gameObject.activeInHierarchy;

		void Awake()
		{
			if (playOnAwake) Play();
		}

		public void Play() => _playing = clip != null;
		public void Stop() => _playing = false;
		public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
		public void PlayOneShot(AudioClip clip, float volumeScale) => lastOneShot = clip;
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}
}
